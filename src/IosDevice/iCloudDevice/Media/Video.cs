/*
 * Represents one video file in the iCloud backup's camera folder and keeps its metadata in a
 * VideoRecord. A video is built either from an existing record or from an id, a path and a file
 * name. Facts about the file, such as added time and size, are read from the file on disk. File
 * operations use the device FileManager, reached from the folder through its manager to the
 * device.
 */
using System.IO;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Ios设备视频
    /// </summary>
    class Video : PlayableMedia<VideoRecord>, IVideo
    {
        VideoFolder folder;

        public Video(VideoFolder folder, VideoRecord record)
        {
            this.folder = folder;
            this.Record = record;
        }

        /// <summary>
        /// 构造一个新的IOS视频项
        /// </summary>
        /// <param name="folder">IOS文件夹</param>
        /// <param name="fullName">文件夹+文件名</param>
        /// <param name="category">分类</param>
        public Video(VideoFolder folder, long id, string fullName, string fileName, MediaCategoryType category)
            : base(fullName, category)
        {
            this.folder = folder;
            Record.Id = id;
            // The file's creation time on disk becomes the added time, so fullName is expected to
            // name an existing file.
            Record.AddedTime = new FileInfo(fullName).CreationTime;
            this.MediaType = MediaType.Video;

            // A null or empty fileName leaves Record.FileName untouched; VideoList.Add passes an
            // empty string here.
            if (!string.IsNullOrEmpty(fileName))
            {
                Record.FileName = fileName;
            }
        }
     
        public override FileManager FileManager
        {
            get { return folder.Owner.Device.FileManager; }
        }
        public override void Assign(object source)
        {
            base.Assign(source);
            // Resolution is copied only when the source is an IVideo; any other source gets only
            // what the base Assign copies.
            IVideo video = source as IVideo;
            if (video != null)
            {
                Record.Resolution = video.Resolution;
            }
        }

        #region IVideo 成员

        public System.Drawing.Size Resolution
        {
            get {
                return Record.Resolution;
             }
            set { Record.Resolution = value; }
        }
    
        public long Size
        {
            get
            {
                // Size is not stored but read from the file on every access; FileInfo.Length
                // throws FileNotFoundException if no file exists at Record.Path.
                return new FileInfo(Record.Path).Length;
            }
        }

        #endregion

     
    }
}
