using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Base
{
    public interface IMobileReadSync
    {
        IAsyncTask Load(SyncCompletedHandler completed, object userState);
    }

    public interface IMobileWayReadSync
    {
        IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState);
    }

    public interface IMobileWriteSync
    {
    }

    public interface IMobileSync
    {
    }

    public interface IMobileItemSync
    {
    }

    public interface IMobileResManager
    {
    }

    public interface IMobileResDBSize
    {
        long DBSize { get; }
    }

    public interface IMobileList<T> : IEnumerable<T>
    {
        int Count { get; }
        T this[int index] { get; }
        bool Remove(T item);
    }

    public static class IMobileReadSyncHelper
    {
        /// <summary>
        /// Loads a resource for the kind asked; a count or statistics load leaves the items alone.
        /// </summary>
        public static IAsyncTask Load(IMobileReadSync sync, SyncLoadKind loadKind, SyncCompletedHandler completed, object userState)
        {
            if (loadKind == SyncLoadKind.Count || loadKind == SyncLoadKind.Stat)
                return new DummyAsyncTask(true, completed, userState);
            return sync.Load(completed, userState);
        }
    }

    /// <summary>
    /// A resource that is read from the device by OnLoad.
    /// </summary>
    public abstract class ReadSync : IMobileReadSync
    {
        private SyncState syncState;
        private int syncVersion;

        public SyncState SyncState
        {
            get { return syncState; }
            protected set { syncState = value; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public void IncVersion()
        {
            syncVersion++;
        }

        public virtual IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return GetLoadTask(completed, userState).Start();
        }

        public virtual AsyncTask GetLoadTask(SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(new AsyncTaskWorkCallback(LoadWorker), null, completed, userState);
        }

        private bool LoadWorker(AsyncTask task, object userState)
        {
            syncState = SyncState.Loading;
            bool result = OnLoad(task, userState);
            syncState = result ? SyncState.Loaded : SyncState.Failed;
            IncVersion();
            return result;
        }

        protected abstract bool OnLoad(AsyncTask task, object userState);
    }

    /// <summary>
    /// A resource that is read by OnLoad and written by OnSave and OnClear.
    /// </summary>
    public abstract class ReadWriteSync : ReadSync, IMobileWriteSync
    {
        public virtual IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(new AsyncTaskWorkCallback(OnSave), null, completed, userState).Start();
        }

        public virtual IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return new AsyncTask(new AsyncTaskWorkCallback(OnClear), null, completed, userState).Start();
        }

        protected abstract bool OnSave(AsyncTask task, object userState);

        protected abstract bool OnClear(AsyncTask task, object userState);
    }

    /// <summary>
    /// A list that is read from the device in one way or another (with or without deleted records).
    /// </summary>
    public abstract class ReadSyncDataItemList<T, TI> : DataItemList<T, TI>, IMobileReadSync, IMobileWayReadSync
        where T : class, TI
        where TI : class
    {
        private SyncState syncState;

        public SyncState SyncState
        {
            get { return syncState; }
            set { syncState = value; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return Load(MobileResLoadWay.Normal, completed, userState);
        }

        public IAsyncTask Load(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return GetLoadTask(loadWay, completed, userState).Start();
        }

        public virtual AsyncTask GetLoadTask(MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask<MobileResLoadWay, object>(string.Empty, LoadWorker, loadWay, null, completed, userState);
        }

        private bool LoadWorker(AsyncTask task, MobileResLoadWay loadWay, object state)
        {
            syncState = SyncState.Loading;
            bool result = OnWayLoad(task, loadWay);
            IncVersion();
            return result;
        }

        protected abstract bool OnWayLoad(AsyncTask task, MobileResLoadWay loadWay);
    }

    public enum MobileDataType
    {
        Contacts,
        Messages,
        MSG,
        MMS,
        Call,
        Events,
        Reminders,
        Notes,
        Bookmarks,
        History,
        Photos,
        Pictures,
        Cameras,
        Musics,
        Movies,
        Medias,
        Playlists,
        Books,
        Recordings,
        Ringtones,
        Voicemails,
        AppData,
        UserData,
        WhatsApp,
        Viber,
        Kik,
        Line,
        WeChat
    }

    public interface IStatItem
    {
        int Count { get; }
        long Size { get; }
    }

    public interface IStatItem2 : IStatItem
    {
        MobileDataType Type { get; }
        string Name { get; }
    }

    public interface IStatItems : IEnumerable<IStatItem2>
    {
        bool Contains(MobileDataType type);
        IStatItem2 Get(MobileDataType type);
    }

    public interface IDataStatistics
    {
        IStatItem Contacts { get; }
        IStatItem Sms { get; }
        IStatItem Calllog { get; }
        IStatItem Photos { get; }
    }

    public interface IDataStatistics2
    {
        IStatItems Stats { get; }
    }

    /// <summary>
    /// The count and size of one kind of data.
    /// </summary>
    public class StatItem : IStatItem2
    {
        public StatItem()
        {
            IsDirtied = true;
        }

        public MobileDataType Type { get; set; }

        public string Name { get; set; }

        public int Count { get; set; }

        public long Size { get; set; }

        public bool IsDirtied { get; set; }
    }
}
