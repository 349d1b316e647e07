/*
 * Represents one video folder of the backup, with its own VideoList of items and the storage
 * medium its path lies on. The owning VideoManager supplies the device, whose FileManager and
 * storage information the folder reuses. Accepting changes on the folder also accepts them on its
 * item list.
 */
using System.IO;
using MobileAsyncTasks;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Ios设备视频文件夹
    /// </summary>
    class VideoFolder : MediaFolder<VideoFolderRecord>, IVideoFolder
    {
        VideoManager owner;
        VideoList list;
        StoreMedium storeMedium;
        public VideoFolder(VideoManager owner, long id, string path, ZALRELIN.Device.Base.MediaFolderCategory category)
            : base(path, category)
        {
            this.owner = owner;
            this.list = new VideoList(this);
            Record.Id = id;
            // The storage medium is resolved once, from the path, at construction; VideoList.Add
            // copies this value to each new video instead of resolving it again.
            storeMedium = Utility.Utilitys.GetStoreMedium( owner.Device.StorageInfos, Path);
        }
        public override void AcceptChanges()
        {
            base.AcceptChanges();
            // The item list is accepted together with the folder, so both leave the modified state
            // at the same time.
            list.AcceptChanges();
        }
        public VideoManager Owner
        {
            get { return owner; }
        }

        protected override FileManager FileManager
        {
            get { return owner.Device.FileManager; }
        }

        IVideoList IVideoFolder.Items
        {
            get { return list; }
        }
        public VideoList Items
        {
            get { return list; }
        }
        public object Id
        {
            get { return Record.Id; }
        }

        internal StoreMedium StoreMedium
        {
            get { return this.storeMedium; }
        }
     

        public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
           // Folders give no thumbnail image: the call returns a DummyAsyncTask built with false
           // and the caller's completion handler and state.
           return  new DummyAsyncTask(false, completed, userState);
        }
    }
}
