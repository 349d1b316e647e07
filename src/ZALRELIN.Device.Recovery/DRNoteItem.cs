using System;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.Recovery
{
    /// <summary>
    /// A note row: ZICCLOUDSYNCINGOBJECT of NoteStore.sqlite (iOS 9 and later: ZTITLE1, ZSNIPPET, ...) or ZNOTE of notes.sqlite.
    /// The body (ZICNOTEDATA / ZNOTEBODY) and the folder's name are in other tables, so the note keeps its summary as text and no folder.
    /// </summary>
    public partial class DRNoteItem
    {
        public string Title
        {
            get { return GetString("ZTITLE1") ?? GetString("ZTITLE"); }
        }

        public DateTime ModifyDate
        {
            get { return DateTimeUtils.DateTimeFrom2001(GetValue("ZMODIFICATIONDATE1") != null ? GetDouble("ZMODIFICATIONDATE1") : GetDouble("ZMODIFICATIONDATE")); }
        }

        public string Note
        {
            get { return GetString("ZSNIPPET") ?? GetString("ZSUMMARY"); }
        }

        public string Folder
        {
            get { return null; }
        }

        /// <summary>The number of people the note is shared with (not in the row).</summary>
        public int UserCount
        {
            get { return 0; }
        }

        public void Fill(BaseNoteRecord record)
        {
            record.IsRecovered = Deleted;
            record.id = (int)RowID;
            record.title = Title;
            record.summary = Note;
            record.content = Note;
            record.author = GetString("ZAUTHOR");
            record.mimetype = "text/plain";
            record.addedtime = DateTimeUtils.DateTimeFrom2001(GetValue("ZCREATIONDATE1") != null ? GetDouble("ZCREATIONDATE1") : GetDouble("ZCREATIONDATE"));
            record.modifiedtime = ModifyDate;
        }
    }
}
