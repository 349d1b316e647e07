/*
 * Holds the device's media items and rebuilds them from stored rows inside a sync task. StartSync
 * and CreateSyncTask wrap SyncItems in an ITK. SyncItems clears the list and, while the device is
 * locked, reloads folder Guids and item rows and attaches each item's compounds. It then puts back
 * the items marked Touched, so in-memory additions survive. SyncState moves from Started to
 * Successfull only when the reload completes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WUL.Localization;

namespace A
{
    // Lista elementów urządzenia
    internal class MediaItemList : ZALRELIN.Device.DataItemList<MediaItem, FCI>, HCI, EHK, CHK, VGK, BHK, HWH
    {
        private iCloudDevice device;
        private ZGK syncState;

        /* [] ..$ <constructor>
         */
        public MediaItemList(iCloudDevice device)
        {
            this.device = device;
        }

        /* [] ..StartSync
         */
        public AGK StartSync(ZALRELIN.Device.SyncCompletedHandler handler, object tag)
        {
            // The task is run here through IB before it is returned; its bool result is not passed
            // on, so callers learn the outcome through the task and the handler.
            ITK task = CreateSyncTask(handler, tag);

            bool result = task.IB();

            return task;
        }

        public ITK CreateSyncTask(ZALRELIN.Device.SyncCompletedHandler handler, object tag)
        {
            return new ITK(new USK(this.SyncItems), true, handler, tag);
        }

        public ITK CreateSyncTask(bool FS_supported)
        {
            return new ITK(new USK(this.SyncItems), FS_supported);
        }

        /// <summary>
        /// Synchronized locks on this list instance, so two syncs of the same list run one after
        /// the other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
        private bool SyncItems(ITK task, object tag)
        {
            //items rozpoczęcie operacji
            this.syncState = ZGK.Started;

            VPK.I("MemDevice::OnSync()-in Begin", UPK.Information);
            task.VF = 3;

            //items - lista elementów oznaczonych
            List<MediaItem> removedItems = new List<MediaItem>();

            //items - IDs previous items
            Dictionary<Guid, MediaItem> idItems = new Dictionary<Guid, MediaItem>();

            // Walks backwards, so Touched items are collected in reverse list order. Example: [a
            // Touched, b, c Touched] yields [c, a], and after the reload the list ends with c then
            // a.
            for (int i = base.Count - 1; i >= 0; --i)
            {
                MediaItem item = (MediaItem)base[i];

                if ((item.Flags & QXH.Touched) == QXH.Touched)
                    removedItems.Add(item);

                // Items with both Exists and Touched are indexed by UniqueId so their stored rows
                // are skipped below; Dictionary.Add throws ArgumentException if two such items
                // share a UniqueId.
                if ((item.Flags & (QXH.Exists | QXH.Touched)) == (QXH.Exists | QXH.Touched))
                    idItems.Add(item.UniqueId, item);
            }

            //items - usunięcie wszystkich elementów
            base.ListClear();

            task.ZF();

            //items - rozpoczęcie blokady 
            device.Lock();
            // The finally unlocks the device even when reading rows throws; in that case SyncState
            // stays Started and the list holds only what was added before the failure.
            try
            {
                using (NPE dbr = new NPE(device.Parameters.VC, device.Parameters.VC.UHB))
                {
                    //virtual folders - załaduj ID wirtualnych katalogów
                    IList<VirtualFolder.FolderData> rows = dbr.AB();
                    Dictionary<EYH, Guid> folderID = new Dictionary<EYH, Guid>();

                    foreach (VirtualFolder.FolderData row in rows)
                    {
                        // Only folder rows with Operation CPE.I count, and the first row per
                        // category wins, so later rows of the same category are ignored.
                        if (row.Operation == CPE.I)
                        {
                            if (!folderID.ContainsKey(row.Category))
                                folderID.Add(row.Category, row.UniqueId);
                        }
                    }

                    IList<MediaItem.ItemData> rows2 = dbr.BB();
                    foreach (MediaItem.ItemData row in rows2)
                    {
                        if (row.Operation == CPE.Z)
                        {
                            // An item kept in memory takes the place of its stored row, so it is
                            // not loaded a second time here.
                            if (!idItems.ContainsKey(row.UniqueId))
                            {
                                device.ImageCacheRefresh(row.Id);

                                Guid pid;
                                // When no folder has the row's category, pid stays Guid.Empty and
                                // the item is created with an empty FolderId.
                                folderID.TryGetValue(row.FolderCategory, out pid);

                                MediaItem item = new MediaItem(device, pid, row);
                                base.ListAdd(item);

                                foreach (Compound.CompoundData row2 in dbr.CB(item))
                                {
                                    // Compounds whose category has no folder are dropped rather
                                    // than attached with an empty id.
                                    if (folderID.TryGetValue(row2.FolderCategory, out pid))
                                    {
                                        Compound citem = new Compound(item, pid, row2);
                                        item.Compounds.ListAdd(citem);
                                        citem.AU();
                                    }
                                }
                                item.AU();
                            }
                        }
                    }

                    // Touched items return at the end of the list, after all reloaded rows.
                    foreach (MediaItem item in removedItems)
                    {
                        base.ListAdd(item);
                        item.AU();
                    }
                }

                int version = base.NHB();
                // Success is recorded only after all rows and Touched items are back in the list.
                this.syncState = ZGK.Successfull;

                return true;
            }
            finally
            {
                device.Unlock();
            }
        }

        /* [] ..OnSync
         */
        public AGK OnSync(ZALRELIN.Device.SyncCompletedHandler handler, object tag)
        {
            // Passes no per-item handler; the three-argument overload returns null, so no sync
            // task is produced here.
            return OnSync(handler, null, tag);
        }

        public AGK OnSync(ZALRELIN.Device.SyncCompletedHandler handler, ZALRELIN.Device.SyncItemCompletedHandler item_handler, object tag)
        {          
            return null;
        }

        /* [>] ..AddItem
         */
        public FCI AddItem(object idParent, string path)
        {
            // Defaults the category to Image.
            return AddItem(idParent, GCI.Image, path);
        }

        /* [] ..AddItem
         * [] .. create a new class item
         */
        public FCI AddItem(object idParent, GCI category, string path)
        {
            // The path becomes the item's Title, and the new item carries Touched so the next sync
            // keeps it; idParent must be a boxed Guid or the cast throws.
            MediaItem item = new MediaItem(device, (Guid)idParent, category, path);
            Add(item);
            return item;
        }

        FCI HCI.OD(object id)
        {
            return Find((Guid)id);
        }

        /* [] ..Find
         * [] .. Find an item on the basis of the Guid
         */
        public FCI Find(Guid id)
        {
            // Linear scan returning the first item with the given UniqueId, or null.
            foreach (MediaItem item in this)
                if (item.UniqueId == id)
                {
                    return item;
                }
            return null;
        }

        public DHK MediaTypes
        {
            get
            {
                return DHK.Photo;
            }
        }

        public ZGK SyncState
        {
            get { return syncState; }
        }

        public AHK SupportedActions
        {
            get { return AHK.Add | AHK.Remove; }
        }

        bool HCI.QN(FCI item)
        {
            return base.Contains(item);
        }

        void HCI.Clear()
        {
            base.Clear();
        }

        bool HCI.RN(FCI item)
        {
            return base.Remove(item);
        }

        void HCI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        FCI HCI.get_SN(int index)
        {
            return base[index];
        }

        int VGK.SyncVersion
        {
            get
            {
                return base.SyncVersion;
            }
        }
    }
}
