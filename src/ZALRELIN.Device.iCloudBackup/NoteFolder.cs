/*
 * Represents one notes folder owned by a NotesManager, each folder holding its own NoteItemList.
 * The public constructor builds a new folder with an id from the manager's counter and the Note
 * category, while the record constructor wraps a folder read from the notes database.
 */
using AppCore.Tasks;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class NoteFolder : BaseNoteFolder<BaseIOSNoteFolderRecord>, INoteFolder
    {
        NotesManager owner;

        public NoteFolder(NotesManager owner, string folderName)
        {
            this.owner = owner;
            items = new NoteItemList(this);
            Record.id = owner.IncId();
            Record.title = folderName;
            Record.category = MediaFolderCategory.Note;
        }

        internal NoteFolder(NotesManager owner, BaseIOSNoteFolderRecord record)
            : base(record)
        {
            this.owner = owner;
            items = new NoteItemList(this);
        }

        #region IDataItem Members
        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion

        #region INoteFolder Members
        public NotesManager Owner
        {
            get { return owner; }
        }

        INoteItemList INoteFolder.Items
        {
            get { return Items; }
        }

        /// <summary>
        /// Casts the base items field back to the NoteItemList that both constructors store there.
        /// </summary>
        public NoteItemList Items { get { return (NoteItemList)items; } }

        #endregion
    }
}
