using System.Collections.Generic;

namespace A
{
    class CloudContainer : ZAP, XNP// 容器
    {
        private YJB m_device;               // 设备
        private CloudAlbumList m_albums;    // 相簿
        private CloudFileList m_files;      // 文件
        internal string m_containerGuid;
        internal string m_version;
        internal string m_albumListVersion;
        internal string m_ownerDsid;
        internal int m_folderId;
        internal int m_counterFile = 0;
        internal bool m_isSharedAlbumContainer = false;
        internal IList<string> m_sharedAlbumList = null;

        CAP m_maxPackageSize = (CAP)18;

        public CloudContainer(YJB device)
        {
            m_device = device;

            m_albums = new CloudAlbumList(this);

            m_files = new CloudFileList(this);
        }

        #region ZAP 成员

        public DTP AddPhoto(
            string filePath,
            string fileName,
            LTP stateValue,
            ZALRELIN.Device.SyncCompletedHandler comletedHandler,
            out XJN action)
        {
            action = null;
            return null;
        }

        public XJN CreateItem(ZALRELIN.Device.SyncCompletedHandler comletedHandler, object obj)
        {
            m_albums.ListClear();
            return new VJN(true, comletedHandler, obj);
        }
        #endregion

        internal bool IsSharedAlbumContainer
        {
            get { return m_isSharedAlbumContainer; }
        }

        public YJB Device
        {
            get { return m_device; }
        }

        public int Count
        {
            get
            {
                if (m_albums.SyncState == (EIN)2)
                {
                    int count = 0;
                    foreach (var item in m_albums)
                    {
                        var album = NUB.I(item);
                        count += album.Files.Count;
                    }
                    return count;
                }
                else if (m_files.SyncState == (EIN)2)
                {
                    return m_files.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        #region ZAP 成员

        KAP ZAP.Albums
        {
            get { return m_albums; }
        }

        public CloudAlbumList Albums
        {
            get { return m_albums; }
        }

        EAP ZAP.Files
        {
            get { return Files; }
        }

        public CloudFileList Files
        {
            get { return m_files; }
        }

        public CAP MaxPackageSize
        {
            get { return m_maxPackageSize; }
        }

        public string[] ImageExtensions
        {
            get
            {
                string[] extArray = new string[12]
                {
                        GEB.I(22291),GEB.I(22305),GEB.I(22298),GEB.I(22284),GEB.I(27990),GEB.I(27997),
                        GEB.I(28004),GEB.I(28011),GEB.I(28018),GEB.I(28025),GEB.I(28032),GEB.I(28039)
                };
                return extArray;
            }
        }

        public JXP DeviceOrientation
        {
            get
            {
                return MNS.DL(m_device.AW.ScreenSize, (ZALRELIN.Device.MediaType)(2), (HOB)(2));
            }
        }

        #endregion

        NNP XNP.MaxPackageSizeType
        {
            get { return (NNP)46; }
        }

        #region 事件
        public event GAP QueueCompleted
        {
            add { }
            remove { }
        }
        #endregion
    }
}
