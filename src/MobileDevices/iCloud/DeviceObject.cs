/*
 * Base for read-only data items: Save writes nothing and returns a DummyAsyncTask built with false
 * and the caller's callback.
 */
using System;
using ZALRELIN.Runtime;
using ZALRELIN.Device.Base;


namespace ZALRELIN.Device.iCloudBackup
{
    internal abstract class DeviceObject<T> : DataItem<T>
        where T : class, ICloneable, new()
    {
        public DeviceObject() { }

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }
    }
}
