using System;
using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device.Base
{
    public enum MsgType
    {
        Text = 0
    }

    public enum MsgNoticeType
    {
        None = 0
    }

    /// <summary>
    /// 消息会话
    /// </summary>
    public interface IMsgThread
    {
        string[] Numbers { get; }
        string Snippet { get; }
        DateTime Time { get; }
        IMsgItemList Items { get; }
    }

    /// <summary>
    /// 消息
    /// </summary>
    public interface IMsgItem
    {
        int Id { get; }
        string Number { get; }
        string Body { get; }
        DateTime Time { get; }
        IAttachmentList Attachments { get; }
    }

    public interface IMsgItem2 : IMsgItem
    {
        MsgType MsgType { get; }
        MsgNoticeType NoticeType { get; }
        string ToNumber { get; }
        string ToName { get; }
    }

    public interface IAttachmentData
    {
    }

    /// <summary>
    /// 消息附件
    /// </summary>
    public interface IAttachment : IObjectIdKeyDataItem
    {
        string Title { get; }
        string FileName { get; }
        string MimeType { get; }
        MediaType MediaType { get; }
        bool IsFile { get; }
        string Path { get; }
        string LocalPath { get; }
    }

    public interface IAttachment2 : IAttachment
    {
        IAttachmentData Data { get; }
        TimeSpan Duration { get; }
    }

    public interface IMsgThreadList : IMobileList<IMsgThread>
    {
        IMsgThread Find(string[] numbers);
        IMsgThread Add(string[] numbers, DateTime lastTime);
    }

    public interface IMsgItemList : IMobileList<IMsgItem>
    {
        IMsgItem Add(string number, string body);
    }

    public interface IAttachmentList : IMobileList<IAttachment>
    {
        IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType);
        IAttachment Find(object id);
    }

    public interface IMsgResManager
    {
        IMsgThreadList Threads { get; }
    }

    /// <summary>
    /// 号码及其联系人
    /// </summary>
    public interface IMsgNumber
    {
        string Number { get; }
        int ContactId { get; set; }
        string ContactName { get; set; }
        BaseThumbnailImage HeadImage { get; set; }
    }

    public class BaseThumbnailImage
    {
        private byte[] data;

        public BaseThumbnailImage(byte[] data)
        {
            this.data = data;
        }

        public byte[] Data
        {
            get { return data; }
        }
    }

    public class MsgNumber : IMsgNumber
    {
        private string number;
        private int contactId;
        private string contactName;
        private BaseThumbnailImage headImage;
        internal bool nameLoaded;

        public MsgNumber(string number)
        {
            this.number = number;
        }

        public string Number
        {
            get { return number; }
        }

        public int ContactId
        {
            get { return contactId; }
            set { contactId = value; }
        }

        public string ContactName
        {
            get { return contactName; }
            set { contactName = value; }
        }

        public BaseThumbnailImage HeadImage
        {
            get { return headImage; }
            set { headImage = value; }
        }
    }

    /// <summary>
    /// 会话的号码列表；Numbers 即记录中的号码数组
    /// </summary>
    public class MsgNumberList : IEnumerable<IMsgNumber>
    {
        private string[] numbers = new string[0];
        private Dictionary<string, MsgNumber> infos = new Dictionary<string, MsgNumber>();

        public string[] Numbers
        {
            get { return numbers; }
            set { numbers = value; }
        }

        public int Count
        {
            get { return numbers.Length; }
        }

        public void Add(string[] values)
        {
            List<string> list = new List<string>(numbers);
            list.AddRange(values);
            numbers = list.ToArray();
        }

        public void CheckAdd(string number)
        {
            if (Array.IndexOf(numbers, number) < 0)
            {
                Add(new string[] { number });
            }
        }

        public IEnumerator<IMsgNumber> GetEnumerator()
        {
            foreach (string number in numbers)
            {
                MsgNumber info;
                if (!infos.TryGetValue(number, out info))
                {
                    info = new MsgNumber(number);
                    infos[number] = info;
                }
                yield return info;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
