namespace A;

internal sealed class OCB
{
	internal static VTB I(object value)
	{
		return (VTB)value;
	}
}
