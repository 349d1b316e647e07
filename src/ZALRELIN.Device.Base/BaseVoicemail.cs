using System;
using System.Collections;

namespace ZALRELIN.Device.Base
{
    public enum VoicemailState
    {
        Unread,
        Read,
        Deleted
    }

    [Flags]
    public enum MobileResLoadWays
    {
        Database = 1,
        Dbf = 2,
        Sql = 4,
        Process = 8
    }

    public interface IVoicemailManager
    {
        IVoicemailList Voicemails { get; }
    }

    public interface IVoicemailList : IEnumerable, IMobileReadSync, IMobileWayReadSync
    {
        int Count { get; }
        IVoicemail Find(object id);
    }

    public interface IVoicemail : IObjectIdKeyDataItem, IPlayableMedia, IMedia, IBaseMetaInfo
    {
        string Number { get; set; }
        string Name { get; set; }
        VoicemailState State { get; set; }
    }

    public class IOSVoicemailRecord : DataRecord
    {
        public long Id;
        public long uid;
        public string Number;
        public string Name;
        public DateTime AddedTime;
        public DateTime ModifiedTime;
        public double Duration;
        public VoicemailState State;
        public string Title;
        public string FileName;
        public string Extension;
        public long Size;
        public string Artist;
        public string Album;
        public string Genre;
        public int Year;
    }

    /// <summary>
    /// 语音邮件项基类
    /// </summary>
    public abstract class BaseVoicemail<TRecord> : DataItem<TRecord>
        where TRecord : IOSVoicemailRecord, new()
    {
        protected BaseVoicemail()
        {
        }

        protected BaseVoicemail(TRecord record)
            : base(record)
        {
        }

        public long Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        public string Number
        {
            get { return Record.Number; }
            set { Record.Number = value; }
        }

        public string Name
        {
            get { return Record.Name; }
            set { Record.Name = value; }
        }

        public VoicemailState State
        {
            get { return Record.State; }
            set { Record.State = value; }
        }

        public double Duration
        {
            get { return Record.Duration; }
            set { Record.Duration = value; }
        }

        public DateTime AddedTime
        {
            get { return Record.AddedTime; }
            set { Record.AddedTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return Record.ModifiedTime; }
            set { Record.ModifiedTime = value; }
        }

        public long Size
        {
            get { return Record.Size; }
            set { Record.Size = value; }
        }

        public string Path
        {
            get { return Record.FileName; }
        }

        public string Extension
        {
            get { return Record.Extension; }
        }

        public MediaType MediaType
        {
            get { return MediaType.Audio; }
        }

        public MediaCategoryType Category
        {
            get { return MediaCategoryType.Voicemail; }
        }

        public string Artist
        {
            get { return Record.Artist; }
            set { Record.Artist = value; }
        }

        public string Album
        {
            get { return Record.Album; }
            set { Record.Album = value; }
        }

        public string Genre
        {
            get { return Record.Genre; }
            set { Record.Genre = value; }
        }

        public int Year
        {
            get { return Record.Year; }
            set { Record.Year = value; }
        }
    }
}
