namespace A;

internal sealed class ZFB
{
	internal static KAB I(object value)
	{
		return (KAB)value;
	}
}
