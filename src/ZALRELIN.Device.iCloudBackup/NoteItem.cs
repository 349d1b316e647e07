/*
 * A single note inside a folder, with its own attachment list. It can be created empty with a
 * random id, copied field by field from a NoteEntityRecord, or wrapped around a BaseNoteRecord
 * read from the notes database; each constructor creates the attachment list.
 */
using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class NoteItem : BaseNoteItem<BaseNoteRecord>, INoteItem
    {
        NoteFolder owner;
        NoteAttachmentList attachments;

        public NoteItem(NoteFolder owner)
        {
            this.owner = owner;
            // The generator is seeded from a fresh Guid's hash rather than the default seed.
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            attachments = new NoteAttachmentList(this);
        }

        internal NoteItem(NoteFolder owner, NoteEntityRecord record)
        {
            this.owner = owner;
            Id = record.Id;
            Title = record.Title;
            Author = record.Author;
            Content = record.Content;
            AddedTime = record.CreateTime;
            ModifiedTime = record.ModifiedTime;
            attachments = new NoteAttachmentList(this);
        }

        internal NoteItem(NoteFolder owner, BaseNoteRecord record)
            : base(record)
        {
            this.owner = owner;
            attachments = new NoteAttachmentList(this);
        }

        public void Assign(object src)
        {
            // Copies text and timestamps from any INoteItem; other source types are ignored, and
            // the id and attachments are not copied.
            var noteItem = src as INoteItem;
            if (noteItem != null)
            {
                Title = noteItem.Title;
                Content = noteItem.Content;
                Summary = noteItem.Summary;
                Author = noteItem.Author;
                AddedTime = noteItem.AddedTime;
                ModifiedTime = noteItem.ModifiedTime;
            }
        }

        #region INoteItem Members
        public NoteFolder Owner
        {
            get { return owner; }
        }

        INoteAttachmentList INoteItem.Attachments
        {
            get { return Attachments; }
        }

        public NoteAttachmentList Attachments
        {
            get { return attachments; }
        }
        #endregion
    }
}
