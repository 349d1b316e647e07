namespace A;

internal sealed class AKB
{
	internal static string I;
}
