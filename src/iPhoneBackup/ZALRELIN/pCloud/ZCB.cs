namespace A;

internal sealed class ZCB
{
	internal static byte[] I(int length)
	{
		return new byte[length];
	}
}
