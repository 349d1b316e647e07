namespace A;

internal sealed class AFB
{
	internal static FAB I;
}
