namespace A;

internal sealed class YUB
{
	internal static RYB I(object value)
	{
		return (RYB)value;
	}
}
