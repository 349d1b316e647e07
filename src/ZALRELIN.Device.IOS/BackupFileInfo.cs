using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// A downloaded backup package: a folder of numbered snapshot folders holding files named by their id.
    /// </summary>
    public class BackupFileInfo : MutableDirectoryInfo, IIOSBackupStorage
    {
        public BackupFileInfo(string packagePath)
            : base(packagePath)
        {
        }

        public string FilePath
        {
            get { return FullName; }
        }

        public string UDID { get; set; }

        public string Model { get; set; }

        /// <summary>
        /// The file of the newest snapshot that holds it; else its place in snapshot "0".
        /// </summary>
        public IFileInfo GetBackupFile(string fileId)
        {
            for (int i = GetDirectories("*").Length - 1; i > 0; --i)
            {
                string path = Path.Combine(FullName, i.ToString(), fileId);
                if (File.Exists(path))
                {
                    return new MutableFileInfo(path);
                }
            }
            return new MutableFileInfo(Path.Combine(FullName, "0", fileId));
        }
    }
}
