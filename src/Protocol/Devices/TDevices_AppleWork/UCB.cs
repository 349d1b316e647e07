using System;

namespace A;

internal sealed class UCB
{
	internal static bool I(Guid left, Guid right)
	{
		return left == right;
	}
}
