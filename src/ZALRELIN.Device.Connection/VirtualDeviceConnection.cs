using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Connection
{
    public enum DeviceConnectionMode
    {
        Local
    }

    public enum DeviceConnectPrepareStatus
    {
        PrepareOK,
        DNotFound
    }

    public enum DeviceConnectionToStatus
    {
        Connected
    }

    public enum DeviceConnectionStatus
    {
        Disconnected,
        Connected
    }

    public class ConnectionOptions
    {
    }

    /// <summary>
    /// A connection to a device that is a folder on this computer.
    /// </summary>
    public abstract class VirtualDeviceConnection
    {
        protected VirtualDeviceConnection(DeviceBaseInfo baseInfo, DeviceConnectionMode mode)
        {
            BaseInfo = baseInfo;
        }

        public DeviceBaseInfo BaseInfo { get; private set; }

        public DeviceConnectionStatus Status { get; protected set; }

        public event EventHandler Connected;

        protected void OnConnected(EventArgs e)
        {
            EventHandler handler = Connected;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public virtual double ReadTransferRate
        {
            get { return 0; }
        }

        public abstract DeviceConnectPrepareStatus ConnectPrepareCheck();

        protected abstract bool DoConnect(IAsyncTaskExecution task, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options);

        /// <summary>
        /// Connects in the given task when the prepare check passes.
        /// </summary>
        public bool Connect(IAsyncTaskExecution task)
        {
            return ConnectPrepareCheck() == DeviceConnectPrepareStatus.PrepareOK
                && DoConnect(task, DeviceConnectionToStatus.Connected, IntPtr.Zero, new ConnectionOptions());
        }
    }
}
