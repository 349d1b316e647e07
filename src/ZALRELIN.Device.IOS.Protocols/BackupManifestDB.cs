using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Text;
using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS.Protocols
{
    [Flags]
    public enum MbdbFileType : byte
    {
        File = 1,
        Directory = 2,
        SymbolicLink = 4
    }

    public enum BackupPathMatchType
    {
        Equal,
        KindExtension = Equal,
        StartsWith,
        EndsWith,
        Contains
    }

    public class MBFileRecord
    {
        public string Key;
        public string Domain;
        public string Path;
        public MbdbFileType FileType;
        public long FileLength;
        public DateTime TimeCreated;
        public DateTime TimeModified;

        public string FileId
        {
            get { return Key; }
        }
    }

    public class BackupSearchRole
    {
        public BackupSearchRole(string domain, MbdbFileType searchType, string relativePath, string[] extensions)
        {
            Domain = domain;
            SearchType = searchType;
            RelativePath = relativePath;
            Extensions = extensions;
        }

        public BackupSearchRole(string domain, BackupPathMatchType domainMatchType, string[] extensions)
            : this(domain, MbdbFileType.File, null, extensions)
        {
            DomainMatchType = domainMatchType;
        }

        public string Domain { get; set; }
        public MbdbFileType SearchType { get; set; }
        public string RelativePath { get; set; }
        public string[] Extensions { get; set; }
        public BackupPathMatchType DomainMatchType { get; set; }
        public BackupPathMatchType PathMatchType { get; set; }
    }

    public interface IBackupManifestDB : IDisposable
    {
        bool Exists { get; }
        IEnumerable<MBFileRecord> GetItems();
        IEnumerable<MBFileRecord> SearchItems(params BackupSearchRole[] conditions);
        MBFileRecord GetItem(string fileId);
        bool UpdateItems(IEnumerable<MBFileRecord> records);
    }

    /// <summary>
    /// Manifest.db of an iOS 10+ backup: table Files(fileID, domain, relativePath, flags, file).
    /// </summary>
    public class BackupManifestDB : IBackupManifestDB
    {
        private IFileProvider source;
        private Dictionary<string, MBFileRecord> files;

        private BackupManifestDB(IFileProvider source)
        {
            this.source = source;
        }

        public static IBackupManifestDB Create(IFileProvider source, bool needCreate)
        {
            return new BackupManifestDB(source);
        }

        public bool Exists
        {
            get { return source.Exists; }
        }

        private Dictionary<string, MBFileRecord> Files
        {
            get
            {
                if (files == null)
                {
                    files = new Dictionary<string, MBFileRecord>();
                    using (var conn = new SQLiteConnection("Data Source=" + source.FullName + ";Read Only=True"))
                    {
                        conn.Open();
                        using (var cmd = new SQLiteCommand("SELECT fileID, domain, relativePath, flags, file FROM Files", conn))
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                var record = new MBFileRecord();
                                record.Key = reader.GetString(0);
                                record.Domain = reader.GetString(1);
                                record.Path = reader.GetString(2);
                                record.FileType = (MbdbFileType)reader.GetInt32(3);
                                if (!reader.IsDBNull(4))
                                {
                                    ReadFileInfo(record, (byte[])reader.GetValue(4));
                                }
                                files[record.Key] = record;
                            }
                        }
                    }
                }
                return files;
            }
        }

        // the "file" column holds an archived MBFile: Size, Birth and LastModified (unix seconds)
        private static void ReadFileInfo(MBFileRecord record, byte[] data)
        {
            var root = (Claunia.PropertyList.NSDictionary)Claunia.PropertyList.PropertyListParser.Parse(data);
            foreach (var obj in (Claunia.PropertyList.NSArray)root["$objects"])
            {
                var dict = obj as Claunia.PropertyList.NSDictionary;
                if (dict != null && dict.ContainsKey("Size"))
                {
                    record.FileLength = ((Claunia.PropertyList.NSNumber)dict["Size"]).ToLong();
                    record.TimeCreated = FromUnixTime(dict, "Birth");
                    record.TimeModified = FromUnixTime(dict, "LastModified");
                    break;
                }
            }
        }

        private static DateTime FromUnixTime(Claunia.PropertyList.NSDictionary dict, string key)
        {
            var value = dict.ContainsKey(key) ? ((Claunia.PropertyList.NSNumber)dict[key]).ToLong() : 0;
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(value).ToLocalTime();
        }

        public IEnumerable<MBFileRecord> GetItems()
        {
            return Files.Values;
        }

        public IEnumerable<MBFileRecord> SearchItems(params BackupSearchRole[] conditions)
        {
            foreach (var record in Files.Values)
            {
                if (conditions == null || conditions.Length == 0 || Array.Exists(conditions, c => IsMatch(record, c)))
                {
                    yield return record;
                }
            }
        }

        private static bool IsMatch(MBFileRecord record, BackupSearchRole role)
        {
            return (record.FileType & role.SearchType) == record.FileType
                && IsMatch(record.Domain, role.Domain, role.DomainMatchType)
                && IsMatch(record.Path, role.RelativePath, role.PathMatchType)
                && (role.Extensions == null || role.Extensions.Length == 0
                    || Array.Exists(role.Extensions, e => record.Path.EndsWith("." + e, StringComparison.OrdinalIgnoreCase)));
        }

        private static bool IsMatch(string value, string condition, BackupPathMatchType matchType)
        {
            if (string.IsNullOrEmpty(condition))
            {
                return true;
            }
            switch (matchType)
            {
                case BackupPathMatchType.StartsWith:
                    return value.StartsWith(condition);
                case BackupPathMatchType.EndsWith:
                    return value.EndsWith(condition);
                case BackupPathMatchType.Contains:
                    return value.Contains(condition);
                default:
                    return value == condition;
            }
        }

        public MBFileRecord GetItem(string fileId)
        {
            MBFileRecord record;
            Files.TryGetValue(fileId, out record);
            return record;
        }

        public bool UpdateItems(IEnumerable<MBFileRecord> records)
        {
            foreach (var record in records)
            {
                Files[record.FileId] = record;
            }
            return true;
        }

        public void Dispose()
        {
        }
    }

    public static class BackupService
    {
        /// <summary>
        /// The name of a file in a backup: lower-case hex SHA-1 of "Domain-relativePath".
        /// </summary>
        public static string GetBackupFileId(string domain, string relativePath)
        {
            return HashHelper.ComputeSHA1(domain + "-" + relativePath, Encoding.UTF8, false);
        }
    }
}
