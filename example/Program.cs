using System;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackup;
using ZALRELIN.Device.iCloudBackup.iCloudMac;

namespace Example
{
    /// <summary>
    /// example &lt;packageFolder&gt; [domain path]: opens a downloaded backup package and prints what it holds.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length >= 3 && (args[0] == "--icloud" || args[0] == "--icloud-windows"))
            {
                string downloaded = DownloadFromICloud(args);
                if (downloaded == null)
                {
                    return 1;
                }
                args = new[] { downloaded };
            }
            // --deleted (anywhere): the families also recover deleted rows; they are printed marked "[deleted]".
            MobileResLoadWay loadWay = Array.IndexOf(args, "--deleted") >= 0 ? MobileResLoadWay.Deleted : MobileResLoadWay.Normal;
            args = Array.FindAll(args, a => a != "--deleted");
            if (args.Length != 1 && args.Length != 3)
            {
                Console.Error.WriteLine("usage: example [--deleted] <packageFolder> [domain path]");
                return 2;
            }
            var manager = new iCloudDataManager();
            IOSData.iCloudData package = manager.Add(args[0]);
            if (package == null)
            {
                Console.Error.WriteLine("No backup package (DownloadRecord.xml) in " + args[0]);
                return 1;
            }
            iCloudDevice device = manager.Open(package);

            Run(device.DeviceInfo.GetLoadTask(null, null));
            DeviceInfo info = device.DeviceInfo;
            Console.WriteLine("Device: {0} ({1}), iOS {2}, serial {3}", info.DisplayName, info.Model, info.OSVersion, info.SerialNumber);

            Run(device.StorageInfos.Load(null, null));
            IStorageSpaceInfo memory = device.StorageInfos.Memory;
            Console.WriteLine("Storage: {0} at {1}: used {2} of {3} bytes", memory.Name, memory.RootPath, memory.Used, memory.Total);

            if (args.Length == 3)
            {
                string path = device.BackupDirectoryInfo.GetBackupFilePath(args[1], args[2]);
                Console.WriteLine(File.Exists(path)
                    ? string.Format("File {0} {1}: {2} ({3} bytes)", args[1], args[2], path, new FileInfo(path).Length)
                    : string.Format("File {0} {1}: not in the backup", args[1], args[2]));
            }

            // Each family prints its data below, a few lines each:

            if (Run(device.ContactManager.Load(loadWay, null, null)))
            {
                foreach (Contact contact in device.ContactManager.Contacts)
                {
                    Console.WriteLine(Mark(contact) + "Contact {0} (account {1})", contact.FullName, contact.AccountName);
                    foreach (Contact.NormalProperty number in contact.PhoneNumbers)
                    {
                        Console.WriteLine("  phone {0}", number.Value);
                    }
                    foreach (Contact.NormalProperty email in contact.Emails)
                    {
                        Console.WriteLine("  e-mail {0}", email.Value);
                    }
                    foreach (Contact.GroupProperty group in contact.Groups)
                    {
                        Console.WriteLine("  group {0}", group.Name);
                    }
                }
            }

            if (Run(device.CalendarManager.Load(loadWay, null, null)))
            {
                foreach (Calendar calendar in device.CalendarManager.Calendars)
                {
                    Console.WriteLine("Calendar {0}", calendar.Title);
                }
                foreach (CalendarEvent calendarEvent in device.CalendarManager.Events)
                {
                    Console.Write(Mark(calendarEvent) + "Event {0} - {1}: {2}", calendarEvent.StartTime, calendarEvent.EndTime, calendarEvent.Title);
                    foreach (CalendarReminderItem alarm in (CalendarReminderList)calendarEvent.Reminders)
                    {
                        Console.Write(", alarm {0} min before", alarm.Minutes);
                    }
                    Console.WriteLine();
                }
            }

            if (Run(device.ReminderManager.Reminders.Load(loadWay, null, null)))
            {
                foreach (Reminder reminder in device.ReminderManager.Reminders)
                {
                    Console.WriteLine(Mark(reminder) + "Reminder [{0}] {1} (list {2}, due {3})", reminder.Completed ? "x" : " ", reminder.Title, reminder.List, reminder.DueTime);
                }
            }

