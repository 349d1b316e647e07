using System.Drawing;
using ZALRELIN.Device;
using System.IO;
using System;

namespace A
{
    internal abstract class ITB<TData> : ZJB<TData>, QRN where TData : ZYB, new()
    {
        public abstract GJB EQ
        {
            get;
        }

        public ITB()
        {
            QT.pr = (BNP.iTunes);
            QT.pq = (QNP.Jailbroken);
        }

        public ITB(string filePath)
            : this()
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                ((HYB)QT).I = Path.GetFileNameWithoutExtension(filePath);
                QT.I = Path.GetFileName(filePath);
                QT.Z = (Path.GetExtension(filePath).TrimStart('.'));
                QT.DL = (filePath);
            }

            QT.pp = SYB.I(DateTime.Now);
            ((HYB)QT).Z = QT.pp;
        }

        public virtual void CQ(object source)
        {
            CXP item = GCB.I(source);
            if ((object)item != null)
            {
                QT.po = item.WW;
                QT.pn = item.LW;
                QT.Z = item.HL;
                if (item.QW != DateTime.MinValue)
                {
                    QT.pp = SYB.I(item.QW);
                }
                if (item.BW != DateTime.MinValue)
                {
                    ((HYB)QT).Z = SYB.I(item.BW);
                }
            }
        }

        public Stream YL(AKN target, FileOptions options)
        {
            return new FileMediaHelper(TL).Open((FileStreamAccess)target, options);
        }

        public XJN EL(GDN target, SyncCompletedHandler callback, object state)
        {
            return IDN.I(new XDN(TL), target, 81920, callback, state);
        }

        public XJN KL(KDN source, SyncCompletedHandler callback, object state)
        {
            return null;
        }

        public XJN FL(GDN target, Size size, SyncCompletedHandler callback, object state)
        {
            byte[] data = QT.ps;
            bool hasData = data != null && data.Length > 0;
            if (hasData)
            {
                using (Stream stream = target.ZL(FileOptions.SequentialScan))
                {
                    stream.Write(data, 0, data.Length);
                }
            }
            return new VJN(hasData, callback, state);
        }

        public XJN UL(KDN source, SyncCompletedHandler callback, object state)
        {
            int length = (int)source.JL;
            bool success = length > 0;
            if (success)
            {
                using (Stream stream = source.HL(FileOptions.SequentialScan))
                {
                    byte[] buffer = ZCB.I(length);
                    int read = 0;
                    int count;
                    while ((read < length) && ((count = stream.Read(buffer, read, length - read)) > 0))
                    {
                        read += count;
                    }
                    success = (read == length);
                    if (success)
                    {
                        QT.ps = buffer;
                    }
                }
            }
            return new VJN(success, callback, state);
        }
        public MediaType LW
        {
            get
            {
                return QT.pn;
            }
            set
            {
                QT.pn = value;
            }
        }

        public string DW
        {
            get
            {
                return ((HYB)QT).I;
            }
            set
            {
                ((HYB)QT).I = value;
            }
        }

        public string AL
        {
            get
            {
                return QT.I;
            }
        }

        public string TL
        {
            get
            {
                return QT.DL;
            }
        }

        public string HL
        {
            get
            {
                return QT.Z;
            }
        }

        public string ZL
        {
            get
            {
                return QT.LL;
            }
        }

        public QNP JL
        {
            get
            {
                return QT.pq;
            }
            set
            {
                QT.pq = value;
            }
        }

        public BNP GL
        {
            get
            {
                return QT.pr;
            }
        }
        public DateTime QW
        {
            get
            {
                return SYB.Z(QT.pp);
            }
            set
            {
                QT.pp = SYB.I(value);
            }
        }
        public DateTime BW
        {
            get
            {
                return SYB.Z(((HYB)QT).Z);
            }
            set
            {
                ((HYB)QT).Z = SYB.I(value);
            }
        }
        public long WW
        {
            get
            {
                return QT.po;
            }
        }
    }

    internal abstract class RTB<TData> : ITB<TData> where TData : GYB, new()
    {
        public RTB()
        {
        }

        public RTB(string filePath)
            : base(filePath)
        {
        }

        public override void CQ(object source)
        {
            base.CQ(source);
            UXP item = YCB.I(source);
            if ((object)item != null)
            {
                QT.I = item.DI;
            }
        }

        public MediaCategoryType DI
        {
            get
            {
                return QT.I;
            }
        }
    }

    internal abstract class MTB<TData> : RTB<TData> where TData : YYB, new()
    {
        public MTB()
        {
        }

        public MTB(string filePath, MediaCategoryType category)
            : base(filePath)
        {
            ((GYB)QT).I = category;
        }
        public override void CQ(object source)
        {
            base.CQ(source);
            DNP item = KCB.I(source);
            if ((object)item != null)
            {
                QT.pt = item.FN;
                QT.pu = item.LI;
                QT.Z = item.WI;
                QT.DL = item.QI;
                QT.pv = item.BI;
            }
        }
        public object NL
        {
            get
            {
                return QT.I;
            }
            set
            {
                QT.I = (long)value;
            }
        }
        public double FN
        {
            get
            {
                return QT.pt;
            }
            set
            {
                QT.pt = value;
            }
        }
        public string LI
        {
            get
            {
                return QT.pu;
            }
            set
            {
                QT.pu = value;
            }
        }
        public string WI
        {
            get
            {
                return QT.Z;
            }
            set
            {
                QT.Z = value;
            }
        }
        public string QI
        {
            get
            {
                return QT.DL;
            }
            set
            {
                QT.DL = value;
            }
        }
        public int BI
        {
            get
            {
                return QT.pv;
            }
            set
            {
                QT.pv = value;
            }
        }
    }

    internal abstract class ATB<TData> : XKQ<TData> where TData : EYB, new()
    {
        protected abstract GJB EQ
        {
            get;
        }

        public ATB()
        {
            QT.px = (BNP.iTunes);
            QT.pw = (HNP.Activation);
        }

        public ATB(string name, HNP kind)
            : this()
        {
            QT.I = name;
            QT.pw = kind;
        }
        public XJN LL(SyncItemCompletedHandler callback, object state)
        {
            SyncCompletedHandler handler = delegate (object sender, SyncCompletedEventArgs e)
            {
                if (e.Result == PRN.Completed)
                {

                    this.DH();
                }
                if ((object)callback != null)
                {
                    callback(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, SRN.Completed));
                }
            };
            YMN task = new YMN(this.AH, null, handler, state);
            bool started = task.PL();
            return task;
        }
        protected virtual bool AH(YMN task, object state)
        {
            return false;
        }
        public string DW
        {
            get
            {
                return QT.I;
            }
            set
            {
                QT.I = value;
            }
        }

        public HNP DI
        {
            get
            {
                return QT.pw;
            }
        }
        public BNP GL
        {
            get
            {
                return QT.px;
            }
        }
    }

    internal abstract class HTB<TData> : XKQ<TData> where TData : KYB, new()
    {
        protected abstract GJB EQ
        {
            get;
        }

        public HTB()
        {
            QT.px = (BNP.iTunes);
        }

        public HTB(string path, HNP kind)
            : this()
        {
            QT.I = Path.GetFileName(path);
            QT.py = path.TrimStart('/');
            QT.pw = kind;
        }

        public XJN LL(SyncItemCompletedHandler callback, object state)
        {
            SyncCompletedHandler handler = delegate (object sender, SyncCompletedEventArgs e)
            {
                if (e.Result == PRN.Completed)
                {

                    this.DH();
                }
                if ((object)callback != null)
                {
                    callback(sender, new SyncItemCompletedEventArgs(e.UserState, this, e.Result, e.ErrorCode, e.ErrorText, SRN.Completed));
                }
            };
            YMN task = new YMN(this.AH, null, handler, state);
            bool started = task.PL();
            return task;
        }
        protected virtual bool AH(YMN task, object state)
        {
            return true;
        }
        public string TL
        {
            get
            {
                return QT.py;
            }
        }
        public string DW
        {
            get
            {
                return QT.I;
            }
            set
            {
                QT.I = value;
            }
        }

        public HNP DI
        {
            get
            {
                return QT.pw;
            }
        }
        public BNP GL
        {
            get
            {
                return QT.px;
            }
        }
    }

    internal class ZTB<TItem, TValue> : DataItemList<TItem, TValue> where TItem : class, IKQ, TValue where TValue : class, RJP
    {
        public ZTB()
        {
        }
        public TValue UQ(object key)
        {
            foreach (TValue item in this)
            {
                if (object.Equals(item.NL, key))
                {
                    return item;
                }
            }

            return default(TValue);
        }
    }

    internal class GTB<TItem, TValue> : ZTB<TItem, TValue> where TItem : class, IKQ, TValue where TValue : class, RJP, CXP
    {
        public GTB()
        {
        }
        public TValue UQ(string path)
        {
            foreach (TValue item in this)
            {
                string itemPath = item.TL;
                if (string.Equals(itemPath, path, StringComparison.CurrentCultureIgnoreCase))
                {
                    return item;
                }
            }

            return default(TValue);
        }
    }
}
