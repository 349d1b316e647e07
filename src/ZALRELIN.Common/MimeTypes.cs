using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Extension (without dot), MIME type and Apple uniform type identifier of the usual media files.
    /// </summary>
    public static class MimeTypes
    {
        private static readonly string[,] types =
        {
            { "jpg", "image/jpeg", "public.jpeg" },
            { "jpeg", "image/jpeg", "public.jpeg" },
            { "png", "image/png", "public.png" },
            { "gif", "image/gif", "com.compuserve.gif" },
            { "heic", "image/heic", "public.heic" },
            { "tiff", "image/tiff", "public.tiff" },
            { "bmp", "image/bmp", "com.microsoft.bmp" },
            { "mov", "video/quicktime", "com.apple.quicktime-movie" },
            { "mp4", "video/mp4", "public.mpeg-4" },
            { "m4v", "video/x-m4v", "com.apple.m4v-video" },
            { "3gp", "video/3gpp", "public.3gpp" },
            { "amr", "audio/amr", "org.3gpp.adaptive-multi-rate-audio" },
            { "m4a", "audio/x-m4a", "com.apple.m4a-audio" },
            { "m4r", "audio/x-m4r", "com.apple.mpeg-4-ringtone" },
            { "mp3", "audio/mpeg", "public.mp3" },
            { "caf", "audio/x-caf", "com.apple.coreaudio-format" },
            { "wav", "audio/wav", "com.microsoft.waveform-audio" },
            { "vcf", "text/vcard", "public.vcard" },
            { "txt", "text/plain", "public.plain-text" },
            { "pdf", "application/pdf", "com.adobe.pdf" }
        };

        public static string MimeTypeByExtension(string extension)
        {
            return Find(0, extension, 1, "application/octet-stream");
        }

        public static string UTIByExtension(string extension)
        {
            return Find(0, extension, 2, "public.data");
        }

        public static string UTIByMimeType(string mimeType)
        {
            return Find(1, mimeType, 2, "public.data");
        }

        private static string Find(int keyColumn, string key, int valueColumn, string notFound)
        {
            for (int i = 0; i < types.GetLength(0); i++)
            {
                if (string.Equals(types[i, keyColumn], key, StringComparison.OrdinalIgnoreCase))
                {
                    return types[i, valueColumn];
                }
            }
            return notFound;
        }
    }
}
