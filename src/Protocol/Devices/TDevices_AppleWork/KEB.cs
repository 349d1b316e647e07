namespace A;

internal sealed class KEB
{
	internal static XIP I(object value)
	{
		return value as XIP;
	}
}
