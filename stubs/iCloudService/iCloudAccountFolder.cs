// Stand-in for Apple's iCloud service (sign-in, backup list, file download), which cannot be reached here.
// It serves the backups of one account from a folder on this machine named by the environment variable
// ICLOUD_ACCOUNT_FOLDER. That folder holds account.txt (lines "AppleID=...", "Password=...", and "Code=..." when the
// account asks for a verification code) and one sub-folder per backup: a DownloadRecord.xml naming the device
// (UDID, DeviceName, DeviceType, OsVersion, BackupTime) and the snapshot folders 0, 1, ... with files named by id and
// their Manifest.db. Nothing reaches the network.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Xml.Serialization;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// A file of a backup as the service lists it: its manifest entry and where its bytes are.
    /// </summary>
    internal class iCloudFile
    {
        public int Snapshot;
        public string FileId;
        public string Domain;
        public string RelativePath;
        public long Flags;
        public byte[] File;
        public string Path;
        public long Length;
    }

    internal static class iCloudAccountFolder
    {
        public const string Setting = "ICLOUD_ACCOUNT_FOLDER";

        /// <summary>
        /// 0: signed in; 1: wrong Apple ID or password; 2: the account asks for its code and none or another was given.
        /// </summary>
        public static int SignIn(string appleId, string password, string code)
        {
            Dictionary<string, string> account = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(Path.Combine(Environment.GetEnvironmentVariable(Setting), "account.txt")))
            {
                int index = line.IndexOf('=');
                if (index > 0)
                {
                    account[line.Substring(0, index).Trim()] = line.Substring(index + 1).Trim();
                }
            }
            string expected;
            if (!string.Equals(account["AppleID"], appleId, StringComparison.OrdinalIgnoreCase) || account["Password"] != password)
            {
                return 1;
            }
            return account.TryGetValue("Code", out expected) && expected != code ? 2 : 0;
        }

        /// <summary>
        /// The backups, by device and then by time; PackagePath is the backup's folder, PackageSize its size.
        /// </summary>
        public static List<DownloadRecord> Backups()
        {
            List<DownloadRecord> backups = new List<DownloadRecord>();
            foreach (string folder in Directory.GetDirectories(Environment.GetEnvironmentVariable(Setting)))
            {
                string recordFile = Path.Combine(folder, DownloadRecord.FileName);
                if (!File.Exists(recordFile))
                {
                    continue;
                }
                DownloadRecord backup;
                using (FileStream stream = File.OpenRead(recordFile))
                {
                    backup = (DownloadRecord)new XmlSerializer(typeof(DownloadRecord)).Deserialize(stream);
                }
                backup.PackagePath = folder;
                backup.BackupTime = string.IsNullOrEmpty(backup.BackupTime) ? Directory.GetLastWriteTime(folder).ToString("s") : backup.BackupTime;
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    backup.PackageSize += new FileInfo(file).Length;
                }
                backups.Add(backup);
            }
            backups.Sort(delegate(DownloadRecord a, DownloadRecord b)
            {
                int result = string.CompareOrdinal(a.UDID, b.UDID);
                return result != 0 ? result : a.BackupedTime.CompareTo(b.BackupedTime);
            });
            return backups;
        }

        /// <summary>
        /// The files of a backup of one data type (the engine's domain names: Messages, CameraRoll, ...).
        /// </summary>
        public static List<iCloudFile> Files(string backupFolder, string type)
        {
            List<iCloudFile> files = new List<iCloudFile>();
            foreach (string snapshot in Directory.GetDirectories(backupFolder))
            {
                int index;
                string manifest = Path.Combine(snapshot, "Manifest.db");
                if (!int.TryParse(Path.GetFileName(snapshot), out index) || !File.Exists(manifest))
                {
                    continue;
                }
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + manifest + ";Read Only=True;Pooling=False"))
                {
                    connection.Open();
                    using (SQLiteDataReader reader = new SQLiteCommand("SELECT fileID, domain, relativePath, flags, file FROM Files", connection).ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            string path = Path.Combine(snapshot, reader.GetString(0));
                            if (TypeOf(reader.GetString(1), reader.GetString(2)) == type && File.Exists(path))
                            {
                                files.Add(new iCloudFile { Snapshot = index, FileId = reader.GetString(0), Domain = reader.GetString(1), RelativePath = reader.GetString(2),
                                    Flags = reader.GetInt64(3), File = reader.IsDBNull(4) ? null : (byte[])reader[4], Path = path, Length = new FileInfo(path).Length });
                            }
                        }
                    }
                }
            }
            return files;
        }

        public static byte[] ReadChunk(iCloudFile file, long offset, int count)
        {
            using (FileStream stream = File.OpenRead(file.Path))
            {
                stream.Position = offset;
                byte[] chunk = new byte[Math.Min(count, stream.Length - offset)];
                stream.Read(chunk, 0, chunk.Length);
                return chunk;
            }
        }

        private static string TypeOf(string domain, string path)
        {
            string extension = Path.GetExtension(path).ToLower();
            if (domain == "CameraRollDomain")
                return "CameraRoll";
            if (domain.StartsWith("AppDomain"))
                return extension == ".mov" || extension == ".mp4" ? "AppVideo" : extension == ".jpg" || extension == ".png" ? "AppPhoto" : null;
            if (domain == "MediaDomain" && path.StartsWith("Library/SMS/"))
                return "MessageAttachments";
            if (domain != "HomeDomain")
                return null;
            if (path.StartsWith("Library/SMS/"))
                return "Messages";
            if (path.StartsWith("Library/CallHistory"))
                return "CallHistory";
            if (path.StartsWith("Library/AddressBook/"))
                return "Contacts";
            return path.StartsWith("Library/Calendar/") ? "Calendar" : null;
        }
    }
}
