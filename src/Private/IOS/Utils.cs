/*
 * Static helpers for the iOS device code. They split slash-separated device paths, pull a
 * substring from between two markers, test whether a time span has passed, replace control bytes
 * in XML buffers, read whole files, search byte arrays, and produce random names and ids. Each
 * method stands alone, and the only shared state is the read-only letter table used for file
 * names. Several methods catch exceptions, log them through Loger, and return an empty string or
 * false instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS
{
    static class IOSUtils
    {
        public static DateTime DateTimeFrom2001(double seconds)
        {
            // Takes a count of seconds measured from 2001 and returns a DateTime tagged as UTC.
            // DateTimeUtils does the actual conversion.
            return DateTimeUtils.DateTimeFrom2001(seconds, DateTimeKind.Utc);
        }

        /// <summary>
        /// A path that ends in '/' yields an empty string rather than its parent. Examples:
        /// "/var/a/b.db" gives "/var/a". "/b.db" gives "" because the slash is at index 0. "b.db"
        /// has no slash at all, so it also gives "".
        /// </summary>
        public static string GetiOSPathDirector(string filepath)
        {
            string dir = string.Empty;
            if ((!string.IsNullOrEmpty(filepath)) && filepath[filepath.Length - 1] != '/')
            {
                int dirIndex = filepath.LastIndexOf('/');
                if (dirIndex >= 0)
                {
                    dir = filepath.Substring(0, dirIndex);
                }
            }

            return dir;
        }

        // /xxxx - > xxxx
        public static string GetiOSFileName(string filepath)
        {
            string filename = string.Empty;
            // Uses the same guards as GetiOSPathDirector: null, empty or slash-terminated input
            // gives "", and so does a name with no slash. So "b.db" returns "" while "/var/b.db"
            // returns "b.db".
            if ((!string.IsNullOrEmpty(filepath)) && filepath[filepath.Length - 1] != '/')
            {
                int dirIndex = filepath.LastIndexOf('/');
                if (dirIndex >= 0)
                {
                    filename = filepath.Substring(dirIndex + 1);
                }
            }

            return filename;
        }

        /// <summary>
        /// Returns the text between the first startkey and the next endkey, after removing every
        /// CRLF pair. Example: for content "&lt;a&gt;12&lt;/a&gt;" with keys "&lt;a&gt;" and
        /// "&lt;/a&gt;", startIndex is 0 and endIndex is 5. The length is 5 - 0 - 3 = 2, so the
        /// result is "12".
        /// </summary>
        public static string GetChildKey(string strcontent, string startkey, string endkey)
        {
            string childstr = string.Empty;
            try
            {
                // If strcontent is null, Replace throws here and the catch returns an empty
                // string.
                strcontent = strcontent.Replace("\r\n", "");
                int startIndex = strcontent.IndexOf(startkey);
                if (startIndex < 0)
                {
                    return string.Empty;
                }

                string strstart = strcontent.Substring(startIndex);
                // endkey is searched for from startIndex onward. If it is absent, IndexOf returns
                // -1 and childlen goes negative. Substring then throws, and the catch returns an
                // empty string.
                var endIndex = startIndex + strstart.IndexOf(endkey);
                var childlen = endIndex - startIndex - startkey.Length;
                if (startIndex + startkey.Length >= strcontent.Length)
                {
                    childstr = string.Empty;
                }
                else
                {
                    childstr = strcontent.Substring(startIndex + startkey.Length, childlen);
                }
            }
            catch (Exception e)
            {
                childstr = string.Empty;
                Loger.WriteLine(strcontent + ",  GetChildKey failed" + e.Message, ZALRELIN.Common.LogLevel.Error);
            }

            return childstr;
        }

        /// <summary>
        /// Returns true when the local clock has passed dt plus the given span. Example: with dt at
        /// 10:00 and a span of 0 days, 1 hour, 0 minutes and 0 seconds, the result is true from
        /// just after 11:00. DateTime.Now is local time, so dt needs to be local for the comparison
        /// to hold.
        /// </summary>
        public static bool CompareTimespan(DateTime dt, int days, int hours, int mins, int seconds)
        {
            var result = true;
            try
            {
                var timelen = new TimeSpan(days, hours, mins, seconds);
                if (DateTime.Now > dt + timelen)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch (System.Exception e)
            {
                // An out-of-range span, or a sum past DateTime.MaxValue, throws. The result is
                // then false, the same answer as "not yet elapsed".
                Loger.WriteLine("CompareTimespan failed: " + e.Message, ZALRELIN.Common.LogLevel.Error);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Changes the buffer in place. Every byte below 32 becomes a space; this range includes
        /// tab, LF and CR. Bytes of 32 and above are left alone, and that includes every byte of a
        /// multi-byte UTF-8 sequence.
        /// </summary>
        public static unsafe void ReplaceInvalidateXmlCharToSpace(byte[] buffer)
        {
            fixed (byte* pSrc = buffer)
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (*(pSrc + i) < 32)
                        *(pSrc + i) = 32;
                }
            }
        }

        /// <summary>
        /// Reads the whole file into a new array sized from FileInfo.Length. It returns false and
        /// logs if the file is missing or any I/O exception occurs. FileShare.ReadWrite lets the
        /// read go ahead while another process has the file open for writing.
        /// </summary>
        public static bool GetFileBuffer(string Filepath, out byte[] Filebuff)
        {
            Filebuff = null;
            bool result = true;
            try
            {
                if (!File.Exists(Filepath))
                {
                    Loger.WriteLine(Filepath + "  GetFileBuffer is not Exsit", ZALRELIN.Common.LogLevel.Error);
                    return false;
                }
                FileInfo fi = new FileInfo(Filepath);

                Filebuff = new byte[fi.Length];
                using (System.IO.FileStream fs1 = new System.IO.FileStream(Filepath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                {
                    fs1.Read(Filebuff, 0, (int)fi.Length);
                }
            }
            catch (System.Exception e)
            {
                Loger.WriteLine("GetFileBuffer failed: " + e.Message, ZALRELIN.Common.LogLevel.Error);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Returns the first position at or after startindex where array2 appears as a contiguous
        /// run in array, or -1 if it never does. Example: for array {1,2,3,2,3}, array2 {2,3} and
        /// startindex 2, position 2 fails (3 ≠ 2) and position 3 matches, so the result is 3. An
        /// empty array2 matches at once at any startindex inside array.
        /// </summary>
        public static int FindIndex(byte[] array, byte[] array2, int startindex)
        {
            for (int i = startindex; i < array.Length; i++)
            {
                // Stops once the pattern would run past the end, so array[i + j] never goes out of
                // range.
                if (i + array2.Length > array.Length)
                {
                    break;
                }

                int j = 0;
                for (; j < array2.Length; j++)
                {
                    if (array[i + j] != array2[j])
                    {
                        break;
                    }
                }

                if (j == array2.Length)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// Only checks for an '@' anywhere in the string, so "@" on its own also counts.
        /// </summary>
        public static bool IsEmail(string number)
        {
            if (!string.IsNullOrEmpty(number) && number.Contains("@"))
            {
                return true;
            }

            return false;
        }

        #region Generate Random File Name

        private static char[] Letters = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' };

        /// <summary>
        /// Builds a four-letter uppercase name; inserting at index i into a builder of length i is
        /// the same as appending. Seeding Random from a new Guid's hash gives every call its own
        /// seed.
        /// </summary>
        public static string GetRandomFileName()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(4);
            Random random = new Random(System.Guid.NewGuid().GetHashCode());
            for (int i = 0; i < 4; i++)
            {
                int index = random.Next(0, Letters.Length);
                sb = sb.Insert(i, Letters[index]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Packs eight values from 0 to 255 (Next(Int32.MaxValue) % 256) into a long, most
        /// significant byte first. A first byte of 128 or more sets the sign bit, so the id can be
        /// negative.
        /// </summary>
        public static long GenerateRandomLongId()
        {
            var id = System.Guid.NewGuid();
            Random random = new Random(id.GetHashCode());
            long uid = 0;
            for (int i = 0; i < 8; i++)
            {
                uid <<= 8;
                uid += (random.Next(Int32.MaxValue)) % 256;
            }

            return uid;
        }

        /// <summary>
        /// Works the same way as GenerateRandomLongId but with four bytes, so it too can return a
        /// negative int.
        /// </summary>
        public static int GenerateRandomIntId()
        {
            var id = System.Guid.NewGuid();
            Random random = new Random(id.GetHashCode());
            int uid = 0;
            for (int i = 0; i < 4; i++)
            {
                uid <<= 8;
                uid += (random.Next(Int32.MaxValue)) % 256;
            }

            return uid;
        }
        #endregion

        #region Generate Random Folder Name

        public static string GetRandomFolderName()
        {
            string directoryName;
            Random random = new Random(System.Guid.NewGuid().GetHashCode());
            // Next(0, 99) excludes 99, so the names run from "F00" to "F98" padded to two digits.
            // For example, 7 gives "F07" and 42 gives "F42".
            int iDirec = random.Next(0, 99);
            if (iDirec >= 10)
                directoryName = "F" + iDirec.ToString();
            else
                directoryName = "F0" + iDirec.ToString();

            return directoryName;
        }

        /// <summary>
        /// Get Random Music Folder Name
        /// </summary>
        /// <param name="rand"></param>
        /// <returns></returns>
        public static string GetRandomMusicName(int rand)
        {
            string directoryName;
            Random random = new Random(System.Guid.NewGuid().GetHashCode());
            int iDirec = random.Next(0, 99);
            // Folds the 0–98 draw into the range 0 to rand-1. With rand 20, a draw of 57 gives 17
            // and the name "F17". A rand of 0 throws DivideByZeroException, and a rand above 98
            // leaves the draw unchanged.
            iDirec = iDirec % rand;

            if (iDirec < 10)
                directoryName = "F0" + iDirec.ToString();
            else
                directoryName = "F" + iDirec.ToString();
            return directoryName;
        }
        #endregion

        #region Folder and File
        public static string PathCombine(string path, string path2)
        {
            return System.IO.UnixPath.Combine(path, path2);
        }

        public static void DeleteFile(string fileName)
        {
            FileUtils.SafeDeleteFile(fileName);
        }
        #endregion
    }
}
