using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Merges the deleted rows of Bookmarks.db (table bookmarks) into the bookmark list, marked recovered.
    /// </summary>
    class BookmarkDBRecoveryTask : AsyncTask
    {
        private BookmarkManager owner;
        private string dbPath;

        public BookmarkDBRecoveryTask(BookmarkManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            IOSDBRecover.ScanFile<DRBookmark>(dbPath, "bookmarks", OnScanItem, IOSDBRecover.ScanType.Deleted);
            return true;
        }

        private void OnScanItem(DRBookmark item, int percent)
        {
            BaseIOSBookmarkRecord record = new BaseIOSBookmarkRecord();
            item.Fill(record);
            Bookmark bookmark = new Bookmark(owner, record);
            owner.Bookmarks.ListAdd(bookmark);
            bookmark.AcceptChanges();
            OnProgress(percent);
        }

        private class DRBookmark : DREntity
        {
            public void Fill(BaseBookmarkRecord record)
            {
                record.IsRecovered = Deleted;
                record.id = (int)RowID;
                record.title = GetString("title");
                record.url = GetString("url");
                record.parentid = (int)GetInt64("parent");
                record.type = (BookmarkType)GetInt64("type");
            }
        }
    }
}
