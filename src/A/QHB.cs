/*
 * Holds a provider's folder list, its folder records and each folder's track list. QHB hands out a
 * single default folder that it creates on first use, and every Z call returns that folder, so
 * KTB's scan places all tracks in it. VHB wraps a BHB row and exposes its index, id, title,
 * category and record type. OHB holds the SHB tracks of one folder, and on II it calls JU on the
 * provider's whole folder list.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace A
{
    /// <summary>
    /// 這個類別是 ZALRELIN.Device.VideoFolders ( ZALRELIN.Device.VideoFolder 清單) 的實作類別
    /// </summary>
    class QHB : DataItemList<VHB, RAP>, MAP, System.Collections.ICollection, System.Collections.IEnumerable
    {
        KTB provider;

        internal QHB(KTB provider)
        {
            this.provider = provider;
        }

        /// <summary>
        /// 加入資料到設備中，該記錄將會隨著下一次同步的進行，該記錄將會寫入設備的資料庫中
        /// </summary>
        public RAP Z(string path, HNP category)
        {
            // Both arguments are ignored. The call returns DefaultFolder, which the first call
            // creates; later calls return that same folder.
            return DefaultFolder;
        }

        public void JU()
        {
            // Reading DefaultFolder adds a default folder when none exists, so after JU the list
            // always holds one.
            VHB folder = DefaultFolder;
            folder = RG;
        }

        /// <summary>
        /// 取得設備的空白資料夾
        /// </summary>
        public VHB RG
        {
            get
            {
                // Linear search for the first folder whose category is Empty. It returns null when
                // there is none and, unlike DefaultFolder, never creates one.
                foreach (VHB folder in (IEnumerable<RAP>)this)
                {
                    if (folder.Category == HNP.Empty)
                    {
                        return folder;
                    }
                }
                return null;
            }
        }

        RAP MAP.RG
        {
            get { return RG; }
        }

        /// <summary>
        /// 取得預設資料夾，不存在時建立
        /// </summary>
        public VHB DefaultFolder
        {
            get
            {
                foreach (VHB folder in (IEnumerable<RAP>)this)
                {
                    if (folder.Category == HNP.Default)
                    {
                        return folder;
                    }
                }
                // No Default folder exists yet, so one is built with index 0, a new Guid, a title
                // from RCR.I and category Default. It is added with ListAdd and DH is called on
                // it, so the next read finds it in the loop above.
                VHB created = new VHB(provider, 0, System.Guid.NewGuid(), RCR.I(GEB.I(22351), GEB.I(22384)), HNP.Default);
                base.ListAdd(created);
                created.DH();
                return created;
            }
        }

        /// <summary>
        /// 根據名稱取得指定的資料
        /// </summary>
        public VHB UQ(string title)
        {
            foreach (VHB folder in (IEnumerable<RAP>)this)
            {
                // string.Compare with ignoreCase set to true compares in the current culture
                // without case, so "Music" and "MUSIC" match. The first match wins, and null is
                // returned when nothing matches.
                if (string.Compare(folder.TL, title, true) == 0)
                {
                    return folder;
                }
            }
            return null;
        }

        RAP MAP.UQ(string title)
        {
            return UQ(title);
        }

        void MAP.Clear()
        {
            Clear();
        }

        bool MAP.UI(RAP item)
        {
            return Remove(item);
        }

        void MAP.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        RAP MAP.this[int index]
        {
            get { return base[index]; }
        }
    }

    /// <summary>
    /// 這個類別是 ZALRELIN.Device.VideoFolder ( ZALRELIN.Device.VideoFolder ) 的實作類別
    /// </summary>
    partial class VHB : XKQ<VHB.BHB>, RAP, ANP, JNP, RJP, IKQ, WRN, JJP
    {
        public class BHB : NKQ
        {
            public int I;
            public Guid km;
            public Guid Z;
            public string kn;
            public HNP ko;
            public RHB kp;

            public BHB()
            {
            }

            public BHB(int index, Guid id, string title, HNP category, RHB recordType)
            {
                I = index;
                km = id;
                kn = title;
                ko = category;
                kp = recordType;
            }
        }

        KTB provider;
        OHB tracks;
        BNP status;

        private void OnEntityChanged(object sender, HKQ args)
        {
            MKQ change = args.I;
            // Same rule as DHB.CX: an Added, Modified or Removed change calls CG only while this
            // folder's WY state is Unchanged.
            if (change == MKQ.Modified || change == MKQ.Added || change == MKQ.Removed)
            {
                if (base.WY == RKQ.Unchanged)
                {
                    base.CG();
                }
            }
        }

        internal void CQ(int index)
        {
            QT.I = index;
        }

        /// <summary>
        /// 以非同步方式從設備中取得媒體檔
        /// </summary>
        public XJN LL(SyncItemCompletedHandler handler, object state)
        {
            return null;
        }

        /// <summary>
        /// 產生並回傳一份快照集合
        /// </summary>
        public XJN FL(GDN format, System.Drawing.Size size, SyncCompletedHandler callback, object state)
        {
            // First tries the track whose id matches AU. A non-Default folder with tracks falls
            // back to its first track, while the Default folder gets no fallback. Without a track
            // it returns a VJN built with false plus the callback and state; a chosen track is
            // cast to CXP, which throws if it does not implement it.
            NAP track = IG.UQ(AU);
            if (track == null)
            {
                if (Category != HNP.Default)
                {
                    if (IG.Count > 0)
                    {
                        track = tracks[0];
                    }
                }
            }
            if (track != null)
            {
                return ((CXP)track).FL(format, size, callback, state);
            }
            return new VJN(false, callback, state);
        }

        /// <summary>
        /// 取消 TransferPending 狀態
        /// </summary>
        internal void JU()
        {
            // Clears only the TransferPending bit and leaves every other status flag as it was.
            status &= ~BNP.TransferPending;
        }

        public KTB Provider
        {
            get
            {
                return provider;
            }
        }

        /// <summary>
        /// 取得資料夾的類型
        /// </summary>
        public HNP Category
        {
            get { return QT.ko; }
        }

        /// <summary>
        /// 取得目前的資料列設定狀態
        /// </summary>
        public BNP GL
        {
            get { return status; }
        }

        public RHB RecordType
        {
            get { return QT.kp; }
        }

        /// <summary>
        /// 取得支援的媒體清單
        /// </summary>
        public OHB IG
        {
            get { return tracks; }
        }

        JAP RAP.IG
        {
            get { return tracks; }
        }

        object RJP.NL
        {
            get { return QT.km; }
        }

        /// <summary>
        /// 取得索引
        /// </summary>
        public int Index
        {
            get { return QT.I; }
        }

        /// <summary>
        /// 取得物件唯一 ID 
        /// 這個屬性可以用來維護一個資源庫的資料關聯
        /// </summary>
        public Guid NL
        {
            get { return Id; }
        }

        /// <summary>
        /// 取得物件唯一 ID 
        /// 這個屬性可以用來維護一個資源庫的資料關聯
        /// </summary>
        public Guid Id
        {
            get { return QT.km; }
        }

        /// <summary>
        /// 取得或設定指定物件的名稱或標題
        /// </summary>
        public string Title
        {
            get { return QT.kn; }
            set
            {
                // The title changes only when ACB.I(Title, value) returns true; otherwise the
                // assignment has no effect.
                if (ACB.I(Title, value))
                {
                    QT.kn = value;
                }
            }
        }

        public string TL
        {
            get { return Title; }
        }

        public Guid AU
        {
            get { return QT.Z; }
        }
    }

    /// <summary>
    /// 這個類別是 ZALRELIN.Device.VideoFolder 中媒體檔清單的實作類別
    /// </summary>
    class OHB : DataItemList<SHB, NAP>, JAP, System.Collections.ICollection, System.Collections.IEnumerable
    {
        VHB folder;

        public OHB(VHB folder)
        {
            this.folder = folder;
        }

        protected override void II(AKQ args)
        {
            // After the base handling, JU is called through PKQ on the provider's whole folder
            // list, so each II event on one folder's tracks reaches the folder list.
            base.II(args);
            ((PKQ)folder.Provider.HZ).JU();
        }

        NAP JAP.UQ(object id)
        {
            return UQ((System.Guid)id);
        }

        /// <summary>
        /// 根據ID取得特定的資料
        /// </summary>
        public SHB UQ(System.Guid id)
        {
            foreach (SHB track in (IEnumerable<NAP>)this)
            {
                // Matches on SHB.JU through UCB.I and returns the first match or null. VHB.FL uses
                // this to find the track named by AU.
                if (UCB.I(track.JU, id))
                {
                    return track;
                }
            }
            return null;
        }

        /// <summary>
        /// 加入指定的檔案
        /// </summary>
        public NAP Z(string title)
        {
            // Reads the clock once, so created and modified hold the same local time, and the type
            // is Track.
            DateTime now = DateTime.Now;
            return Z(title, MediaType.Track, now, now);
        }

        /// <summary>
        /// 加入指定的檔案
        /// </summary>
        public NAP Z(string title, MediaType type, DateTime created, DateTime modified)
        {
            SHB track = new SHB(folder, title, type, created, modified);
            Add(track);
            return track;
        }

        void JAP.Clear()
        {
            Clear();
        }

        bool JAP.UI(NAP item)
        {
            return Remove(item);
        }

        void JAP.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        NAP JAP.this[int index]
        {
            get { return base[index]; }
        }
    }
}
