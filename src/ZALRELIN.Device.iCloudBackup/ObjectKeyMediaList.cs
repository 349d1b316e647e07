/*
 * Adds path lookup to object-keyed media lists: Find returns the first item whose Path equals the
 * given path, ignoring case under current culture rules, or null.
 */
using System;
using AppCore.Tasks;

namespace ZALRELIN.Device.iCloudBackup
{
    class ObjectKeyMediaList<T, TI> : ObjectKeyDataItemList<T, TI>
        where T : class, TI, IDataItem
        where TI : class, IObjectIdKeyDataItem, IFileMedia
    {
        public TI Find(string path)
        {
            foreach (var item in this)
            {
                if (String.Equals(item.Path, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }
            return null;
        }
    }
}
