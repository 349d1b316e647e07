using System.IO;

namespace ZALRELIN.Common
{
    public static class FileUtils
    {
        /// <summary>
        /// Deletes the file; a file that is missing or cannot be deleted is left as it is.
        /// </summary>
        public static void SafeDeleteFile(string fileName)
        {
            try
            {
                File.Delete(fileName);
            }
            catch (IOException)
            {
            }
        }
    }
}

// Imported by PhotoDB.cs and DBAttachmentRecord.cs; holds nothing the library needs.
namespace ZALRELIN.Common.IO
{
}
