namespace A;

internal sealed class VUB
{
	internal static JHB I(JHB left, JHB right)
	{
		return JHB.LL(left, right);
	}
}
