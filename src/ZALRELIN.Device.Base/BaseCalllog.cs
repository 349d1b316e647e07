using System;

namespace ZALRELIN.Device.Base
{
    public enum CallType
    {
        Incoming = 1,
        Outgoing = 2,
        Missed = 3
    }

    public enum ExtCallType
    {
        Normal,
        NotInContact,
        FaceTime
    }

    public class BaseCalllogRecord : DataRecord
    {
        public int id;
        public string number;
        public DateTime time;
        public TimeSpan duration;
        public CallType calltype;
        public ExtCallType extcalltype;
    }

    /// <summary>
    /// 通话记录项基类
    /// </summary>
    public abstract class BaseCalllog<TRecord> : DataItem<TRecord>, IRWIntIdKeyDataItem
        where TRecord : BaseCalllogRecord, new()
    {
        private IMsgNumber msgNumber;

        protected BaseCalllog()
        {
        }

        protected BaseCalllog(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Number
        {
            get { return Record.number; }
        }

        public string Name
        {
            get
            {
                if (msgNumber == null)
                {
                    msgNumber = new MsgNumber(Record.number);
                    OnLoadName(msgNumber);
                }
                return msgNumber.ContactName;
            }
        }

        public DateTime Time
        {
            get { return Record.time; }
        }

        public TimeSpan Duration
        {
            get { return Record.duration; }
        }

        public CallType CallType
        {
            get { return Record.calltype; }
        }

        public ExtCallType ExtCallType
        {
            get { return Record.extcalltype; }
        }

        protected virtual void OnLoadName(IMsgNumber number)
        {
        }

        public abstract IAsyncTask Save(SyncItemCompletedHandler completed, object userState);

        public bool Equal(BaseCalllogRecord record)
        {
            return Record.number == record.number && Record.time == record.time && Record.duration == record.duration && Record.calltype == record.calltype;
        }
    }
}
