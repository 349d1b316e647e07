/*
 * Holds the SMS data of a backup device in two parallel views: a thread list and a flat list of
 * all messages. The maxThreadId and maxMsgId counters are shared with those lists and with
 * SmsItem, which use them to hand out ids above any loaded one. SMSCount reads whichever view has
 * finished synchronizing. ClearAll only empties the in-memory lists.
 */
using System;
using System.Collections.Generic; 
using ZALRELIN.Common;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.iCloudBackup {
    internal class SMSManager : ISmsManager {
        private iCloudDevice device;
        private SmsCapacitabilities capacitabilities = SmsCapacitabilities.Read | SmsCapacitabilities.Delete;

        private SmsThreadList threads;
        private SmsItemList allSms;

        internal string giMsgAccount_id;
        internal string giMsgAccount_login;
        internal string gSMSAccount_id;
        internal string gSMSAccount_login;
        /// <summary>
        /// Highest thread and message ids known; the lists pre-increment them for new entries, and
        /// a message built from a record raises maxMsgId.
        /// </summary>
        internal int maxThreadId;
        internal int maxMsgId;
        internal bool isClearing;
        internal System.Collections.Generic.IList<string> attachmentFiles;



        public SMSManager(iCloudDevice device) {
            this.device = device;
            this.threads = new SmsThreadList(this);
            this.allSms = new SmsItemList(this);
        }

        #region ISMSManager 成员

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task) {
            task = null;
            return null;
        }

        /// <summary>
        /// Nothing on the backup is touched; a DummyAsyncTask created with success true reports the
        /// result to the callback.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState) {
            threads.ListClear();
            allSms.ListClear();
            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
            throw new System.NotImplementedException();
        }

        internal bool IsClearing {
            get { return isClearing; }
        }

        public iCloudDevice Device {
            get { return device; }
        }

        /// <summary>
        /// Prefers the thread view: two synchronized threads holding 3 and 5 messages give 8.
        /// Otherwise it uses the flat list, and if neither is synchronized it returns 0.
        /// </summary>
        public int SMSCount {
            get {
                if (threads.SyncState == SyncState.Synchronized) {
                    int count = 0;
                    foreach (SmsThread thread in threads) {
                        count += thread.Items.Count;
                    }
                    return count;
                }
                else if (allSms.SyncState == SyncState.Synchronized) {
                    return allSms.Count;
                }
                return 0;
            }
        }

        /// <summary>
        /// Explicit and public properties return the same list object.
        /// </summary>
        ISmsThreadList ISmsManager.Threads {
            get { return this.threads; }
        }

        public SmsThreadList Threads {
            get { return this.threads; }
        }

        ISmsItemList ISmsManager.AllSms {
            get { return AllSms; }
        }

        public SmsItemList AllSms {
            get { return this.allSms; }
        }

        public SmsCapacitabilities Capacitabilities {
            get { return capacitabilities; }
        }

        /// <summary>
        /// A new array is built on every read.
        /// </summary>
        public string[] SupportFileExtensions {
            get { return new string[] { "mp4", "3gp", "m4v", "mov", "m4p", "mp3", "m4a", "aac", "wav", "aif", "m4r", "m4b" }; }
        }


        public IEncodeParams EncodeParams {
            get { return EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.Vista); }
        }
        #endregion //ISMSManager	

        #region IMediaCapacitability 成员

        MediaCapacitability IMediaCapacitability.Capacitabilities {
            get {
                return MediaCapacitability.Default;
            }
        }

        #endregion //IMediaCapacitability 成员

        #region IMobileResManager 成员

        /// <summary>
        /// Both accessors ignore the handler, so subscribing never leads to a notification.
        /// </summary>
        public event SmsNotificationEventHandler SmsNotification {
            add { }
            remove { }
        }

        private long dbSize = 0;
        /// <summary>
        /// Only code in this assembly can set it.
        /// </summary>
        public long DBSize {
            get {
                return dbSize;
            }
            internal set {
                dbSize = value;
            }
        }

        #endregion //IMobileResManager 成员
    }
}
