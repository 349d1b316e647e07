using System;

namespace A;

internal sealed class GUB
{
	internal static DateTime I(DateTime time, TimeSpan offset)
	{
		return time + offset;
	}
}
