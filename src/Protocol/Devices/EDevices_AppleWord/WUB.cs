namespace A;

internal sealed class WUB
{
	internal static string I(string[] parts)
	{
		return string.Concat(parts);
	}
}
