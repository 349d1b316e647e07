using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device;

namespace A
{
    internal class CloudFileList : DataItemList<CloudFile, DTP>, EAP//相簿内的照片
    {
        private CloudContainer m_photoContainer;
        private CloudAlbum m_album;
        private EIN m_syncState;
        private int m_version;
        private bool m_isLibrary;

        internal CloudFileList(CloudAlbum album)
        {
            m_album = album;
            m_photoContainer = album.Container;
        }

        internal CloudFileList(CloudContainer photoContainer)
        {
            m_isLibrary = true;
        }

        public XJN SyncList(ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            QYB ands = new QYB(this, false, completedHandler, obj);
            var started = ands.PL();
            return ands;
        }

        #region ZAP 成员
        DTP EAP.Find(int id)
        {
            return this.Find(id);
        }

        public CloudFile Find(int id)
        {
            foreach (var item in this)
            {
                CloudFile file = RUB.I(item);
                if (file.ID == id)
                {
                    return file;
                }
            }
            return null;
        }
        #endregion

        protected override void CX(HKQ result)
        {
            base.CX(result);
            CloudFile file = RUB.I(result.I);
            List<string> list;
            string text;
            MKQ opType = result.I;
            switch (opType)
            {
                case (MKQ)16:
                    if (file.QJ == (VTP)1)
                    {
                        if (!string.IsNullOrEmpty(file.Identifier))
                        {
                            list = new List<string>(m_album.AlbumTypes);
                            text = list.Find(delegate(string entry)
                            {
                                if (entry.Contains(GEB.I(49793)) || file.Identifier.Contains(GEB.I(49793)))
                                {
                                    return string.Equals(entry, file.Identifier, StringComparison.InvariantCultureIgnoreCase);
                                }
                                return CEN.WL(entry, file.Identifier, true);
                            });
                            if (string.IsNullOrEmpty(text))
                            {
                                list.Add(file.Identifier);
                            }
                            m_album.AlbumTypes = list.ToArray();
                        }
                    }
                    break;
                case (MKQ)1:
                    list = new List<string>(m_album.AlbumTypes);
                    text = list.Find(delegate(string entry)
                    {
                        return CEN.WL(entry, file.Identifier, true);
                    });
                    if (!string.IsNullOrEmpty(text))
                    {
                        list.Remove(text);
                    }
                    m_album.AlbumTypes = list.ToArray();
                    break;
                case (MKQ)8:
                    break;
                default:
                    break;
            }
        }

        public XJN SyncItem(ZALRELIN.Device.SyncCompletedHandler comletedHandler, object obj)
        {
            return SyncItem(comletedHandler, null, obj);
        }

        public XJN SyncItem(ZALRELIN.Device.SyncCompletedHandler comletedHandler, ZALRELIN.Device.SyncItemCompletedHandler itemCompletedHandler, object obj)
        {
            return null;
        }

        public CloudFile Add(LTP stateValue, string path, string str)
        {
            CloudFile file = new CloudFile(m_album, path, str, stateValue);
            file.m_version = m_version = m_version + 1;
            CloudFile fileEx = file;
            CloudContainer container = m_album.Container;
            fileEx.ID = container.m_counterFile = container.m_counterFile + 1;

            this.Add(file);
            return file;
        }

        DTP EAP.Add(LTP stateValue, string path, string str)
        {
            return this.Add(stateValue, path, str);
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

        public CloudAlbum Album
        {
            get { return m_album; }
        }

        public bool IsLibrary
        {
            get { return m_isLibrary; }
        }

        void EAP.Clear()
        {
            base.Clear();
        }

        bool EAP.RemoveItem(DTP item)
        {
            return base.Remove(item);
        }

        void EAP.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        DTP EAP.get_Item(int index)
        {
            return base[index];
        }

        int HIN.SyncVersion
        {
            get { return base.AU; }
        }
    }

}
