using System;

using ZALRELIN.Device;

namespace A
{
    abstract class WEB : LEB, FIN, DRN, CIN, HIN
    {
        public bool JU(YMN callback)
        {
            YMN __ar = JU((SyncCompletedHandler)null, (SyncItemCompletedHandler)null, WKB.I);
            if (callback != null)
            {
                return callback.NB(__ar);
            }
            return __ar.OB();
        }

        public XJN LL(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
        {
            YMN ar = this.JU(callback, itemCallback, state);

            ar.PL();

            return ar;
        }

        public XJN LL(SyncCompletedHandler callback, object state)
        {
            return this.LL(callback, null, state);
        }

        internal YMN JU(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
        {
            YMN ar = new YMN(new OMN(this.JU), itemCallback, callback, state);
            return ar;
        }

        protected abstract bool PA(YMN asyncResult, object state);
        private bool JU(YMN asyncResult, object state)
        {
            return PA(asyncResult, state);
        }

        public XJN SW(SyncCompletedHandler SyncCompleted, object state)
        {
            YMN ar = new YMN(new OMN(this.AU), null, SyncCompleted, state);
            return ar;
        }
        private bool AU(YMN asyncResult, object state)
        {
            bool res = VZ(asyncResult, state);
            if (res)
            {
                this.syncState = EIN.SUCCESSED;
            }

            return res;
        }

        protected virtual bool VZ(YMN asyncResult, object state)
        {
            return true;
        }

        public XJN XW(SJP source, SyncCompletedHandler callback, object state)
        {
            switch (source)
            {
                case SJP.fromMemory:
                    return new VJN(true, callback, state);
                case SJP.fromDB:
                    if (this.SyncState == EIN.SUCCESSED)
                        return new VJN(true, callback, state);
                    else
                        return this.I(callback, state);
                case SJP.fromFile:
                    return this.SW(callback, state);
                default:
                    throw new ArgumentOutOfRangeException(SYB.I("EthEectoio7eiw7aiX10", "3oox3ieqE6eega51feiteexahtah1e0iquahth"));
            }
        }

        public XJN NW(SJP source, SyncCompletedHandler callback, object state)
        {
            return null;

        }
        #region ICategory Propertys
        public override KIN DL
        {
            get { return base.DL | KIN.COLLECTION_WITH_CALLBACK; }
        }

        public virtual UIN WL
        {
            get { return UIN.MULTILPE; }
        }
        #endregion
    }
}
