using System;
using System.Collections.Generic;
using ZALRELIN.Device;
using A.Properties;

namespace A
{
    class IYB : DataItemList<RYB, LAP>, QAP
    {
        private NYB outer;
        private long lastId;
        public IYB(NYB outer)
        {
            this.outer = outer;
        }

        public RYB Z(string path, HNP itemType)
        {
            path = SYB.LL(path);
            long index = ++this.lastId;
            RYB itemCategory = new RYB(this.outer, index, path, itemType);
            this.Add(itemCategory);

            return itemCategory;
        }

        public LAP UQ(string title)
        {
            foreach (LAP itemC in this)
            {
                if (String.Equals(itemC.TL, title, StringComparison.CurrentCultureIgnoreCase))
                {
                    return itemC;
                }
            }
            return null;
        }

        #region Interface Memebers

        public RYB RG
        {
            get
            {
                foreach (LAP itemw in this)
                {
                    RYB folder = (RYB)itemw;
                    if (folder.DI == HNP.TMP)
                    {
                        return folder;
                    }
                }

                RYB itemw1 = new RYB(this.outer, ++this.lastId, SYB.I(outer.JU.QW.QA.WL, Resources.TMP), HNP.TMP);
                base.ListAdd(itemw1);
                itemw1.DH();

                return itemw1;
            }
        }

        LAP QAP.RG
        {
            get { return this.RG; }
        }

        public RYB UQ(HNP type)
        {
            foreach (LAP itemC in this)
            {
                RYB folder = (RYB)itemC;
                if (folder.DI == type)
                {
                    return folder;
                }
            }

            return null;
        }

        LAP QAP.Z(string name, HNP type)
        {
            return this.Z(name, type);
        }

        void QAP.Clear()
        {
            base.Clear();
        }

        bool QAP.UI(LAP item)
        {
            return base.Remove(item);
        }

        void QAP.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        LAP QAP.DR(int index)
        {
            return base[index];
        }
        #endregion
    }
}
