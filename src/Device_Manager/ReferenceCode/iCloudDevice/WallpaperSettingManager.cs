/*
 * Exposes a backup's home screen and lock screen wallpapers as a list. Load starts a task that
 * clears the list and finds two backup files by fixed identifiers. The task hashes each file with
 * MD5 to test it against the preset blacklist, substitutes one file for the other when one is
 * missing, and then adds the Lock entry before the Home entry. Saving the manager throws.
 * Wallpaper items read their file through FileMediaHelper, while their Save and Put return null.
 */
using System;
using System.IO;

using ZALRELIN.Common;
using ZALRELIN.Common.Win32;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class WallpaperSettingManager : IWallpaperSetting, IMobileResManager
    {
        /// <summary>
        /// The device supplies the backup directory in which the wallpaper files are looked up.
        /// </summary>
        private iCloudDevice device;
        private SyncState syncState;
        /// <summary>
        /// Incremented once for each load that adds wallpapers; a load that finds neither file
        /// leaves it unchanged.
        /// </summary>
        private int syncVersion;
        private WallpaperList wallpapers;

        internal WallpaperSettingManager(iCloudDevice device)
        {
            this.device = device;
            this.wallpapers = new WallpaperList(this);
        }

        #region IMobileSync
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // The task runs OnLoadWorker and is started before it is returned to the caller.
            AsyncTask task = new AsyncTask(OnLoadWorker, true,
                callback, userState);
                    task.Start();
            return task;
        }

        private bool OnLoadWorker(AsyncTask task, object userState)
        {
            // The list is cleared first, so a reload never keeps entries from an earlier load.
            wallpapers.ListClear();
            syncState = SyncState.Changing;

            // The md5 variable is reused for both files; it is only logged and tested, never
            // stored.
            string md5 = string.Empty;
            bool isHomePreset = false;
            string homeFile = device.BackupDirectoryInfo.GetBackupFilePath("b97b0c3bc8a6bb221d0849b450fbd92b5d06a301");
            if (!File.Exists(homeFile))
            {
                Loger.Info("<iCloud_Wallpaper> HomeWallpaper not exist." + homeFile);
            }
            else
            {
                // A hash that matches the preset blacklist marks the entry as a System wallpaper
                // rather than a User one.
                md5 = HashHelper.ComputeFileMD5(homeFile, false);
                if (WallpaperBlacklist.IsPresetWallpaper(md5))
                {
                    Loger.Info("<iCloud_Wallpaper> HomeWallpaper b97b0c3bc8a6bb221d0849b450fbd92b5d06a301 is system file.");
                    isHomePreset = true;
                }
                Loger.Warn(string.Format("<iCloud_Wallpaper> HomeBackground,{0}", md5));
            }
            bool isLockPreset = false;
            string lockFile = device.BackupDirectoryInfo.GetBackupFilePath("86736007d0166a18c646c567279b75093fc066fe");
            if (!File.Exists(lockFile))
            {
                Loger.Info("<iCloud_Wallpaper> LockWallpaper not exist." + lockFile);
            }
            else
            {
                md5 = HashHelper.ComputeFileMD5(lockFile,false);
                if (WallpaperBlacklist.IsPresetWallpaper(md5))
                {
                    Loger.Info("<iCloud_Wallpaper> LockWallpaper 86736007d0166a18c646c567279b75093fc066fe is system file.");
                    isLockPreset = true;
                }
                Loger.Warn(string.Format("<iCloud_Wallpaper> LockBackground,{0}", md5));
            }
            // If one file is missing, it borrows the other's path and preset flag. For example, if
            // home is missing and lock is present, both entries point to the lock file and use the
            // lock file's flag. If both are missing, both paths end up as the missing lock path.
            if (!File.Exists(homeFile) || !File.Exists(lockFile))
            {
                if (!File.Exists(homeFile))
                {
                    homeFile = lockFile;
                    isHomePreset = isLockPreset;
                }
                if (!File.Exists(lockFile))
                {
                    lockFile = homeFile;
                    isLockPreset = isHomePreset;
                }
            }
            // This is reached only when both files are missing. The state becomes Changed and the
            // method returns true with an empty list, without incrementing syncVersion.
            if (!File.Exists(lockFile))
            {
                syncState = SyncState.Changed;
                return true;
            }
            // Lock is added before Home, so the list order is always Lock, then Home.
            Wallpaper lockWallpaper = new Wallpaper(this,new MutableFileInfo(lockFile), WallpaperType.Lock);
            lockWallpaper.Title = "Lock Screen";
            lockWallpaper.FileName = "LockBackground.cpbitmap";
            lockWallpaper.Kind = isLockPreset ? WallpaperKind.System : WallpaperKind.User;
            this.wallpapers.ListAdd(lockWallpaper);
            // Accepting each entry marks it as the unchanged baseline.
            lockWallpaper.AcceptChanges();
            Wallpaper homeWallpaper = new Wallpaper(this,new MutableFileInfo(homeFile), WallpaperType.Home);
            homeWallpaper.Title = "Home Screen";
            homeWallpaper.FileName = "HomeBackground.cpbitmap";
            homeWallpaper.Kind = isHomePreset ? WallpaperKind.System : WallpaperKind.User;
            this.wallpapers.ListAdd(homeWallpaper);
            homeWallpaper.AcceptChanges();
            
            syncState = SyncState.Changed;
            syncVersion++;
            // Always true at this point, because syncState was set to Changed just above.
            return this.syncState == SyncState.Changed;
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // Saving the manager always throws NotSupportedException.
            throw new NotSupportedException();
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }
        #endregion

        #region IReadWriteSupportMobileSync 成员

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Mine; }
        }
        #endregion
        #region ISyncVersion 成员

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        #endregion

        /// <summary>
        /// Returns the live list object that the load worker fills.
        /// </summary>
        public IWallpaperList Items
        {
            get { return this.wallpapers; }
        }

    }
    /// <summary>
    /// Typed list of Wallpaper items, exposed through IWallpaperList.
    /// </summary>
    internal class WallpaperList : DataItemList<Wallpaper, IWallpaper>, IWallpaperList
    {
        private WallpaperSettingManager owner;

        public WallpaperList(WallpaperSettingManager owner)
            : base()
        {
            this.owner = owner;
        }
         /// <summary>
         /// Explicit interface member that creates a Wallpaper from a path and category and adds it
         /// through Add. It does not use ListAdd or AcceptChanges, so the item is not marked as
         /// unchanged.
         /// </summary>
         IWallpaper IWallpaperList.Add(string destFilePath, WallpaperType category)
        {
            Wallpaper wallpaper = new Wallpaper(this.owner, destFilePath, category);
            this.Add(wallpaper);
            return wallpaper;
        }
    }
    /// <summary>
    /// Wallpaper entry built on BaseWallpaper. Its reads go through a new FileMediaHelper on Path,
    /// and its Save and Put return null instead of a task.
    /// </summary>
    internal class Wallpaper : BaseWallpaper
    {
        public Wallpaper(WallpaperSettingManager owner,IFileInfo fileInfo,WallpaperType type)
            : base(fileInfo, type)
        { }

        public Wallpaper(WallpaperSettingManager owner, string fileName, WallpaperType type)
            : base(fileName, type) { }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            // Each call creates a new FileMediaHelper for Path and returns the stream it opens.
            FileMediaHelper fileInfo = new FileMediaHelper(this.Path);
            return fileInfo.Open(mode, options);
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            // Hands the file at Path to the storage consumer through FileMediaHelper.Get and
            // returns that task.
            FileMediaHelper fileInfo = new FileMediaHelper(this.Path);
            return fileInfo.Get(storage, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
    }
}
