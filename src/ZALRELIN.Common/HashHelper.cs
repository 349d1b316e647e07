using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Hashes as hex text (lower case unless upperCase), e.g. the SHA-1 of "Domain-relativePath" that names a backup file.
    /// </summary>
    public static class HashHelper
    {
        public static string ComputeSHA1(string text, Encoding encoding, bool upperCase)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return ToHex(sha1.ComputeHash(encoding.GetBytes(text)), upperCase);
            }
        }

        public static string ComputeFileMD5(string fileName, bool upperCase)
        {
            using (MD5 md5 = MD5.Create())
            using (Stream stream = File.OpenRead(fileName))
            {
                return ToHex(md5.ComputeHash(stream), upperCase);
            }
        }

        private static string ToHex(byte[] hash, bool upperCase)
        {
            string hex = BitConverter.ToString(hash).Replace("-", "");
            return upperCase ? hex : hex.ToLowerInvariant();
        }
    }
}
