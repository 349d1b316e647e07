using System.IO;

namespace A;

internal sealed class WFB
{
	internal static nuint I(FileInfo[] items)
	{
		return (nuint)items.Length;
	}
}
