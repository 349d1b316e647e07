/*
 * Resolves where files of a backup on disk live: each file sits in a numbered subfolder of the
 * backup directory under an identifier name. The path properties map fixed identifiers through
 * GetBackupFilePath, and most cache the result in a field. The helper methods build identifiers by
 * SHA1-hashing a domain-prefixed path. GetBackupFilePath checks the numbered subfolders from the
 * highest number down, so a copy in a later folder wins. ManifestDB merges the manifests of all
 * subfolders into one index, which thumbnail lookup searches when no thumbnail format key can be
 * read.
 */
using System.Text;
using System.IO;
using DORLAVIO;
using ZALRELIN.PhoneDevice.IOS.Backup;
using ZALRELIN.Device.IOS.Protocols;
using UnixPath = System.IO.UnixPath;
using ZALRELIN.Serialization;
using ZALRELIN.Picture;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// Derived types supply Device. Nearly every path property below follows one rule: an empty
    /// cached string means the path has not been resolved yet.
    /// </summary>
    internal abstract class BackupDirectoryInfo : IOS.BackupFileInfo, IBackupFileInfo
    {
		/// <summary>
		/// Guards only the lazy read of the thumbnail format key in GetThumbnailsPhotoPath; the
		/// cached path fields are not locked.
		/// </summary>
		private object syncRoot = new object();

		public BackupDirectoryInfo(string backupDirectory)
            : base(backupDirectory)
		{
        }

		#region new
        private string smsDBFullPath;
        public string SMSDBFullPath
        {
            get
            {
                // GetBackupFilePath never returns empty for a non-empty id, because it falls back
                // to "<FullName>/0/<id>". So after the first get this value stays fixed, even if
                // the file appears later or the directory did not exist yet.
                if (string.IsNullOrEmpty(smsDBFullPath))
                {
                    smsDBFullPath = GetBackupFilePath("3d0d7e5fb2ce288813306e4d4636395e047a3d28");
                }
                return smsDBFullPath;
            }
        }

		private string contactDBFullPath;
        public string ContactDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(contactDBFullPath))
                {
                    contactDBFullPath = GetBackupFilePath("31bb7ba8914766d4ba40d6dfb6113c8b614be442");
                }
                return contactDBFullPath;
            }
        }

		private string contactImageDBFullPath;
        public string ContactImageDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(contactImageDBFullPath))
                {
                    contactImageDBFullPath = GetBackupFilePath("cd6702cea29fe89cf280a76794405adb17f9a0ee");
                }
                return contactImageDBFullPath;
            }
        }
        private string contactAccountDBFullPath;
        public string ContactAccountDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(contactAccountDBFullPath))
                {
                    contactAccountDBFullPath = GetBackupFilePath("943624fd13e27b800cc6d9ce1100c22356ee365c");
                }
                return contactAccountDBFullPath;
            }
        }

		private string calllogDBFullPath;
        public string CalllogDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(calllogDBFullPath))
                {
                    calllogDBFullPath = GetBackupFilePath("2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca");
                }
                return calllogDBFullPath;
            }
        }

		/// <summary>
		/// Separate identifier and cache from CalllogDBFullPath; callers decide which of the two
		/// applies.
		/// </summary>
		private string calllogDBFullPath_iOS8;
        public string CalllogDBFullPath_iOS8
        {
            get
            {
                if (string.IsNullOrEmpty(calllogDBFullPath_iOS8))
                {
                    calllogDBFullPath_iOS8 = GetBackupFilePath("5a4935c78a5255723f707230a451d79c540d2741");
                }
                return calllogDBFullPath_iOS8;
            }
        }

		private string calendarDBFullPath;
        public string CalendarDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(calendarDBFullPath))
                {
                    calendarDBFullPath = GetBackupFilePath("2041457d5fe04d39d0ab481178355df6781e6858");
                }
                return calendarDBFullPath;
            }
        }

        private string photoDBFullPath;
        public string PhotoDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(photoDBFullPath))
                {
                    photoDBFullPath = GetBackupFilePath("12b144c0bd44f2b3dffd9186d3f9c05b917cee25");
                }
                return photoDBFullPath;
            }
        }

		private string voicemailDBFullPath;
        public string VoicemailDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(voicemailDBFullPath))
                {
                    voicemailDBFullPath = GetBackupFilePath("992df473bbb9e132f4b3b6e4d33f72171e97bc7a");
                }
                return voicemailDBFullPath;
            }
        }

		private string browserHistoryDBFullPath;
        private string browserHistoryDBFullPath_iOS5;
        public string BrowserHistoryDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(browserHistoryDBFullPath))
                {
                    browserHistoryDBFullPath = GetBackupFilePath("1d6740792a2b845f4c1e6220c43906d7f0afe8ab");
                }
                return browserHistoryDBFullPath;
            }
        }

        public string BrowserHistoryDBFullPath_iOS5
        {
            get
            {
                if (string.IsNullOrEmpty(browserHistoryDBFullPath_iOS5))
                {
                    browserHistoryDBFullPath_iOS5 = GetBackupFilePath("e74113c185fd8297e140cfcf9c99436c5cc06b57");
                }
                return browserHistoryDBFullPath_iOS5;
            }
        }

		private string notesDBFullPath;
        private string notesDBFullPath_iOS9;
        public string NotesDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(notesDBFullPath))
                {
                    notesDBFullPath = GetBackupFilePath("ca3bc056d4da0bbf88b5fb3be254f3b7147e639c");
                }
                return notesDBFullPath;
            }
        }

		public string NotesDBFullPath_iOS9
        {
            get
            {
                if (string.IsNullOrEmpty(notesDBFullPath_iOS9))
                {
                    notesDBFullPath_iOS9 = GetBackupFilePath("4f98687d8ab0d6d1a371110e6b7300f6e465bef2");
                }
                return notesDBFullPath_iOS9;
            }
        }

		private string bookmarkDBFullPath;
        public string BookmarkDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(bookmarkDBFullPath))
                {
                    bookmarkDBFullPath = GetBackupFilePath("d1f062e2da26192a6625d968274bfda8d07821e4");
                }
                return bookmarkDBFullPath;
            }
		}

		private string recordingDBFullPath;
        public string RecordingDBFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(recordingDBFullPath))
                {
                    recordingDBFullPath = GetBackupFilePath("303e04f2a5b473c5ca2127d65365db4c3e055c05");
                }
                return recordingDBFullPath;
            }
		}

        /// <summary>
        /// Not cached, so the numbered subfolders are searched again on every get.
        /// </summary>
        public string RecordingDBFullPath_iOS12
        {
            get
            {
                return GetBackupFilePath("d772584b01fa324f5e88f2775869130f56a46e02");
            }
        }

        private string blockedNumberPlistFullPath;
        public string BlockedNumberPlistFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(blockedNumberPlistFullPath))
                {
                    blockedNumberPlistFullPath = GetBackupFilePath("87e0d90ff42cd4c7453134571403103fb97af437");
                }
                return blockedNumberPlistFullPath;
            }
        }

        private string alarmClockPlistFullPath;
        public string AlarmClockPlistFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(alarmClockPlistFullPath))
                {
                    alarmClockPlistFullPath = GetBackupFilePath("f30d6ef41c65177e0d949cbbefa7e114bb39a212");
                }
                return alarmClockPlistFullPath;
            }
		}
        private string alarmClockPlistFullPath_iOS12;
        public string AlarmClockPlistFullPath_IOS12
        {
            get
            {
                if (string.IsNullOrEmpty(alarmClockPlistFullPath_iOS12))
                {
                    alarmClockPlistFullPath_iOS12 = GetBackupFilePath("cc723e4537a6d5120fb720dda7dd18b10f3f4a97");
                }
                return alarmClockPlistFullPath_iOS12;
            }
        }

        private string ringtonesPlistFullPath;
        public string RingtonesPlistFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(ringtonesPlistFullPath))
                {
                    ringtonesPlistFullPath = GetBackupFilePath("5e95bc577c6bbd26b76d23faac9233507f12fc27");
                }
                return ringtonesPlistFullPath;
            }
        }

        /// <summary>
        /// Uncached like RecordingDBFullPath_iOS12: every read repeats the folder search.
        /// </summary>
        public string PurchasesRingtonesPlistFullPath
        {
            get
            {
                return GetBackupFilePath("7e827c94bd01f970a963078e2f9d6f5182c2d31e");
            }
        }

        private string springBoardPlistFullPath;
        public string SpringBoardPlistFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(springBoardPlistFullPath))
                {
                    springBoardPlistFullPath = GetBackupFilePath("662bc19b13aecef58a7e855d0316e4cf61e2642b");
                }
                return springBoardPlistFullPath;
            }
        }

        private string applistPlistFullPath;
        public string ApplistPlistFullPath
        {
            get
            {
                if (string.IsNullOrEmpty(applistPlistFullPath))
                {
                    applistPlistFullPath = GetBackupFilePath("aeacdfd9fadbbe56548a40e02b7685d324050e54");
                }
                return applistPlistFullPath;
            }
        }

        /// <summary>
        /// This and the next two properties are uncached and resolve their identifier on each
        /// access.
        /// </summary>
        public string WhatsappDBFullPath
        {
            get
            {
                return GetBackupFilePath("7c7fba66680ef796b916b067077cc246adacf01d");
            }
        }
        public string WhatsappContactDBFullPath
        {
            get
            {
                return GetBackupFilePath("b8548dc30aa1030df0ce18ef08b882cf7ab5212f");
            }
        }
        public string ViberDBFullPath
        {
            get
            {
                return GetBackupFilePath("83b9310399a905c7781f95580174f321cd18fd97");
            }
        }

        /// <summary>
        /// Same value as FullName; ManifestDB uses it to build its fallback manifest path.
        /// </summary>
        public string FilePath
        {
            get
            {
                return FullName;
            }
        }

        public override long Length
        {
            get
            {
                return base.Length;
            }
        }

        /// <summary>
        /// Constant false; no state of the instance is consulted.
        /// </summary>
        public bool IsEncryption
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Zero means not yet counted. A directory that is missing, or that has no subfolders, is
        /// counted again on the next read.
        /// </summary>
        private int dirCount = 0;
        internal int DirCount
        {
            get
            {
                if (dirCount == 0)
                {
                    // Refreshes a possibly stale Exists before giving up, so a directory created
                    // after construction can still be counted.
                    if (false == Exists)
                    {
                        Refresh();
                    }
                    if (Exists)
                    {
                        dirCount = IDirectoryInfoHelper.GetDirCount(this);
                    }
                }
                return dirCount;
            }
        }

        #endregion

        /// <summary>
        /// Turns a domain plus relative path into an identifier through BackupService, then runs
        /// the same folder search as the overload below.
        /// </summary>
        internal string GetBackupFilePath(string domain, string relativePath)
        {
            return GetBackupFilePath(BackupService.GetBackupFileId(domain, relativePath));
        }

        /// <summary>
        /// 获取备份文件夹中文件的路径，可能会有空文件的情况存在
        /// </summary>
        /// <returns></returns>
        internal string GetBackupFilePath(string fileName)
        {
            // A null or empty fileName skips everything and returns an empty string.
            string fullPath = string.Empty;
            if (!string.IsNullOrEmpty(fileName))
            {
                // Searches from the highest subfolder index down. With DirCount 3, the checks are
                // "<FullName>/2/<id>", then 1, then 0, and the first existing file stops the loop.
                for (int i = DirCount - 1; i >= 0; --i)
                {
                    fullPath = PathUtils.Combine(this.FullName, i.ToString(), fileName);
                    if (File.Exists(fullPath))
                    {
                        break;
                    }
                    // Clears the candidate after a miss, so a failed search does not return the
                    // last folder tried.
                    fullPath = string.Empty;
                }
                if (string.IsNullOrEmpty(fullPath))
                {
					// When no folder holds the file (or DirCount is 0), the path in folder "0" is
					// returned even though it does not exist.
					fullPath = PathUtils.Combine(this.FullName, "0", fileName); //这样才能给出是找不到文件的错误提示， 如果都不存在返回一个默认的路径， 如果没有这个路径保存信息的时候还得组合路径
                }
            }
            return fullPath;
        }

        /// <summary>
        /// For path "DCIM/100APPLE/IMG_0001.JPG", the UTF-8 string
        /// "CameraRollDomain-Media/DCIM/100APPLE/IMG_0001.JPG" is hashed. The hash goes to the
        /// caller through hashName and is then resolved like any other identifier.
        /// </summary>
        internal string GetPhotoPath(string path, out string hashName)
        {
            string filepath = "CameraRollDomain-Media/" + path;
            hashName = HashHelper.ComputeSHA1(filepath, Encoding.UTF8, false);
            return GetBackupFilePath(hashName);
        }

        internal string GetRecordingPath(string path, out string hashName)
        {
            var filepath = "MediaDomain-Media/Recordings/" + path;
            hashName = HashHelper.ComputeSHA1(filepath, Encoding.UTF8, false);
            return GetBackupFilePath(hashName);
        }

		internal string GetNoteAttachmentPath(string path, out string hashName)
        {
            // Joined with no separator after the trailing dash: "Media/x" becomes
            // "AppDomainGroup-group.com.apple.notes-Media/x" before hashing.
            var filepath = "AppDomainGroup-group.com.apple.notes-" + path;
            hashName = HashHelper.ComputeSHA1(filepath, Encoding.UTF8, false);
            return GetBackupFilePath(hashName);
        }

        internal string GetVoicemailPath(string name, out string hashName)
        {
            // Same scheme as the photo and recording helpers, with the HomeDomain voicemail
            // prefix.
            string filepath = "HomeDomain-Library/Voicemail/" + name;
            hashName = HashHelper.ComputeSHA1(filepath, Encoding.UTF8, false);
            return GetBackupFilePath(hashName);
        }

        #region ManifestDB
        private IBackupManifestDB manifestDB;
        public IBackupManifestDB ManifestDB
        {
            get
            {
                // Built once on first use; this check is not done under syncRoot.
                if (manifestDB == null)
                {
                    var dirs = base.GetDirectories("*");

                    foreach (var dir in dirs)
                    {
                        // Within one subfolder Manifest.xml takes precedence, and the continue
                        // skips any Manifest.db beside it.
                        var manifestXmlFile = dir.GetFile("Manifest.xml");
                        if (manifestXmlFile.Exists)
                        {
                            var temp = new BackupManifesXML(manifestXmlFile, false);
                            // The first manifest found becomes the index. Records of each later
                            // one are merged in through UpdateItems, so a later subfolder's record
                            // replaces one with the same id.
                            if (manifestDB != null)
                            {
                                manifestDB.UpdateItems(temp.GetItems());
                            }
                            else
                            {
                                manifestDB = temp;
                            }
                            continue;
                        }

                        var manifestDBFile = dir.GetFile("Manifest.db");
                        if (manifestDBFile.Exists)
                        {
                            IBackupManifestDB temp = BackupManifestDB.Create(manifestDBFile, false);
                            if (manifestDB != null)
                            {
                                manifestDB.UpdateItems(temp.GetItems());
                            }
                            else
                            {
                                manifestDB = temp;
                            }
                            continue;
                        }
                    }

                    // With no manifest anywhere, an instance over the missing
                    // "<FilePath>/0/Manifest.xml" is used. Its Load finds no file, so every query
                    // returns nothing instead of a null index.
                    if (manifestDB == null)
                    {
                        manifestDB = new BackupManifesXML(PathUtils.Combine(FilePath, 0.ToString(), "Manifest.xml"), false);
                    }
                }
                return manifestDB;
            }
        }
        #endregion

        /// <summary>
        /// Zero means not read or not available. ReadThumbnailConfiguration returns 0 when the
        /// configuration file is absent, so in that case the read is repeated on each thumbnail
        /// lookup.
        /// </summary>
        private int PLThumbnailManagerThumbnailFormatKey = 0;

        private int ReadThumbnailConfiguration()
        {
            int result = 0;
            // The configuration file is located like any backup file, by its CameraRollDomain
            // identifier and the newest-subfolder search.
            var file = GetBackupFilePath(BackupService.GetBackupFileId("CameraRollDomain", "Media/PhotoData/Thumbnails/thumbnailConfiguration"));
            if (File.Exists(file))
            {
                using (Stream stream = File.OpenRead(file))
                {
                    NSDictionary ndict = NSDictionary.FromStream(stream, NSPropertyListFormat.Binary);
                    result = ndict.TryGetValue("PLThumbnailManagerThumbnailFormatKey", 0);
                    // A missing or zero key in an existing configuration falls back to 5005. Only
                    // a missing file leaves the result at 0.
                    if (result == 0)
                    {
                        result = 5005;
                    }
                }
            }
            return result;
        }

        internal string GetThumbnailsPhotoPath(string path)
        {
            // Serializes the check-then-store of PLThumbnailManagerThumbnailFormatKey across
            // threads.
            lock (syncRoot)
            {

                string filename = path;

                if (PLThumbnailManagerThumbnailFormatKey == 0)
                {
                    PLThumbnailManagerThumbnailFormatKey = ReadThumbnailConfiguration();
                }

                if (PLThumbnailManagerThumbnailFormatKey != 0)
                {
                    // With key 5005 and path "A/B", this looks up
                    // "Media/PhotoData/Thumbnails/V2/A/B/5005.JPG" in CameraRollDomain.
                    var filePath = UnixPath.Combine("Media/PhotoData/Thumbnails/V2", path, string.Format("{0}.JPG", PLThumbnailManagerThumbnailFormatKey));
                    filename = GetBackupFilePath(BackupService.GetBackupFileId("CameraRollDomain", filePath));

                    // Falls back to the V1 layout. If that is also missing, the nonexistent V1
                    // fallback path is returned.
                    if (!File.Exists(filename))
                    {
                        filePath = UnixPath.Combine("Media/PhotoData/Thumbnails/V1", path, string.Format("{0}.JPG", PLThumbnailManagerThumbnailFormatKey));
                        filename = GetBackupFilePath(BackupService.GetBackupFileId("CameraRollDomain", filePath));
                    }
                }
                else
                {
                    // No format key: any File record whose path starts with V2/<path> qualifies;
                    // the empty extension array means no extension filter.
                    var condition = new BackupSearchRole("CameraRollDomain", MbdbFileType.File, string.Format(@"Media/PhotoData/Thumbnails/V2/{0}", path), new string[0]);
                    condition.PathMatchType = BackupPathMatchType.StartsWith;

                    // Returns the first record whose file exists. If none exists, filename holds
                    // the last record's path. If there are no records, the input path is returned
                    // unchanged.
                    var records = this.ManifestDB.SearchItems(condition);
                    foreach (var record in records)
                    {
                        filename = GetBackupFilePath(record.FileId);
                        if (File.Exists(filename))
                        {
                            break;
                        }
                    }
                }
                return filename;
            }
        }

        public abstract IMobileDevice Device { get; }
    }
}
