using System;
using System.IO;
using System.Linq;
using System.Threading;
using DeviceChannel;
using IOSData;
using Xunit;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup.iCloudMac;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    /// <summary>
    /// Both back ends (Windows engine, Mac ibx) against the stand-in account folder of stubs/iCloudService.
    /// </summary>
    public class ICloudTests : IDisposable
    {
        const string Udid = "0123456789abcdef0123456789abcdef01234567";
        const string Photo = "Media/DCIM/100APPLE/IMG_1234.JPG";
        readonly string root = Path.Combine(Path.GetTempPath(), "icloud" + Guid.NewGuid().ToString("N"));

        public ICloudTests()
        {
            string account = Path.Combine(root, "account");
            using (var fx = new BackupFixture())
            {
                fx.AddFile("CameraRollDomain", Photo, new byte[3000]);
                fx.AddFile("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0002.JPG", new byte[200000]);
                foreach (string time in new[] { "2019-01-01T10:00:00", "2019-02-01T10:00:00" })
                {
                    fx.AddFile("HomeDomain", "Library/SMS/sms.db", new byte[time[6] - '0']);
                    string backup = Path.Combine(account, time.Substring(0, 10));
                    foreach (string file in Directory.GetFiles(fx.PackagePath, "*", SearchOption.AllDirectories))
                    {
                        string target = backup + file.Substring(fx.PackagePath.Length);
                        Directory.CreateDirectory(Path.GetDirectoryName(target));
                        File.Copy(file, target);
                    }
                    new DownloadRecord { PackagePath = backup, UDID = Udid, DeviceName = "Test iPhone", DeviceType = "iPhone10,4", OsVersion = "12.1", BackupTime = time }.Save();
                }
            }
            Account("pw", null);
            Environment.SetEnvironmentVariable("ICLOUD_ACCOUNT_FOLDER", account);
            iCloudBackupManager.DownloadFolderPath = Path.Combine(root, "downloads");
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        void Account(string password, string code)
        {
            File.WriteAllText(Path.Combine(root, "account", "account.txt"), "AppleID=me@example.com\nPassword=" + password + (code == null ? "" : "\nCode=" + code));
        }

        static AsyncTask Login(bool mac, string password, string codeAsked)
        {
            AsyncTask task = mac ? (AsyncTask)new MacLoginTask("me@example.com", password, null, null, null) : new LoginTask("me@example.com", password, null, null, null);
            task.StepChanged += (s, e) => { e.UserValue = codeAsked; e.Handled = codeAsked != null; };
            task.Start(ExpectTaskState.Synchronize);
            return task;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SignsInWithAndWithoutCodeAndRefusesWrongPasswordOrCode(bool mac)
        {
            Assert.True(Login(mac, "pw", null).IsSuccess);
            Assert.Equal("me@example.com", iCloudBackupManager.LoginAccountId);
            AsyncTask wrong = Login(mac, "bad", null);
            Assert.False(wrong.IsSuccess);
            Assert.Equal((int)iCloudErrorCode.UserOrPasswordError, wrong.ErrorCode);

            Account("pw", "123456");
            AsyncTask noCode = Login(mac, "pw", null);
            Assert.False(noCode.IsSuccess);
            Assert.Equal((int)iCloudErrorCode.ProtectedWithTwoStepVerification, noCode.ErrorCode);
            Assert.True(Login(mac, "pw", "123456").IsSuccess);
        }

        static T List<T>(bool mac, out int count)
        {
            IiCloudGetBackupInfoTask list = ((IiCloudLoginTask)Login(mac, "pw", null)).GetBackupList(null, null);
            Assert.True(list.WaitTaskDone(), list.ErrorText);
            count = list.BackupInfos.Count;
            return (T)list.LatestBackupInfos.Single();
        }

        static string DownloadWindows(int cancelAt, out int[] progress)
        {
            var data = List<iCloudData>(false, out int count);
            Assert.Equal(2, count);
            Assert.Equal(new DateTime(2019, 2, 1, 10, 0, 0), data.BackupTime);
            var percents = new System.Collections.Generic.List<int>();
            var done = new ManualResetEvent(false);
            ZALRELIN.Device.SyncCompletedEventArgs result = null;
            var download = new DeviceChannel.iCloudDevice(new iCloudDataManager(), data, (s, e) => { result = e; done.Set(); }, null);
            download.ReportProgressHandler += (s, e) => { percents.Add(e.ProgressPercentage); if (percents.Count == cancelAt) download.CancelDownload(); };
            download.StartDownloadiCloudData();
            Assert.True(done.WaitOne(20000));
            progress = percents.ToArray();
            Assert.Equal(cancelAt == 0, result.Result == SyncResult.Success);
            return data.PackagePath;
        }

        [Fact]
        public void WindowsListsDownloadsWithProgressCompositesAndExtractsPhotos()
        {
            string package = DownloadWindows(0, out int[] progress);
            Assert.Equal(100, progress.Last());
            Assert.Contains(progress, p => p > 0 && p < 90);
            var manager = new iCloudDataManager();
            iCloudData data = manager.Add(package);
            Assert.True(data.Composited);
            iCloudDevice device = manager.Open(data);
            Assert.Equal(3000, new FileInfo(device.BackupDirectoryInfo.GetBackupFilePath("CameraRollDomain", Photo)).Length);

            var done = new ManualResetEvent(false);
            new iCloudDownloadhelper(manager, data, (s, e) => done.Set(), null).StartDownloadiCloudData();
            Assert.True(done.WaitOne(20000));
            Assert.True(File.Exists(Path.Combine(data.TempFolder, iCloudDataHelper.PhotoFolderName, "IMG_1234.JPG")));
            iCloudDataHelper.DeleteFolder(Path.GetDirectoryName(data.TempFolder));
        }

        [Fact]
        public void WindowsDownloadsTheChosenOlderBackup()
        {
            IiCloudGetBackupInfoTask list = ((IiCloudLoginTask)Login(false, "pw", null)).GetBackupList(null, null);
            Assert.True(list.WaitTaskDone(), list.ErrorText);
            iCloudData older = list.BackupInfos.Cast<iCloudData>().Single(d => d.BackupTime.Month == 1);
            var done = new ManualResetEvent(false);
            new DeviceChannel.iCloudDevice(new iCloudDataManager(), older, (s, e) => done.Set(), null).StartDownloadiCloudData();
            Assert.True(done.WaitOne(20000));
            var manager = new iCloudDataManager();
            Assert.Equal(1, new FileInfo(manager.Open(manager.Add(older.PackagePath)).BackupDirectoryInfo.GetBackupFilePath("HomeDomain", "Library/SMS/sms.db")).Length);
        }

        [Fact]
        public void MacListsAndDownloadsWithProgressToAPackageTheDeviceOpens()
        {
            var info = List<iCloudMac.BackupFileInfo>(true, out int count);
            Assert.Equal(2, count);
            Assert.Equal(new DateTime(2019, 2, 1, 10, 0, 0), info.CreationTime);
            var task = new MaciCloudDownloadTask(info, iCloudBackupContentTypes.All, null, null);
            int progress = 0;
            task.ProgressChanged += (s, e) => progress = e.Percent < 100 ? Math.Max(progress, e.Percent) : progress;
            task.Start(ExpectTaskState.Synchronize);
            Assert.True(task.IsSuccess, task.ErrorText);
            Assert.InRange(progress, 1, 99);
            var manager = new iCloudDataManager();
            iCloudDevice device = manager.Open(manager.Add(info.PackagePath));
            Assert.Equal(3000, new FileInfo(device.BackupDirectoryInfo.GetBackupFilePath("CameraRollDomain", Photo)).Length);
        }

        [Fact]
        public void CancelledDownloadsLeaveNoHalfRecord()
        {
            string package = DownloadWindows(1, out int[] progress);
            DownloadRecord record = DownloadRecord.Load(package);
            Assert.False(record.Composited);
            Assert.NotEqual((int)DownloadStatus.Completed, record.DownloadState);
            Assert.False(Directory.Exists(Path.Combine(package, "0")));

            var info = List<iCloudMac.BackupFileInfo>(true, out int count);
            var task = new MaciCloudDownloadTask(info, iCloudBackupContentTypes.All, null, null);
            task.ProgressChanged += (s, e) => task.Cancel();
            task.Start(ExpectTaskState.Synchronize);
            Assert.False(task.IsSuccess);
            Assert.False(File.Exists(Path.Combine(info.PackagePath, DownloadRecord.FileName)));
        }
    }
}
