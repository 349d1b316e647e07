/*
 * Models a device media item and its parts. MediaItem keeps its persisted fields in an ItemData
 * record reached through BT, a flag mask built from the item type, and a CompoundList of Compound
 * entries that each link the item to a folder by Guid. Items either come from stored rows through
 * the data constructor, without Touched, or are created new with a device Id, a fresh UniqueId and
 * Touched set. MediaItemList's sync uses that Touched bit to decide which in-memory items survive
 * a reload. Adding, removing or replacing compounds marks the owning item through BAB while it is
 * still Unchanged.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using ZALRELIN;


namespace A
{
    // Element urządzenia
    internal class MediaItem : GTB<MediaItem.ItemData>, FCI, AYH, GXH, FXH, ECI, VBI, FWH, GHK, KXH
    {
        private iCloudDevice device;
        private CompoundList items;
        /// <summary>
        /// Flag mask whose Touched bit MediaItemList.SyncItems checks to keep this item across a
        /// reload instead of rebuilding it from stored rows.
        /// </summary>
        private QXH qmask;

        /* [] ..$ <constructor from db>
         */
        public MediaItem(iCloudDevice device, Guid folder_id, MediaItem.ItemData data)
            : base(data)
        {
            this.device = device;
            this.items = new CompoundList(this);

            BT.FolderId = folder_id;

            QXH previous = qmask;
            // Image, Video, Music and Document get the full capability set; Album and any other
            // type are reduced to Visible only, so they report no preview, thumbnail, save or open
            // ability.
            switch (data.ItemType)
            {
                case GCI.Image:
                case GCI.Video:
                case GCI.Music:
                case GCI.Document:
                    qmask |= QXH.Visible | QXH.HasPreview | QXH.HasThumbnail | QXH.CanSave | QXH.CanOpen;
                    break;
                case GCI.Album:
                default:
                    qmask = QXH.Visible;
                    break;
            }
            if ((previous & QXH.Touched) == QXH.Touched)
                qmask |= QXH.Touched;
        }

        /* [] ..$ <constructor new>
         */
        public MediaItem(iCloudDevice device, Guid folder_id, GCI category, string title)
        {
            this.device = device;
            // Id comes from the device counter rather than from stored data, and UniqueId below is
            // a fresh Guid, so two items made with the same title stay distinct.
            BT.Id = device.GetNextImage();

            // Touched marks the item as created in memory; SyncItems re-adds Touched items after
            // clearing the list, so a new item is not lost when stored rows are reloaded.
            qmask |= QXH.Visible | QXH.HasPreview | QXH.Touched | QXH.HasThumbnail | QXH.CanSave | QXH.CanOpen;

            BT.FolderId = folder_id;
            BT.UniqueId = Guid.NewGuid();
            BT.Title = title;
            BT.ItemType = category;

            this.items = new CompoundList(this);
        }

        /* [] ..ClearTouched
         */
        private void ClearTouched()
        {
            // Clears only the Touched bit; the capability flags set by the constructor stay as
            // they were.
            qmask &= ~QXH.Touched;
        }

        public AGK OnSync(ZALRELIN.Device.SyncItemCompletedHandler handler, object tag)
        {
            return null;
        }

        /* [] ..Save
         */
        public AGK HB(YIL stream, Size size, ZALRELIN.Device.SyncCompletedHandler handler, object tag)
        {
            // Looks up the device file keyed by this item's ParentId and hands the stream and size
            // to its HB; with no such file the result is a TTK built with false, reporting failure
            // through the same handler and tag.
            YOE res = Owner.FindFile(ParentId);
            if (res != null)
                return res.HB(stream, size, handler, tag);
            else
                return new TTK(false, handler, tag);
        }

        public AGK IB(UJL stream, ZALRELIN.Device.SyncCompletedHandler handler, object tag)
        {
            throw new NotSupportedException();
        }

        object VBI.TB
        {
            get { return BT.UniqueId; }
        }

        /* [] ..Id
         */
        public int Id
        {
            get { return BT.Id; }
        }

        /* [] ..UniqueId
         */
        public Guid UniqueId
        {
            get { return BT.UniqueId; }
        }

        object FCI.PU
        {
            get { return BT.FolderId; }
        }

        public Guid FolderId
        {
            get { return BT.FolderId; }
        }

        object FCI.RU
        {
            get { return ParentId; }
            // Unboxes to Guid, so a value of another type throws InvalidCastException and null
            // throws NullReferenceException.
            set { ParentId = (Guid)value; }
        }

        public Guid ParentId
        {
            get { return BT.ParentId; }
            set { BT.ParentId = value; }
        }

        /* [] ..Title
         */
        public string Title
        {
            get { return BT.Title; }
            set { BT.Title = value; }
        }

        public EYH Category
          { get { return EYH.Files; } }

        public BYH Kind
          { get { return BYH.None; } }

        public GCI ItemType
          { get { return BT.ItemType; } }

        ICI FCI.HBB
        {
            get { return items; }
        }

        public CompoundList Compounds
        {
            get { return items; }
        }

        public QXH Flags
        {
            get { return this.qmask; }
        }

        public iCloudDevice Owner
        {
            get { return device; }
        }

        public class ItemData : HTB
        {
            public int Id;
            public Guid UniqueId;
            public Guid FolderId;
            public string Title;
            public GCI ItemType;
            public Guid ParentId;
            /// <summary>
            /// During sync only rows whose Operation is CPE.Z become items.
            /// </summary>
            public CPE Operation;
            /// <summary>
            /// Maps the row to the Guid of the virtual folder with this category when the item is
            /// rebuilt.
            /// </summary>
            public EYH FolderCategory;

            public ItemData()
            {
            }
        }
    }


    /* [] Klasa CompoundList - lista składowych elementu
     */
    internal class CompoundList : ZALRELIN.Device.DataItemList<Compound, JCI>, ICI
    {
        private MediaItem item = null;

        internal CompoundList(MediaItem item)
        {
            this.item = item;
        }

        /* [] ..OnUpdated
         */
        protected override void OL(NWH e)
        {
            base.OL(e);

            switch (e.I)
            {
                case JWH.Replaced:
                case JWH.Removed:
                case JWH.Added:
                    // Only changes that add, remove or replace a compound count, and BAB is called
                    // only while the owner's FAB state is Unchanged, so an item already in another
                    // state is left alone.
                    if (item.FAB == IWH.Unchanged)
                        item.BAB();
                    break;
            }
        }

        JCI ICI.I(object id_item, object id_parent)
        {
            return this.AddCompound((Guid)id_item, (Guid)id_parent);
        }

        /* [] ..AddCompound
         */
        public Compound AddCompound(Guid id_item, Guid id_parent)
        {
            // Goes through the four-argument constructor with order 0 and isnew true; the local
            // named item shadows the field, so this.item supplies the owner.
            Compound item = new Compound(this.item, id_item, id_parent, true);
            Add(item);
            return item;
        }

        JCI ICI.QL(object id)
        {
            return this.Find((Guid)id);
        }

        /* [] ..Find
         */
        public JCI Find(Guid id)
        {
            // Linear scan returning the first compound with a matching UniqueId, or null.
            foreach (Compound item in this)
            {
                if (item.UniqueId == id)
                    return item;
            }
            return null;
        }

        bool ICI.SL(object id)
        {
            return this.RemoveById((Guid)id);
        }

        /* [>] ..RemoveById
         */
        public bool RemoveById(Guid id)
        {
            // Scans from the end and removes only the highest-index match, then stops; returns
            // false when no compound has the id.
            for (int i = base.Count - 1; i >= 0; --i)
            {
                Compound item = this[i];
                if (item.UniqueId == id)
                {
                    base.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// IndexerName makes the indexer's accessors compile as get_SN and set_SN instead of the
        /// default names.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SN")]
        public Compound this[int index]
        {
            // Casts to Compound, so an element of another JCI type throws InvalidCastException.
            get { return (Compound)base[index]; }
            set { base[index] = value; }
        }

        bool ICI.QN(JCI item)
        {
            return base.Contains(item);
        }

        void ICI.Clear()
        {
            base.Clear();
        }

        bool ICI.RN(JCI item)
        {
            return base.Remove(item);
        }

        void ICI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        JCI ICI.get_SN(int index)
        {
            return base[index];
        }
    }


    /* [] Klasa Compound - składowa elementu
     */
    internal class Compound : GTB<Compound.CompoundData>, JCI, VBI, FWH, GHK
    {
        private MediaItem item;

        private CYH folder;
        private LXH media;
        private bool isNew;

        /* [] ..$ <constructor from db>
         */
        public Compound(MediaItem item, Guid id_item, Compound.CompoundData data)
            : base(data)
        {
            this.item = item;

            // The passed Guid overrides any FolderId stored in data; SyncItems passes the Guid of
            // the folder matching the row's FolderCategory.
            BT.FolderId = id_item;
        }

        /* [] ..$ <constructor new>
         */
        public Compound(MediaItem item, Guid id_item, Guid id_parent, int order, bool isnew)
        {
            this.item = item;
            this.isNew = isnew;

            // Each new compound gets its own UniqueId, so Find and RemoveById can tell apart two
            // compounds with the same item and parent.
            BT.UniqueId = Guid.NewGuid();
            BT.FolderId = id_item;
            BT.ParentId = id_parent;
            BT.Order = order;
        }

        public Compound(MediaItem item, Guid id_item, Guid id_parent, bool isnew)
            : this(item, id_item, id_parent, 0, isnew)
        {
        }

        /* [] ..reset
         */
        private void ResetNew()
        {
            isNew = false;
        }

        public AGK OnSync(ZALRELIN.Device.SyncItemCompletedHandler handler, object tag)
        {
            return null;
        }

        public Guid UniqueId
        {
            get { return BT.UniqueId; }
        }

        public Guid ParentId
        {
            get { return BT.ParentId; }
        }

        object VBI.TB
        {
            get { return BT.UniqueId; }
        }

        object JCI.HV
        {
            get { return BT.FolderId; }
        }

        public Guid FolderId
        {
            get { return BT.FolderId; }
        }

        object JCI.KL
        {
            get { return BT.ParentId; }
        }

        /* [] ..Rank
         */
        public int Order
        {
            get { return BT.Order; }
            set { BT.Order = value; }
        }

        /* [] ..Media
         */
        public LXH Media
        {
            // Media and Folder are held on this object only, not in CompoundData, so they are not
            // part of BT.
            get { return media; }
            set { media = value; }
        }

        /* [] ..Folder
         */
        public CYH Folder
        {
            get { return folder; }
            set { folder = value; }
        }

        public class CompoundData : HTB
        {
            public Guid UniqueId;
            public Guid ParentId;
            public Guid FolderId;

            public int Order;
            public EYH FolderCategory;

            public CompoundData()
            {
            }
        }
    }
}
