namespace A;

internal sealed class QKB
{
	internal static NMB I(object value)
	{
		return (NMB)value;
	}
}
