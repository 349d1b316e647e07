using System;

namespace A;

internal sealed class GFB
{
	internal static RuntimeTypeHandle I()
	{
		return typeof(STB).TypeHandle;
	}
}
