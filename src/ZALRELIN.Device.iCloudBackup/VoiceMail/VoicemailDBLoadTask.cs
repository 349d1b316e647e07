using System.IO;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.VoiceMail
{
    /// <summary>
    /// 语音邮件数据库加载任务
    /// </summary>
    class VoicemailDBLoadTask : AsyncTask
    {
        private VoicemailManager owner;
        private string voicemailDBPath;

        public VoicemailDBLoadTask(VoicemailManager owner, SyncLoadKind loadKind, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
        }

        protected override bool OnWork(object workUserState)
        {
            voicemailDBPath = owner.Device.BackupDirectoryInfo.VoicemailDBFullPath;
            FileInfo fileInfo = new FileInfo(voicemailDBPath);
            return fileInfo.Exists && fileInfo.Length > 0;
        }

        public string VoicemailDBPath
        {
            get { return voicemailDBPath; }
        }
    }
}
