using System;
using System.Collections.Generic;
using IOSData;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The downloaded backup packages on this computer, each known by its DownloadRecord.xml.
    /// </summary>
    public class iCloudDataManager
    {
        private List<iCloudData> packages = new List<iCloudData>();

        public IList<iCloudData> Packages
        {
            get { return packages; }
        }

        /// <summary>
        /// Adds the package of a folder; null when the folder holds no backup package.
        /// </summary>
        public iCloudData Add(string packagePath)
        {
            DownloadRecord record = DownloadRecord.Load(packagePath);
            if (record == null || string.IsNullOrEmpty(record.PackagePath))
            {
                return null;
            }
            var data = new iCloudData(packages, record);
            packages.Add(data);
            return data;
        }

        internal iCloudDevice Open(iCloudData data)
        {
            return new iCloudDevice(data.PackagePath, new Version(data.OSVersion));
        }

        /// <summary>
        /// Reads the record of a package again, after a download changed it.
        /// </summary>
        public void ReloadData(iCloudData data)
        {
            packages.RemoveAll(delegate(iCloudData package) { return package.PackagePath == data.PackagePath; });
            Add(data.PackagePath);
        }
    }
}
