/*
 * Holds the fields of one attachment row. The text constructor builds a plain-text attachment: a
 * random id, a new upper-case GUID, and the given text as its name.
 */
using System;
using ZALRELIN.Device.DB;
using ZALRELIN.Common.IO;
using System.Reflection;

namespace ZALRELIN.Device.iCloudBackup
{
    partial class DBAttachmentRecord
    {
        [Obfuscation]
        public int id;
        [Obfuscation]
        public string guid;
        [Obfuscation]
        public string name;
        [Obfuscation]
        public string filename;
        [Obfuscation]
        public string mime_type;
        [Obfuscation]
        public long created_date;
        [Obfuscation]
        public long start_date;
        [Obfuscation]
        public int transfer_state;
        [Obfuscation]
        public long total_bytes;

        public DBAttachmentRecord()
        {

        }

        public DBAttachmentRecord(string text)
        {
            // The id is drawn at random rather than taken from any table, so two records can get
            // the same id.
            this.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.guid = Guid.NewGuid().ToString().ToUpper();
            this.mime_type = "text/plain";
            this.name = text;
        }
    }
}
