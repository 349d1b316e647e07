namespace A;

internal sealed class EEB
{
	internal static nuint I(string[] items)
	{
		return (nuint)items.Length;
	}
}
