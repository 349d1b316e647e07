/*
 * Holds the files of one virtual folder and keeps the device's folder list informed of changes.
 * Every change handled in EN is passed up by calling NHB on the owner's VirtualFolders list. Files
 * are created as YOE entries bound to this folder and found by their NHB key.
 */
using System;
using System.Collections.Generic;
using WUL.Localization;

namespace A
{
    // Lista plików katalogu wirtualnego
    internal class VirtualFileList : ZALRELIN.Device.DataItemList<YOE, MDI>, SDI, HWH
    {
        private VirtualFolder item;

        /* [] ..$ <constructor>
         */
        public VirtualFileList(VirtualFolder item)
        {
            this.item = item;
        }

        /* [] ..OnChanged
         */
        protected override void EN(LWH e)
        {
            base.EN(e);
            // Runs after the base handling, so the folder list is told only once this list has
            // processed the change.
            item.Owner.VirtualFolders.NHB();
        }

        MDI SDI.OD(object id)
        {
            return this.Find((Guid)id);
        }

        /* [] ..Find
         * [] .. finds a media item in a virtual directory.
         */
        public YOE Find(Guid id)
        {
            // Returns the first file whose NHB key equals id, or null.
            foreach (YOE item in this)
                if (item.NHB == id)
                {
                    return item;
                }
            return null;
        }

        /* [>] ..AddFile
         */
        public MDI AddFile(string name)
        {
            // The short overload records a Video file with the same local time as both modified
            // and creation time.
            DateTime now = DateTime.Now;
            return this.AddFile(name, ZALRELIN.Device.MediaType.Video, now, now);
        }

        /* [>] ..AddFile
         * [] .. Add a new media element to the list of media elements
         *       hosted in a virtual directory.
         */
        public MDI AddFile(string name, ZALRELIN.Device.MediaType mediaType, DateTime modifiedTime, DateTime createTime)
        {
            YOE vitem = new YOE(item, name, mediaType, modifiedTime, createTime);
            Add(vitem);
            return vitem;
        }

        void SDI.Clear()
        {
            base.Clear();
        }

        bool SDI.RN(MDI item)
        {
            return base.Remove(item);
        }

        void SDI.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        MDI SDI.get_SN(int index)
        {
            return base[index];
        }
    }
}
