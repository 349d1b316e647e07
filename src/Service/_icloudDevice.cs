using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.IO;
using System.ComponentModel;


namespace A
{
    class DAB:VAB,STB,OTB
    {
        QAB record;
        float progressScale=90f;
        ZALRELIN.Device.SyncCompletedHandler completedHandler;
        int stage;
        int lastProgress;
        Dictionary<ZALRELIN.Device.iCloudBackup.iCloudFileType, int> typeWeights;
        bool stopped;
        int typeIndex;
        ZALRELIN.Device.iCloudBackup.iCloudFileType currentType;
        bool failed;
        bool stepDone;

        List<ZALRELIN.Device.iCloudBackup.iCloudFileType> doneTypes;
        ZALRELIN.Device.iCloudBackup.DownloadRecord downloadRecord;

        public event ProgressChangedEventHandler LL;

        KJB owner;
        public DAB(KJB parent, YIB device, ZALRELIN.Device.SyncCompletedHandler handler,object state)
        {
            record = UKB.I(device);
            completedHandler = handler;
            typeIndex = -1;

            typeWeights = new Dictionary<ZALRELIN.Device.iCloudBackup.iCloudFileType,int>();
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.AppPhoto, 12);
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.AppVideo, 14);
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.Calendar, 5);
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.CallHistory, 5);
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.CameraRoll, 25);
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.Contacts, 8);
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.MessageAttachments, 15);
            typeWeights.Add(ZALRELIN.Device.iCloudBackup.iCloudFileType.Messages, 8);

            owner = parent;
            
        }

        #region "-- Backup Type List Support --"
        void LoadDoneTypes()
        {
            doneTypes = new List<ZALRELIN.Device.iCloudBackup.iCloudFileType>();

            downloadRecord = new ZALRELIN.Device.iCloudBackup.DownloadRecord(record);
            if (record.PL == EIB.DL)
            {
                downloadRecord.DownloadTypeList = record.ZL;

                String[] cs = record.ZL.Split(new String[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                foreach(String sType in cs)
                {
                    try
                    {
                        ZALRELIN.Device.iCloudBackup.iCloudFileType eTpye = (ZALRELIN.Device.iCloudBackup.iCloudFileType)Enum.Parse(typeof(ZALRELIN.Device.iCloudBackup.iCloudFileType), sType, true);
                        doneTypes.Add(eTpye);
                    }
                    catch (Exception eex)
                    {
                        Trace.WriteLine("EEG:" + sType);
                        Trace.WriteLine("EEG:" + eex.Message);
                    }
                }
            }
        }

        bool SkipIfDone()
        {
            //Skip option for Add Entry only
            if (doneTypes.Contains(currentType))
            {
                Trace.WriteLine("Skip due to added by user:" + currentType.ToString());

                //Move to next

                int nextProgress = GetBaseProgress(typeIndex + 1);
                ReportProgress(nextProgress);

                return true;   // Skip this one
            }
            return false;    // Not skip one
        }
        #endregion

        public void LW()
        {

            if (record.PL == EIB.Z)
            {
                Trace.WriteLine("EEG: LoadBackup, skip download for :" + record.I);
                NotifyCompleted(true, string.Empty, 0);
                return;
            }

            record.QL = true;
            bool queued = ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadThread), null);

        }

        bool CheckFinished()
        {
            if (stopped || typeIndex >= 8)
            {
                bool hasDownloaded = !String.IsNullOrEmpty(downloadRecord.DownloadTypeList);
                if (hasDownloaded)
                {
                    record.ZL = downloadRecord.DownloadTypeList;
                    record.PL = ZAB.I(downloadRecord.DownloadTypeList, 2);
                    bool saved = ZAB.I(downloadRecord);
                    if (record.PL == EIB.Z)
                    {
                        owner.BL(record);
                    }
                }
                NotifyCompleted(hasDownloaded, string.Empty, 0);
                return true;
            }
            return false;
        }

        int GetBaseProgress(int count)
        {
            int total = 0;
            for (int i = 0; i < count; i++)
            {
                int weight = typeWeights[(ZALRELIN.Device.iCloudBackup.iCloudFileType)i];
                total += weight + 1;
            }
            return total;
        }

        #region "ID:STB"
        public void I()
        {
            stopped = true;
            if (stage == 1)
            {
                Trace.WriteLine(String.Format("EEG: stopping iCloudImage for {0}", currentType.ToString()));
                bool photoStopped = MAB.I.WL();
            }
            else if (stage == 2)
            {
                Trace.WriteLine(string.Format("EEG: stopping iCloud for {0}", currentType.ToString()));
                bool snapshotStopped = MAB.I.VL();
            }
        }

        public void Z()
        {
            if (stage == 1)
            {
                Trace.WriteLine(String.Format("EEG: GetAlbumListFor iCloudImage for {0}", currentType.ToString()));
                bool result = MAB.I.DL();
            }
            else if (stage == 2)
            {
                Trace.WriteLine(String.Format("EEG: GetBackupListFor for {0}", currentType.ToString()));
                bool result = MAB.I.QL();
            }
        }

        public void DL()
        {
            if (stage == 1)
            {
                Trace.WriteLine(String.Format("EEG: GetAlbumListFor iCloudImage for {0}", currentType.ToString()));
                bool result = MAB.I.LL();
            }
            else if (stage == 2)
            {
                Trace.WriteLine(String.Format("EEG: GetSnapshotList for {0}", currentType.ToString()));
                MAB.I.BL();
            }
        }

        public void VL()
        {
            //Copy metadata:
            Trace.WriteLine(String.Format("EEG: DownloadComplete for {0} for fixing Metadata", currentType.ToString()));

            String destPath = Path.Combine(record.TL, ZAB.je);
            if (!String.IsNullOrEmpty(destPath))
            {
                String[] files = Directory.GetFiles(destPath);
                foreach (String mdPath in files)
                {
                    try
                    {
                        String destFile = Path.Combine(record.AL, Path.GetFileName(mdPath));                       
                        if (!File.Exists(destFile))
                        {
                            File.Copy(mdPath, destFile);                           
                        }
                    }
                    catch
                    {
                        //Ignore
                    } 
                }
            }
        }

        public void OL()
        {
            Trace.WriteLine(String.Format("EEG: DownloadFailed for {0}", currentType.ToString()));
        }

        public void PL()
        {
        }

        public void SL()
        {
        }

        public void XL()
        {
        }

        public void NL(long downloaded, long total)
        {
            if (downloaded > total || total <= 0)
            {
                return;
            }

            int baseProgress = GetBaseProgress(typeIndex);
            int weight = typeWeights[currentType];

            int progress = baseProgress + (int)(downloaded * progressScale / total) * weight / 100;

            ReportProgress(progress);
        }

        public void IL()
        {
        }
        public void JL()
        {
            Trace.WriteLine(string.Format("EEG: OnPhotoDownloadCancelled for {0}", currentType.ToString()));
            stepDone = true;
        }
        public void AL(uint status)
        {
            Trace.WriteLine(string.Format("EEG: OnPhotoDownloadCompleted for {0}, status={1}", currentType.ToString(), status));
            if (!stopped)
            {
                if (status != 1533 && status != 1532)
                {
                    //Error
                    failed = true;
                    stepDone = true;

                    NotifyCompleted(false, GEB.I(10235), (int)status);
                    return;
                }
            }
            stepDone = true;
        }
        public void TL(uint current, uint count, string name)
        {

        }
        public void HL()
        {
            Trace.WriteLine(string.Format("EEG: OnPhotoDownloadSkipped for {0}", currentType.ToString()));
        }
        public void ZL()
        {
            Trace.WriteLine(string.Format("EEG: OnSnapshotDownloadSuccessed for {0}", currentType.ToString()));
            downloadRecord.AddDownloadedType(currentType);
            stepDone = true;
        }
        public void GL(uint status, string message)
        {
            Trace.WriteLine(string.Format("EEG: OnSnapshotDownloadFiled for {0}, status={1}, {2}", currentType.ToString(), status, message));
            if (!stopped)
            {
                //Add done record
                downloadRecord.AddDownloadedType(currentType);
            }
            stepDone = true;
        }

        public void YL(uint status)
        {

        }
        #endregion

        #region "Utility"

        void NotifyCompleted(bool succeeded, String message, int errorCode)
        {

            //For download cancelled, we need message to let device got finished message
            // Application will ignore user cancelled

            ReportProgress(100);
            if (succeeded)
            {
                completedHandler(this, new ZALRELIN.Device.SyncCompletedEventArgs(null, ZALRELIN.Device.SyncCompletedResultCode.Success, 0, String.Empty));
            }
            else
            {
                completedHandler(this, new ZALRELIN.Device.SyncCompletedEventArgs(null, stopped ? ZALRELIN.Device.SyncCompletedResultCode.Cancelled : ZALRELIN.Device.SyncCompletedResultCode.Failure, errorCode, message));
            }
        }

        void ReportProgress(int iProgress)
        {
            Trace.WriteLine(String.Format("EEG: try update iProgress {0}", iProgress));
            if (iProgress >= 100)
            {
                iProgress = 100;
            }

            ProgressChangedEventHandler handler = LL;
            if (handler != null && iProgress > lastProgress)
            {
                handler(this, new ProgressChangedEventArgs(iProgress, null));
                lastProgress = iProgress;
            }
        }

        #endregion
        #region "-- Thread Entry  --"
        void DownloadThread(object data)
        {
            //Remove done ones
            LoadDoneTypes();

            FAB session = MAB.I.rv();
            WTB snapshotSession = MAB.I.rw();
            KAB albumSession = MAB.I.ry(session);

            while (true)
            {
                try
                {
                    typeIndex++;
                    

                    if (CheckFinished())
                    {
                        //Exit, Grand total done
                        break;
                    }

                    //Reset parameters;
                    stage = 0;
                    stepDone = false;

                    currentType = (ZALRELIN.Device.iCloudBackup.iCloudFileType)typeIndex;

                    if (SkipIfDone())
                    {
                        continue;
                    }

                    //Download iCloudImage
                    MAB.I.I(session, albumSession, currentType.ToString());

                    if (!Directory.Exists(record.AL))
                    {
                        DirectoryInfo createdDir = Directory.CreateDirectory(record.AL);
                    }

                    MAB.I.I(session, record.AL);
                    if (MAB.I.Z(session, record.JL.DeviceIndex, record.JL.FileIndex))
                    {
                        if (CheckFinished())
                        {
                            break;
                        }

                        stage = 1;
                        bool photoStarted = MAB.I.I(session, this as STB);
                        MAB.I.DL(session);

                        while (!stepDone)
                        {
                            Thread.Sleep(1000);
                        }

                        if (failed)
                        {
                            break;
                        }

                        //Cancelled by user
                        if (CheckFinished())
                        {
                            break;
                        }

                        //Snapshot

                        stage = 2;
                        stepDone = false;

                        MAB.I.I(snapshotSession, currentType.ToString(), record.AL);
                        bool snapshotStarted = MAB.I.I(snapshotSession, this as OTB);

                        bool snapshotPathSet = MAB.I.Z(snapshotSession, record.AL, record.JL); 

                        while (!stepDone)
                        {
                            Thread.Sleep(1000);
                        }

                        ReportProgress(lastProgress + 1);
                    }
                }
                catch (Exception ee)
                {
                    Trace.WriteLine(String.Format("EEG: Exception while doing iCloud download for {0}, err:{1}", currentType.ToString(), stage, ee.Message));
                    Trace.WriteLine(ee.StackTrace);
                }
            }
        }
        #endregion
    }
}
