using System.IO;

namespace A;

internal sealed class TCB
{
	internal static nuint I(DriveInfo[] items)
	{
		return (nuint)items.Length;
	}
}
