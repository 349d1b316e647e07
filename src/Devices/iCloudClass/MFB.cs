namespace A;

internal sealed class MFB
{
	internal static WTB I(object value)
	{
		return (WTB)value;
	}
}
