namespace A;

internal sealed class XFB
{
	internal static BTB I(object value)
	{
		return (BTB)value;
	}
}
