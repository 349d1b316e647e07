/*
 * Holds the videos of one folder and creates entries for files added to it. A new video gets an id
 * one above the largest id in the list. Each addition or removal marks the owning folder as
 * modified if the folder is still unchanged.
 */
using System;
using System.IO;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 文件列表
    /// </summary>
    class VideoList : ObjectKeyMediaList<Video, IVideo>, IVideoList
    {
        VideoFolder folder;

        /// <summary>
        /// 上一次分配的Id
        /// </summary>
        long maxId;

        public VideoList(VideoFolder folder)
        {
            this.folder = folder;
        }

        public IVideo Add(string destFileName)
        {
            return Add(destFileName, MediaCategoryType.Video);
        }

        public IVideo Add(string destFileName, MediaCategoryType category)
        {
            // The destination name is joined to the folder path; the new Video reads its creation
            // time from this full path.
            string fullName = Utility.Utilitys.PathCombile(folder.Path, destFileName);

            // maxId is worked out again from the items on every add, because loaded videos enter
            // through ListAdd with their own ids and never touch this counter. For example, items
            // with ids 5 and 9 give the new video id 10.
            foreach (Video existing in this)
            {
                if (existing.Record.Id > maxId)
                {
                    maxId = existing.Record.Id;
                }
            }

            IVideo item = new Video(folder, ++maxId, fullName, "", category);
            ((Video)item).StoreMedium = folder.StoreMedium;

            Add((Video)item);
            return item;
        }


        protected override void OnItemChanged(DataItemChangeEventArgs e)
        {
            base.OnItemChanged(e);

            switch (e.Action)
            {
                case DataItemAction.ItemAdded:
                case DataItemAction.ItemRemoved:
                case DataItemAction.ListAdd:
                    // Only an Unchanged folder is switched to Modified, so a folder that is
                    // already added or modified keeps its state.
                    if (folder.ItemState == DataItemState.Unchanged)
                    {
                        folder.SetModified();
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
