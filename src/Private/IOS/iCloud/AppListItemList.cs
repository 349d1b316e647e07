/*
 * Builds the list of non-Apple apps from the backup's app-list plist. Load runs OnLoadWorker on an
 * AsyncTask, which clears the list, reads the plist and walks its buttonBar and iconLists arrays.
 * FindNSArrayPackageName recurses into nested arrays and dictionaries and adds each bundle id not
 * starting with "com.apple" exactly once. Saving is not supported.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppListItemList : DataItemList<AppListItem, IAppListItem>, IAppListItemList
    {
        AppListManager owner;
        SyncState syncState = SyncState.NeverSynced;

        public AppListItemList(AppListManager owner)
        {
            this.owner = owner;
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadSave; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.RecoverAndCoexit; }
        }

        #region IAppListItemList 成员

        public IAppListItem Add(string id, string name, string version)
        {
            var item = new AppListItem(owner, id, name, version);
            Add(item);
            return item;
        }

        public IAppListItem Find(string id)
        {
            foreach (IAppListItem item in this)
            {
                if (string.Equals(item.Id, id))
                {
                    return item;
                }
            }

            return null;
        }
        #endregion

        #region IMobileReadSync 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = new AsyncTask(OnLoadWorker, true, callback, userState);
            task.Start();

            return task;
        }

        /// <summary>
        /// Strings are taken as bundle ids, nested arrays are walked recursively, and dictionaries
        /// are searched through their own "iconLists" entry; any other element is ignored. Example:
        /// ["com.foo", {"iconLists": [["com.bar"]]}, "com.apple.Maps"] adds com.foo, then com.bar,
        /// and skips com.apple.Maps.
        /// </summary>
        void FindNSArrayPackageName(NSArray nsArrayItems)
        {
            if (nsArrayItems != null && nsArrayItems.Count > 0)
            {
                foreach (var nsArrayItem in nsArrayItems)
                {
                    var nsStringItem = nsArrayItem as string;
                    var nsArrayInner = nsArrayItem as NSArray;
                    var nsDictItem = nsArrayItem as NSDictionary;
                    if (null != nsStringItem)
                    {
                        if (!nsStringItem.StartsWith("com.apple"))
                        {
                            // Find prevents duplicates when the same id appears in both buttonBar
                            // and iconLists. New items get an empty name and version.
                            if (Find(nsStringItem) == null)
                            {
                                var item = Add(nsStringItem, string.Empty, string.Empty);
                                item.AcceptChanges();
                            }
                        }
                    }
                    else if (null != nsArrayInner)
                    {
                        FindNSArrayPackageName(nsArrayInner);
                    }
                    else if (null != nsDictItem)
                    {
                        // A dictionary without iconLists gives null, which the null check at the
                        // top treats as nothing to add.
                        var nsArrayInnerInner = nsDictItem.TryGetValue("iconLists", (NSArray)null);
                        FindNSArrayPackageName(nsArrayInnerInner);
                    }
                }
            }
        }

        bool OnLoadWorker(AsyncTask task, object userState)
        {
            Loger.Info("<iCloud_AppList> OnLoadWorker ");
            syncState = SyncState.Synchronising;
            //add appList refresh function
            ListClear();

            if (File.Exists(owner.Device.BackupDirectoryInfo.ApplistPlistFullPath))
            {
                using (Stream sr = File.OpenRead(owner.Device.BackupDirectoryInfo.ApplistPlistFullPath))
                {
                    var root = NSDictionary.FromStream(sr);
                    // buttonBar is walked first, so its apps come before those from iconLists. A
                    // missing key gives null and adds nothing.
                    var buttonBar = root.TryGetValue("buttonBar", (NSArray)null);
                    FindNSArrayPackageName(buttonBar);

                    var iconLists = root.TryGetValue("iconLists", (NSArray)null);
                    FindNSArrayPackageName(iconLists);
                }

                syncState = SyncState.IsSynced;
                AcceptChanges();
                Loger.Info("<iCloud_AppList> OnLoadWorker count:" + this.Count.ToString());
            }
            else
            {
                Loger.Error("<iCloud_AppList> plist not find:" + owner.Device.BackupDirectoryInfo.ApplistPlistFullPath);
                syncState = SyncState.SyncFailed;
            }

            // Returns false only when the plist file does not exist.
            return syncState == SyncState.IsSynced;
        }

        #endregion
        #region IMobileWriteSync Members

        /// <summary>
        /// iCloud do not support AppList save
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // Passes to the other overload, so this call throws NotSupportedException as well.
            return Save(callback, null, userState);
        }

        /// <summary>
        /// iCloud do not support AppList save
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
