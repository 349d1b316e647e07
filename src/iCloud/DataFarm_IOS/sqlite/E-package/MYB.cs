using System.Collections.Generic;
using ZALRELIN.Device;
namespace A
{
    class MYB : GTB<JYB, DAP>, WAP
    {
        private RYB folder;
        private long lastId;
        public MYB(RYB folder)
        {
            this.folder = folder;
        }
        /// <summary>
        /// 创建
        /// </summary>
        public DAP Z(string name)
        {
            return this.Z(name, MediaCategoryType.VIDEO);
        }

        /// <summary>
        /// 创建
        /// </summary>
        public DAP Z(string name, MediaCategoryType kind)
        {
            string fragment = SYB.I(this.folder.TL, name);

            long item_id = ++lastId;
            JYB item = new JYB(this.folder, item_id, fragment, kind);
            item.JL = this.folder.JL;
            this.Add(item);
            return item;
        }

        protected override void CX(HKQ e)
        {
            base.CX(e);

            MKQ action = e.I;
            if (action != MKQ.Add && action != MKQ.Change && action != MKQ.Delete)
                return;
            if (this.folder.WY == RKQ.Unchanged)
            {
                this.folder.CG();
            }
        }

        #region Interface
        void WAP.Clear()
        {
            base.Clear();
        }
        bool WAP.UI(DAP item)
        {
            return base.Remove(item);
        }
        void WAP.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        DAP WAP.DR(int index)
        {
            return base[index];
        }

        #endregion
    }
}
