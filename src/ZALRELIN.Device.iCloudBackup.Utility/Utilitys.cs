using System;

namespace ZALRELIN.Device.iCloudBackup.Utility
{
    static class Utilitys
    {
        /// <summary>
        /// The volume whose root holds the path.
        /// </summary>
        public static StoreMedium GetStoreMedium(IStorageSpaceInfos storages, string path)
        {
            if (!string.IsNullOrEmpty(storages.ExternalCard.RootPath) && path.StartsWith(storages.ExternalCard.RootPath))
            {
                return StoreMedium.ExternalCard;
            }
            if (!string.IsNullOrEmpty(storages.Card.RootPath) && path.StartsWith(storages.Card.RootPath))
            {
                return StoreMedium.Card;
            }
            return StoreMedium.Phone;
        }

        public static string PathCombile(string path1, string path2)
        {
            return path1.TrimEnd('/') + "/" + path2.TrimStart('/');
        }

        public static string PathRepaceDirectorySeperatorChars(string path)
        {
            return path.Replace('\\', '/');
        }
    }
}
