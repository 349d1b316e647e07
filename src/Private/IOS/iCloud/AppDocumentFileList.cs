/*
 * List of one app's document files. AddFile creates a file that uses the given name as both its
 * device path and its local path. Find returns the first file whose Path matches exactly (ordinal,
 * case-sensitive), or null.
 */
using System;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppDocumentFileList : DataItemList<AppDocumentFile, IAppDocumentFile>, IAppDocumentFileList
    {
        AppDocumentItem owner;
        public AppDocumentFileList(AppDocumentItem owner)
        {
            this.owner = owner;
        }

        #region IAppDocumentFileList Members

        public IAppDocumentFile AddFile(string fileName)
        {
            var file = new AppDocumentFile(owner, fileName, fileName);
            Add(file);
            return file;
        }

        public IAppDocumentFile Find(string path)
        {
            foreach (IAppDocumentFile item in this)
            {
                if (string.Equals(item.Path, path))
                {
                    return item;
                }
            }

            return null;
        }
        #endregion
    }
}
