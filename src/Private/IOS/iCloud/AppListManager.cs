/*
 * Exposes the iCloud backup's app list, an AppListItemList owned by this manager. It also reports
 * what an iCloud source allows for apps: no application catalogue and no unmarket installs. It
 * gives no package extensions or encode parameters, and deletion is its only media capability.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Conversion;


namespace ZALRELIN.Device.iCloudBackup
{
    class AppListManager : IAppListManager
    {
        private iCloudDevice device;
        private AppListItemList icloudApps;
        internal string appDomainPrefix = "AppDomain-";
        internal List<string> filterPackageNames = new List<string> { "com.apple.mobilesafari", "com.apple.mobilemail", "com.apple.Maps", "com.apple.facetime", "com.apple.videos", "com.apple.podcasts", "com.apple.calculator", "com.apple.ios.StoreKitUIService" };

        public AppListManager(iCloudDevice device)
        {
            this.device = device;
            icloudApps = new AppListItemList(this);
        }

        public iCloudDevice Device
        {
            get { return device; }
        }

        public IAppListItemList AppList
        {
            get { return icloudApps; }
        }

        public IAppItemList Applications
        {
            get
            {
                // Throws on every access, so callers must not read Applications for an iCloud
                // device.
                throw new NotSupportedException();
            }
        }
        /// <summary>
        /// iCloud不支持安装应用、不支持应用压缩包
        /// </summary>
        public bool IsAllowUnMarketInstall
        {
            get { return false; }
        }

        public string[] SupportFileExtensions
        {
            get { return null; }
        }

        /// <summary>
        /// 不支持应用压缩包
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        /// <summary>
        /// iCloud不存在app导出导入
        /// </summary>
        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Deleteable; }
        }
    }
}
