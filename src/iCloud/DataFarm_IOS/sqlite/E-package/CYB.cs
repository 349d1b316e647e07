using ZALRELIN.Device;

namespace A
{
    abstract class CYB<TItem> : FYB<TItem>, FIN, DRN, CIN, HIN where TItem : class
    {
        public XJN LL(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object obj)
        {
            YMN ar = this.JU(callback, itemCallback, obj);

            bool bDone = ar.PL();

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
            bool res = PA(asyncResult, state);

            PRN __result__ = PRN.CANCELED;

            if (res)
            {
                __result__ = PRN.SUCCESSED;
            }
            else if (asyncResult.ZL)
            {
                __result__ = PRN.CANCELED;
            }
            else
            {
                __result__ = PRN.FAILED;
            }

            SyncItemCompletedHandler itemCallback = (SyncItemCompletedHandler)state;
            if (itemCallback != null)
            {
                foreach (TItem item in this)
                {
                    SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(
                        state, item, __result__, asyncResult.TW, asyncResult.WL, SRN.None);
                    itemCallback(asyncResult, e);
                }
            }

            return res;
        }

        # region ICategory Propertys
        public override KIN DL
        {
            get { return base.DL | KIN.COLLECTION_WITH_CALLBACK; }
        }

        public virtual UIN WL
        {
            get { return UIN.FAST; }
        }
        #endregion
    }
}
