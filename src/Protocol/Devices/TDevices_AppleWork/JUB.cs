namespace A;

internal sealed class JUB
{
	internal static WTP I(object value)
	{
		return value as WTP;
	}
}
