/*
 * Exposes the bookmarks read from an iCloud backup of an iOS device. BookmarkManager owns one
 * BookmarkList. Its loader runs as a background worker that clears the list, records the bookmark
 * database file's size on the manager, and runs BookmarkDBParseTask to add each database row as a
 * Bookmark. When the load way includes AndRecovery, BookmarkDBRecoveryTask runs after parsing.
 * Bookmarks and tasks keep a reference to the manager and reach the device's backup directory and
 * version through it. The list supports loading only; its Save overloads throw.
 */
using System;
using ZALRELIN.Device.Base;
using System.IO;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.iPhone.MobileData;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// BookmarkManager
    /// </summary>
    class BookmarkManager : IBrowserMarkManager, IMobileResManager, IMobileResDBSize
    {
        /// <summary>
        /// The backup device given at construction; the list's loader reads the bookmark database
        /// path from its BackupDirectoryInfo, and the parse task reads its Version.
        /// </summary>
        private iCloudDevice device = null;

        public BookmarkManager(iCloudDevice device)
        {
            this.device = device;
            // The list is created last and given this manager, so its loader and parse tasks can
            // reach Device and dbSize.
            this.bookmarks = new BookmarkList(this);
        }
        
        //收藏夹
        private BookmarkList bookmarks;
        public BookmarkList Bookmarks
        {
            get { return this.bookmarks; }
        }

        /// <summary>
        /// Explicit interface property that returns the same list instance as Bookmarks, so callers
        /// using IBrowserMarkManager and direct callers share one collection.
        /// </summary>
        IBookmarkList IBrowserMarkManager.Bookmarks
        {
            get { return this.bookmarks; }
        }

        public iCloudDevice Device
        {
            get { return this.device; }
        }
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        /// <summary>
        /// Completion handler: on success it empties the list and marks it Loaded, because an empty
        /// list after a clear is a valid loaded state. Any other result marks Error and leaves the
        /// contents as they are.
        /// </summary>
        private void Clear(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successed)
            {
                this.Bookmarks.ListClear();
                this.Bookmarks.SyncState = SyncState.Loaded;
            }
            else
            {
                this.Bookmarks.SyncState = SyncState.Error;
            }
        }

        
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Byte length of the bookmark database file. BookmarkList.OnLoadWorker writes it directly
        /// when the file exists; when the file is missing it keeps its previous value.
        /// </summary>
        internal long dbSize;
        public long DBSize
        {
            get { return this.dbSize; }
            internal set { this.dbSize = value; }
        }
    }
    /// <summary>
    /// 收藏
    /// </summary>
    class Bookmark : BaseBookmark<BaseBookmarkRecord>, IBookmark
    {
        //所属Manager
        private BookmarkManager owner;

        /// <summary>
        /// Builds a new bookmark by filling the base Record. Id is not set here; BookmarkList.Add
        /// assigns it afterwards.
        /// </summary>
        public Bookmark(BookmarkManager owner, string title, string url, int parentId, BookmarkType type)
        {
            this.owner = owner;
            this.Record.title = title;
            this.Record.parentid = parentId;
            this.Record.url = url;
            this.Record.type = type;
        }

        /// <summary>
        /// Wraps a record read from the database and keeps that record's own id; the parse task
        /// uses this constructor.
        /// </summary>
        internal Bookmark(BookmarkManager owner, BaseBookmarkRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        #region IBookmark 成员
        public bool IsLocal { get; set; }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

    /// <summary>
    /// 收藏列表
    /// </summary>
    class BookmarkList : DataItemList<Bookmark, IBookmark>, IBookmarkList
    {
        //所属的Manager
        private BookmarkManager owner;
        //Bookmark同步(读,写)状态
        private SyncState syncState = SyncState.Init;
        /// <summary>
        /// Highest Id seen so far. Add raises it from a scan of all items before incrementing, so a
        /// new id stays above every existing one. Reset does not lower it.
        /// </summary>
        private int maxId;

        internal BookmarkList(BookmarkManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Puts the list back to Init and empties it; maxId is not reset.
        /// </summary>
        internal void Reset()
        {
            this.syncState = SyncState.Init;
            this.ListClear();
        }

        #region IMobileListSync 成员
        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Load;
            }
        }

        public SyncState SyncState
        {
            get
            {
                return this.syncState;
            }
            set
            {
                this.syncState = value;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Async | MobileSyncSupports.Sync; }
        }
        #endregion

        #region IBookmarkList 成员

        /// <summary>
        /// Example: the list holds ids 3 and 7 and maxId is 0. The scan raises maxId to 7, the new
        /// bookmark gets 8, and maxId becomes 8. The scan runs on every call, so the cost grows
        /// with the list size.
        /// </summary>
        public IBookmark Add(string title, string url, int parentId, BookmarkType type)
        {
            Bookmark newBookmark = new Bookmark(owner, title, url, parentId, type);
            foreach (Bookmark bookmark in this)
            {
                if (bookmark.Id > this.maxId)
                {
                    this.maxId = bookmark.Id;
                }
            }
            newBookmark.Id = ++this.maxId;
            this.Add(newBookmark);
            return newBookmark;
        }

        /// <summary>
        /// Linear search by Id that returns the first match, or null. The parse task uses it to
        /// skip records whose id is already in the list.
        /// </summary>
        public IBookmark Find(int id)
        {
            foreach (Bookmark bookmark in this)
            {
                if (bookmark.Id == id)
                {
                    return bookmark;
                }
            }
            return null;
        }

        #endregion

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return this.Load(MobileResLoadWay.Normal, completed, userState);
        }

        /// <summary>
        /// Wraps the worker in a task of kind App and starts it at low priority; completed is
        /// handed to the task.
        /// </summary>
        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return this.GetLoadTask(SyncLoadKind.App, loadWay, completed, userState).Start(ExpectTaskState.LowPriority);
        }

        /// <summary>
        /// Returns an unstarted task that passes loadKind and loadWay through to OnLoadWorker; Load
        /// starts it, and other callers can start it themselves.
        /// </summary>
        public AsyncTask GetLoadTask(SyncLoadKind loadKind, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask(string.Empty, this.OnLoadWorker, loadKind, loadWay, completed, userState);
        }

        private bool OnLoadWorker(AsyncTask task, SyncLoadKind loadKind, MobileResLoadWay loadWay)
        {
            ZALRELIN.Common.Loger.Info("<iCloud_BookMark> OnLoadWorker ");
            this.SyncState = SyncState.Loading;
            bool result = false;
            // The list is cleared before parsing, so the parse task's duplicate check sees only
            // rows from this run.
            this.ListClear();
            string dbPath = this.owner.Device.BackupDirectoryInfo.BookmarkDBFullPath;
            // A missing file sets Error and returns false without running any task or changing
            // dbSize.
            if (File.Exists(dbPath))
            {
                FileInfo fileInfo = new FileInfo(dbPath);
                this.owner.dbSize = fileInfo.Length;
                BookmarkDBParseTask parseTask = new BookmarkDBParseTask(this.owner, dbPath);
                result = task.ExecuteTask(parseTask);
                // Only the parse result decides between Loaded and Error; the outcome of the
                // recovery task is not checked.
                if (loadWay.IsInclude(MobileResLoadWay.AndRecovery))
                {
                    task.ExecuteTask(new BookmarkDBRecoveryTask(this.owner, dbPath));
                }

                // AcceptChanges runs once, after both tasks, whatever the parse result.
                this.AcceptChanges();
                if (result)
                    this.SyncState = SyncState.Loaded;
                else
                    this.SyncState = SyncState.Error;
                ZALRELIN.Common.Loger.Info("<iCloud_BookMark> OnLoadWorker count:" + Count);
            }
            else
            {
                ZALRELIN.Common.Loger.Info("<iCloud_BookMark> OnLoadWorker dbpath not Exists:" + dbPath);
                this.SyncState = SyncState.Error;
            }
            return result;
        }

        /// <summary>
        /// SupportSyncMethods reports only Load, and both Save overloads throw
        /// NotSupportedException.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 收藏DB解析任务。
    /// </summary>
    class BookmarkDBParseTask : AsyncTask
    {
        private BookmarkManager owner;
        private string dbPath;

        public BookmarkDBParseTask(BookmarkManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }
        /// <summary>
        /// The return value becomes the result that the list's worker uses to choose Loaded or
        /// Error.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            return LoadDBInfo();
        }

        private bool LoadDBInfo()
        {
            bool ret;
            // Opens the database with the device's iOS version and false for the last flag. The
            // using block disposes the helper even if reading throws.
            using (Base.IBookmarkDB dbHelper = new Base.BookmarkDB(this.dbPath, this.owner.Device.Version, false))
            {
                ret = this.LoadBookmarks(dbHelper);
            }
            return ret;
        }

        private bool LoadBookmarks(Base.IBookmarkDB dbHelper)
        {
            // The foreach casts each item to BaseIOSBookmarkRecord. A record whose id is already
            // in the list is skipped, so when ids repeat the first record read is kept. The method
            // returns true once enumeration ends; an exception propagates instead.
            foreach (BaseIOSBookmarkRecord record in dbHelper.GetItems())
            {
                IBookmark existing = this.owner.Bookmarks.Find(record.id);
                if (existing == null)
                {
                    Bookmark newBookmark = new Bookmark(this.owner, record);
                    this.owner.Bookmarks.ListAdd(newBookmark);
                    newBookmark.AcceptChanges();
                }
            }
            return true;
        }
    }
}
