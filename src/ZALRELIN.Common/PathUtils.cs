using System.IO;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Path functions for local paths.
    /// </summary>
    public static class PathUtils
    {
        public static string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        public static string ReplacePathInvalidChars(string path, char replacement)
        {
            foreach (char c in Path.GetInvalidPathChars())
            {
                path = path.Replace(c, replacement);
            }
            return path;
        }
    }
}
