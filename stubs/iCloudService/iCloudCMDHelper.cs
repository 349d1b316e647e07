// Stand-in for the command helper of the native iCloud engine of the Windows build ("iCloudCMD", with its download,
// compositing and domain-copy jobs and their callbacks) that DeviceChannel.iCloudDevice and iCloudDataHelper drive:
// it downloads the files that ICloudParseAndDownload serves from the account folder, composites them into the
// snapshot folders and copies type folders.
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Threading;
using ZALRELIN.Device.iCloudBackup;

namespace DeviceChannel
{
    /// <summary>
    /// The data types the iCloud engine downloads, each into its own folder of the package.
    /// </summary>
    internal enum iCloudFileType
    {
        Messages,
        MessageAttachments,
        CallHistory,
        Contacts,
        CameraRoll,
        AppPhoto,
        AppVideo,
        Calendar
    }

    public enum DownloadStatus
    {
        None = 0,
        Completed = 1,
        Partial = 2,
        Failed = 3
    }

    internal static class iCloudConfig
    {
        /// <summary>
        /// Photos and videos get the names of their backup paths.
        /// </summary>
        public static bool EnableFileMapping = true;
    }

    internal interface IiCloudDataDownloader
    {
    }

    internal interface IiCloudDownloadCallback
    {
        void OnCMDiCloudPrepare();
        void OnCMDiCloudBegin();
        void OnCMDiCloudDownloadBegin();
        void OnCMDiCloudProgress(long pos, long total);
        void OnCMDiCloudDomainDone(uint domainIndex, uint subdomainIndex, string domainName);
        void OnCMDiCloudDone();
        void OnCMDiCloudError(uint iErrorCode, string errorInfo);
    }

    internal interface IiCloudCompositeCallback
    {
        void OnCMDiCloudCompositingBegin();
        void OnCMDiCloudCompositingCount(uint count);
        void OnCMDiCloudCompositingDone();
        void OnCMDiCloudError(uint iErrorCode, string errorInfo);
    }

    internal interface IiCloudCopyCallback
    {
        void OnCMDCopyFileProgress(uint progress);
        int OnCMDCopyFileDomainDone();
        int OnCMDCopyFileError(uint errorCode);
    }

    /// <summary>
    /// A job of the iCloud engine that can be paused and cancelled.
    /// </summary>
    internal class iCloudCommand
    {
        internal volatile bool Cancelled;
        internal volatile bool Paused;

        /// <summary>
        /// Waits while paused; false once cancelled.
        /// </summary>
        internal bool Go()
        {
            while (Paused && !Cancelled)
            {
                Thread.Sleep(100);
            }
            return !Cancelled;
        }
    }

    internal class iCloudDownloader : iCloudCommand
    {
        internal string PackagePath;
        internal int DeviceIndex;
        internal int FileIndex;
        internal IiCloudDownloadCallback Callback;
    }

    internal class iCloudCompositor : iCloudCommand
    {
        internal IiCloudCompositeCallback Callback;
    }

    internal class iCloudDomainCopier : iCloudCommand
    {
        internal IiCloudCopyCallback Callback;
    }

    internal class DBHelper
    {
    }

    /// <summary>
    /// The iCloud download engine ("iCloudCMD"): downloads the files of a backup type by type, chunk by chunk, into
    /// download/&lt;type&gt;/&lt;snapshot&gt;/ of the package with a Manifest.db each; composites them into the
    /// snapshot folders &lt;snapshot&gt;/&lt;file id&gt; with their Manifest.db; copies type folders.
    /// The last job created of each kind is the one that Pause/Resume/Cancel act on.
    /// </summary>
    internal class iCloudCMDHelper
    {
        public const uint UserCancelled = 1;
        private const int ChunkSize = 64 * 1024;
        private static readonly iCloudCMDHelper instance = new iCloudCMDHelper();
        private iCloudDownloader downloader;
        private iCloudCompositor compositor;
        private iCloudDomainCopier copier;

        public static iCloudCMDHelper Instance
        {
            get { return instance; }
        }

        #region Downloader
        public iCloudDownloader CreateDownloader()
        {
            return downloader = new iCloudDownloader();
        }

        public DBHelper iCloudDownloadDBHelper(iCloudDownloader command)
        {
            return new DBHelper();
        }

