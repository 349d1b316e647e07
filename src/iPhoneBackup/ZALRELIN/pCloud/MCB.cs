using ZALRELIN.Device.iCloudBackup;

namespace A;

internal sealed class MCB
{
	internal static DownloadRecord I(object value)
	{
		return (DownloadRecord)value;
	}
}
