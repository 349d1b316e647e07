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

        private static Dictionary<string, string> countryCallingCodes;

        static SMSUtils()
        {
            countryCallingCodes = new Dictionary<string, string>();
            countryCallingCodes.Add("US", "+1");
            countryCallingCodes.Add("AU", "+61");
            countryCallingCodes.Add("DE", "+49");
            countryCallingCodes.Add("IT", "+39");
            countryCallingCodes.Add("GB", "+44");
            countryCallingCodes.Add("IN", "+91");
            countryCallingCodes.Add("SA", "+966");
            countryCallingCodes.Add("JP", "+81");
            countryCallingCodes.Add("CA", "+1");
            countryCallingCodes.Add("FR", "+33");
            countryCallingCodes.Add("CH", "+41");
            countryCallingCodes.Add("SG", "+65");
            countryCallingCodes.Add("IL", "+972");
            countryCallingCodes.Add("BR", "+55");
            countryCallingCodes.Add("NL", "+31");
            countryCallingCodes.Add("AT", "+43");
            countryCallingCodes.Add("HK", "+852");
            countryCallingCodes.Add("NO", "+47");
            countryCallingCodes.Add("ES", "+34");
            countryCallingCodes.Add("IE", "+353");
            countryCallingCodes.Add("DK", "+45");
            countryCallingCodes.Add("LB", "+961");
            countryCallingCodes.Add("MY", "+60");
            countryCallingCodes.Add("KW", "+965");
            countryCallingCodes.Add("BE", "+32");
            countryCallingCodes.Add("CN", "+86");
            countryCallingCodes.Add("PT", "+351");
            countryCallingCodes.Add("PL", "+48");
            countryCallingCodes.Add("KR", "+82");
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

                int folderCount = paths.Length;

                string path = string.Empty;

                for (int i = folderCount - 1; i >= 0; i--)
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
            if (string.IsNullOrEmpty(num) || !SMSUtils.countryCallingCodes.ContainsKey(cultrue.ToUpper()) || !Regex.IsMatch(num, "^[0-9]*$"))
            {
                return num;
            }

            string countryCode = SMSUtils.countryCallingCodes[cultrue.ToUpper()];

            if (needShortNum)
            {
                if (!num.StartsWith(countryCode))
                {
                    num = countryCode + num;
                }
            }
            else
            {
                if (num.StartsWith(countryCode))
                {
                    num = number.Substring(countryCode.Length);
                }
            }

            return num;
        }
    }
}
