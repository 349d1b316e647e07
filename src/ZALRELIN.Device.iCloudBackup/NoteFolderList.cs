/*
 * Keeps the note folders of a NotesManager and offers lookups across them: by folder id, by folder
 * title, and by note id through every folder's items. Loading is delegated to the manager, which
 * fills this list, and Reset clears it and marks it unloaded.
 */
using AppCore.Tasks;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class NoteFolderList : DataItemList<NoteFolder, INoteFolder>, INoteFolderList
    {
        NotesManager owner;
        SyncState syncState;

        /// <summary>
        /// Counter for folders added through Add; it starts at zero, so the first such folder gets
        /// id 1.
        /// </summary>
        int maxId;

        internal NoteFolderList(NotesManager owner)
        {
            this.owner = owner;
        }

        internal void Reset()
        {
            syncState = SyncState.Unload;
            ListClear();
        }

        #region INoteFolderList Members
        public INoteFolder Add(string folderName)
        {
            NoteFolder newFolder = new NoteFolder(owner, folderName);
            // The list's own counter numbers the folder here, after the constructor has already
            // drawn an id from the manager.
            newFolder.Id = ++maxId;
            Add(newFolder);
            return newFolder;
        }

        public INoteFolder Find(int id)
        {
            foreach (NoteFolder item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches folders in list order and their notes in turn, returning the first note with
        /// this id or null; the recovery task uses it to tell whether a scanned row is already
        /// loaded.
        /// </summary>
        public INoteItem FindNoteById(int id)
        {
            foreach (NoteFolder folder in this)
            {
                foreach (NoteItem item in folder.Items)
                {
                    if (item.Id == id)
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        public NoteFolder Find(string name)
        {
            foreach (NoteFolder item in this)
            {
                // Exact, case-sensitive title match; the first folder with that title wins.
                if (item.Title == name)
                {
                    return item;
                }
            }
            return null;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return owner.Load(completed, userState);
        }

        private void OnLoad(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successful)
                syncState = SyncState.Loaded;
            else
                syncState = SyncState.Error;
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Save(completed, null, userState);
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadFromPC | MobileSyncMethods.SaveToDevice | MobileSyncMethods.SaveToPC; }
        }
        public SyncState SyncState { get { return syncState; } internal set { syncState = value; } }

        public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.LoadFromDevice | MobileSyncSupports.LoadFromPC;
			}
		}
		#endregion
	}
}
