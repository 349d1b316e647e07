/*
 * Wraps one photo or video record from an iOS photo database as a media item that callers can
 * query and read. Each Photo belongs to a PhotoFolder, and file operations reach the device
 * through folder.Owner, the PhotoManager, and its Device.FileManager, so reads need a folder. The
 * record is either created with a fresh numeric id and GUID or taken from a parsed IOSPhotoRecord,
 * and in the second case a negative file size is repaired from the local file. File requests are
 * routed by IOSPhotoFileType to the original, Live Photo companion or adjusted path, and an
 * adjusted HEIC image opened as a stream is converted to JPEG in memory.
 */
using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Common;

using ZALRELIN.Device.Base.Photos;
using ZALRELIN.Conversion;

namespace ZALRELIN.Device.iCloudBackup
{
	#region Media.
	/// <summary>
	/// Represent a iOS IPhoto
	/// </summary>
	internal class Photo : DataItem<IOSPhotoRecord>, ZALRELIN.Device.Base.Photos.IIOSPhoto
	{
		private PhotoFolder folder;
		/// <summary>
		/// Media flags for this instance. Only the create constructor sets New, ResetNewAdded
		/// clears New and Added, and OnDeleted clears Deleted.
		/// </summary>
		private MediaAttributes attrs;

		/// <summary>
		/// Builds a record for a file not yet in the database. The numeric id comes from the owning
		/// PhotoManager, so folder and folder.Owner must be non-null, and the string uid is a new
		/// GUID.
		/// </summary>
		public Photo(PhotoFolder folder, string path, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
		{
			this.folder = folder;
			attrs = MediaAttributes.New;
			int uid = folder.Owner.CreateNewPhotoId();
			string uuid = Guid.NewGuid().ToString();

			Record.Create(uid, uuid, path, mediaType, createTime, modifiedTime);
		}

		/// <summary>
		/// Parse the info from photo dict
		/// </summary>
		public Photo(PhotoFolder folder, IOSPhotoRecord photoInfo): base(photoInfo)
		{
			// attrs keeps its default value here, unlike the New value set by the create
			// constructor.
			this.folder = folder;

			FixVeryLargeFileSize();
		}

		/// <summary>
		/// Replaces the wrapped record in place and reapplies the size repair, so a record swapped
		/// in later is treated the same as one passed to the constructor.
		/// </summary>
		internal void Assign(IOSPhotoRecord record)
		{
			Record = record;

			FixVeryLargeFileSize();
		}

		/// <summary>
		/// Repairs a negative filesize by reading the length of the file at Record.path. With no
		/// path, or no such file, the negative value stays. For example, filesize -1 and an
		/// existing 3000000-byte file at the path gives filesize 3000000. Sizes of zero or more are
		/// never touched.
		/// </summary>
		private void FixVeryLargeFileSize()
		{
			if (Record.filesize < 0 && !string.IsNullOrEmpty(Record.path))
			{
				FileInfo fi = new FileInfo(Record.path);
				if (fi.Exists)
				{
					Record.filesize = fi.Length;
				}
			}
		}

		#region IDataItem interface

		public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
		{
			return null;
		}

		private bool OnSaveWorker(AsyncTask sender, object userState)
		{
			return true;
		}

		private void OnAdded(object sender, SyncCompletedEventArgs e)
		{
			// Clears the New and Added flags once an add has completed.
			ResetNewAdded();
		}

		private void OnDeleted(object sender, SyncCompletedEventArgs e)
		{
			attrs &= ~MediaAttributes.Deleted;
		}

		#endregion
		#region IMediaItem interface
		public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			return null;
		}

		public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
		{
			// Thumbnail generation is delegated to FileMediaHelper using the record's file name,
			// path and MIME type.
			FileMediaHelper helper = new FileMediaHelper(FileName, Path, MimeType);

			return helper.GetThumbnail(storage, resolution, completed, userState);
		}

		public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
		{
			throw new NotSupportedException();
		}

		public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			// Always reads the original file at Path; the typed overloads below choose other
			// variants.
			return Manager.Device.FileManager.GetFile(Path, storage, completed, userState);
		}

