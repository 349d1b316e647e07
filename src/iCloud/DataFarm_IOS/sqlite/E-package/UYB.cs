using System;
using ZALRELIN.Device;

namespace A
{
    abstract class UYB<TItem, TInterface> : DataItemList<TItem, TInterface>, HIN where TItem : class, IKQ, TInterface
    {
        protected EIN syncState;

        #region ICategory 成员

        internal YMN JU(SyncCompletedHandler callback, object state)
        {
            YMN ar = new YMN(new OMN(this.JU), null, callback, state);
            return ar;
        }

        protected abstract bool SA(YMN asyncResult, object state);
        private bool JU(YMN asyncResult, object state)
        {
            int iVer = base.JU();
            bool res = false;
            try
            {
                res = SA(asyncResult, state);
            }
            catch (Exception)
            {
                syncState = EIN.FAILED;
                throw;
            }

            if (res)
            {
                this.syncState = EIN.SUCCESSED;
            }
            else
            {
                this.syncState = EIN.FAILED;
            }

            return res;
        }

        public XJN I(SyncCompletedHandler callback, object state)
        {
            this.syncState = EIN.BEGINED;
            YMN ar = this.JU(callback, state);

            bool bDone = ar.PL();

            return ar;
        }
        #endregion

        #region ICategory Propertys

        public EIN SyncState
        {
            get { return this.syncState; }
            set { this.syncState = value; }
        }

        public virtual KIN DL
        {
            get { return KIN.CATEGORY; }
        }

        int HIN.SyncVersion
        {
            get { return this.AU; }
        }
        #endregion
    }
}
