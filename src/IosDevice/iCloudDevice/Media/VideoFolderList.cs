/*
 * Keeps the manager's video folders and gives each new folder the next id from a private counter.
 * Paths are normalised before they are stored or compared. Lookups scan the list by path or by
 * category. CameraFolder returns the folder of the Camera category, creating it under the card
 * root's DCIM directory when none exists.
 */
using System;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 文件夹列表
    /// </summary>
    class VideoFolderList : ZALRELIN.Device.Base.DataItemList<VideoFolder, IVideoFolder>, IVideoFolderList
    {
        VideoManager owner;

        /// <summary>
        /// 上一次分配的Id
        /// </summary>
        long maxId;

        public VideoFolderList(VideoManager owner)
        {
            this.owner = owner;
            
        }

        public VideoFolder Add(string path, ZALRELIN.Device.Base.MediaFolderCategory category)
        {
            // Separators are normalised before the folder is created, so the stored path has the
            // same form that Find compares against.
            path = Utility.Utilitys.PathRepaceDirectorySeperatorChars(path);
            // maxId starts at 0, so the first folder gets id 1 and the next gets 2; the counter
            // only goes up, so ids are not reused.
            VideoFolder item = new VideoFolder(owner, ++maxId, path, category);
            Add(item);
            return item;
        }

        public IVideoFolder Find(string path)
        {
            // The leading slash is trimmed and case is ignored, so a query of '/Media/DCIM'
            // matches a folder stored as 'media/dcim'.
            path = Utility.Utilitys.PathRepaceDirectorySeperatorChars(path).TrimStart('/');
            foreach (IVideoFolder folder in this)
            {
                if (string.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
                    return folder;
            }
            // Null means no folder has that path.
            return null;
        }

        public VideoFolder CameraFolder
        {
            get
            {
                // The first folder with the Camera category is returned; a folder is created only
                // when none exists.
                foreach (VideoFolder folder in this)
                {
                    if (folder.Category == ZALRELIN.Device.Base.MediaFolderCategory.Camera)
                        return folder;
                }
                VideoFolder cameraFolder = new VideoFolder(owner, ++maxId, Utility.Utilitys.PathCombile(owner.Device.StorageInfos.Card.RootPath,"DCIM"),
                    ZALRELIN.Device.Base.MediaFolderCategory.Camera);
                // The new folder is added with ListAdd and then accepted at once, so it is in the
                // unchanged state when it is returned.
                ListAdd(cameraFolder);
                cameraFolder.AcceptChanges();
                return cameraFolder;
            }
        }

        IVideoFolder IVideoFolderList.CameraFolder
        {
            get { return CameraFolder; }
        }

        public VideoFolder Find(ZALRELIN.Device.Base.MediaFolderCategory id)
        {
            foreach (VideoFolder folder in this)
            {
                // Returns the first folder of the given category, or null; unlike CameraFolder, it
                // never creates one.
                if (folder.Category == id)
                    return folder;
            }
            return null;
        }

        IVideoFolder IVideoFolderList.Add(string path, ZALRELIN.Device.Base.MediaFolderCategory category)
        {
            return Add(path, category);
        }
    }
}
