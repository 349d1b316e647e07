/*
 * Holds the voicemails of an iCloud backup and defines the voicemail item type. The manager owns
 * the list and two counters, maxId and maxuid, which every Voicemail constructor reads and raises.
 * An item built from a backup record pushes each counter up to its own value, and a new item takes
 * the next value of each. Each item looks up a local file path for its size and modified time. Its
 * Open, Get and Put calls wrap that path in a FileMediaHelper. Many IVoicemail and metadata
 * members are explicit interface members that pass straight through to the base class.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Conversion;
using ZALRELIN.Database;
using ZALRELIN.Device.Base;
using ZALRELIN.Tasks;
using ZALRELIN.Tasks.WUL;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// ios语音邮件
    /// </summary>
    class VoicemailManager : IVoicemailManager
    {
        /// <summary>
        /// The array is static and SupportFileExtensions returns it as is, so a caller that changes
        /// an entry changes it for every manager.
        /// </summary>
        internal static string[] supportFileExtensions = new string[]
            {
                "mp3", "m4a", "m4b", "m4r",
                "aac", "wav", "aif"
            };

        private iCloudDevice device;
        private VoicemailList voicemailList;
        /// <summary>
        /// Highest record Id seen or given out so far. For example, loaded ids 3 and 7 leave it at
        /// 7, and the next new voicemail gets 8.
        /// </summary>
        internal long maxId;
        /// <summary>
        /// Follows the same rule as maxId, but for the record's uid, which is counted separately
        /// from Id.
        /// </summary>
        internal long maxuid;

        public VoicemailManager(iCloudDevice device)
        {
            this.device = device;
            voicemailList = new VoicemailList(this);
        }
      

        #region IVoicemailManager Members

        IVoicemailList IVoicemailManager.Voicemails
        {
            get { return voicemailList; }
        }

        public VoicemailList Voicemails
        {
            get { return voicemailList; }
        }

        #endregion
        #region IBaseResManager Members

        public iCloudDevice Device
        {
            get { return device; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }


        public IEncodeParams EncodeParams
        {
            get { return Conversion.EPEncodeParams.BuildAudioEncodeParams(MobilePlatformID.Ios); }
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.Put | MediaCapacitability.Delete | MediaCapacitability.AssociateMediaFolder;
            }
        }

        public MobileResLoadWays LoadWays
        {
            get
            {
                return MobileResLoadWays.Database | MobileResLoadWays.Dbf | MobileResLoadWays.Sql | MobileResLoadWays.Process;
            }
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// The finalizer calls Dispose(false); the public Dispose calls Dispose(true) and then
        /// suppresses finalization, in the usual dispose pattern.
        /// </summary>
        ~VoicemailManager()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        void Dispose(bool disposing)
        {
        }


        #endregion
    }

    /// <summary>
    /// IOS设备语音邮件项
    /// </summary>
    partial class Voicemail : BaseVoicemail<IOSVoicemailRecord>, IVoicemail
    {
        VoicemailManager owner;
        string localPath;

        /// <summary>
        /// Builds an item from an existing backup record and raises the manager's counters to at
        /// least this record's Id and uid.
        /// </summary>
        public Voicemail(VoicemailManager owner, IOSVoicemailRecord record)
            : base(record)
        {
            this.owner = owner;
            if (record.Id > owner.maxId)
                owner.maxId = record.Id;
            if (record.uid > owner.maxuid)
                owner.maxuid = record.uid;
            // After GetLocalPath(true), localPath is checked. Size and ModifiedTime are read from
            // the file only when the path is non-empty and the file exists; otherwise they keep
            // their defaults.
            GetLocalPath(true);
            if (!string.IsNullOrEmpty(localPath))
            {
                FileInfo fi = new FileInfo(localPath);
                if (fi.Exists)
                {
                    Size = fi.Length;
                    ModifiedTime = fi.LastWriteTime;
                }
            }
        }

        /// <summary>
        /// Creates a voicemail that is not yet in the backup and takes the next Id and uid from the
        /// manager. For example, with maxId 7 the item gets Id 8 and maxId becomes 8.
        /// </summary>
        public Voicemail(VoicemailManager owner, string number, DateTime time, double duration, VoicemailState state)
        {
            this.owner = owner;
            Id = ++owner.maxId;
            UID = ++owner.maxuid;
            Record.Number = number;
            Record.AddedTime = time;
            Record.Duration = duration;
            Record.State =  state;
            // Title and file name come from the number: a number of 'msg01' gives the title
            // 'msg01' and the file name 'msg01.amr'.
            Record.Title = UnixPath.GetFileNameWithoutExtension(number);
            Record.FileName = UnixPath.ChangeExtension(number, ".amr");
            Record.Extension = "amr";
            
        }

        public override void Assign(object source)
        {
            // The base copy runs first; the voicemail fields are then copied only when the source
            // is an IVoicemail.
            base.Assign(source);
            IVoicemail newVoicemail = source as IVoicemail;
            if (newVoicemail != null)
            {
                Number =newVoicemail.Number;
                Name = newVoicemail.Name;
                State = newVoicemail.State;
                Duration = newVoicemail.Duration;
                AddedTime = newVoicemail.AddedTime;
                ModifiedTime = newVoicemail.ModifiedTime;
            }
        }

        object IObjectIdKeyDataItem.Id
        {
            get { return Record.Id; }
        }

        /// <summary>
        /// UID maps to the record's uid, the value counted by the manager's maxuid.
        /// </summary>
        public long UID
        {
            get { return Record.uid; }
            set { Record.uid = value; }
        }

        /// <summary>
        /// These explicit IVoicemail and metadata members read and write the base class properties
        /// directly.
        /// </summary>
        string IVoicemail.Number
        {
            get
            {
                return Number;
            }
            set
            {
               base.Number = value;
            }
        }

        string IVoicemail.Name
        {
            get
            {
                return Name;
            }
            set
            {
                base.Name = value;
            }
        }

        VoicemailState IVoicemail.State
        {
            get
            {
                return State;
            }
            set
            {
                base.State = value;
            }
        }

        double IPlayableMedia.Duration
        {
            get { return Duration; }
        }

        MediaCategoryType IMedia.Category
        {
            get { return Category; }
        }

        string IBaseMetaInfo.Artist
        {
            get
            {
               return base.Artist;
            }
            set
            {
               base.Artist =value;
            }
        }

        string IBaseMetaInfo.Album
        {
            get
            {
                return base.Album;
            }
            set
            {
               base.Album = value;
            }
        }

        string IBaseMetaInfo.Genre
        {
            get
            {
               return base.Genre;
            }
            set
            {
               base.Genre = value;
            }
        }

        int IBaseMetaInfo.Year
        {
            get
            {
               return base.Year;
            }
            set
            {
               base.Year = value;
            }
        }

        #region IMedia2 Members

        public new VoicemailManager Owner
        {
            get { return owner; }
        }

        #endregion

        #region IMediaRes Members

        /// <summary>
        /// Open, Get and Put each look up the local path again and hand the work to a new
        /// FileMediaHelper built around it.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return new FileMediaHelper(GetLocalPath(true)).Open(mode, options);
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return new FileMediaHelper(GetLocalPath(true)).Get(storage, completed, userState); 
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return new FileMediaHelper(GetLocalPath(true)).Put(source, completed, userState);
        }

        #endregion

        #region IThumbnailMedia 成员

        public IAsyncTask GetThumbnail(IFileConsumer destStream, Size resolution, SyncCompletedHandler completed, object userState)
        {
           return   null;
        }

        public IAsyncTask SetThumbnail(IFileProvider sourceStream, SyncCompletedHandler completed, object userState)
        {
            // Setting a thumbnail always throws NotSupportedException.
            throw new NotSupportedException();
        }
        #endregion
    }
}
