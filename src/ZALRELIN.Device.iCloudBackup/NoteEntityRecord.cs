/*
 * Plain field holder for one note's id, author, content, content type, title, and creation and
 * modification times.
 */
using System;
using AppCore.DataObjects;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    class NoteEntityRecord : DataRecord
    {
        public int Id;
        public string Author;
        public string Content;
        public string contentType;
        public DateTime CreateTime;
        public DateTime ModifiedTime;
        public string Title;
    }
}
