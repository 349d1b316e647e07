namespace A;

internal sealed class PKB
{
	internal static RMB I(object value)
	{
		return (RMB)value;
	}
}
