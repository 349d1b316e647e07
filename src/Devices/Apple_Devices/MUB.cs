using System.Collections.Generic;

namespace A;

internal sealed class MUB
{
	internal static List<string> I;
}
