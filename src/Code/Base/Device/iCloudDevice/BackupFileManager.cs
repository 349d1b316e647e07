/*
 * Builds the list of backups by scanning one fixed base folder, turning each immediate subfolder
 * into a BackupDiretoryInfo.
 */
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup
{
    public static class BackupDiretoryManager
    {
        public static IBackupFileInfo[] GetAllBackupDiretoryInfo()
        {
            List<IBackupFileInfo> list = new List<IBackupFileInfo>();
            string baseDir="G:\\icloud";
            // When the base folder is missing, the method returns an empty array rather than null.
            if (Directory.Exists(baseDir))
            {
                string[] dirs = Directory.GetDirectories(baseDir);
                foreach (var item in dirs)
                {
                    BackupDiretoryInfo dirInfo = new BackupDiretoryInfo(item);
                    list.Add(dirInfo);
                }
            }
            return list.ToArray();
        }

    }
}
