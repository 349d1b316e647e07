using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
    internal class CloudAlbumList : DataItemList<CloudAlbum, FAP>, KAP//相簿数据列表
    {
        private CloudContainer m_photoContainer;
        private EIN m_syncState;
        private int m_version;

        internal CloudAlbumList(CloudContainer photoContainer)
        {
            m_photoContainer = photoContainer;
        }

        public XJN SyncList(ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            YMN albumSyncronizer = SyncList(true, completedHandler, obj);
            bool started = albumSyncronizer.PL();
            return albumSyncronizer;
        }

        public YMN SyncList(bool updateAll, ZALRELIN.Device.SyncCompletedHandler completedHandler, object context)
        {
            return new WYB(this, updateAll, completedHandler, context);
        }


        public XJN SyncItem(ZALRELIN.Device.SyncCompletedHandler comletedHandler, object obj)
        {
            return SyncItem(comletedHandler, null, WKB.I);
        }

        public XJN SyncItem(ZALRELIN.Device.SyncCompletedHandler comletedHandler, ZALRELIN.Device.SyncItemCompletedHandler itemCompletedHandler, object obj)
        {
            return null;
        }
        public YMN CreateItemSyncronizer(ZALRELIN.Device.SyncCompletedHandler comletedHandler, ZALRELIN.Device.SyncItemCompletedHandler itemCompletedHandler, object obj)
        {
            return null;
        }

        FAP KAP.FindAlbumIg(int albumId)
        {
            return this.FindAlbumIg(albumId);
        }

        public CloudAlbum FindAlbumIg(int albumId)
        {
            foreach (var item in this)
            {
                CloudAlbum album = NUB.I(item);
                if (album.NL == albumId)
                {
                    return album;
                }
            }
            return null;
        }

        FAP KAP.FindAlbumIg(string[] albumTypeArray)
        {
            return this.FindAlbumIg(albumTypeArray);
        }

        public CloudAlbum FindAlbumIg(string[] albumTypeArray)
        {
            foreach (var item in this)
            {
                CloudAlbum album = NUB.I(item);
                if (EKN.I(album.AlbumTypes, albumTypeArray))
                {
                    return album;
                }
            }
            return null;
        }

        public FAP AddAlbum(int id)
        {
            return this.AddAlbum(id, new string[0], DateTime.Now);
        }

        FAP KAP.AddAlbum(int id, string[] albumTypeArray, DateTime albumDate)
        {
            return this.AddAlbum(id, albumTypeArray, albumDate);
        }

        public CloudAlbum AddAlbum(int id, string[] albumTypeArray, DateTime albumDate)
        {
            CloudAlbum album = new CloudAlbum(m_photoContainer);
            album.m_version = m_version = m_version + 1;
            CloudAlbum albumEx = album;
            CloudContainer container = m_photoContainer;
            albumEx.NL = container.m_folderId = container.m_folderId + 1;

            if (albumTypeArray != null)
            {
                album.AlbumTypes = IUB.I(albumTypeArray.Clone());
            }
            album.WJ = albumDate;
            ListAdd(album);
            return album;
        }

        public CloudContainer Container
        {
            get { return m_photoContainer; }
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

        void KAP.Clear()
        {
            base.Clear();
        }

        bool KAP.RemoveItem(FAP item)
        {
            return base.Remove(item);
        }

        void KAP.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        FAP KAP.get_Item(int index)
        {
            return base[index];
        }

        int HIN.SyncVersion
        {
            get { return base.AU; }
        }
    }
}
