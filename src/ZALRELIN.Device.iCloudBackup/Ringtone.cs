/*
 * A ringtone media item that knows its owning RingtoneManager, which it uses to reach the device's
 * FileManager. Its size is taken from the file on disk when the item is constructed. Its type and
 * UID can be copied from another ringtone through Assign.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Common.MobileMedia;

namespace ZALRELIN.Device.iCloudBackup {
    internal class Ringtone : PlayableMedia<PlayableMediaRecord>, IRingtone {
        private RingtoneManager owner;
        internal RingtoneType toneType;

        public Ringtone(RingtoneManager owner, string fullName, RingtoneType type)
            : base(fullName, MediaCategoryType.Ringtone) {
            this.owner = owner;
            var fileInfo = new FileInfo(fullName);
            // A missing file gives size 0 instead of an exception.
            Record.Size = fileInfo.Exists ? fileInfo.Length : 0;
            toneType = type;
        }

        /// <summary>
        /// Copies the type only from an IRingtone source and the UID only from an
        /// IStringUIDKeyDataItem source; any other source leaves both as they were.
        /// </summary>
        public override void Assign(object source) {
            base.Assign(source);
            var ringtone = source as IRingtone;
            if (ringtone != null) {
                this.toneType = ringtone.Type;
            }

            var uidKeyItem = source as IStringUIDKeyDataItem;
            if (uidKeyItem != null)
                Record.UID = uidKeyItem.UID;
        }

        #region IRingtone 成员

        public RingtoneType Type {
            get { return toneType; }
            set { toneType = value; }
        }

        public string UID {
            get { return Record.UID; }
            set { Record.UID = value; }
        }

        public override FileManager FileManager {
            get {
                return owner.Device.FileManager;
            }
        }
        #endregion // IRingtone 成员   
    }



}
