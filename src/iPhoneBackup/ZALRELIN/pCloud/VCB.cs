using System;

namespace A;

internal sealed class VCB
{
	internal static RuntimeTypeHandle I()
	{
		return typeof(NTB).TypeHandle;
	}
}
