using System;

namespace ZALRELIN.Device.Base
{
    [Flags]
    public enum MediaCapacitability
    {
        Default = 0,
        Get = 0x1,
        Readable = Get,
        Exportable = Get,
        Put = 0x2,
        Importable = Put,
        Delete = 0x4,
        Deleteable = Delete,
        AssociateMediaFolder = 0x8,
        SupportFolder = 0x10,
        SupportPhoto = 0x20,
        SupportVideo = 0x40,
        Video = SupportVideo,
        SupportFavorite = 0x80,
        SupportThumbnail = 0x100,
        Audio = 0x200,
        Recording = 0x400
    }

    public interface IMediaCapacitability
    {
        MediaCapacitability Capacitabilities { get; }
    }

    public enum MediaFolderCategory
    {
        Camera,
        CameraRoll = Camera,
        Screenshot,
        Video,
        Favorite,
        LocalPhotoLibrary,
        User = LocalPhotoLibrary,
        Media,
        Note,
        SharedStream,
        MyStream,
        Virtual
    }
}
