using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using ZALRELIN.Device;
using ZALRELIN.Database;

namespace A
{
    class JYB : MTB<TYB>, DAP, DNP, UXP, CXP, FXP, IKQ, WRN, WNP, RJP, LNP
    {
        private RYB folder;

        public JYB(RYB folder, TYB data)
        {
            this.folder = folder;
            this.QT = data;
        }

        public JYB(RYB folder, long id, string fragment, MediaCategoryType categoryType) : base(fragment, categoryType)
        {
            this.folder = folder;

            ((YYB)this.QT).I = id;
            this.QT.pp = new FileInfo(fragment).CreationTime;
            this.LW = MediaType.Photo;
        }

        public override GJB EQ
        {
            get { return this.folder.JU.JU.JW; }
        }

        public override void CQ(object obj)
        {
            base.CQ(obj);

            DAP pictureItem = (DAP)obj;
            if (pictureItem != null)
            {
                this.QT.I = ((LNP)pictureItem).UN;
            }
        }

        public Size UN
        {
            get
            {
                return this.QT.I;
            }
            set
            {
                this.QT.I = value;
            }
        }

        public long WW
        {
            get { return new FileInfo(((ZYB)this.QT).DL).Length; }
        }
        #region Interface

        Double DNP.FN
        {
            get { return this.FN; }
        }
        MediaCategoryType UXP.DI
        {
            get { return this.DI; }
        }
        string CXP.AL
        {
            get { return this.AL; }
        }
        string CXP.TL
        {
            get
            {
                return this.TL;
            }
        }
        string CXP.HL
        {
            get { return this.HL; }
        }
        string CXP.ZL
        {
            get { return this.ZL; }
        }
        QNP CXP.JL
        {
            get { return this.JL; }
        }

        BNP CXP.GL
        {
            get { return this.GL; }
        }
        Stream CXP.YL(AKN access, FileOptions options)
        {
            return this.YL(access, options);
        }
        XJN CXP.EL(GDN dm, SyncCompletedHandler callback, object obj)
        {
            return this.EL(dm, callback, obj);
        }
        XJN CXP.KL(KDN dm, SyncCompletedHandler callback, object obj)
        {
            return this.KL(dm, callback, obj);
        }
        XJN CXP.FL(GDN dm, Size imageSize, SyncCompletedHandler callback, object obj)
        {
            return this.FL(dm, imageSize, callback, obj);
        }
        XJN CXP.UL(KDN dm, SyncCompletedHandler callback, object obj)
        {
            return UL(dm, callback, obj);
        }
        string FXP.DW
        {
            get { return this.DW; }
            set { this.DW = value; }
        }
        MediaType FXP.LW
        {
            get { return this.LW; }
        }
        DateTime FXP.QW
        {
            get { return this.QW; }
        }
        DateTime FXP.BW
        {
            get { return this.BW; }
        }

        XJN WRN.LL(SyncItemCompletedHandler itemCallback, object obj)
        {
            return this.LL(itemCallback, obj);
        }

        string WNP.LI
        {
            get
            {
                return LI;
            }
            set
            {
                LI = value;
            }
        }

        string WNP.WI
        {
            get
            {
                return WI;
            }
            set
            {
                WI = value;
            }
        }

        string WNP.QI
        {
            get
            {
                return QI;
            }
            set
            {
                QI = value;
            }
        }

        int WNP.BI
        {
            get
            {
                return BI;
            }
            set
            {
                BI = value;
            }
        }

        object RJP.NL
        {
            get
            {
                return NL;
            }
        }
        #endregion
    }
}
