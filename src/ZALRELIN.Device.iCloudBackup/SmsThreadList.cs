/*
 * Defines the SMS thread list, the message list, the message item and its attachment for backup
 * devices. New threads and messages take ids from the counters on SMSManager. New ones use
 * ++maxThreadId or ++maxMsgId, and messages built from records raise maxMsgId. A message list
 * either belongs to one thread or, in load-all mode, to a placeholder thread that exists only to
 * own new items. Each message reaches the device through thread, then manager, to resolve contact
 * names. Loading is delegated to separate load-task classes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup {
    internal class SmsThreadList : BaseSmsThreadList<SmsThread, ISmsThread>, ISmsThreadList, IMsgThreadList, IMobileList<IMsgThread> {
        private SMSManager owner;
        /// <summary>
        /// Per-list sequence stamped on each new thread, separate from its Id.
        /// </summary>
        private int autoid;

        internal SmsThreadList(SMSManager owner) {
            this.owner = owner;
        }
        public override AsyncTask GetLoadTask(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState) {
            return new LoadSMSThreadListTask(this, loadWay, completed, userState);
        }

        /// <summary>
        /// Builds a statistics-only load using SyncLoadKind.Stat.
        /// </summary>
        public override AsyncTask GetLoadStatTask(SyncCompletedHandler completed, object userState) {
            return new LoadSMSStatTask(this, SyncLoadKind.Stat, completed, userState);
        }

        /// <summary>
        /// Creates a thread with no numbers and the current time.
        /// </summary>
        public ISmsThread Add(int id) {
            return this.Add(id,new string[0],DateTime.Now);
        }
        ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime) {
            return this.Add(id, numbers, lastTime);
        }
        public IMsgThread Add(string[] numbers, DateTime lastTime)
        {
            // Passing 0 makes Add assign the next counter value as the id.
            return this.Add(0, numbers, lastTime);//id<1
        }
        /// <summary>
        /// A positive id is used as given and leaves the counter untouched; otherwise maxThreadId
        /// is pre-incremented, so with a counter of 7 the new thread gets 8.
        /// </summary>
        public SmsThread Add(int id, string[] numbers, DateTime lastTime) {
            SmsThread thread = new SmsThread(owner);
            thread.autoid = ++autoid;
            thread.Id = id > 0 ? id : ++owner.maxThreadId;
            thread.Record.numberInfos.Add(numbers);
            thread.Time = lastTime;
            
            // Added with ListAdd rather than Add.
            this.ListAdd(thread);
            return thread;
        }
        public SMSManager Owner {
            get {
                return owner;
            }
        }

        public override MobileSyncSupports SyncSupports {
            get { return MobileSyncSupports.Read; }
        }

        /// <summary>
        /// The explicit interface members all forward to the base lookups and indexer.
        /// </summary>
        ISmsThread ISmsThreadList.Find(int id) {
            return base.Find(id);
        }
        ISmsThread ISmsThreadList.Find(string[] numbers) {
            return base.Find(numbers);
        }
        IMsgThread IMsgThreadList.Find(string[] numbers) {
            return base.Find(numbers);
        }
        #region IMobileList<IMsgThread> 成员

        bool IMobileList<IMsgThread>.Remove(IMsgThread item) {
            return base.Remove(item);
        }

        IMsgThread IMobileList<IMsgThread>.this[int index] {
            get {
                return base[index];
            }
        }

        #endregion
    }

    internal class SmsItemList : BaseSmsItemList<SmsItem,ISmsItem>, ISmsItemList, IMsgItemList, IMobileList<IMsgItem> {
        private SMSManager smsManager;
        private SmsThread owner;
        /// <summary>
        /// Per-list sequence stamped on new messages, separate from Id.
        /// </summary>
        private int autoId;
        bool isLoadAll;
        /// <summary>
        /// Per-thread mode: the manager is taken from the thread and isLoadAll is false.
        /// </summary>
        internal SmsItemList(SmsThread thread) {
            owner = thread;
            this.smsManager = thread.Owner;
            this.isLoadAll = false;
        }

        /// <summary>
        /// Load-all mode: a placeholder SmsThread owns any message created here, and isLoadAll is
        /// true.
        /// </summary>
        internal SmsItemList(SMSManager smsManager) {
            this.smsManager = smsManager;
            this.owner = new SmsThread(smsManager);
            this.isLoadAll = true;
        }

        /// <summary>
        /// The loadWay argument is not passed on; the task is always created with false.
        /// </summary>
        public override AsyncTask GetLoadTask(MobileResLoadWay loadWay, SyncCompletedHandler callback, object userState) {
            return new LoadSMSItemListTask(this, false, callback, userState);
        }

        /// <summary>
        /// Only Modify is handled here: while a message is Sending, its non-empty number is added
        /// to the owning thread's number list with CheckAdd.
        /// </summary>
        protected override void OnItemChanged(DataItemChangeEventArgs e) {
            base.OnItemChanged(e);
            SmsItem item = (SmsItem)e.DataItem;
            switch (e.Action) {
                case DataItemAction.Modify:
                    if (item.SendState == SmsSendState.Sending) {
                        MsgNumberList numberInfos = owner.Record.numberInfos;
                        if (!string.IsNullOrEmpty(item.Number)){
                            numberInfos.CheckAdd(item.Number);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The Id comes from the manager's counter, so with maxMsgId at 41 the new message gets 42.
        /// This overwrites the random id the constructor assigned.
        /// </summary>
        public SmsItem Add(SmsType smsType, string number, string body) {
            SmsItem sms = new SmsItem(owner, number, body, smsType);
            sms.autoid = ++autoId;
            sms.Id = ++owner.Owner.maxMsgId;
            base.Add(sms);
            return sms;
        }

        ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body) {
            return Add(smsType, number, body);
        }

        public override MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Read; } }

        public SmsThread Owner {
            get { return owner; }
        }

        public bool LoadAllMsg {
            get { return isLoadAll; }
        }

        #region ISmsItemList 成员

        ISmsItem ISmsItemList.Find(int id) {
            return base.Find(id);
        }

        ISmsItem ISmsItemList.this[int index] {
            get { return base[index]; }
        }

        #endregion

        #region IMsgItemList 成员

        IMsgItem IMsgItemList.Add(string number, string body) {
            return Add(number, body);
        }

        #endregion

        #region IMobileList<IMsgItem> 成员

        bool IMobileList<IMsgItem>.Remove(IMsgItem item) {
            return base.Remove(item);
        }

        IMsgItem IMobileList<IMsgItem>.this[int index] {
            get {
                return base[index];
            }
        }

        #endregion
    }


    internal class SmsItem : DataItem<IOSSmsRecord>, ISmsItem
        , IBaseIOSSmsItem, IIOSSmsItem {
        private SmsThread thread;
        private AttachmentList attachments;
        internal int autoid;
        private string contactName = null;

        /// <summary>
        /// Gives a new message a random id and, when empty, an upper-case GUID string.
        /// </summary>
        internal SmsItem(SmsThread thread) {
            attachments = new AttachmentList(this);
            this.thread = thread;
            Record.id = new Random(System.Guid.NewGuid().GetHashCode()).Next();
            if (string.IsNullOrEmpty(Record.guid)) {
                Record.guid = System.Guid.NewGuid().ToString().ToUpper();
            }
        }

        /// <summary>
        /// Raises the manager's maxMsgId when the record's id is higher, so later new messages get
        /// ids above every loaded one.
        /// </summary>
        internal SmsItem(SmsThread thread, IOSSmsRecord record)
            : base(record) {
            this.thread = thread;
            if (record.id > thread.Owner.maxMsgId) {
                thread.Owner.maxMsgId = record.id;
            }
            attachments = new AttachmentList(this);
        }

        internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType)
            : this(thread) {
            Record.number = toNumber;
            Record.text = content;
            Record.smstype = smsType;
            Record.time = DateTime.Now;
        }


        /// <summary>
        /// When the item is marked deleted, its attachments are cleared as well.
        /// </summary>
        protected override void OnItemChanged(DataItemAction action) {
            base.OnItemChanged(action);
            if (ItemState == DataItemState.Delete) {
                attachments.Clear();
            }
        }
        #region ISMSItem 成员
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) {
            return null;
        }

        /// <summary>
        /// Always reports an empty preview path and no flip; useHashFileName and isReceive do not
        /// affect the result.
        /// </summary>
        public bool DevicePathToLocalPath(string localRootPath, string path, bool useHashFileName, bool isReceive, out string localPath, out string previewPath, out string extension, out bool needFlipPreview) {
            previewPath = string.Empty;
            needFlipPreview = false;
            return SMSUtils.DevicePathToLocalPath(localRootPath, path, out localPath, out extension);
        }

        #region IBaseIOSSmsThread 成员

        IBaseIOSSmsThread IBaseIOSSmsItem.Thread { get { return thread; } }

        #endregion

        public SmsThread Thread {
            get { return thread; }
        }

        public byte[] AttributedBody {
            get { return Record.attributedBody; }
            set { Record.attributedBody = value; }
        }

        public int Id {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Guid {
            get { return Record.guid; }
        }

        public string Number {
            get { return Record.number; }
            set { Record.number = value; }
        }

        public string Subject {
            get { return Record.subject; }
            set { Record.subject = value; }
        }

        public string Body {
            get { return this.Record.text; }
            set { Record.text = value; }
        }

        public SmsType SmsType {
            get { return Record.smstype; }
            set { Record.smstype = value; }
        }

        public DateTime Time {
            get { return Record.time; }
            set { Record.time = value; }
        }

        public SmsSendState SendState {
            get { return Record.sendstate; }
            set { Record.sendstate = value; }
        }

        public int ContactId {
            get { return Record.contactid; }
            set { Record.contactid = value; }
        }

        /// <summary>
        /// Looks the contact up by Number on first use and caches the name. When no contact is
        /// found, it stays null and the lookup repeats on the next read.
        /// </summary>
        public string ContactName {
            get {
                if (this.contactName == null && this.thread != null) {
                    var contact = this.thread.Owner.Device.ContactManager.Contacts.FindByNumber(this.Number);
                    if (contact != null) {
                        this.contactName = contact.FullName;
                    }
                }
                return this.contactName;
            }
        }

        string ISmsItem.ContactId {
            // Uses int.Parse, so a non-numeric string throws FormatException.
            set { Record.contactid = int.Parse(value); }
        }

        /// <summary>
        /// Uses chat_id when it is 0 or more; otherwise it falls back to the thread's Id, so
        /// chat_id -1 with thread 5 gives 5. Without a thread it returns the negative value.
        /// </summary>
        public int ThreadId {
            get {
                int tid = Record.chat_id;
                if (tid >= 0)
                    return tid;

                if (this.thread != null)
                    return this.thread.Id;
                return tid;
            }
            set {
                Record.chat_id = value;
            }
        }

        public bool Locked {
            get { return Record.locked; }
            set { Record.locked = value; }
        }

        public bool Read {
            get { return Record.read; }
            set { Record.read = value; }
        }

        IAttachmentList IMsgItem.Attachments {
            get { return attachments; }
        }

        internal AttachmentList Attachments {
            get { return attachments; }
        }

        public byte[] AttachmentInfo {
            get { return Record.attachmentInfo; }
        }

        #region IBaseIOSSmsItem 成员

        public string MimeType {
            get { return Record.mimeType; }
            set { Record.mimeType = value; }
        }

        public byte[] Payload {
            get { return Record.payload; }
            set { Record.payload = value; }
        }

        #endregion



        #region IIOSSmsItem 成员
        /// <summary>
        /// UID and Guid read and write the same record field.
        /// </summary>
        public string UID {
            get { return Record.guid; }
            set { Record.guid = value; }
        }


        #endregion
        #endregion //ISmsItem 成员
    }


    internal class Attachment : BaseLocalAttachment<IOSAttachmentRecord>, IIOSAttachment {
        private SmsItem smsItem;

        public Attachment(SmsItem smsItem) {
            this.smsItem = smsItem;
        }

        public Attachment(SmsItem smsItem, string title, string fileName, string mimeType, MediaType mediaType)
            : this(smsItem) {
            Record.From(title, fileName, mimeType, mediaType);
        }

        public Attachment(SmsItem smsItem, string filePath)
            : this(smsItem) {
            this.Record.From(filePath);
        }

        public Attachment(SmsItem smsItem, IOSAttachmentRecord newRecord)
            : base(newRecord) {
            this.smsItem = smsItem;
        }

        #region IMobileAssignable members

        /// <summary>
        /// Copies the GUID only from an IIOSAttachment whose UID is non-empty; otherwise the base
        /// copy stands.
        /// </summary>
        public override void Assign(object src) {
            base.Assign(src);
            var iosAttach = src as IIOSAttachment;
            if (iosAttach != null && !string.IsNullOrEmpty(iosAttach.UID)) {
                Record.guid = iosAttach.UID;
            }
        }

        #endregion


        #region ISmsAttachment 成员
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) {
            return null;
        }

        /// <summary>
        /// Mirrors the thumbnail horizontally when the record says the preview needs flipping.
        /// </summary>
        public override System.Drawing.Image GetThumbnailImage(System.Drawing.Size resolution) {
            var img = base.GetThumbnailImage(resolution);
            if (img != null) {
                if (Record.needFlipPreview) {
                    img.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                }
            }
            return img;
        }

        #region IBaseIOSSmsAttachment 成员

        IBaseIOSSmsItem IBaseIOSAttachment.SmsItem {
            get { return smsItem; }
        }

        string IBaseIOSAttachment.Path {
            set { base.Path = value; }
        }

        #endregion
        #endregion //ISmsAttachment 成员

        #region IAttachment Members

        public SmsItem SmsItem {
            get { return smsItem; }
        }

        /// <summary>
        /// Position of this attachment in its message's attachment list, found by a search on each
        /// read.
        /// </summary>
        public int Index {
            get { return smsItem.Attachments.IndexOf(this); }
        }

        public string Guid {
            get { return Record.guid; }
            set { Record.guid = value; }
        }

        public int Id {
            get { return Record.id; }
            set { Record.id = value; }
        }

        #endregion

        object IObjectIdKeyDataItem.Id {
            get { return Record.id; }
        }

        /// <summary>
        /// Shares Record.guid with the Guid property.
        /// </summary>
        public string UID {
            get { return Record.guid; }
            set { Record.guid = value; }
        }
    }

}
