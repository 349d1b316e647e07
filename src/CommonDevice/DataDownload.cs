/*
 * Drives one backup's download through the iCloud command helper and then its compositing, turning
 * the helper's callbacks into progress events and one completion call. StartDownloadiCloudData
 * sets up a downloader and registers this object as its callback, and the OnCMD methods then
 * arrive as the work runs. Download progress fills 0 to 90 percent. OnCMDiCloudDone switches to
 * compositing, whose count fills 90 to 100, and OnCMDiCloudCompositingDone or an error ends the
 * task. _downloading decides whether pause, resume and cancel reach the downloader or the
 * compositor, and _taskFinished turns them into no-ops once the completion handler has run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using IOSData;
using ZALRELIN.Device;
using ZALRELIN.Device.iCloudBackup;
using TaskCompletionStatus = ZALRELIN.Device.Base.SyncResult;

namespace DeviceChannel
{
    /// <summary>
    /// Download data from iCloud service method is here.
    /// </summary>
    internal class iCloudDevice : IiCloudDataDownloader, IiCloudDownloadCallback, IiCloudCompositeCallback
    {
        private const string initialFolders = "Messages|MessageAttachments|CallHistory|Contacts|CameraRoll|AppPhoto|AppVideo|Calendar";

        #region Private Member
        /// <summary>
        /// Backup being downloaded. Its DownloadState, Composited and NeedUpdate values are changed
        /// here and saved through UpdateiCloudDataInfo.
        /// </summary>
        private iCloudData _icloudDataItem;
        private SyncCompletedHandler _syncCompleted;
        private object _state;
        /// <summary>
        /// Last progress percent reported. It only rises, and it only advances while a
        /// ReportProgressHandler is attached. OnCMDiCloudDomainBegin reads it to decide whether a
        /// failure is recorded on the item.
        /// </summary>
        private int _progressValue;
        /// <summary>
        /// Set whenever UpdateDownloadState ends the task. After that, cancel, pause and resume
        /// return at once.
        /// </summary>
        private bool _taskFinished;
        /// <summary>
        /// Set by CancelDownload. OnCMDiCloudError reads it, so a cancelled run is saved with
        /// Composited false.
        /// </summary>
        private bool _cancelled;
        private iCloudDataManager _dataManager;
        /// <summary>
        /// Share of the progress bar given to the download phase; compositing fills the rest, from
        /// 90 to 100.
        /// </summary>
        private float _downloadPercent = 90f;
        /// <summary>
        /// True until OnCMDiCloudDone or OnCMDiCloudDomainBegin clears it. While true, pause,
        /// resume and cancel go to the downloader; once false, they go to the compositor.
        /// </summary>
        private bool _downloading = true;
        #endregion

        public event ProgressChangedEventHandler ReportProgressHandler;

        /// <summary>
        /// Only stores the inputs; no work starts until StartDownloadiCloudData. data must be an
        /// iCloudData, because the cast throws otherwise.
        /// </summary>
        public iCloudDevice(iCloudDataManager manager, IiCloudBackup data, SyncCompletedHandler completed, object state)
        {
            _icloudDataItem = (iCloudData)data;
            _syncCompleted = completed;
            _state = state;
            _dataManager = manager;
        }

        #region Download app data from iCloud
        /// <summary>
        /// Start download backup data from iCloud service
        /// </summary>
        public void StartDownloadiCloudData()
        {
            // A backup already marked Completed skips the download and reports success at once,
            // with progress lifted to 100.
            if (_icloudDataItem.DownloadState == DownloadStatus.Completed)
            {
                UpdateDownloadState(true, string.Empty, 0);
                return;
            }

            Trace.WriteLine(string.Format("StartDownloadiCloudData AppleID: {0} Record index: {1} BackupTime: {2} Type: {3}",
                _icloudDataItem.AppleID, _icloudDataItem.DataLabel, _icloudDataItem.BackupTime.ToString(), _icloudDataItem.UDID));

            _icloudDataItem.NeedUpdate = true;
          
            iCloudDownloader command = iCloudCMDHelper.Instance.CreateDownloader();
            DBHelper commandDBHelper = iCloudCMDHelper.Instance.iCloudDownloadDBHelper(command);

            iCloudCMDHelper.Instance.SetDownloadConfig(command, commandDBHelper, "DLProcessMsg_id");

            // Initial folders and download iCloud data
            if (!Directory.Exists(_icloudDataItem.PackagePath))
            {
                DirectoryInfo dir = Directory.CreateDirectory(_icloudDataItem.PackagePath);
            }
            // The package folder is created first so that the helper can set up its folders inside
            // it.
            bool initialFolder = iCloudCMDHelper.Instance.CMDiCloudInitialFolder(command, _icloudDataItem.PackagePath);

            // If the download is set up, this object is registered for callbacks and the helper
            // process is run, and results then arrive through the OnCMD methods below. If it
            // cannot be set up, failure is reported right away with no error code.
            if (iCloudCMDHelper.Instance.CMDiCloudDownload(command, _icloudDataItem.BackupInfo.DeviceIndex, _icloudDataItem.BackupInfo.FileIndex))
            {
                bool DownloadInfoRet = iCloudCMDHelper.Instance.CMDiCloudSaveDownloadInfo(command, this);
                bool runiCloudProcess = iCloudCMDHelper.Instance.CMDRunIniCloudProcess(command);
            }
            else
            {
                Trace.WriteLine("StartDownloadiCloudData can't download data from iCloud!");
                UpdateDownloadState(false, string.Empty, 0);
            }
        }

        public void CancelDownload()
        {
            try
            {
                if (_taskFinished)
                {
                    return;
                }

                _cancelled = true;
                Trace.WriteLine("CancelDownload downloading: " + _downloading);
                // Cancels whichever phase is running. The _cancelled flag set above also makes a
                // later OnCMDiCloudError save Composited as false.
                if (_downloading)
                {
                    iCloudCMDHelper.Instance.CancelDownload();
                }
                else
                {
                    iCloudCMDHelper.Instance.CancelCompositing();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("CancelDownload error: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
        }

        public void PauseDownload()
        {
            if (_taskFinished)
            {
                return;
            }

            Trace.WriteLine("PauseDownload downloading: " + _downloading);
            if (_downloading)
            {
                iCloudCMDHelper.Instance.PauseDownload();
            }
            else
            {
                iCloudCMDHelper.Instance.PauseCompositing();
            }
        }

        public void ResumeDownload()
        {
            if (_taskFinished)
            {
                return;
            }

            Trace.WriteLine("ResumeDownload downloading: " + _downloading);
            if (_downloading)
            {
                iCloudCMDHelper.Instance.ResumeDownload();
            }
            else
            {
                iCloudCMDHelper.Instance.ResumeCompositing();
            }
        }

        #endregion

        #region iCloudCMD progress method
        public void OnCMDiCloudPrepare()
        {
            Trace.WriteLine("OnCMDiCloudPrepare");

            // Copies each file of the ConfigFolderName folder under LocalFolder into the package
            // folder and leaves files that already exist there untouched. A file that fails to
            // copy is skipped without a trace.
            string configFolder = Path.Combine(_icloudDataItem.LocalFolder, iCloudDataHelper.ConfigFolderName);
            if (!string.IsNullOrEmpty(configFolder))
            {
                string[] files = Directory.GetFiles(configFolder);
                foreach (string file in files)
                {
                    try
                    {
                        string target = Path.Combine(_icloudDataItem.PackagePath, Path.GetFileName(file));
                        if (!File.Exists(target))
                        {
                            File.Copy(file, target);
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public void OnCMDiCloudBegin()
        {
            Trace.WriteLine("OnCMDiCloudBegin");
        }

        public void OnCMDiCloudLoginDone()
        {
            Trace.WriteLine("OnCMDiCloudLoginDone");
        }

        public void OnCMDiCloudGetListBegin()
        {
            Trace.WriteLine("OnCMDiCloudGetListBegin");
        }

        public void OnCMDiCloudGetListDone()
        {
            Trace.WriteLine("OnCMDiCloudGetListDone");
        }

        public void OnCMDiCloudProgress(long pos, long total)
        {
            // Maps downloaded bytes onto 0 to 90 percent: pos 500 of total 1000 gives 500 × 90 /
            // 1000 = 45. A call whose pos exceeds total is dropped.
            if (pos > total)
            {
                return;
            }
            int percent = (int)(pos * _downloadPercent / total);

            UpdateDownloadState(percent, pos, total);
        }

        public void OnCMDiCloudDownloadBegin()
        {
            Trace.WriteLine("OnCMDiCloudDownloadBegin");
        }

        public void OnCMDiCloudDone()
        {
            // End of the download phase. It lifts progress to 90 and marks the item Completed, so
            // later record saves also reload the manager's data. It then switches routing to the
            // compositor before starting compositing.
            Trace.WriteLine("OnCMDiCloudDone start!");

            UpdateProgress((int)_downloadPercent);
            _icloudDataItem.DownloadState = DownloadStatus.Completed;
            _downloading = false;
            StartCompositing();
        }

        public void OnCMDiCloudDomainBegin(uint errorCode)
        {
            // Ends the task as failed, passing on the helper's code. The failure is stored on the
            // item only when at least 5 percent had been reported; an earlier interruption leaves
            // the stored state as it was.
            Trace.WriteLine(string.Format("OnCMDiCloudDomainBegin progress: {0} errorCode: {1}", _progressValue, errorCode));

            _downloading = false;
            if (_progressValue >= 5)
            {
                _icloudDataItem.DownloadState = DownloadStatus.Failed;
                UpdateiCloudDataInfo(false);
            }
            UpdateDownloadState(false, "DownLoadInterrupt_id", (int)errorCode);
        }

        public void OnCMDiCloudDomainDone(uint domainIndex, uint subdomainIndex, string domainName)
        {
            Trace.WriteLine(string.Format("OnCMDiCloudDomainDone domainIndex:{0} subdomainIndex:{1} domainName:{2}", domainIndex, subdomainIndex, domainName));
        }

        public void OnCMDiCloudCompositingBegin()
        {
        }

        public void OnCMDiCloudCompositingDone()
        {
            // Normal end of the task. The record is saved as composited, and because the state is
            // already Completed this also reloads the manager's data; success is reported
            // afterwards.
            Trace.WriteLine("OnCMDiCloudCompositingDone start!");

            UpdateiCloudDataInfo(true);
            UpdateDownloadState(true, string.Empty, 0);
        }

        /// <summary>
        /// Handle errors when call iCloudCMD function. 
        /// </summary>
        /// <param name="iErrorCode"></param>
        /// <param name="errorInfo"></param>
        public void OnCMDiCloudError(uint iErrorCode, string errorInfo)
        {
            Trace.WriteLine("OnCMDiCloudError");

            // Saves Composited as true unless CancelDownload was called, then ends the task as
            // failed with the helper's code and text.
            UpdateiCloudDataInfo(!_cancelled);
            UpdateDownloadState(false, errorInfo, (int)iErrorCode);            
        }

        public void OnCMDiCloudCompositingCount(uint count)
        {
            // Maps the compositing count onto 90 to 100: count 50 gives 90 + 500 / 100 = 95.
            // Integer division drops the remainder, so count 55 also gives 95.
            int percent = 90 + (int)(count * 10 / 100);

            UpdateProgress(percent);
        }

        #endregion

        #region Internal Method
        /// <summary>
        /// Composite the downloaded data.
        /// </summary>
        private void StartCompositing()
        {
            Trace.WriteLine("StartCompositing");

            // Builds a compositor for the package folder and registers this object for its
            // callbacks. If registration or start fails, the task ends as failed and Composited is
            // saved as false.
            iCloudCompositor compositor = iCloudCMDHelper.Instance.CreateCompositor();
            iCloudCMDHelper.Instance.SetCompositorConfig(compositor, "DLProcessMsg_id", _icloudDataItem.PackagePath);
            bool callbackSet = iCloudCMDHelper.Instance.SetCompositorCallback(compositor, this);
            bool started = iCloudCMDHelper.Instance.StartCompositing(compositor, _icloudDataItem.PackagePath, _icloudDataItem.BackupInfo);
            if (!callbackSet || !started)
            {
                UpdateiCloudDataInfo(false);
                UpdateDownloadState(false, string.Empty, 0);
            }
        }

        /// <summary>
        /// Update iCloud data info.
        /// </summary>
        private void UpdateiCloudDataInfo(bool composited)
        {
            // Persists the item as a DownloadRecord after setting Composited. The manager reloads
            // its data only when the item is Completed.
            _icloudDataItem.Composited = composited;
            DownloadRecord record = new DownloadRecord(_icloudDataItem);
            iCloudDataHelper.AddUpdateDownloadRecord(record);

            if (_icloudDataItem.DownloadState == DownloadStatus.Completed)
            {
                _dataManager.ReloadData(_icloudDataItem);
            }
        }
        /// <summary>
        /// Update download state with fixed progress
        /// </summary>
        /// <param name="taskDone"></param>
        private void UpdateDownloadState(bool taskDone, string info, int errorCode)
        {
            // The task is marked finished before the handler is invoked, so controls called from
            // inside the handler already see it as finished. Success goes through UpdateProgress,
            // which reports 100 only if it is higher than the last value.
            _taskFinished = true;

            if (taskDone)
            {
                UpdateProgress(100);
                _syncCompleted.Invoke(this, new SyncCompletedEventArgs(null, TaskCompletionStatus.Success, 0, string.Empty));
            }
            else
            {
                _syncCompleted.Invoke(this, new SyncCompletedEventArgs(null, TaskCompletionStatus.Failed, errorCode, info));
            }
        }
        /// <summary>
        /// Update the progress percentage value. The max is 100.
        /// </summary>
        /// <param name="iProgress"></param>
        /// <param name="pos"></param>
        /// <param name="total"></param>
        private void UpdateDownloadState(int iProgress, long pos, long total)
        {
            // Clamps the value to 100 and reports only values not below the last one, so progress
            // never moves back; a value equal to the last one is reported again. A message text is
            // filled in only during download with a known total.
            if (iProgress >= 100)
            {
                iProgress = 100;
            }

            if (this.ReportProgressHandler != null && iProgress >= _progressValue)
            {
                string progressMsg = string.Empty;
                if (_downloading && total > 0)
                {
                    Trace.WriteLine(string.Format("Percentage:{0} Position:{1}", iProgress, pos));
                    progressMsg = string.Format("DownLoadProgress_id", pos, total);
                }
                this.ReportProgressHandler(this, new ProgressChangedEventArgs(iProgress, progressMsg));

                _progressValue = iProgress;
            }

        }
        /// <summary>
        /// Update the progress percentage value. The max is 100.
        /// </summary>
        /// <param name="iProgress"></param>
        private void UpdateProgress(int iProgress)
        {
            // Skips values equal to the last one, so repeated calls raise no duplicate events.
            if (iProgress > _progressValue)
            {
                UpdateDownloadState(iProgress, 0, 0);
            }
        }
        #endregion
    }
}
