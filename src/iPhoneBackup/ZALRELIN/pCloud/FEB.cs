namespace A;

internal sealed class FEB
{
	internal static CIB I(object value)
	{
		return (CIB)value;
	}
}
