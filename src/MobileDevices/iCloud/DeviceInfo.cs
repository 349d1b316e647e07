/*
 * Supplies device properties for a backup-based device. The constructor seeds the OS version and
 * manufacturer, and a load task runs OnLoadWork. On the first run, OnLoadWork reads the download
 * record from the backup directory, fills the inherited DeviceInfoField properties, copies several
 * of them into the info dictionary and then raises Loaded. SyncState becomes Synced after that
 * run, so later loads skip the fill. Platform, battery, telephony and sync-support members return
 * fixed values.
 */
using System;
using System.Reflection;
using System.Drawing;

using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class DeviceInfo : DeviceInfoField, IDeviceInfo, IMobileReadSync
    {
        private iCloudDevice device;
        protected DeviceInfoDictionary dict = new DeviceInfoDictionary();
        private bool realInfo = true;

        /// <summary>
        /// osVersion must be non-null, because ToString is called on it. With realInfo false these
        /// values survive loading, and DisplayName becomes "iPhone".
        /// </summary>
        public DeviceInfo(iCloudDevice device, Version osVersion, bool realInfo = true)
        {
            this.device = device;
            this.Model = string.Empty;
            this.Manufacturer = "Apple";
            this.OSVersion = osVersion.ToString();
            this.OSVersionCode = osVersion;
            this.realInfo = realInfo;
        }

        public void LoadBaseInfo(IDeviceBaseInfo baseInfo)
        {
        }

        #region IDeviceInfo
        public BatteryStatus BatteryStatus { get; private set; }
        public bool TelephonyCapability { get { return true; } }
        public string TwoLetterRegionName { get; set; }
        public IDeviceInfoDictionary DeviceInfoDict { get { return dict; } }
        /// <summary>
        /// Returns the current clock on every read, not a stored time.
        /// </summary>
        public DateTime ModifiedTime { get { return DateTime.Now; } }

        public IAsyncTask Load(SyncCompletedHandler callback, Object userState)
        {
            AsyncTask task = GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(SyncCompletedHandler callback, Object userState)
        {
            return new AsyncTask(OnLoadWork, null, callback, userState);
        }

        /// <summary>
        /// Loaded is raised from inside the worker with a success result before it returns true; an
        /// exception from InitDeviceInfo propagates out of this method instead.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, Object userState)
        {
            InitDeviceInfo();

            OnLoad(task.GetCompletedEventArgs(true));

            return true;
        }

        private void InitDeviceInfo()
        {
            // Only the first load fills the fields; once SyncState is Synced, later loads change
            // nothing, so the dictionary entries are added once.
            bool synced = (this.SyncState == SyncState.Synced);
            if (!synced)
            {
                if (realInfo)
                {
                    // Replaces the constructor's OSVersion and Model with the record's values.
                    DownloadRecord info = DownloadRecord.Load(device.BackupDirectoryInfo.FilePath);
                    this.OSVersion = info.OsVersion;
                    this.DisplayName = info.DeviceName;
                    this.Model = info.DeviceType;
                    this.SerialNumber = info.UDID;
                }
                else
                {
                    this.DisplayName = "iPhone";
                }

                // This assignment reaches this class's OSPlatform property, whose setter discards
                // it, so OSPlatform keeps reporting iOS.
                this.OSPlatform = MobilePlatformID.iPhoneOS;
                this.Manufacturer = "Apple";

                // Id, CustomName, Alias and IMEI are not set in this class, so these entries hold
                // whatever a caller assigned, else null.
                dict.Add("ID", this.Id);
                dict.Add("DisplayName", this.DisplayName);
                dict.Add("CustomName", this.CustomName);
                dict.Add("Alias", Alias);
                dict.Add("Manufacturer", this.Manufacturer);
                dict.Add("SerialNumber", this.SerialNumber);
                dict.Add("OSVersion", this.OSVersion);
                dict.Add("IMEI", this.IMEI);
            }
            SyncState = SyncState.Synced;
        }

        /// <summary>
        /// When load.
        /// </summary>
        public event SyncCompletedHandler Loaded;

        private void OnLoad(SyncCompletedEventArgs e)
        {
            SyncCompletedHandler handler = Loaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler Changed;

        private void OnChanged(EventArgs e)
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public SyncState SyncState { get; private set; }

        public int SyncVersion { get; private set; }

        public MobilePlatformID OSPlatform
        {
            get
            {
                return MobilePlatformID.iOS;
            }
            set { }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Readable;
            }
        }

        /// <summary>
        /// Handlers passed to add are dropped, so subscribers are never called.
        /// </summary>
        public event BatteryNotifyEventHandler BatteryNotification
        {
            add { }
            remove { }
        }

        #endregion IDeviceInfo
    }




    /// <summary>
    /// Property bag that DeviceInfo inherits; it holds values only and has no behavior beyond
    /// storage.
    /// </summary>
    [System.Reflection.Obfuscation]
    public class DeviceInfoField
    {

        public string Id { get; set; }
        public string PSN { get; set; }
        public string DisplayName { get; set; }
        public string CustomName { get; set; }
        public string Alias { get; set; }
        public string Manufacturer { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public string Carrier { get; set; }
        public string PhoneNumber { get; set; }
        public string SerialNumber { get; set; }
        public string WiFiAddress { get; set; }
        public string IMEI { get; set; }
        public string MEID { get; set; }
        public string IMSI { get; set; }



        public MobilePlatformID OSPlatform { get; set; }
        public string OSVersion { get; set; }
        public Version OSVersionCode { get; set; }
        public string FirmwareVersion { get; set; }
        public string SmallIcon { get; set; }
        public string LargeIcon { get; set; }
        public Size ScreenSize { get; set; }

        public string Language { get; set; }
        public string Country { get; set; }
        public string Baseband { get; set; }
        public string Bootloader { get; set; }
        public string BatteryLevel { get; set; }
        public bool HasRoot { get; set; }
        public string TimeZone { get; set; }
        public string Locale { get; set; }

        public DeviceInfoField()
        {
        }


    }
}
