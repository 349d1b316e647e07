using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.IO.Compression;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public interface INotesDB : IDisposable
    {
        bool Exists { get; }
        int GetNotesCount();
        int GetMaxPK();
        IEnumerable<BaseIOSNoteFolderRecord> GetFolders();
        IEnumerable<BaseNoteRecord> GetItems(INoteFolder folder);
        IEnumerable<BaseIOSNoteAttachmentRecord> GetAttachments(INoteItem note);
        IEnumerable<BaseIOSNoteAttachmentThumbnailRecord> GetThumbnails(BaseIOSNoteAttachmentRecord record);
    }

    /// <summary>
    /// notes.sqlite (before iOS 9) and NoteStore.sqlite (iOS 9 and later)
    /// </summary>
    public sealed class NotesDB : INotesDB
    {
        internal class DBNoteRecord
        {
            public int id;
            public string title;
            public string summary;
            public string author;
            public string content;
            public double created;
            public double modified;
            public byte[] data;
        }

        internal class DBAttachmentRecord
        {
            public int id;
            public int parentid;
            public string media;
            public string filename;
        }

        const string Entity = " Z_ENT = (select Z_ENT from Z_PRIMARYKEY where Z_NAME = '{0}')";
        const string FoldersSql = "select Z_PK as id, ZNAME as title from ZSTORE";
        const string FoldersIOS9Sql = "select Z_PK as id, ZTITLE2 as title from ZICCLOUDSYNCINGOBJECT where";
        const string NotesSql = "select n.Z_PK as id, n.ZTITLE as title, n.ZSUMMARY as summary, n.ZAUTHOR as author, b.ZCONTENT as content, cast(n.ZCREATIONDATE as real) as created, cast(n.ZMODIFICATIONDATE as real) as modified from ZNOTE n left join ZNOTEBODY b on b.ZOWNER = n.Z_PK where n.ZSTORE = @id";
        const string NotesIOS9Sql = "select n.Z_PK as id, n.ZTITLE1 as title, n.ZSNIPPET as summary, case n.ZISPASSWORDPROTECTED when 1 then null else d.ZDATA end as data, cast(n.ZCREATIONDATE1 as real) as created, cast(n.ZMODIFICATIONDATE1 as real) as modified from ZICCLOUDSYNCINGOBJECT n left join ZICNOTEDATA d on d.ZNOTE = n.Z_PK where n.ZFOLDER = @id";
        const string AttachmentsSql = "select a.Z_PK as id, a.ZPARENTATTACHMENT as parentid, m.ZIDENTIFIER as media, m.ZFILENAME as filename from ZICCLOUDSYNCINGOBJECT a left join ZICCLOUDSYNCINGOBJECT m on m.Z_PK = a.ZMEDIA where a.ZNOTE = @id and a.";
        const string ThumbnailsSql = "select ZIDENTIFIER as thumbname from ZICCLOUDSYNCINGOBJECT where ZATTACHMENT = @id and";
        const string DevicePath = "/var/mobile/Applications/group.com.apple.notes/Media/";

        private bool iOS9;
        private string dbPath;
        private SqliteHelper helper;

        public static INotesDB GetDB(string dbPath, Version iOSVersion)
        {
            return new NotesDB(dbPath, iOSVersion.Major >= 9);
        }

        public static INotesDB GetDB(IIOSBackupStorage backupInfo, bool needCreate)
        {
            IFileInfo file = backupInfo.GetBackupFile("4f98687d8ab0d6d1a371110e6b7300f6e465bef2");
            if (file.Exists)
            {
                return new NotesDB(file.FullName, true);
            }
            return new NotesDB(backupInfo.GetBackupFile("ca3bc056d4da0bbf88b5fb3be254f3b7147e639c").FullName, false);
        }

        private NotesDB(string dbPath, bool iOS9)
        {
            this.iOS9 = iOS9;
            this.dbPath = dbPath;
            helper = new SqliteHelper(dbPath, SQLiteConnectionFlags.LogCallbackException);
        }

        public void Dispose()
        {
            helper.Dispose();
        }

        public bool Exists
        {
            get { return File.Exists(dbPath); }
        }

        public int GetNotesCount()
        {
            return helper.ExecuteIntScalar(iOS9 ? "select count(*) from ZICCLOUDSYNCINGOBJECT where" + string.Format(Entity, "ICNote") : "select count(*) from ZNOTE");
        }

        public int GetMaxPK()
        {
            return helper.ExecuteIntScalar("select max(Z_MAX) from Z_PRIMARYKEY");
        }

        public IEnumerable<BaseIOSNoteFolderRecord> GetFolders()
        {
            return helper.ExecuteDataList<BaseIOSNoteFolderRecord>(iOS9 ? FoldersIOS9Sql + string.Format(Entity, "ICFolder") : FoldersSql);
        }

        public IEnumerable<BaseNoteRecord> GetItems(INoteFolder folder)
        {
            List<BaseNoteRecord> notes = new List<BaseNoteRecord>();
            foreach (DBNoteRecord db in helper.ExecuteDataList<DBNoteRecord>(iOS9 ? NotesIOS9Sql : NotesSql, new SQLiteParameter("@id", folder.Id)))
            {
                BaseNoteRecord record = new BaseNoteRecord();
                record.id = db.id;
                record.title = db.title;
                record.summary = db.summary;
                record.author = db.author;
                record.content = iOS9 ? GetNoteText(db.data) : db.content;
                record.mimetype = iOS9 ? "text/plain" : "text/html";
                record.addedtime = DateTimeUtils.DateTimeFrom2001(db.created);
                record.modifiedtime = DateTimeUtils.DateTimeFrom2001(db.modified);
                notes.Add(record);
            }
            return notes;
        }

        public IEnumerable<BaseIOSNoteAttachmentRecord> GetAttachments(INoteItem note)
        {
            List<BaseIOSNoteAttachmentRecord> attachments = new List<BaseIOSNoteAttachmentRecord>();
            foreach (DBAttachmentRecord db in helper.ExecuteDataList<DBAttachmentRecord>(AttachmentsSql + string.Format(Entity, "ICAttachment"), new SQLiteParameter("@id", note.Id)))
            {
                BaseIOSNoteAttachmentRecord record = new BaseIOSNoteAttachmentRecord();
                record.id = db.id;
                record.parentid = db.parentid;
                if (db.filename != null)
                {
                    record.Path = DevicePath + db.media + "/" + db.filename;
                    record.FileName = db.filename;
                    record.Extension = UnixPath.GetExtensionWithoutDot(db.filename);
                    record.MimeType = MimeTypes.MimeTypeByExtension(record.Extension);
                    record.MediaType = record.MimeType.StartsWith("image/") ? MediaType.Image : record.MimeType.StartsWith("video/") ? MediaType.Video : record.MimeType.StartsWith("audio/") ? MediaType.Audio : MediaType.Text;
                }
                attachments.Add(record);
            }
            return attachments;
        }

        public IEnumerable<BaseIOSNoteAttachmentThumbnailRecord> GetThumbnails(BaseIOSNoteAttachmentRecord record)
        {
            return helper.ExecuteDataList<BaseIOSNoteAttachmentThumbnailRecord>(ThumbnailsSql + string.Format(Entity, "ICAttachmentPreviewImage"), new SQLiteParameter("@id", record.id));
        }

        /// <summary>
        /// ZICNOTEDATA.ZDATA: gzip of the protobuf NoteStoreProto; the text is document (2) / note (3) / note_text (2).
        /// </summary>
        private static string GetNoteText(byte[] data)
        {
            if (data == null)
            {
                return null;
            }
            using (GZipStream gzip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (MemoryStream stream = new MemoryStream())
            {
                gzip.CopyTo(stream);
                data = stream.ToArray();
            }
            data = GetField(GetField(GetField(data, 2), 3), 2);
            return data == null ? null : Encoding.UTF8.GetString(data);
        }

        private static byte[] GetField(byte[] message, int field)
        {
            int pos = 0;
            while (message != null && pos < message.Length)
            {
                long key = ReadVarint(message, ref pos);
                long length;
                switch (key & 7)
                {
                    case 0:
                        ReadVarint(message, ref pos);
                        continue;
                    case 1:
                        length = 8;
                        break;
                    case 2:
                        length = ReadVarint(message, ref pos);
                        break;
                    case 5:
                        length = 4;
                        break;
                    default:
                        return null;
                }
                if ((key >> 3) == field && (key & 7) == 2)
                {
                    byte[] value = new byte[length];
                    Array.Copy(message, pos, value, 0, length);
                    return value;
                }
                pos += (int)length;
            }
            return null;
        }

        private static long ReadVarint(byte[] buffer, ref int pos)
        {
            long value = 0;
            for (int shift = 0; pos < buffer.Length; shift += 7)
            {
                byte b = buffer[pos++];
                value |= (long)(b & 0x7F) << shift;
                if (b < 0x80)
                {
                    break;
                }
            }
            return value;
        }
    }
}
