/*
 * Recovers notes that the normal load did not produce by scanning the backup's Notes database for
 * deleted rows, adding each recovered note to a folder matched by name. Deleted rows are
 * deduplicated and given negative ids, and a missing folder is created on the fly.
 */
using System.Collections.Generic;
using AppCore.Tasks;
using ZALRELIN.Device.Properties;
using ZALRELIN.Device.StorageDrivers;
using ZALRELIN.Device.data.iOS;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;
using ZALRELIN.Device.data.iOS7;

namespace ZALRELIN.Device.iCloudBackup
{
	class NotesDBRecoveryTask : AsyncTask
	{
		#region var
		NotesManager owner;
		string dbPath;
		int deleteid;

		/// <summary>
		/// Keys of deleted notes already added, used to drop repeats found by the scan.
		/// </summary>
		readonly Dictionary<string, int> delDuplicateDict = new Dictionary<string, int>();

		#endregion

		#region init
		public NotesDBRecoveryTask(NotesManager owner, string dbPath)
		{
			this.owner = owner;
			this.dbPath = dbPath;
		}
		#endregion

		#region Core
		protected override bool OnWork(object workUserState)
		{
			deleteid = -1;
			IOSDBRecover.Scan<DRNoteItem>(
				owner.Device.BackupDirectoryInfo.FullName,
				OnScanItem,
				IOSDBRecover.ScanType.Delete,
				IOSDBRecover.ScanDBType.Notes_iCloud);
			return true;
		}

		void OnScanItem(DRNoteItem item, int percent)
		{
			// A scanned row is taken when it is marked deleted or when its row id matches no
			// loaded note.
			if (item != null && (item.Deleted ||  owner.Folders.FindNoteById((int)item.RowID) == null))
			{
				if (item.Deleted)
				{
					string keyEx = string.Format("{0}_{1}_{2}_{3}_{4}", item.Title, item.ModifyDate, item.Note, item.Folder, item.UserCount);
					if (delDuplicateDict.ContainsKey(keyEx))
					{
						// Duplicates return before OnProgress, so no progress is reported for
						// them.
						return;
					}
					delDuplicateDict.Add(keyEx, 0);
					//delete的数据修改id为负数，预防同id冲突
					item.RowID = deleteid;
					deleteid--;
				}

				NoteFolder folder = null;
				if (!string.IsNullOrEmpty(item.Folder))
				{
					folder = owner.Folders.Find(item.Folder);
				}
				else if(owner.Folders.Count>0)
				{
					// A note without a folder name goes into the first existing folder.
					folder = owner.Folders[0];
				}
				if (folder == null)
				{
					BaseIOSNoteFolderRecord folderRecord = new BaseIOSNoteFolderRecord();
					folderRecord.title = item.Folder;
					// A created folder is flagged as recovered only when the note that caused it
					// was deleted.
					folderRecord.IsRecovered = item.Deleted;
					folder = new NoteFolder(owner, folderRecord);
					owner.Folders.Add(folder);
					folder.AcceptChanges();
				}
				var noteRecord = new BaseNoteRecord();
				item.Fill(noteRecord);
				var note = new NoteItem(folder, noteRecord);
				folder.Items.Add(note);
				note.AcceptChanges();
			}
			OnProgress(percent);
		}
		#endregion
	}
}
