using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Base
{
    public enum SmsType
    {
        SMS = 0,
        sms = SMS,
        Sms = SMS,
        Android = SMS,
        IM = 1,
        iMessage = IM,
        IOS = IM,
        MMS = 2,
        mms = MMS,
        Mms = MMS,
        Unknown = 3
    }

    public enum SmsSendState
    {
        Unknown = 0,
        Received = 1,
        Recv = Received,
        Sent = 2,
        Send = Sent,
        Sending = 3,
        Failed = 4,
        SentFailed = Failed,
        Delivered = 5,
        Draft = 6
    }

    [Flags]
    public enum SmsCapacitabilities
    {
        Read = 1,
        Delete = 2
    }

    public delegate void SmsNotificationEventHandler(object sender, EventArgs e);

    public interface ISmsManager : IMediaCapacitability
    {
        ISmsThreadList Threads { get; }
        ISmsItemList AllSms { get; }
    }

    public interface ISmsThread : IMsgThread
    {
        int Id { get; }
        new ISmsItemList Items { get; }
    }

    public interface ISmsItem : IMsgItem
    {
        SmsType SmsType { get; set; }
        string ContactId { set; }
    }

    public interface ISmsThreadList : IMsgThreadList
    {
        ISmsThread Add(int id, string[] numbers, DateTime lastTime);
        ISmsThread Find(int id);
        new ISmsThread Find(string[] numbers);
    }

    public interface ISmsItemList : IMsgItemList
    {
        ISmsItem Add(SmsType smsType, string number, string body);
        ISmsItem Find(int id);
        new ISmsItem this[int index] { get; }
    }

    public interface IBaseIOSSmsThread : ISmsThread
    {
        bool IsMadrid { get; set; }
        string ChatIdentifier { get; set; }
    }

    public interface IBaseIOSSmsItem : ISmsItem
    {
        IBaseIOSSmsThread Thread { get; }
        string MimeType { get; set; }
        byte[] Payload { get; set; }
    }

    public interface IIOSSmsItem : IBaseIOSSmsItem
    {
        string UID { get; set; }
    }

    public interface IBaseIOSAttachment : IAttachment2
    {
        IBaseIOSSmsItem SmsItem { get; }
        string Path { set; }
    }

    public interface IIOSAttachment : IBaseIOSAttachment
    {
        string UID { get; set; }
    }

    /// <summary>
    /// iOS 短信会话记录
    /// </summary>
    public class IOSThreadRecord : BaseMsgThreadRecord
    {
        public List<int> Ids = new List<int>();
        public int msgcount;
        public int unreadcount;
        public bool ismadrid;
        public bool read;
        public string roomName;
        public string chatId;
        public string accountId;
        public string accountLogin;
        public string group_id;
        public SmsSendState laststate;
    }

    /// <summary>
    /// iOS 短信记录
    /// </summary>
    public class IOSSmsRecord : DataRecord
    {
        public int id;
        public string guid;
        public int chat_id = -1;
        public int handle_id;
        public string number;
        public string subject;
        public string text;
        public DateTime time;
        public DateTime readTime;
        public DateTime deliveredTime;
        public bool read;
        public bool locked;
        public int error;
        public int contactid;
        public SmsType smstype;
        public SmsSendState sendstate;
        public byte[] attributedBody;
        public byte[] attachmentInfo;
        public string mimeType;
        public byte[] payload;
    }

    /// <summary>
    /// iOS 短信附件记录
    /// </summary>
    public class IOSAttachmentRecord : BaseAttachmentRecord
    {
        public bool needFlipPreview;
    }

    public class BaseSmsThread<TRecord> : BaseMsgThread<TRecord> where TRecord : IOSThreadRecord, new()
    {
        public BaseSmsThread()
        {
        }

        public BaseSmsThread(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string RoomName
        {
            get { return Record.roomName; }
        }
    }

    public abstract class BaseSmsThreadList<T, TI> : BaseMsgThreadList<T, TI>
        where T : class, TI
        where TI : class
    {
        public T Find(int id)
        {
            foreach (T item in this)
            {
                if (((IIntIdKeyDataItem)item).Id == id)
                {
                    return item;
                }
            }
            return null;
        }
    }

    public abstract class BaseSmsItemList<T, TI> : BaseMsgItemList<T, TI>
        where T : class, TI
        where TI : class
    {
        public IMsgItem Add(string number, string body)
        {
            return ((ISmsItemList)this).Add(SmsType.SMS, number, body);
        }

        public void SortByTime()
        {
            ListSort(TimeComparer);
        }
    }
}
