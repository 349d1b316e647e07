namespace A;

internal sealed class VFB
{
	internal static BTB I;
}
