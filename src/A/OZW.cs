using System;

namespace A
{
    /// <summary>
    /// The folders the package store uses off Windows.
    /// </summary>
    internal static class OZW
    {
        /// <summary>The user's application data folder (root of the MobileSync backups).</summary>
        public static string Z
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData); }
        }

        /// <summary>The program's data folder (of WCMDataPackages).</summary>
        public static string I
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData); }
        }
    }
}
