using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    /// <summary>
    /// A record, or an item over a record, that a recovery scan may have brought back from the deleted rows.
    /// </summary>
    public interface IRecoveryDataItem
    {
        bool IsRecovered { get; }
    }

    static class IRecoveryDataItemHelper
    {
        /// <summary>
        /// Whether the item is a deleted record brought back by a recovery scan.
        /// </summary>
        public static bool IsRecovered(object item)
        {
            IRecoveryDataItem recoveryItem = item as IRecoveryDataItem;
            return recoveryItem != null && recoveryItem.IsRecovered;
        }
    }
}
