/*
 * Background task that rebuilds the app-document lists from an iCloud backup's manifest. OnWork
 * updates the owner's sync state around ParseBackup. ParseBackup queries the manifest for files in
 * app and app-group domains with supported extensions and turns each domain into an app id. It
 * then groups the files that have a local copy under one AppDocumentItem per id. The static tables
 * map group domains to app ids, and app ids to display names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.iCloudBackup
{
    class AppDocLoadTask : AsyncTask
    {
        AppDocumentManager owner;

        private static readonly string appDomainPrefix = "AppDomain-";
        private static readonly string appDomainGroupPrefix = "AppDomainGroup-group";
        /// <summary>
        /// Lists group domains whose names do not simply strip down to their app id. ParseAppId
        /// checks this table before it falls back to trimming the prefix.
        /// </summary>
        private static readonly Dictionary<string, string> appDomainGroupDict = new Dictionary<string, string>
        {
            {"AppDomainGroup-group.net.whatsapp.WhatsApp.shared","net.whatsapp.WhatsApp"},
            {"AppDomainGroup-group.viber.share.container","com.viber"},
            {"AppDomainGroup-group.com.linecorp.line","jp.naver.line"},
            {"AppDomainGroup-group.com.kik.chat","com.kik.chat"},
            {"AppDomain-com.tencent.xin","com.tencent.xin"},
            {"AppDomainGroup-group.com.tencent.xin","com.tencent.xin"},
            {"AppDomain-com.tencent.mqq","com.tencent.mqq"},
            {"AppDomainGroup-group.com.tencent.mqq","com.tencent.mqq"},
            {"AppDomain-com.microsoft.Office","com.microsoft.Office"},
            {"AppDomainGroup-group.com.microsoft.Office","com.microsoft.Office"},
            {"AppDomain-com.adobe.Adobe","com.adobe.Adobe"},
            {"AppDomainGroup-group.com.adobe.Adobe","com.adobe.Adobe"}
        };

        private static readonly Dictionary<string, string> appNameDict = new Dictionary<string, string>
        {
            {"net.whatsapp.WhatsApp","WhatsApp"},
            {"com.viber","Viber"},
            {"jp.naver.line","Line"},
            {"com.kik.chat","Kik"},
            {"com.tencent.xin","WeChat"},
            {"com.tencent.mqq","QQ"},
            {"com.microsoft.Office","Office"},
            {"com.adobe.Adobe","Adobe"}
        };

        public AppDocLoadTask(AppDocumentManager owner, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
        }

        protected override bool OnWork(object workUserState)
        {
            owner.Apps.SyncState = SyncState.Synchronising;
            bool result = false;
            // If ParseBackup throws, the list is marked failed before the exception is rethrown,
            // so SyncState does not stay Synchronising.
            try { result = ParseBackup(); } catch (Exception) { owner.Apps.SyncState = SyncState.SyncFailed; throw; }
            if (result)
            {
                owner.Apps.SyncState = SyncState.IsSynced;
            }
            else
            {
                owner.Apps.SyncState = SyncState.SyncFailed;
            }

            return result;
        }

        bool ParseBackup()
        {
            var device = owner.Device;
            string backupPath = device.BackupDirectoryInfo.FullName;
            MutableDirectoryInfo backupDir = new MutableDirectoryInfo(backupPath);
            IBackupManifestDB manifestDB = device.BackupDirectoryInfo.ManifestDB;
            Dictionary<string, AppDocumentItem> apps = new Dictionary<string, AppDocumentItem>();
            // The list is cleared before the query, so a reload replaces the earlier results.
            owner.Apps.ListClear();
            foreach (MBFileRecord record in manifestDB.SearchItems(new BackupSearchRole("AppDomainGroup-", BackupPathMatchType.StartsWith, owner.SupportFileExtensions),
                                                                    new BackupSearchRole(appDomainPrefix, BackupPathMatchType.StartsWith, owner.SupportFileExtensions)))
            {
                // Skips zero-length records, records whose domain gives no app id, and records
                // whose backed-up file is not present locally.
                if (record.FileLength > 0)
                {
                    string appId = ParseAppId(record.Domain);
                    if (string.IsNullOrEmpty(appId)) continue;

                    string localPath = owner.Device.BackupDirectoryInfo.GetBackupFilePath(record.FileId);
                    if (!File.Exists(localPath)) continue;
                    AppDocumentItem app;
                    // The local dictionary keeps to one AppDocumentItem per app id, created when
                    // that app's first qualifying file appears.
                    if (!apps.TryGetValue(appId, out app))
                    {
                        string strappSandboxName = string.Empty;
                        string strappname = string.Empty;
                        // TryGetValue sets strappname to null when the id is not in the table.
                        appNameDict.TryGetValue(appId, out strappname);

                        app = new AppDocumentItem(owner, appId, strappname, strappSandboxName);
                        owner.Apps.Add(app);
                        apps[appId] = app;
                        app.AcceptChanges();
                    }
                    // Each file keeps both the device-side path from the manifest and the local
                    // backup path it is opened from.
                    var doc = new AppDocumentFile(app, record.Path, localPath);
                    doc.Size = record.FileLength;
                    doc.AddedTime = record.TimeCreated;
                    doc.ModifiedTime = record.TimeModified;
                    app.Documents.Add(doc);
                    doc.AcceptChanges();

                }
            }
            foreach (IAppDocumentItem app in owner.Apps)
            {
                if (app.Documents.Count == 0)
                {
                    ((IDataItem)app).Delete();
                }
            }
            owner.Apps.AcceptChanges();
            return true;
        }

        /// <summary>
        /// AppDomain-AppId or AppDomainGroup-group.AppId
        /// </summary>
        string ParseAppId(string domain)
        {
            string appId = string.Empty;
            // The prefix checks ignore case, but the dictionary lookup is case-sensitive.
            // Examples: "AppDomain-com.foo.bar" gives "com.foo.bar".
            // "AppDomainGroup-group.viber.share.container" gives "com.viber" from the table.
            // "AppDomainGroup-group.org.x" gives "org.x" once the leading dot is trimmed. A domain
            // that starts with "AppDomainGroup-" but not "AppDomainGroup-group" gives "", and its
            // record is skipped.
            if (domain.StartsWith(appDomainPrefix, StringComparison.OrdinalIgnoreCase))
            {
                appId = domain.Substring(appDomainPrefix.Length);
            }
            else if (domain.StartsWith(appDomainGroupPrefix, StringComparison.OrdinalIgnoreCase))
            {
                string key;
                if (appDomainGroupDict.TryGetValue(domain, out key))
                {
                    appId = key;
                }
                else
                {
                    appId = domain.Substring(appDomainGroupPrefix.Length).TrimStart('.');
                }
            }

            return appId;
        }
    }
}
