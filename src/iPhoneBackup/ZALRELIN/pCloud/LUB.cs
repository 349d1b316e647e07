namespace A;

internal sealed class LUB
{
	internal static WHB I(object value)
	{
		return (WHB)value;
	}
}
