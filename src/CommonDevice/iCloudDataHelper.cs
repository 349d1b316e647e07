/*
 * Turns an already downloaded backup package into data folders in a temp location, working on a
 * thread-pool thread. StartDownloadiCloudData queues DoDownload, which first composites the
 * package if needed and then runs four steps. It copies up to eight domain folders with the
 * helper's copier, extracts the message, photo and video group folders for indexes 0 to 5,
 * optionally renames the extracted files from manifests, and gathers the results into the temp
 * root, photo and video folders. Helper callbacks set bDownloadDataCompleted, which the worker
 * polls every 500 ms. One SyncComplete call reports success, cancel or failure.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;
using IOSData;
using ZALRELIN.Device;
using ZALRELIN.Device.iCloudBackup;
using TaskCompletionStatus = ZALRELIN.Device.Base.SyncResult;

namespace DeviceChannel
{
    internal class iCloudDownloadhelper : IiCloudDataDownloader, IiCloudCopyCallback, IiCloudCompositeCallback
    {
        #region Private Member
        /// <summary>
        /// Completion handler. It may be null, so every call to it is guarded.
        /// </summary>
        private SyncCompletedHandler SyncComplete;

        private iCloudData iCloudData;

        /// <summary>
        /// Index of the domain being copied. It starts at -1 and rises at the start of each step-1
        /// pass, so the first domain is 0 and reaching 8 ends the step. OnCMDCopyFileProgress also
        /// reads it.
        /// </summary>
        int currentDomainIndex;
        iCloudFileType currentDomain;
        string currentFolder;
        /// <summary>
        /// Root of all output. It is emptied at the start of DoDownload and handed to the item as
        /// its TempFolder.
        /// </summary>
        string downloadTempFolder;
        /// <summary>
        /// Source of the domain copies: the DownloadFolderName folder inside the package.
        /// </summary>
        string downloadDataFolder;
        /// <summary>
        /// Number of domains whose copy finished. If it is still zero after step 1, the run fails.
        /// </summary>
        int copiedDomainCount;
        /// <summary>
        /// Number of indexes with at least one successful ExtractFolder call in step 2. If it is
        /// zero, the run fails in step 3.
        /// </summary>
        int extractedFolderCount;
        iCloudDomainCopier domainCopier;
        /// <summary>
        /// Handshake between the callback threads and the worker. It is cleared before each copy or
        /// composite, set by the matching done or error callback, and polled by the worker.
        /// </summary>
        bool bDownloadDataCompleted = false;
        bool cancelled;
        BackupFileExtractor fileExtractor;
        /// <summary>
        /// True while a domain copy is running; pause, resume and cancel only reach the helper
        /// during that time.
        /// </summary>
        bool copyingDomain;
        /// <summary>
        /// Last reported percent. It only rises, and only while a handler is attached.
        /// </summary>
        private int progressValue;
        int downloadStep = 0;
        /// <summary>
        /// Target of the domain copies, with one subfolder per domain name.
        /// </summary>
        string tempDataFolder;
        /// <summary>
        /// Folder whose manifest is being parsed. OnManifestEntry reads it because its callback
        /// arguments do not include the folder.
        /// </summary>
        string manifestFolder;

        private const string initialFolders = "Messages|MessageAttachments|CallHistory|Contacts|CameraRoll|AppPhoto|AppVideo|Calendar";

        /// <summary>
        /// Captured once here, so the copy-progress mapping keeps the state from before the run
        /// even after compositing sets Composited.
        /// </summary>
        bool notComposited;

        private const int PRO_ADD_PER = 5;

        iCloudDataManager dataManager;
        #endregion

        public event ProgressChangedEventHandler ReportProgressHandler;

        /// <summary>
        /// Derives every folder from the item and sets its TempFolder, which also builds the item's
        /// database on the first set. data must be an iCloudData, because the cast throws
        /// otherwise.
        /// </summary>
        public iCloudDownloadhelper(iCloudDataManager manager, IiCloudBackup data, SyncCompletedHandler completed, object state)
        {
            currentDomainIndex = -1;
            SyncComplete = completed;
            iCloudData = (iCloudData)data;
            downloadDataFolder = Path.Combine(iCloudData.PackagePath, iCloudDataHelper.DownloadFolderName);
            downloadTempFolder = iCloudDataHelper.GetTempFolder(iCloudData);
            tempDataFolder = Path.Combine(downloadTempFolder, iCloudDataHelper.DownloadFolderName);
            iCloudData.TempFolder = downloadTempFolder;
            notComposited = !iCloudData.Composited;
            fileExtractor = new BackupFileExtractor();
            dataManager = manager;
        }

        #region public Method
        public void StartDownloadiCloudData()
        {
            // An item that does not need an update reports success at once without touching any
            // folder. Otherwise the work is queued on a thread-pool thread and this method returns
            // immediately.
            if (!iCloudData.NeedUpdate)
            {
                Trace.WriteLine("StartDownloadiCloudData data is up to date: " + iCloudData.DataLabel);
                if (SyncComplete != null)
                {
                    SyncComplete.Invoke(this, new SyncCompletedEventArgs(null, TaskCompletionStatus.Success, 0, string.Empty));
                }
                return;
            }

            bool queued = ThreadPool.QueueUserWorkItem(new WaitCallback(DoDownload));
        }

        public void CancelDownload()
        {
            try
            {
                // Sets the flag that DoDownload and the copy, extract and manifest loops check.
                // Only a domain copy in progress is also cancelled inside the helper.
                cancelled = true;
                if (copyingDomain)
                {
                    bool result = iCloudCMDHelper.Instance.CancelCopy();
                }
                Trace.WriteLine("CancelDownload done.");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CancelDownload error: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }

        public void PauseDownload()
        {
            // Only a domain copy can be paused; in every other phase this does nothing.
            if (copyingDomain)
            {
                Trace.WriteLine("PauseDownload copy domain.");
                bool result = iCloudCMDHelper.Instance.PauseCopy();
            }
        }

        public void ResumeDownload()
        {
            if (copyingDomain)
            {
                Trace.WriteLine("ResumeDownload copy domain.");
                bool result = iCloudCMDHelper.Instance.ResumeCopy();
            }
        }
        #endregion

        #region Copy Domain Event
        public int OnCMDCopyFileBegin()
        {
            return 0;
        }

        public int OnCMDCopyFileDomainDone()
        {
            Trace.WriteLine("OnCMDCopyFileDomainDone domain: " + currentDomain.ToString());
            // The copied files are spread into the index folders before the flag is set, so step 1
            // does not move on while files are still being placed.
            copyingDomain = false;
            copiedDomainCount++;
            CopyDomainFiles();
            bDownloadDataCompleted = true;
            return 0;
        }

        public int OnCMDCopyFileError(uint errorCode)
        {
            // A failed copy still releases the worker, but the domain is not counted as copied.
            Trace.WriteLine(string.Format("OnCMDCopyFileError errorCode: {0} domain: {1}", errorCode, currentDomain.ToString()));
            bDownloadDataCompleted = true;
            return 0;
        }

        public void OnCMDCopyFileProgress(uint progress)
        {
            // Spreads copy progress over eight domains: domain 3 at 40 gives (300 + 40) / 8 = 42.
            // Without earlier compositing the value is squeezed into 5 to 50, so 5 + 42 × 45 / 100
            // = 23; otherwise it is halved to 21. Once the index reaches 8, the value is pinned at
            // 50.
            int percent = (100 * currentDomainIndex + (int)progress) / 8;
            if (notComposited)
            {
                percent = 5 + percent * 45 / 100;
            }
            else
            {
                percent /= 2;
            }
            if (currentDomainIndex >= 8)
            {
                percent = 50;
            }
            UpdateProgress(percent);
        }
        #endregion

        #region Composite Event
        public void OnCMDiCloudCompositingBegin()
        {
        }

        public void OnCMDiCloudCompositingDone()
        {
            // Saves the record as composited, lifts progress to 5, which is the top of the
            // compositing range, and releases the wait in CompositeData.
            Trace.WriteLine("OnCMDiCloudCompositingDone");
            UpdateiCloudDataInfo(true);
            UpdateProgress(5);
            bDownloadDataCompleted = true;
        }

        public void OnCMDiCloudError(uint iErrorCode, string errorInfo)
        {
            Trace.WriteLine("OnCMDiCloudError");
            // Saves Composited as true unless a cancel was requested, then releases the wait just
            // as on success. DoDownload continues with the copy steps either way.
            UpdateiCloudDataInfo(!cancelled);
            UpdateProgress(5);
            bDownloadDataCompleted = true;
        }

        public void OnCMDiCloudCompositingCount(uint count)
        {
            // Maps the compositing count onto 0 to 5: count 60 gives 60 × 5 / 100 = 3.
            int percent = (int)(count * 5) / 100;
            UpdateProgress(percent);
        }
        #endregion

        #region Private Method
        private void DoDownload(object state)
        {
            try
            {
                Trace.WriteLine(string.Format("DoDownload DataLabel: {0} BackupTime: {1} Composited: {2} AppleID: {3}",
                    iCloudData.DataLabel, iCloudData.BackupTime.ToString(), iCloudData.Composited, iCloudData.AppleID));

                // Starts from an empty temp folder so that output from an earlier run is not mixed
                // in.
                iCloudDataHelper.DeleteFolder(downloadTempFolder);
                CompositeData();
                downloadStep = 1;
                copiedDomainCount = 0;
                extractedFolderCount = 0;

                // Each pass runs one unit of the current step. Steps 2 to 4 advance downloadStep
                // themselves, while step 1 advances only when the domain index reaches 8. A cancel
                // ends the loop at the next pass.
                while (!cancelled && downloadStep <= 4)
                {
                    switch (downloadStep)
                    {
                        case 1:
                            {
                                // Cleared before each domain so that the wait below ends only on
                                // this copy's callback.
                                bDownloadDataCompleted = false;
                                currentDomainIndex++;
                                if (currentDomainIndex >= 8)
                                {
                                    UpdateProgress(50);
                                    downloadStep++;
                                    continue;
                                }

                                currentDomain = (iCloudFileType)currentDomainIndex;
                                currentFolder = Path.Combine(tempDataFolder, currentDomain.ToString());
                                if (!Directory.Exists(currentFolder))
                                {
                                    Directory.CreateDirectory(currentFolder);
                                }

                                string sourceFolder = Path.Combine(downloadDataFolder, currentDomain.ToString());
                                // A domain with no downloaded folder is skipped. continue goes
                                // back to the while loop, which stays in step 1 and moves to the
                                // next domain.
                                if (!Directory.Exists(sourceFolder))
                                {
                                    Trace.WriteLine("DoDownload domain folder not exist: " + currentDomain.ToString());
                                    continue;
                                }

                                copyingDomain = true;
                                // One copier is created and reused for every domain, and the
                                // callback is registered again before each copy.
                                if (domainCopier == null)
                                {
                                    domainCopier = iCloudCMDHelper.Instance.CreateDomainCopier();
                                }
                                iCloudCMDHelper.Instance.SetCopyCallback(domainCopier, this);
                                iCloudCMDHelper.Instance.CopyDomain(domainCopier, sourceFolder, currentFolder);
                                // Blocks the worker until OnCMDCopyFileDomainDone or
                                // OnCMDCopyFileError sets the flag.
                                while (!bDownloadDataCompleted)
                                {
                                    Thread.Sleep(500);
                                }
                                break;
                            }
                        case 2:
                            {
                                // If no domain was copied, the item keeps NeedUpdate and failure
                                // is reported. Returning here skips the final success block.
                                if (copiedDomainCount == 0)
                                {
                                    Trace.WriteLine("DoDownload no domain was copied.");
                                    iCloudData.NeedUpdate = true;
                                    if (SyncComplete != null)
                                    {
                                        SyncComplete.Invoke(this, new SyncCompletedEventArgs(null, TaskCompletionStatus.Failed, 0, string.Empty));
                                    }
                                    return;
                                }

                                Trace.WriteLine("DoDownload extract files.");
                                // Indexes 0 to 5 match the numbered subfolders that
                                // CopyDomainFiles fills. An index is extracted only if its
                                // Messages group folder exists. Each index adds up to 3 percent,
                                // so at most 18 is added to 50 before 70 is set.
                                for (int index = 0; index <= 5; index++)
                                {
                                    if (cancelled)
                                    {
                                        break;
                                    }

                                    int extracted = 0;
                                    UpdateProgress(progressValue + 1);
                                    string messageFolder = GetDomainFolder(iCloudFileType.Messages, index, false);
                                    if (!Directory.Exists(messageFolder))
                                    {
                                        continue;
                                    }

                                    Trace.WriteLine("DoDownload folder index: " + index.ToString());
                                    if (ExtractFolder(messageFolder))
                                    {
                                        extracted++;
                                    }
                                    string photoFolder = GetDomainFolder(iCloudFileType.CameraRoll, index, false);
                                    if (ExtractFolder(photoFolder))
                                    {
                                        extracted++;
                                    }
                                    UpdateProgress(progressValue + 1);
                                    string videoFolder = GetDomainFolder(iCloudFileType.AppVideo, index, false);
                                    if (ExtractFolder(videoFolder))
                                    {
                                        extracted++;
                                    }
                                    UpdateProgress(progressValue + 1);
                                    if (extracted > 0)
                                    {
                                        extractedFolderCount++;
                                    }
                                }
                                downloadStep++;
                                UpdateProgress(70);
                                break;
                            }
                        case 3:
                            {
                                if (extractedFolderCount == 0)
                                {
                                    Trace.WriteLine("DoDownload no folder was extracted.");
                                    iCloudData.NeedUpdate = true;
                                    if (SyncComplete != null)
                                    {
                                        SyncComplete.Invoke(this, new SyncCompletedEventArgs(null, TaskCompletionStatus.Failed, 0, string.Empty));
                                    }
                                    return;
                                }

                                Trace.WriteLine("DoDownload map extracted files.");
                                // Renaming runs only when EnableFileMapping is set, and it covers
                                // only the photo and video extract folders. Each index adds up to
                                // 3 percent, so progress reaches at most 88 before 90 is set.
                                if (iCloudConfig.EnableFileMapping)
                                {
                                    for (int index = 0; index <= 5; index++)
                                    {
                                        if (cancelled)
                                        {
                                            break;
                                        }

                                        string messageFolder = GetDomainFolder(iCloudFileType.Messages, index, false);
                                        if (!Directory.Exists(messageFolder))
                                        {
                                            continue;
                                        }

                                        Trace.WriteLine("DoDownload folder index: " + index.ToString());
                                        string photoFolder = GetDomainFolder(iCloudFileType.CameraRoll, index, false);
                                        photoFolder = Path.Combine(photoFolder, iCloudDataHelper.ExtractFolderName);
                                        ParseManifest(photoFolder);
                                        UpdateProgress(progressValue + 2);
                                        string videoFolder = GetDomainFolder(iCloudFileType.AppVideo, index, false);
                                        videoFolder = Path.Combine(videoFolder, iCloudDataHelper.ExtractFolderName);
                                        ParseManifest(videoFolder);
                                        UpdateProgress(progressValue + 1);
                                    }
                                }
                                downloadStep++;
                                UpdateProgress(90);
                                break;
                            }
                        case 4:
                            {
                                // Message output goes to the temp root with names kept. Photo
                                // output goes to the photo folder with unique names and without
                                // thumbnails, and video output goes to the video folder with
                                // unique names. Each index adds 1 percent.
                                Trace.WriteLine("DoDownload copy files to data folders.");
                                string rootFolder = downloadTempFolder;
                                string videoTarget = Path.Combine(downloadTempFolder, iCloudDataHelper.VideoFolderName);
                                if (!Directory.Exists(videoTarget))
                                {
                                    Directory.CreateDirectory(videoTarget);
                                }
                                string photoTarget = Path.Combine(downloadTempFolder, iCloudDataHelper.PhotoFolderName);
                                if (!Directory.Exists(photoTarget))
                                {
                                    Directory.CreateDirectory(photoTarget);
                                }

                                for (int index = 0; index <= 5; index++)
                                {
                                    if (cancelled)
                                    {
                                        break;
                                    }

                                    string messageFolder = GetDomainFolder(iCloudFileType.Messages, index, false);
                                    if (!Directory.Exists(messageFolder))
                                    {
                                        continue;
                                    }

                                    Trace.WriteLine("DoDownload folder index: " + index.ToString());
                                    messageFolder = Path.Combine(messageFolder, iCloudDataHelper.ExtractFolderName);
                                    CopyFiles(messageFolder, rootFolder, true, false);
                                    string photoFolder = GetDomainFolder(iCloudFileType.CameraRoll, index, false);
                                    photoFolder = Path.Combine(photoFolder, iCloudDataHelper.ExtractFolderName);
                                    CopyFiles(photoFolder, photoTarget, false, true);
                                    string videoFolder = GetDomainFolder(iCloudFileType.AppVideo, index, false);
                                    videoFolder = Path.Combine(videoFolder, iCloudDataHelper.ExtractFolderName);
                                    CopyFiles(videoFolder, videoTarget, false, false);
                                    UpdateProgress(progressValue + 1);
                                }
                                Trace.WriteLine("DoDownload copy files finished.");
                                UpdateProgress(100);
                                downloadStep++;
                                break;
                            }
                    }
                }

                Trace.WriteLine("DoDownload finished, cancelled: " + cancelled);
                UpdateProgress(100);
                // A cancelled run keeps NeedUpdate set so that it is run again later; only a
                // finished run reloads the manager's data.
                iCloudData.NeedUpdate = cancelled;
                if (!cancelled)
                {
                    dataManager.ReloadData(iCloudData);
                }
                if (SyncComplete != null)
                {
                    SyncComplete.Invoke(this, new SyncCompletedEventArgs(null, cancelled ? TaskCompletionStatus.Cancelled : TaskCompletionStatus.Success, 0, string.Empty));
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("DoDownload domain: {0} error: {1}", currentDomain.ToString(), ex.Message));
                Trace.WriteLine(ex.StackTrace);
                // Any exception leaves the item needing an update and reports Failed, or Cancelled
                // if a cancel was requested.
                iCloudData.NeedUpdate = true;
                if (SyncComplete != null)
                {
                    SyncComplete.Invoke(this, new SyncCompletedEventArgs(null, cancelled ? TaskCompletionStatus.Cancelled : TaskCompletionStatus.Failed, 0, string.Empty));
                }
            }
        }

        /// <summary>
        /// Composite the downloaded data when it's not composited yet.
        /// </summary>
        private void CompositeData()
        {
            // Runs only for an uncomposited package. The worker waits only if the callback was set
            // and compositing started; otherwise it goes on with Composited unchanged.
            if (!iCloudData.Composited)
            {
                bDownloadDataCompleted = false;
                Trace.WriteLine("CompositeData start.");
                iCloudCompositor compositor = iCloudCMDHelper.Instance.CreateCompositor();
                iCloudCMDHelper.Instance.SetCompositorConfig(compositor, "DLProcessMsg_id", iCloudData.PackagePath);
                bool callbackSet = iCloudCMDHelper.Instance.SetCompositorCallback(compositor, this);
                bool started = iCloudCMDHelper.Instance.StartCompositing(compositor, iCloudData.PackagePath, iCloudData.BackupInfo);
                while (callbackSet && started && !bDownloadDataCompleted)
                {
                    Thread.Sleep(500);
                }
            }
        }

        private void UpdateiCloudDataInfo(bool composited)
        {
            // Persists the item as a DownloadRecord after setting Composited.
            iCloudData.Composited = composited;
            DownloadRecord record = new DownloadRecord(iCloudData);
            bool saved = iCloudDataHelper.AddUpdateDownloadRecord(record);
        }

        private void ParseManifest(string folder)
        {
            if (Directory.Exists(folder))
            {
                if (cancelled)
                {
                    return;
                }

                // Only a folder that holds the manifest file is parsed. OnManifestEntry then
                // renames each entry's file inside manifestFolder.
                string manifestFile = Path.Combine(folder, iCloudDataHelper.ManifestFileName);
                if (File.Exists(manifestFile))
                {
                    manifestFolder = folder;
                    int result = fileExtractor.ParseManifest(manifestFile, new BackupFileExtractor.ManifestEntryCallback(OnManifestEntry));
                }
            }
        }

        private int OnManifestEntry(string fileID, string fileName, string domain)
        {
            // Renames one extracted file from its ID to its manifest name, then returns -1 after a
            // cancel request and 0 otherwise.
            iCloudDataHelper.RenameManifestFile(manifestFolder, fileID, fileName);
            return !cancelled ? 0 : -1;
        }

        private int OnExtractProgress(long pos, long total, IntPtr userInfo)
        {
            // Progress callback for extraction with file mapping. It ignores the position and
            // returns -1 after a cancel request, 0 otherwise.
            return !cancelled ? 0 : -1;
        }

        private void CopyDomainFiles()
        {
            // Called from the copy-done callback. Each numbered subfolder 0 to 5 of the copied
            // domain goes into that index's group folder, created as needed, with names kept.
            // Several domains share one group folder, so a later file with the same name
            // overwrites an earlier one.
            for (int index = 0; index <= 5; index++)
            {
                string sourceFolder = Path.Combine(currentFolder, index.ToString());
                if (Directory.Exists(sourceFolder))
                {
                    if (cancelled)
                    {
                        return;
                    }

                    string targetFolder = GetDomainFolder(currentDomain, index, true);
                    CopyFiles(sourceFolder, targetFolder, true, false);
                }
            }
        }

        private string GetDomainFolder(iCloudFileType fileType, int index, bool create)
        {
            // Builds temp/index/group. CameraRoll and AppPhoto share the photo folder, AppVideo
            // uses the video folder, and the five message-type domains share the message folder.
            // Any other type gets temp/index alone, so index 2 with Contacts gives temp/2 plus
            // MessageFolderName. The folder is created only when create is true.
            string subFolder = string.Empty;
            switch (fileType)
            {
                case iCloudFileType.CameraRoll:
                case iCloudFileType.AppPhoto:
                    subFolder = iCloudDataHelper.PhotoFolderName;
                    break;
                case iCloudFileType.AppVideo:
                    subFolder = iCloudDataHelper.VideoFolderName;
                    break;
                case iCloudFileType.Messages:
                case iCloudFileType.MessageAttachments:
                case iCloudFileType.CallHistory:
                case iCloudFileType.Contacts:
                case iCloudFileType.Calendar:
                    subFolder = iCloudDataHelper.MessageFolderName;
                    break;
            }

            string folder = Path.Combine(downloadTempFolder, index.ToString());
            if (!string.IsNullOrEmpty(subFolder))
            {
                folder = Path.Combine(folder, subFolder);
            }
            if (!Directory.Exists(folder))
            {
                if (create)
                {
                    Directory.CreateDirectory(folder);
                }
            }
            return folder;
        }

        private bool ExtractFolder(string folder)
        {
            // Extracts a group folder into its ExtractFolderName subfolder and returns whether the
            // extractor returned 0. A missing folder or a cancel request also returns true, and an
            // exception returns false.
            if (cancelled)
            {
                return true;
            }

            if (Directory.Exists(folder))
            {
                try
                {
                    string extractFolder = Path.Combine(folder, iCloudDataHelper.ExtractFolderName);
                    if (!Directory.Exists(extractFolder))
                    {
                        Directory.CreateDirectory(extractFolder);
                    }

                    int result = 0;
                    if (!iCloudConfig.EnableFileMapping)
                    {
                        result = fileExtractor.Extract(folder, extractFolder);
                    }
                    else
                    {
                        result = fileExtractor.Extract(folder, extractFolder, new BackupFileExtractor.ExtractProgressCallback(OnExtractProgress));
                    }

                    if (result != 0)
                    {
                        Trace.WriteLine(string.Format("ExtractFolder failed, result: {0}", result));
                    }
                    return result == 0;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("ExtractFolder error: " + ex.Message);
                    Trace.WriteLine(ex.StackTrace);
                    return false;
                }
            }
            return true;
        }

        private void CopyFiles(string sourceFolder, string targetFolder, bool keepFileName, bool skipThumbnail)
        {
            if (cancelled)
            {
                return;
            }

            // Copies only the files at the top level; subfolders are not visited. A cancel stops
            // the copy between files.
            if (Directory.Exists(sourceFolder))
            {
                try
                {
                    DirectoryInfo dir = new DirectoryInfo(sourceFolder);
                    FileInfo[] files = dir.GetFiles();
                    foreach (FileInfo file in files)
                    {
                        if (cancelled)
                        {
                            return;
                        }
                        CopyFile(file, targetFolder, keepFileName, skipThumbnail);
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("CopyFiles error: " + ex.Message);
                    Trace.WriteLine(sourceFolder);
                }
            }
        }

        private void CopyFile(FileInfo file, string targetFolder, bool keepFileName, bool skipThumbnail)
        {
            try
            {
                // With keepFileName false, the target name comes from GetUniqueFileName. Either
                // way an existing target is overwritten. Errors are traced per file, so one
                // failure does not stop the rest.
                if (!keepFileName)
                {
                    string fileName = iCloudDataHelper.GetUniqueFileName(targetFolder, file.Name);
                    string targetFile = Path.Combine(targetFolder, fileName);
                    if (!IsThumbnail(file, skipThumbnail))
                    {
                        File.Copy(file.FullName, targetFile, true);
                    }
                }
                else
                {
                    string targetFile = Path.Combine(targetFolder, file.Name);
                    if (!IsThumbnail(file, skipThumbnail))
                    {
                        File.Copy(file.FullName, targetFile, true);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CopyFile error: " + ex.Message);
                Trace.WriteLine(file.FullName);
            }
        }

        private bool IsThumbnail(FileInfo file, bool checkThumbnail)
        {
            try
            {
                // Checks only when asked. A thumbnail is a .jpg, in any letter case, whose base
                // name ends in _1 to _4, so photo_3.JPG counts while photo_7.jpg and photo_3.png
                // do not.
                if (!checkThumbnail)
                {
                    return false;
                }
                if (file.Extension.ToLower() == ".jpg")
                {
                    string fileName = Path.GetFileNameWithoutExtension(file.Name).ToLower();
                    for (int index = 1; index < 5; index++)
                    {
                        if (fileName.EndsWith(string.Format("_{0}", index)))
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Update the progress percentage value.
        /// </summary>
        /// <param name="iProgress"></param>
        private void UpdateProgress(int iProgress)
        {
            // Without a handler, progressValue stays where it is, so the relative +1 steps in
            // DoDownload then add nothing.
            if (this.ReportProgressHandler != null)
            {
                if (iProgress > progressValue)
                {
                    this.ReportProgressHandler(this, new ProgressChangedEventArgs(iProgress, string.Empty));
                    progressValue = iProgress;
                }
            }
        }
        #endregion
    }
}
