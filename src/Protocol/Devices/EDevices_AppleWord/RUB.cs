namespace A;

internal sealed class RUB
{
	internal static VZB I(object value)
	{
		return (VZB)value;
	}
}
