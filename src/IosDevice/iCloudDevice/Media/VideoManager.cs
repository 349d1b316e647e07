/*
 * Exposes the camera-roll videos of an iCloud backup as the items of one camera folder. Loading
 * clears the folders, runs the photo manager's load task inside the current task, and then adds a
 * Video for each camera video record whose file exists locally. Saving writes nothing and reports
 * success. The video count, capabilities, encode parameters and supported extensions come from the
 * folder list and from fixed values.
 */
using MobileAsyncTasks;
using System.Collections.Generic;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 视频管理器
    /// </summary>
    class VideoManager : ReadWriteSync, IVideoManager
    {
        iCloudDevice device;
        const string domainName = "CameraRollDomain";
        VideoFolderList folders;
        public VideoManager(iCloudDevice device)
        {
            this.device = device;
            this.folders = new VideoFolderList(this);
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            // Saving has nothing to write and simply reports success.
            return true;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // The folders are cleared first so that loading again does not duplicate items.
            folders.ListClear();
            // CameraVideos is read only after the photo manager has loaded, so its load task runs
            // inside this task first.
            task.ExecuteTask(device.PhotoManager.GetLoadTask(null, null));
            foreach (IOSPhotoRecord record in device.PhotoManager.CameraVideos)
            {
                if (!System.IO.File.Exists(record.path)) continue;   // not in the backup (optimised storage)
                // CameraFolder is first read on the first record that exists on disk. If no record
                // passes the check, no folder is created and the list stays empty.
                Video video = new Video(folders.CameraFolder, record.id, record.path, record.filename, MediaCategoryType.CameraVideo);
                video.Title = record.title;
                // ListAdd stores each loaded video under its record id, without using VideoList's
                // id counter.
                folders.CameraFolder.Items.ListAdd(video);
            }
          
          
            return true;
        }

        protected override bool OnClear(AsyncTask task, object userState)
        {
            folders.ListClear();
          
          
            return true;
        }

        public iCloudDevice Device
        {
            get { return device; }
        }

        public IVideoFolderList Folders
        {
            get { return folders; }
        }

        private static string[] supportFileExtensions = new string[]{"*","mov", "mp4",
          "m4v"};

   

        public int VideoCount
        {
            get
            {
                // Adds up the item counts of all folders; with no folders loaded the count is 0.
                int count = 0;
                foreach (IVideoFolder folder in folders)
                {
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        public IFavoriteFolders FavoriteFolders
        {
            // No favourite folders are offered; callers get null.
            get { return null; }
        }

        public string[] SupportFileExtensions
        {
            get
            {
                return supportFileExtensions;
            }
        }

        public Conversion.IEncodeParams EncodeParams
        {
            get
            {
                // The encode parameters are built again on every access from the device's screen
                // size.
                return Conversion.EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.All);
            }
        }

        public Base.MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Get | MediaCapacitability.Put | MediaCapacitability.Delete; }
        }

        private List<string> supportExt = new List<string>() { "mov", "mp4", "m4v" };
    }
}
