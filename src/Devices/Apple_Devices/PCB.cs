namespace A;

internal sealed class PCB
{
	internal static MAB I;
}
