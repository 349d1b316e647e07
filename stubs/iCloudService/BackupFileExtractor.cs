// Stand-in for the native engine's extractor that iCloudDataHelper uses: it takes the files out of a downloaded
// type folder (a plain copy, as the account-folder stand-in serves them unpacked) and reads its Manifest.db entries.
using System;
using System.Data.SQLite;
using System.IO;

namespace DeviceChannel
{
    /// <summary>
    /// Takes the files out of a downloaded folder, and reads the (file id, path, domain) entries of its manifest.
    /// </summary>
    internal class BackupFileExtractor
    {
        public delegate int ExtractProgressCallback(long pos, long total, IntPtr userInfo);

        public delegate int ManifestEntryCallback(string fileID, string fileName, string domain);

        public int Extract(string folder, string extractFolder)
        {
            return Extract(folder, extractFolder, null);
        }

        /// <summary>
        /// Copies the files of the folder into the extract folder; 0 when done, -1 when the callback stops it.
        /// </summary>
        public int Extract(string folder, string extractFolder, ExtractProgressCallback callback)
        {
            string[] files = Directory.GetFiles(folder);
            for (int i = 0; i < files.Length; i++)
            {
                File.Copy(files[i], Path.Combine(extractFolder, Path.GetFileName(files[i])), true);
                if (callback != null && callback(i + 1, files.Length, IntPtr.Zero) != 0)
                {
                    return -1;
                }
            }
            return 0;
        }

        /// <summary>
        /// Calls back for each entry of a Manifest.db; 0 when done, -1 when the callback stops it.
        /// </summary>
        public int ParseManifest(string manifestFile, ManifestEntryCallback callback)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + manifestFile + ";Read Only=True;Pooling=False"))
            {
                connection.Open();
                using (SQLiteDataReader reader = new SQLiteCommand("SELECT fileID, relativePath, domain FROM Files", connection).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (callback(reader.GetString(0), reader.GetString(1), reader.GetString(2)) != 0)
                        {
                            return -1;
                        }
                    }
                }
            }
            return 0;
        }
    }
}
