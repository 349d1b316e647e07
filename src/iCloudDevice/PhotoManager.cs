/*
 * Loads the albums, photos and favorite lists of a backup's photo database into in-memory
 * collections, keeping items that were added locally and not yet saved. PhotoManager.OnLoad first
 * sets aside photos flagged NewAdded or ItemAdded and clears the folder list. It then holds the
 * syncRoot monitor through BeginRead/EndRead while it reads each normal album and its photos
 * through PhotoDB5, and finally runs FavoriteFolders.LoadWorker, which reads favorite lists the
 * same way. Folder and photo integer ids are kept as running maxima, so ids created locally come
 * after every loaded id. PhotoFolder and FavoriteFolder mark themselves modified when their item
 * lists change.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ZALRELIN.Device.Base.Photos;
using ZALRELIN.Device.Base.IO;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Conversion;
using System.Security.Cryptography;
using ML = WUL.Localization.ML;
using System.Threading;
using System.Runtime.CompilerServices;
using ZALRELIN.Device.Base.Settings;


namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Owns one PhotoFolderList and one FavoriteFolders, each built with a back-reference to this
    /// manager, plus the monitor object that both loaders hold while reading the database.
    /// </summary>
    internal class PhotoManager : ReadSync ,IPhotoManager, IFavoriteManager
    {
        private iCloudDevice device;
        /// <summary>
        /// Monitor object entered by BeginRead and left by EndRead; OnLoad and
        /// FavoriteFolders.LoadWorker hold it while the database is open.
        /// </summary>
        private object syncRoot = new object();
        private PhotoFolderList folderList;
        private FavoriteFolders favorites;

        /// <summary>
        /// Highest folder id seen so far, shared by photo albums (OnLoad) and favorite lists
        /// (LoadWorker) so that CreateNewFolderId gives an id that neither kind already uses.
        /// </summary>
        private int maxfolderId;
        /// <summary>
        /// Highest photo id seen among the database records that OnLoad turned into Photo objects.
        /// </summary>
        private int maxphotoId;
        private string libraryUUID;
        /// <summary>
        /// Records that are neither Photo nor CamPhoto, found in a folder of Camera category during
        /// OnLoad; cleared at the start of each successful database read.
        /// </summary>
        private List<IOSPhotoRecord> cameraVideos = new List<IOSPhotoRecord>();

        /// <summary>
        /// Both collections start empty; nothing is read until OnLoad runs.
        /// </summary>
        internal PhotoManager(iCloudDevice device)
        {
            this.device = device;

            folderList = new PhotoFolderList( this );
            favorites = new FavoriteFolders(this);

            
        }

        /// <summary>
        /// The finalizer and Dispose both go through Dispose(bool), which holds no resources to
        /// release.
        /// </summary>
        ~PhotoManager()
        {
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose( true );
            GC.SuppressFinalize( this );
        }

        #endregion

        protected void Dispose( bool disposing )
        {
            // Nothing to do here
        }

        #region IMobileWriteSync Member

        /// <summary>
        /// Returns no task, so any caller that uses the result must allow for null.
        /// </summary>
        public IAsyncTask Save( SyncCompletedHandler callback, object userState )
        {
            return null;
        }
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// On success it commits pending changes on both lists, then InitDefaultFolders adds a
        /// Photo Library folder if none exists. Any other result only sets the state to Failed.
        /// </summary>
        private void OnClearAll(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Success)
            {
                folderList.AcceptChanges();
                favorites.AcceptChanges();
                folderList.InitDefaultFolders();
                SyncState = SyncState.Success;
            }
            else
            {
                SyncState = SyncState.Failed;
            }
        }
        #endregion

        /// <summary>
        /// Keeps a running maximum: ids 3, 7, 5 leave 7, and equal or lower ids are ignored.
        /// </summary>
        public void UpdateMaxFolderId( int id )
        {
            if ( id > maxfolderId )
            {
                maxfolderId = id;
            }
        }

        /// <summary>
        /// Pre-increment stores and returns the next id. After UpdateMaxFolderId(7) this returns 8.
        /// With nothing loaded it starts at 1.
        /// </summary>
        public int CreateNewFolderId()
        {
            return ++maxfolderId;
        }

        /// <summary>
        /// Same running maximum as UpdateMaxFolderId, for photo ids.
        /// </summary>
        public void UpdateMaxPhotoId( int id )
        {
            if ( id > maxphotoId )
            {
                maxphotoId = id;
            }
        }

        public int CreateNewPhotoId()
        {
            return ++maxphotoId;
        }

        public string LibraryUUID
        {
            get
            {
                return libraryUUID;
            }
            set
            {
                libraryUUID = value;
            }
        }

        /// <summary>
        /// Linear scan over every folder and its items. Returns the first photo with that integer
        /// id, taken from the earliest folder, or null when none matches.
        /// </summary>
        internal Photo Find( int id )
        {
            foreach ( IPhotoFolder folder in folderList )
            {
                foreach ( Photo photo in folder.Items )
                {
                    if ( photo.IntId == id )
                    {
                        return photo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same scan, matching by UID. FavoriteFolder.GetThumbnail uses it to resolve a cover photo
        /// id across all albums.
        /// </summary>
        internal Photo Find( string UID )
        {
            foreach ( IPhotoFolder folder in folderList )
            {
                foreach ( Photo photo in folder.Items )
                {
                    if ( photo.UID == UID )
                    {
                        return photo;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Must be paired with EndRead on the same thread, since Monitor.Exit from a thread that
        /// does not own the lock throws SynchronizationLockException. The monitor is reentrant, so
        /// nested Begin/End pairs on one thread do not block.
        /// </summary>
        public void BeginRead()
        {
            System.Threading.Monitor.Enter( syncRoot );
        }

        public void EndRead()
        {
            System.Threading.Monitor.Exit( syncRoot );
        }

        #region Properties

        internal iCloudDevice Device
        {
            get
            {
                return device;
            }
        }

        public object SyncRoot
        {
            get
            {
                return syncRoot;
            }
        }

        /// <summary>
        /// The same list instance is exposed through the concrete type here and through the
        /// interface below.
        /// </summary>
        public PhotoFolderList Folders
        {
            get
            {
                return folderList;
            }
        }

        IPhotoFolderList IPhotoManager.Folders
        {
            get
            {
                return folderList;
            }
        }

        IFavoriteFolders IFavoriteManager.FavoriteFolders
        {
            get
            {
                return favorites;
            }
        }

        public FavoriteFolders Favorites
        {
            get
            {
                return favorites;
            }
        }

        /// <summary>
        /// Adds up the item count of every folder, so a picture that appears in two albums counts
        /// once per album.
        /// </summary>
        public int PhotoCount
        {
            get
            {
                int ret = 0;
                foreach (PhotoFolder folder in this.folderList)
                {
                    ret += folder.Items.Count;
                }
                return ret;
            }
        }

        /// <summary>
        /// Reading LibraryFolder adds a new Photo Library folder when the list has none, so this
        /// property can add a folder, and a newly created library reports 0.
        /// </summary>
        public int LibraryPhotoCount
        {
            get
            {
                int ret = 0;
                PhotoFolder folder = folderList.LibraryFolder;
                if (folder != null)
                    ret = folder.Items.Count;
                return ret;
            }
        }

        /// <summary>
        /// Advertises sending all, sending specified items and getting all.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.MSM_SendAll | MobileSyncMethods.MSM_SendSpecified | MobileSyncMethods.MSM_GetAll;
            }
        }
        #endregion

        /// <summary>
        /// Lowercase extensions without a leading dot. The property returns this shared static
        /// array itself.
        /// </summary>
        private static string[] supportFileExtensions = new string[] {
            "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff", "mov", "mp4", "m4v", "3gp","heic", "heif"
        };
        public string[] SupportFileExtensions
        {
            get
            {
                return supportFileExtensions;
            }
        }


        public IEncodeParams EncodeParams
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Combines the photo, video, folder, favorite and thumbnail capability flags.
        /// </summary>
        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.SupportPhoto | MediaCapacitability.SupportVideo | MediaCapacitability.SupportFolder | MediaCapacitability.SupportFavorite | MediaCapacitability.SupportThumbnail;
            }
        }



        #region AsyncTaskWork Overrides

        /// <summary>
        /// Four progress steps: the database exists, the local snapshot is taken, albums are read,
        /// and favorites are read.
        /// </summary>
        protected override bool OnLoad( AsyncTask task, object userState )
        {
            Loger.Info("<iCloud_Photo> OnLoad");

            task.StepCount = 4;
            if (File.Exists(device.BackupDirectoryInfo.PhotoDBFullPath))
            {
                task.IncStep();
                Loger.WriteLine(device.DeviceInfo.DisplayName + " PhotoManage Begin Load"); //begin load

                #region Find old item

                // Maps folder UID to a map of photo UID to photo for every photo flagged NewAdded
                // or ItemAdded, so these can be put back after the folder list is rebuilt.
                Dictionary<string, Dictionary<string, Photo>> all_old_photos = new Dictionary<string, Dictionary<string, Photo>>();
                foreach (PhotoFolder folder in this.folderList)
                {
                    Dictionary<string, Photo> all_old_photos_folder = new Dictionary<string, Photo>();
                    // Iterates backwards. Dictionary.Add throws if two flagged photos in one
                    // folder share a UID, and this happens before the try block, so that exception
                    // leaves OnLoad.
                    for (int i = folder.Items.Count - 1; i >= 0; i--)
                    {
                        Photo photo = folder.Items[i];
                        if ((photo.Attributes & MediaAttributes.NewAdded) == MediaAttributes.NewAdded || (photo.Attributes & MediaAttributes.ItemAdded) == MediaAttributes.ItemAdded)
                        {
                            all_old_photos_folder.Add(photo.UID, photo);
                        }
                    }
                    if (all_old_photos_folder.Count > 0)
                        all_old_photos.Add(folder.UID, all_old_photos_folder);
                }

                // The list is cleared only after the snapshot, because the snapshot reads the
                // current folders.
                folderList.ListClear();
                cameraVideos.Clear();
                task.IncStep();

                #endregion

                // Released in the finally block whether the read succeeds or throws.
                this.BeginRead();

                try
                {
                    using (PhotoDB5 photodb = new PhotoDB5(device.BackupDirectoryInfo.PhotoDBFullPath, device.Version))
                    {
                        IEnumerable<IOSPhotoFolderRecord> albums = photodb.GetAlbums();

                        Dictionary<string, PhotoFolder> all_folder = new Dictionary<string, PhotoFolder>();



                        foreach (IOSPhotoFolderRecord album in albums)
                        {
                            // Only normal albums become PhotoFolders; favorite lists are read
                            // separately by FavoriteFolders.LoadWorker.
                            if (album.albumType == AlbumType.NormalAlbum)
                            {
                                this.UpdateMaxFolderId(album.id);

                                Dictionary<string, Photo> all_old_photos_folder;
                                // The snapshot is keyed by folder UID, so the album uid finds the
                                // kept photos of the folder being rebuilt. The map is null when
                                // that folder had none.
                                if (!all_old_photos.TryGetValue(album.uid, out all_old_photos_folder))
                                    all_old_photos_folder = null;


                                PhotoFolder folder = new PhotoFolder(this, album);

                                folderList.ListAdd(folder);
                                // Keyed by folder.Id, which returns the UID, so it matches the
                                // snapshot keys used in the re-add loop below.
                                all_folder.Add(folder.Id, folder);


                                foreach (IOSPhotoRecord photoInfo in photodb.GetPhotos(folder))
                                {

                                    string filename;
                                    // Resolves the database path to a file path inside the backup
                                    // directory.
                                    string dest = this.Device.BackupDirectoryInfo.GetPhotoPath(photoInfo.path , out filename);
                                    // Looks for a companion movie with the same name, for example
                                    // a relative path ending IMG_0001.HEIC gives IMG_0001.MOV. If
                                    // that file exists and the record is not a video, the movie
                                    // path is stored and IsMovieFile is set.
                                    string movie = this.Device.BackupDirectoryInfo.GetPhotoPath(Path.ChangeExtension(photoInfo.path, ".MOV"), out filename);
                                    if (photoInfo.mediaType != MediaType.Video && File.Exists(movie)) { photoInfo.LivePhotoPath = movie; photoInfo.state |= IOSPhotoStates.IsMovieFile; }
                                    // Overwritten only after the .MOV lookup, which needs the
                                    // original relative path.
                                    photoInfo.path = dest;

                                    Photo item_old = null;
                                    // The database record is skipped only when this folder's
                                    // snapshot holds a photo with the same uid flagged ItemAdded;
                                    // the kept object replaces it. A kept photo flagged only
                                    // NewAdded does not suppress the record.
                                    if (all_old_photos_folder == null || !all_old_photos_folder.TryGetValue(photoInfo.uid, out item_old) || (item_old.Attributes & MediaAttributes.ItemAdded) != MediaAttributes.ItemAdded)
                                    {
                                        // Only records that become candidates raise the photo id
                                        // maximum; skipped ones do not.
                                        this.UpdateMaxPhotoId(photoInfo.id);
                                        Photo photo;
                                        // Records of any other media type produce no Photo. They
                                        // are remembered in cameraVideos only when the folder is
                                        // in the Camera category, and otherwise dropped.
                                        if (photoInfo.mediaType == MediaType.Photo) { photo = new Photo(folder, photoInfo); }
                                        else if (photoInfo.mediaType == MediaType.CamPhoto) { photo = new CamPhoto(folder, photoInfo); }
                                        else { photo = null; if (folder.Category == MediaFolderCategory.Camera) cameraVideos.Add(photoInfo); }
                                        if (photo != null)
                                        {
                                            photo.Path = dest;
                                            folder.Items.ListAdd(photo);
                                            // Accepting right after the insert makes the loaded
                                            // photo start out unmodified.
                                            photo.AcceptChanges();
                                        }

                                    }
                                }
                                // Each insert raised ItemChanged, which marks the folder modified
                                // through photos_ItemChanged, so the list and then the folder are
                                // committed after all inserts.
                                folder.Items.AcceptChanges();

                                folder.AcceptChanges();
                            }
                        }

                        // Puts the kept photos back into the rebuilt folder with the same UID.
                        // Kept photos whose folder is no longer in the database are not restored.
                        foreach (var folder_all_old_photos in all_old_photos)
                        {
                            PhotoFolder folder;
                            if (all_folder.TryGetValue(folder_all_old_photos.Key, out folder))
                            {
                                foreach (var photo_pair in folder_all_old_photos.Value)
                                {
                                    folder.Items.ListAdd(photo_pair.Value);
                                }
                            }
                        }
                    }


                    task.IncStep();
                    // LoadWorker enters the same syncRoot monitor; because Monitor is reentrant,
                    // running it on this thread while the lock is held does not block.
                    task.ExecuteTask( favorites.Load( false ) );
                    task.IncStep();
                    SyncState = SyncState.Success;

                    // The version is bumped on both success and failure, since the folder list was
                    // cleared in either case.
                    folderList.IncVersion();
                    return true;
                }
                catch ( Exception exc )
                {
                    // The exception is logged and swallowed; execution continues after the finally
                    // block, where the state becomes Failed and false is returned.
                    Loger.WriteLine("<iCloud_Photo> PhotoManage Load", exc);
                }
                finally
                {
                    // The lock is released before PhotoCount is read for the log lines.
                    EndRead();
                    if (Loger.Contain(LogLevel.Debug))
                    {
                        Loger.WriteLine(string.Format("<iCloud_Photo> {0} PhotoManage Load Count({1})", new object[] { device.DeviceInfo.DisplayName, this.PhotoCount }), LogLevel.Debug);
                    }
                    Loger.WriteLine("<iCloud_Photo> " + device.DeviceInfo.DisplayName + " Count:"+PhotoCount.ToString()+" PhotoManage End Load"); //End load
                }
            }
            else
            {
                // When the database file is missing, the folder list is not cleared, so the
                // previously loaded content stays in place.
                Loger.Error("<iCloud_Photo> db Path not Exists:" + device.BackupDirectoryInfo.PhotoDBFullPath);
            }
            SyncState = SyncState.Failed;
            folderList.IncVersion();
            return false;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        /// <summary>
        /// Exposes the live list, which is refilled on each load.
        /// </summary>
        internal IList<IOSPhotoRecord> CameraVideos
        {
            get
            {
                return cameraVideos;
            }
        }
        #endregion


    }


    /// <summary>
    /// Favorite lists read from the photo database, rebuilt on each load. Lists that were added
    /// locally or flagged ItemAdded are kept across reloads.
    /// </summary>
    internal class FavoriteFolders : DataItemList<FavoriteFolder, IFavoriteFolder>, IFavoriteFolders
    {
        private PhotoManager owner;

        public FavoriteFolders(PhotoManager owner)
        {
            this.owner = owner;
        }

        #region IMobileReadSync Member

        /// <summary>
        /// Builds the load task and starts it right away, whereas GetLoadTask returns it unstarted.
        /// </summary>
        public IAsyncTask Load( SyncCompletedHandler callback, object userState )
        {
            AsyncTask task = GetLoadTask( callback, userState );
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask( SyncCompletedHandler callback, object userState )
        {
            return new AsyncTask( new AsyncTaskWorkCallback( LoadWorker ), true, callback, userState );
        }

        /// <summary>
        /// Builds the same worker task without a callback. The caller's flag is passed as the
        /// second constructor argument, where GetLoadTask passes true. OnLoad runs this task
        /// through ExecuteTask.
        /// </summary>
        public AsyncTask Load( bool forceReload )
        {
            return new AsyncTask( new AsyncTaskWorkCallback( LoadWorker ), forceReload );
        }

        /// <summary>
        /// Synchronized locks this list instance for the whole method, so concurrent loads of the
        /// same list run one after another; inside that lock the owner's syncRoot is also taken.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private bool LoadWorker( AsyncTask task, object userState )
        {
            syncState = SyncState.Syncing;

            Loger.WriteLine("Favorite Begin Load"); //begin load

            task.StepCount = 3;

            // favoritesOnPhone keeps lists flagged NewAdded; library keeps lists flagged
            // ItemAdded, keyed by UID. A list with both flags lands in both, and AddKeptFolders
            // adds it once.
            List<FavoriteFolder> favoritesOnPhone = new List<FavoriteFolder>();
            Dictionary<string, FavoriteFolder> library = new Dictionary<string, FavoriteFolder>();
            for ( int i = this.Count - 1; i >= 0; i-- )
            {
                FavoriteFolder folder = this[i];
                if ( ( folder.Attributes & MediaAttributes.NewAdded ) == MediaAttributes.NewAdded )
                {
                    favoritesOnPhone.Add( folder );
                }
                if((folder.Attributes & MediaAttributes.ItemAdded) == MediaAttributes.ItemAdded)
                {
                    library.Add(folder.UID, folder);
                }
            }
            // Cleared only after the kept lists have been copied out.
            this.ListClear();
            task.IncStep();

            owner.BeginRead();
            try
            {
                using (PhotoDB5 photodb = new PhotoDB5(owner.Device.BackupDirectoryInfo.PhotoDBFullPath, owner.Device.Version))
                {
                    IEnumerable<IOSPhotoFolderRecord> albums = photodb.GetAlbums();

                    // First normal album uid found for each category. Later albums of the same
                    // category are ignored, so each category maps to exactly one default album.
                    Dictionary<MediaFolderCategory, string> defaultId = new Dictionary<MediaFolderCategory, string>();

                    foreach (IOSPhotoFolderRecord album in albums)
                    {
                        if (album.albumType == AlbumType.NormalAlbum && !defaultId.ContainsKey(album.category))
                        {
                            defaultId.Add(album.category, album.uid);
                        }
                    }
                    // Without a Video album, video favorites fall back to the Camera album uid,
                    // provided one exists.
                    if(!defaultId.ContainsKey(MediaFolderCategory.Video))
                    {
                        string uid;
                        if(defaultId.TryGetValue(MediaFolderCategory.Camera, out uid))
                        {
                            defaultId.Add(MediaFolderCategory.Video, uid);
                        }
                    }

                    IEnumerable<IOSFavoriteFolderRecord> lists = photodb.GetFavoriteAlbums();

                    foreach (IOSFavoriteFolderRecord list in lists)
                    {
                        // A favorite list whose uid is held in library is not rebuilt from the
                        // database; the kept object is restored instead.
                        if (list.albumType == AlbumType.FavoriteList && !library.ContainsKey(list.uid))
                        {
                            owner.UpdateMaxFolderId(list.id);
                            string baseKey;
                            // When the category has no default album, TryGetValue leaves baseKey
                            // null and the folder is created with a null default folder id.
                            defaultId.TryGetValue(list.category,out baseKey);
                            FavoriteFolder listFolder = new FavoriteFolder(owner, baseKey, list);

                            this.ListAdd(listFolder);

                            foreach (IOSFavoriteItemRecord record in photodb.GetPhotos(listFolder))
                            {
                                // Items whose category has no default album are skipped. baseKey
                                // is reused here and becomes the item's folder id.
                                if (defaultId.TryGetValue(record.category, out baseKey))
                                {
                                    FavoriteItem item = new FavoriteItem(listFolder, baseKey, record);
                                    listFolder.Items.ListAdd( item );
                                    item.AcceptChanges();
                                }
                            }
                            listFolder.AcceptChanges();
                        }
                    }
                }

                // Kept lists are appended after the database lists, both here and in the catch
                // block, so a failed read does not lose them before the exception is rethrown.
                AddKeptFolders(library, favoritesOnPhone);

                this.IncVersion();
                syncState = SyncState.Success;
                return true;
            }
            catch
            {
                AddKeptFolders(library, favoritesOnPhone);
                syncState = SyncState.Failed;
                throw;
            }
            finally
            {
                owner.EndRead();
            }
        }

        /// <summary>
        /// Adds every ItemAdded list first, then each NewAdded list whose UID is not already among
        /// them, so no list is added twice.
        /// </summary>
        private void AddKeptFolders(Dictionary<string, FavoriteFolder> library, List<FavoriteFolder> favoritesOnPhone)
        {
            foreach (FavoriteFolder folder in library.Values)
            {
                this.ListAdd(folder);
            }
            foreach (FavoriteFolder folder in favoritesOnPhone)
            {
                if (!library.ContainsKey(folder.UID))
                {
                    this.ListAdd(folder);
                }
            }
        }
        #endregion

        #region IMobileWriteSync Member

        public IAsyncTask Save( SyncCompletedHandler callback, object userState )
        {
            // Delegates with no item callback; the overload it calls returns null.
            return Save( callback, null, userState );
        }
        public IAsyncTask Save( SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState )
        {
            return null;
        }

        #endregion

        #region IFavoriteFolders Members

        /// <summary>
        /// Defaults the subclass to Playlist.
        /// </summary>
        public IFavoriteFolder Add( object defaultFolderId, string name )
        {
            return Add( defaultFolderId, FavoriteSubClass.Playlist, name );
        }

        /// <summary>
        /// The default folder id must be a string or null; any other type makes the cast throw
        /// InvalidCastException. The new folder gets its id from the owner's shared counter.
        /// </summary>
        public IFavoriteFolder Add( object defaultFolderId, FavoriteSubClass subClass, string name )
        {
            FavoriteFolder folder = new FavoriteFolder( owner, (string)defaultFolderId, subClass, name );
            this.Add( folder );

            return folder;
        }

        IFavoriteFolder IFavoriteFolders.Find( object id )
        {
            return this.Find( (string)id );
        }

        /// <summary>
        /// Linear search by UID; returns the first match or null.
        /// </summary>
        public IFavoriteFolder Find( string id )
        {
            foreach ( FavoriteFolder folder in this )
            {
                if ( folder.UID == id )
                {
                    return folder;
                }
            }
            return null;
        }

        #endregion

        #region IMobileSync Members

        /// <summary>
        /// Advertises only getting all, while SyncSupports below reports both Read and Save.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.MSM_GetAll;
            }
        }

        private SyncState syncState;
        public SyncState SyncState
        {
            get
            {
                return syncState;
            }
        }
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read | MobileSyncSupports.Save; }
        }
        #endregion
    }

    /// <summary>
    /// A favorite list backed by an IOSFavoriteFolderRecord. Its Items mark it modified when
    /// changed, and its default folder id points at the album a favorite falls back to.
    /// </summary>
    internal class FavoriteFolder : DataItem<IOSFavoriteFolderRecord>, IFavoriteFolder, IBaseIOSFavoriteFolder
    {
        private PhotoManager owner;
        private FavoriteItems items;
        private MediaAttributes attrs;


        /// <summary>
        /// Built from a database record; the record's default folder id is overwritten with the one
        /// passed in, which may be null.
        /// </summary>
        public FavoriteFolder(PhotoManager owner, string defaultFolderId, IOSFavoriteFolderRecord albumInfo)
            : base(albumInfo)
        {
            this.owner = owner;
            this.items = new FavoriteItems(this);
            this.Record.defaultfolderid = defaultFolderId;


            FavoriteSubClass subClass = albumInfo.subClass;
            MediaAttributes old_attrs = attrs;
            // Playlist and the EasyPlay subclasses become renameable, editable and OnPhone. Any
            // other subclass is set to NotOnIPhone alone.
            switch (subClass)
            {
            case FavoriteSubClass.Playlist:
            case FavoriteSubClass.EasyPlayAll:
            case FavoriteSubClass.EasyPlayRandomAll:
            case FavoriteSubClass.EasyPlayShuffleAll:
                attrs |= MediaAttributes.SupportRenaming | MediaAttributes.SupportEditing | MediaAttributes.OnPhone;
                break;
            default:
                attrs = MediaAttributes.NotOnIPhone;
                break;
            }

            if ((old_attrs & MediaAttributes.NewAdded) == MediaAttributes.NewAdded)
            {
                attrs |= MediaAttributes.NewAdded;
            }

        }


        /// <summary>
        /// A locally created list: its id comes from the owner's counter (after max 7 it gets 8),
        /// and its uid is a new GUID string. It is flagged NewAdded, so LoadWorker keeps it across
        /// reloads.
        /// </summary>
        public FavoriteFolder(PhotoManager owner, string defaultFolderId, FavoriteSubClass subClass, string name)
        {
            this.owner = owner;

            Record.id = owner.CreateNewFolderId();
            this.attrs = MediaAttributes.NewAdded | MediaAttributes.SupportRenaming | MediaAttributes.SupportEditing | MediaAttributes.OnPhone;
            Record.defaultfolderid = defaultFolderId;
            Record.uid = Guid.NewGuid().ToString(); ;
            Record.title = name;
            Record.subClass = subClass;

            this.items = new FavoriteItems(this);
        }

        private void ResetNewAdded()
        {
            attrs = attrs & ~MediaAttributes.NewAdded;
        }

        #region IMobileItemWriteSync Member

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion

        /// <summary>
        /// The cover photo is looked up by UID across all of the owner's albums. If it is absent, a
        /// DummyAsyncTask built with false is returned instead of a thumbnail task.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            Photo photo = Owner.Find(KeyPhotoId);
            if (photo != null)
            {
                return photo.GetThumbnail(storage, resolution, completed, userState);
            }
            return new DummyAsyncTask(false, completed, userState);
        }

        /// <summary>
        /// Setting a thumbnail is not supported and always throws.
        /// </summary>
        public IAsyncTask SetThumbnail(IFileProvider provider, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #region IPLFolder Member

        // A folder store two ids, one is IntId( int ) and the other is uid( Gui as string )

        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return this.Record.uid;
            }
        }

        public int IntId
        {
            get
            {
                return this.Record.id;
            }
        }

        public string UID
        {
            get
            {
                return Record.uid;
            }
        }

        object IFavoriteFolder.DefaultFolderId
        {
            get
            {
                return Record.defaultfolderid;
            }
        }

        public string DefaultFolderId
        {
            get
            {
                return Record.defaultfolderid;
            }
        }

        /// <summary>
        /// The setter casts to string, so any non-string value throws InvalidCastException.
        /// </summary>
        object IFavoriteFolder.CoverMediaId
        {
            get
            {
                return KeyPhotoId;
            }
            set
            {
                KeyPhotoId = (string)value;
            }
        }

        public string KeyPhotoId
        {
            get
            {
                return this.Record.keyPhotoId;
            }
            set
            {
                this.Record.keyPhotoId = value;
            }
        }

        public string Title
        {
            get
            {
                return this.Record.title;
            }
            set
            {
                this.Record.title = value;
            }
        }

        /// <summary>
        /// Always Favorite, whatever category the record holds.
        /// </summary>
        public MediaFolderCategory Category
        {
            get
            {
                return MediaFolderCategory.Favorite;
            }
        }

        public MediaFolderKind Kind
        {
            get
            {
                return MediaFolderKind.MainFolder;
            }
        }

        /// <summary>
        /// Assignments are discarded; the subclass comes only from the record set in a constructor.
        /// </summary>
        public FavoriteSubClass SubClass
        {
            get
            {
                return Record.subClass;
            }
            set
            {
            }
        }

        IFavoriteItems IFavoriteFolder.Items
        {
            get
            {
                return items;
            }
        }

        public FavoriteItems Items
        {
            get
            {
                return items;
            }
        }

        public MediaAttributes Attributes
        {
            get
            {
                return this.attrs;
            }
        }

        #endregion


        public PhotoManager Owner
        {
            get
            {
                return owner;
            }
        }
    }
    /// <summary>
    /// Items of one favorite list. Inserting, removing or replacing an item marks the owning folder
    /// modified.
    /// </summary>
    internal class FavoriteItems : DataItemList<FavoriteItem, IFavoriteItem>, IFavoriteItems
    {
        private FavoriteFolder owner;

        internal FavoriteItems(FavoriteFolder owner)
        {
            this.owner = owner;
        }

        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);

            switch (e.Action)
            {
            case DataItemAction.Inserted:
            case DataItemAction.Remove:
            case DataItemAction.Replace:
                {
                    // Only an Unmodified folder is switched to modified, so any other item state
                    // is left as it is.
                    if (owner.ItemState == DataItemState.Unmodified)
                    {
                        owner.SetModified();
                    }
                    break;
                }
            }
        }

        IFavoriteItem IFavoriteItems.Add(object folderId, object photoId)
        {
            return Add((string)folderId, (string)photoId);
        }

        /// <summary>
        /// The new item gets a fresh GUID id, order 0 and the new-added flag.
        /// </summary>
        public FavoriteItem Add(string folderId, string photoId)
        {
            FavoriteItem item = new FavoriteItem(owner, folderId, photoId, true);
            this.Add(item);
            return item;
        }

        IFavoriteItem IFavoriteItems.FindById(object id)
        {
            return FindById((string)id);
        }

        /// <summary>
        /// Linear search by item id; returns the first match or null.
        /// </summary>
        public IFavoriteItem FindById(string id)
        {
            foreach (FavoriteItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        bool IFavoriteItems.RemoveById( object id )
        {
            return RemoveById((string)id);
        }

        /// <summary>
        /// Scans from the end and removes only the last item with that id, returning true. It
        /// returns false when none matches.
        /// </summary>
        public bool RemoveById(string id)
        {
            for (int i = this.Count - 1; i >= 0; i--)
            {
                FavoriteItem item = this[i];
                if (item.Id == id)
                {
                    this.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hides the base indexer so callers get the concrete FavoriteItem type.
        /// </summary>
        public new FavoriteItem this[int index]
        {
            get
            {
                return base[index];
            }
            set
            {
                base[index] = value;
            }
        }
    }

    /// <summary>
    /// One entry of a favorite list, pointing at a media id and at the default album of its
    /// category.
    /// </summary>
    internal class FavoriteItem : DataItem<IOSFavoriteItemRecord>, IFavoriteItem
    {
        private FavoriteFolder parent;
        private IMediaFolder folder;
        private IMedia media;
        private bool isNewAdded = false;

        /// <summary>
        /// Built from a database record; the record's folder id is overwritten with the default
        /// album uid chosen by LoadWorker.
        /// </summary>
        public FavoriteItem(FavoriteFolder parent, string folderId, IOSFavoriteItemRecord record) : base(record)
        {
            this.parent = parent;
            Record.folderid = folderId;
        }

        /// <summary>
        /// A locally created entry with a new GUID id.
        /// </summary>
        public FavoriteItem(FavoriteFolder parent, string folderId, string photoId, int order,bool isNewAdded)
        {
            this.parent = parent;
            this.isNewAdded = isNewAdded;
            this.Record.id = Guid.NewGuid().ToString();
            this.Record.folderid = folderId;
            this.Record.mediaId = photoId;
            this.Record.order = order;
        }

        public FavoriteItem( FavoriteFolder parent,string folderId, string photoId,bool isNewAdded)
            : this(parent,folderId, photoId, 0,isNewAdded)
        {
        }

        private void ResetNewAdded()
        {
            isNewAdded = false;
        }

        #region IMobileItemWriteSync Member

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }


        #endregion

        #region IPLFavoriteItem Member

        public string Id
        {
            get
            {
                return Record.id; 
            }
        }

        public string MediaId
        {
            get
            {
                return Record.mediaId;
            }
        }

        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return Record.id;
            }
        }

        object IFavoriteItem.FolderId
        {
            get
            {
                return Record.folderid;
            }
        }

        public string FolderId
        {
            get
            {
                return Record.folderid;
            }
        }

        object IFavoriteItem.MediaId
        {
            get
            {
                return Record.mediaId;
            }
        }

        public int Order
        {
            get
            {
                return Record.order;
            }
            set
            {
                Record.order = value;
            }
        }

        /// <summary>
        /// Media and Folder are plain stored references with no lookup; they stay null until
        /// assigned.
        /// </summary>
        public IMedia Media
        {
            get
            {
                return media;
            }
            set
            {
                media = value;
            }
        }

        public IMediaFolder Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
            }
        }
        #endregion

    }
    /// <summary>
    /// The album list of one PhotoManager. Looking up the library folder creates it on demand.
    /// </summary>
    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager owner;

        internal PhotoFolderList(PhotoManager owner)
        {
            this.owner = owner;
        }

        #region IPLFolderList Member

        /// <summary>
        /// Ignores both arguments and returns the library folder, creating it if it is absent.
        /// </summary>
        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            return this.LibraryFolder;
        }

        /// <summary>
        /// Reading LibraryFolder adds a library folder when none exists. CameraFolder only
        /// searches, and the value read is discarded.
        /// </summary>
        public void InitDefaultFolders()
        {
            PhotoFolder folder = LibraryFolder;
            folder = CameraFolder;
        }

        /// <summary>
        /// Returns the first folder in the Camera category, or null.
        /// </summary>
        public PhotoFolder CameraFolder
        {
            get
            {
                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Camera)
                    {
                        return folder;
                    }
                }

                return null;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get
            {
                return CameraFolder;
            }
        }

        /// <summary>
        /// Returns the first LocalPhotoLibrary folder. Otherwise it builds one with id 0 and a
        /// localized title, adds it to this list and accepts it, so later reads find that same
        /// folder.
        /// </summary>
        public PhotoFolder LibraryFolder
        {
            get
            {
                #region Try to find the library folder

                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.LocalPhotoLibrary)
                    {
                        return folder;
                    }
                }

                #endregion

                PhotoFolder retFolder = new PhotoFolder(owner, 0, Guid.NewGuid(), ML.GetText("INF_PhotoLibrary","Photo Library"), MediaFolderCategory.LocalPhotoLibrary);

                this.ListAdd(retFolder);
                retFolder.AcceptChanges();

                return retFolder;
            }
        }

        /// <summary>
        /// Compares against Path, which is the title, ignoring case, and returns the first match or
        /// null.
        /// </summary>
        public PhotoFolder Find(string path)
        {
            foreach (PhotoFolder folder in this)
            {
                if (String.Compare(folder.Path, path, true) == 0)
                {
                    return folder;
                }
            }
            return null;
        }

        IPhotoFolder IPhotoFolderList.Find(string path)
        {
            return Find(path);
        }

        #endregion
    }

    /// <summary>
    /// One album backed by an IOSPhotoFolderRecord. Changes to its photo list mark it modified.
    /// </summary>
    internal class PhotoFolder : DataItem<IOSPhotoFolderRecord>, IPhotoFolder, IBaseIOSPhotoFolder
    {
        private PhotoManager owner;
        private PhotoList photos;
        private MediaAttributes attrs;


        /// <summary>
        /// A locally created normal album: flagged NewAdded, editable, renameable and OnPhone, with
        /// a new GUID string as its uid.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, int id, Guid uid, string title, MediaFolderCategory category)
        {
            this.owner = owner;
            this.photos = new PhotoList(this);
            this.attrs = MediaAttributes.NewAdded | MediaAttributes.SupportEditing | MediaAttributes.SupportRenaming | MediaAttributes.OnPhone;
            photos.ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            this.Record = new IOSPhotoFolderRecord(id, Guid.NewGuid().ToString(), title, category,AlbumType.NormalAlbum);
        }

        /// <summary>
        /// Built from a database album. The library category becomes editable and OnPhone, Camera
        /// becomes CanntDelete, and any other category keeps no attributes.
        /// </summary>
        internal PhotoFolder(PhotoManager owner, IOSPhotoFolderRecord albumInfo) : base(albumInfo)
        {
            this.owner = owner;
            this.photos = new PhotoList(this);
            this.photos.ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            this.attrs = MediaAttributes.None;

            MediaFolderCategory category = albumInfo.category;
            switch (category)
            {
            case MediaFolderCategory.LocalPhotoLibrary:
                this.attrs |= MediaAttributes.SupportEditing | MediaAttributes.OnPhone;
                break;
            case MediaFolderCategory.Camera:
                this.attrs |= MediaAttributes.CanntDelete;
                break;
            }

        }

        /// <summary>
        /// Only an Unmodified folder is switched to modified on insert, remove or replace; other
        /// actions and other states are left alone.
        /// </summary>
        void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
            case DataItemAction.Inserted:
            case DataItemAction.Remove:
            case DataItemAction.Replace:
                {
                    if (this.ItemState == DataItemState.Unmodified)
                    {
                        this.SetModified();
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces the integer id while leaving the uid unchanged.
        /// </summary>
        internal void Assign(int id)
        {
            Record.id = id;
        }

        #region IMobileItemWriteSync Member

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        #endregion

        #region IThumbnailMedia Member

        /// <summary>
        /// Uses the album's cover photo when it is found in this folder. Otherwise, for any folder
        /// but the photo library, it falls back to the first photo. With neither, it returns a
        /// DummyAsyncTask built with false.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            IPhoto photo = Items.Find(KeyPhotoId);
            if ((photo == null) && (Category != MediaFolderCategory.LocalPhotoLibrary && Items.Count > 0))
            {
                photo = photos[0];
            }
            if (photo != null)
            {
                return photo.GetThumbnail(storage, resolution, completed, userState);
            }
            return new DummyAsyncTask(false, completed, userState);
        }

        public IAsyncTask SetThumbnail(IFileProvider provider, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        internal void ResetNewAdded()
        {
            attrs = attrs & ~MediaAttributes.NewAdded;
        }

        public PhotoManager Owner
        {
            get
            {
                return owner;
            }
        }

        public MediaFolderCategory Category
        {
            get
            {
                return Record.category;
            }
        }

        public MediaFolderKind Kind
        {
            get
            {
                return MediaFolderKind.MainFolder;
            }
        }

        public MediaAttributes Attributes
        {
            get
            {
                return attrs;
            }
        }

        public AlbumType AlbumType
        {
            get
            {
                return this.Record.albumType;
            }
        }

        public PhotoList Items
        {
            get
            {
                return photos;
            }
        }

        IPhotoList IPhotoFolder.Items
        {
            get
            {
                return photos;
            }
        }
        #region IPLFolder Member

        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return Record.uid;
            }
        }

        public int IntId
        {
            get
            {
                return Record.id;
            }
        }

        /// <summary>
        /// Same value as UID; OnLoad keys its folder map by this id.
        /// </summary>
        public string Id
        {
            get
            {
                return UID;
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
            get
            {
                return Record.title;
            }
            set
            {
                // Skips the write when the title is unchanged.
                if (Title != value)
                {
                    Record.title = value;
                }
            }
        }

        /// <summary>
        /// The title doubles as the path, which is what PhotoFolderList.Find compares.
        /// </summary>
        public string Path
        {
            get
            {
                return Title;
            }
        }

        public string KeyPhotoId
        {
            get
            {
                return Record.keyPhotoId;
            }
        }

        #endregion
    }

    /// <summary>
    /// Photos of one album. Committing any photo bumps the version of the owner's whole folder
    /// list.
    /// </summary>
    internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        PhotoFolder folder;

        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }

        protected override void OnItemCommited(DataItemCommitEventArgs e)
        {
            base.OnItemCommited(e);
            folder.Owner.Folders.IncVersion();
        }

        IPhoto IPhotoList.Find(object id)
        {
            return Find((string)id);
        }

        public Photo Find(string id)
        {
            foreach (Photo photo in this)
            {
                if (photo.UID == id)
                {
                    return photo;
                }
            }
            return null;
        }

        /// <summary>
        /// Adds an item of type Photo, using the current local time for both creation and
        /// modification.
        /// </summary>
        public IPhoto Add(string destFileName)
        {
            DateTime now = DateTime.Now;
            return Add(destFileName,MediaType.Photo,now, now);
        }

        /// <summary>
        /// The new photo belongs to this list's folder and is inserted through the base Add.
        /// </summary>
        public IPhoto Add(string destFileName, MediaType mediaType,DateTime createTime, DateTime modifiedTime)
        {
            Photo photo = new Photo(folder, destFileName, mediaType, createTime, modifiedTime);
            base.Add(photo);
            return photo;
        }
    }

}
