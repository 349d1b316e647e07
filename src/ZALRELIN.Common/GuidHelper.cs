using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// A UUID stored as 16 bytes in the order it is written (as Photos.sqlite before iOS 8 keeps ZUUID).
    /// </summary>
    public static class GuidHelper
    {
        public static Guid Parse(byte[] bytes)
        {
            return new Guid(BitConverter.ToString(bytes).Replace("-", ""));
        }

        public static byte[] GetBytes(Guid guid)
        {
            string hex = guid.ToString("N");
            byte[] bytes = new byte[16];
            for (int i = 0; i < 16; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
