namespace A;

internal sealed class CUB
{
	internal static byte[] I;
}
