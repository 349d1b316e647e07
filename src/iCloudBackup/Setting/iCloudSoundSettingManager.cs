/*
 * Reads the ringtone and sound preferences of an iCloud backup from its SpringBoard plist and tags
 * each ringtone in the device's ringtone manager with the uses it is assigned to. Load builds an
 * async task around LoadWorker, starts it and returns it. LoadWorker parses the plist, rewrites
 * every ringtone's Type flags under the collection lock, then records the outcome in SyncState and
 * SyncVersion. The ISoundSetting properties read and write through the parsed preferences. While
 * none are loaded, string getters return empty, boolean getters return true, and every setter
 * except the two volume properties is ignored.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup {
    partial class SoundSettingManager : ISoundSetting {
        /// <summary>
        /// Supplies both the backup directory that holds the SpringBoard plist and the ringtone
        /// manager whose ringtones get tagged.
        /// </summary>
        private iCloudDevice device;
        /// <summary>
        /// Null until a load parses the plist; each LoadWorker run overwrites it, so a failed
        /// reload also drops the preferences from an earlier load.
        /// </summary>
        private RingtonePrefs ringtonePrefs;
        private SyncState syncState;
        /// <summary>
        /// Increased by one on each successful load, so callers can detect that the preferences
        /// changed.
        /// </summary>
        private int syncVersion;

        public SoundSettingManager(iCloudDevice device){
            this.device = device;
        }

        /// <summary>
        /// Only sets the state to Dirty; the loaded preferences and SyncVersion are left unchanged.
        /// </summary>
        public void MarkDirted(){
            syncState = SyncState.Dirty;
        }

        #region ISoundSetting Members

        /// <summary>
        /// Copies the ten ringtone strings and four sound switches from any ISoundSetting; any
        /// other source is ignored. RingerVolume and MediaVolume are not copied. Because the
        /// setters drop values while no preferences are loaded, calling this before a successful
        /// load changes nothing.
        /// </summary>
        public virtual void Assign(object source) {
            ISoundSetting soundSetting = source as ISoundSetting;
            if (soundSetting != null)
            {
                CallRingtone = soundSetting.CallRingtone;
                SmsRingtone = soundSetting.SmsRingtone;
                NewmailRingtone = soundSetting.NewmailRingtone;
                VoicemailRingtone = soundSetting.VoicemailRingtone;
                SentMailRingtone = soundSetting.SentMailRingtone;
                SentTweetRingtone = soundSetting.SentTweetRingtone;
                CalendarAlartRingtone = soundSetting.CalendarAlartRingtone;
                ReminderAlertRingtone = soundSetting.ReminderAlertRingtone;
                FacebookPostRingtone = soundSetting.FacebookPostRingtone;
                AirDropRingtone = soundSetting.AirDropRingtone;
                SilentVibrate = soundSetting.SilentVibrate;
                RingVibrate = soundSetting.RingVibrate;
                LockSound = soundSetting.LockSound;
                KeyboardSound = soundSetting.KeyboardSound;
            }
        }

        #endregion

        #region IMobileResLoader Members

        /// <summary>
        /// Starts the load task with ExpectTaskState.Done and returns it; GetLoadTask gives the
        /// same work without starting it.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return GetLoadTask(completed, userState).Start(ExpectTaskState.Done);
        }
        internal AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            // The task has an empty name and runs LoadWorker, which reports the result to the
            // completed handler.
            return AsyncTask.NewTask(string.Empty, new AsyncTaskFunc(LoadWorker), completed, userState);
        }

        /// <summary>
        /// Returns true only when the plist parsed. The ringtone types are rewritten either way,
        /// and a false result leaves the state at Miss.
        /// </summary>
        private bool LoadWorker(AsyncTask task)
        {
            bool result = false;
            // The result is assigned even when it is null, so the property getters fall back to
            // their defaults after a failed load.
            ringtonePrefs = RingtonePrefs.FromFile(device.BackupDirectoryInfo.SpringBoardPlistFullPath);
            if (ringtonePrefs != null)
            {
                // Logs only the call, message, email and voicemail choices, each as a label
                // followed by its value.
                Loger.Info(new String[] { "springboard call ringtone:", ringtonePrefs.CallRingtone });
                Loger.Info(new String[] { "springboard message ringtone:", ringtonePrefs.SmsRingtone });
                Loger.Info(new String[] { "springboard email ringtone:", ringtonePrefs.NewmailRingtone });
                Loger.Info(new String[] { "springboard voicemail ringtone:", ringtonePrefs.VoicemailRingtone });
                result = true;
            }

            // Holds the collection's SyncRoot while enumerating, so other code that locks the same
            // root cannot change the list while types are rewritten.
            lock (((System.Collections.ICollection)this.device.RingtoneManager.Ringtones).SyncRoot)
            {
                foreach (Ringtone ringtone in this.device.RingtoneManager.Ringtones)
                {
                    // Each ringtone starts from NoSet, so flags from an earlier load never remain.
                    // With no preferences or an empty UID, the ringtone ends up NoSet.
                    RingtoneType ringtoneType = RingtoneType.NoSet;
                    string uid = ringtone.UID;
                    if (ringtonePrefs != null && !string.IsNullOrEmpty(uid))
                    {
                        // Contains is a substring test, and the flags accumulate. For example, UID
                        // "abc" with call value "x/abc.m4r" and sms value "abc" gives Call | Sms.
                        if (ringtonePrefs.CallRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.Call;
                        }
                        if (ringtonePrefs.NewmailRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.Newmail;
                        }
                        if (ringtonePrefs.SmsRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.Sms;
                        }
                        if (ringtonePrefs.VoicemailRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.Voicemail;
                        }
                        if (ringtonePrefs.SentMailRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.SentMail;
                        }
                        if (ringtonePrefs.CalendarAlartRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.CalendarAlert;
                        }
                        if (ringtonePrefs.ReminderAlertRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.ReminderAlert;
                        }
                        if (ringtonePrefs.SentTweetRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.SentTweet;
                        }
                        if (ringtonePrefs.FacebookPostRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.FacebookPost;
                        }
                        if (ringtonePrefs.AirDropRingtone.Contains(uid))
                        {
                            ringtoneType |= RingtoneType.AirDrop;
                        }
                    }
                    ringtone.Type = ringtoneType;
                }
            }

            // Only a successful parse marks the data Synced and bumps the version. A failed one
            // sets Miss and leaves the version unchanged.
            if (result)
            {
                SyncState = SyncState.Synced;
                syncVersion++;
            }
            else
            {
                SyncState = SyncState.Miss;
            }
            return result;
        }

        #endregion

        #region IMobileResSaver Members

        /// <summary>
        /// Builds the save task, starts it at once and returns it.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);
            task.Start();
            return task;
        }

        #endregion

        #region IMobileReadSync Members

        public iCloudDevice Device { get { return device; } }
        /// <summary>
        /// Settable, so code outside LoadWorker can also change the sync state.
        /// </summary>
        public SyncState SyncState { get { return syncState; } set { syncState = value; } }
        public int SyncVersion { get { return syncVersion; } }

        #endregion

        #region IMobileSync Members

        /// <summary>
        /// Only loading is advertised, and SupportSyncMethods reports None.
        /// </summary>
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.None; } }

        #endregion

        #region ISoundSetting Members

        /// <summary>
        /// The string properties below share one pattern. The getter returns the loaded value or an
        /// empty string, and the setter writes only when preferences are loaded.
        /// </summary>
        public string NewmailRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.NewmailRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.NewmailRingtone = value; } }
        }

        public string CallRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.CallRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.CallRingtone = value; } }
        }

        public string SmsRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.SmsRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.SmsRingtone = value; } }
        }

        public string VoicemailRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.VoicemailRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.VoicemailRingtone = value; } }
        }

        public string SentMailRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.SentMailRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.SentMailRingtone = value; } }
        }

        public string CalendarAlartRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.CalendarAlartRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.CalendarAlartRingtone = value; } }
        }

        public string ReminderAlertRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.ReminderAlertRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.ReminderAlertRingtone = value; } }
        }

        public string SentTweetRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.SentTweetRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.SentTweetRingtone = value; } }
        }

        public string FacebookPostRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.FacebookPostRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.FacebookPostRingtone = value; } }
        }

        public string AirDropRingtone
        {
            get
            {
                return ringtonePrefs != null ? ringtonePrefs.AirDropRingtone : string.Empty;
            }
            set { if (ringtonePrefs != null) { ringtonePrefs.AirDropRingtone = value; } }
        }

        /// <summary>
        /// The two volume properties are plain stored values. They are not read from the plist, not
        /// copied by Assign and not ignored when no preferences are loaded.
        /// </summary>
        public int RingerVolume { get; set; }

        public int MediaVolume { get; set; }

        /// <summary>
        /// The four switches read as true while no preferences are loaded, and their setters do
        /// nothing in that case.
        /// </summary>
        public bool SilentVibrate { get { return ringtonePrefs == null || ringtonePrefs.SilentVibrate; } set { if (ringtonePrefs != null) { ringtonePrefs.SilentVibrate = value; } } }
        public bool RingVibrate { get { return ringtonePrefs == null || ringtonePrefs.RingVibrate; } set { if (ringtonePrefs != null) { ringtonePrefs.RingVibrate = value; } } }
        public bool LockSound { get { return ringtonePrefs == null || ringtonePrefs.LockSound; } set { if (ringtonePrefs != null) { ringtonePrefs.LockSound = value; } } }
        public bool KeyboardSound { get { return ringtonePrefs == null || ringtonePrefs.KeyboardSound; } set { if (ringtonePrefs != null) { ringtonePrefs.KeyboardSound = value; } } }

        #endregion
    }
}
