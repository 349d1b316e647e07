namespace A;

internal sealed class YCB
{
	internal static UXP I(object value)
	{
		return value as UXP;
	}
}
