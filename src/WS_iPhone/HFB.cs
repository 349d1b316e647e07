namespace A;

internal sealed class HFB
{
	internal static KAB I;
}
