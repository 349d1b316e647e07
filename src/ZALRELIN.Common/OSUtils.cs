namespace ZALRELIN.Common
{
    /// <summary>
    /// The system the program runs on.
    /// </summary>
    public static class OSUtils
    {
        /// <summary>
        /// This library runs on .NET Framework or Mono, never on Android.
        /// </summary>
        public static bool IsAndroid
        {
            get { return false; }
        }
    }
}
