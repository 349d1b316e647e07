using System;
using System.Data.SQLite;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Claunia.PropertyList;

// One test at a time: under Mono, System.Drawing (libgdiplus) and the native SQLite are not safe to drive from
// several test classes at once.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    /// <summary>
    /// A backup package in a temp folder: DownloadRecord.xml and snapshot folders of files named by
    /// sha1("Domain-relativePath"), each snapshot with its Manifest.db.
    /// </summary>
    sealed class BackupFixture : IDisposable
    {
        public BackupFixture(string productVersion = "12.1")
        {
            PackagePath = Path.Combine(Path.GetTempPath(), "pkg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(PackagePath);
            new DownloadRecord { PackagePath = PackagePath, OsVersion = productVersion, DeviceName = "Test iPhone", DeviceType = "iPhone10,4", UDID = "0123456789abcdef0123456789abcdef01234567" }.Save();
        }

        public string PackagePath { get; }

        public string AddFile(string domain, string relativePath, byte[] data, int snapshot = 0)
        {
            string id = BitConverter.ToString(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(domain + "-" + relativePath))).Replace("-", "").ToLowerInvariant();
            string dir = Path.Combine(PackagePath, snapshot.ToString());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, id);
            File.WriteAllBytes(path, data);
            var file = new NSDictionary { { "Size", data.Length }, { "Birth", 1500000000 }, { "LastModified", 1500000000 } };
            var archive = new NSDictionary { { "$objects", new NSArray(new NSString("$null"), file) } };
            using (var conn = new SQLiteConnection("Data Source=" + Path.Combine(dir, "Manifest.db")))
            {
                conn.Open();
                var cmd = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Files (fileID TEXT PRIMARY KEY, domain TEXT, relativePath TEXT, flags INTEGER, file BLOB);"
                    + "INSERT OR REPLACE INTO Files VALUES (@id, @domain, @path, 1, @file)", conn);
                cmd.Parameters.AddWithValue("@id", id);
                cmd.Parameters.AddWithValue("@domain", domain);
                cmd.Parameters.AddWithValue("@path", relativePath);
                cmd.Parameters.AddWithValue("@file", BinaryPropertyListWriter.WriteToArray(archive));
                cmd.ExecuteNonQuery();
            }
            return path;
        }

        public string AddDb(string domain, string relativePath, string sql, int snapshot = 0)
        {
            string temp = Path.Combine(PackagePath, Guid.NewGuid().ToString("N"));
            using (var conn = new SQLiteConnection("Data Source=" + temp + ";Pooling=False"))
            {
                conn.Open();
                new SQLiteCommand(sql, conn).ExecuteNonQuery();
            }
            byte[] data = File.ReadAllBytes(temp);
            File.Delete(temp);
            return AddFile(domain, relativePath, data, snapshot);
        }

        public string AddPlist(string domain, string relativePath, string xmlPlist, int snapshot = 0)
        {
            return AddFile(domain, relativePath, Encoding.UTF8.GetBytes(xmlPlist), snapshot);
        }

        public iCloudDevice Open()
        {
            var manager = new iCloudDataManager();
            return manager.Open(manager.Add(PackagePath));
        }

        public void Dispose()
        {
            SQLiteConnection.ClearAllPools();
            GC.Collect();
            GC.WaitForPendingFinalizers();
            Directory.Delete(PackagePath, true);
        }
    }
}
