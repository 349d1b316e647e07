using ZALRELIN.Device;

namespace A
{
    abstract class LEB : HIN
    {
        protected EIN syncState;
        protected int syncVersion;
        internal YMN JU(SyncCompletedHandler callback, object state)
        {
            YMN ar = new YMN(new OMN(JU), null, callback, state);
            return ar;
        }
        protected abstract bool SA(YMN asyncResult, object state);
        private bool JU(YMN asyncResult, object state)
        {
            bool res = SA(asyncResult, state);
            if (res)
            {
                this.syncState = EIN.SUCCESSED;
            }
            else
            {
                this.syncState = EIN.FAILED;
            }

            this.syncVersion += 1;

            return res;
        }

        public bool JU(YMN callback)
        {
            YMN __ar = JU((SyncCompletedHandler)null, WKB.I);
            if (callback != null)
            {
                return callback.NB(__ar);
            }
            return __ar.OB();
        }

        public XJN I(SyncCompletedHandler callback, object state)
        {
            this.syncState = EIN.BEGINED;
            YMN ar = this.JU(callback, state);

            bool bDone = ar.PL();

            return ar;
        }

        #region ICategory Propertys

        public EIN SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public virtual KIN DL
        {
            get { return KIN.CATEGORY; }
        }
        #endregion
    }
}
