/*
 * Holds the voicemail list of a backup and loads it on demand. Loading wraps LoadVoicemail in a
 * named AsyncTask. Under the list lock, the worker clears the list and runs a database load task
 * to get the database path. It then turns every record into a Voicemail and, when the load way
 * asks for it, runs the recovery task that appends more items. Finally it sets SyncState from the
 * outcome and accepts changes on the list.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.iCloudBackup.VoiceMail;

namespace ZALRELIN.Device.iCloudBackup
{
    internal partial class VoicemailList : DataItemList<Voicemail, IVoicemail>, IVoicemailList
    {
        /// <summary>
        /// The owner is handed to every Voicemail that is created, and it supplies the device
        /// version and backup directory.
        /// </summary>
        private VoicemailManager owner;
        /// <summary>
        /// Backing field for SyncState, which is set only by LoadVoicemail and by the SyncState
        /// setter.
        /// </summary>
        private SyncState syncState;

        public VoicemailList(VoicemailManager owner)
            : base()
        {
            this.owner = owner; 
        }


        /// <summary>
        /// Builds a Voicemail from number, time, duration and state and adds it through Add rather
        /// than ListAdd. Unlike loaded items, it is not accepted, so it is not marked as unchanged.
        /// </summary>
        public IVoicemail Add(string fileName, string number, DateTime time,double duration, VoicemailState state)
        {
            Voicemail voicemail = new Voicemail(owner,number, time, duration, state);
            this.Add(voicemail);
            return voicemail;
        }

        /// <summary>
        /// Linear scan that returns the first item whose Id matches, or null if none does.
        /// </summary>
        public IVoicemail Find(object id)
        {
            foreach (IVoicemail voicemail in this)
            {
                if (voicemail.Id == id)
                {
                    return voicemail;
                }
            }
            return null;
        }

        /// <summary>
        /// Linear scan by numeric id that returns the first match or null. The recovery task uses
        /// it to skip rows already in the list.
        /// </summary>
        public Voicemail FindById(long id)
        {
            foreach (Voicemail voicemail in this)
            {
                if (voicemail.Id == id)
                {
                    return voicemail;
                }
            }
            return null;
        }


        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Forwards with MobileResLoadWay.Normal as the load way.
            return Load(MobileResLoadWay.Normal, completed, userState);
        }

        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            // Builds a user-request load task and starts it, expecting it to be in the Running
            // state.
            return this.GetLoadTask(SyncLoadKind.UserRequest, loadWay, completed, userState).Start(ExpectTaskState.Running);
        }
        internal AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return this.GetLoadTask(SyncLoadKind.UserRequest, MobileResLoadWay.Normal, completed, userState);
        }
        internal AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            // The task is named "LoadVoicemail", and loadKind and loadWay are passed through
            // unchanged to the LoadVoicemail worker.
            return AsyncTask.NewTask("LoadVoicemail", LoadVoicemail, loadKind, loadWay, completed, userState);
        }

        /// <summary>
        /// Returns true only when the database load task succeeds and GetItems returns a non-null
        /// sequence. The inner database load task is always created with SyncLoadKind.UserRequest,
        /// whatever loadKind is.
        /// </summary>
        private bool LoadVoicemail(AsyncTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            bool result = false;
            this.SyncState = SyncState.Changing;

            // Clearing and refilling happen under SyncRoot, so any other code that takes this lock
            // never sees a half-built list.
            lock (this.SyncRoot)
            {
                this.ListClear();

                VoicemailDBLoadTask voicemailDBLoadTask = new VoicemailDBLoadTask(owner, SyncLoadKind.UserRequest, null, null);

                // The database load task is given all of this task's remaining progress weight.
                if (task.ExecuteTask(voicemailDBLoadTask, task.RemainWeight))
                {
                    string fullPath = voicemailDBLoadTask.VoicemailDBPath;
                    // A missing file is only logged; VoicemailDB is still opened with that path.
                    if (!File.Exists(fullPath))
                    {
                        Loger.Error("<iCloud_Voicemail> OnLoad VoicemailDBPath not Exists.");
                    }
                    using (VoicemailDB voicemailDB = new VoicemailDB(fullPath, owner.Device.Version,false))
                    {
                        IEnumerable<IOSVoicemailRecord> records = voicemailDB.GetItems();
                        if (records != null)
                        {
                            foreach (IOSVoicemailRecord record in records)
                            {
                                Voicemail voicemail = new Voicemail(owner, record);
                                this.ListAdd(voicemail);
                                // Each loaded item is accepted so that it counts as unchanged.
                                voicemail.AcceptChanges();
                            }
                            result = true;
                        }
                    }

                    // Recovery runs only when loadWay includes SupportRecovery. It runs after the
                    // records are added, so FindById can skip them. It also runs when GetItems
                    // returned null, but result then stays false.
                    if (MobileResLoadWayHelper.IsInclude(loadWay, MobileResLoadWay.SupportRecovery))
                    {
                        task.ExecuteTask(new VoicemailDBRecoveryTask(owner,fullPath));
                    }
                }
            }
            if (result)
            {
                this.SyncState = SyncState.Changed;
            }
            else
            {
                this.SyncState = SyncState.UndefinedOrFailed;
            }

            // AcceptChanges on the list runs whatever the outcome, including after a failed load.
            this.AcceptChanges();

            Loger.Info("<iCloud_Voicemail> OnLoad count: " + Count);
            
            return result;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userStat)
        {
            // Forwards to the three-argument Save with null as the middle argument.
            return Save(callback, null,userStat);
        }
        /// <summary>
        /// Orders by AddedTime and uses Id to break ties. For example, two items with equal times
        /// and ids 7 and 3 compare so that id 3 comes first.
        /// </summary>
        private int ComparerByTime(Voicemail a, Voicemail b)
        {	     
            int result = a.AddedTime.CompareTo(b.AddedTime);
            if (result == 0)
            {
                result = a.Id.CompareTo(b.Id);
            }
            return result;
        }
     
        #region IMobileListSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Mine; }
        }

        /// <summary>
        /// Plain get and set with no notification; LoadVoicemail drives the transitions Changing,
        /// then Changed or UndefinedOrFailed.
        /// </summary>
        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
            set
            {
                syncState = value;
            }
        }
        #endregion      
    }
}
