using System;
using System.Drawing;
using System.IO;

using ZALRELIN.Device;

namespace A {
    internal class YOE : COE<YOE.XOE>, MDI, BDI, NXH, LXH, JXH, IXH, GXH, FXH, HXH, FWH, GHK, KXH, VBI, MXH, OXH {
        public class XOE : JSE {
            public int I;
            public Guid ki;

            public double kj;
            public double Z;
            public double AB;
            public System.Drawing.Size kk;
            public PhotoOrientation kl;
            public int km = -1;

            public XOE()
                :base() {
                kj = double.PositiveInfinity;
                Z = double.PositiveInfinity;
            }

            public void EB(int id, Guid uid, string fileName, MediaType mediaType, DateTime createdTime, DateTime modifiedTime) {
                fileName = ZOK.I(fileName, '_');
                if (!string.IsNullOrEmpty(fileName)) {
                    ((HSE) this).I = Path.GetFileNameWithoutExtension(fileName);
                    ((ISE) this).I = Path.GetFileName(fileName);
                    ((ISE) this).Z = Path.GetExtension(fileName).TrimStart(new char[] { '.' });
                    base.AB = string.Empty;
                }
                this.I = id;
                ki = uid;
                pe = mediaType;
                pg = createdTime;
                ((HSE) this).Z = modifiedTime;
                kj = double.PositiveInfinity;
                this.Z = double.PositiveInfinity;
            }
        }

        private VOE album;
        private QXH state;
        public YOE(VOE album, string fileName, MediaType mediaType, DateTime createdTime, DateTime modifiedTime)
            : base() {
            this.album = album;
            state = QXH.New;

            int ncAlbumID = album.IGB.OHB();
            Guid guid = Guid.NewGuid();

            this.BT.EB(ncAlbumID, guid, fileName, mediaType, createdTime, modifiedTime);
        }
        public YOE(VOE album, YOE.XOE data)
            : base() {
            BT = data;
            this.album = album;
            UpdateFileSize();
        }
        public YOE(MOE.KOE item, VOE album)
            : base() {
            ND(item);
            this.album = album;
        }
        internal void ND(MOE.KOE item) {
            BT.I = item.I;

            BT.pg = item.CB;
            ((ISE) BT).Z = Path.GetExtension(item.AB).TrimStart(new char[] { '.' });
            ((HSE) BT).I = item.Z;
            ((ISE) BT).I = Path.GetFileName(item.AB);
            BT.ph = PXH.Local;
            switch (item.DB) {
            case MediaType.Video:
                BT.pe = MediaType.Video;
                break;
            case MediaType.Photo:
                BT.pe = MediaType.Photo;
                break;
            }
            if (!string.IsNullOrEmpty(item.AB)) {
                ((ISE) BT).AB = item.AB;
            }
            BT.pe = item.DB;
            BT.pf = item.BB;
            BT.BB = HQK.Z(((ISE) BT).Z);
        }
        internal void ND(YOE.XOE data) {
            BT = data;
            UpdateFileSize();
        }
        #region

        private void UpdateFileSize() {
            if (BT.pf < 0 && !string.IsNullOrEmpty(((ISE) BT).AB)) {
                FileInfo fileInfo = new FileInfo(((ISE) BT).AB);
                if (fileInfo.Exists) {
                    BT.pf = fileInfo.Length;
                }
            }
        }

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e) {
            ClearPendingState();
        }
        private void OnTransferCompleted(object sender, SyncCompletedEventArgs e) {
            state &= ~QXH.Transferring;
        }
        internal void ClearPendingState() {
            state &= ~(QXH.New | QXH.Modified);
        }
        #endregion
        #region Properties
        public VOE Album {
            get {
                return album;
            }
        }
        public override JME ZQ {
            get {
                return album.IGB.PS.RC;
            }
        }
        public MOE PhotoLibrary {
            get {
                if (album != null) {
                    return album.IGB;
                }
                return null;
            }
        }
        object VBI.TB {
            get {
                return Album;
            }
        }
        public int NHB {
            get {
                return BT.I;
            }
        }
        public Guid TB {
            get {
                return BT.ki;
            }
        }
        public Guid Uid {
            get {
                return BT.ki;
            }
        }
        public double YN {
            get {
                return BT.Z;
            }
            set {
                BT.Z = value;
            }
        }
        public double ZN {
            get {
                return BT.kj;
            }
            set {
                BT.kj = value;
            }
        }
        public int OHB {
            get {
                return BT.km;
            }
        }
        public PhotoOrientation XN {
            get {
                return BT.kl;
            }
        }
        public Guid HV {
            get {
                return Album.TB;
            }
        }

        public MediaCategoryType RM {
            get {
                if (PB == MediaType.Video) {
                    if (album.Category == EYH.Videos) {
                        return MediaCategoryType.Video;
                    }

                    return MediaCategoryType.Audio;
                }
                return MediaCategoryType.Image;
            }
        }

        public System.Drawing.Size QM {
            get {
                return BT.kk;
            }
            set {
                BT.kk = value;
            }
        }

        public double PM {
            get {
                return BT.AB;
            }
        }
        public string SM {
            get {
                return string.Empty;
            }
            set {
            }
        }
        public string TM {
            get {
                return string.Empty;
            }
            set {
            }
        }
        public string UM {
            get {
                return string.Empty;
            }
            set {
            }
        }
        public int WM {
            get {
                return 0;
            }
            set {
            }
        }
        string JXH.KB {
            get {
                return KB;
            }
        }
        string JXH.LB {
            get {
                return LB;
            }
        }
        string JXH.MB {
            get {
                return MB;
            }
        }
        string JXH.NB {
            get {
                return NB;
            }
        }
        PXH JXH.JB {
            get {
                return JB;
            }
        }
        QXH JXH.OB {
            get {
                return OB;
            }
        }
        Stream JXH.EB(ZIL target, FileOptions options) {
            return EB(target, options);
        }
        AGK JXH.FB(YIL target, SyncCompletedHandler handler, object userState) {
            return FB(target, handler, userState);
        }
        AGK JXH.GB(UJL target, SyncCompletedHandler handler, object userState) {
            return GB(target, handler, userState);
        }
        MediaType IXH.PB {
            get {
                return PB;
            }
        }
        long IXH.QB {
            get {
                return QB;
            }
        }
        string GXH.Title {
            get {
                return MI;
            }
            set {
                MI = value;
            }
        }
        string FXH.Title {
            get {
                return MI;
            }
        }
        DateTime HXH.RB {
            get {
                return RB;
            }
        }
        DateTime HXH.SB {
            get {
                return SB;
            }
        }
        AGK GHK.AB(SyncItemCompletedHandler handler, object userState) {
            return AB(handler, userState);
        }
        AGK KXH.HB(YIL target, Size size, SyncCompletedHandler handler, object userState) {
            return HB(target, size, handler, userState);
        }
        AGK KXH.IB(UJL target, SyncCompletedHandler handler, object userState) {
            return IB(target, handler, userState);
        }
        #endregion
    }
}
