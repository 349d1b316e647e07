using System;

namespace A;

internal sealed class VKB
{
	internal static bool I(DateTime left, DateTime right)
	{
		return left != right;
	}
}