            AlarmClockList alarms = (AlarmClockList)device.AlarmClockManager.Alarms;
            if (Run(alarms.Load(null, null)))
            {
                foreach (AlarmClock alarm in alarms)
                {
                    Console.WriteLine("Alarm {0:00}:{1:00} {2} (repeats: {3}, snooze: {4})", alarm.Hour, alarm.Minutes, alarm.Label, alarm.Repeat, alarm.Snooze);
                }
            }

            if (Run(device.CallLogManager.CallLog.Load(loadWay, null, null)))
            {
                foreach (ICallItem call in device.CallLogManager.CallLog)
                {
                    Console.WriteLine(Mark(call) + "Call {0} {1} {2} {3} ({4}), {5}", call.Time, call.CallType, call.ExtCallType, call.Number, call.Name, call.Duration);
                }
            }

            VoicemailList voicemails = device.VoicemailManager.Voicemails;
            if (Run(voicemails.Load(loadWay, null, null)))
            {
                foreach (Voicemail voicemail in voicemails)
                {
                    Console.WriteLine(Mark(voicemail) + "Voicemail {0} {1} {2} s, {3}", voicemail.AddedTime, voicemail.Number, voicemail.Duration, voicemail.State);
                }
                string file = Path.Combine(Path.GetTempPath(), "voicemail.amr");
                if (voicemails.Count > 0 && Run(voicemails[0].Get(new FileProvider(file), null, null)))
                {
                    Console.WriteLine("  exported to " + file);
                }
            }

            if (Run(device.RecordingManager.Load(null, null)))
            {
                foreach (RecordingMedia memo in device.RecordingManager.Voicememos)
                {
                    Console.WriteLine("Voice memo {0} {1} s: {2}", memo.AddedTime, memo.Duration, memo.Title);
                }
                string file = Path.Combine(Path.GetTempPath(), "voicememo.m4a");
                if (device.RecordingManager.Voicememos.Count > 0 && Run(device.RecordingManager.Voicememos[0].Get(new FileProvider(file), null, null)))
                {
                    Console.WriteLine("  exported to " + file);
                }
            }

