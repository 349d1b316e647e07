namespace A;

internal sealed class IFB
{
	internal static QTB I(object value)
	{
		return (QTB)value;
	}
}
