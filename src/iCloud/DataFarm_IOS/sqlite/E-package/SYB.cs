using System;
using ZALRELIN.Device;

namespace A
{
    class SYB
    {
        #region public static

        /// <summary>
        /// DateTime 的本地时间 转换为 UTC 时间
        /// </summary>
        public static DateTime I(DateTime dateTime)
        {
            if (dateTime != DateTime.MinValue)
                return dateTime.ToUniversalTime();

            return dateTime;
        }

        /// <summary>
        /// DateTime 的 UTC时间 转换为 本地 时间
        /// </summary>
        public static DateTime Z(DateTime dateTime)
        {
            if (dateTime != DateTime.MinValue)
                return dateTime.ToLocalTime();

            return dateTime;
        }

        /// <summary>
        /// 剪切最后一个名称
        /// </summary>
        public static string DL(string source)
        {
            if (!string.IsNullOrEmpty(source))
            {
                int pos = source.LastIndexOf('/');
                if (pos > 0)
                {
                    return source.Substring(0, pos);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// 合并
        /// </summary>
        public static string I(string path1, string path2)
        {
            path1 = LL(path1);
            path2 = LL(path2);

            if (!string.IsNullOrEmpty(path1))
            {
                if (!string.IsNullOrEmpty(path2))
                {
                    if ((path1[path1.Length - 1] != '/')
                        && (path2[0] != '/'))
                    {
                        return string.Concat(path1, "/", path2);
                    }

                    return path1 + path2;
                }

                return path1;
            }
            else
            {
                return path2;
            }
        }

        public static string LL(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                return path.Replace('\\', '/');
            }

            return path;
        }

        public static QNP I(MTP device, string downloadURL)
        {
            if (!string.IsNullOrEmpty(downloadURL))
            {
                if (downloadURL.StartsWith(device.QA.WL))
                    return QNP.Photo;
                else if (downloadURL.StartsWith(device.BA.WL))
                    return QNP.Picture;
                else if (downloadURL.StartsWith(device.NQ.WL))
                    return QNP.Application;

                return QNP.Null;
            }

            return QNP.Null;
        }
        #endregion
    }
}
