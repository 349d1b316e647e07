using System;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Base
{
    public interface IAppListItem : IDataItem
    {
        string Id { get; }
        string Name { get; }
        string Version { get; }
    }

    public interface IAppListItemList : IMobileReadSync
    {
    }

    public interface IAppItemList
    {
    }

    public interface IAppListManager
    {
        IAppListItemList AppList { get; }
    }

    public interface IAppDocumentFile : IFileMedia
    {
        IAppDocumentItem Owner { get; }
    }

    public interface IAppDocumentFileList
    {
        int Count { get; }
    }

    public interface IAppDocumentItem
    {
        string AppId { get; }
        IAppDocumentFileList Documents { get; }
    }

    public interface IAppDocumentList : IMobileReadSync
    {
    }

    public interface IAppDocumentManager
    {
        IAppDocumentList Apps { get; }
    }

    /// <summary>
    /// A third-party app that has documents in the backup.
    /// </summary>
    public class BaseAppDocRecord : DataRecord
    {
        public string appid;
        public string appname;
        public string sandboxName;
        public string rootpath;
    }

    /// <summary>
    /// One document or media file of an app.
    /// </summary>
    public class BaseAppDocumentFileRecord : DataRecord
    {
        public string Title;
        public string FileName;
        public string Path;
        public string Extension;
        public string MimeType;
        public MediaType MediaType;
        public StoreMedium StoreMedium;
        public long FileSize;
        public DateTime AddedTime;
        public DateTime ModifiedTime;
    }

    public static class MediaTypeHelper
    {
        private static readonly string[] images = { "heic", "heif", "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff", "cr2", "nef", "arw" };
        private static readonly string[] videos = { "mov", "mp4", "m4v", "3gp" };
        private static readonly string[] audios = { "m4a", "m4r", "mp3", "amr", "caf", "wav", "aac" };

        /// <summary>
        /// Pictures, videos and sounds by their extension (without dot); anything else is Text.
        /// </summary>
        public static MediaType MediaTypeByExtension(string extension)
        {
            Predicate<string> match = delegate(string e) { return string.Equals(e, extension, StringComparison.OrdinalIgnoreCase); };
            if (Array.Exists(images, match))
            {
                return MediaType.Image;
            }
            if (Array.Exists(videos, match))
            {
                return MediaType.Video;
            }
            return Array.Exists(audios, match) ? MediaType.Audio : MediaType.Text;
        }
    }
}
