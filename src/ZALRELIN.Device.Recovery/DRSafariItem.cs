using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    public partial class DRSafariItem
    {
        /// <summary>
        /// Fills a history record from a row of history_items (the titles and visit times are in history_visits).
        /// </summary>
        public void Fill(BaseBrowserHistoryRecord record)
        {
            record.IsRecovered = Deleted;
            record.id = (int)RowID;
            record.url = GetString("url");
            record.visitcount = (int)GetInt64("visit_count");
        }
    }
}
