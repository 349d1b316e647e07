/*
 * Implements a device sync provider that builds its folder and track lists by walking a directory
 * tree, and reloads albums and their tracks from a device database. KTB.SA empties the folder list
 * and scans recursively from connection.ZW.EL. Each file with an accepted extension becomes an SHB
 * in the folder that QHB.Z returns. FTB.Synchronize rebuilds the album list from an FHB database
 * while it holds the provider's lock through sg and sh, and it keeps albums flagged
 * TransferPending across the reload. The provider's server version counter is shared:
 * synchronization raises it to the largest album index read, and each UTB built from a title takes
 * the next value.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using System.IO;
using System.Runtime.CompilerServices;
using ZALRELIN.Device.Multimedia;

namespace A
{
    /// <summary>
    /// 這個類別代表 ZALRELIN.Device.SyncProvider 在 USB 資料夾的實作類別
    /// </summary>
    class KTB : LEB, XAP, DRN, CIN, HIN, FIN, PNP, XNP
    {
        /// <summary>
        /// 設備的媒體類型
        /// </summary>
        static string[] mediaTypes = new string[] { GEB.I(22222), GEB.I(22229), GEB.I(22238), GEB.I(22245),
            GEB.I(22252), GEB.I(22259), GEB.I(22268), GEB.I(22275), GEB.I(22284), GEB.I(22291), GEB.I(22298), GEB.I(22305) };

        YJB connection;
        QHB folders;
        FTB albums;
        /// <summary>
        /// Highest album index seen or handed out. JU(int) only raises it and JU() increments it,
        /// so the counter never moves down.
        /// </summary>
        int serverVersion;
        int clientVersion;
        string rootPath;

        /// <summary>
        /// 這個集合冊包含了支援同步的檔案類型
        /// </summary>
        List<string> syncExtensions = new List<string>(new string[]{GEB.I(22222), GEB.I(22229), GEB.I(22238), 
            GEB.I(22245), GEB.I(22252), GEB.I(22259), GEB.I(22268), GEB.I(22275)});

        /// <summary>
        /// 用於鎖定同步操作過程中的共用資源
        /// </summary>
        object syncLock = new Object();

        /// <summary>
        /// The folder and album lists keep a back reference to this provider, and use it for
        /// Connection, the sg and sh lock and the version counter.
        /// </summary>
        internal KTB(YJB connection)
        {
            this.connection = connection;
            folders = new QHB(this);
            albums = new FTB(this);
        }

        /// <summary>
        /// 代表設備上一個檔案的資料
        /// </summary>
        private class ETB : YTB
        {
            /// <summary>
            /// Sequence number from LoadFolder. It starts at 1 for each scan and keeps counting
            /// across all directories of that scan.
            /// </summary>
            int id;
            string title;
            string path;
            DateTime created;
            MediaType mediaType;
            long length;

            public ETB(int id, string title, string path, DateTime created, MediaType mediaType, long length)
            {
                this.id = id;
                this.title = title;
                this.path = path;
                this.created = created;
                this.mediaType = mediaType;
                this.length = length;
            }

            public int I { get { return id; } }

            public string Z { get { return title; } }

            public string DL { get { return path; } }

            public DateTime WL { get { return created; } }

            public MediaType QL { get { return mediaType; } }

            public long LL { get { return length; } }
        }

        #region YTB
        /// <summary>
        /// Read-only view of one scanned file that an SHB is built from. ETB fills it once at scan
        /// time and never changes it.
        /// </summary>
        public interface YTB
        {
            int I { get; }
            string Z { get; }
            string DL { get; }
            long LL { get; }
            DateTime WL { get; }
            MediaType QL { get; }
        }
        #endregion

        #region DRN Members
        /// <summary>
        /// 釋放物件所佔用資源
        /// </summary>
        public void WT()
        {
            // Calls the disposing overload, then suppresses finalization, so the finalizer below
            // does not run cleanup a second time for the same object.
            WT(true);
            System.GC.SuppressFinalize(this);
        }
        /// <summary>
        /// 釋放物件所佔用資源
        /// </summary>
        /// <param name="disposing">為 true 表示釋放全部資源，為 false 則表示封鎖的終結程序已執行完畢或已受到封鎖，</param>
        protected void WT(bool disposing)
        {
        }
        /// <summary>
        /// 物件解構子，用於完成物件資源的釋放
        /// </summary>
        ~KTB()
        {
            // The finalizer path passes false, telling the overload that managed references may
            // already have been finalized.
            WT(false);
        }
        #endregion

        #region XAP Members

        public XJN LL(SyncCompletedHandler handler, object state)
        {
            return null;
        }

        public XJN SW(SyncCompletedHandler handler, object state)
        {
            return null;
        }

        public XJN LL(SyncCompletedHandler handler, SyncItemCompletedHandler itemHandler, object state)
        {
            return null;
        }

        /// <summary>
        /// 設定同步伺服器版本(SyncServerVersion)
        /// </summary>
        public void JU(int version)
        {
            // Keeps the maximum. With serverVersion at 7, JU(5) leaves it at 7 and JU(9) sets it
            // to 9. FTB.Synchronize feeds every loaded album index through here.
            if (version > serverVersion)
            {
                serverVersion = version;
            }
        }

        /// <summary>
        /// 取得並設定同步伺服器版本(SyncServerVersion)
        /// </summary>
        public int JU()
        {
            // Increments, stores and returns the new value: from 7 it stores and returns 8. UTB's
            // constructor for new albums calls this, so a new album's index lands above every
            // index already seen.
            return serverVersion = serverVersion + 1;
        }

        /// <summary>
        /// 設定同步電腦版本(SyncClientVersion)
        /// </summary>
        public void AU(int version)
        {
            // Same keep-the-maximum rule as JU(int), applied to clientVersion.
            if (version > clientVersion)
            {
                clientVersion = version;
            }
        }

        /// <summary>
        /// 取得並設定同步電腦版本(SyncClientVersion)
        /// </summary>
        public int AU()
        {
            // Increments clientVersion and returns the new value: from 2 it stores and returns 3.
            return clientVersion = clientVersion + 1;
        }
        
        /// <summary>
        /// 裝置的Root路徑
        /// </summary>
        public string RootPath
        {
            get { return rootPath; }
            set { rootPath = value; }
        }
        #endregion

        #region internal members

        /// <summary>
        /// Linear search over every track of every folder. The first track whose JU equals id is
        /// returned, or null when none matches, so the cost grows with the total track count.
        /// </summary>
        internal SHB UQ(int id)
        {
            foreach (RAP folder in (IEnumerable<RAP>)folders)
            {
                foreach (SHB track in (System.Collections.IEnumerable)folder.IG)
                {
                    if (track.JU == id)
                    {
                        return track;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Same walk as the int overload, but the match is tested through UCB.I. UTB.FL uses this
        /// overload to find the track for an album's AU value.
        /// </summary>
        internal SHB UQ(Guid id)
        {
            foreach (RAP folder in (IEnumerable<RAP>)folders)
            {
                foreach (SHB track in (System.Collections.IEnumerable)folder.IG)
                {
                    if (UCB.I(track.JU, id))
                    {
                        return track;
                    }
                }
            }
            return null;
        }
        #endregion

        public void sg()
        {
            // Must be paired with sh on the same thread, because Monitor.Exit throws
            // SynchronizationLockException when the caller does not hold the lock. FTB.Synchronize
            // calls sg before its try block and sh in its finally block.
            System.Threading.Monitor.Enter(syncLock);
        }

        public void sh()
        {
            System.Threading.Monitor.Exit(syncLock);
        }

        /// <summary>
        /// 連接設備
        /// </summary>
        internal YJB Connection {
            get { return connection; }
        }

        /// <summary>
        /// 同步運算子
        /// </summary>
        public object SyncRoot {
            // Returns the same object that sg and sh lock, so code that locks SyncRoot waits for
            // an album synchronization in progress, and the reverse.
            get { return syncLock; }
        }

        /// <summary>
        /// 取得用於設備中的資料夾
        /// </summary>
        public QHB HZ
        {
            get { return folders; }
        }

        /// <summary>
        /// 取得用於設備中的資料夾
        /// </summary>
        MAP XAP.HZ
        {
            get { return folders; }
        }

        HJP PNP.LR
        {
            get { return albums; }
        }

        /// <summary>
        /// 取得用於音訊同步的專輯清單
        /// </summary>
        public FTB Albums
        {
            get { return albums; }
        }

        /// <summary>
        /// 設備中所有資料夾的檔案總數
        /// </summary>
        public int QR
        {
            get
            {
                // Sums the track counts of all folders on every read. Nothing is cached, so each
                // read walks the whole folder list.
                int count = 0;

                foreach (VHB folder in (IEnumerable<RAP>)folders)
                {
                    count += folder.IG.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// 取得預設資料夾中的檔案數目
        /// </summary>
        public int TU
        {
            get
            {
                int count = 0;
                // Reading DefaultFolder creates and adds a default folder when the list has none,
                // so this getter can change the folder list.
                VHB folder = folders.DefaultFolder;

                if(folder!=null)
                {
                    count = folder.IG.Count;
                }

                return count;
            }
        }

        /// <summary>
        /// 取得支援的媒體種類
        /// </summary>
        public UIN WL
        {
            get { return UIN.Audio | UIN.Video | UIN.Photo; }
        }

        /// <summary>
        /// 取得設備的媒體類型
        /// </summary>
        public string[] JW
        {
            get { return mediaTypes; }
        }

        /// <summary>
        /// 取出代表多媒體同步實作的類別
        /// </summary>
        public JXP AW
        {
            get { return null; }
        }

        /// <summary>
        /// 取出支援同步的音訊格式
        /// </summary>
        public NNP TW
        {
            get { return NNP.Mp3 | NNP.Wma | NNP.Wave | NNP.M4a | NNP.Aac; }
        }

        #region LEB

        /// <summary>
        /// 實作同步工作
        /// </summary>
        protected override bool SA(YMN operation, object state)
        {
            // Runs a full rescan. The list is emptied first so that a rescan does not duplicate
            // tracks, and qc moves from Syncing to Synced.
            try
            {
                folders.ListClear();

                qc = EIN.Syncing;

                // LoadFolder increments index before using it, so the first accepted file gets 1
                // and numbering continues across every directory under connection.ZW.EL.
                int index = 0;
                LoadFolder(ref index, connection.ZW.EL);

                qc = EIN.Synced;
                //更新到資料庫
                ((PKQ)folders).JU();

                // Returning here skips the lines after the catch block, so those lines run only
                // after an exception has been caught and logged.
                return true;
            }
            catch (Exception ex)
            {
                JKN.I(GEB.I(22140), ex);
            }
            // Reached only through the catch block. It logs an info message built from the
            // connection's display name, sets qc to Failed and still calls JU on the folder list,
            // as the success path does, before returning false.
            JKN.I(IKB.I(connection.AW.DisplayName, GEB.I(22175)), MKN.Info);
            qc = EIN.Failed;
            ((PKQ)folders).JU();

            return false;
        }

        /// <summary>
        /// 讀取本機檔案資訊
        /// </summary>
        private void LoadFolder(ref int index, string path)
        {
            // A path that is not an existing directory is ignored without error. Subdirectories
            // are scanned before this directory's own files, so with files a/x and y under the
            // root, a/x gets index 1 and y gets 2.
            if (Directory.Exists(path))
            {
                string[] directories = Directory.GetDirectories(path);
                foreach (string directory in directories)
                {
                    LoadFolder(ref index, directory);
                }

                string[] files = Directory.GetFiles(path);
                // A directory with no files is skipped. A directory whose files all fail the
                // extension test still fetches the folder and still runs AcceptChanges and DH on
                // it.
                if (files.Length > 0)
                {
                    // QHB.Z returns the default folder whatever path is given, so tracks from
                    // every directory end up in that one folder.
                    VHB folder = (VHB)folders.Z(path, HNP.Music);

                    foreach (string file in files)
                    {
                        // Path.GetExtension keeps the leading dot, so the dot is trimmed and the
                        // result lowercased before the lookup: "Song.ABC" is checked as "abc".
                        if (syncExtensions.Contains(Path.GetExtension(file).Trim(new char[] { '.' }).ToLower()))
                        {
                            FileInfo info = new FileInfo(file);
                            // The title is the file name without its extension. Creation time and
                            // length are read from FileInfo at scan time.
                            YTB entry = new ETB(index = index + 1, Path.GetFileNameWithoutExtension(info.Name), file, info.CreationTime, MediaType.Track, info.Length);
                            SHB track = new SHB(entry, folder);
                            folder.IG.Add(track);
                        }
                    }
                    // Runs once the directory's tracks are added. All directories share the
                    // default folder, so AcceptChanges and DH run once per directory on that same
                    // folder.
                    folder.IG.AcceptChanges();
                    folder.DH();
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// 這個類別是 ZALRELIN.Device.Albums ( ZALRELIN.Device.Album 清單) 的實作類別
    /// </summary>
    class FTB : DataItemList<UTB, AJP>, HJP, System.Collections.ICollection, System.Collections.IEnumerable,
        DRN, CIN, HIN, FIN
    {
        KTB provider;
        /// <summary>
        /// Written only by Synchronize and read through SyncState.
        /// </summary>
        EIN syncState;

        public FTB(KTB provider)
        {
            this.provider = provider;
        }

        #region HJP Members
        /// <summary>
        /// 以非同步方式進行音訊同步工作，執行同步工作時將會觸發 ZALRELIN.Device.SyncProvider 同步相關事件
        /// </summary>
        public XJN I(SyncCompletedHandler handler, object state)
        {
            // Builds the operation through JU with the async flag set, calls PL on it, and returns
            // it as the XJN handle.
            YMN operation = JU(handler, state);
            operation.PL();
            return operation;
        }

        /// <summary>
        /// 產生一個非同步作業
        /// </summary>
        public YMN JU(SyncCompletedHandler handler, object state)
        {
            // Every operation made here or by the bool overload wraps the same Synchronize method
            // in an OMN delegate.
            return new YMN(new OMN(Synchronize), true, handler, state);
        }

        /// <summary>
        /// 產生一個非同步作業
        /// </summary>
        public YMN I(bool asyncFlag)
        {
            return new YMN(new OMN(Synchronize), asyncFlag);
        }

        /// <summary>
        /// 從設備資料庫讀取專輯與音軌
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        private bool Synchronize(YMN operation, object state)
        {
            // MethodImplOptions.Synchronized locks this FTB instance for the whole call, so two
            // synchronizations of the same list never overlap. The provider's lock is taken
            // separately further down.
            syncState = EIN.Syncing;
            JKN.I(GEB.I(22312), MKN.Info);

            operation.YV = 3;

            List<UTB> pending = new List<UTB>();
            
            Dictionary<Guid, UTB> removed = new Dictionary<Guid, UTB>();

            // The current list is scanned from the end, so pending albums are collected in
            // reverse: pending albums at positions 0 and 2 come back as album 2 then album 0.
            // Albums flagged Removed are remembered by Id so that their database rows are not
            // reloaded.
            for (int i = base.Count - 1; i >= 0; i--)
            {
                UTB album = (UTB)base[i];

                if ((album.GL & BNP.TransferPending) == BNP.TransferPending)
                {
                    pending.Add(album);
                }

                if ((album.GL & BNP.Removed) == BNP.Removed)
                {
                    // Removed albums need distinct Ids, because Dictionary.Add throws on a
                    // duplicate key, and this runs before the provider lock is taken.
                    removed.Add(album.Id, album);
                }
            }
            // After this the old albums survive only through the pending list and the removed map.
            base.ListClear();

            operation.CV();

            // sg is called before the try block so that the sh call in the finally block only ever
            // runs once the lock is held.
            provider.sg();
            try
            {
                using (FHB database = new FHB(provider.Connection.ZW, provider.Connection.ZW.EL))
                {
                    // Folder rows become a map from category to folder id. Only rows whose kp is
                    // default(RHB) count, and the first row for a category wins, so later rows
                    // with the same category are ignored.
                    IList<VHB.BHB> folderRows = database.DL();
                    Dictionary<HNP, Guid> folderIds = new Dictionary<HNP, Guid>();
                    foreach (VHB.BHB folderRow in folderRows)
                    {
                        if (folderRow.kp == default(RHB) && !folderIds.ContainsKey(folderRow.ko))
                        {
                            folderIds.Add(folderRow.ko, folderRow.km);
                        }
                    }
                    IList<UTB.CTB> albumRows = database.LL();
                    
                    foreach (UTB.CTB albumRow in albumRows)
                    {
                        //albumRow.kd==RHB.Z,確保讀取的是Album資料
                        if (albumRow.kd == RHB.Z && !removed.ContainsKey(albumRow.ka))
                        {
                            // Raises the provider's counter to this album's index, so albums
                            // created later through Z get a higher index.
                            provider.JU(albumRow.I);

                            Guid folderId;
                            // When no folder row matches the album's category, TryGetValue leaves
                            // folderId as Guid.Empty, and the album is still loaded.
                            folderIds.TryGetValue(albumRow.ke, out folderId);
                            UTB album = new UTB(provider, folderId, albumRow);
                            base.ListAdd(album);

                            // Tracks are read album by album. A track whose kj category has no
                            // folder id in the map is skipped rather than stored with an empty
                            // folder id.
                            foreach (WHB.LHB trackRow in database.WL(album))
                            {
                                if (folderIds.TryGetValue(trackRow.kj, out folderId))
                                {
                                    WHB track = new WHB(album, folderId, trackRow);
                                    album.IG.ListAdd(track);
                                    track.DH();
                                }
                            }

                            album.DH();
                        }
                    }

                    // Pending albums are appended after all database albums, in the reversed order
                    // in which they were collected.
                    foreach (UTB album in pending)
                    {
                        base.ListAdd(album);
                        album.DH();
                    }
                }
                base.JU();

                syncState = EIN.Synced;

                return true;
            }
            catch
            {
                // On failure the list may already hold some pending albums, so the Contains check
                // keeps them from being added twice. Every pending album is restored, syncState
                // becomes Failed, and the exception is rethrown to the caller of the operation.
                foreach (UTB album in pending)
                {
                    if (!base.Contains(album))
                    {
                        base.ListAdd(album);
                        album.DH();
                    }
                }
                syncState = EIN.Failed;
                throw;
            }
            finally
            {
                // Runs on success and on failure, releasing the provider lock taken by sg.
                provider.sh();
            }
        }

        public XJN LL(SyncCompletedHandler handler, object state)
        {
            return LL(handler, null, state);
        }

        public XJN LL(SyncCompletedHandler handler, SyncItemCompletedHandler itemHandler, object state)
        {
            return null;
        }

        /// <summary>
        /// 加入資料到設備中，該記錄將會隨著下一次同步的進行，該記錄將會寫入設備的資料庫中
        /// </summary>
        public AJP Z(object id, string title)
        {
            // Shorthand that creates the album with type Normal.
            return Z(id, TJP.Normal, title);
        }

        /// <summary>
        /// 加入資料到設備中，該記錄將會隨著下一次同步的進行，該記錄將會寫入設備的資料庫中
        /// </summary>
        public AJP Z(object id, TJP type, string title)
        {
            // The (Guid) cast throws for anything but a boxed Guid. The value becomes the album's
            // folder id, exposed as IH, while the album's own Id is a new Guid made by the
            // constructor. The new album carries TransferPending, so a later Synchronize keeps it.
            UTB album = new UTB(provider, (Guid)id, type, title);
            Add(album);
            return album;
        }

        AJP HJP.UQ(object id)
        {
            return UQ((Guid)id);
        }

        /// <summary>
        /// 取得指定 ID 的專輯
        /// </summary>
        public AJP UQ(Guid id)
        {
            // Linear search that returns the first album for which UCB.I(album.Id, id) holds, or
            // null.
            foreach (UTB album in (IEnumerable<AJP>)this)
            {
                if (UCB.I(album.Id, id))
                {
                    return album;
                }
            }
            return null;
        }
        #endregion

        #region DataItemList 成員
        /// <summary>
        /// 取得支援的媒體種類
        /// </summary>
        public UIN WL
        {
            get { return UIN.Audio; }
        }

        /// <summary>
        /// 取得目前的同步狀態
        /// </summary>
        public EIN SyncState
        {
            get { return syncState; }
        }

        public KIN DL
        {
            get { return KIN.Read | KIN.Write; }
        }
        #endregion

        #region HJP Members

        bool HJP.CI(AJP item)
        {
            return base.Contains(item);
        }

        void HJP.Clear()
        {
            base.Clear();
        }

        bool HJP.UI(AJP item)
        {
            return base.Remove(item);
        }

        void HJP.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        AJP HJP.this[int index]
        {
            get { return base[index]; }
        }

        #endregion

        #region HIN Members

        int HIN.SyncVersion
        {
            get { return base.AU; }
        }
        #endregion
    }

    /// <summary>
    /// 這個類別是 ZALRELIN.Device.Album 的實作類別
    /// </summary>
    class UTB : XKQ<UTB.CTB>, AJP, JNP, JJP, RJP, IKQ, WRN
    {
        public class CTB : NKQ
        {
            public int I;
            public Guid ka;
            public Guid Z;
            public string kb;
            public TJP kc;
            public Guid DL;
            public RHB kd;
            public HNP ke;
        }

        KTB provider;
        DHB tracks;
        /// <summary>
        /// Rights and transfer flags, exposed as GL. FTB.Synchronize reads the TransferPending and
        /// Removed bits from here.
        /// </summary>
        BNP status;

        public UTB(KTB provider, Guid folderId, CTB row)
            : base(row)
        {
            this.provider = provider;
            tracks = new DHB(this);
            // The folder id resolved by FTB.Synchronize overrides whatever the row held in Z.
            QT.Z = folderId;
            BNP previous = status;
            // Normal, Custom, Imported and Shared albums become readable, writable, deletable and
            // renamable. Builtin and any other type are only marked Transferred, with no edit or
            // delete rights.
            switch (row.kc)
            {
                case TJP.Normal:
                case TJP.Custom:
                case TJP.Imported:
                case TJP.Shared:
                    {
                        status |= BNP.Readable | BNP.Writable | BNP.Deletable | BNP.Renamable | BNP.Transferred;
                        break;
                    }
                case TJP.Builtin:
                default:
                    {
                        status = BNP.Transferred;
                        break;
                    }
            }
            if ((previous & BNP.TransferPending) == BNP.TransferPending)
            {
                status |= BNP.TransferPending;
            }
        }

        public UTB(KTB provider, Guid folderId, TJP type, string title)
        {
            this.provider = provider;
            // Takes the next provider counter value: if rows with indices 3 and 7 were loaded and
            // the counter stood at 7, this album gets 8.
            QT.I = provider.JU();
            // Unlike the row constructor, this one sets TransferPending, which FTB.Synchronize
            // uses to keep the album across a reload.
            status |= BNP.Readable | BNP.Writable | BNP.Deletable | BNP.TransferPending | BNP.Renamable | BNP.Transferred;
            QT.Z = folderId;
            QT.ka = Guid.NewGuid();
            QT.kb = title;
            QT.kc = type;
            tracks = new DHB(this);
        }

        #region AJP Members

        /// <summary>
        /// 以非同步方式更新資料到設備
        /// </summary>
        public XJN LL(SyncItemCompletedHandler handler, object state)
        {
            return null;
        }

        public XJN FL(GDN format, System.Drawing.Size size, SyncCompletedHandler callback, object state)
        {
            // Looks up the AU value across every folder's tracks through the provider. Without a
            // match it returns a VJN built with false plus the caller's callback and state, never
            // null.
            SHB track = Provider.UQ(AU);
            if (track != null)
            {
                return track.FL(format, size, callback, state);
            }
            return new VJN(false, callback, state);
        }

        object RJP.NL
        {
            get { return QT.ka; }
        }

        public int Index
        {
            get { return QT.I; }
        }

        public Guid Id
        {
            get { return QT.ka; }
        }

        object AJP.IH
        {
            get { return QT.Z; }
        }

        public Guid IH
        {
            get { return QT.Z; }
        }

        object AJP.MH
        {
            get { return AU; }
            // The object setter unboxes to Guid and throws InvalidCastException for any other
            // type.
            set { AU = (Guid)value; }
        }

        public Guid AU
        {
            get { return QT.DL; }
            set { QT.DL = value; }
        }

        public string Title
        {
            get { return QT.kb; }
            set { QT.kb = value; }
        }

        public HNP Category
        {
            // Always Music, whatever the row holds.
            get { return HNP.Music; }
        }

        public TJP RH
        {
            get { return QT.kc; }
        }

        ZJP AJP.IG
        {
            get { return tracks; }
        }

        public DHB IG
        {
            get { return tracks; }
        }

        /// <summary>
        /// 取得目前的資料列設定狀態
        /// </summary>
        public BNP GL
        {
            get { return status; }
        }
        /// <summary>
        /// 執行同步工作的 ZALRELIN.Device.SyncProvider 介面實作類別
        /// </summary>
        public KTB Provider
        {
            get { return provider; }
        }

        #endregion
    }

    /// <summary>
    /// 這個類別是專輯中音軌清單的實作類別
    /// </summary>
    class DHB : DataItemList<WHB, GJP>, ZJP, System.Collections.ICollection, System.Collections.IEnumerable
    {
        UTB album;

        internal DHB(UTB album)
        {
            this.album = album;
        }

        /// <summary>
        /// After the base handling, an Added, Modified or Removed change to the track list calls CG
        /// on the owning album. This happens only while the album's WY state is Unchanged, so CG is
        /// not repeated for an album already in another state.
        /// </summary>
        protected override void CX(HKQ args)
        {
            base.CX(args);
            MKQ change = args.I;
            if (change == MKQ.Modified || change == MKQ.Removed || change == MKQ.Added)
            {
                if (album.WY == RKQ.Unchanged)
                {
                    album.CG();
                }
            }
        }

        GJP ZJP.Z(object folderId, object mediaId)
        {
            // Both object arguments are unboxed to Guid, so values of any other type throw.
            return Z((Guid)folderId, (Guid)mediaId);
        }

        public WHB Z(Guid folderId, Guid mediaId)
        {
            // A new track gets Order 0, a fresh Guid id and transferPending set to true. folderId
            // and mediaId are stored as given.
            WHB track = new WHB(album, folderId, mediaId, true);
            Add(track);
            return track;
        }

        GJP ZJP.DN(object id)
        {
            return DN((Guid)id);
        }

        public GJP DN(Guid id)
        {
            // Returns the first track whose NL matches through UCB.I, or null.
            foreach (WHB track in (IEnumerable<GJP>)this)
            {
                if (UCB.I(track.NL, id))
                {
                    return track;
                }
            }
            return null;
        }

        bool ZJP.LN(object id)
        {
            return LN((Guid)id);
        }

        public bool LN(Guid id)
        {
            // Searches from the end and removes only the first match found there, which is the
            // last matching track. Returns false when nothing matches.
            for (int i = base.Count - 1; i >= 0; i--)
            {
                WHB track = this[i];
                if (UCB.I(track.NL, id))
                {
                    base.RemoveAt(i);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// IndexerName names the compiled indexer property DR. The new modifier hides the base
        /// indexer so that DHB callers get WHB directly, and the getter's cast throws if an item is
        /// not a WHB.
        /// </summary>
        [IndexerName("DR")]
        public new WHB this[int index]
        {
            get { return (WHB)base[index]; }
            set { base[index] = value; }
        }

        bool ZJP.CI(GJP item)
        {
            return base.Contains(item);
        }

        void ZJP.Clear()
        {
            base.Clear();
        }

        bool ZJP.UI(GJP item)
        {
            return base.Remove(item);
        }

        void ZJP.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        GJP ZJP.this[int index]
        {
            get { return base[index]; }
        }
    }

    /// <summary>
    /// 這個類別是 Track( 音軌)的實作類別
    /// </summary>
    class WHB : XKQ<WHB.LHB>, GJP, RJP, IKQ, WRN
    {
        /// <summary>
        /// 這個類別代表 TrackRow最基礎資料結構
        /// </summary>
        public class LHB : NKQ
        {
            public Guid I;
            public Guid Z;
            public Guid DL;
            public int ki;
            public HNP kj;
        }

        UTB album;
        ANP folder;
        UXP media;
        /// <summary>
        /// Set only by the constructors that build new tracks. The row constructor leaves it false.
        /// </summary>
        bool transferPending;

        public WHB(UTB album, Guid folderId, LHB row)
            : base(row)
        {
            this.album = album;
            // The folder id resolved by FTB.Synchronize replaces the row's DL value.
            QT.DL = folderId;
        }

        public WHB(UTB album, Guid folderId, Guid mediaId, int order, bool transferPending)
        {
            this.album = album;
            this.transferPending = transferPending;
            // Each new track gets its own Guid, independent of the media id.
            QT.I = Guid.NewGuid();
            QT.DL = folderId;
            QT.Z = mediaId;
            QT.ki = order;
        }

        /// <summary>
        /// Delegates with order 0.
        /// </summary>
        public WHB(UTB album, Guid folderId, Guid mediaId, bool transferPending)
            : this(album, folderId, mediaId, 0, transferPending)
        {
        }

        /// <summary>
        /// 以非同步方式更新資料到設備
        /// </summary>
        public XJN LL(SyncItemCompletedHandler handler, object state)
        {
            return null;
        }

        public Guid NL
        {
            get { return QT.I; }
        }

        public Guid EX
        {
            get { return QT.Z; }
        }

        object RJP.NL
        {
            get { return QT.I; }
        }

        object GJP.BZ
        {
            get { return QT.DL; }
        }

        public Guid BZ
        {
            get { return QT.DL; }
        }

        object GJP.EX
        {
            get { return QT.Z; }
        }

        /// <summary>
        /// 取得或設定排列順序
        /// </summary>
        public int Order
        {
            get
            {
                return QT.ki;
            }
            set
            {
                QT.ki = value;
            }
        }

        /// <summary>
        /// 取得 ZALRELIN.Device.Multimedia.Track 檔案
        /// </summary>
        public UXP Media
        {
            get
            {
                return media;
            }
            set
            {
                media = value;
            }
        }

        public ANP Folder
        {
            get
            {
                return folder;
            }
            set
            {
                folder = value;
            }
        }
    }
}
