using System.IO;

namespace A;

internal sealed class FUB
{
	internal static MemoryStream I;
}
