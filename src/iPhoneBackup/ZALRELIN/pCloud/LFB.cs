namespace A;

internal sealed class LFB
{
	internal static object[] I(int length)
	{
		return new object[length];
	}
}
