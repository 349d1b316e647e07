using System;
using System.Collections;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Base
{
    public enum DataItemState
    {
        Unchanged = 0,
        Unmodified = Unchanged,
        Original = Unchanged,
        Synced = Unchanged,
        Add = 1,
        Modified = 2,
        Implicative = 3,
        Deleted = 4,
        Delete = Deleted
    }

    public enum DataItemAction
    {
        Unknown,
        Add,
        ItemAdded,
        ListAdd,
        Inserted,
        Set,
        Modify,
        Update,
        Replace,
        Delete,
        DeleteItem,
        Remove,
        ItemRemoved,
        Clear,
        Recover
    }

    /// <summary>
    /// A record read from or written to a device database.
    /// </summary>
    public class DataRecord : ZALRELIN.Device.Recovery.IRecoveryDataItem, ICloneable
    {
        /// <summary>A deleted row brought back by a recovery scan.</summary>
        public bool IsRecovered { get; set; }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    public interface IDataItem
    {
        DataItemState ItemState { get; }
        void AcceptChanges();
        void Delete();
    }

    public interface IObjectIdKeyDataItem
    {
        object Id { get; }
    }

    public interface IIntIdKeyDataItem
    {
        int Id { get; }
    }

    public interface IRWIntIdKeyDataItem : IIntIdKeyDataItem
    {
        new int Id { set; }
    }

    public interface IStringUIDKeyDataItem
    {
        string UID { get; }
    }

    public delegate void DataItemChangeEventHandler(object sender, DataItemChangeEventArgs e);

    public class DataItemChangeEventArgs : EventArgs
    {
        public DataItemChangeEventArgs(IDataItem dataItem, DataItemAction action)
        {
            DataItem = dataItem;
            Action = action;
        }

        public IDataItem DataItem { get; private set; }

        public DataItemAction Action { get; private set; }
    }

    public class DataItemCommitEventArgs : EventArgs
    {
        public DataItemCommitEventArgs(IDataItem dataItem, bool success)
        {
            DataItem = dataItem;
            Success = success;
        }

        public IDataItem DataItem { get; private set; }

        public bool Success { get; private set; }
    }

    /// <summary>
    /// What a list offers to the items and owners that watch it.
    /// </summary>
    public interface DataItemListInternal
    {
        event DataItemChangeEventHandler ItemChanged;
        void IncVersion();
        void RaiseItemChanged(IDataItem item, DataItemAction action);
    }

    /// <summary>
    /// An item over one record, with its change state.
    /// </summary>
    internal interface IListMember
    {
        DataItemListInternal OwnerList { set; }
    }

    public class DataItem<TRecord> : IDataItem, ICloneable, IListMember, ZALRELIN.Device.Recovery.IRecoveryDataItem where TRecord : new()
    {
        bool ZALRELIN.Device.Recovery.IRecoveryDataItem.IsRecovered
        {
            get { return ZALRELIN.Device.Recovery.IRecoveryDataItemHelper.IsRecovered(record); }
        }

        private TRecord record;
        private DataItemState itemState = DataItemState.Add;
        private DataItemListInternal ownerList;

        DataItemListInternal IListMember.OwnerList
        {
            set { ownerList = value; }
        }

        public DataItem()
        {
            record = new TRecord();
        }

        public DataItem(TRecord record)
        {
            this.record = record;
        }

        public TRecord Record
        {
            get { return record; }
            set { record = value; }
        }

        public DataItemState ItemState
        {
            get { return itemState; }
            protected set { itemState = value; }
        }

        public virtual void AcceptChanges()
        {
            itemState = DataItemState.Unchanged;
        }

        public void SetModified()
        {
            if (itemState == DataItemState.Unchanged)
                itemState = DataItemState.Modified;
            OnItemChanged(DataItemAction.Modify);
        }

        /// <summary>
        /// Marks the item deleted; the list drops it on AcceptChanges.
        /// </summary>
        public virtual void Delete()
        {
            itemState = DataItemState.Deleted;
            OnItemChanged(DataItemAction.Delete);
        }

        protected virtual void OnItemChanged(DataItemAction action)
        {
            if (ownerList != null)
                ownerList.RaiseItemChanged(this, action);
        }

        protected virtual void OnItemCommited(DataItemCommitEventArgs e)
        {
        }

        public virtual void Assign(object source)
        {
            DataItem<TRecord> item = source as DataItem<TRecord>;
            if (item != null)
                record = item.record;
        }

        public virtual object Clone()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>
    /// A list of data items; TI is the interface the items are offered as.
    /// </summary>
    public class DataItemList<T, TI> : IEnumerable<T>, ICollection, DataItemListInternal
        where T : class, TI
        where TI : class
    {
        private readonly List<T> items = new List<T>();
        private readonly object syncRoot = new object();
        private int syncVersion;

        public event DataItemChangeEventHandler ItemChanged;

        public int Count
        {
            get { return items.Count; }
        }

        public T this[int index]
        {
            get { return items[index]; }
            set { items[index] = value; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            ((ICollection)items).CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return syncRoot; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public void IncVersion()
        {
            syncVersion++;
        }

        /// <summary>
        /// Adds an item as a new one (a change).
        /// </summary>
        public void Add(TI item)
        {
            Add((T)item);
        }

        public virtual void Add(T t)
        {
            Hook(t);
            lock (syncRoot)
                items.Add(t);
            OnAddItem(t);
            RaiseItemChanged(t as IDataItem, DataItemAction.Add);
        }

        /// <summary>
        /// Adds an item that was read from the device.
        /// </summary>
        public void ListAdd(T item)
        {
            Hook(item);
            lock (syncRoot)
                items.Add(item);
            OnAddItem(item);
        }

        public void ListClear()
        {
            lock (syncRoot)
                items.Clear();
            IncVersion();
        }

        public void ListSort(Comparison<T> comparison)
        {
            lock (syncRoot)
                items.Sort(comparison);
        }

        public void ListSort(IComparer<T> comparer)
        {
            lock (syncRoot)
                items.Sort(comparer);
        }

        public bool Remove(TI item)
        {
            bool removed;
            lock (syncRoot)
                removed = items.Remove((T)item);
            if (removed)
                RaiseItemChanged(item as IDataItem, DataItemAction.Remove);
            return removed;
        }

        public void RemoveAt(int index)
        {
            Remove(items[index]);
        }

        public void Clear()
        {
            ListClear();
            RaiseItemChanged(null, DataItemAction.Clear);
        }

        public bool Contains(TI item)
        {
            return items.Contains((T)item);
        }

        public int IndexOf(TI item)
        {
            return items.IndexOf((T)item);
        }

        /// <summary>
        /// The items added or changed since the last AcceptChanges.
        /// </summary>
        public List<T> GetChanges()
        {
            List<T> changes = new List<T>();
            foreach (T item in items)
            {
                IDataItem dataItem = item as IDataItem;
                if (dataItem != null && dataItem.ItemState != DataItemState.Unchanged)
                    changes.Add(item);
            }
            return changes;
        }

        public virtual void AcceptChanges()
        {
            foreach (T item in items.ToArray())
            {
                IDataItem dataItem = item as IDataItem;
                if (dataItem == null)
                    continue;
                if (dataItem.ItemState == DataItemState.Deleted)
                {
                    lock (syncRoot)
                        items.Remove(item);
                    continue;
                }
                dataItem.AcceptChanges();
                OnItemCommited(new DataItemCommitEventArgs(dataItem, true));
            }
        }

        protected virtual void OnItemCommited(DataItemCommitEventArgs e)
        {
        }

        protected virtual void OnAddItem(T item)
        {
        }

        protected virtual void OnItemChanged(DataItemChangeEventArgs e)
        {
            DataItemChangeEventHandler handler = ItemChanged;
            if (handler != null)
                handler(this, e);
        }

        public void RaiseItemChanged(IDataItem item, DataItemAction action)
        {
            OnItemChanged(new DataItemChangeEventArgs(item, action));
        }

        private void Hook(T item)
        {
            IListMember member = item as IListMember;
            if (member != null)
                member.OwnerList = this;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
