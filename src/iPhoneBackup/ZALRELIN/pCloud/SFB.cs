using System;

namespace A;

internal sealed class SFB
{
	internal static bool I(IntPtr left, nint right)
	{
		return left != right;
	}
}
