/*
 * Adds lookup by object key to a data item list: Find returns the first item whose Id equals the
 * given key under Object.Equals, or null when none does.
 */
using System;
using AppCore.Tasks;

namespace ZALRELIN.Device.iCloudBackup
{
    class ObjectKeyDataItemList<T, TI> : DataItemList<T, TI>
        where T : class, TI, IDataItem
        where TI : class, IObjectIdKeyDataItem
    {
        public TI Find(object id)
        {
            foreach (var item in this)
            {
                if (Object.Equals(item.Id, id))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
