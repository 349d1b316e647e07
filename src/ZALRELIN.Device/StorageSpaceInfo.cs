using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device
{
    public enum StoreMedium
    {
        Phone,
        Card,
        ExternalCard,
        MediaDiskpartFs,
        Local,
        Mobile,
        iOS
    }

    public enum StorageMountState
    {
        Unmounted,
        MountedToRW
    }

    public interface IStorageSpaceInfo
    {
        string Name { get; }
        long Total { get; }
        long Available { get; }
        long Used { get; }
        StoreMedium StoreMedium { get; }
        string RootPath { get; }
        StorageMountState MountState { get; }
    }

    public interface IStorageSpaceInfos : IMobileReadSync
    {
        IStorageSpaceInfo Memory { get; }
        IStorageSpaceInfo Card { get; }
        IStorageSpaceInfo ExternalCard { get; }
        IAsyncTask Load(SyncCompletedHandler completed, object userState);
    }
}
