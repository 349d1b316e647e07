using System;

namespace A;

internal sealed class MKB
{
	internal static IDisposable I(object value)
	{
		return value as IDisposable;
	}
}
