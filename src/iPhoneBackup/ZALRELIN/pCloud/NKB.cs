namespace A;

internal sealed class NKB
{
	internal static byte[] I(object value)
	{
		return (byte[])value;
	}
}
