/*
 * Recovers voicemail entries by scanning the device backup directory for voicemail database rows
 * and appending them to the owning manager's voicemail list. The scan calls back once per item
 * together with a percent value, and that value is forwarded as this task's progress. The task is
 * run from the voicemail list's load worker after the normal records have been loaded.
 */
using ZALRELIN.Common;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Base.VirtualFS;
using ZALRELIN.Device.Utilities;
using ZALRELIN.Device.Utilities.Tasks;

namespace ZALRELIN.Device.iCloudBackup
{
    internal sealed class VoicemailDBRecoveryTask : AsyncTask
    {
        private VoicemailManager owner;
        private string dbPath;
        public VoicemailDBRecoveryTask(VoicemailManager owner,string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            IOSDBRecover.Scan<DRVoicemail>(owner.Device.BackupDirectoryInfo.FullName, OnScanItem, IOSDBRecover.ScanType.ScaningOnly, IOSDBRecover.ScanDBType.Voicemail);

            return true;
        }

        private void OnScanItem(DRVoicemail item, int percent)
        {
            if (item != null)
            {
                // Rows flagged as deleted are always added. Live rows are added only when no
                // voicemail with the same id is already in the list, so records loaded from the
                // database are not added twice.
                if (item.Deleted ||  owner.Voicemails.FindById(item.RowId) == null)
                {
                    IOSVoicemailRecord record = new IOSVoicemailRecord();
                    item.Fill(record);
                    Voicemail voicemail = new Voicemail(owner, record);
                    owner.Voicemails.ListAdd(voicemail);
                    // AcceptChanges marks the recovered item as unchanged, the same baseline that
                    // normally loaded items get.
                    voicemail.AcceptChanges();
                }
            }
            // Progress is reported for every callback, including ones with a null item.
            OnProgress(percent);
        }
    }
}
