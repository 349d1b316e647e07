using System;
using System.IO;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class MutableDirectoryInfo : IMutableDirectoryInfo
    {
        private DirectoryInfo info;

        public MutableDirectoryInfo(string path)
        {
            info = new DirectoryInfo(path);
        }

        public string FullName
        {
            get { return info.FullName; }
        }

        public string Name
        {
            get { return info.Name; }
        }

        public bool Exists
        {
            get { return info.Exists; }
        }

        public virtual long Length
        {
            get
            {
                long length = 0;
                foreach (var file in info.GetFiles("*", SearchOption.AllDirectories))
                {
                    length += file.Length;
                }
                return length;
            }
        }

        public void Refresh()
        {
            info.Refresh();
        }

        /// <summary>
        /// Sub folders, shortest name first, so that the snapshot folders "0", "1", ... "10" come oldest first.
        /// </summary>
        public MutableDirectoryInfo[] GetDirectories(string searchPattern)
        {
            var dirs = info.GetDirectories(searchPattern);
            Array.Sort(dirs, (a, b) => a.Name.Length != b.Name.Length ? a.Name.Length - b.Name.Length : string.CompareOrdinal(a.Name, b.Name));
            return Array.ConvertAll(dirs, d => new MutableDirectoryInfo(d.FullName));
        }

        public FileProvider GetFile(string name)
        {
            return new FileProvider(Path.Combine(FullName, name));
        }
    }

    static class IDirectoryInfoHelper
    {
        public static int GetDirCount(MutableDirectoryInfo dir)
        {
            return dir.GetDirectories("*").Length;
        }
    }
}
