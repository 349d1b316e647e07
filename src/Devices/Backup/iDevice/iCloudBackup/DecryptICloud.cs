/*
 * Decrypts a scanned backup folder into a target folder in one of two ways: by running a bundled
 * command-line executable and returning its exit code, or by calling the native library's
 * SetFolderPath with a progress callback. A third call passes a list file to the native library,
 * which reports entries through a callback. Each path traces its start, its input and its result.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using System.Diagnostics;
using System.IO;
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackup
{
    class DecryptICloud
    {
        /// <summary>
        /// The native code calls this delegate with the decrypted size so far and the total size.
        /// </summary>
        public delegate int DecryptCallbackHandle(long llDecryptedSize, long llToltalSize, IntPtr pUserData);
        /// <summary>
        /// Both path strings are converted by the custom marshaler named in the attribute, not by
        /// the default ANSI conversion.
        /// </summary>
        [DllImport("DFDSAttach.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int SetFolderPath([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ZALRELIN.Common.UTF8Marshaler, Utilities, Version=3.0.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] string pchSrcFile, [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ZALRELIN.Common.UTF8Marshaler, Utilities, Version=3.0.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] string pchDestFile, DecryptCallbackHandle pcb);
        /// <summary>
        /// The native GetPBItems calls this callback with three strings: a hash, a file path and a
        /// domain.
        /// </summary>
        public delegate int GetPBItemsCallback(string hashCode, string filePath, string domain);
        [DllImport("DFDSAttach.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int GetPBItems([MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "ZALRELIN.Common.UTF8Marshaler, Utilities, Version=3.0.0.0, Culture=neutral, PublicKeyToken=a0a98582c8d3e9fb")] string pchListFilePath, GetPBItemsCallback pcallbackPBitems);

        public DecryptICloud()
        {
        }

        // Use the DFDSAttach tool to decrypt data
        public int iCloudSetFolderPath(string strScanPath, string strDecrptPath)
        {
            // The executable path comes from two levels above the entry assembly's file. For
            // example, /X/Contents/MacOS/Tool.exe gives /X/Contents, and then
            // /X/Contents/MonoBundle/DFDSAttach.
            string pluginFolder = Path.GetDirectoryName(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location));
            string cmdPath = PathUtils.Combine(pluginFolder, "MonoBundle", "DFDSAttach");
            
            Process p = new Process();
            p.EnableRaisingEvents = false;
            p.StartInfo.FileName = cmdPath;
            // Each path is escaped before it is wrapped in quotes, so quotes and trailing
            // backslashes inside a path survive argument parsing.
            p.StartInfo.Arguments = string.Format("-d \"{0}\" \"{1}\"", EscapeArgument(strScanPath), EscapeArgument(strDecrptPath));
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.UseShellExecute = false;
            p.Start();
            // Standard output is read to the end before WaitForExit. If the child filled the
            // redirected pipe while the parent was blocked waiting, both would stall.
            string retData = p.StandardOutput.ReadToEnd();
            Trace.WriteLine("DFDSAttach retData = " + retData);
            p.WaitForExit();
            // The caller receives only the exit code. The captured output goes only to the trace.
            int exitCode = p.ExitCode;
            p.Close();
            return exitCode;
        }

        /// <summary>
        /// Backslashes are counted and held back until the next character shows how they must be
        /// written. A quote gets 2n+1 backslashes in front of it, and any other character gets the
        /// n backslashes unchanged. For example, a\"b becomes a\\\"b, and C:\dir\ becomes C:\dir\\
        /// so that the closing quote the caller adds is not escaped.
        /// </summary>
        private static string EscapeArgument(string value)
        {
            // Null and empty values are returned unchanged. The caller still wraps them in quotes,
            // so both reach the executable as an empty argument.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            StringBuilder sb = new StringBuilder();
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                backslashes = 0;
                sb.Append(c);
            }
            // Trailing backslashes are doubled because a quote always follows them in the
            // formatted command line.
            sb.Append('\\', backslashes * 2);
            return sb.ToString();
        }

        // Use DFDSAttach.dll to Decrypt data
        public int iCloudSetFolderPath(string strScanPath, string strDecrptPath, DecryptCallbackHandle decryptCallbackHandle)
        {
            Trace.WriteLine("SetFolderPath inc Start");
            Trace.WriteLine("SetFolderPath inc Path:" + strScanPath);

            // The native status code is returned as is, without interpretation.
            int iRet = SetFolderPath(strScanPath, strDecrptPath, decryptCallbackHandle);
            Trace.WriteLine("SetFolderPath inc End");
            return iRet;
        }

        public int UpdateiCloudFilesName(string listFilePath , GetPBItemsCallback callback)
        {
            Trace.WriteLine("GetPBItems inc Start");
            Trace.WriteLine("GetPBItems inc Path:" + listFilePath);

            // Runs synchronously. The callback runs during this call and receives each entry's
            // strings.
            int iRet = GetPBItems(listFilePath, callback);

            Trace.WriteLine("GetPBItems inc End");
            return iRet;
        }
    }
}
