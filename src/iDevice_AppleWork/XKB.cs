using System;

namespace A;

internal sealed class XKB
{
	internal static DBNull I(object value)
	{
		return value as DBNull;
	}
}
