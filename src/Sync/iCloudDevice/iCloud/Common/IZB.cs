using System;

namespace A
{
    class AlbumRecord // album object
    {
        public int id;
        public string guid;
        public string name;
        public string filename;
        public string mime_type;
        public long created_date;
        public long start_date;
        public int transfer_state;
        public long total_bytes;

        public AlbumRecord()
        {
        }

        public AlbumRecord(string name)
        {
            this.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.guid = Guid.NewGuid().ToString().ToUpper();
            this.mime_type = GEB.I(28074);
            this.name = name;
        }
    }
}
