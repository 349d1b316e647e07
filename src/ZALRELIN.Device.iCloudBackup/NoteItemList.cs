/*
 * Holds the notes of one folder. Adding a note through the list reports its id to the folder's
 * NotesManager, so ids later handed out by the manager stay above every note added this way.
 */
using System;
using AppCore.Tasks;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class NoteItemList : DataItemList<NoteItem, INoteItem>, INoteItemList
    {
        NoteFolder owner;
        SyncState syncState;

        internal NoteItemList(NoteFolder owner)
        {
            this.owner = owner;
        }

        protected override void OnAddItem(NoteItem item)
        {
            base.OnAddItem(item);
            // If a note with id 50 is added while the manager's counter is 30, the counter becomes
            // 50 and the next IncId returns 51; lower ids leave it unchanged.
            owner.Owner.UpdateMaxId(item.Id);
        }

        internal void Reset()
        {
            syncState = SyncState.Unload;
            ListClear();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadFromPC; }
        }
        public SyncState SyncState { get { return syncState; } }

        public MobileSyncSupports SyncSupports
		{
			get
			{
				return MobileSyncSupports.LoadFromDevice | MobileSyncSupports.LoadFromPC;
			}
		}

		public INoteItem Add(string title, string content)
        {
            NoteItem newItem = new NoteItem(owner);
            newItem.Title = title;
            newItem.Content = content;
            // Both timestamps come from a single DateTime.Now read, so a new note starts with
            // equal added and modified times.
            newItem.AddedTime = newItem.ModifiedTime = DateTime.Now;
            newItem.MimeType = "text/plain";
            Add(newItem);
            return newItem;
        }

        public INoteItem Add()
        {
            NoteItem newItem = new NoteItem(owner);
            Add(newItem);
            return newItem;
        }

        public INoteItem Find(int id)
        {
            foreach (NoteItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
