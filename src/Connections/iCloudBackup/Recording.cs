/*
 * Loads voice memos from an iCloud backup's recording database into an in-memory RecordingList.
 * RecordingManager.Load wraps LoadWorker in an AsyncTask. The worker picks the iOS 12 or older
 * database path, clears the list, and turns each row into a RecordingRecord whose Path points at
 * the matching file in the backup directory. When that file is absent, it reads the memo's
 * .composition manifest to find the audio file. Only records with an existing file are added, and
 * syncState ends as Loaded or NoDB. RecordingList finds items by id or path, and RecordingMedia
 * exposes record fields and reads the file through the device FileManager.
 */
using System;
using System.Collections;
using ZALRELIN.Common;

using System.IO;
using WUL.Localization;
using ZALRELIN.Device.Base;
using ZALRELIN.Media;
using ZALRELIN.Serialization;
using ZALRELIN.Conversion;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
	#region RecordingManager
	/// <summary>
	/// Manager iPhone voice memo.
	/// </summary>
	internal class RecordingManager : IRecordingManager
	{
		/// <summary>
		/// Shared between the caller and LoadWorker. It is Loading while a load runs, then Loaded
		/// or NoDB.
		/// </summary>
		protected SyncState syncState;
		/// <summary>
		/// Extensions reported through SupportFileExtensions, written without leading dots.
		/// </summary>
		internal static string[] supportFileExtensions = { "mp3", "m4a", "m4b", "m4r", "aac" };
		private static MobileSyncSupports syncSupports = MobileSyncSupports.GetCollection;

		private iCloudDevice device;
		private RecordingList recordingList;

		public RecordingManager(iCloudDevice device)
		{
			this.device = device;
			recordingList = new RecordingList(this);
		}

		#region IMobileSync interface
		/// <summary>
		/// Sets Loading before Start so a caller polling SyncState sees the load in progress at
		/// once. The returned task completes through callback.
		/// </summary>
		public IAsyncTask Load(SyncCompletedHandler callback, object userState)
		{
			AsyncTask workTask = GetLoadTask(callback, userState);
			syncState = SyncState.Loading;
			workTask.Start();

			return workTask;
		}

		private AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
		{
			AsyncTask workTask = new AsyncTask(new AsyncTaskWorkCallback(LoadWorker),
				null, callback, userState);

			return workTask;
		}

		private bool LoadWorker(AsyncTask task, object userState)
		{
			Loger.Info("<iCloud_Recording> OnLoad ");

			syncState = SyncState.Loading;

			// iOS 12 and later keep the recordings database at a different backup path, chosen by
			// OSVersionCode.Major. For example, 12 or 13 uses RecordingDBFullPath_iOS12, and 11
			// uses RecordingDBFullPath.
			string filepath = this.Device.BackupDirectoryInfo.RecordingDBFullPath;
			if(device.DeviceInfo.OSVersionCode.Major >= 12) {
				filepath = this.Device.BackupDirectoryInfo.RecordingDBFullPath_iOS12;
			}

			bool loaded = false;
			FileInfo dbFile = new FileInfo(filepath);
			// A missing or zero-length file counts as no database. It leads to NoDB and a false
			// return without the file being opened.
			loaded = dbFile.Exists && dbFile.Length > 0;

			if (loaded)
			{
				using (IOSRecordingDB db = new IOSRecordingDB(filepath, this.Device.DeviceInfo.OSVersionCode))
				{
					// The list is cleared before refilling so a repeated Load replaces rather than
					// duplicates entries.
					recordingList.ListClear();
					IEnumerable<BaseIOSRecordingRecord> recordings = db.GetAllRecordings();


					foreach (BaseIOSRecordingRecord recording in recordings)
					{
						RecordingMedia.RecordingRecord record = new RecordingMedia.RecordingRecord();
						record.Id = recording.Id;
						record.Title = recording.Title;

						// Only the file name of the device path is kept. For example, a path
						// ending in memo.m4a gives FileName memo.m4a and, when there is no title,
						// Title memo.
						record.FileName = UnixPath.GetFileName(recording.Path);

						if (string.IsNullOrEmpty(recording.Title)) {
							record.Title = UnixPath.GetFileNameWithoutExtension(record.FileName);
						}

						string realPath;
						// Maps the device file name to its location inside the backup directory.
						record.Path = this.Device.BackupDirectoryInfo.GetRecordingPath(record.FileName, out realPath);
						record.Extension = UnixPath.GetExtensionWithoutDot(record.FileName);
						record.MimeType = MimeTypes.MimeTypeByExtension(record.Extension);

						record.Duration = recording.Duration;
						record.MediaType = MediaType.Audio;
						record.Category = MediaCategoryType.Recording;

						record.Artist = device.DeviceInfo.DisplayName;
						// Album and Genre are localized texts with English defaults, and Artist is
						// the device display name, so every memo from one device shares these
						// tags.
						record.Album = ML.GetText("INF_VoiceMemoAlbum", "Voice Memos");
						record.Genre = ML.GetText("INF_VoiceMemoGenre", "Voice Memo");

						// Year comes from AddedTime. ModifiedTime and FileSize are set only when a
						// file is found; otherwise they keep their defaults.
						record.Year = recording.AddedTime.Year;
						record.AddedTime = recording.AddedTime;

						FileInfo info = new FileInfo(record.Path);
						if (info != null && info.Exists)
						{
							record.ModifiedTime = info.LastWriteTime;
							record.FileSize = info.Length;
						}
						else
						{
							// There is no file at the mapped path, so the memo is looked up as a
							// .composition folder whose manifest.plist names the audio file. For
							// example, memo.m4a is looked up as memo.composition/manifest.plist.
							try
							{
								string recordingPrefix = "/var/mobile/Media/Recordings/";
								string manifestPath = UnixPath.ChangeExtension(record.FileName, ".composition");
								string manifestFile = UnixPath.Combine(manifestPath, "manifest.plist");
								
								realPath = string.Empty;
								string manifestBackupPath = this.Device.BackupDirectoryInfo.GetRecordingPath(manifestFile, out realPath);
								// Path is cleared first so that if the manifest lookup finds
								// nothing, the existence check below skips this memo.
								record.Path = string.Empty;
								info = new FileInfo(manifestBackupPath);

								if(info != null && info.Exists) {
									NSDictionary pdict = NSDictionary.FromFile(manifestBackupPath, NSPropertyListFormat.Binary);
									if (pdict != null)
									{
										// Only the first entry of RCDecomposedFragments is used.
										// Its RCAVOutputURL must parse as an absolute URI whose
										// local path starts with recordingPrefix.
										NSArray array = pdict.TryGetArray("RCDecomposedFragments", null);
										if (array != null && array.Count > 0)
										{
											NSDictionary fragment = array[0] as NSDictionary;
											if (fragment != null)
											{
												string fileurl = fragment.TryGetString("RCAVOutputURL");
												Uri uri;
												if (Uri.TryCreate(fileurl, UriKind.Absolute, out uri) && uri.LocalPath.StartsWith(recordingPrefix))
												{
													// Stripping recordingPrefix leaves the path relative
													// to the recordings folder, which is then mapped
													// into the backup. For example, the prefix followed
													// by memo.m4a gives memo.m4a. The extension is then
													// taken from this file rather than from the database
													// name.
													string newPath = uri.LocalPath.Substring(recordingPrefix.Length);
													record.Path = this.Device.BackupDirectoryInfo.GetRecordingPath(newPath, out realPath);
													info = new FileInfo(record.Path);
													if (info != null && info.Exists)
													{
														record.Extension = UnixPath.GetExtensionWithoutDot(newPath);
														record.ModifiedTime = info.LastWriteTime;
														record.FileSize = info.Length;
													}
												}
											}
										}
									}	
								}
							}
							catch (Exception exp)
							{
								// Errors while reading the manifest are logged, and the memo goes
								// on to the existence check, where it is kept only if Path names
								// an existing file.
								Loger.Error(exp);
							}
						}

						// Only memos whose file exists become items, and each new item's changes
						// are accepted right after it is added.
						if (!string.IsNullOrEmpty(record.Path) && File.Exists(record.Path))
						{
							RecordingMedia media = new RecordingMedia(this, record);
							recordingList.ListAdd(media);
							media.AcceptChanges();
						}
						else
						{
							Loger.Warn(string.Format("Recording file not find: {0}", record.FileName));
						}
					}

					// Loaded is set even when no memo passed the checks, so a readable but empty
					// database still returns true.
					syncState = SyncState.Loaded;
					recordingList.AcceptChanges();

					Loger.Info("<iCloud_Recording> OnLoad count:" + recordingList.Count.ToString());
				}
			}
			else
			{
				Loger.Info("<iCloud_Recording> OnLoad dbpath not Exists:" + filepath);
				syncState = SyncState.NoDB;
			}

			// True only after a database was read; the NoDB path returns false.
			return syncState == SyncState.Loaded;
		}
		#endregion
		#region IMobileSync2 interface
		public IAsyncTask Save(SyncCompletedHandler callback, object userState)
		{
			return null;
		}


		public IAsyncTask Save(SyncCompletedHandler allCompleted,
			SyncItemCompletedHandler itemCompleted, object userState)
		{
			return null;
		}

		#endregion
		#region IRecordingManager methods
		IRecordingList IRecordingManager.Recordings
		{
			get { return recordingList; }
		}
		#endregion
		#region IMediaCapacitability methods
		public MediaCapacitability Capacitabilities
		{
			get { return MediaCapacitability.Recording | MediaCapacitability.Video | MediaCapacitability.Audio; }
		}
		#endregion
		#region IMobileResSyncProperty
		/// <summary>
		/// Gets the sync version.
		/// </summary>
		/// <value>The sync version.</value>
		public int SyncVersion { get { return recordingList.SyncVersion; } }

		/// <summary>
		/// Gets the supported sync methods.
		/// </summary>
		/// <value>The supported sync methods.</value>
		public MobileSyncMethods SupportSyncMethods
		{
			get
			{
				return MobileSyncMethods.Force | MobileSyncMethods.Append | MobileSyncMethods.Custom;
			}
		}

		/// <summary>
		/// Gets the sync status.
		/// </summary>
		/// <value>The sync status.</value>
		public SyncState SyncState { get { return syncState; } }

		public MobileSyncSupports SyncSupports
		{
			get { return syncSupports; }
		}
		#endregion
		#region IMobileResFileProperty
		/// <summary>
		/// Gets the supported file exts.
		/// </summary>
		/// <value>The supported file exts.</value>
		public string[] SupportFileExtensions
		{
			get { return supportFileExtensions; }
		}
		#endregion
		#region IMobileResEncodeProperty
		public IEncodeParams EncodeParams
		{
			get { return null; }
		}
		#endregion

		#region IMobileResCommonProperty

		#region IMobileResManager interface
		/// <summary>
		/// Gets the device of this sync manager associated
		/// </summary>
		public iCloudDevice Device
		{
			get { return device; }
		}
		#endregion
		#endregion 
		

		public RecordingList Voicememos
		{
			get { return recordingList; }
		}
	}
	#endregion
	#region RecordingList
	/// <summary>
	/// Represents a list of VoiceMemo
	/// </summary>
	internal partial class RecordingList : DataItemList<RecordingMedia, IRecordingMedia>, IRecordingList
	{
		private RecordingManager owner;

		public RecordingList(RecordingManager owner)
		{
			this.owner = owner;
		}

		#region IVoiceMemoCollection interface

		/// <summary>
		/// The boxed id must be a long; unboxing a boxed int here throws InvalidCastException.
		/// </summary>
		IRecordingMedia IRecordingList.Find(object id)
		{
			return Find((long)id);
		}

		/// <summary>
		/// Linear scan that returns the first item with a matching Id, or null.
		/// </summary>
		public RecordingMedia Find(long id)
		{
			foreach (var recording in this)
			{
				RecordingMedia rm = recording;
				if (rm.Id == id)
				{
					return rm;
				}
			}

			return null;
		}

		public IRecordingMedia Find(string path)
		{
			foreach (IRecordingMedia rm in this)
			{
				// string.Compare with no options is case-sensitive and culture-aware. The first
				// equal Path wins, and null means no match.
				if (string.Compare(rm.Path, path) == 0)
				{
					return rm;
				}
			}

			return null;
		}

		public IRecordingMedia Add(string fileName)
		{
			return Add(fileName, MediaCategoryType.Recording);
		}

		/// <summary>
		/// Builds a new item from the file name and appends it. RecordingRecord.From throws
		/// ArgumentException when the name has no extension.
		/// </summary>
		public IRecordingMedia Add(string destFileName, MediaCategoryType category)
		{
			RecordingMedia media = new RecordingMedia(owner, destFileName, category);
			Add(media);

			return media;
		}

		public IRecordingMedia Add(DateTime time, double duration, string filepath, string title, string devfilename)
		{
			return Add(filepath, MediaCategoryType.Recording);
		}
		#endregion

		#region IMobileWithParent interface
		/// <summary>
		/// Gets the manager.
		/// </summary>
		/// <value>The owner.</value>
		public RecordingManager Owner
		{
			get { return owner; }
		}
		#endregion
	}

	//one media file
	internal partial class RecordingMedia : DataItem<RecordingMedia.RecordingRecord>, IRecordingMedia
	{
		/// <summary>
		/// Every recording item starts with these flags, and nothing in this file changes them.
		/// </summary>
		protected MediaAttributes attrs = MediaAttributes.Audio | MediaAttributes.IPhone | MediaAttributes.VoiceMemo | MediaAttributes.CloudGenerated;
		private RecordingManager owner;

		/// <summary>
		/// Field bag behind RecordingMedia. LoadWorker fills it from the database and backup files,
		/// and From fills it for a new file name.
		/// </summary>
		public class RecordingRecord : DataRecord
		{
			public string Path;
			public long Id;
			public double Duration;
			public MediaCategoryType Category;
			public string FileName;
			public string Extension;
			public string MimeType = string.Empty;
			public MediaType MediaType;
			public long FileSize;
			public DateTime AddedTime;
			public DateTime ModifiedTime;
			public string Album;
			public string Artist;
			public string Genre;
			public string Title;
			public int Year;
			public StoreMedium StoreMedium = StoreMedium.Mobile; 
			public int FolderId;

			public RecordingRecord()
			{
			}

			/// <summary>
			/// Replaces invalid path characters with '_' and requires an extension. For example,
			/// memo.m4a gives Title memo, FileName memo.m4a, Extension m4a and a MIME type looked
			/// up from m4a. Id and FolderId become 0, and both times are the local DateTime.Now.
			/// </summary>
			public void From(string fileName, MediaCategoryType category)
			{
				fileName = PathUtils.ReplacePathInvalidChars(fileName, '_');

				if (string.IsNullOrEmpty(UnixPath.GetExtension(fileName)))
				{
					throw new ArgumentException("Filename must have Extension(.mp3,.mp4,.avi)", "fileName");
				}

				Id = 0;
				FolderId = 0;
				Title = UnixPath.GetFileNameWithoutExtension(fileName);
				FileName = UnixPath.GetFileName(fileName);
				Extension = UnixPath.GetExtensionWithoutDot(fileName);
				Category = category;
				DateTime dt = DateTime.Now;
				AddedTime = dt;
				ModifiedTime = dt;

				MimeType = MimeTypes.MimeTypeByExtension(Extension);
			}

			public override object Clone()
			{
				return base.Clone();
			}
		}

		#region Constructor
		public RecordingMedia(RecordingManager owner, string fileName, MediaCategoryType category)
		{
			this.owner = owner;
			Record.From(fileName, MediaCategoryType.Recording);
		}

		public RecordingMedia(RecordingManager owner, RecordingRecord mediaInfo)
			: base(mediaInfo)
		{
			this.owner = owner;
		}

		#endregion Constructor
		#region IFileMedia interface
		public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
		{
			// Reads the file at Path through the device FileManager; for loaded items, Path is the
			// backup copy. Owner must be set.
			return Owner.Device.FileManager.GetFile(Path, storage, completed, userState);

		}

		public System.IO.Stream Open(FileStreamAccess access, FileOptions options)
		{
			return Owner.Device.FileManager.Open(Path, access, options);
		}
		#endregion IMedia interface

		#region IMobileResObjectIdKeyProperty
		public long Id { get { return Record.Id; } set { Record.Id = value; } }
		#endregion
		#region IMobileWithParent interface
		/// <summary>
		/// Gets the manager.
		/// </summary>
		/// <value>The owner.</value>
		public RecordingManager Owner
		{
			get { return owner; }
		}
		#endregion
		#region Properties of VoiceMemoMedia
		public string Path
		{
			get { return Record.Path; }
			set { Record.Path = value; }
		}

		#region IObjectIdPropertyBag interface
		/// <summary>
		/// The object-keyed id is the boxed long Id, which is the type IRecordingList.Find(object)
		/// unboxes.
		/// </summary>
		object IObjectIdKeyDataItem.Id
		{
			get
			{
				return Record.Id;
			}
		}
		#endregion

		public double Duration
		{
			get
			{
				return Record.Duration;
			}
			set
			{
				Record.Duration = value;
			}
		}
		#endregion Properties of MediaInfo

		#region IMediaInfo interface
		public MediaCategoryType Category
		{
			get { return Record.Category; }
			set { Record.Category = value; }
		}

		public string FileName
		{
			get { return Record.FileName; }
			set { Record.FileName = value; }
		}

		public string Extension
		{
			get { return Record.Extension; }
			set { Record.Extension = value; }
		}

		public string MimeType
		{
			get
			{
				return Record.MimeType;
			}
			set
			{
				Record.MimeType = value;
			}
		}

		public StoreMedium StoreMedium
		{
			get { return Record.StoreMedium; }
		}

		public MediaAttributes Attributes
		{
			get { return attrs; }
		}

		public MediaType MediaType
		{
			get { return Record.MediaType; }
			set { Record.MediaType = value; }
		}

		public long Size
		{
			get { return Record.FileSize; }
			set { Record.FileSize = value; }
		}

		public string Title
		{
			get
			{
				return Record.Title;
			}
			set
			{
				Record.Title = value;
			}
		}

		string ITitledObject.Title
		{
			get
			{
				return Title;
			}
		}

		public DateTime AddedTime
		{
			get
			{
				return Record.AddedTime;
			}
			set
			{
				Record.AddedTime = value;
			}
		}

		public DateTime ModifiedTime
		{
			get
			{
				return Record.ModifiedTime;
			}
			set
			{
				Record.ModifiedTime = value;
			}
		}

		public string Artist
		{
			get
			{
				return Record.Artist;
			}
			set
			{
				Record.Artist = value;
			}
		}

		public string Album
		{
			get
			{
				return Record.Album;
			}
			set
			{
				Record.Album = value;
			}
		}

		public string Genre
		{
			get
			{
				return Record.Genre;
			}
			set
			{
				Record.Genre = value;
			}
		}

		public int Year
		{
			get
			{
				return Record.Year;
			}
			set
			{
				Record.Year = value;
			}
		}

		public int FolderId
		{
			get { return Record.FolderId; }
			set { Record.FolderId = value; }
		}
		#endregion

	}
	#endregion RecordingMedia
}
