using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    public partial class DRCallHistory
    {
        /// <summary>
        /// Fills a call record from a row of ZCALLRECORD (iOS 8 and later) or of call (older).
        /// </summary>
        public void Fill(BaseCalllogRecord record)
        {
            record.IsRecovered = Deleted;
            bool iOS8 = GetValue("ZDATE") != null;
            CallLogDB.DBCallRecord db = new CallLogDB.DBCallRecord();
            db.id = (int)RowID;
            db.number = GetString(iOS8 ? "ZADDRESS" : "address");
            db.date = GetDouble(iOS8 ? "ZDATE" : "date");
            db.duration = GetDouble(iOS8 ? "ZDURATION" : "duration");
            db.flags = (int)GetInt64("flags");
            db.originated = (int)GetInt64("ZORIGINATED");
            db.answered = (int)GetInt64("ZANSWERED");
            db.calltype = (int)GetInt64("ZCALLTYPE");
            db.Fill(record, iOS8);
        }
    }
}
