using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    public partial class DRCalendarEvent
    {
        /// <summary>
        /// Fills an event record from a row of CalendarItem.
        /// </summary>
        public void Fill(BaseCalendarEventRecord record)
        {
            record.IsRecovered = Deleted;
            record.Id = (int)RowID;
            record.CalendarId = (int)GetInt64("calendar_id");
            record.Title = GetString("summary");
            record.Description = GetString("description");
            record.StartTime = CalendarDB.ToTime(GetValue("start_date"));
            record.EndTime = CalendarDB.ToTime(GetValue("end_date"));
        }
    }
}
