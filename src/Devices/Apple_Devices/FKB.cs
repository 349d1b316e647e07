namespace A;

internal sealed class FKB
{
	internal static string I(object first, object second)
	{
		return string.Concat(first, second);
	}
}
