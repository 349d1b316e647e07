using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class AppTests
    {
        private static bool Run(IAsyncTask task)
        {
            ((AsyncTask)task).Start(ExpectTaskState.Synchronize);
            return task.WaitTaskDone();
        }

        private static string Plist(string body)
        {
            return "<plist version=\"1.0\"><dict>" + body + "</dict></plist>";
        }

        [Fact]
        public void ListsThirdPartyAppsOfDockPagesAndFolders()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddPlist("HomeDomain", "Library/SpringBoard/IconState.plist", Plist(
                    "<key>buttonBar</key><array><string>com.apple.mobilephone</string><string>com.example.dock</string></array>" +
                    "<key>iconLists</key><array><array><string>com.example.page</string><string>com.apple.camera</string>" +
                    "<dict><key>displayName</key><string>Games</string><key>iconLists</key><array><array><string>com.example.folder</string>" +
                    "<string>com.example.page</string></array></array></dict></array></array>"));
                var apps = (AppListItemList)fx.Open().AppListManager.AppList;

                Assert.True(Run(apps.Load(null, null)));
                Assert.Equal(new[] { "com.example.dock", "com.example.page", "com.example.folder" }, apps.Select(a => a.Id).ToArray());
                Assert.Equal(SyncState.IsSynced, apps.SyncState);
            }
        }

        [Fact]
        public void ListsAndExportsTheDocumentsOfAppsGroupedByApp()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddFile("AppDomain-com.example.reader", "Documents/report.pdf", Encoding.ASCII.GetBytes("%PDF"));
                fx.AddFile("AppDomain-com.example.reader", "Library/cache.db", new byte[8]);
                fx.AddFile("AppDomain-com.example.reader", "Documents/empty.txt", new byte[0]);
                fx.AddFile("AppDomainGroup-group.net.whatsapp.WhatsApp.shared", "Message/Media/a.jpg", new byte[3]);
                fx.AddFile("AppDomain-net.whatsapp.WhatsApp", "Documents/b.mp4", new byte[5]);
                AppDocumentList apps = fx.Open().AppDocumentManager.Apps;

                Assert.True(Run(apps.Load(null, null)));
                Assert.Equal(new[] { "com.example.reader : Documents/report.pdf Text 4", "net.whatsapp.WhatsApp WhatsApp: Documents/b.mp4 Video 5, Message/Media/a.jpg Photo 3" },
                    apps.Select(a => a.AppId + " " + a.AppName + ": " + string.Join(", ", a.Documents.Select(d => d.Path + " " + d.MediaType + " " + d.Size).OrderBy(d => d))).OrderBy(a => a).ToArray());
                string file = Path.Combine(fx.PackagePath, "export.pdf");
                Assert.True(Run(apps.First(a => a.AppId == "com.example.reader").Documents[0].Get(new FileProvider(file), null, null)));
                Assert.Equal("%PDF", File.ReadAllText(file));
            }
        }

        [Fact]
        public void ListsRingtonesWithNamesAndTheEventsTheirSoundSettingsGiveThem()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddPlist("HomeDomain", "Library/Preferences/com.apple.springboard.plist", Plist("<key>ringtone</key><string>itunes:5E9B0F06B7A1B5C3</string>" +
                    "<key>sms-sound-identifier</key><string>itunes:5E9B0F06B7A1B5C3</string><key>new-mail-sound-identifier</key><string>system:Ding</string>" +
                    "<key>silent-vibrate</key><false/>"));
                fx.AddFile("TonesDomain", "Ringtones/ABCD.m4r", new byte[6]);
                fx.AddFile("TonesDomain", "Ringtones/Other.m4r", new byte[2]);
                File.WriteAllText(Path.Combine(fx.PackagePath, "0", "5e95bc577c6bbd26b76d23faac9233507f12fc27"), Plist("<key>Ringtones</key><dict>" +
                    "<key>ABCD.m4r</key><dict><key>Name</key><string>My Song</string><key>GUID</key><string>5E9B0F06B7A1B5C3</string></dict></dict>"));
                var device = fx.Open();

                Assert.True(Run(device.RingtoneManager.Load(null, null)));
                Assert.Equal(new[] { "My Song ABCD.m4r 3 6", "Other Other.m4r 0 2" },
                    ((RingtoneList)device.RingtoneManager.Ringtones).Select(r => r.Title + " " + r.FileName + " " + (int)r.Type + " " + r.Size).OrderBy(r => r).ToArray());
                Ringtone song = ((RingtoneList)device.RingtoneManager.Ringtones).Single(r => r.Title == "My Song");
                using (Stream playing = song.Open(FileStreamAccess.Read, FileOptions.None))
                using (Stream exporting = song.Open(FileStreamAccess.Read, FileOptions.None))
                    Assert.Equal(new[] { 6L, 6L }, new[] { playing.Length, exporting.Length });
                SoundSettingManager sound = device.Settings.SoundSetting;
                Assert.Equal(new object[] { "itunes:5E9B0F06B7A1B5C3", "system:Ding", "", false, true },
                    new object[] { sound.CallRingtone, sound.NewmailRingtone, sound.VoicemailRingtone, sound.SilentVibrate, sound.RingVibrate });
            }
        }

        [Fact]
        public void ShowsHomeAndLockWallpapersWithPresetsFlagged()
        {
            using (var fx = new BackupFixture())
            {
                byte[] preset = Encoding.ASCII.GetBytes("preset picture");
                fx.AddFile("HomeDomain", "Library/SpringBoard/LockBackground.cpbitmap", preset);
                fx.AddFile("HomeDomain", "Library/SpringBoard/HomeBackground.cpbitmap", Encoding.ASCII.GetBytes("own picture"));
                WallpaperBlacklist.PresetMD5s.Add(string.Concat(MD5.Create().ComputeHash(preset).Select(b => b.ToString("x2"))));
                var manager = (WallpaperSettingManager)fx.Open().Settings.WallpapaperSetting;

                Assert.True(Run(manager.Load(null, null)));
                Assert.Equal(new[] { "Lock LockBackground.cpbitmap System 14", "Home HomeBackground.cpbitmap User 11" },
                    ((WallpaperList)manager.Items).Select(w => w.Type + " " + w.FileName + " " + w.Kind + " " + new System.IO.FileInfo(w.Path).Length).ToArray());
            }
        }

        [Fact]
        public void HomeScreenSharesTheLockWallpaperWhenItHasNoneOfItsOwn()
        {
            using (var fx = new BackupFixture())
            {
                string lockFile = fx.AddFile("HomeDomain", "Library/SpringBoard/LockBackground.cpbitmap", new byte[4]);
                var manager = (WallpaperSettingManager)fx.Open().Settings.WallpapaperSetting;

                Assert.True(Run(manager.Load(null, null)));
                Assert.Equal(new[] { lockFile, lockFile }, ((WallpaperList)manager.Items).Select(w => w.Path).ToArray());
            }
        }

        [Fact]
        public void BackupWithoutThemHasNoAppsDocumentsWallpapersOrRingtones()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddFile("HomeDomain", "Library/a.txt", new byte[1]);
                var device = fx.Open();
                var apps = (AppListItemList)device.AppListManager.AppList;
                var wallpapers = (WallpaperSettingManager)device.Settings.WallpapaperSetting;
                SoundSettingManager sound = device.Settings.SoundSetting;

                Assert.False(Run(apps.Load(null, null)));
                Assert.Equal(SyncState.SyncFailed, apps.SyncState);
                Assert.True(Run(wallpapers.Load(null, null)));
                Assert.Empty((WallpaperList)wallpapers.Items);
                Assert.True(Run(device.AppDocumentManager.Apps.Load(null, null)));
                Assert.Empty(device.AppDocumentManager.Apps);
                Assert.True(Run(device.RingtoneManager.Load(null, null)));
                Assert.Empty((RingtoneList)device.RingtoneManager.Ringtones);
                Assert.False(Run(sound.Load(null, null)));
                Assert.Equal(new object[] { "", SyncState.Miss, true }, new object[] { sound.CallRingtone, sound.SyncState, sound.KeyboardSound });
            }
        }
    }
}
