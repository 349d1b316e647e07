/*
 * Reads a notes database from the backup and rebuilds the manager's folders, notes and, from iOS 9
 * on, note attachments. It opens the database for the device version, then walks folders, each
 * folder's items and each item's attachments, accepting changes after each add so loaded data
 * starts unmodified. The database is disposed once loading ends.
 */
using System;
using System.Collections.Generic;
using AppCore.Tasks;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class NotesDBParseTask : AsyncTask
    {
        #region var
        NotesManager owner;
        string dbPath;
        int maxid;
        #endregion

        #region init
        public NotesDBParseTask(NotesManager owner, string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }
        #endregion

        #region Member
        /// <summary>
        /// Largest primary key seen in the database during the last run.
        /// </summary>
        public int MaxId
        {
            get { return maxid; }
        }
        #endregion

		#region Core
		protected override bool OnWork(object workUserState)
        {
            if (!LoadNoteDBInfo())
            {
                return false;
            }
            return true;
        }

        private bool LoadNoteDBInfo()
        {
            bool ret = false;
            using (var iOSNotesDB = NotesDB.GetDB(dbPath, owner.Device.Version))
            {
                maxid = iOSNotesDB.GetMaxPK();
                ret = LoadNoteFolders(iOSNotesDB);
            }
            return ret;
        }

        /// <summary>
        /// Raises the manager's id counter past the database keys first: with a largest key of 120
        /// it becomes at least 130, so the next IncId gives at least 131. A null folder set leaves
        /// existing folders in place and still returns true.
        /// </summary>
        private bool LoadNoteFolders(INotesDB iOSNotesDB)
        {
            //备忘录的表中的id可能在分类文件夹的delete的数据删除后，新增数据的id可能在备忘录中冲突。
            owner.UpdateMaxId(iOSNotesDB.GetMaxPK() + 10);

            IEnumerable<BaseIOSNoteFolderRecord> folders = iOSNotesDB.GetFolders();
            if (folders != null)
            {
                // The folder list is cleared only when the database returned a folder set.
                owner.Folders.ListClear();
                foreach (var folderRecord in folders)
                {
                    NoteFolder folder = new NoteFolder(owner, folderRecord);
                    LoadFolderItems(folder, iOSNotesDB);
                    owner.Folders.ListAdd(folder);
                    folder.AcceptChanges();
                }
            }
            return true;
        }

        private void LoadFolderItems(NoteFolder folder, INotesDB iOSNotesDB)
        {
            var noteItems = iOSNotesDB.GetItems(folder);
            if (noteItems != null)
            {
                //暂时只支持iOS9及以上支持PDF附件的查找
                bool bAttachment = this.owner.Device.Version >= new Version(9, 0);
                foreach (BaseNoteRecord record in noteItems)
                {
                    NoteItem noteItem = new NoteItem(folder, record);
					// On a device at 8.4 the version check fails and notes load without
					// attachments; at 9.0 or later each note's attachments are read before the
					// note is added.
					if (bAttachment)
					{
						LoadNotesAttachments(noteItem, iOSNotesDB);
					}
                    folder.Items.ListAdd(noteItem);
                    noteItem.AcceptChanges();
                }
            }
        }

        private void LoadNotesAttachments(NoteItem noteItem, INotesDB iOSNotesDB)
        {
            var attachments = iOSNotesDB.GetAttachments(noteItem);
            foreach (var record in attachments)
            {
                // Each attachment receives its thumbnail records so it can resolve a preview file
                // in its constructor.
                NoteAttachment noteAttachment = new NoteAttachment(noteItem, record, iOSNotesDB.GetThumbnails(record));
                noteItem.Attachments.ListAdd(noteAttachment);
                noteAttachment.AcceptChanges();
            }
        }
        #endregion
    }
}
