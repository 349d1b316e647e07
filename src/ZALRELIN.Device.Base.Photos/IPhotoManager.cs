using System.Collections;

namespace ZALRELIN.Device.Base.Photos
{
    public interface IPhotoDB
    {
    }

    public interface IPhoto : IObjectIdKeyDataItem, IThumbnailMedia
    {
    }

    public interface IIOSPhoto : IPhoto
    {
        string CloudGuid { get; }
    }

    public interface IPhotoList : IEnumerable
    {
        IPhoto Find(object id);
    }

    public interface IPhotoFolder : IObjectIdKeyDataItem
    {
        IPhotoList Items { get; }
    }

    public interface IBaseIOSPhotoFolder
    {
    }

    public interface IPhotoFolderList
    {
        IPhotoFolder CameraFolder { get; }
        IPhotoFolder Find(string path);
    }

    public interface IPhotoManager
    {
        IPhotoFolderList Folders { get; }
    }

    public interface IFavoriteItem : IObjectIdKeyDataItem
    {
        object FolderId { get; }
        object MediaId { get; }
    }

    public interface IFavoriteItems
    {
        IFavoriteItem Add(object folderId, object photoId);
        IFavoriteItem FindById(object id);
        bool RemoveById(object id);
    }

    public interface IFavoriteFolder : IObjectIdKeyDataItem
    {
        object DefaultFolderId { get; }
        object CoverMediaId { get; set; }
        IFavoriteItems Items { get; }
    }

    public interface IBaseIOSFavoriteFolder
    {
    }

    public interface IFavoriteFolders
    {
        IFavoriteFolder Find(object id);
    }

    public interface IFavoriteManager
    {
        IFavoriteFolders FavoriteFolders { get; }
    }
}
