// STAND-IN for the HEIF converter (HEIC -> JPEG) that Photo.Open and FileMediaHelper.GetThumbnail call; the original took it from a native image library.
// It hands on to libheif (Debian's libheif1, libheif.so.1): ConvertTo decodes the primary image to interleaved RGB and
// System.Drawing writes it in the asked format. IsHEICFile is real.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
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
            MemoryStream data = new MemoryStream();
            source.CopyTo(data);
            GCHandle pin = GCHandle.Alloc(data.GetBuffer(), GCHandleType.Pinned);
            IntPtr context = heif_context_alloc(), handle = IntPtr.Zero, image = IntPtr.Zero;
            try
            {
                if (heif_context_read_from_memory_without_copy(context, pin.AddrOfPinnedObject(), (UIntPtr)data.Length, IntPtr.Zero).code != 0
                    || heif_context_get_primary_image_handle(context, out handle).code != 0
                    || heif_decode_image(handle, out image, ColorspaceRGB, ChromaInterleavedRGB, IntPtr.Zero).code != 0)
                {
                    return false;
                }
                int width = heif_image_get_width(image, ChannelInterleaved), height = heif_image_get_height(image, ChannelInterleaved), stride;
                IntPtr plane = heif_image_get_plane_readonly(image, ChannelInterleaved, out stride);
                using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
                {
                    BitmapData bits = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                    unsafe
                    {
                        for (int y = 0; y < height; y++)
                        {
                            byte* from = (byte*)plane + y * stride, to = (byte*)bits.Scan0 + y * bits.Stride;
                            for (int x = 0; x < width * 3; x += 3)
                            {
                                to[x] = from[x + 2];   // RGB from libheif, BGR in the bitmap
                                to[x + 1] = from[x + 1];
                                to[x + 2] = from[x];
                            }
                        }
                    }
                    bitmap.UnlockBits(bits);
                    bitmap.Save(dest, format);
                }
                return true;
            }
            finally
            {
                if (image != IntPtr.Zero) heif_image_release(image);
                if (handle != IntPtr.Zero) heif_image_handle_release(handle);
                heif_context_free(context);
                pin.Free();
            }
        }

        const int ColorspaceRGB = 1, ChromaInterleavedRGB = 10, ChannelInterleaved = 10;
        const string Lib = "libheif.so.1";

        struct heif_error { public int code, subcode; public IntPtr message; }

        [DllImport(Lib)] static extern IntPtr heif_context_alloc();
        [DllImport(Lib)] static extern void heif_context_free(IntPtr context);
        [DllImport(Lib)] static extern heif_error heif_context_read_from_memory_without_copy(IntPtr context, IntPtr mem, UIntPtr size, IntPtr options);
        [DllImport(Lib)] static extern heif_error heif_context_get_primary_image_handle(IntPtr context, out IntPtr handle);
        [DllImport(Lib)] static extern heif_error heif_decode_image(IntPtr handle, out IntPtr image, int colorspace, int chroma, IntPtr options);
        [DllImport(Lib)] static extern int heif_image_get_width(IntPtr image, int channel);
        [DllImport(Lib)] static extern int heif_image_get_height(IntPtr image, int channel);
        [DllImport(Lib)] static extern IntPtr heif_image_get_plane_readonly(IntPtr image, int channel, out int stride);
        [DllImport(Lib)] static extern void heif_image_release(IntPtr image);
        [DllImport(Lib)] static extern void heif_image_handle_release(IntPtr handle);
    }
}
