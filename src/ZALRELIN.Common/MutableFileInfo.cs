using System.IO;
using ZALRELIN.Device;

namespace ZALRELIN.Common
{
    /// <summary>
    /// A local file, looked at afresh on every call.
    /// </summary>
    public class MutableFileInfo : IFileInfo, IFileProvider
    {
        private string fullName;

        public MutableFileInfo(string fileName)
        {
            fullName = fileName;
        }

        public string FullName
        {
            get { return fullName; }
        }

        public bool Exists
        {
            get { return File.Exists(fullName); }
        }

        public long Length
        {
            get { return new FileInfo(fullName).Length; }
        }

        public Stream OpenRead(FileOptions options)
        {
            return new FileStream(fullName, FileMode.Open, FileAccess.Read, FileShare.Read, 4096, options);
        }
    }
}
