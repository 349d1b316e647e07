using ZALRELIN.Device;

namespace A
{
    abstract class DEB<TItem, TInterface> : UYB<TItem, TInterface>, FIN, DRN, CIN, HIN where TItem : class, IKQ, TInterface
    {
        public void JU()
        {
            base.ListClear();
            this.syncState = EIN.NULL;
            int iVer = base.JU();
        }

        public XJN LL(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
        {
            YMN ar = this.JU(callback, itemCallback, state);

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

            PRN __result__ = res ? PRN.SUCCESSED : ((asyncResult.ZL) ? PRN.CANCELED : PRN.FAILED);

            SyncItemCompletedHandler itemCallback = (SyncItemCompletedHandler)state;
            if (itemCallback != null)
            {
                foreach (TInterface entry in this)
                {
                    TItem item = (TItem)entry;
                    SRN oRetSync;
                    switch (item.WY)
                    {
                        case RKQ.Added:
                            oRetSync = SRN.ADD;
                            break;
                        case RKQ.Deleted:
                            oRetSync = SRN.DEL;
                            break;
                        case RKQ.Modified:
                            oRetSync = SRN.MODIFY;
                            break;
                        default:
                            oRetSync = SRN.None;
                            break;
                    }

                    SyncItemCompletedEventArgs e = new SyncItemCompletedEventArgs(state, item, __result__, asyncResult.TW, asyncResult.WL, oRetSync);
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
            get { return UIN.MULTILPE; }
        }
        #endregion
    }
}
