/*
 * Manages the device's virtual folders, their flags and the preview lookup of each folder.
 * VirtualFolderList finds folders by category or by a case-insensitive title, and its Root
 * property creates and adds a root folder when none exists, so reading Root has a side effect.
 * Each VirtualFolder keeps its persisted fields in FolderData, owns a VirtualFileList of files,
 * and listens to that list's change event, so any add, remove or replace marks the folder through
 * BAB. A folder's preview is saved by delegating to the file keyed by its ParentId or, outside the
 * root, to its first file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using WUL.Localization;

namespace A
{
    // Lista katalogów wirtualnych - Virtual IO
    internal class VirtualFolderList : ZALRELIN.Device.DataItemList<VirtualFolder, QDI>, RDI, HWH
    {
        private iCloudDevice device;

        /* [] ..$ <constructor>
         */
        internal VirtualFolderList(iCloudDevice device)
        {
            this.device = device;
        }

        /*
         * [>] Virtual Folders
         */
        public QDI AddFolder(string name, EYH category)
        {
            // Name and category are ignored; the result is always the root folder, created if
            // missing.
            return Root;
        }

        /* [] ..CreateDefaultFolders
         */
        public void CreateDefaultFolders()
        {
            // Reading Root creates it if absent, while reading Pictures only looks it up and never
            // creates one, so only the root is ensured here.
            VirtualFolder r = Root;
            r = Pictures;
        }

        /* [] ..pictures
         */
        public VirtualFolder Pictures
        {
            get
            {
                // Returns the first Pictures folder, or null when the list has none.
                foreach (VirtualFolder item in this)
                {
                    if (item.Category == EYH.Pictures)
                    {
                        return item;
                    }
                }
                return null;
            }
        }

        QDI RDI.IBB
        {
            get { return Pictures; }
        }

        /* [] ..root
         */
        public VirtualFolder Root
        {
            get
            {
                foreach (VirtualFolder f in this)
                {
                    if (f.Category == EYH.Root)
                    {
                        return f;
                    }
                }

                // A new root gets Id 0, a fresh random Guid as its parent id and a title from
                // BJN.I; the folder constructor also gives it Operation CPE.I, the value the sync
                // accepts for folder rows.
                VirtualFolder item = new VirtualFolder(device, 0, Guid.NewGuid(), BJN.I("pov", "Photo"), EYH.Root);

                // Once added, later reads find the root in the loop above instead of creating
                // another.
                base.ListAdd(item);
                item.AU();

                return item;
            }
        }

        /* [] ..Find
         */
        public VirtualFolder Find(string relativePath)
        {
            foreach (VirtualFolder item in this)
            {
                // Case-insensitive comparison using the current culture, and RelativePath is the
                // Title, so this is a title lookup. Example: "photo" matches a folder titled
                // "Photo".
                if (String.Compare(item.RelativePath, relativePath, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        /* [] ..Find
         */
        QDI RDI.OD(string relativePath)
        {
            return this.Find(relativePath);
        }

        void RDI.Clear()
        {
            base.Clear();
        }

        bool RDI.RN(QDI item)
        {
            return base.Remove(item);
        }

        void RDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        QDI RDI.get_SN(int index)
        {
            return base[index];
        }
    }


    /* [] Klasa VirtualFolder - katalog wirtualny
     */
    internal class VirtualFolder : GTB<VirtualFolder.FolderData>, QDI, CYH, AYH, GXH, FXH, VBI, FWH, GHK, ECI, KXH
    {
        private iCloudDevice device;

        private VirtualFileList items;
        private QXH qmask;

        /* [] ..$ <constructor>
         */
        internal VirtualFolder(iCloudDevice device, int disk_id, Guid parent_id, string name, EYH category)
        {
            this.device = device;
            this.items = new VirtualFileList(this);
            // Folders made in memory start with all capabilities and Touched set, unlike folders
            // loaded from rows.
            this.qmask = QXH.Visible | QXH.HasPreview | QXH.Touched | QXH.HasThumbnail | QXH.CanSave | QXH.CanOpen;

            ((FTB)this.items).OHB += new MWH(this.ItemsListChanged);

            // BT is replaced by a new record with a fresh UniqueId and Operation CPE.I; the parent
            // id is set afterwards because the record constructor has no parameter for it.
            BT = new FolderData(disk_id, Guid.NewGuid(), name, category, CPE.I);
            BT.ParentId = parent_id;
        }

        /* [] ..$ <constructor from db>
         */
        internal VirtualFolder(iCloudDevice device, VirtualFolder.FolderData data)
            : base(data)
        {
            this.device = device;
            this.items = new VirtualFileList(this);

            ((FTB)this.items).OHB += new MWH(this.ItemsListChanged);
            // Stored folders start with no flags: Pictures gains only HasThumbnail, Root gains
            // HasPreview and HasThumbnail, and any other category stays at zero, not even Visible.
            this.qmask = 0;

            EYH folderCat = data.Category;
            switch (folderCat)
            {
                case EYH.Pictures:
                    this.qmask |= QXH.HasThumbnail; 
                    break;
                case EYH.Root:
                    this.qmask |= QXH.HasPreview | QXH.HasThumbnail; 
                    break;
            }
        }

        /* [] .. Update items collection
         */
        private void ItemsListChanged(object source, NWH e)
        {
            switch (e.I)
            {
                case JWH.Replaced:
                case JWH.Added:
                case JWH.Removed:
                    // Same rule as for compounds: BAB runs only while the folder's FAB state is
                    // Unchanged.
                    if (base.FAB == IWH.Unchanged)
                        base.BAB();
                    break;
            }
        }

        /* [] ..SetIndex
         */
        internal void SetIndex(int index)
        {
            BT.Id = index;
        }

        public AGK OnSync(ZALRELIN.Device.SyncItemCompletedHandler handler, object tag)
        {
            return null;
        }

        /* [] ..Save
         */
        public AGK HB(YIL stream, Size size, ZALRELIN.Device.SyncCompletedHandler handler, object tag)
        {
            // The file whose NHB key equals this folder's ParentId is the preview source.
            MDI item = Files.Find(ParentId);

            if (item == null)
            {
                // Outside the root a missing key falls back to the first file when one exists; the
                // root has no fallback and reports failure through a TTK built with false.
                if (Category != EYH.Root)
                {
                    //!wybiera awaryjnie 1sza gdy metoda gubi miniature !
                    if (Files.Count > 0)
                        item = this.items[0];
                }
            }

            if (item != null)
                return ((KXH)item).HB(stream, size, handler, tag);
            else
                return new TTK(false, handler, tag);
        }

        public AGK IB(UJL stream, ZALRELIN.Device.SyncCompletedHandler handler, object tag)
        {
            throw new NotSupportedException();
        }

        internal void ClearTouched()
        {
            this.qmask &= ~QXH.Touched;
        }

        public iCloudDevice Owner
        {
            get { return device; }
        }

        public EYH Category
        {
            get { return BT.Category; }
        }

        public BYH Kind
          { get { return BYH.None; } }

        public QXH Flags
        {
            get { return this.qmask; }
        }

        public CPE Operation
        {
            get { return BT.Operation; }
        }

        public VirtualFileList Files
        {
            get { return items; }
        }

        SDI QDI.HBB
        {
            get { return items; }
        }            

        object VBI.TB
        {
            get { return BT.UniqueId; }
        }

        public int Id
        {
            get { return BT.Id; }
        }

        public System.Guid PersistentUniqueId { get { return UniqueId; } }

        public Guid UniqueId
        {
            get { return BT.UniqueId; }
        }

        /* [] ..LocalizedName
         */
        public string Title
        {
            get { return BT.Title; }
            set
            {
                // Writes only on a real change; string.Equals compares ordinally and treats two
                // nulls as equal.
                if (!string.Equals(this.Title, value))
                {
                    BT.Title = value;
                }
            }
        }

        public string RelativePath
        {
            // Find in VirtualFolderList matches on this value, so renaming a folder changes how it
            // is found.
            get { return Title; }
        }

        public Guid ParentId
        {
            get { return BT.ParentId; }
        }

        public class FolderData : HTB
        {
            public FolderData()
            {
            }

            public FolderData(int id, Guid uniqueId, string title, EYH category, CPE operation)
            {
                this.Id = id;
                this.UniqueId = uniqueId;
                this.Title = title;
                this.Category = category;
                this.Operation = operation;
            }

            public int Id;
            public Guid UniqueId;
            public Guid ParentId;
            public string Title;
            public EYH Category;
            public CPE Operation;
        }
    }
}
