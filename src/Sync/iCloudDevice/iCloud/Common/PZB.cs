using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
    internal class CloudVersionInfoList : DataItemList<CloudVersionInfo, WTP>, QTP//每张照片保存一个版本
    {
        private CloudFile m_file;

        private EIN m_syncState;
        public CloudVersionInfoList(CloudFile file)
        {
            m_file = file;
        }

        WTP QTP.AddVersion(string fileName, string path, string str, ZALRELIN.Device.MediaType mediaType)
        {
            return this.AddVersion(fileName, path, str, mediaType);
        }

        public CloudVersionInfo AddVersion(string fileName, string path, string str, ZALRELIN.Device.MediaType mediaType)
        {
            CloudVersionInfo versionInfo = new CloudVersionInfo(m_file, fileName, path, str, mediaType);
            this.Add(versionInfo);
            return versionInfo;
        }

        public XJN SyncList(ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            BYB versionInfoSyncronizer = new BYB(this, false, completedHandler, obj);
            bool started = versionInfoSyncronizer.PL();
            return versionInfoSyncronizer;
        }

        public XJN SyncItem(ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            return SyncItem(completedHandler, (ZALRELIN.Device.SyncItemCompletedHandler)null, obj);
        }

        public XJN SyncItem(ZALRELIN.Device.SyncCompletedHandler completedHandler, ZALRELIN.Device.SyncItemCompletedHandler itemCompletedHandler, object obj)
        {
            return null;
        }

        public WTP Find(object id)
        {
            foreach (WTP item in this)
            {
                if (object.Equals(((RJP)item).ID, id))
                {
                    return item;
                }
            }
            return null;
        }

        public CloudFile File
        {
            get { return m_file; }
        }

        #region IItemCollection 成员
        public UIN Options
        {
            get { return (UIN)5; }
        }

        public EIN SyncState
        {
            get { return m_syncState; }
            internal set { m_syncState = value; }
        }

        public KIN ItemKind
        {
            get { return (KIN)1; }
        }
        #endregion

        void QTP.Clear()
        {
            base.Clear();
        }

        bool QTP.RemoveItem(WTP item)
        {
            return base.Remove(item);
        }

        void QTP.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        WTP QTP.get_Item(int index)
        {
            return base[index];
        }

        int HIN.SyncVersion
        {
            get { return base.AU; }
        }
    }
}
