/*
 * A list of Ringtone items bound to one RingtoneManager. Entries are created through two Add
 * overloads: a detailed one that fills name, extension and MIME type, and a minimal one. Find
 * looks entries up by UID.
 */
using System;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS.Protocols;
using UnixPath = System.IO.UnixPath;

namespace ZALRELIN.Device.iCloudBackup {
    internal class RingtoneList : DataItemList<Ringtone,IRingtone>, IRingtoneList {
        private RingtoneManager owner;

        public RingtoneList(RingtoneManager owner) {
            this.owner = owner;
        }

        #region IRingtoneList 成员

        /// <summary>
        /// Derives the extension from fileName, for example "Chime.m4r" gives "m4r", and looks the
        /// MIME type up from that extension.
        /// </summary>
        public IRingtone Add(string filePath, string name, string fileName, RingtoneType ringtoneType) {
            var ringtone = new Ringtone(owner, filePath, ringtoneType);
            ringtone.Title = name;
            ringtone.FileName = fileName;
            ringtone.Extension = UnixPath.GetExtensionWithoutDot(fileName);
            
            ringtone.MimeType = MimeTypes.MimeTypeByExtension(ringtone.Extension);
            base.Add(ringtone);
            return ringtone;
        }

        /// <summary>
        /// Leaves the title, file name and extension unset and uses RingtoneType.Default.
        /// </summary>
        public IRingtone Add(string fileName) {
            Ringtone ringtone = new Ringtone(owner, fileName, RingtoneType.Default);
            base.Add(ringtone);
            return ringtone;
        }

        /// <summary>
        /// Compares with object.Equals, so only a string equal to UID matches; a boxed number never
        /// does, and null matches an item whose UID is null.
        /// </summary>
        public IRingtone Find(object id) {
            foreach (Ringtone ringtone in this) {
                if (Equals(ringtone.UID, id)) return ringtone;
            }
            return null;
        }

        #endregion
    }
}
