using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// 消息类列表的公共部分
    /// </summary>
    public abstract class BaseMsgList<T, TI> : ReadSyncDataItemList<T, TI>
        where T : class, TI
        where TI : class
    {
        protected override bool OnWayLoad(AsyncTask task, MobileResLoadWay loadWay)
        {
            return OnLoad(task, loadWay);
        }

        protected virtual bool OnLoad(AsyncTask task, object userState)
        {
            return false;
        }

        public virtual AsyncTask GetSaveTask(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }

        public virtual MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read; }
        }

        public virtual MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Read; }
        }
    }

    /// <summary>
    /// 消息会话列表基类
    /// </summary>
    public abstract class BaseMsgThreadList<T, TI> : BaseMsgList<T, TI>, IEnumerable<IMsgThread>
        where T : class, TI
        where TI : class
    {
        private ZALRELIN.Device.iCloudBackup.StatItem statItem = new ZALRELIN.Device.iCloudBackup.StatItem(0, 0);

        internal ZALRELIN.Device.iCloudBackup.StatItem StatItem
        {
            get { return statItem; }
        }

        public virtual AsyncTask GetLoadStatTask(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(true, completed, userState);
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return GetLoadTask(MobileResLoadWay.Normal, completed, userState);
        }

        /// <summary>
        /// 统计数需重新计算（提交修改后）
        /// </summary>
        public void MarkStatDirtied()
        {
            statItem.IsDirtied = true;
        }

        /// <summary>
        /// 按号码查找会话（号码相同，不计顺序）
        /// </summary>
        public T Find(string[] numbers)
        {
            foreach (T item in this)
            {
                string[] threadNumbers = ((IMsgThread)item).Numbers;
                if (threadNumbers.Length == numbers.Length && Array.TrueForAll(numbers, n => Array.IndexOf(threadNumbers, n) >= 0))
                {
                    return item;
                }
            }
            return null;
        }

        public bool Remove(IMsgThread item)
        {
            return base.Remove((TI)(object)item);
        }

        /// <summary>
        /// 新的会话在前
        /// </summary>
        protected int TimeComparer(T x, T y)
        {
            return ((IMsgThread)y).Time.CompareTo(((IMsgThread)x).Time);
        }

        IEnumerator<IMsgThread> IEnumerable<IMsgThread>.GetEnumerator()
        {
            foreach (T item in this)
            {
                yield return (IMsgThread)item;
            }
        }
    }

    /// <summary>
    /// 消息列表基类
    /// </summary>
    public abstract class BaseMsgItemList<T, TI> : BaseMsgList<T, TI>, IEnumerable<IMsgItem>
        where T : class, TI
        where TI : class
    {
        public T Find(int id)
        {
            foreach (T item in this)
            {
                if (((IMsgItem)item).Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        public bool Remove(IMsgItem item)
        {
            return base.Remove((TI)(object)item);
        }

        /// <summary>
        /// 按时间先后
        /// </summary>
        protected int TimeComparer(T x, T y)
        {
            return ((IMsgItem)x).Time.CompareTo(((IMsgItem)y).Time);
        }

        IEnumerator<IMsgItem> IEnumerable<IMsgItem>.GetEnumerator()
        {
            foreach (T item in this)
            {
                yield return (IMsgItem)item;
            }
        }
    }

    /// <summary>
    /// 附件列表基类
    /// </summary>
    public abstract class BaseAttachmentList<T, TI> : BaseMsgList<T, TI>, IEnumerable<IAttachment>
        where T : class, TI
        where TI : class
    {
        public T Find(object id)
        {
            foreach (T item in this)
            {
                if (object.Equals(((IObjectIdKeyDataItem)item).Id, id))
                {
                    return item;
                }
            }
            return null;
        }

        public bool Remove(IAttachment item)
        {
            return base.Remove((TI)(object)item);
        }

        IEnumerator<IAttachment> IEnumerable<IAttachment>.GetEnumerator()
        {
            foreach (T item in this)
            {
                yield return (IAttachment)item;
            }
        }
    }
}
