using ZALRELIN.Device.iCloudBackup;

namespace A;

internal sealed class RCB
{
	internal static DownloadRecord I;
}
