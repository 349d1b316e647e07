using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    public partial class DRVoicemail
    {
        /// <summary>
        /// Fills a voicemail record from a row of voicemail.db.
        /// </summary>
        public void Fill(IOSVoicemailRecord record)
        {
            record.IsRecovered = Deleted;
            VoicemailDB.DBVoicemailRecord db = new VoicemailDB.DBVoicemailRecord();
            db.id = RowID;
            db.uid = GetInt64("remote_uid");
            db.number = GetString("sender");
            db.date = GetDouble("date");
            db.duration = GetDouble("duration");
            db.flags = (int)GetInt64("flags");
            db.trashed_date = GetDouble("trashed_date");
            db.Fill(record);
        }
    }
}
