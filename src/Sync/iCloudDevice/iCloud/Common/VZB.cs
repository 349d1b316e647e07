using System;
using ZALRELIN.Device;

namespace A
{
    internal class CloudFile : XKQ<XLV>, DTP, XZB, UAP, IKQ, XJP, WRN// 文件, 实际持有ItemData, 从中获取item的属性
    {
        private CloudAlbum m_album;
        private CloudVersionInfoList m_versionInfoList;
        internal int m_version;

        internal CloudFile(CloudAlbum album)
        {
            m_versionInfoList = new CloudVersionInfoList(this);
            m_album = album;

            ID = new Random(Guid.NewGuid().GetHashCode()).Next();
            if (String.IsNullOrEmpty(QT.I))
            {
                QT.I = Guid.NewGuid().ToString().ToUpper();
            }
        }

        internal CloudFile(CloudAlbum album, XLV itemData)
            : base(itemData)
        {
            m_album = album;

            // 这里要重新计算文件的counter
            if (((HTP)itemData).I > album.Container.m_counterFile)
            {
                album.Container.m_counterFile = ((HTP)itemData).I;
            }

            m_versionInfoList = new CloudVersionInfoList(this);
        }

        protected override void CX(MKQ opType)
        {
            base.CX(opType);
            if (base.WY == (RKQ)8)
            {
                m_versionInfoList.Clear();
            }
        }

        public XJN SyncItem(ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object obj)
        {
            return null;
        }

        public CloudAlbum Album
        {
            get { return m_album; }
        }

        public int ID
        {
            get { return ((HTP)QT).I; }
            set { ((HTP)QT).I = value; }
        }

        public string FileName
        {
            get { return QT.I; }
        }

        #region ZAP 成员

        public string Identifier
        {
            get
            {
                return ((HTP)QT).DL;
            }
            set
            {
                ((HTP)QT).DL = value;
            }
        }

        public string Title
        {
            get
            {
                return ((HTP)QT).Z;
            }
            set
            {
                ((HTP)QT).Z = value;
            }
        }

        public int Order
        {
            get
            {
                int order = QT.Z;
                if (order >= 0)
                {
                    return order;
                }
                if (m_album != null)
                {
                    return m_album.NL;
                }
                return order;
            }
            set
            {
                QT.Z = value;
            }
        }
        #endregion

        QTP DTP.Versions
        {
            get { return m_versionInfoList; }
        }

        internal CloudVersionInfoList Versions
        {
            get { return m_versionInfoList; }
        }
    }
}
