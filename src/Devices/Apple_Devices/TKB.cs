namespace A;

internal sealed class TKB
{
	internal static char[] I(int length)
	{
		return new char[length];
	}
}
