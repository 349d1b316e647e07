using System.Collections.Generic;

using ZALRELIN.Device;

namespace A
{
    abstract class FYB<TItem> : List<TItem>, HIN
    {
        protected EIN syncState;
        protected int syncVersion;

        internal YMN JU(SyncCompletedHandler callback, object state)
        {
            YMN ar = new YMN(new OMN(this.JU), null, callback, state);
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

        #region ICategory 成员
        public XJN I(SyncCompletedHandler callback, object obj)
        {
            this.syncState = EIN.BEGINED;
            YMN ar = this.JU(callback, obj);

            bool bDone = ar.PL();

            return ar;
        }
        #endregion

        #region ICategory Properties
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
