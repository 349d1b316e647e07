namespace A;

internal sealed class FFB
{
	internal static DTB I;
}
