// STAND-IN for the HEIF converter (HEIC -> JPEG) that Photo.Open calls; the original took it from a native image library.
// No NuGet package served here decodes HEIC in managed code. Magick.NET-Q8-AnyCPU 15.1.0 was tried: under Mono it reads
// a HEIC and writes a JPEG only when its Linux native library is copied beside it as libMagick.Native-Q8-x64.dll.so, and
// it aborts the process (GLib "cannot register existing type 'gchar'") once System.Drawing's libgdiplus is loaded first,
// which this library does for thumbnails (and the tests do). So ConvertTo converts nothing and returns false, and
// Photo.Open then gives the original HEIC data. IsHEICFile is real.
using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace ZALRELIN.Conversion
{
    public static class HEIF
    {
        /// <summary>
        /// True when the file is an ISO-BMFF file with a HEIF brand ("ftyp" box).
        /// </summary>
        public static bool IsHEICFile(string path)
        {
            byte[] head = new byte[12];
            using (Stream stream = File.OpenRead(path))
            {
                if (stream.Read(head, 0, 12) < 12)
                {
                    return false;
                }
            }
            string brand = Encoding.ASCII.GetString(head, 4, 8);
            return brand.StartsWith("ftyp") && "heic heix hevc hevx mif1 msf1".Contains(brand.Substring(4));
        }

        public static bool ConvertTo(Stream source, Stream dest, ImageFormat format)
        {
            return false;
        }
    }
}
