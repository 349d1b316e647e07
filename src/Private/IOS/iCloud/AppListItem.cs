/*
 * One app entry (id, name, version) kept in the nested AppItemRecord. The id and version are fixed
 * at construction and only the name can change afterwards. Save throws NotSupportedException.
 */
using System;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppListItem : DataItem<AppListItem.AppItemRecord>, IAppListItem
    {
        AppListManager owner;

        public AppListItem(AppListManager owner, string id, string name, string version)
        {
            this.owner = owner;
            Record.Id = id;
            Record.Name = name;
            Record.Version = version;
        }
        #region IAppListItem 成员

        public string Id
        {
            get { return Record.Id; }
        }

        public string Name
        {
            get { return Record.Name; }
            set { Record.Name = value; }
        }

        public string Version
        {
            get { return Record.Version; }
        }

        #endregion
        #region IMobileItemSync 成员

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion

        public class AppItemRecord : DataRecord
        {
            public string Id;
            public string Name;
            public string Version;

        }

    }
}
