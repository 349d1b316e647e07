namespace A;

internal sealed class NUB
{
	internal static SZB I(object value)
	{
		return (SZB)value;
	}
}
