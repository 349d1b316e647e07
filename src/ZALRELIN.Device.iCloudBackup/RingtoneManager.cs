/*
 * Builds the ringtone list from an iCloud backup. Load starts an AsyncTask that runs OnLoadWorker.
 * OnLoadWorker opens the backup's manifest database and loads the sound settings first. It then
 * searches TonesDomain for m4r records and maps each one to its stored backup file. A display name
 * and GUID come from the ringtone plist or the purchases plist. GetRingtoneType turns that GUID
 * into flags by checking the call, SMS, new-mail and voicemail tone settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Conversion;
using UnixPath = System.IO.UnixPath;

namespace ZALRELIN.Device.iCloudBackup {
    internal class RingtoneManager : IRingtoneManager {
        private iCloudDevice device;

        /// <summary>
        /// Domain name used by OnLoadWorker to search the manifest database.
        /// </summary>
        internal string tonesDomain = "TonesDomain";
        #region IMobileResManager 成员
        /// <summary>
        /// Static and returned as the same array by SupportFileExtensions.
        /// </summary>
        private static readonly string[] supportFileExtensions = new [] {"m4r"};

        #endregion //IMobileResManager 成员

        public RingtoneManager(iCloudDevice device) {
            this.device = device;
            // The list holds a reference back to this manager, which gives each Ringtone access to
            // the device.
            this.list = new RingtoneList(this);
        }

        #region IRingtoneManager 成员

        private RingtoneList list;
        public IRingtoneList Ringtones {
            get { return list; }
        }

        #endregion IRingtoneManager 成员

        #region IMobileListSync 成员
        public MobileSyncMethods SupportSyncMethods {
            get { return MobileSyncMethods.None; }
        }

        /// <summary>
        /// Written only by OnLoadWorker: Syncing during a load, then Synchronized or
        /// ExecutionFailed.
        /// </summary>
        private SyncState syncState;

        public SyncState SyncState {
            get { return syncState; }
        }

        public int SyncVersion {
            get { return 0; }
        }
        #endregion //IMobileListSync 成员

        #region IMobileResManager 成员
        public MobileSyncSupports SyncSupports {
            get { return MobileSyncSupports.Read; }
        }
        public string[] SupportFileExtensions {
            get { return supportFileExtensions; }
        }
               
        public IEncodeParams EncodeParams {
            get { return null; }
        }

        public iCloudDevice Device {
            get { return device; }
        }
        #endregion //IMobileResManager 成员

        #region IMediaCapacitability 成员
        public MediaCapacitability Capacitabilities {
            get {
                return MediaCapacitability.Default;
            }
        }
        #endregion //IMediaCapacitability 成员

        #region IMobileReadSync 成员
        public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
            var task = new AsyncTask(OnLoadWorker, true, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Combines flags with OR, so a GUID listed for both calls and SMS yields Call plus Sms. An
        /// empty GUID or missing sound settings gives Default.
        /// </summary>
        private RingtoneType GetRingtoneType(string toneGuid) {
            var ringtoneType = RingtoneType.Default;
            SoundSettingManager soundSetting = device.Settings.SoundSetting;
            if (!string.IsNullOrEmpty(toneGuid) && soundSetting != null) {
                if (soundSetting.NewmailRingtone.Contains(toneGuid)) {
                    ringtoneType |= RingtoneType.Newmail;
                }

                if (soundSetting.CallRingtone.Contains(toneGuid)) {
                    ringtoneType |= RingtoneType.Call;
                }

                if (soundSetting.SmsRingtone.Contains(toneGuid)) {
                    ringtoneType |= RingtoneType.Sms;
                }

                if (soundSetting.VoicemailRingtone.Contains(toneGuid)) {
                    ringtoneType |= RingtoneType.Voicemail;
                }
            }
            return ringtoneType;
        }

        /// <summary>
        /// Returns true only when the manifest database existed and the scan completed.
        /// </summary>
        private bool OnLoadWorker(AsyncTask task, object userState) {
            Loger.Info("<iCloud_Ringtone> Load Ringtones");
            syncState = SyncState.Syncing;
            // Cleared before checking the database, so a failed load leaves an empty list.
            list.ListClear();

            using (var db = device.BackupDirectoryInfo.ManifestDB) {
                // A null or nonexistent manifest database sets ExecutionFailed and adds no
                // ringtones.
                if (db != null && db.Exists) {
                    // Sound settings are loaded first because GetRingtoneType reads them; the
                    // child gets zero weight and its result is not checked.
                    task.ExecuteTask(device.Settings.SoundSetting.GetLoadTask(null, null), 0);

                    string filePath;
                    IEnumerable<RingtoneInfo>
                        ringtoneInfos = RingtoneInfo.FromFile(device.BackupDirectoryInfo.RingtonesPlistFullPath),
                        purchaseRingtoneInfos = RingtoneInfo.FromFile(device.BackupDirectoryInfo.PurchasesRingtonesPlistFullPath);

                    //enume { with extension "m4r" }
                    foreach (MBFileRecord fileRecord in db.SearchItems(new BackupSearchRole(
                        tonesDomain,
                        BackupPathMatchType.KindExtension,
                        new [] {"m4r"}))) {
                        // Backup files are stored under their FileId; records whose file is absent
                        // are logged and skipped.
                        filePath = device.BackupDirectoryInfo.GetBackupFilePath(fileRecord.FileId);
                        if (File.Exists(filePath)) {
                            string fileName = UnixPath.GetFileName(fileRecord.Path);
                            var ringtoneType = RingtoneType.Default;
                            string toneGuid = string.Empty;
                            // Fallback name is the file name without extension, for example
                            // "Chime.m4r" gives "Chime".
                            string name = UnixPath.GetFileNameWithoutExtension(fileName);

                            // The first plist entry whose FileName matches exactly,
                            // case-sensitively, supplies the display name and GUID.
                            foreach (RingtoneInfo ringtoneInfo in ringtoneInfos) {
                                if (0 == string.Compare(ringtoneInfo.FileName, fileName)) {
                                    name = ringtoneInfo.Name;
                                    toneGuid = ringtoneInfo.GUID;
                                    break;
                                }
                            }

                            ringtoneType = GetRingtoneType(toneGuid);
                            // The purchases plist is consulted only when no tone setting refers to
                            // the GUID found so far. A match there replaces the name and GUID even
                            // if the type stays Default.
                            if (ringtoneType == RingtoneType.Default) {
                                foreach (RingtoneInfo purchaseRingtoneInfo in purchaseRingtoneInfos) {
                                    if (0 == string.Compare(purchaseRingtoneInfo.FileName, fileName)) {
                                        name = purchaseRingtoneInfo.Name;
                                        toneGuid = purchaseRingtoneInfo.GUID;
                                        break;
                                    }
                                }
                                ringtoneType = GetRingtoneType(toneGuid);
                            }

                            // Added through the detailed Add and then marked unchanged, so loaded
                            // ringtones are not reported as new.
                            var item = list.Add(filePath, name, fileName, ringtoneType);
                            item.AcceptChanges();
                        }
                        else {
                            Loger.Info("<iCloud_Ringtone> file not esxit:" + filePath);
                        }
                    }

                    Loger.Info("<iCloud_Ringtone> Load Ringtones count:" + list.Count.ToString());
                    syncState = SyncState.Synchronized;
                }
                else {
                    syncState = SyncState.ExecutionFailed;
                }
            }

            return SyncState.Synchronized == syncState;
        }
        #endregion //IMobileReadSync 成员

        #region IMobileWriteSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState) {
            throw new NotImplementedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState) {
            throw new NotImplementedException();
        }

        #endregion //IMobileWriteSync 成员
    }
}
