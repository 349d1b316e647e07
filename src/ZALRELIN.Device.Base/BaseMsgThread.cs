using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device.Base
{
    public class BaseMsgThreadRecord : DataRecord
    {
        public int id;
        public DateTime time;
        public string snippet;
        public MsgNumberList numberInfos = new MsgNumberList();

        public string[] numbers
        {
            get { return numberInfos.Numbers; }
            set { numberInfos.Numbers = value; }
        }
    }

    public class BaseMsgItemRecord : DataRecord
    {
        public int id;
        public string number;
        public string text;
        public DateTime time;
        public MsgType msgtype;
        public MsgNoticeType noticetype;
        public string tonumber;
        public string toname;
    }

    public class BaseAttachmentRecord : DataRecord
    {
        public int id;
        public string guid;
        public string title;
        public string fileName;
        public string mimeType;
        public MediaType mediaType;
        public string extension;
        public string text;
        public string path;
        public string localPath;
        public string previewPath;
        public long fileSize;
        public DateTime createTime;
        public DateTime modifiedTime;
        public TimeSpan duration;
        public IAttachmentData data;

        public void From(string title, string fileName, string mimeType, MediaType mediaType)
        {
            this.title = title;
            this.fileName = fileName;
            this.mimeType = mimeType;
            this.mediaType = mediaType;
            this.extension = System.IO.Path.GetExtension(fileName ?? string.Empty).TrimStart('.');
            this.createTime = this.modifiedTime = DateTime.Now;
        }

        public void From(string filePath)
        {
            From(System.IO.Path.GetFileName(filePath), System.IO.Path.GetFileName(filePath), null, default(MediaType));
            this.localPath = filePath;
        }
    }

    /// <summary>
    /// 消息会话基类
    /// </summary>
    public class BaseMsgThread<TRecord> : DataItem<TRecord> where TRecord : BaseMsgThreadRecord, new()
    {
        public BaseMsgThread()
        {
        }

        public BaseMsgThread(TRecord record)
            : base(record)
        {
        }

        public DateTime Time
        {
            get { return Record.time; }
            set { Record.time = value; }
        }

        public string Snippet
        {
            get { return Record.snippet; }
            set { Record.snippet = value; }
        }

        public string[] Numbers
        {
            get { return Record.numbers; }
        }

        /// <summary>
        /// 号码及联系人（首次取时加载联系人名称）
        /// </summary>
        public MsgNumberList NumberInfos
        {
            get
            {
                foreach (MsgNumber number in Record.numberInfos)
                {
                    if (!number.nameLoaded)
                    {
                        number.nameLoaded = true;
                        OnLoadName(number);
                    }
                }
                return Record.numberInfos;
            }
        }

        public string Name
        {
            get
            {
                List<string> names = new List<string>();
                foreach (IMsgNumber number in NumberInfos)
                {
                    names.Add(string.IsNullOrEmpty(number.ContactName) ? number.Number : number.ContactName);
                }
                return string.Join(", ", names.ToArray());
            }
        }

        public bool HasChange
        {
            get { return ItemState != DataItemState.Unchanged; }
        }

        protected virtual void OnLoadName(IMsgNumber number)
        {
        }
    }

    /// <summary>
    /// 消息基类
    /// </summary>
    public class BaseMsgItem<TRecord> : DataItem<TRecord> where TRecord : BaseMsgItemRecord, new()
    {
        public BaseMsgItem()
        {
        }

        public BaseMsgItem(TRecord record)
            : base(record)
        {
        }

        public string Number
        {
            get { return Record.number; }
            set { Record.number = value; }
        }

        public string Body
        {
            get { return Record.text; }
            set { Record.text = value; }
        }

        public DateTime Time
        {
            get { return Record.time; }
            set { Record.time = value; }
        }

        public MsgType MsgType
        {
            get { return Record.msgtype; }
            set { Record.msgtype = value; }
        }

        public MsgNoticeType NoticeType
        {
            get { return Record.noticetype; }
        }

        public string ToNumber
        {
            get { return Record.tonumber; }
        }

        public string ToName
        {
            get { return Record.toname; }
        }
    }

    /// <summary>
    /// 本地（备份中）附件基类
    /// </summary>
    public class BaseLocalAttachment<TRecord> : DataItem<TRecord>, IAttachment2 where TRecord : BaseAttachmentRecord, new()
    {
        public BaseLocalAttachment()
        {
        }

        public BaseLocalAttachment(TRecord record)
            : base(record)
        {
        }

        public string Title
        {
            get { return Record.title; }
        }

        public string FileName
        {
            get { return Record.fileName; }
        }

        public string MimeType
        {
            get { return Record.mimeType; }
        }

        public MediaType MediaType
        {
            get { return Record.mediaType; }
        }

        public bool IsFile
        {
            get { return !string.IsNullOrEmpty(Record.path) || !string.IsNullOrEmpty(Record.localPath); }
        }

        public string Path
        {
            get { return Record.path; }
            protected set { Record.path = value; }
        }

        public string LocalPath
        {
            get { return Record.localPath; }
        }

        public string PreviewPath
        {
            get { return Record.previewPath; }
            set { Record.previewPath = value; }
        }

        public long LocalFileSize
        {
            get { return File.Exists(Record.localPath) ? new FileInfo(Record.localPath).Length : 0; }
        }

        public IAttachmentData Data
        {
            get { return Record.data; }
        }

        public TimeSpan Duration
        {
            get { return Record.duration; }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.id; }
        }

        public virtual Image GetThumbnailImage(Size resolution)
        {
            string file = File.Exists(Record.previewPath) ? Record.previewPath : Record.localPath;
            if (Record.mediaType != MediaType.Image || !File.Exists(file))
            {
                return null;
            }
            using (Image image = Image.FromFile(file))
            {
                return image.GetThumbnailImage(resolution.Width, resolution.Height, null, IntPtr.Zero);
            }
        }
    }
}
