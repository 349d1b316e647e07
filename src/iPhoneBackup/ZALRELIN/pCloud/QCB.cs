using System;

namespace A;

internal sealed class QCB
{
	internal static RuntimeTypeHandle I()
	{
		return typeof(XTB).TypeHandle;
	}
}
