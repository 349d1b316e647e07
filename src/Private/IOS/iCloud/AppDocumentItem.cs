/*
 * One app's entry in the backup document listing. The app id, display name and sandbox name are
 * kept in a BaseAppDocRecord, and the files sit in an AppDocumentFileList that starts empty with
 * this item as its owner.
 */
using System.Drawing;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppDocumentItem : DataItem<BaseAppDocRecord>, IAppDocumentItem
    {
        AppDocumentManager owner;
        AppDocumentFileList docs;

        public AppDocumentItem(AppDocumentManager owner, string appId, string appName, string sandboxName)
        {
            this.owner = owner;
            this.docs = new AppDocumentFileList(this);
            Record.appid = appId;
            Record.appname = appName;
            Record.sandboxName = sandboxName;
        }

        #region IThumbnailMedia
        /// <summary>
        /// Both thumbnail methods return null instead of a task.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        public AppDocumentManager Owner
        {
            get { return owner; }
        }

        public string AppId
        {
            get { return Record.appid; }
        }

        public string AppName
        {
            get { return Record.appname; }
        }

        public string SandBoxName
        {
            get { return Record.sandboxName; }
        }

        /// <summary>
        /// Nothing in this class sets rootpath, so this returns whatever the record holds.
        /// </summary>
        public string RootPath
        {
            get { return Record.rootpath; }
        }

        /// <summary>
        /// The explicit interface member and the public Documents property return the same list
        /// instance.
        /// </summary>
        IAppDocumentFileList IAppDocumentItem.Documents
        {
            get { return docs; }
        }

        public AppDocumentFileList Documents
        {
            get { return docs; }
        }
    }
}
