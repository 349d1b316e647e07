namespace A;

internal sealed class NCB
{
	internal static nuint I(byte[] items)
	{
		return (nuint)items.Length;
	}
}