		public System.IO.Stream Open(FileStreamAccess access, FileOptions options)
		{
			return Manager.Device.FileManager.Open(Path, access, options);
		}

		#endregion

		internal void ResetNewAdded()
		{
			attrs &= ~(MediaAttributes.New | MediaAttributes.Added);
		}

		private Stream OpenFile(string path, FileStreamAccess access, FileOptions options)
		{
			return Manager.Device.FileManager.Open(path, access, options);
		}

		private IAsyncTask GetFile(string path, IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			return Manager.Device.FileManager.GetFile(path, storage, completed, userState);
		}

		/// <summary>
		/// Returns a provider for one variant of this photo, or null when that variant's path is
		/// empty. Adjustments and Preview share AdjustOrOriginalPath, and an unknown enum value
		/// throws ArgumentException.
		/// </summary>
		public IFileProvider GetFile(IOSPhotoFileType photoType)
		{
			string fileName;
			switch (photoType)
			{
				case IOSPhotoFileType.Original:
					fileName = Path;
					break;
				case IOSPhotoFileType.LivePhoto:
					fileName = LivePhotoPath;
					break;
				case IOSPhotoFileType.Adjustments:
				case IOSPhotoFileType.Preview:
					fileName = AdjustOrOriginalPath;
					break;
				default:
					throw new ArgumentException("photoType");
			}

			if (!string.IsNullOrEmpty(fileName))
			{
				IFileProvider source = new FileProvider(fileName);
				return new IOSPhotoFileProvider(this, Manager.Device.FileManager, (IFileInfo)source, false);
			}

			return null;
		}

		/// <summary>
		/// Starts a transfer of one variant into storage. For Adjustments, a HEIC source makes this
		/// return null: no task is started and completed is never invoked. Open, by contrast,
		/// converts such a file to JPEG. Preview copies the same path without conversion.
		/// </summary>
		public IAsyncTask Get(IFileConsumer storage, IOSPhotoFileType photoType, SyncCompletedHandler completed, object userState)
		{
			string fileName;
			switch (photoType)
			{
				case IOSPhotoFileType.Original:
					return GetFile(Path, storage, completed, userState);
				case IOSPhotoFileType.LivePhoto:
					return GetFile(LivePhotoPath, storage, completed, userState);
				case IOSPhotoFileType.Adjustments:
					{
						fileName = AdjustOrOriginalPath;
						if (HEIF.IsHEICFile(fileName))
						{
							return null;
						}
					}
					return GetFile(fileName, storage, completed, userState);
				case IOSPhotoFileType.Preview:
					{
						fileName = AdjustOrOriginalPath;
					}
					return GetFile(fileName, storage, completed, userState);
				default:
					throw new ArgumentException("photoType");
			}
		}

		/// <summary>
		/// Copies the original into storage under FileName. For a Live Photo, it also copies the
		/// companion movie under LivePhotoName as a second subtask. Subtasks get null callbacks so
		/// only the combined task reports through completed, and both are added before Start.
		/// </summary>
		public IAsyncTask Get(IMutableDirectoryInfo storage, SyncCompletedHandler completed, object userState)
		{
			MultiAsyncTask task = new MultiAsyncTask(completed, userState);
			task.Add(GetFile(Path, storage.GetFile(FileName), null, null));

			if (IsLivePhoto)
			{
				task.Add(GetFile(LivePhotoPath, storage.GetFile(LivePhotoName), null, null));
			}

			task.Start();

			return task;
		}

