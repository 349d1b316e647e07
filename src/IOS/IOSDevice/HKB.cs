namespace A;

internal sealed class HKB
{
	internal static string[] I(int length)
	{
		return new string[length];
	}
}
