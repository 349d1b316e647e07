namespace A;

internal sealed class HCB
{
	internal static string I(object value)
	{
		return (string)value;
	}
}
