namespace A;

internal sealed class ZUB
{
	internal static OZB I(object value)
	{
		return (OZB)value;
	}
}
