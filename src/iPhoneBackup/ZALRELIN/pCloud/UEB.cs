namespace A;

internal sealed class UEB
{
	internal static HIP I(object value)
	{
		return value as HIP;
	}
}
