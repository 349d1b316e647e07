using System;

namespace A;

internal sealed class PFB
{
	internal static RuntimeTypeHandle I()
	{
		return typeof(PTB).TypeHandle;
	}
}