            if (Run(device.PhotoManager.Load(null, null)))
            {
                foreach (PhotoFolder album in device.PhotoManager.Folders)
                {
                    Console.WriteLine("Album {0}: {1} items", album.Title, album.Items.Count);
                    foreach (Photo photo in album.Items)
                    {
                        Console.WriteLine("  {0} {1}, {2} bytes{3}", photo.MediaType, photo.FileName, photo.Size, photo.IsLivePhoto ? ", live photo " + photo.LivePhotoName : "");
                    }
                }
                foreach (FavoriteFolder album in device.PhotoManager.Favorites)
                {
                    Console.WriteLine("Favourite album {0}: {1} items", album.Title, album.Items.Count);
                }
                PhotoFolder camera = device.PhotoManager.Folders.CameraFolder;
                string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "photos")).FullName;
                if (camera != null && camera.Items.Count > 0 && camera.Items[0].MediaType == MediaType.Photo
                    && Run(camera.Items[0].Get(new FileProvider(Path.Combine(dir, camera.Items[0].FileName)), null, null))
                    && Run(camera.Items[0].GetThumbnail(new FileProvider(Path.Combine(dir, "thumbnail.jpg")), new System.Drawing.Size(160, 120), null, null)))
                {
                    Console.WriteLine("  exported {0} and its thumbnail to {1}", camera.Items[0].FileName, dir);
                }
                Photo heic = camera == null ? null : System.Linq.Enumerable.FirstOrDefault(camera.Items, p => p.IsHeifPhoto);
                if (heic != null)
                {
                    string jpeg = Path.Combine(dir, Path.ChangeExtension(heic.FileName, ".jpg"));
                    using (Stream source = heic.Open(ZALRELIN.Device.Base.Photos.IOSPhotoFileType.Adjustments, FileStreamAccess.Read, FileOptions.None))
                    using (Stream file = File.Create(jpeg))
                    {
                        source.CopyTo(file);
                    }
                    Console.WriteLine("  {0} as JPEG: {1}", heic.FileName, jpeg);
                }
            }

            if (Run(device.VideoManager.Load(null, null)))
            {
                foreach (VideoFolder folder in (VideoFolderList)device.VideoManager.Folders)
                {
                    foreach (Video video in folder.Items)
                    {
                        Console.WriteLine("Video {0} ({1}), {2} bytes", video.Title, video.FileName, video.Size);
                    }
                }
            }

            AppListItemList apps = (AppListItemList)device.AppListManager.AppList;
            if (Run(apps.Load(null, null)))
            {
                foreach (AppListItem app in apps)
                {
                    Console.WriteLine("App {0}", app.Id);
                }
            }

            AppDocumentList appDocs = device.AppDocumentManager.Apps;
            if (Run(appDocs.Load(null, null)))
            {
                foreach (AppDocumentItem app in appDocs)
                {
                    Console.WriteLine("App documents of {0} ({1}): {2}", app.AppId, app.AppName, app.Documents.Count);
                    foreach (AppDocumentFile doc in app.Documents)
                    {
                        Console.WriteLine("  {0} {1} bytes", doc.Path, doc.Size);
                    }
                }
                string file = Path.Combine(Path.GetTempPath(), "appdocument");
                if (appDocs.Count > 0 && Run(appDocs[0].Documents[0].Get(new FileProvider(file), null, null)))
                {
                    Console.WriteLine("  exported to " + file);
                }
            }

            IWallpaperSetting wallpapers = device.Settings.WallpapaperSetting;
            if (Run(wallpapers.Load(null, null)))
            {
                foreach (Wallpaper wallpaper in (WallpaperList)wallpapers.Items)
                {
                    Console.WriteLine("Wallpaper {0} ({1}): {2}", wallpaper.Title, wallpaper.Kind, wallpaper.Path);
                }
                string file = Path.Combine(Path.GetTempPath(), "wallpaper.cpbitmap");
                if (((WallpaperList)wallpapers.Items).Count > 0 && Run(((WallpaperList)wallpapers.Items)[0].Get(new FileProvider(file), null, null)))
                {
                    Console.WriteLine("  exported to " + file);
                }
            }

            if (Run(device.RingtoneManager.Load(null, null)))
            {
                SoundSettingManager sound = device.Settings.SoundSetting;
                Console.WriteLine("Tones: call {0}, text {1}, new mail {2}, voicemail {3}; vibrate on ring {4}, on silent {5}",
                    sound.CallRingtone, sound.SmsRingtone, sound.NewmailRingtone, sound.VoicemailRingtone, sound.RingVibrate, sound.SilentVibrate);
                foreach (Ringtone ringtone in (RingtoneList)device.RingtoneManager.Ringtones)
                {
                    Console.WriteLine("Ringtone {0} ({1}): {2}", ringtone.Title, ringtone.FileName, ringtone.Type);
                }
            }

            if (Run(device.SMSManager.Threads.Load(loadWay, null, null)))
            {
                foreach (SmsThread thread in device.SMSManager.Threads)
                {
                    Console.WriteLine("Conversation {0} ({1} messages)", thread.Name, thread.Items.Count);
                    foreach (SmsItem sms in thread.Items)
                    {
                        Console.WriteLine(Mark(sms) + "  {0} {1} {2}: {3}", sms.Time, sms.SendState, sms.Number, sms.Body);
                        foreach (Attachment attachment in sms.Attachments)
                        {
                            Console.WriteLine("    attachment {0} ({1})", attachment.FileName ?? attachment.Title, attachment.LocalPath);
                        }
                    }
                }
            }

            if (Run(device.NotesManager.Load(loadWay, null, null)))
            {
                foreach (NoteFolder folder in device.NotesManager.Folders)
                {
                    Console.WriteLine("Notes folder {0}", folder.Title);
                    foreach (NoteItem note in folder.Items)
                    {
                        Console.WriteLine(Mark(note) + "  note {0} ({1})", note.Title, note.ModifiedTime);
                        foreach (NoteAttachment attachment in note.Attachments)
                        {
                            Console.WriteLine("    attachment {0}", attachment.FileName);
                        }
                    }
                }
            }

            if (Run(device.BookmarkManager.Bookmarks.Load(loadWay, null, null)))
            {
                foreach (Bookmark bookmark in device.BookmarkManager.Bookmarks)
                {
                    Console.WriteLine(Mark(bookmark) + (bookmark.Type == BookmarkType.Folder ? "Bookmark folder {0} (in {2})" : "Bookmark {0}: {1} (in {2})"), bookmark.Title, bookmark.Url, bookmark.ParentId);
                }
            }

            if (Run(device.BrowserHistoryManager.Histories.Load(loadWay, null, null)))
            {
                foreach (BrowserHistory history in device.BrowserHistoryManager.Histories)
                {
                    Console.WriteLine(Mark(history) + "History {0} {1}: {2}", history.VisitTime, history.Title, history.Url);
                }
            }

            WeChatManager weChat = device.WeChatManager;
            if (Run(weChat.Threads.Load(null, null)))
            {
                Console.WriteLine("WeChat account {0} ({1}, {2}): {3} messages", weChat.Account.Id, weChat.Account.Name, weChat.Account.PhoneNumber, weChat.MsgCount);
                foreach (WeChatThread thread in weChat.Threads)
                {
                    Console.WriteLine("WeChat chat {0} ({1} messages)", thread.Name, thread.Items.Count);
                    foreach (WeChatMsgItem item in thread.Items)
                    {
                        Console.WriteLine("  {0} {1}: {2}{3}", item.Time, item.Number, item.Body, item.Attachments.Count > 0 ? " [" + item.Attachments[0].LocalPath + "]" : "");
                    }
                }
            }

            KikManager kik = device.KikManager;
            if (Run(kik.Threads.Load(null, null)))
            {
                Console.WriteLine("Kik account {0} ({1}): {2} messages", kik.Account.UserName, kik.Account.Email, kik.MsgCount);
                foreach (KikThread thread in kik.Threads)
                {
                    Console.WriteLine("Kik chat {0} ({1} messages)", thread.Name, thread.Items.Count);
                    foreach (KikMsgItem item in thread.Items)
                    {
                        Console.WriteLine("  {0} {1}: {2}{3}", item.Time, item.Number, item.Body, item.Attachments.Count > 0 ? " [" + item.Attachments[0].LocalPath + "]" : "");
                    }
                }
            }

            if (Run(device.ViberManager.Threads.Load(loadWay, null, null)))
            {
                foreach (ViberThread thread in device.ViberManager.Threads)
                {
                    Console.WriteLine(Mark(thread) + "Viber chat {0} ({1} messages)", thread.Name, thread.Items.Count);
                    foreach (ViberMsgItem message in thread.Items)
                    {
                        Console.WriteLine(Mark(message) + "  {0} {1} {2}: {3} ({4} attachments)", message.Time, message.Record.state, message.Number, message.Body, message.Attachments.Count);
                    }
                }
            }

            if (Run(device.ViberManager.CallLogs.Load(loadWay, null, null)))
            {
                foreach (ViberCallItem call in device.ViberManager.CallLogs)
                {
                    Console.WriteLine(Mark(call) + "Viber call {0} {1} {2}, {3}", call.Time, call.CallType, call.Number, call.Duration);
                }
            }

            if (Run(device.LineManager.Threads.Load(loadWay, null, null)))
            {
                foreach (LineThread thread in device.LineManager.Threads)
                {
                    Console.WriteLine(Mark(thread) + "Line chat {0} ({1} messages)", thread.UID, thread.Items.Count);
                    foreach (LineMsgItem message in thread.Items)
                    {
                        Console.WriteLine(Mark(message) + "  {0} {1}: {2} ({3} attachments)", message.Time, message.Number, message.Body, message.Attachments.Count);
                    }
                }
            }

            if (Run(device.DataStatistics.Load(null, null)))
            {
                foreach (IStatItem2 item in device.DataStatistics.Stats)
                {
                    Console.WriteLine("Statistics {0,-12} {1,6} items {2,12} bytes", item.Name, item.Count, item.Size);
                }
            }

            return 0;
        }

        /// <summary>
        /// "[deleted] " for a deleted row brought back by the recovery.
        /// </summary>
        static string Mark(object item)
        {
            return ZALRELIN.Device.Recovery.IRecoveryDataItemHelper.IsRecovered(item) ? "[deleted] " : "";
        }

        /// <summary>
        /// example --icloud &lt;AppleID&gt; &lt;password&gt; [code [backup number]]: signs in through the ibx back end (the stand-in
        /// serves the account folder named by ICLOUD_ACCOUNT_FOLDER), lists the latest backup of each device (what the ibx
        /// download fetches), downloads the chosen one (default: the first). --icloud-windows: the same through the Windows
        /// back end (LoginTask, the engine's DeviceChannel.iCloudDevice), which lists and downloads every backup.
        /// </summary>
        static string DownloadFromICloud(string[] args)
        {
            bool windows = args[0] == "--icloud-windows";
            AsyncTask login = windows ? (AsyncTask)new LoginTask(args[1], args[2], null, null, null) : new MacLoginTask(args[1], args[2], null, null, null);
            int asked = 0;
            login.StepChanged += (s, e) => { e.Handled = args.Length > 3 && asked++ == 0; e.UserValue = e.Handled ? args[3] : null; };
            if (!Run(login))
            {
                Console.Error.WriteLine("iCloud error {0} ({1})", login.ErrorCode, (iCloudErrorCode)login.ErrorCode);
                return null;
            }
            IiCloudGetBackupInfoTask list = ((IiCloudLoginTask)login).GetBackupList(null, null);
            if (!Run(list))
            {
                return null;
            }
            if (windows)
            {
                var data = new System.Collections.Generic.List<IOSData.iCloudData>();
                foreach (IOSData.iCloudData backup in list.BackupInfos)
                {
                    data.Add(backup);
                    Console.WriteLine("Backup {0}: {1} ({2}), iOS {3}, {4}, {5} bytes", data.Count, backup.DeviceName, backup.UDID, backup.OSVersion, backup.BackupTime, backup.BackupSize);
                }
                IOSData.iCloudData picked = data[args.Length > 4 ? int.Parse(args[4]) - 1 : 0];
                var done = new System.Threading.ManualResetEvent(false);
                SyncCompletedEventArgs result = null;
                new DeviceChannel.iCloudDevice(new iCloudDataManager(), picked, (s, e) => { result = e; done.Set(); }, null).StartDownloadiCloudData();
                done.WaitOne();
                Console.WriteLine(result.Result == SyncResult.Success ? "Downloaded to " + picked.PackagePath : "Failed: " + result.ErrorText);
                return result.Result == SyncResult.Success ? picked.PackagePath : null;
            }
            var backups = new System.Collections.Generic.List<BackupFileInfo>();
            foreach (BackupFileInfo backup in list.LatestBackupInfos)
            {
                backups.Add(backup);
                Console.WriteLine("Backup {0}: {1} ({2}), iOS {3}, {4}, {5} bytes", backups.Count, backup.DeviceName, backup.UDID, backup.OSVersion, backup.CreationTime, backup.Size);
            }
            BackupFileInfo chosen = backups[args.Length > 4 ? int.Parse(args[4]) - 1 : 0];
            var download = new MaciCloudDownloadTask(chosen, iCloudBackupContentTypes.All, null, null);
            download.ProgressChanged += (s, e) => Console.Write("\rDownloading {0}%", e.Percent);
            if (!Run(download))
            {
                return null;
            }
            Console.WriteLine("\rDownloaded to " + chosen.PackagePath);
            return chosen.PackagePath;
        }

        /// <summary>
        /// Runs a task in this thread (or waits for it) and prints its error.
        /// </summary>
        static bool Run(IAsyncTask task)
        {
            var asyncTask = task as AsyncTask;
            if (asyncTask != null)
            {
                asyncTask.Start(ExpectTaskState.Synchronize);
            }
            bool ok = task.WaitTaskDone();
            if (!ok)
            {
                Console.Error.WriteLine("Failed: " + task.ErrorText);
            }
            return ok;
        }
    }
}
