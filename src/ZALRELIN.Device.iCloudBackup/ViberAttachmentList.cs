/*
 * Keeps the attachments of one Viber message. Add builds a ViberAttachment for that message from
 * file details and appends it. The explicit IAttachmentList members adapt lookup, removal and
 * indexing to the interface types.
 */
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 附件列表
    /// </summary>
    class ViberAttachmentList : BaseAttachmentList<ViberAttachment, IViberAttachment>, IAttachmentList
    {
        private ViberMsgItem owner;

        public ViberAttachmentList(ViberMsgItem owner)
        {
            this.owner = owner;
        }

         
        public IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType)
        {
            // Each new attachment gets this list's owner as its message, so MsgItem on the
            // attachment returns that message.
            ViberAttachment item = new ViberAttachment(owner, title, fileName,
                mimeType, mediaType);
            Add(item);
            return item;
        }

        public ViberMsgItem Owner
        {
            get { return owner; }
        }

        #region IAttachmentList 成员

        IAttachment IAttachmentList.Find(object id)
        {
            // Find takes an object id and returns the base lookup result as an IAttachment.
            return Find(id);
        }

        bool IMobileList<IAttachment>.Remove(IAttachment item)
        {
            // The cast requires a ViberAttachment; any other IAttachment throws
            // InvalidCastException.
            return Remove((ViberAttachment)item);
        }

        IAttachment IMobileList<IAttachment>.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
