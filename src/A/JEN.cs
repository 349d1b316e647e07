using System;

namespace A
{
    internal static class JEN
    {
        /// <summary>True on Windows.</summary>
        public static bool LL
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }
    }
}
