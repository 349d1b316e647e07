using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class NotesTests
    {
        const string Group = "AppDomainGroup-group.com.apple.notes";

        // iOS 9+: two folders; note 6 has a picture (3, with preview P1) and a gallery page (8, child of 3, preview P2 only).
        const string NoteStore = @"
CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);
INSERT INTO Z_PRIMARYKEY VALUES (5, 'ICAttachment', 0, 8), (7, 'ICAttachmentPreviewImage', 0, 10), (12, 'ICFolder', 0, 2), (13, 'ICMedia', 0, 5), (14, 'ICNote', 0, 7);
CREATE TABLE ZICCLOUDSYNCINGOBJECT (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZIDENTIFIER VARCHAR, ZTITLE1 VARCHAR, ZTITLE2 VARCHAR, ZSNIPPET VARCHAR, ZFOLDER INTEGER,
 ZCREATIONDATE1 TIMESTAMP, ZMODIFICATIONDATE1 TIMESTAMP, ZISPASSWORDPROTECTED INTEGER, ZNOTE INTEGER, ZMEDIA INTEGER, ZPARENTATTACHMENT INTEGER, ZATTACHMENT INTEGER, ZFILENAME VARCHAR);
CREATE TABLE ZICNOTEDATA (Z_PK INTEGER PRIMARY KEY, ZNOTE INTEGER, ZDATA BLOB);
INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZIDENTIFIER, ZTITLE2) VALUES (1, 12, 'F1', 'Notes'), (2, 12, 'F2', 'Work');
INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZIDENTIFIER, ZTITLE1, ZSNIPPET, ZFOLDER, ZCREATIONDATE1, ZMODIFICATIONDATE1) VALUES
 (6, 14, 'N1', 'Shopping', 'Milk', 1, 600000000, 600000100), (7, 14, 'N2', 'Plan', 'Q1', 2, 600000200, 600000300);
INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZIDENTIFIER, ZNOTE, ZMEDIA, ZPARENTATTACHMENT, ZATTACHMENT, ZFILENAME) VALUES
 (3, 5, 'A1', 6, 5, NULL, NULL, NULL), (8, 5, 'A2', 6, 11, 3, NULL, NULL), (5, 13, 'M1', NULL, NULL, NULL, NULL, 'IMG_1.jpg'),
 (11, 13, 'M2', NULL, NULL, NULL, NULL, 'Scan.jpg'), (4, 7, 'P1', NULL, NULL, NULL, 3, NULL), (10, 7, 'P2', NULL, NULL, NULL, 8, NULL);
INSERT INTO ZICNOTEDATA VALUES (1, 6, X'{0}');";

        // Before iOS 9: stores are the folders, the bodies are HTML.
        const string NotesSqlite = @"
CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);
INSERT INTO Z_PRIMARYKEY VALUES (1, 'Note', 0, 3), (2, 'Store', 0, 2);
CREATE TABLE ZSTORE (Z_PK INTEGER PRIMARY KEY, ZNAME VARCHAR);
CREATE TABLE ZNOTE (Z_PK INTEGER PRIMARY KEY, ZSTORE INTEGER, ZTITLE VARCHAR, ZSUMMARY VARCHAR, ZAUTHOR VARCHAR, ZCREATIONDATE TIMESTAMP, ZMODIFICATIONDATE TIMESTAMP, ZBODY INTEGER);
CREATE TABLE ZNOTEBODY (Z_PK INTEGER PRIMARY KEY, ZOWNER INTEGER, ZCONTENT VARCHAR);
INSERT INTO ZSTORE VALUES (1, 'Notes'), (2, 'Gmail');
INSERT INTO ZNOTE VALUES (1, 1, 'Shopping', 'Milk', 'me', 400000000, 400000100, 1), (2, 2, 'Plan', 'Q1', NULL, 400000200, 400000300, 2), (3, 2, 'Trip', 'Rome', NULL, 400000400, 400000500, 3);
INSERT INTO ZNOTEBODY VALUES (1, 1, 'Shopping<div>Milk</div>'), (2, 2, 'Plan'), (3, 3, 'Trip');";

        // ZDATA: gzip of the protobuf document (2) { version (2) = 0, note (3) { note_text (2) } }.
        static string NoteData(string text)
        {
            byte[] t = Encoding.UTF8.GetBytes(text);
            byte[] note = new byte[] { 0x12, (byte)t.Length }.Concat(t).ToArray();
            byte[] doc = new byte[] { 0x10, 0, 0x1A, (byte)note.Length }.Concat(note).ToArray();
            var stream = new MemoryStream();
            using (var gzip = new GZipStream(stream, CompressionMode.Compress))
                gzip.Write(new byte[] { 0x12, (byte)doc.Length }.Concat(doc).ToArray(), 0, doc.Length + 2);
            return BitConverter.ToString(stream.ToArray()).Replace("-", "");
        }

        static NotesManager Load(BackupFixture fx, bool success = true)
        {
            NotesManager manager = fx.Open().NotesManager;
            Assert.Equal(success, manager.Load(null, null).WaitTaskDone());
            return manager;
        }

        [Fact]
        public void Ios9_LoadsFoldersNotesAndAttachments()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb(Group, "NoteStore.sqlite", NoteStore.Replace("{0}", NoteData("Shopping\nMilk")));
                fx.AddFile(Group, "Media/M1/IMG_1.jpg", new byte[] { 0xFF, 0xD8, 0xFF });
                fx.AddFile(Group, "Previews/P1.png", new byte[] { 0x89, 0x50 });
                fx.AddFile(Group, "Previews/P2.png", new byte[] { 0x89, 0x50, 0x4E });
                NotesManager manager = Load(fx);

                Assert.Equal(new[] { "Notes", "Work" }, manager.Folders.Select(f => f.Title));
                NoteItem note = manager.Folders[0].Items.Single();
                Assert.Equal("Shopping", note.Title);
                Assert.Equal("Shopping\nMilk", note.Content);
                Assert.Equal(new DateTime(2020, 1, 6, 10, 40, 0, DateTimeKind.Utc), note.AddedTime.ToUniversalTime());
                Assert.Equal("Plan", manager.Folders[1].Items.Single().Title);

                // The picture opens its media file; the gallery page (a child) shows its preview instead.
                Assert.Equal(new[] { "IMG_1.jpg", "P2.png" }, note.Attachments.Select(a => a.FileName));
                Assert.Equal(3, note.Attachments[0].Record.Size);
                using (Stream s = note.Attachments[1].Open(FileStreamAccess.Read, FileOptions.None))
                    Assert.Equal(3, s.Length);
            }
        }

        [Fact]
        public void Ios9_LockedNoteListedWithoutBody()
        {
            using (var fx = new BackupFixture("14.2"))
            {
                fx.AddDb(Group, "NoteStore.sqlite", NoteStore.Replace("{0}", NoteData("Shopping\nMilk")) + @"
INSERT INTO ZICCLOUDSYNCINGOBJECT (Z_PK, Z_ENT, ZTITLE1, ZFOLDER, ZCREATIONDATE1, ZISPASSWORDPROTECTED) VALUES (9, 14, 'Secret', 2, 600000400, 1);
INSERT INTO ZICNOTEDATA VALUES (2, 9, X'8A3F01C2');");
                NotesManager manager = Load(fx);

                Assert.Equal("Shopping\nMilk", manager.Folders[0].Items.Single().Content);
                NoteItem locked = manager.Folders[1].Items.Single(n => n.Title == "Secret");
                Assert.Null(locked.Content);
                Assert.Equal(2, manager.Folders[1].Items.Count);
                Assert.NotEqual(default(DateTime), locked.AddedTime);
            }
        }

        [Fact]
        public void BeforeIos9_LoadsStoresAndHtmlNotes()
        {
            using (var fx = new BackupFixture("8.4"))
            {
                fx.AddDb("HomeDomain", "Library/Notes/notes.sqlite", NotesSqlite);
                NotesManager manager = Load(fx);

                Assert.Equal(new[] { "Notes", "Gmail" }, manager.Folders.Select(f => f.Title));
                NoteItem note = manager.Folders[0].Items.Single();
                Assert.Equal("Shopping<div>Milk</div>", note.Content);
                Assert.Equal("me", note.Author);
                Assert.Empty(note.Attachments);
                Assert.Equal(new[] { "Plan", "Trip" }, manager.Folders[1].Items.Select(n => n.Title));
            }
        }

        [Fact]
        public void NoNotesDatabase_LoadFails()
        {
            using (var fx = new BackupFixture())
            {
                NotesManager manager = Load(fx, false);
                Assert.Equal(0, manager.Folders.Count);
                Assert.Equal(SyncState.Error, manager.SyncState);
            }
        }
    }
}
