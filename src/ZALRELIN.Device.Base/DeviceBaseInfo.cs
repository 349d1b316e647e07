namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// What a connection knows of its device before it connects.
    /// </summary>
    public class DeviceBaseInfo : IDeviceBaseInfo
    {
        public DeviceBaseInfo(string name, string id, string serialNumber, string manufacturer, string brand, string model, MobilePlatformID platform, string osVersion, string phoneNumber, bool hasRoot)
        {
            Name = name;
            Id = id;
            Manufacturer = manufacturer;
            Model = model;
            Platform = platform;
        }

        public string Name { get; private set; }
        public string Id { get; private set; }
        public string Manufacturer { get; private set; }
        public string Model { get; private set; }
        public MobilePlatformID Platform { get; private set; }
    }

    public interface IAsyncTaskExecution
    {
        bool ExecuteTask(AsyncTask task);
    }
}
