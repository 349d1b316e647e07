/*
 * Represents a note attachment read from an iCloud backup and resolves it to files on disk. The
 * record-based constructor strips the device prefix from the attachment path and asks the backup
 * directory for the local file. It falls back to the largest preview image when no file is found
 * or the attachment has a parent. Open and GetThumbnail read from the resolved paths and return
 * null when no local file was found.
 */
using System;
using System.Collections.Generic;
using AppCore.Tasks;
using System.Drawing;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Recovery;
using System.IO;
using ZALRELIN.Device.iCloudBackup;
using ZALRELIN.Device.Properties;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    class NoteAttachment : BaseNoteAttachment<BaseIOSNoteAttachmentRecord>, INoteAttachment
    {
        private NoteItem owner;
        private string localPath;
        private IList<BaseIOSNoteAttachmentThumbnailRecord> thumbnailRecords;
        private string thumbPath;
        private string thumbname;
        /// <summary>
        /// Device-side prefix removed from record paths before they are looked up in the backup
        /// directory.
        /// </summary>
        private string pathStartReplace = "/var/mobile/Applications/group.com.apple.notes/";

        public NoteAttachment(NoteItem owner, string fileName)
            : base(fileName)
        {
            this.owner = owner;
            // New attachments get a random id from a generator seeded with a fresh Guid's hash.
            Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        internal NoteAttachment(NoteItem owner, BaseIOSNoteAttachmentRecord record, IEnumerable<BaseIOSNoteAttachmentThumbnailRecord> thumbnailRecords)
            : base(record)
        {
            this.owner = owner;
            if (thumbnailRecords != null)
            {
                this.thumbnailRecords = new List<BaseIOSNoteAttachmentThumbnailRecord>(thumbnailRecords);
            }

            if (string.IsNullOrEmpty(this.localPath) && !string.IsNullOrEmpty(Record.Path))
            {
                var pdfPath = StringUtils.RemoveStart(Record.Path, this.pathStartReplace);
                string attachmentName;
                this.localPath = this.owner.Owner.Owner.Device.BackupDirectoryInfo.GetNoteAttachmentPath(pdfPath, out attachmentName);

                // A child attachment, with ParentId above zero, is shown by its preview even when
                // its own file resolved.
                if (string.IsNullOrEmpty(this.localPath) || ParentId > 0)
                {
                    this.localPath = GetMaxLocalPreviewFile(UnixPath.GetFileNameWithoutExtension(Record.Path));
                    if (string.IsNullOrEmpty(this.localPath))
                    {
						//没有找到附件
						Loger.Error("<iCloud_Notes> LoadAttachment error: " + Record.Path + ","+ attachmentName);
					}
					else
					{
						//缩略图替换,预览路径
						Record.FileName = thumbname;
						// The record is rewritten to describe the preview file, so the extension
						// and MIME type follow the chosen png or jpg.
						Record.Extension = UnixPath.GetExtensionWithoutDot(thumbname);
						Record.MimeType = MimeTypes.MimeTypeByExtension(Record.Extension);
					}
				}
				
			}
			if (!string.IsNullOrEmpty(localPath))
			{

				FileInfo fileInfo = new FileInfo(localPath);
				// Size is assigned only when the resolved file exists; otherwise the record's size
				// is left as it was.
				if (fileInfo.Exists)
				{
					this.Record.Size = fileInfo.Length;
				}
			}

			//图片预览
			if (!string.IsNullOrEmpty(Record.Path))
            {
                // The preview search runs again whenever a path is set, so thumbPath and thumbname
                // are filled for GetThumbnail even when the fallback above was skipped.
                GetMaxLocalPreviewFile(UnixPath.GetFileNameWithoutExtension(Record.Path));
            }
		}

		/// <summary>
		/// 获取预览文件
		/// </summary>
		private string GetMaxLocalPreviewFile(string fileName)
		{
			// Both fields are reset first, so with no thumbnail records or no matching file the
			// method returns an empty string.
			thumbname = string.Empty;
			thumbPath = string.Empty;
			if (null != thumbnailRecords)
			{
				long size = 0;
				string[] exts = new string[] { "png", "jpg" };
				foreach (BaseIOSNoteAttachmentThumbnailRecord record in thumbnailRecords)
				{
					foreach (var ext in exts)
					{
						string previewPath = string.Format("Previews/{0}.{1}", record.thumbname, ext);
						string thumbFileName;
						string fullPath = this.owner.Owner.Owner.Device.BackupDirectoryInfo.GetNoteAttachmentPath(previewPath, out thumbFileName);
						if (!string.IsNullOrEmpty(fullPath))
						{
							FileInfo info = new FileInfo(fullPath);
							// Keeps the largest existing file across all records and both
							// extensions; with a.png at 10 KB and a.jpg at 20 KB, a.jpg wins.
							if (info.Exists && info.Length > size)
							{
								size = info.Length;
								this.thumbPath = fullPath;
								thumbname = string.Format("{0}.{1}", record.thumbname, ext);
							}
						}
					}

				}
			}
			return thumbPath;
		}

        #region INoteAttachment Members
        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        public System.IO.Stream Open(FileStreamAccess mode, FileOptions options)
        {
            // With no resolved local file, null is returned instead of a stream.
            if (string.IsNullOrEmpty(localPath))
            {
                return null;
            }
            FileMediaHelper helper = new FileMediaHelper(localPath);
            return helper.Open(mode, options);
        }


        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            if (!string.IsNullOrEmpty(localPath))
            {
                // Image attachments with a found preview use the preview file, typed by its own
                // extension; all others use the local file with the record's MIME type.
                if (Record.MediaType == MediaType.Image && !string.IsNullOrEmpty(thumbPath))
                {
                    FileMediaHelper helper = new FileMediaHelper(thumbPath, MimeTypes.MimeTypeByExtension(UnixPath.GetExtensionWithoutDot(thumbname)));
                    return helper.GetThumbnail(storage, resolution, completed, userState);
                }
                else
                {
                    FileMediaHelper helper = new FileMediaHelper(localPath, Record.MimeType);
                    return helper.GetThumbnail(storage, resolution, completed, userState);
                }
            }
            return null;
        }

        public override void Assign(object src)
        {
            base.Assign(src);
            var attachment = src as INoteAttachment;
            if (attachment != null)
            {
            }
        }

        #endregion
    }
}
