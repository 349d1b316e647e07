/*
 * Holds the attachments of one note and tracks their load state. Add creates an attachment tied to
 * the owning note, Find searches by id, and Reset empties the list and marks it unloaded so a
 * later load starts fresh.
 */
using AppCore.Tasks;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class NoteAttachmentList : DataItemList<NoteAttachment, INoteAttachment>, INoteAttachmentList
    {
        NoteItem owner;
        SyncState syncState;

        internal NoteAttachmentList(NoteItem owner)
        {
            this.owner = owner;
        }

        internal void Reset()
        {
            syncState = SyncState.Unload;
            ListClear();
        }

        #region INoteAttachmentList Members
        public INoteAttachment Add(string fileName)
        {
            NoteAttachment attachment = new NoteAttachment(owner, fileName);
            base.Add(attachment);
            return attachment;
        }

        /// <summary>
        /// Linear scan returning the first attachment with this id, or null.
        /// </summary>
        public INoteAttachment Find(int id)
        {
            foreach (NoteAttachment item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a load result onto the sync state: success becomes Loaded, and any other result
        /// becomes Error.
        /// </summary>
        private void OnLoad(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successful)
            {
                syncState = SyncState.Loaded;
            }
            else
                syncState = SyncState.Error;
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            // Forwards to the three-argument Save overload with null as the middle argument.
            return Save(completed, null, userState);
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadFromPC | MobileSyncMethods.SaveToDevice | MobileSyncMethods.SaveToPC; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
            internal set { syncState = value; }
        }

        public MobileSyncSupports SyncSupports
		{
			get
			{
				// Reports loading from the device only, separately from the methods listed in
				// SupportSyncMethods.
				return MobileSyncSupports.LoadFromDevice;
			}
		}
		#endregion
	}
}
