using System.IO;

namespace A;

internal sealed class JCB
{
	internal static nuint I(DirectoryInfo[] items)
	{
		return (nuint)items.Length;
	}
}
