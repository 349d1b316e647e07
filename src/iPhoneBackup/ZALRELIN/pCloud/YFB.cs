using System;

namespace A;

internal sealed class YFB
{
	internal static bool I(IntPtr left, nint right)
	{
		return left == right;
	}
}
