/*
 * Describes one backup folder on disk through IBackupFileInfo. Each database path property joins
 * FilePath with a fixed file name, and the photo and video properties join it with a subfolder
 * name. No property checks that the file exists. Name is never assigned, so it stays empty, and
 * Device always returns null and IsEncryption always false.
 */
using System;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup
{
    public class BackupDiretoryInfo : IBackupFileInfo
    {
        #region 数据定义
        private iCloudDevice device = null;
        private string name = string.Empty;
        private string filePath = string.Empty;
        /// <summary>
        /// Set once when the object is built, so CreationTime reports when this instance was
        /// created, not any timestamp read from the folder.
        /// </summary>
        private DateTime createTime =DateTime.Now;
        #endregion

        /// <summary>
        /// Stores the path exactly as given, without checking that it exists, so every path
        /// property may point at missing files.
        /// </summary>
        public BackupDiretoryInfo (string backupDiretory )
        {
            filePath = backupDiretory;
        }
       
        #region IBackupFileInfo Members

        public string SMSDBFullPath
        {
            get { return Path.Combine(FilePath, "3d0d7e5fb2ce288813306e4d4636395e047a3d28"); }
        }

        public string ContactDBFullPath
        {
            get { return Path.Combine(FilePath, "31bb7ba8914766d4ba40d6dfb6113c8b614be442"); }
        }

        public string ContactImageDBFullPath
        {
            get { return Path.Combine(FilePath, "cd6702cea29fe89cf280a76794405adb17f9a0ee"); }
        }

        public string ContactAccountDBFullPath
        {
            get { return Path.Combine(FilePath, "943624fd13e27b800cc6d9ce1100c22356ee365c"); }
        }
        public string CalllogDBFullPath
        {
            get { return Path.Combine(FilePath, "2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca"); }
        }
        public string CalllogDBFullPath_iOS8
        {
            get { return Path.Combine(FilePath, "5a4935c78a5255723f707230a451d79c540d2741"); }
        }
        public string CalendarDBFullPath
        {
            get { return Path.Combine(FilePath, "2041457d5fe04d39d0ab481178355df6781e6858"); }
        }
        public string PhotoDBFullPath
        {
            get
            {
                // Reads the field directly, which gives the same value as FilePath.
                return Path.Combine(filePath,"Photo");
            }
        }
        public string VideoDBFullPath
        {
            get
            {
                return Path.Combine(filePath, "AppVideo");
            }
        }
        

        public string Name
        {
            get { return name; }
        }

        public string FilePath
        {
            get { return filePath; }
        }

        public DateTime CreationTime
        {
            get { return createTime; }
        }

        public ZALRELIN.Device.IMobileDevice Device
        {
            get {return null ; }
        }
        public bool IsEncryption
        {
            get { return false; }
        }

        public void Delete()
        {
            if (device != null)
            {
                device.DisConnect();
                device.Dispose();
                device = null;
            }
            // The recursive flag removes every file and subfolder as well. Directory.Delete throws
            // if the folder is already gone, so a second call to Delete fails.
            Directory.Delete(FilePath, true);
        }
        public string GetPhotoPath(string path)
        {
            return string.Empty;
        }

        

        #endregion
    }
}
