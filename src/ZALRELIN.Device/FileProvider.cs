using System;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device
{
    public enum FileStreamAccess
    {
        Read,
        Write,
        ReadWrite
    }

    /// <summary>
    /// A file that can be read.
    /// </summary>
    public interface IFileProvider
    {
        bool Exists { get; }
        string FullName { get; }
        long Length { get; }
        Stream OpenRead(FileOptions options);
    }

    /// <summary>
    /// A file that can be written: Create makes it anew.
    /// </summary>
    public interface IFileConsumer
    {
        Stream Create(FileOptions options);
    }

    public interface IMutableDirectoryInfo
    {
        FileProvider GetFile(string name);
    }

    /// <summary>
    /// A local file as source or destination of a copy.
    /// </summary>
    public class FileProvider : MutableFileInfo, IFileConsumer
    {
        public FileProvider(string fileName)
            : base(fileName)
        {
        }

        public Stream Create(FileOptions options)
        {
            return new FileStream(FullName, FileMode.Create, FileAccess.Write, FileShare.None, 4096, options);
        }
    }
}
