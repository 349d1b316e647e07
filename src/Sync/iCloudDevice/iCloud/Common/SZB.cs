using System;
using ZALRELIN.Device;

namespace A
{
    internal class CloudAlbum : XKQ<NLV>, FAP, XZB, XJP, IKQ, WRN//相簿类
    {
        private CloudContainer m_photoContainer;
        private CloudFileList m_files;
        internal int m_version; // sync version

        #region event methods
        private void OnItemSyncCompleted(object sender, HKQ result)
        {
            MKQ opType = result.I;
            if (opType == (MKQ)16 || opType == (MKQ)1 || opType == (MKQ)2)
            {
                if (base.WY == (RKQ)2)
                {
                    base.CG();
                }
            }
        }

        protected override void CX(MKQ opType)
        {
            base.CX(opType);
            if (base.WY == (RKQ)8)
            {
                m_files.Clear();
            }
        }
        #endregion

        #region RequestMethods
        public XJN SyncList(ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            YMN result = new YMN(completedHandler, obj);
            result.PL();
            return result;
        }

        public XJN SyncItem(ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object obj)
        {
            return null;
        }

        public DTP AddFile(string fileName, string path, LTP stateValue, ZALRELIN.Device.SyncCompletedHandler completedHandler, out XJN transfer)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region public property
        public CloudContainer Container
        {
            get { return m_photoContainer; }
        }

        public string ItemGuid
        {
            get { return QT.Z; }
            internal set { QT.Z = value; }
        }

        public string Name
        {
            get { return QT.DL; }
            set { QT.DL = value; }
        }

        public int FileCount
        {
            get
            {
                if (m_files.SyncState == (EIN)2)
                {
                    return Files.Count;
                }

                return ((ZTP)QT).Z;
            }
        }

        public int AssetCount
        {
            get
            {
                return ((ZTP)QT).DL;
            }
        }

        public string[] AlbumTypes
        {
            get
            {
                return ((ZTP)QT).I;
            }
            set
            {
                ((ZTP)QT).I = value;
            }
        }

        public CloudFileList Files
        {
            get { return m_files; }
        }

        EAP FAP.Files
        {
            get { return m_files; }
        }
        #endregion

        #region IPhotoInfo
        public bool KeepLocal
        {
            get
            {
                bool bookmark = QT.I;
                if (bookmark)
                {
                    return bookmark;
                }
                foreach (DTP file in m_files)
                {
                    if (((UAP)file).LJ == (LTP)2)
                    {
                        bookmark = true;
                        QT.I = bookmark;
                        break;
                    }
                }
                return bookmark;
            }
            set
            {
                QT.I = value;
                LTP state = value ? (LTP)2 : (LTP)0;
                foreach (DTP file in m_files)
                {
                    ((UAP)file).LJ = state;
                }
            }
        }

        public LTP TransferState
        {
            get
            {
                int localCount = 0;
                int remoteCount = 0;
                foreach (DTP file in m_files)
                {
                    LTP stateValue = ((UAP)file).LJ;
                    if (stateValue == (LTP)2)
                    {
                        ++localCount;
                    }
                    else if (stateValue == (LTP)1 || stateValue == (LTP)0)
                    {
                        ++remoteCount;
                    }
                }

                LTP stateInt;
                if (localCount == 0 && remoteCount == 0)
                {
                    stateInt = QT.I ? (LTP)2 : (LTP)0;
                }
                else if (localCount > 0 && remoteCount > 0)
                {
                    stateInt = (LTP)(-1);
                }
                else if (localCount > 0)
                {
                    stateInt = (LTP)2;
                }
                else if (remoteCount > 0)
                {
                    stateInt = (LTP)0;
                }
                else
                {
                    stateInt = (LTP)(-1);
                }
                return stateInt;
            }
        }
        #endregion
    }
}
