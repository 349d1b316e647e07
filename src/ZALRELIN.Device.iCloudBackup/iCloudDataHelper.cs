using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Xml;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using A;

namespace ZALRELIN.Device.iCloudBackup
{
    internal static class iCloudDataHelper
    {
        public const int jh = 8;
        public const string ConfigFolderName = "config";
        public const string DownloadFolderName = "download";
        public const string ExtractFolderName = "extract";
        public const string PhotoFolderName = "Photo";
        public const string VideoFolderName = "Video";
        public const string MessageFolderName = "Message";
        private static Dictionary<string, string> backupPathCache = new Dictionary<string, string>();
        private static string mobileSyncBackupFolder = "Apple Computer/MobileSync/Backup";
        private static string dataPackagesFolder = "WCMDataPackages";
        public static string BackupFolderName = ".backup";
        public static string ManifestPlistFileName = "Manifest.plist";
        public static string ManifestMbdbFileName = "Manifest.mbdb";
        public static string ManifestFileName = "Manifest.db";
        public static string StatusPlistFileName = "Status.plist";
        public static string InfoPlistFileName = "Info.plist";
        public static string OL = "db";
        public static string PL = "source";
        public static string SL = string.Empty;
        public static string DownloadRecordFileName = "DownloadRecord.xml";
        public static string NL = string.Empty;
        private static Regex indexSuffixPattern = new Regex(@"_\d{1}_\d{6,}$");
        #region 路径处理
        public static string GetBackupPath(string name)
        {
            if (backupPathCache.ContainsKey(name))
            {
                return backupPathCache[name];
            }
            string backupPath = GetHiddenDirectory(mobileSyncBackupFolder);
            if (string.IsNullOrEmpty(backupPath))
            {
                return Path.Combine(Path.Combine(GetSystemRoot(), mobileSyncBackupFolder), name);
            }
            backupPath = Path.Combine(backupPath, name);
            backupPathCache.Add(name, backupPath);
            return backupPath;
        }

