namespace A;

internal sealed class FCB
{
	internal static VHB I(object value)
	{
		return (VHB)value;
	}
}
