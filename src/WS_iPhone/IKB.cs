namespace A;

internal sealed class IKB
{
	internal static string I(string first, string second)
	{
		return first + second;
	}
}