		/// <summary>
		/// Opens a stream on one variant. Only Adjustments can return a stream other than the file
		/// itself.
		/// </summary>
		public Stream Open(IOSPhotoFileType photoType, FileStreamAccess mode, FileOptions options)
		{
			string fileName;
			switch (photoType)
			{
				case IOSPhotoFileType.Original:
					return OpenFile(Path, mode, options);
				case IOSPhotoFileType.LivePhoto:
					return OpenFile(LivePhotoPath, mode, options);
				case IOSPhotoFileType.Adjustments:
					fileName = AdjustOrOriginalPath;
					Stream src = OpenFile(fileName, mode, options);
					if (HEIF.IsHEICFile(fileName))
					{
						// When HEIF conversion succeeds, the HEIC stream is closed and the caller
						// gets the JPEG bytes in memory, rewound to position 0 so reading starts
						// at the beginning. When it fails, the buffer is closed and the original
						// HEIC stream is returned, so callers cannot assume JPEG.
						MemoryStream ms = new MemoryStream();
						if (HEIF.ConvertTo(src, ms, System.Drawing.Imaging.ImageFormat.Jpeg))
						{
							src.Close();
							ms.Position = 0;
							src = ms;
						}
						else
						{
							ms.Close();
						}
					}
					return src;
				case IOSPhotoFileType.Preview:
					fileName = AdjustOrOriginalPath;
					return OpenFile(fileName, mode, options);
				default:
					throw new ArgumentException("photoType");
			}
		}
		#region IMobileWithParent interface
		/// <summary>
		/// Gets the photo folder.
		/// </summary>
		/// <value>The folder.</value>
		public PhotoFolder Folder
		{
			get { return folder; }
		}

		/// <summary>
		/// Gets the owner for photo.
		/// </summary>
		/// <value>The owner.</value>
		public PhotoManager Manager
		{
			// Null when the photo has no folder. Members that go through Manager.Device, such as
			// Get and Open, would then throw NullReferenceException.
			get { return folder != null ? folder.Owner : null; }
		}
		#endregion
		#region IObjectIdPropertyBag interface
		object IObjectIdKeyDataItem.Id
		{
			get
			{
				// The object-keyed id is the string uid, not the numeric IntId.
				return UID;
			}
		}
		#endregion
		#region IMobilePhoto
		/// <summary>
		/// 获取照片id,数字类型
		/// </summary>
		public int IntId
		{
			get
			{
				return Record.id;
			}
		}

		public string Id
		{
			get
			{
				return Record.uid;
			}
		}

		public string UID
		{
			get
			{
				return Record.uid;
			}
		}

		public string Title
		{
			get { return Record.title; }
			set { Record.title = value; }
		}

		public string FileName
		{
			get { return Record.filename; }
		}

		public string OriginalFileName
		{
			get { return Record.originalfilename; }
			set { Record.originalfilename = value; }
		}

		public string Extension
		{
			get { return Record.extension; }
		}

		public string Path
		{
			get { return Record.path; }
			set { Record.path = value; }
		}

		/// <summary>
		/// The size of a photo, unit is Bytes.
		/// </summary>
		public long Size
		{
			get { return Record.filesize; }
			set { Record.filesize = value; }
		}

		public DateTime AddedTime
		{
			get
			{
				// Record.addeddbTime holds a value relative to the 2001 reference used by
				// DateTimeUtils. The getter marks the result as UTC, and the setter converts back
				// the same way.
				return DateTimeUtils.DateTimeFrom2001(Record.addeddbTime, DateTimeKind.Utc);
			}
			set
			{
				Record.addeddbTime = DateTimeUtils.ToEpoch2001(value);
			}
		}

		public DateTime ModifiedTime
		{
			get
			{
				return DateTimeUtils.DateTimeFrom2001(Record.datemodified, DateTimeKind.Utc);
			}
			set
			{
				Record.datemodified = DateTimeUtils.ToEpoch2001(value);
			}
		}

		/// <summary>
		/// Latitude of GeoLocation
		/// </summary>
		public double Latitude
		{
			get { return Record.latitude; }
			set { Record.latitude = value; }
		}

		/// <summary>
		/// Longitude of GeoLocation
		/// </summary>
		public double Longitude
		{
			get { return Record.longitude; }
			set { Record.longitude = value; }
		}

		/// <summary>
		/// Index of this photo in thumbnail database
		/// </summary>
		public int ThumbnailIndex
		{
			get { return Record.thumbnailindex; }
		}

		/// <summary>
		/// Orientation of this photo
		/// </summary>
		public PhotoOrientation Orientation
		{
			get { return Record.orientation; }
		}

