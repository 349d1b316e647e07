using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The downloaded backup packages on this computer, each known by its DownloadRecord.xml.
    /// </summary>
    public class iCloudDataManager
    {
        private List<DownloadRecord> packages = new List<DownloadRecord>();

        public IList<DownloadRecord> Packages
        {
            get { return packages; }
        }

        /// <summary>
        /// Adds the package of a folder; null when the folder holds no backup package.
        /// </summary>
        public DownloadRecord Add(string packagePath)
        {
            DownloadRecord record = DownloadRecord.Load(packagePath);
            if (record == null || string.IsNullOrEmpty(record.PackagePath))
            {
                return null;
            }
            packages.Add(record);
            return record;
        }

        internal iCloudDevice Open(DownloadRecord package)
        {
            return new iCloudDevice(package.PackagePath, new Version(package.OsVersion));
        }

        /// <summary>
        /// Reads the record of a package again, after a download changed it.
        /// </summary>
        public void ReloadData(DownloadRecord package)
        {
            packages[packages.IndexOf(package)] = DownloadRecord.Load(package.PackagePath);
        }
    }
}
