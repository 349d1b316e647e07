namespace A;

internal sealed class LKB
{
	internal static VRB I(object value)
	{
		return (VRB)value;
	}
}
