using ZALRELIN.Common;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// The files of an iOS backup, by file id.
    /// </summary>
    public interface IIOSBackupStorage
    {
        IFileInfo GetBackupFile(string fileId);
    }
}
