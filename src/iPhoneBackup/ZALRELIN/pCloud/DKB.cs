namespace A;

internal sealed class DKB
{
	internal static WRB I(object value)
	{
		return (WRB)value;
	}
}
