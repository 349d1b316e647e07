/*
 * Holds backup file records from an XML manifest (a "root" element of "file" entries) in a
 * dictionary keyed by file id, serving them through IBackupManifestDB. Every query or update first
 * calls Load, which reads the source once, on first use. A read or parse failure is logged and
 * leaves the index empty. Searches match records against search roles by type, domain, path and
 * extension. Updates change only the in-memory dictionary and set a modified flag.
 */
using System;
using System.Reflection; // for ObfuscationAttribute
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using DORLAVIO;
using ZALRELIN.Serialization;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackup
{
    class BackupManifesXML : IBackupManifestDB, IDisposable
    {
        /// <summary>
        /// Deserialization target for the whole manifest; files stays null when the document has no
        /// file entries.
        /// </summary>
        [XmlRoot("root")]
        internal class ManifestRoot
        {
            [XmlElement("file")]
            public ManifestItem[] files;
        }

        /// <summary>
        /// One manifest entry; Load copies each field into an MBFileRecord.
        /// </summary>
        [Serializable]
        [XmlRoot("file")]
        internal class ManifestItem
        {

            [Obfuscation]
            public string domain;
            [Obfuscation]
            public string relativePath;
            [Obfuscation]
            public string hashName;
            [Obfuscation]
            public long size;
            [Obfuscation]
            public int type;
        }

        
        /// <summary>
        /// Read only in Load and Exists; the file need not exist when the instance is built.
        /// </summary>
        private IFileProvider source;
        private bool needCreate;
        /// <summary>
        /// Keyed by hashName when loaded and by FileId when updated.
        /// </summary>
        private Dictionary<string, MBFileRecord> files = new Dictionary<string, MBFileRecord>();
        /// <summary>
        /// Nesting depth of BeginUpdate/EndUpdate pairs.
        /// </summary>
        private int updateCount = 0;
        private bool modified = false;
        private bool loaded = false;

        public BackupManifesXML(string fileName, bool needCreate)
        {
            this.source    = new MutableFileInfo(fileName);
            this.needCreate = needCreate;
        }

        public BackupManifesXML(IFileProvider source, bool needCreate)
        {
            this.source = source;
            this.needCreate = needCreate;
        }

        #region IMbdbDocument Members

        public void Dispose()
        {
            Save();
        }

        private void Load()
        {
            if (!loaded)
            {
                // Set before reading, so a failed or empty load is never retried and a call to
                // Load during loading does nothing.
                loaded = true;
                files.Clear();
                if (source.Exists)
                {
                    using (Stream stream = source.OpenRead(FileOptions.SequentialScan))
                    {
                        if(source.Exists)
                        {
                            ManifestRoot manifestRoot = null;
                            try
                            {
                                var document = new XmlDocument();
                                // Without a resolver the loader does not fetch external DTDs or
                                // entities referenced by the document.
                                document.XmlResolver = null;
                                document.Load(stream);

                                if (document.DocumentElement != null)
                                {
                                    var serializer = new SimpleXmlSerializer();
                                    manifestRoot = (ManifestRoot)serializer.Deserialize(document.DocumentElement, typeof(ManifestRoot));
                                }
                            }
                            catch (Exception ex)
                            {
                                // A malformed file is logged and manifestRoot stays null, which
                                // yields an empty index instead of an exception.
                                Loger.Error(ex);
                            }
                    
                            if (manifestRoot != null 
                                && manifestRoot.files != null)
                            {
                                foreach (var item in manifestRoot.files)
                                {
                                    var record = new MBFileRecord();
                                    record.Key = item.hashName;
                                    record.Domain = item.domain;
                                    record.Path = item.relativePath;
                                    // The byte cast keeps only the low 8 bits, so a type of 258
                                    // becomes 2 before conversion to MbdbFileType.
                                    record.FileType = (MbdbFileType)((byte)item.type);
                                    record.FileLength = item.size;

                                    // Indexer assignment: a later entry with the same hashName
                                    // replaces the earlier one.
                                    files[item.hashName] = record;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void Save()
        {
            if (modified)
            {
                modified = false;
                if (!loaded)
                {
                    Load();
                }
            }
        }
        #endregion

        /// <summary>
        /// Reports whether the source file exists, not whether anything was loaded.
        /// </summary>
        public bool Exists
        {
            get { return source.Exists; }
        }

        #region IMbdbDocument Members

        /// <summary>
        /// Returns the dictionary's live value view, so later updates show through it.
        /// </summary>
        public IEnumerable<MBFileRecord> GetItems()
        {
            Load();
            return files.Values;
        }

        private static bool IsSearchCondition(MBFileRecord record, params BackupSearchRole[] conditions)
        {
            bool isAdd = false;
            if (conditions == null || conditions.Length == 0)
            {
                isAdd = true;
            }
            else
            {
                foreach (var searchRole in conditions)
                {
                    // All conditions inside one role must hold, and any single matching role is
                    // enough. The type test passes when every flag set in the record's type is
                    // also set in the role's SearchType, so a type of 0 always passes.
                    if ((record.FileType & searchRole.SearchType) == record.FileType
                        && IsAddDomain(record.Domain, searchRole.Domain, searchRole.DomainMatchType)
                        && IsAddRelativePath(record.Path, searchRole.RelativePath, searchRole.PathMatchType)
                        && IsAddExtensions(record.Path, searchRole.Extensions))
                    {
                        return true;
                    }
                }
            }
            return isAdd;
         }

        /// <summary>
        /// An empty condition matches every domain. A match type outside the four cases matches
        /// nothing. With a non-empty condition, a null domain throws.
        /// </summary>
        private static bool IsAddDomain(string domain, string conditionDomain, BackupPathMatchType matchType)
        {
            bool isAdd = false;
            if (!string.IsNullOrEmpty(conditionDomain))
            {
                switch (matchType)
                {
                    case BackupPathMatchType.StartsWith:
                        // string.StartsWith(string) and EndsWith(string) compare using the current
                        // culture; Contains and == compare ordinally.
                        isAdd = domain.StartsWith(conditionDomain);
                        break;
                    case BackupPathMatchType.EndsWith:
                        isAdd = domain.EndsWith(conditionDomain);
                        break;
                    case BackupPathMatchType.Contains:
                        isAdd = domain.Contains(conditionDomain);
                        break;
                    case BackupPathMatchType.Equal:
                        isAdd = domain == conditionDomain;
                        break;
                }

            }
            else
            {
                isAdd = true;
            }
            return isAdd;
        }

        private static bool IsAddRelativePath(string path, string relativePath, BackupPathMatchType matchType)
        {
            bool isAdd = false;
            if (!string.IsNullOrEmpty(relativePath))
            {
                switch (matchType)
                {
                    case BackupPathMatchType.StartsWith:
                        isAdd = path.StartsWith(relativePath);
                        break;
                    case BackupPathMatchType.EndsWith:
                        isAdd = path.EndsWith(relativePath);
                        break;
                    case BackupPathMatchType.Contains:
                        isAdd = path.Contains(relativePath);
                        break;
                    case BackupPathMatchType.Equal:
                        isAdd = path == relativePath;
                        break;
                }
            }
            else
            {
                isAdd = true;
            }
            return isAdd;
        }

        /// <summary>
        /// Extensions are given without the dot and compared case-insensitively, so "jpg" matches
        /// "a/IMG.JPG". Null or empty means no filter.
        /// </summary>
        private static bool IsAddExtensions(string path, string[] extensions)
        {
            bool isAdd = false;
            if (extensions != null && extensions.Length > 0)
            {
                foreach (var extension in extensions)
                {
                    if (path.EndsWith("." + extension, StringComparison.OrdinalIgnoreCase))
                    {
                        isAdd = true;
                        break;
                    }
                }
            }
            else
            {
                isAdd = true;
            }
            return isAdd;
        }

        /// <summary>
        /// An iterator: Load and filtering run only when enumeration starts. Changing the
        /// dictionary while enumerating throws InvalidOperationException.
        /// </summary>
        public IEnumerable<MBFileRecord> SearchItems(params BackupSearchRole[] conditions)
        {
            Load();
            foreach (var record in files.Values)
            {
                if (IsSearchCondition(record, conditions))
                {
                    yield return record;
                }
            }
        }

        /// <summary>
        /// A missing id leaves record at its default value, which is returned.
        /// </summary>
        public MBFileRecord GetItem(string fileId)
        {
            MBFileRecord record;
            Load();
            files.TryGetValue(fileId, out record);
            return record;
        }

        /// <summary>
        /// Exposes the live dictionary. Edits made through it do not set modified.
        /// </summary>
        public Dictionary<string, MBFileRecord> Files
        {
            get
            {
                Load();
                return files;
            }
        }

        /// <summary>
        /// Adds or replaces the record by FileId and always reports true.
        /// </summary>
        public bool UpdateItem(MBFileRecord record)
        {
            Load();
            modified = true;
            files[record.FileId] = record;
            return true;
        }

        public bool UpdateItems(IEnumerable<MBFileRecord> records)
        {
            Load();
            modified = true;
            foreach (var record in records)
            {
                files[record.FileId] = record;
            }
            return true;
        }

        /// <summary>
        /// Marks the index modified even when the id is absent; Remove then returns false.
        /// </summary>
        public bool DeleteItem(string fileId)
        {
            Load();
            modified = true;
            return files.Remove(fileId);
        }

        public void Clear()
        {
            // Setting loaded stops a later Load from refilling the cleared dictionary from the
            // source.
            modified = true;

            loaded = true;
            files.Clear();
        }

        /// <summary>
        /// Save runs only when the outermost EndUpdate brings the counter back to zero.
        /// </summary>
        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (--updateCount == 0)
                Save();
        }
        #endregion
    }
}
