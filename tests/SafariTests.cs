using System;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class SafariTests
    {
        // The root (0) holds a folder and a bookmark; the folder holds two bookmarks in order_index order.
        const string BookmarksDb = @"
CREATE TABLE bookmarks (id INTEGER PRIMARY KEY, special_id INTEGER DEFAULT 0, parent INTEGER, type INTEGER, title TEXT, url TEXT, num_children INTEGER DEFAULT 0, order_index INTEGER);
INSERT INTO bookmarks (id, parent, type, title, url, order_index) VALUES (0, NULL, 1, '', NULL, 0), (1, 0, 1, 'News', NULL, 0), (3, 0, 0, 'Apple', 'https://www.apple.com/', 1),
 (4, 1, 0, 'BBC', 'https://www.bbc.com/', 1), (5, 1, 0, 'CNN', 'https://www.cnn.com/', 0);";

        const string HistoryDb = @"
CREATE TABLE history_items (id INTEGER PRIMARY KEY, url TEXT, domain_expansion TEXT, visit_count INTEGER);
CREATE TABLE history_visits (id INTEGER PRIMARY KEY, history_item INTEGER, visit_time REAL, title TEXT, load_successful BOOLEAN DEFAULT 1);
INSERT INTO history_items VALUES (1, 'https://www.apple.com/', 'apple', 2), (2, 'https://www.bbc.com/', 'bbc', 1);
INSERT INTO history_visits (id, history_item, visit_time, title) VALUES (1, 1, 600000000, 'Apple'), (2, 2, 600000100, 'BBC'), (3, 1, 600000500, 'Apple (new)');";

        const string HistoryPlist = @"<?xml version=""1.0"" encoding=""UTF-8""?>
<plist version=""1.0""><dict><key>WebHistoryDates</key><array>
<dict><key></key><string>http://www.apple.com/</string><key>title</key><string>Apple</string><key>lastVisitedDate</key><string>300000000.5</string><key>visitCount</key><integer>3</integer></dict>
</array><key>WebHistoryFileVersion</key><integer>1</integer></dict></plist>";

        static BrowserHistoryList LoadHistory(BackupFixture fx, bool success = true)
        {
            BrowserHistoryList histories = fx.Open().BrowserHistoryManager.Histories;
            Assert.Equal(success, histories.Load(null, null).WaitTaskDone());
            return histories;
        }

        [Fact]
        public void Bookmarks_LoadsFoldersAndBookmarks()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("HomeDomain", "Library/Safari/Bookmarks.db", BookmarksDb);
                BookmarkList bookmarks = fx.Open().BookmarkManager.Bookmarks;
                Assert.True(bookmarks.Load(null, null).WaitTaskDone());

                Assert.Equal(new[] { "News", "Apple", "CNN", "BBC" }, bookmarks.Select(b => b.Title));
                Assert.Equal(BookmarkType.Folder, bookmarks[0].Type);
                Assert.Equal(new[] { 0, 0, 1, 1 }, bookmarks.Select(b => b.ParentId));
                Assert.Equal("https://www.cnn.com/", bookmarks[2].Url);
            }
        }

        [Fact]
        public void History_LoadsItemsWithTheirLastVisit()
        {
            using (var fx = new BackupFixture())
            {
                fx.AddDb("AppDomain-com.apple.mobilesafari", "Library/Safari/History.db", HistoryDb);
                BrowserHistoryList histories = LoadHistory(fx);

                Assert.Equal(new[] { "Apple (new)", "BBC" }, histories.Select(h => h.Title));
                Assert.Equal("https://www.apple.com/", histories[0].Url);
                Assert.Equal(2, histories[0].VisitCount);
                Assert.Equal(new DateTime(2020, 1, 6, 10, 48, 20, DateTimeKind.Utc), histories[0].VisitTime.ToUniversalTime());
            }
        }

        [Fact]
        public void History_OldIosReadsHistoryPlist()
        {
            using (var fx = new BackupFixture("4.3"))
            {
                fx.AddPlist("HomeDomain", "Library/Safari/History.plist", HistoryPlist);
                BrowserHistory history = LoadHistory(fx).Single();

                Assert.Equal("http://www.apple.com/", history.Url);
                Assert.Equal("Apple", history.Title);
                Assert.Equal(3, history.VisitCount);
                Assert.Equal(new DateTime(2010, 7, 5, 5, 20, 0, 500, DateTimeKind.Utc), history.VisitTime.ToUniversalTime());
            }
        }

        [Fact]
        public void NoSafariFiles_LoadsFail()
        {
            using (var fx = new BackupFixture())
            {
                BookmarkList bookmarks = fx.Open().BookmarkManager.Bookmarks;
                Assert.False(bookmarks.Load(null, null).WaitTaskDone());
                Assert.Equal(SyncState.Error, bookmarks.SyncState);
                Assert.Empty(LoadHistory(fx, false));
            }
        }
    }
}