        public static string GetCsvFolder(QAB package)
        {
            string folderName = package.JL;
            DateTime date = package.DL;
            string folder = Path.GetDirectoryName(package.TL);
            folder = Path.GetDirectoryName(folder);
            folder = Path.Combine(folder, "csv");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                iCloudDataHelper.HideDirectory(folder);
            }
            folder = Path.Combine(folder, folderName);
            folder = Path.Combine(folder, date.ToString("yyyyMM"));
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
                iCloudDataHelper.HideDirectory(folder);
            }
            System.Diagnostics.Trace.WriteLine("获取 CSV 路径 " + folder);
            return folder;
        }

        public static string GetTempFolder(IOSData.iCloudData data)
        {
            return Path.Combine(Path.GetTempPath(), data.UDID, Path.GetFileName(data.PackagePath));
        }
        private static string GetHiddenDirectory(string relativePath)
        {
            string root = iCloudDataHelper.GetSystemRoot();
            string directory = Path.Combine(root, relativePath);
            try
            {
                if (!Directory.Exists(directory))
                {

                    Directory.CreateDirectory(directory);
                }
                iCloudDataHelper.HideDirectory(directory);

            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("获取 MobileSync Backup 位置异常 " + ex.Message);
                directory = string.Empty;

            }
            return directory;
        }
        private static string GetSystemRoot()
        {
            string root = string.Empty;
            if (!JEN.LL)
            {
                root = OZW.Z;
            }
            else
            {
                DirectoryInfo di = new DirectoryInfo(Environment.SystemDirectory);
                root = di.Root.Name;
            }
            return root;
        }

        public static string GetAppDataFolder()
        {
            string appData = string.Empty;
            try
            {
                if (!JEN.LL)
                {
                    appData = OZW.Z;
                }
                else
                {

                    string defaultPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                    appData = (string)Microsoft.Win32.Registry.GetValue("HKEY_CURRENT_USER\\Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\Shell Folders", "AppData", defaultPath);
                }
            }
            catch
            {
            }
            return appData;
        }

        public static void HideDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                return;
            }
            try
            {
                DirectoryInfo directory = new DirectoryInfo(path);
                if ((directory.Attributes & FileAttributes.Hidden) == 0)
                {
                    directory.Attributes |= FileAttributes.Hidden;

                }
            }
            catch
            {
            }
        }

        public static List<ZALRELIN.Device.iCloudBackup.DownloadRecord> LoadAllDownloadRecords()
        {
            List<ZALRELIN.Device.iCloudBackup.DownloadRecord> records = new List<ZALRELIN.Device.iCloudBackup.DownloadRecord>();
            if (!JEN.LL)
            {
                string backupRoot = GetSystemRoot();
                backupRoot = Path.Combine(backupRoot, mobileSyncBackupFolder);
                string crypticRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Cryptic");
                List<string> roots = new List<string>();
                roots.Add(backupRoot);
                roots.Add(crypticRoot);
                foreach (string root in roots)
                {
                    if (Directory.Exists(root))
                    {
                        DirectoryInfo rootInfo = new DirectoryInfo(root);
                        DirectoryInfo[] firstLevel = rootInfo.GetDirectories();
                        for (int firstIndex = 0; firstIndex < firstLevel.Length; firstIndex++)
                        {
                            DirectoryInfo firstDir = firstLevel[firstIndex];
                            DirectoryInfo[] secondLevel = firstDir.GetDirectories();
                            for (int secondIndex = 0; secondIndex < secondLevel.Length; secondIndex++)
                            {
                                DirectoryInfo secondDir = secondLevel[secondIndex];
                                if (!secondDir.Name.Equals(BackupFolderName))
                                {
                                    DirectoryInfo[] packageDirs = secondDir.GetDirectories();
                                    for (int packageIndex = 0; packageIndex < packageDirs.Length; packageIndex++)
                                    {
                                        DirectoryInfo packageDir = packageDirs[packageIndex];
                                        ZALRELIN.Device.iCloudBackup.DownloadRecord record = LoadDownloadRecord(packageDir.FullName);
                                        if (record != null)
                                        {
                                            records.Add(record);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                string systemRoot = Path.GetPathRoot(Environment.SystemDirectory);
                DriveInfo[] drives = DriveInfo.GetDrives();
                DriveInfo drive;
                for (int driveIndex = 0; driveIndex < drives.Length; driveIndex++)
                {
                    drive = drives[driveIndex];
                    if (drive.IsReady)
                    {
                        if (drive.DriveType == DriveType.Fixed)
                        {
                            if (drive.DriveType != DriveType.Removable)
                            {
                                string backupRoot = string.Empty;
                                if (string.Equals(drive.RootDirectory.Name, systemRoot))
                                {
                                    backupRoot = Path.Combine(drive.Name, mobileSyncBackupFolder);
                                }
                                else
                                {
                                    backupRoot = GetAppDataFolder();
                                    backupRoot = Path.Combine(backupRoot, mobileSyncBackupFolder);
                                }
                                if (Directory.Exists(backupRoot))
                                {
                                    DirectoryInfo rootInfo = new DirectoryInfo(backupRoot);
                                    DirectoryInfo[] firstLevel = rootInfo.GetDirectories();
                                    for (int firstIndex = 0; firstIndex < firstLevel.Length; firstIndex++)
                                    {
                                        DirectoryInfo firstDir = firstLevel[firstIndex];
                                        DirectoryInfo[] secondLevel = firstDir.GetDirectories();
                                        for (int secondIndex = 0; secondIndex < secondLevel.Length; secondIndex++)
                                        {
                                            DirectoryInfo secondDir = secondLevel[secondIndex];
                                            if (secondDir.Name.Equals(BackupFolderName))
                                            {
                                                continue;
                                            }
                                            DirectoryInfo[] packageDirs = secondDir.GetDirectories();
                                            for (int packageIndex = 0; packageIndex < packageDirs.Length; packageIndex++)
                                            {
                                                DirectoryInfo packageDir = packageDirs[packageIndex];
                                                ZALRELIN.Device.iCloudBackup.DownloadRecord record = LoadDownloadRecord(packageDir.FullName);
                                                if (record != null)
                                                {
                                                    records.Add(record);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }
            }
            return records;
        }
        #endregion


        public static string DataPackagesFolder
        {
            get
            {
                return Path.Combine(OZW.I, dataPackagesFolder);
            }
        }
        #region 下载记录读取
        public static ZALRELIN.Device.iCloudBackup.DownloadRecord LoadDownloadRecord(string packagePath)
        {
            try
            {
                string recordFile = Path.Combine(packagePath, DownloadRecordFileName);
                if (File.Exists(recordFile))
                {
                    using (FileStream stream = new FileStream(recordFile, FileMode.Open, FileAccess.Read))
                    {
                        if (stream.Length == 0)
                        {
                            return new ZALRELIN.Device.iCloudBackup.DownloadRecord();
                        }

                        XmlSerializer serializer = new XmlSerializer(typeof(ZALRELIN.Device.iCloudBackup.DownloadRecord));
                        XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                        ZALRELIN.Device.iCloudBackup.DownloadRecord record;
                        using (XmlReader reader = XmlReader.Create(stream, settings))
                        {
                            record = (ZALRELIN.Device.iCloudBackup.DownloadRecord)serializer.Deserialize(reader);
                        }
                        if (string.Equals(record.PackagePath, packagePath))
                        {
                            return record;
                        }
                        return new ZALRELIN.Device.iCloudBackup.DownloadRecord();
                    }
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("读取下载记录异常 " + ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }
            return null;
        }

        public static bool AddUpdateDownloadRecord(ZALRELIN.Device.iCloudBackup.DownloadRecord record)
        {
            try
            {
                if (record != null && !string.IsNullOrEmpty(record.PackagePath))
                {
                    string recordFile = Path.Combine(record.PackagePath, DownloadRecordFileName);
                    using (FileStream stream = new FileStream(recordFile, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite))
                    {
                        XmlSerializer serializer = new XmlSerializer(typeof(ZALRELIN.Device.iCloudBackup.DownloadRecord));
                        serializer.Serialize(stream, record);
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("保存下载记录异常 " + ex.Message);
                System.Diagnostics.Trace.WriteLine(ex.StackTrace);
            }
            return false;
        }
        #endregion
        #region 文件处理

        public static void RenameManifestFile(string directory, string fileName, string sourcePath)
        {
            string sourceFile = Path.Combine(directory, fileName);
            if (!File.Exists(sourceFile))
            {
                return;
            }
            try
            {
                string targetName = Path.GetFileName(sourcePath);
                if (targetName.Contains("~/"))
                {
                    int markerIndex = targetName.IndexOf("~/");
                    targetName = targetName.Remove(0, markerIndex);
                    int dotIndex = targetName.LastIndexOf(".");
                    string extension = targetName.Substring(dotIndex + 1);
                    if (indexSuffixPattern.IsMatch(extension))
                    {
                        targetName = targetName.Remove(dotIndex);
                    }
                }
                string uniqueName = GetUniqueFileName(directory, targetName);
                string targetFile = Path.Combine(directory, uniqueName);
                File.Move(sourceFile, targetFile);
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("文件移动异常 " + sourcePath);
            }
        }


        public static string GetSha1Hash(string prefix, string name)
        {
            string hash = string.Empty;
            try
            {
                string text = string.Format("{0}/{1}", prefix, name);
                SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
                StringBuilder builder = new StringBuilder();
                byte[] data = Encoding.UTF8.GetBytes(text);
                byte[] digest = sha1.ComputeHash(data);
                for (int index = 0; index < digest.Length; index++)
                {
                    builder.Append(digest[index].ToString("X2"));
                }
                hash = builder.ToString();
            }
            catch
            {
                hash = string.Empty;
            }
            return hash;
        }

        public static string GetUniqueFileName(string directory, string fileName)
        {
            string filePath = Path.Combine(directory, fileName);
            if (File.Exists(filePath))
            {
                string baseName = Path.GetFileNameWithoutExtension(fileName);
                string extension = Path.GetExtension(fileName);
                int index = 0;
                while (true)
                {
                    string candidate = string.Format("{0}_{1}{2}", baseName, index, extension);
                    string candidatePath = Path.Combine(directory, candidate);
                    if (File.Exists(candidatePath))
                    {
                        index++;
                        continue;
                    }
                    return candidate;
                }
            }
            return fileName;
        }
        #endregion

        public static DeviceChannel.DownloadStatus GetDownloadState(string value, int defaultValue)
        {
            EIB result = EIB.I;
            if (!string.IsNullOrEmpty(value))
            {
                string[] parts = value.Split(new string[1] { "_" }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 8)
                {
                    result = EIB.Z;
                }
                else
                {
                    if (parts.Length == 0)
                    {
                        result = EIB.I;
                    }
                    else
                    {
                        result = EIB.DL;
                    }
                }
            }
            else
            {
                result = (EIB)defaultValue;
            }
            return (DeviceChannel.DownloadStatus)result;
        }

        public static void DeleteFolder(string directory)
        {
            try
            {
                if (Directory.Exists(directory))
                {
                    Directory.Delete(directory, true);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("删除目录异常 " + ex.Message);
            }
        }
    }
}
