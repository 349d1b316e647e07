/*
 * Builds the device base info for an iCloud backup from its BackupFileInfo: its full path, UDID,
 * model and the iOS platform id, plus a fixed vendor, with the other text fields empty and the
 * last flag false.
 */
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class iCloudBackupBaseInfo : DeviceBaseInfo
    {

        public iCloudBackupBaseInfo(BackupFileInfo info)
            : base(info.FullName, info.UDID, string.Empty, "Apple", string.Empty, info.Model, MobilePlatformID.iOS, string.Empty, string.Empty, false)
        {
        }
    }
}
