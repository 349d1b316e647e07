using System;

namespace A;

internal sealed class JFB
{
	internal static RuntimeTypeHandle I()
	{
		return typeof(OTB).TypeHandle;
	}
}
