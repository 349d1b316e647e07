namespace System.IO
{
    /// <summary>
    /// Path functions for device paths, which always use '/'.
    /// Only declared here: the callers that use it bare also import ZALRELIN.Common, so a second
    /// declaration there would make the name ambiguous.
    /// </summary>
    public static class UnixPath
    {
        public static string Combine(params string[] paths)
        {
            string result = string.Empty;
            foreach (string path in paths)
            {
                if (path.StartsWith("/") || result.Length == 0)
                {
                    result = path;
                }
                else
                {
                    result = result.TrimEnd('/') + "/" + path;
                }
            }
            return result;
        }

        public static string GetFileName(string path)
        {
            return path.Substring(path.LastIndexOf('/') + 1);
        }

        public static string GetExtension(string path)
        {
            string name = GetFileName(path);
            int index = name.LastIndexOf('.');
            return index < 0 ? string.Empty : name.Substring(index);
        }

        public static string GetExtensionWithoutDot(string path)
        {
            return GetExtension(path).TrimStart('.');
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            string name = GetFileName(path);
            return name.Substring(0, name.Length - GetExtension(name).Length);
        }

        public static string ChangeExtension(string path, string extension)
        {
            return path.Substring(0, path.Length - GetExtension(path).Length) + extension;
        }
    }
}
