namespace A;

internal sealed class QUB
{
	internal static bool I(JHB left, JHB right)
	{
		return JHB.I(left, right);
	}
}
