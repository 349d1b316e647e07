using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Labels of the XML sync records (src/iCloudAPI/Sync/Data.cs).
    /// </summary>
    enum RecordType
    {
        Unknown,
        Mobile,
        iPhone,
        Home,
        Work,
        Main,
        HomeFax,
        WorkFax,
        Pager,
        OtherFax,
        Other,
        ICloud,
        School,
        HomePage,
        Custom,
        Assistant,
        Exchange,
        MobileMe,
        iPad,
        Car,
        Company,
        Radio,
        Callback,
        Telex,
        Fax,
        Individual
    }

    enum NameOrder
    {
        FirstLast,
        LastFirst
    }

    static class ContactNameHelper
    {
        /// <summary>
        /// The name parts joined by spaces, in the given order; the id when the record has no name.
        /// </summary>
        public static string BuildSearchName(string id, string first, string middle, string last, string prefix, string suffix, bool useId, NameOrder order)
        {
            var parts = new List<string>();
            string[] names = order == NameOrder.FirstLast
                ? new string[] { prefix, first, middle, last, suffix }
                : new string[] { prefix, last, first, middle, suffix };
            foreach (string name in names)
            {
                if (!string.IsNullOrEmpty(name))
                {
                    parts.Add(name);
                }
            }
            if (parts.Count == 0 && useId)
            {
                return id;
            }
            return string.Join(" ", parts.ToArray());
        }
    }
}
