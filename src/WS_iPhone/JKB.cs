namespace A;

internal sealed class JKB
{
	internal static string I(string first, string second, string third, string fourth)
	{
		return first + second + third + fourth;
	}
}