        public void SetDownloadConfig(iCloudDownloader command, DBHelper dbHelper, string message)
        {
        }

        /// <summary>
        /// Makes the type folders of the package and the config folder beside the device folders.
        /// </summary>
        public bool CMDiCloudInitialFolder(iCloudDownloader command, string packagePath)
        {
            command.PackagePath = packagePath;
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(packagePath)), iCloudDataHelper.ConfigFolderName));
            foreach (string name in Enum.GetNames(typeof(iCloudFileType)))
            {
                Directory.CreateDirectory(Path.Combine(packagePath, iCloudDataHelper.DownloadFolderName, name));
            }
            return true;
        }

        public bool CMDiCloudDownload(iCloudDownloader command, int deviceIndex, int fileIndex)
        {
            command.DeviceIndex = deviceIndex;
            command.FileIndex = fileIndex;
            List<IOSData.iCloudDeviceInfo> devices = iCloudBackupManager.ICloudDownload.GetDevices();
            return deviceIndex < devices.Count && fileIndex < devices[deviceIndex].Backups.Count;
        }

        public bool CMDiCloudSaveDownloadInfo(iCloudDownloader command, IiCloudDownloadCallback callback)
        {
            command.Callback = callback;
            return true;
        }

        public bool CMDRunIniCloudProcess(iCloudDownloader command)
        {
            return ThreadPool.QueueUserWorkItem(delegate { Download(command); });
        }

        public void CancelDownload() { downloader.Cancelled = true; }
        public void PauseDownload() { downloader.Paused = true; }
        public void ResumeDownload() { downloader.Paused = false; }

        private void Download(iCloudDownloader command)
        {
            IiCloudDownloadCallback callback = command.Callback;
            try
            {
                callback.OnCMDiCloudPrepare();
                callback.OnCMDiCloudBegin();
                callback.OnCMDiCloudDownloadBegin();
                ICloudParseAndDownload engine = iCloudBackupManager.ICloudDownload;
                string[] types = Enum.GetNames(typeof(iCloudFileType));
                List<iCloudFile>[] files = new List<iCloudFile>[types.Length];
                long total = 0;
                for (int i = 0; i < types.Length; i++)
                {
                    files[i] = engine.GetFiles(command.DeviceIndex, command.FileIndex, types[i]);
                    files[i].ForEach(delegate(iCloudFile file) { total += file.Length; });
                }
                long pos = 0;
                for (int i = 0; i < types.Length; i++)
                {
                    foreach (iCloudFile file in files[i])
                    {
                        string folder = Path.Combine(command.PackagePath, iCloudDataHelper.DownloadFolderName, types[i], file.Snapshot.ToString());
                        Directory.CreateDirectory(folder);
                        Sql(Path.Combine(folder, iCloudDataHelper.ManifestFileName), "INSERT OR REPLACE INTO Files VALUES (@id, @domain, @path, @flags, @file)",
                            "@id", file.FileId, "@domain", file.Domain, "@path", file.RelativePath, "@flags", file.Flags, "@file", file.File);
                        using (FileStream stream = File.Create(Path.Combine(folder, file.FileId)))
                        {
                            for (long offset = 0; offset < file.Length; offset += ChunkSize)
                            {
                                if (!command.Go())
                                {
                                    callback.OnCMDiCloudError(UserCancelled, "Cancelled");
                                    return;
                                }
                                byte[] chunk = engine.ReadChunk(file, offset, ChunkSize);
                                stream.Write(chunk, 0, chunk.Length);
                                pos += chunk.Length;
                                callback.OnCMDiCloudProgress(pos, total);
                            }
                        }
                    }
                    callback.OnCMDiCloudDomainDone((uint)i, 0, types[i]);
                }
                if (!command.Go())
                {
                    callback.OnCMDiCloudError(UserCancelled, "Cancelled");
                    return;
                }
                callback.OnCMDiCloudDone();
            }
            catch (Exception ex)
            {
                callback.OnCMDiCloudError(2, ex.Message);
            }
        }

        /// <summary>
        /// Runs sql on a Manifest.db (made if missing) with parameters given as name, value pairs.
        /// </summary>
        private static void Sql(string manifestPath, string sql, params object[] parameters)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + manifestPath + ";Pooling=False"))
            {
                connection.Open();
                SQLiteCommand command = new SQLiteCommand("CREATE TABLE IF NOT EXISTS Files (fileID TEXT PRIMARY KEY, domain TEXT, relativePath TEXT, flags INTEGER, file BLOB);" + sql, connection);
                for (int i = 0; i < parameters.Length; i += 2)
                {
                    command.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                }
                command.ExecuteNonQuery();
            }
        }
        #endregion

        #region Compositor
        public iCloudCompositor CreateCompositor()
        {
            return compositor = new iCloudCompositor();
        }

        public void SetCompositorConfig(iCloudCompositor command, string message, string packagePath)
        {
        }

        public bool SetCompositorCallback(iCloudCompositor command, IiCloudCompositeCallback callback)
        {
            command.Callback = callback;
            return true;
        }

        public bool StartCompositing(iCloudCompositor command, string packagePath, IOSData.iCloudBackupInfo backupInfo)
        {
            return ThreadPool.QueueUserWorkItem(delegate { Composite(command, packagePath); });
        }

        public void CancelCompositing() { compositor.Cancelled = true; }
        public void PauseCompositing() { compositor.Paused = true; }
        public void ResumeCompositing() { compositor.Paused = false; }

        private void Composite(iCloudCompositor command, string packagePath)
        {
            IiCloudCompositeCallback callback = command.Callback;
            try
            {
                callback.OnCMDiCloudCompositingBegin();
                string[] typeFolders = Directory.GetDirectories(Path.Combine(packagePath, iCloudDataHelper.DownloadFolderName));
                for (int i = 0; i < typeFolders.Length; i++)
                {
                    foreach (string snapshotFolder in Directory.GetDirectories(typeFolders[i]))
                    {
                        if (!command.Go())
                        {
                            callback.OnCMDiCloudError(UserCancelled, "Cancelled");
                            return;
                        }
                        string target = Path.Combine(packagePath, Path.GetFileName(snapshotFolder));
                        Directory.CreateDirectory(target);
                        foreach (string file in Directory.GetFiles(snapshotFolder))
                        {
                            if (Path.GetFileName(file) == iCloudDataHelper.ManifestFileName)
                            {
                                Sql(Path.Combine(target, iCloudDataHelper.ManifestFileName), "ATTACH DATABASE @db AS part; INSERT OR REPLACE INTO Files SELECT * FROM part.Files; DETACH DATABASE part", "@db", file);
                            }
                            else
                            {
                                File.Copy(file, Path.Combine(target, Path.GetFileName(file)), true);
                            }
                        }
                    }
                    callback.OnCMDiCloudCompositingCount((uint)((i + 1) * 100 / typeFolders.Length));
                }
                callback.OnCMDiCloudCompositingDone();
            }
            catch (Exception ex)
            {
                callback.OnCMDiCloudError(2, ex.Message);
            }
        }
        #endregion

        #region Domain copier
        public iCloudDomainCopier CreateDomainCopier()
        {
            return copier = new iCloudDomainCopier();
        }

        public void SetCopyCallback(iCloudDomainCopier command, IiCloudCopyCallback callback)
        {
            command.Callback = callback;
        }

        /// <summary>
        /// Copies a type folder with its sub-folders; answers before it returns.
        /// </summary>
        public void CopyDomain(iCloudDomainCopier command, string sourceFolder, string targetFolder)
        {
            string[] files = Directory.GetFiles(sourceFolder, "*", SearchOption.AllDirectories);
            for (int i = 0; i < files.Length; i++)
            {
                if (!command.Go())
                {
                    command.Callback.OnCMDCopyFileError(UserCancelled);
                    return;
                }
                string target = targetFolder + files[i].Substring(sourceFolder.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(files[i], target, true);
                command.Callback.OnCMDCopyFileProgress((uint)((i + 1) * 100 / files.Length));
            }
            command.Callback.OnCMDCopyFileDomainDone();
        }

        public bool CancelCopy() { copier.Cancelled = true; return true; }
        public bool PauseCopy() { copier.Paused = true; return true; }
        public bool ResumeCopy() { copier.Paused = false; return true; }
        #endregion
    }
}
