using System.Collections.Generic;

namespace A;

internal sealed class HUB
{
	internal static IList<string> I;
}
