using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Writes the log to System.Diagnostics.Trace; each message is its parts joined.
    /// </summary>
    public static class Loger
    {
        public static bool Contain(LogLevel level)
        {
            return true;
        }

        public static void Trace(params object[] message)
        {
            Log("Trace", message);
        }

        public static void Info(params object[] message)
        {
            Log("Info", message);
        }

        public static void Warn(params object[] message)
        {
            Log("Warn", message);
        }

        public static void Error(params object[] message)
        {
            Log("Error", message);
        }

        public static void Write(params object[] message)
        {
            Log("Error", message);
        }

        public static void WriteLine(params object[] message)
        {
            Log("Info", message);
        }

        public static void WriteLine(string message, LogLevel level)
        {
            Log(level.ToString(), message);
        }

        private static void Log(string category, params object[] message)
        {
            System.Diagnostics.Trace.WriteLine(string.Concat(message), category);
        }
    }
}
