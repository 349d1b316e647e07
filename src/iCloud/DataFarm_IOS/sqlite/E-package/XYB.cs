using System;
using System.Text;
using System.IO;
using ZALRELIN.Device;
using System.Xml.Serialization;
using ZALRELIN.Device.core;

namespace A
{
    static class XYB
    {
        static char[] ch = new char[62]
                {   '0','1','2','3','4','5','6','7','8','9'
                ,   'a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t'
                ,   'u','v','w','x','y','z'
                ,   'A','B','C','D','E','F','G','H','I','J','K','L','M','N','O','P','Q','R','S','T'
                ,   'U','V','W','X','Y','Z' 
                };

        /// <summary>
        /// 获取文件夹地址
        /// </summary>
        public static string I(string downloadURL)
        {
            string folderURL = string.Empty;
            if (!string.IsNullOrEmpty(downloadURL))
            {
                if (downloadURL[downloadURL.Length - 1] != '/')
                {
                    int pos = downloadURL.LastIndexOf('/');
                    if (pos >= 0)
                    {
                        folderURL = downloadURL.Substring(0, pos);
                    }
                }
            }

            return folderURL;
        }

        /// <summary>
        /// 获取文件夹的名称
        /// </summary>
        public static string Z(string downloadURL)
        {
            string folderName = string.Empty;
            if (!string.IsNullOrEmpty(downloadURL))
            {
                if (downloadURL[downloadURL.Length - 1] != '/')
                {
                    int pos = downloadURL.LastIndexOf('/');
                    if (pos >= 0)
                    {
                        folderName = downloadURL.Substring(pos + 1);
                    }
                }
            }

            return folderName;
        }

        /// <summary>
        /// 提取出字符串s1 和 s2之间的字段, 如果为空 , 返回""
        /// </summary>
        public static string DL(string s, string s1, string s2)
        {
            string str = string.Empty;
            try
            {
                // 对字符串进行预处理
                s = s.Replace("\n", string.Empty);

                int pos = s.IndexOf(s1);
                if (pos < 0)
                {
                    return string.Empty;
                }

                string subs = s.Substring(pos);

                int pos2 = pos + subs.IndexOf(s2);
                int len = pos2 - pos - s1.Length;
                if ((pos + s1.Length) >= s.Length)
                {
                    return string.Empty;
                }
                str = s.Substring(pos + s1.Length, len);
            }
            catch (Exception e)
            {
                str = string.Empty;
                JKN.I(string.Concat(s, "\n", e.Message), MKN.LL);
            }

            return str;
        }

        /// <summary>
        /// 比较时间是否在一个范围内
        /// </summary>
        public static bool I(DateTime specifyDatetime, int days, int Hours, int Minutes, int Seconds)
        {
            bool bLess = true;
            try
            {
                TimeSpan ts = new TimeSpan(days, Hours, Minutes, Seconds);
                if (DateTime.Now > specifyDatetime + ts)
                {
                    bLess = false;
                }
                else
                {
                    bLess = true;
                }
            }
            catch (Exception e)
            {
                JKN.I(string.Concat("Judge TimeSpan Error.", e.Message), MKN.LL);
                bLess = false;
            }

            return bLess;
        }

        /// <summary>
        /// Load File as byte[]
        /// </summary>
        public static bool I(string path, out byte[] datas)
        {
            bool bRes = true;
            datas = null;
            try
            {
                if (!File.Exists(path))
                {
                    JKN.I(string.Concat(path, " 文件不存在!"), MKN.LL);
                    return false;
                }

                FileInfo finfo = new FileInfo(path);
                datas = new byte[finfo.Length];
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Read(datas, 0, (int)finfo.Length);
                }
            }
            catch (Exception e)
            {
                JKN.I(string.Concat("LoadFile Exception:", e.Message), MKN.LL);
                bRes = false;
            }

            return bRes;
        }

        //查找bufb 字符数组在finddata中 从offset开始的位置

        /// <summary>
        /// 从数据中查找指定的数据
        /// </summary>
        public static int LL(byte[] finddata, byte[] bufb, int offset)
        {
            int i = offset;             //循环查找的位置
            for (; i < finddata.Length; ++i)
            {
                if ((i + bufb.Length) <= finddata.Length)
                {
                    int n = 0;
                    for (; n < bufb.Length; ++n)
                    {
                        if (finddata[i + n] != bufb[n])
                        {
                            break;
                        }
                    }

                    if (n == bufb.Length)
                    {
                        return i;
                    }
                }
                else
                {
                    break;
                }
            }

            return -1;
        }

        /// <summary>
        /// 判断是否为有效的消息编码
        /// </summary>
        public static bool su(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                if (s.Contains(":"))
                {
                    return true;
                }
            }
            return false;
        }

        #region Methods
        public static string I()
        {
            StringBuilder sb = new StringBuilder(4);
            Random rd = new Random(Guid.NewGuid().GetHashCode());
            for (int i = 0; i < 4; i++)    //把表里的字母随机拿出4个 然后重新加入到sb里
            {
                int j = rd.Next(0, 25);
                sb.Insert(i, ch[j]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Get Long Random
        /// </summary>
        public static long sw()
        {
            Guid gd = Guid.NewGuid();
            Random rd = new Random(gd.GetHashCode());
            long l = 0;
            for (int i = 0; i < 8; i++)
            {
                l <<= 8;
                l += (rd.Next(int.MaxValue)%256);
            }
            return l;
        }
        /// <summary>
        /// Get Int Random
        /// </summary>
        public static int sx()
        {
            Guid gd = Guid.NewGuid();
            Random rd = new Random(gd.GetHashCode());
            int l = 0;
            for (int i = 0; i < 4; i++)
            {
                l <<= 8;
                l += (rd.Next(int.MaxValue) % 256);
            }
            return l;
        }

        /// <summary>
        /// Get an Random Key
        /// </summary>
        public static string Z()
        {
            string text;
            Guid gd = Guid.NewGuid();
            Random rd = new Random(gd.GetHashCode());
            int n = (rd.Next(0, 99));
            if (n >= 10)
                text = string.Concat("VK", n.ToString());
            else
                text = string.Concat("VK0", n.ToString());

            return text;
        }

        public static string I(int module)
        {
            string text;
            Guid gd = Guid.NewGuid();
            Random rd = new Random(gd.GetHashCode());
            int n = (rd.Next(0, 99));
            n %= module;
            if (n < 10)
                text = string.Concat("VK0", n.ToString());
            else
                text = string.Concat("VK", n.ToString());

            return text;
        }
        #endregion

        public static string DL(string old, string cur)
        {
            return KEN.DL(old, cur);
        }

        /// <summary>
        /// Check
        /// </summary>
        public static void sv(string path)
        {
            bool b = FYN.I(path, 1);
        }
    }
}
