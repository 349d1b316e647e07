using System;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class DeviceTests
    {
        static void Run(IAsyncTask task)
        {
            ((AsyncTask)task).Start(ExpectTaskState.Synchronize);
            Assert.True(task.WaitTaskDone(), task.ErrorText);
        }

        [Fact]
        public void OpensPackageWithDeviceInfoAndStorageFromTheFolder()
        {
            using (var fx = new BackupFixture("11.4.1"))
            {
                fx.AddFile("HomeDomain", "Library/a.txt", new byte[100]);
                var device = fx.Open();
                Run(device.DeviceInfo.GetLoadTask(null, null));
                Run(device.StorageInfos.Load(null, null));

                Assert.Equal(new Version(11, 4, 1), device.Version);
                Assert.Equal("Test iPhone", device.DeviceInfo.DisplayName);
                Assert.Equal("iPhone10,4", device.DeviceInfo.Model);
                Assert.Equal("11.4.1", device.DeviceInfo.OSVersion);
                long size = new DirectoryInfo(fx.PackagePath).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length);
                Assert.Equal(size, device.StorageInfos.Memory.Total);
                Assert.Equal(size, device.StorageInfos.Memory.Used);
            }
        }

        [Fact]
        public void FindsFilesThroughManifestDbAndManifestXmlMerged()
        {
            using (var fx = new BackupFixture())
            {
                string id = BackupService.GetBackupFileId("MediaDomain", "Media/Recordings/1.m4a");
                Directory.CreateDirectory(Path.Combine(fx.PackagePath, "0"));
                File.WriteAllText(Path.Combine(fx.PackagePath, "0", "Manifest.xml"), "<root><file><domain>MediaDomain</domain>"
                    + "<relativePath>Media/Recordings/1.m4a</relativePath><hashName>" + id + "</hashName><size>3</size><type>1</type></file></root>");
                File.WriteAllBytes(Path.Combine(fx.PackagePath, "0", id), new byte[3]);
                string db = fx.AddFile("HomeDomain", "Library/Notes/a.txt", Encoding.UTF8.GetBytes("note"), 1);
                var backup = fx.Open().BackupDirectoryInfo;

                var fromXml = backup.ManifestDB.SearchItems(new BackupSearchRole("MediaDomain", BackupPathMatchType.Equal, new[] { "m4a" })).Single();
                Assert.Equal(3, fromXml.FileLength);
                Assert.True(File.Exists(backup.GetBackupFilePath(fromXml.FileId)));
                var fromDb = backup.ManifestDB.SearchItems(new BackupSearchRole("HomeDomain", MbdbFileType.File, "Library/Notes", null) { PathMatchType = BackupPathMatchType.StartsWith }).Single();
                Assert.Equal(4, fromDb.FileLength);
                Assert.Equal(db, backup.GetBackupFilePath(fromDb.Domain, fromDb.Path));
            }
        }

        [Fact]
        public void SearchesManifestXmlWithoutDomainOrWithoutConditions()
        {
            using (var fx = new BackupFixture())
            {
                Directory.CreateDirectory(Path.Combine(fx.PackagePath, "0"));
                File.WriteAllText(Path.Combine(fx.PackagePath, "0", "Manifest.xml"), "<root><file><domain>AppDomainGroup-group.com.kik.chat</domain>"
                    + "<relativePath>cores/private/A1/kik.sqlite</relativePath><hashName>0a</hashName><size>3</size><type>1</type></file></root>");
                var manifest = fx.Open().BackupDirectoryInfo.ManifestDB;

                Assert.Single(manifest.SearchItems(new BackupSearchRole(null, MbdbFileType.File, "kik.sqlite", null) { PathMatchType = BackupPathMatchType.EndsWith }));
                Assert.Single(manifest.SearchItems());
            }
        }

        [Fact]
        public void NewestSnapshotWins()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddFile("HomeDomain", "Library/SMS/sms.db", new byte[1]);
                string newest = fx.AddFile("HomeDomain", "Library/SMS/sms.db", new byte[2], 1);
                var backup = fx.Open().BackupDirectoryInfo;

                Assert.Equal(newest, backup.SMSDBFullPath);
                Assert.Equal(2, backup.ManifestDB.GetItem(BackupService.GetBackupFileId("HomeDomain", "Library/SMS/sms.db")).FileLength);
            }
        }

        [Fact]
        public void FolderWithoutOrWithCutShortRecordIsNoPackageAndMissingFileFallsToSnapshotZero()
        {
            using (var fx = new BackupFixture())
            {
                var manager = new iCloudDataManager();
                Assert.Null(manager.Add(Directory.CreateDirectory(Path.Combine(fx.PackagePath, "empty")).FullName));
                string cut = Directory.CreateDirectory(Path.Combine(fx.PackagePath, "cut")).FullName;
                File.WriteAllText(Path.Combine(cut, DownloadRecord.FileName), File.ReadAllText(Path.Combine(fx.PackagePath, DownloadRecord.FileName)).Substring(0, 80));
                Assert.Null(manager.Add(cut));
                Assert.Empty(manager.Packages);
                Assert.Equal(Path.Combine(fx.PackagePath, "0", "3d0d7e5fb2ce288813306e4d4636395e047a3d28"), fx.Open().BackupDirectoryInfo.SMSDBFullPath);
            }
        }

        [Fact]
        public void StringTableEntriesFitTheirOffsets()
        {
            var entries = new StreamReader(typeof(DownloadRecord).Assembly.GetManifestResourceStream("Lang.txt")).ReadToEnd()
                .Split('\n').Where(l => l.Contains('\t') && !l.StartsWith("#")).Select(l => l.Split('\t')).ToList();
            for (int i = 0; i + 1 < entries.Count; i++)
            {
                int chars = entries[i][1].Length;
                Assert.True(int.Parse(entries[i][0]) + 2 * chars + (2 * chars < 128 ? 1 : 2) <= int.Parse(entries[i + 1][0]), entries[i][1]);
            }
        }
    }
}
