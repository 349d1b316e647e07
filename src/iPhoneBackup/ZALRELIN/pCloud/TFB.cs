namespace A;

internal sealed class TFB
{
	internal static FAB I(object value)
	{
		return (FAB)value;
	}
}
