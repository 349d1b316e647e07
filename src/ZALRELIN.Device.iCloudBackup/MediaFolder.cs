/*
 * Base for folders that wrap a MediaFolderRecord: construction fixes the record's attribute flags
 * and derives title and path from a full name, and Save runs subclass work on an asynchronous task
 * before accepting changes. Subclasses supply the file manager and override OnSaveWork; the
 * exposed properties read straight from the record.
 */
using System;
using AppCore.Tasks;

namespace ZALRELIN.Device.iCloudBackup
{
    abstract class MediaFolder<T> : DataItem<T>
        where T : MediaFolderRecord, new()
    {
        protected abstract FileManager FileManager { get; }

        public MediaFolder()
        {
            Record.Attributes = MediaAttributes.ReadOnly | MediaAttributes.Share | MediaAttributes.RenameContainer | MediaAttributes.RemoveItems | MediaAttributes.EditItems;
        }

        public MediaFolder(string fullName, MediaFolderCategory category)
            : this()
        {
            // Title is the last path segment and Path drops every leading slash, so "/DCIM/Camera"
            // gives Title "Camera" and Path "DCIM/Camera".
            Record.Title = System.IO.Path.GetFileName(fullName);
            Record.Path = fullName.TrimStart('/');
            Record.Category = category;
        }

        #region Save
        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            SyncCompletedHandler syncCompleted = delegate(object sender, SyncCompletedEventArgs e)
            {
                // Changes are accepted only on a successful result, while the caller's callback
                // runs on any result, with this folder as the item and Copy as the action.
                if (e.Result == SyncResult.Successful)
                    AcceptChanges();
                if (callback != null)
                    callback(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, SyncItemAction.Copy));
            };
            var task = new AsyncTask(OnSaveWork, null, syncCompleted, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// The default work does nothing and reports success.
        /// </summary>
        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            return true;
        }
        #endregion

        #region Property
        public string Path
        {
            get { return Record.Path; }
        }

        public string Title
        {
			get { return Record.Title; }
			set { Record.Title = value; }
        }

        public MediaFolderCategory Category
        {
			get { return Record.Category; }
        }

        public MediaFolderKind Kind
        {
            get { return MediaFolderKind.Standard; }
        }

        public MediaAttributes Attributes
        {
			get { return (Record.Attributes); }
        }
        #endregion
    }
}
