namespace A;

internal sealed class PUB
{
	internal static byte[] I(object value)
	{
		return value as byte[];
	}
}