		/// <summary>
		/// Retrieves parent folder ID.
		/// </summary>
		public string FolderId
		{
			// Dereferences Folder, so this throws when the photo has no folder.
			get { return Folder.Id; }
		}

		public StoreMedium StoreMedium
		{
			get { return Record.storeMedium; }
		}

		public MediaType MediaType
		{
			get { return Record.mediaType; }
			set { Record.mediaType = value; }
		}

		public string MimeType
		{
			get
			{
				return Record.mimetype;
			}
		}

		public MediaAttributes Attributes
		{
			get { return attrs; }
		}

		public MediaCategoryType Category
		{
			get
			{
				// For example, a Photo in a Screenshot folder gives Screenshot and a Photo
				// elsewhere gives PhotoCamera. Every non-Photo media type, not only video, gives
				// CameraVideo.
				if (MediaType == MediaType.Photo)
				{
					return folder.Category == MediaFolderCategory.Screenshot ? MediaCategoryType.Screenshot : MediaCategoryType.PhotoCamera;
				}

				return MediaCategoryType.CameraVideo;
			}
		}

		public Size Resolution
		{
			get { return Record.resolution; }
			set { Record.resolution = value; }
		}

		public double Duration
		{
			get { return Record.duration; }
		}

		public string Artist
		{
			get
			{
				// Photos carry no audio tags. These getters return empty or zero, and the setters
				// discard the value.
				return string.Empty;
			}
			set
			{

			}
		}

		public string Album
		{
			get
			{
				return string.Empty;
			}
			set
			{

			}
		}

		public string Genre
		{
			get
			{
				return string.Empty;
			}
			set
			{

			}
		}

		public int Year
		{
			get
			{
				return 0;
			}
			set
			{

			}
		}
		#endregion

		public string AdjustOrOriginalPath
		{
			get
			{
				IOSPhotoRecord record = Record;
				string adjustPath = AdjustmentPath;
				// Prefers the adjustment path and falls back to the original. With AdjustmentPath
				// returning an empty string, this yields record.path.
				return !string.IsNullOrEmpty(adjustPath) ? adjustPath : record.path;
			}
		}

		public string AdjustmentPath
		{
			get
			{
				return string.Empty;
			}
		}

		public bool IsHeifPhoto
		{
			get
			{
				IOSPhotoRecord record = Record;
				// Flag tests use (state & flag) == flag, which is true only when every bit of the
				// flag is set in state.
				return (record.state & IOSPhotoStates.IsHeicFile) == IOSPhotoStates.IsHeicFile;
			}
		}

		public bool IsRawPhoto
		{
			get
			{
				IOSPhotoRecord record = Record;
				return (record.state & IOSPhotoStates.IsRawFile) == IOSPhotoStates.IsRawFile;
			}
		}

		public string LivePhotoName
		{
			get { return Record.LivePhotoName; }
		}
		public bool IsLivePhoto
		{
			get
			{
				IOSPhotoRecord record = Record;
				// A Live Photo is detected by the IsMovieFile state bit, which also makes
				// Get(IMutableDirectoryInfo, ...) copy LivePhotoPath.
				return (record.state & IOSPhotoStates.IsMovieFile) == IOSPhotoStates.IsMovieFile;
			}
		}

		public string LivePhotoPath
		{
			get { return Record.LivePhotoPath; }
		}

		public IOSPhotoStates PhotoState
		{
			get
			{
				return Record.state;
			}
		}

		public bool BurstCover
		{
			get
			{
				return (Record.state & IOSPhotoStates.BurstCover) == IOSPhotoStates.BurstCover;
			}
		}

		public string BurstId
		{
			get
			{
				return Record.burstuid;
			}
		}

		#region IMobilePhoto2 Members

		public bool IsCloudExist
		{
			// Reported as present in the cloud for every photo from this source.
			get { return true; }
		}

		#endregion

		#region IIosPhoto Members

		string ZALRELIN.Device.Base.Photos.IIOSPhoto.CloudGuid
		{
			get { return Record.cloudGuid; }
		}

		#endregion
	}
	#endregion
}
