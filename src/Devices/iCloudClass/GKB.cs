namespace A;

internal sealed class GKB
{
	internal static EKQ I;
}
