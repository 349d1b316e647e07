namespace A;

internal sealed class RFB
{
	internal static WTB I;
}
