namespace A;

internal sealed class EFB
{
	internal static CAB I(object value)
	{
		return (CAB)value;
	}
}
