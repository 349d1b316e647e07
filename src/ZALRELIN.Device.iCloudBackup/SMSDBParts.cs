using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iCloudBackup
{
    sealed internal partial class SMSDB6
    {
        /// <summary>
        /// 按 iOS 版本选择 sms.db 读取器：6 及以上、5、4 及以下
        /// </summary>
        public static ISMSDB Create(IIOSBackupStorage backupInfo, bool needCreate)
        {
            BackupDirectoryInfo directory = (BackupDirectoryInfo)backupInfo;
            Version version = ((iCloudDevice)directory.Device).Version;
            string dbPath = directory.SMSDBFullPath;
            if (version.Major >= 6)
            {
                return new SMSDB6(version, dbPath);
            }
            else if (version.Major == 5)
            {
                return new SMSDB5(version, dbPath) { backup = directory };
            }
            return new SMSDB4(version, dbPath) { backup = directory };
        }

        public IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath, bool useHashFileName)
        {
            return GetAttachments(smsItem, smsRootPath);
        }

        public long GetTotalAttachmentSize()
        {
            if (this.iOSVersion.Major >= 7)
            {
                return Convert.ToInt64(helper.ExecuteScalar("select ifnull(sum(total_bytes), 0) from attachment"));
            }
            return SMSUtils.GetLocalFilesSize(dbPath, GetAllAttachmentFileFullNameList());
        }

        static int TimeComparer(IOSSmsRecord x, IOSSmsRecord y)
        {
            return x.time.CompareTo(y.time);
        }
    }

    internal sealed partial class SMSDB5
    {
        internal BackupDirectoryInfo backup;

        public IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath, bool useHashFileName)
        {
            return GetAttachments(smsItem, smsRootPath);
        }

        public long GetTotalAttachmentSize()
        {
            List<string> files = new List<string>(GetAllAttachmentFileFullNameList());
            files.AddRange(SMSUtils.GetPartPaths(helper, backup));
            return SMSUtils.GetLocalFilesSize(dbPath, files);
        }

        static int CompareThread(IOSThreadRecord x, IOSThreadRecord y)
        {
            return y.time.CompareTo(x.time);
        }

        static int CompareSmsItem(IOSSmsRecord x, IOSSmsRecord y)
        {
            return x.time.CompareTo(y.time);
        }

        internal partial class DBSmsPiecesRecord
        {
            public void Fill(SmsItem smsItem, IOSAttachmentRecord record, string smsRootPath)
            {
                SMSUtils.FillPiece(smsItem, id, part_id, content_type, content_loc, data, record, smsRootPath);
            }
        }
    }

    internal sealed partial class SMSDB4
    {
        internal BackupDirectoryInfo backup;

        public IList<IOSAttachmentRecord> GetAttachments(SmsItem smsItem, string smsRootPath, bool useHashFileName)
        {
            return GetAttachments(smsItem, smsRootPath);
        }

        public long GetTotalAttachmentSize()
        {
            return SMSUtils.GetLocalFilesSize(dbPath, SMSUtils.GetPartPaths(helper, backup));
        }

        internal partial class DBSmsPiecesRecord
        {
            public void Fill(SmsItem smsItem, IOSAttachmentRecord record, string smsRootPath)
            {
                SMSUtils.FillPiece(smsItem, id, part_id, content_type, content_loc, data, record, smsRootPath);
            }
        }
    }

    partial class DBAttachmentRecord
    {
        /// <summary>
        /// iMessage 附件（或 U+FFFC 之间的文字）转为附件记录，附件路径映射到备份文件
        /// </summary>
        public void Fill(SmsItem smsItem, IOSAttachmentRecord record, string smsRootPath)
        {
            record.id = this.id;
            record.guid = this.guid;
            record.mimeType = this.mime_type;
            record.mediaType = SMSUtils.GetMediaType(this.mime_type);
            record.createTime = DateTimeUtils.DateTimeFrom2001(this.created_date);
            record.modifiedTime = DateTimeUtils.DateTimeFrom2001(this.start_date);
            record.fileSize = this.total_bytes;
            record.path = this.filename;
            if (string.IsNullOrEmpty(this.filename))
            {
                record.title = record.text = this.name;
                return;
            }
            record.fileName = Path.GetFileName(this.filename);
            record.title = string.IsNullOrEmpty(this.name) ? record.fileName : this.name;
            SMSUtils.DevicePathToLocalPath(smsRootPath, this.filename, out record.localPath, out record.extension);
        }
    }

    internal static partial class SMSUtils
    {
        public static MediaType GetMediaType(string mimeType)
        {
            string type = (mimeType ?? string.Empty).ToLowerInvariant();
            if (type.StartsWith("image/"))
            {
                return MediaType.Image;
            }
            if (type.StartsWith("video/"))
            {
                return MediaType.Video;
            }
            if (type.StartsWith("audio/"))
            {
                return MediaType.Audio;
            }
            return MediaType.Text;
        }

        /// <summary>
        /// MMS 部件（msg_pieces）在设备上的路径：备份清单 MediaDomain Library/SMS/Parts/ 下名为 消息id-部件id.扩展名 的文件（不取 -preview）；找不到为 null
        /// </summary>
        public static string GetPartDevicePath(BackupDirectoryInfo backup, int messageId, int partId)
        {
            BackupSearchRole role = new BackupSearchRole("MediaDomain", MbdbFileType.File, "Library/SMS/Parts/", null) { PathMatchType = BackupPathMatchType.StartsWith };
            foreach (MBFileRecord file in backup.ManifestDB.SearchItems(role))
            {
                if (Path.GetFileNameWithoutExtension(file.Path) == messageId + "-" + partId)
                {
                    return "/var/mobile/" + file.Path;
                }
            }
            return null;
        }

        public static void FillPiece(SmsItem smsItem, int pieceId, int partId, string contentType, string contentLoc, byte[] data, IOSAttachmentRecord record, string smsRootPath)
        {
            record.id = pieceId;
            record.mimeType = contentType;
            record.mediaType = GetMediaType(contentType);
            record.fileName = contentLoc;
            if (record.mediaType == MediaType.Text && data != null)
            {
                record.title = record.text = Encoding.UTF8.GetString(data);
                return;
            }
            record.title = contentLoc;
            record.path = GetPartDevicePath(smsItem.Thread.Owner.Device.BackupDirectoryInfo, smsItem.Id, partId);
            DevicePathToLocalPath(smsRootPath, record.path, out record.localPath, out record.extension);
        }

        public static IList<string> GetPartPaths(ZALRELIN.Common.Data.SqliteHelper helper, BackupDirectoryInfo backup)
        {
            List<string> paths = new List<string>();
            using (System.Data.SQLite.SQLiteDataReader reader = helper.ExecuteReader("select message_id, part_id, content_loc from msg_pieces where content_id is not null and content_loc is not null"))
            {
                while (reader.Read())
                {
                    paths.Add(GetPartDevicePath(backup, reader.GetInt32(0), reader.GetInt32(1)));
                }
            }
            return paths;
        }

        /// <summary>
        /// 备份中这些设备文件的总大小；dbPath 为 备份目录/快照/文件id
        /// </summary>
        public static long GetLocalFilesSize(string dbPath, IList<string> devicePaths)
        {
            long size = 0;
            string root = Path.GetDirectoryName(Path.GetDirectoryName(dbPath));
            foreach (string devicePath in devicePaths ?? new string[0])
            {
                string localPath, extension;
                if (DevicePathToLocalPath(root, devicePath, out localPath, out extension))
                {
                    size += new FileInfo(localPath).Length;
                }
            }
            return size;
        }

        public static byte[] GenerateAttachmentAttributedBody(AttachmentList attachments)
        {
            NSArchiver archive = new NSArchiver();
            StringBuilder text = new StringBuilder();
            foreach (Attachment attach in attachments)
            {
                text.Append(attach.IsFile ? "\uFFFC" : attach.Title);
            }
            archive.Add(text.ToString());
            return archive.GetAttributeBody;
        }

        public static byte[] GenerateAttachmentInfo(AttachmentList attachments)
        {
            NSArchiver archive = new NSArchiver();
            foreach (Attachment attach in attachments)
            {
                if (attach.IsFile)
                {
                    archive.Add(attach.Guid);
                }
            }
            return archive.GetAttributeBody;
        }
    }
}

// Imported by DBAttachmentRecord.cs (and PhotoDB.cs); holds nothing the library needs.
namespace ZALRELIN.Common.IO { }
