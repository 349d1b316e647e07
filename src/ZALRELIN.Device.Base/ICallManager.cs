using System;
using System.Collections;

namespace ZALRELIN.Device.Base
{
    public delegate void CallInEventHandler(object sender, EventArgs e);

    [Flags]
    public enum CallCapacitabilities
    {
        None = 0
    }

    public interface ICallManager
    {
        ICallItemList CallLog { get; }
    }

    public interface ICallItemList : IEnumerable, IMobileReadSync, IMobileWayReadSync
    {
        int Count { get; }
        ICallItem Find(int id);
    }

    public interface ICallItem : IDataItem
    {
        int Id { get; }
        string Number { get; }
        string Name { get; }
        DateTime Time { get; }
        TimeSpan Duration { get; }
        CallType CallType { get; }
        ExtCallType ExtCallType { get; }
    }
}
