using System;
using ZALRELIN.Device.iCloudBackup;

namespace A;

internal sealed class DFB
{
	internal static RuntimeTypeHandle I()
	{
		return typeof(iCloudFileType).TypeHandle;
	}
}
