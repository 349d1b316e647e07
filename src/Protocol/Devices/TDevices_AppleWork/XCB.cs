namespace A;

internal sealed class XCB
{
	internal static YAB I(object value)
	{
		return (YAB)value;
	}
}
