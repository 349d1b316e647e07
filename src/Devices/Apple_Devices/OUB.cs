namespace A;

internal sealed class OUB
{
	internal static JHB I(JHB left, JHB right)
	{
		return JHB.DL(left, right);
	}
}
