using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    static class IRecoveryDataItemHelper
    {
        /// <summary>
        /// Whether the item is a deleted record brought back by a recovery scan.
        /// </summary>
        public static bool IsRecovered(object item)
        {
            IDataItem dataItem = item as IDataItem;
            return dataItem != null && dataItem.ItemState == DataItemState.Deleted;
        }
    }
}
