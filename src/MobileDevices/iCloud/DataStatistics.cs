/*
 * Gathers per-category item counts and storage sizes from a device backup and exposes them as
 * StatItem objects. A load task runs LoadWorker, which clears the shared StatItems list and then
 * calls one loader per category. Each loader opens that category's database over the backup
 * storage, sums the byte length of its files into Size, asks the database for Count, and appends
 * the item to the list. Loaders catch their own exceptions, so one failing source does not stop
 * the rest. StatItems looks items up by data type, and StatItem does the file-size summing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Multimedia;
using ZALRELIN.Device.Base;

using ZALRELIN.Device.Base.Photos;
using ZALRELIN.Device.Base.SMS;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Holds one StatItem per data type for the object's lifetime; the properties hand out the same
    /// instances that LoadWorker refreshes, so a reference taken before a load shows the figures of
    /// later loads.
    /// </summary>
    class DataStatistics : IDataStatistics, IMobileReadSync, IDataStatistics2
    {
        /// <summary>
        /// Supplies BackupDirectoryInfo, which is read once at the start of each load.
        /// </summary>
        private iCloudDevice device;
        /// <summary>
        /// Filled by LoadWorker and returned live through Stats, so a reader during a load can see
        /// it empty or partly filled.
        /// </summary>
        private StatItems items = new StatItems();

        private StatItem contacts;
        private StatItem sms;
        private StatItem mms;
        private StatItem msg;
        private StatItem appInfo;
        private StatItem photos;
        private StatItem musics;
        private StatItem movies;
        private StatItem calllog;
        private StatItem events;
        private StatItem medias;
        private StatItem playlists;
        private StatItem books;
        private StatItem cameras;
        private StatItem reminders;
        private StatItem notes;
        private StatItem bookmarks;
        private StatItem recordings;
        private StatItem ringtones;
        private StatItem voicemails;
        private StatItem userDatas;
        private StatItem pictures;
        private StatItem history;
        private StatItem whatsapp;
        private StatItem viber;
        private StatItem kik;
        private StatItem line;
        private StatItem wechat;

        /// <summary>
        /// Syncing while LoadWorker runs, Synced after it finishes, Error if an exception gets past
        /// the per-category handlers.
        /// </summary>
        private SyncState syncState;
        /// <summary>
        /// Incremented once per successful LoadWorker run, so after two successful loads it reads
        /// 2; a failed load leaves it unchanged.
        /// </summary>
        private int syncVersion = 0;

        /// <summary>
        /// Creates every item up front with its type. The sms field is tagged MobileDataType.MSG
        /// and msg is tagged Messages. Items that LoadWorker never loads (mms, appInfo, musics,
        /// movies, medias, playlists, books, cameras, reminders, userDatas, pictures) keep their
        /// constructed state and never enter Stats, though their properties still return them.
        /// </summary>
        public DataStatistics(iCloudDevice device)
        {
            this.device = device;
            contacts = new StatItem(MobileDataType.Contacts);
            sms = new StatItem(MobileDataType.MSG);
            mms = new StatItem(MobileDataType.MMS);
            msg = new StatItem(MobileDataType.Messages);
            photos = new StatItem(MobileDataType.Photos);
            movies = new StatItem(MobileDataType.Movies);
            musics = new StatItem(MobileDataType.Musics);
            appInfo = new StatItem(MobileDataType.AppData);
            events = new StatItem(MobileDataType.Events);
            calllog = new StatItem(MobileDataType.Call);
            medias = new StatItem(MobileDataType.Medias);
            playlists = new StatItem(MobileDataType.Playlists);
            books = new StatItem(MobileDataType.Books);
            cameras = new StatItem(MobileDataType.Cameras);
            reminders = new StatItem(MobileDataType.Reminders);
            notes = new StatItem(MobileDataType.Notes);
            bookmarks = new StatItem(MobileDataType.Bookmarks);
            recordings = new StatItem(MobileDataType.Recordings);
            ringtones = new StatItem(MobileDataType.Ringtones);
            voicemails = new StatItem(MobileDataType.Voicemails);
            userDatas = new StatItem(MobileDataType.UserData);
            pictures = new StatItem(MobileDataType.Pictures);
            history = new StatItem(MobileDataType.History);
            whatsapp = new StatItem(MobileDataType.WhatsApp);
            viber = new StatItem(MobileDataType.Viber);
            kik = new StatItem(MobileDataType.Kik);
            line = new StatItem(MobileDataType.Line);
            wechat = new StatItem(MobileDataType.WeChat);
        }

        /// <summary>
        /// Does nothing; figures change only through a full load.
        /// </summary>
        public void MarkDirted()
        {
        }

        /// <summary>
        /// Starts the load at once; GetLoadTask gives an unstarted task instead.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = GetLoadTask(completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Returns the task without starting it, with completed and userState passed through to
        /// AsyncTask; LoadWorker runs once the caller starts it.
        /// </summary>
        public AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(LoadWorker, null, completed, userState);
        }

        /// <summary>
        /// Refreshes the loaded categories in a fixed order. Clearing items first keeps repeated
        /// loads from stacking duplicates, because each loader appends its item. msg and sms are
        /// both filled by LoadSms from the same message database, so they report the same figures.
        /// </summary>
        private bool LoadWorker(AsyncTask task, object userState)
        {
            bool result = false;
            syncState = SyncState.Syncing;
            try
            {
                items.Clear();

                // Shared by all loaders; an exception while reading it reaches the outer catch and
                // marks the whole load as Error.
                BackupFileInfo backupInfo = device.BackupDirectoryInfo;

                LoadContacts(contacts, backupInfo);
                LoadSms(msg, backupInfo);
                LoadSms(sms, backupInfo);
                LoadCalllog(calllog, backupInfo);
                LoadEvents(events, backupInfo);
                LoadBookmarks(bookmarks, backupInfo);
                LoadNotes(notes, backupInfo);
                LoadPhotos(photos, backupInfo);
                LoadRecordings(recordings, backupInfo);
                LoadVoicemails(voicemails, backupInfo);
                LoadRingtones(ringtones, backupInfo);
                LoadHistory(history, backupInfo);
                LoadWhatsApp(whatsapp, backupInfo);
                LoadViber(viber, backupInfo);
                LoadKik(kik, backupInfo);
                LoadLine(line, backupInfo);
                LoadWeChat(wechat, backupInfo);
                
                result = true;
                syncState = SyncState.Synced;
                syncVersion++;
            }
            catch (Exception ex)
            {
                // Only failures outside the loaders end up here, because each loader catches its
                // own.
                Loger.WriteLine(string.Format("DataStatistics Load Exception:{0}", ex.Message), LogLevel.Error);
                result = false;
                syncState = SyncState.Error;
            }
            return result;
        }

        /// <summary>
        /// Pattern shared by the loaders below. If the database exists, Size is reset and the
        /// listed backup files are summed, then Count comes from the database. If it does not
        /// exist, Count and Size are left as they were and only IsDirtied is cleared. An exception
        /// is logged and the item is still appended, so Stats holds an entry for this category
        /// after the load.
        /// </summary>
        private void LoadContacts(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (ContactDB contactDB = new ContactDB(backupInfo))
                {
                    if (contactDB.Exists)
                    {
                        // Three backup files make up the contacts size; a file that does not exist
                        // adds nothing.
                        statItem.Load(backupInfo,
                            "31bb7ba8914766d4ba40d6dfb6113c8b614be442",
                            "943624fd13e27b800cc6d9ce1100c22356ee365c",
                            "cd6702cea29fe89cf280a76794405adb17f9a0ee");
                        statItem.Count = contactDB.GetContactCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        /// <summary>
        /// Called twice per load, once for msg and once for sms, opening the message database each
        /// time.
        /// </summary>
        private void LoadSms(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (ISMSDB smsdb = SMSDB6.Create(backupInfo, false))
                {
                    if (smsdb.Exists)
                    {
                        // A single backup file gives the message size.
                        statItem.Load(backupInfo,
                            "3d0d7e5fb2ce288813306e4d4636395e047a3d28");
                        statItem.Count = smsdb.GetMsgCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        private void LoadCalllog(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (ICallLogDB db = CallLogDB.GetDB(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        // Size is the sum of three backup files; e.g. files of 8192, 4096 and 0
                        // bytes give 12288.
                        statItem.Load(backupInfo,
                            "2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca",
                            "5aeac6b6e379351b8c12acf5c03e3b74da688415",
                            "5a4935c78a5255723f707230a451d79c540d2741");
                        statItem.Count = db.GetCallCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        private void LoadEvents(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (CalendarDB eventsDB = new CalendarDB(backupInfo))
                {
                    if (eventsDB.Exists)
                    {
                        // One backup file gives the calendar size.
                        statItem.Load(backupInfo,
                            "2041457d5fe04d39d0ab481178355df6781e6858");
                        statItem.Count = eventsDB.GetEventCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        private void LoadBookmarks(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (BookmarkDB db = new BookmarkDB(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        // One backup file gives the bookmarks size.
                        statItem.Load(backupInfo,
                            "d1f062e2da26192a6625d968274bfda8d07821e4");
                        statItem.Count = db.GetBookmarksCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        private void LoadNotes(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (INotesDB notesDB = NotesDB.GetDB(backupInfo, false))
                {
                    if (notesDB.Exists)
                    {
                        // Three backup files make up the notes size, summed after Size is reset to
                        // 0.
                        statItem.Load(backupInfo,
                            "4f98687d8ab0d6d1a371110e6b7300f6e465bef2",
                            "cabf4f03ef39845b0f54f876bb07cbae07f1fecd",
                            "ca3bc056d4da0bbf88b5fb3be254f3b7147e639c");
                        statItem.Count = notesDB.GetNotesCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        /// <summary>
        /// Unlike the other loaders, Size comes from the photo database itself, and a backup file
        /// is summed only as a fallback.
        /// </summary>
        private void LoadPhotos(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (PhotoDB5 photoDB = new PhotoDB5(backupInfo))
                {
                    if (photoDB.Exists)
                    {
                        statItem.Count = photoDB.GetPhotoCount();
                        statItem.Size = photoDB.GetAllPhotoSize();
                    }

                    // Fallback when Size is zero or below, e.g. when GetAllPhotoSize returns 0:
                    // StatItem.Load resets Size to 0 and adds this one file's length, so a
                    // 20480-byte file gives 20480 while Count keeps the database value.
                    if (statItem.Size <= 0)
                    {
                        statItem.Load(backupInfo,
                            "12b144c0bd44f2b3dffd9186d3f9c05b917cee25");
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        private void LoadRecordings(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (IOSRecordingDB db = new IOSRecordingDB(backupInfo))
                {
                    if (db.Exists)
                    {
                        // Three backup files make up the recordings size.
                        statItem.Load(backupInfo,
                            "303e04f2a5b473c5ca2127d65365db4c3e055c05",
                            "d76ab850cb94f7a2e126a6d651b2e518cc4b362f",
                            "d772584b01fa324f5e88f2775869130f56a46e02");
                        statItem.Count = db.GetCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        private void LoadVoicemails(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (VoicemailDB db = new VoicemailDB(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        // One backup file gives the voicemail size.
                        statItem.Load(backupInfo,
                            "992df473bbb9e132f4b3b6e4d33f72171e97bc7a");
                        statItem.Count = db.GetCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        private void LoadRingtones(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (RingtoneDB db = new RingtoneDB(backupInfo))
                {
                    if (db.Exists)
                    {
                        // Two backup files make up the ringtone size.
                        statItem.Load(backupInfo,
                            "5e95bc577c6bbd26b76d23faac9233507f12fc27",
                            "7ed237c44306161e716f60ca43981edc77f3648d");
                        statItem.Count = db.GetCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        //------------Third APPs------------
        public void LoadHistory(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (IBrowserHistoryDB db = BrowserHistoryDB.Create(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        // Four backup files make up the history size.
                        statItem.Load(backupInfo,
                            "1d6740792a2b845f4c1e6220c43906d7f0afe8ab",
                            "ed50eadf14505ef0b433e0c4a380526ad6656d3a",
                            "e74113c185fd8297e140cfcf9c99436c5cc06b57",
                            "1a0e7afc19d307da602ccdcece51af33afe92c53");
                        statItem.Count = db.GetBrowserHistoryCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        /// <summary>
        /// The message-app loaders measure the single file at the path the db object reports, not
        /// files looked up by id; StatItem.Load(string) resets Size and adds that file's length
        /// only if it exists.
        /// </summary>
        public void LoadWhatsApp(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (WhatsappMsgDB db = new WhatsappMsgDB(backupInfo, false, false))
                {
                    if (db.Exists)
                    {
                        statItem.Load(db.DBPath);
                        statItem.Count = db.GetMsgCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        public void LoadViber(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (ViberDB db = new ViberDB(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        statItem.Load(db.DBPath);
                        statItem.Count = db.GetMsgCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        public void LoadKik(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (KikDB db = new KikDB(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        statItem.Load(db.DBPath);
                        statItem.Count = db.GetMsgCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        public void LoadLine(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (LineDB db = new LineDB(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        statItem.Load(db.DBPath);
                        statItem.Count = db.GetMsgCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        public void LoadWeChat(StatItem statItem, IIOSBackupStorage backupInfo)
        {
            try
            {
                using (WeChatMsgDB db = new WeChatMsgDB(backupInfo, false))
                {
                    if (db.Exists)
                    {
                        // Measures the file at MsgDBPath rather than DBPath.
                        statItem.Load(db.MsgDBPath);
                        statItem.Count = db.GetMsgCount();
                    }
                    statItem.IsDirtied = false;
                }
            }
            catch (Exception ex)
            {
                Loger.Error(ex);
            }
            items.Add(statItem);
        }

        /// <summary>
        /// Sums the given backup files into statItem and appends it to items, with no database
        /// check and no Count update.
        /// </summary>
        private void Load(StatItem statItem, IIOSBackupStorage backupInfo, params string[] fileIds)
        {
            statItem.Load(backupInfo, fileIds);
            items.Add(statItem);
        }

        /// <summary>
        /// The properties return the live items; Sms returns the item typed MSG and Msg the one
        /// typed Messages.
        /// </summary>
        public IStatItem Contacts { get { return contacts; } }

        public IStatItem Sms { get { return sms; } }

        public IStatItem MMS { get { return mms; } }

        public IStatItem Msg { get { return msg; } }

        public IStatItem AppInfo { get { return appInfo; } }

        public IStatItem Photos { get { return photos; } }

        public IStatItem Musics { get { return musics; } }

        public IStatItem Movies { get { return movies; } }

        public IStatItem Calllog { get { return calllog; } }

        public IStatItem Events { get { return events; } }

        public IStatItem Medias { get { return medias; } }

        public IStatItem Playlists { get { return playlists; } }

        public IStatItem Books { get { return books; } }

        public IStatItem Cameras { get { return cameras; } }

        public IStatItem Reminders { get { return reminders; } }

        public IStatItem Notes { get { return notes; } }

        public IStatItem Bookmarks { get { return bookmarks; } }

        public IStatItem Recordings { get { return recordings; } }

        public IStatItem Ringtones { get { return ringtones; } }

        public IStatItem Voicemails { get { return voicemails; } }

        public IStatItem UserData { get { return userDatas; } }

        public IStatItem Pictures { get { return pictures; } }

        public SyncState SyncState { get { return syncState; } }

        public int SyncVersion { get { return syncVersion; } }

        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Readable; } }

        /// <summary>
        /// The live list, not a copy, so its contents change whenever LoadWorker runs.
        /// </summary>
        public IStatItems Stats { get { return items; } }
    }

    /// <summary>
    /// A plain list searched linearly by type; duplicates are allowed, and Find, Contains and Get
    /// all act on the first match.
    /// </summary>
    class StatItems : List<IStatItem2>, IStatItems
    {
        public IStatItem2 Find(MobileDataType type)
        {
            foreach (var item in this)
            {
                if (item.Type == type)
                {
                    return item;
                }
            }
            // null when no item has the type, e.g. MMS after a load, since LoadWorker never adds
            // that item.
            return null;
        }

        public bool Contains(MobileDataType type)
        {
            foreach (var item in this)
            {
                if (item.Type == type)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same search as Find: the first item of the type, else null.
        /// </summary>
        public IStatItem2 Get(MobileDataType type)
        {
            foreach (var item in this)
            {
                if (item.Type == type)
                {
                    return item;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Size is a running total of file lengths; the Load overloads that begin a measurement reset
    /// it to 0, while Load(IFileInfo) only adds.
    /// </summary>
    class StatItem : Base.StatItem
    {
        /// <summary>
        /// Name is the enum name, e.g. MobileDataType.Contacts gives "Contacts".
        /// </summary>
        public StatItem(MobileDataType dataType)
        {
            this.Type = dataType;
            this.Name = dataType.ToString();
        }

        /// <summary>
        /// Sets the figures directly and leaves Type and Name unset.
        /// </summary>
        public StatItem(int count, long size)
        {
            this.Count = count;
            this.Size = size;
        }

        /// <summary>
        /// Resets Size, then adds the length of each file that exists; e.g. ids resolving to files
        /// of 1000 and 2500 bytes plus one missing file give 3500. An empty fileIds list leaves
        /// Size at 0. IsDirtied is cleared after the sum.
        /// </summary>
        public void Load(Base.IIOSBackupStorage backupInfo, params string[] fileIds)
        {
            Size = 0;
            foreach (string fileId in fileIds)
            {
                Load(backupInfo.GetBackupFile(fileId));
            }
            IsDirtied = false;
        }

        /// <summary>
        /// Measures one file by path; a path that does not exist leaves Size at 0.
        /// </summary>
        public void Load(string path)
        {
            Size = 0;
            MutableFileInfo file = new MutableFileInfo(path);
            Load(file);
        }

        /// <summary>
        /// Adds without resetting, so a caller must zero Size before a series of calls; a missing
        /// file adds nothing.
        /// </summary>
        public void Load(IFileInfo fileInfo)
        {
            if (fileInfo.Exists)
            {
                Size += fileInfo.Length;
            }
        }
    }
}
