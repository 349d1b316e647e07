namespace A;

internal sealed class SCB
{
	internal static GAB I(object value)
	{
		return (GAB)value;
	}
}
