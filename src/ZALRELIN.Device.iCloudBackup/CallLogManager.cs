/*
 * Exposes a device's call log as a list owned by this manager, and gives call items a route back
 * to the device's contacts. Incoming-call notification is not supported: handlers are dropped and
 * capabilities report none.
 */
using ZALRELIN.ComponentModel;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 通话记录管理
    /// </summary>
    class CallLogManager : ICallManager
    {
        #region Private Datas
        private iCloudDevice device;
        private CallItemList callList;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="CallLogManager"/> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public CallLogManager(iCloudDevice device)
        {
            this.device = device;
            callList = new CallItemList(this);
        }

        #region ICalllogManager implementations
        /// <summary>
        /// Gets the call log.
        /// </summary>
        /// <value>The call log.</value>
        public ICallItemList CallLog
        {
            get { return callList; }
        }
        #endregion

        /// <summary>
        /// CallItem.OnLoadName goes through this property to the device's contacts to fill in the
        /// contact name and picture for a number.
        /// </summary>
        public iCloudDevice Device
        {
            get { return this.device; }
        }

        public event CallInEventHandler CallInNotification
        {
            // Handlers are not stored, so nothing attached here is ever raised.
            add { }
            remove { }
        }

        public CallCapacitabilities Capacitabilities
        {
            get { return CallCapacitabilities.None; }
        }

        private long dbSize;
        public long DBSize
        {
            get { return dbSize; }
            // Only code in the same assembly can set it; it reads 0 until then.
            internal set { dbSize = value; }
        }
    }
}
