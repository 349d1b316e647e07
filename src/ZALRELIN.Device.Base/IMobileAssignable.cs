using System;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// An item that takes its values from another item.
    /// </summary>
    public interface IMobileAssignable
    {
        void Assign(object src);
    }

    public interface ITitledObject
    {
        string Title { get; }
    }

    /// <summary>
    /// An item with a title that can be changed.
    /// </summary>
    public interface IRenamableTitledObject : ITitledObject
    {
        new string Title { get; set; }
    }

    /// <summary>
    /// An item with the times it was added and changed.
    /// </summary>
    public interface ITimeObject
    {
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
    }
}
