namespace A;

internal sealed class SKB
{
	internal static string I(string first, string second, string third)
	{
		return first + second + third;
	}
}
