namespace A;

internal sealed class NFB
{
	internal static QTB I;
}
