using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Base.SMS;

namespace ZALRELIN.Device.iCloudBackup
{
    internal static partial class SMSUtils
    {
        public const string UploadMediaMobileRoot = "/../";

        public const string UPLOADSMSDBPATH = "/../Library/SMS/sms.db";
        public const string UPLOADSMSDBSHMPATH = "/../Library/SMS/sms.db-shm";
        public const string UPLOADSMSDBWALPATH = "/../Library/SMS/sms.db-wal";
        public const string UPLOADSMSALERTPATH= "/../Library/SMS/EmergencyAlerts/PriorAlerts.plist";

        private const string SMSDB_FILENAME = "sms.db";

        private const string previewLeft = "-preview-left.jpg";
        private const string previewRight = "-preview-right.jpg";

        private const string preview2xLeft = "-preview_v2-l@2x~iphone.png";
        private const string preview2xRight = "-preview_v2-r@2x~iphone.png";

        private const string preview1xExtension = "jpg";
        private const string preview2xExtension = "png";

        private static Dictionary<string, string> cultrueDic;

        static SMSUtils()
        {
            cultrueDic = new Dictionary<string, string>();
            cultrueDic.Add("US", "+1");
            cultrueDic.Add("AU", "+61");
            cultrueDic.Add("DE", "+49");
            cultrueDic.Add("IT", "+39");
            cultrueDic.Add("GB", "+44");
            cultrueDic.Add("IN", "+91");
            cultrueDic.Add("SA", "+966");
            cultrueDic.Add("JP", "+81");
            cultrueDic.Add("CA", "+1");
            cultrueDic.Add("FR", "+33");
            cultrueDic.Add("CH", "+41");
            cultrueDic.Add("SG", "+65");
            cultrueDic.Add("IL", "+972");
            cultrueDic.Add("BR", "+55");
            cultrueDic.Add("NL", "+31");
            cultrueDic.Add("AT", "+43");
            cultrueDic.Add("HK", "+852");
            cultrueDic.Add("NO", "+47");
            cultrueDic.Add("ES", "+34");
            cultrueDic.Add("IE", "+353");
            cultrueDic.Add("DK", "+45");
            cultrueDic.Add("LB", "+961");
            cultrueDic.Add("MY", "+60");
            cultrueDic.Add("KW", "+965");
            cultrueDic.Add("BE", "+32");
            cultrueDic.Add("CN", "+86");
            cultrueDic.Add("PT", "+351");
            cultrueDic.Add("PL", "+48");
            cultrueDic.Add("KR", "+82");
        }
        public static ISMSDB GetSMSDB(IIOSBackupStorage backupInfo, bool needCreate)
        {
            return SMSDB6.Create(backupInfo, needCreate);
        }

        public static string RootPathToMobilePath(string path)
        {
            if (path.StartsWith("/var/mobile/", StringComparison.InvariantCultureIgnoreCase))
            {
                return UnixPath.Combine(UploadMediaMobileRoot, path.Substring("/var/mobile/".Length));
            }

            return path;
        }

        public static bool DevicePathToLocalPath(string localRootPath, string dbPath, out string localPath,out string extension)
        {
            localPath = "";
            extension = "";
            
            try
            {
                string origRelativePath = dbPath; //relative path (~/var/mobile/Media/...) we got from sms.db
                if (string.IsNullOrEmpty(dbPath))
                {
                    return false;
                }

                //remove useless "/var/mobile" part
                string domainRelativePath = "MediaDomain-" +
                dbPath.Replace("~/var/mobile/", string.Empty).Replace("/var/mobile/", string.Empty).Replace("~/", string.Empty);

                string hashVal = HashHelper.ComputeSHA1(domainRelativePath, System.Text.Encoding.UTF8, false);
                string[] paths = Directory.GetDirectories(localRootPath);

                int iTotal = paths.Length;

                string path = string.Empty;

                for (int i = iTotal - 1; i >= 0; i--)
                {
                    path = Path.Combine(Path.Combine(localRootPath, i.ToString()), hashVal);

                    if (System.IO.File.Exists(path))
                    {
                        break;
                    }

                    path = string.Empty;
                }

                if (string.IsNullOrEmpty(path))
                {
                    Loger.Warn(new string[] { "<iCloud_SMS> Attachment NOT Find:", origRelativePath, ",", hashVal });
                    return false;
                }

                localPath = path;

                extension = Path.GetExtension(dbPath).TrimStart(new char[] { '.' });
                return true;
            }
            catch
            {
            }

            return false;
        }
        
        public static string ActionCultureNum(string cultrue, string number, bool needShortNum)
        {
            string num = number;
            if (string.IsNullOrEmpty(num) || !SMSUtils.cultrueDic.ContainsKey(cultrue.ToUpper()) || !Regex.IsMatch(num, "^[0-9]*$"))
            {
                return num;
            }

            string CountryNumber = SMSUtils.cultrueDic[cultrue.ToUpper()];

            if (needShortNum)
            {
                if (!num.StartsWith(CountryNumber))
                {
                    num = CountryNumber + num;
                }
            }
            else
            {
                if (num.StartsWith(CountryNumber))
                {
                    num = number.Substring(CountryNumber.Length);
                }
            }

            return num;
        }
    }
}
