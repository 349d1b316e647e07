using System;
using System.IO;
using System.Text.RegularExpressions;
using DeviceChannel;
using IOSData;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Folder names of a downloaded package, its DownloadRecord.xml, and file renames.
    /// </summary>
    internal static class iCloudDataHelper
    {
        public const string ConfigFolderName = "config";
        public const string DownloadFolderName = "download";
        public const string ExtractFolderName = "extract";
        public const string PhotoFolderName = "Photo";
        public const string VideoFolderName = "Video";
        public const string MessageFolderName = "Message";
        public const string ManifestFileName = "Manifest.db";
        private static Regex indexSuffixPattern = new Regex(@"_\d{1}_\d{6,}$");

        /// <summary>
        /// The folder where the data folders of a downloaded package are made.
        /// </summary>
        public static string GetTempFolder(iCloudData data)
        {
            return Path.Combine(Path.GetTempPath(), data.UDID, Path.GetFileName(data.PackagePath));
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
                System.Diagnostics.Trace.WriteLine("DeleteFolder error " + ex.Message);
            }
        }

        public static bool AddUpdateDownloadRecord(DownloadRecord record)
        {
            try
            {
                return !string.IsNullOrEmpty(record.PackagePath) && record.Save();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("AddUpdateDownloadRecord error " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Renames the file named by its id to the name of its backup path ("name_N.ext" when taken).
        /// </summary>
        public static void RenameManifestFile(string directory, string fileID, string fileName)
        {
            string sourceFile = Path.Combine(directory, fileID);
            if (!File.Exists(sourceFile))
            {
                return;
            }
            try
            {
                string targetName = Path.GetFileName(fileName);
                if (targetName.Contains("~/"))
                {
                    targetName = targetName.Remove(0, targetName.IndexOf("~/"));
                    int dotIndex = targetName.LastIndexOf(".");
                    if (indexSuffixPattern.IsMatch(targetName.Substring(dotIndex + 1)))
                    {
                        targetName = targetName.Remove(dotIndex);
                    }
                }
                File.Move(sourceFile, Path.Combine(directory, GetUniqueFileName(directory, targetName)));
            }
            catch
            {
                System.Diagnostics.Trace.WriteLine("RenameManifestFile error " + fileName);
            }
        }

        public static string GetUniqueFileName(string directory, string fileName)
        {
            if (!File.Exists(Path.Combine(directory, fileName)))
            {
                return fileName;
            }
            string baseName = Path.GetFileNameWithoutExtension(fileName);
            string extension = Path.GetExtension(fileName);
            for (int index = 0; ; index++)
            {
                string candidate = string.Format("{0}_{1}{2}", baseName, index, extension);
                if (!File.Exists(Path.Combine(directory, candidate)))
                {
                    return candidate;
                }
            }
        }

        /// <summary>
        /// All 8 types downloaded: completed; some: partial; none: not downloaded; no list: the saved state.
        /// </summary>
        public static DownloadStatus GetDownloadState(string downloadTypeList, int downloadState)
        {
            if (string.IsNullOrEmpty(downloadTypeList))
            {
                return (DownloadStatus)downloadState;
            }
            int count = downloadTypeList.Split(new char[] { '_', '|' }, StringSplitOptions.RemoveEmptyEntries).Length;
            return count >= 8 ? DownloadStatus.Completed : count == 0 ? DownloadStatus.None : DownloadStatus.Partial;
        }
    }
}
