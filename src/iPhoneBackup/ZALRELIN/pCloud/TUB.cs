namespace A;

internal sealed class TUB
{
	internal static nuint I(object[] items)
	{
		return (nuint)items.Length;
	}
}
