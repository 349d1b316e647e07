using System;
using System.Xml.Serialization;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// DownloadRecord.xml of a downloaded backup package: what was downloaded, of which device.
    /// </summary>
    public partial class DownloadRecord
    {
        public const string FileName = "DownloadRecord.xml";

        public DownloadRecord()
        {
        }

        public string AppleID { get; set; }
        public string UDID { get; set; }
        public string DeviceName { get; set; }
        public string DeviceType { get; set; }
        public string OsVersion { get; set; }
        public string PackagePath { get; set; }
        public long PackageSize { get; set; }
        public int DownloadState { get; set; }
        public string DownloadTypeList { get; set; }
        public bool Composited { get; set; }
        public string BackupTime { get; set; }

        [XmlIgnore]
        public DateTime BackupedTime
        {
            get { DateTime time; DateTime.TryParse(BackupTime, out time); return time; }
        }

        /// <summary>
        /// The record of a package folder; null when the folder holds none or a damaged one. A record written for
        /// another folder gives an empty record.
        /// </summary>
        public static DownloadRecord Load(string packagePath)
        {
            return iCloudDataHelper.LoadDownloadRecord(packagePath);
        }

        public bool Save()
        {
            return iCloudDataHelper.AddUpdateDownloadRecord(this);
        }
    }
}
