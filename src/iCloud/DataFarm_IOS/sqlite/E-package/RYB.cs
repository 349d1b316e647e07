using System.Drawing;
using ZALRELIN.Device;
using ZALRELIN.Database;

namespace A
{
    class RYB : HTB<AYB>, LAP, ANP, JNP, RJP, IKQ, WRN
    {
        NYB outer;
        MYB items;
        QNP pictureType;
        public RYB(NYB outer, long id, string name, HNP itemType) : base(name, itemType)
        {
            this.outer = outer;
            this.items = new MYB(this);
            ((KYB)this.QT).I = id;
            this.pictureType = SYB.I(outer.JU.QW, this.TL);
        }

        public override void DH()
        {
            base.DH();
            this.items.AcceptChanges();
        }

        public NYB JU
        {
            get
            {
                return this.outer;
            }
        }

        protected override GJB EQ
        {
            get
            {
                return this.outer.JU.JW;
            }
        }

        WAP LAP.IG
        {
            get { return this.items; }
        }

        public MYB IG
        {
            get
            {
                return this.items;
            }
        }

        public object NL
        {
            get { return ((KYB)this.QT).I; }
        }

        internal QNP JL
        {
            get
            {
                return this.pictureType;
            }
        }

        public XJN FL(GDN dm, Size imageSize, SyncCompletedHandler callback, object obj)
        {
            return new VJN(false, callback, obj);
        }

        string ANP.TL
        {
            get { return this.TL; }
        }

        string JNP.Title
        {
            get
            {
                return this.DW;
            }
            set
            {
                this.DW = value;
            }
        }

        HNP JNP.Category
        {
            get
            {
                return this.DI;
            }
        }

        BNP JNP.GL
        {
            get { return this.GL; }
        }

        XJN WRN.LL(SyncItemCompletedHandler itemCallback, object obj)
        {
            return this.LL(itemCallback, obj);
        }
    }
}
