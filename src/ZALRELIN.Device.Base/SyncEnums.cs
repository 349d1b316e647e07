using System;

namespace ZALRELIN.Device.Base
{
    public enum SyncResult
    {
        Failed = 0,
        Completed = 1,
        Succeeded = Completed,
        Success = Completed,
        Successed = Completed,
        Successful = Completed,
        Cancelled = 2
    }

    public enum SyncState
    {
        Unknown = 0,
        Init = Unknown,
        Unload = Unknown,
        Unloaded = Unknown,
        NeverSynced = Unknown,
        NotSynced = Unknown,
        Loading = 1,
        Synchronizing = Loading,
        Synchronising = Loading,
        Syncing = Loading,
        Changing = Loading,
        Completed = 2,
        Loaded = Completed,
        Synced = Completed,
        IsSynced = Completed,
        Synchronized = Completed,
        ReadComplete = Completed,
        Complete = Completed,
        Success = Completed,
        Changed = Completed,
        Failed = 3,
        Error = Failed,
        SyncFailed = Failed,
        ExecutionFailed = Failed,
        Fail = Failed,
        UndefinedOrFailed = Failed,
        NoData = 4,
        NoDB = 5,
        Dirty = 6,
        Miss = 7
    }

    public enum SyncItemAction
    {
        None,
        Add,
        Insert = Add,
        Copy,
        Modify,
        Delete
    }

    public enum SyncLoadKind
    {
        All,
        Full = All,
        App,
        Count,
        Stat,
        UserRequest
    }

    /// <summary>
    /// How a resource is loaded; the recovery flag asks for deleted records too.
    /// </summary>
    [Flags]
    public enum MobileResLoadWay
    {
        Normal = 0,
        NormalRes = Normal,
        Default = Normal,
        Deleted = 1,
        LoadDeletedData = Deleted,
        Recovery = Deleted,
        SupportRecovery = Deleted,
        Recover = Deleted,
        AndRecovery = Deleted,
        Repair = Deleted,
        All = Deleted
    }

    public static class MobileResLoadWayHelper
    {
        public static bool IsInclude(this MobileResLoadWay loadWay, MobileResLoadWay flag)
        {
            return (loadWay & flag) == flag && flag != MobileResLoadWay.Normal;
        }
    }

    public enum ExpectTaskState
    {
        Idle,
        Ready,
        Start,
        Running,
        LowPriority,
        Done,
        /// <summary>Runs the task in the caller's thread.</summary>
        Synchronize
    }

    [Flags]
    public enum MobileSyncMethods
    {
        None = 0,
        Async = 1,
        Sync = 2,
        Read = 4,
        Write = 8,
        Load = Read,
        Get = Read,
        ReadSync = Read,
        MSM_GetAll = Read,
        Save = Write,
        Put = Write,
        WriteSync = Write,
        MSM_SendAll = Write,
        ReadWriteSync = Read | Write,
        LoadSave = Read | Write,
        Add = 16,
        Append = Add,
        Modify = 32,
        Update = Modify,
        Delete = 64,
        Clear = 128,
        Custom = 256,
        Force = 512,
        Full = 1024,
        Manual = 2048,
        RealTime = 4096,
        Stat = 8192,
        LoadFromPC = 16384,
        SaveToPC = 32768,
        SaveToDevice = 65536,
        MSM_SendSpecified = 131072
    }

    [Flags]
    public enum MobileSyncSupports
    {
        Read = 1,
        Readable = Read,
        Load = Read,
        LoadFromDevice = Read,
        Save = 2,
        Sync = 4,
        Add = 8,
        Change = 16,
        Delete = 32,
        Async = 64,
        Account = 128,
        GetCollection = 256,
        IncLoad = 512,
        LoadFromPC = 1024,
        Mine = 2048,
        Overall = 4096,
        RecoverAndCoexit = 8192
    }

    public enum PurposeOfPrepareSave
    {
        Add,
        Clear,
        Copy,
        EditImport,
        EditUpdate,
        Import,
        Modify,
        Restore,
        Send,
        SendUpdate,
        SyncSave,
        Update
    }

    public enum MobilePlatformID
    {
        All,
        iOS,
        Ios = iOS,
        iPhoneOS = iOS,
        Vista
    }
}
