using System;

namespace A;

internal sealed class EKB
{
	internal static EventHandler I(object value)
	{
		return (EventHandler)value;
	}
}
