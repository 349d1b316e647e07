using System;

namespace ZALRELIN.Device.Base
{
    public interface INotesManager
    {
        INoteFolderList Folders { get; }
    }

    public interface INoteFolderList
    {
    }

    public interface INoteFolder : IIntIdKeyDataItem
    {
        INoteItemList Items { get; }
    }

    public interface INoteItemList
    {
    }

    public interface INoteItem : IIntIdKeyDataItem
    {
        string Title { get; }
        string Content { get; }
        string Summary { get; }
        string Author { get; }
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
        INoteAttachmentList Attachments { get; }
    }

    public interface INoteAttachmentList
    {
    }

    public interface INoteAttachment
    {
    }

    public class BaseIOSNoteFolderRecord : DataRecord
    {
        public int id;
        public string title;
        public MediaFolderCategory category;
    }

    public class BaseNoteRecord : DataRecord
    {
        public int id;
        public string title;
        public string content;
        public string summary;
        public string author;
        public string mimetype;
        public DateTime addedtime;
        public DateTime modifiedtime;
    }

    public class BaseIOSNoteAttachmentRecord : DataRecord
    {
        public int id;
        public int parentid;
        public string Path;
        public string FileName;
        public string Extension;
        public string MimeType;
        public long Size;
        public MediaType MediaType;
    }

    public class BaseIOSNoteAttachmentThumbnailRecord : DataRecord
    {
        public string thumbname;
    }

    /// <summary>
    /// 备忘录文件夹基类
    /// </summary>
    public abstract class BaseNoteFolder<TRecord> : DataItem<TRecord>
        where TRecord : BaseIOSNoteFolderRecord, new()
    {
        protected INoteItemList items;

        protected BaseNoteFolder()
        {
        }

        protected BaseNoteFolder(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Title
        {
            get { return Record.title; }
        }
    }

    /// <summary>
    /// 备忘录基类
    /// </summary>
    public abstract class BaseNoteItem<TRecord> : DataItem<TRecord>
        where TRecord : BaseNoteRecord, new()
    {
        protected BaseNoteItem()
        {
        }

        protected BaseNoteItem(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }

        public string Title
        {
            get { return Record.title; }
            set { Record.title = value; }
        }

        public string Content
        {
            get { return Record.content; }
            set { Record.content = value; }
        }

        public string Summary
        {
            get { return Record.summary; }
            set { Record.summary = value; }
        }

        public string Author
        {
            get { return Record.author; }
            set { Record.author = value; }
        }

        public string MimeType
        {
            get { return Record.mimetype; }
            set { Record.mimetype = value; }
        }

        public DateTime AddedTime
        {
            get { return Record.addedtime; }
            set { Record.addedtime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.modifiedtime; }
            set { Record.modifiedtime = value; }
        }
    }

    /// <summary>
    /// 备忘录附件基类
    /// </summary>
    public abstract class BaseNoteAttachment<TRecord> : DataItem<TRecord>
        where TRecord : BaseIOSNoteAttachmentRecord, new()
    {
        protected BaseNoteAttachment(string fileName)
        {
            Record.FileName = fileName;
        }

        protected BaseNoteAttachment(TRecord record)
            : base(record)
        {
        }

        public int Id
        {
            get { return Record.id; }
        }

        public int ParentId
        {
            get { return Record.parentid; }
        }

        public string FileName
        {
            get { return Record.FileName; }
        }
    }
}
