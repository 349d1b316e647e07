using System;

namespace A;

internal sealed class LCB
{
	internal static bool I(DateTime left, DateTime right)
	{
		return left > right;
	}
}
