using System;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class NoteFolderList
    {
        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }
    }

    partial class NoteAttachmentList
    {
        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }
    }
}
