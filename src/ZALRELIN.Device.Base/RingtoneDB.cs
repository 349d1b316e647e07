using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// The ringtones plist of a backup, as the statistics count it.
    /// </summary>
    public sealed class RingtoneDB : IDisposable
    {
        private string plistPath;

        public RingtoneDB(IIOSBackupStorage backupInfo)
        {
            plistPath = backupInfo.GetBackupFile("5e95bc577c6bbd26b76d23faac9233507f12fc27").FullName;
        }

        public void Dispose()
        {
        }

        public bool Exists
        {
            get { return File.Exists(plistPath); }
        }

        public int GetCount()
        {
            return new List<RingtoneInfo>(RingtoneInfo.FromFile(plistPath)).Count;
        }
    }
}
