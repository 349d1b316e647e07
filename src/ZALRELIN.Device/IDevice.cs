using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IDevice
    {
        string TwoLetterRegionName { get; set; }
    }

    public interface IDeviceInfo
    {
        string TwoLetterRegionName { get; set; }
    }

    public interface IDeviceBaseInfo
    {
    }

    public interface IDeviceInfoDictionary : IEnumerable<KeyValuePair<string, string>>
    {
    }

    public class DeviceInfoDictionary : Dictionary<string, string>, IDeviceInfoDictionary
    {
    }

    public enum DeviceSyncState
    {
        NotSynced,
        Synced
    }

    public enum DeviceOSType
    {
        IOS,
        ICloud
    }

    public enum VersionType
    {
        Win32
    }

    public enum ObjectStatus
    {
        Normal,
        Closed
    }

    public class MDeviceBatteryStatus
    {
    }

    public class BatteryStatus
    {
    }

    public delegate void BatteryNotifyEventHandler(object sender, EventArgs e);

    public delegate void DeviceStatusChangedHandler(object sender, EventArgs e);

    public interface IHardwareInfo
    {
    }

    /// <summary>
    /// Hardware facts as name/value pairs.
    /// </summary>
    public class HardwareInfoCollection : Dictionary<string, string>, IHardwareInfo
    {
    }
}
