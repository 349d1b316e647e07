using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class Voicemail
    {
        internal string GetLocalPath(bool reload)
        {
            if (reload || localPath == null)
            {
                string hashName;
                localPath = owner.Device.BackupDirectoryInfo.GetVoicemailPath(Record.FileName, out hashName);
            }
            return localPath;
        }
    }

    partial class VoicemailList
    {
        public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }
    }
}
