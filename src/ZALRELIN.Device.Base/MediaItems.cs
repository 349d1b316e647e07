using System;
using System.Drawing;

namespace ZALRELIN.Device.Base
{
    public enum MediaFolderKind
    {
        MainFolder,
        Standard
    }

    public interface IThumbnailMedia
    {
        IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState);
    }

    public interface IFileMedia
    {
        MediaType MediaType { get; }
        string Extension { get; }
        string Path { get; }
        long Size { get; }
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
    }

    public interface IMedia : IFileMedia
    {
        MediaCategoryType Category { get; }
    }

    public interface IBaseMetaInfo
    {
        string Artist { get; set; }
        string Album { get; set; }
        string Genre { get; set; }
        int Year { get; set; }
    }

    public interface IPlayableMedia : IMedia, IBaseMetaInfo
    {
        double Duration { get; }
    }

    public interface IMediaFolder
    {
    }

    public interface IVideo : IObjectIdKeyDataItem, IPlayableMedia
    {
        Size Resolution { get; }
    }

    public interface IVideoList
    {
        int Count { get; }
    }

    public interface IVideoFolder
    {
        string Path { get; }
        MediaFolderCategory Category { get; }
        IVideoList Items { get; }
    }

    public interface IVideoFolderList
    {
        IVideoFolder CameraFolder { get; }
        IVideoFolder Add(string path, MediaFolderCategory category);
    }

    public interface IVideoManager
    {
    }
}
