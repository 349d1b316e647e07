namespace A;

internal sealed class OKB
{
	internal static bool I(string left, string right)
	{
		return left == right;
	}
}
