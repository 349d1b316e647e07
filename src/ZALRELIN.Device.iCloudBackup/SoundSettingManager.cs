using System;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class SoundSettingManager
    {
        /// <summary>
        /// The backup is read-only: the sound settings are not written back.
        /// </summary>
        internal AsyncTask GetSaveTask(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
    }
}
