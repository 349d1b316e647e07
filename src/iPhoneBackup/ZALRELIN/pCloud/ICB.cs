using System;
using ZALRELIN.Device.iCloudBackup;

namespace A;

internal sealed class ICB
{
	internal static RuntimeTypeHandle I()
	{
		return typeof(DownloadRecord).TypeHandle;
	}
}
