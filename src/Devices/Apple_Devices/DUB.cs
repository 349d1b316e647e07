namespace A;

internal sealed class DUB
{
	internal static UTB I(object value)
	{
		return (UTB)value;
	}
}
