using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.Base.Photos;

namespace ZALRELIN.Device.iCloudBackup.Tests
{
    public class PhotoTests
    {
        static readonly byte[] Heic = { 0, 0, 0, 24, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'h', (byte)'e', (byte)'i', (byte)'c', 0, 0, 0, 0 };
        static readonly byte[] Movie = { 0, 0, 0, 20, (byte)'f', (byte)'t', (byte)'y', (byte)'p', (byte)'q', (byte)'t', 1, 2 };

        static byte[] Jpeg()
        {
            using (var bitmap = new Bitmap(8, 6))
            using (var ms = new MemoryStream())
            {
                bitmap.Save(ms, ImageFormat.Jpeg);
                return ms.ToArray();
            }
        }

        // Photos.sqlite as iOS 8-12 has it: camera roll (ZKIND 1000) and a user album (ZKIND 2, a favourite list),
        // a JPEG whose size is missing (-1), a live photo (HEIC + MOV beside it) and a video; the albums' assets in Z_26ASSETS.
        static BackupFixture PhotoBackup()
        {
            var fx = new BackupFixture();
            fx.AddDb("CameraRollDomain", "Media/PhotoData/Photos.sqlite", @"
CREATE TABLE Z_PRIMARYKEY (Z_ENT INTEGER PRIMARY KEY, Z_NAME VARCHAR, Z_SUPER INTEGER, Z_MAX INTEGER);
CREATE TABLE ZGENERICALBUM (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZKIND INTEGER, ZUUID VARCHAR, ZTITLE VARCHAR, ZCACHEDCOUNT INTEGER,
 ZKEYASSET INTEGER, ZTRASHEDSTATE INTEGER);
CREATE TABLE ZGENERICASSET (Z_PK INTEGER PRIMARY KEY, Z_ENT INTEGER, ZUUID VARCHAR, ZKIND INTEGER, ZDIRECTORY VARCHAR, ZFILENAME VARCHAR,
 ZTHUMBNAILINDEX INTEGER, ZDATECREATED TIMESTAMP, ZMODIFICATIONDATE TIMESTAMP, ZSAVEDASSETTYPE INTEGER, ZCOMPLETE INTEGER,
 ZLOCATIONDATA BLOB, ZDURATION FLOAT, ZTRASHEDSTATE INTEGER);
CREATE TABLE ZADDITIONALASSETATTRIBUTES (Z_PK INTEGER PRIMARY KEY, ZASSET INTEGER, ZORIGINALFILESIZE INTEGER, ZORIGINALWIDTH INTEGER,
 ZORIGINALHEIGHT INTEGER);
CREATE TABLE Z_26ASSETS (Z_26ALBUMS INTEGER, Z_34ASSETS INTEGER, Z_FOK_34ASSETS INTEGER);
INSERT INTO Z_PRIMARYKEY VALUES (26, 'GenericAlbum', 0, 3), (27, 'Album', 26, 3), (28, 'FaceAlbum', 26, 0), (34, 'GenericAsset', 0, 3), (35, 'Asset', 34, 3);
INSERT INTO ZGENERICALBUM VALUES (1, 27, 1000, 'A1B2C3D4-0000-0000-0000-000000000001', NULL, 3, 1, 0);
INSERT INTO ZGENERICALBUM VALUES (2, 27, 2, 'A1B2C3D4-0000-0000-0000-000000000002', 'Trip', 1, 1, 0);
INSERT INTO ZGENERICALBUM VALUES (3, 27, 2, 'A1B2C3D4-0000-0000-0000-000000000003', 'Trashed', 0, NULL, 1);
INSERT INTO ZGENERICASSET VALUES (1, 35, 'B0000000-0000-0000-0000-000000000001', 0, 'DCIM/100APPLE', 'IMG_0001.JPG', 0, 560000000, 560000000, 3, 1, NULL, 0, 0);
INSERT INTO ZGENERICASSET VALUES (2, 35, 'B0000000-0000-0000-0000-000000000002', 0, 'DCIM/100APPLE', 'IMG_0002.HEIC', 1, 560000100, 560000100, 3, 1, NULL, 0, 0);
INSERT INTO ZGENERICASSET VALUES (3, 35, 'B0000000-0000-0000-0000-000000000003', 1, 'DCIM/100APPLE', 'IMG_0003.MOV', 2, 560000200, 560000200, 3, 1, NULL, 4.5, 0);
INSERT INTO ZADDITIONALASSETATTRIBUTES VALUES (1, 1, -1, 8, 6), (2, 2, 16, 4032, 3024), (3, 3, 12, 1920, 1080);
INSERT INTO Z_26ASSETS VALUES (1, 1, 1), (1, 2, 2), (1, 3, 3), (2, 1, 1);");
            fx.AddFile("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0001.JPG", Jpeg());
            fx.AddFile("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0002.HEIC", Heic);
            fx.AddFile("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0002.MOV", Movie);
            fx.AddFile("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0003.MOV", Movie);
            return fx;
        }

        static byte[] ReadAll(Stream stream)
        {
            using (stream)
            using (var ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        [Fact]
        public void AlbumsAndFavouritesThroughTheDevice()
        {
            using (var fx = PhotoBackup())
            {
                PhotoManager manager = fx.Open().PhotoManager;
                Assert.True(manager.Load(null, null).WaitTaskDone());

                PhotoFolder camera = manager.Folders.CameraFolder;
                Assert.Equal("Camera Roll", camera.Title);
                Assert.Equal(new[] { "IMG_0001.JPG", "IMG_0002.HEIC", "IMG_0003.MOV" }, camera.Items.Select(p => p.FileName).ToArray());
                Assert.Empty(manager.Folders.LibraryFolder.Items);
                Assert.Equal(3, manager.PhotoCount);

                Photo jpeg = camera.Items[0], live = camera.Items[1], video = camera.Items[2];
                Assert.Equal(Jpeg().Length, jpeg.Size);   // size missing in the DB: the backup file's length
                Assert.False(jpeg.IsLivePhoto);
                Assert.True(live.IsLivePhoto && live.IsHeifPhoto);
                Assert.Equal("IMG_0002.MOV", live.LivePhotoName);
                Assert.Equal(Movie, ReadAll(live.Open(IOSPhotoFileType.LivePhoto, FileStreamAccess.Read, FileOptions.None)));
                Assert.Equal(MediaType.Video, video.MediaType);
                Assert.Equal(MediaCategoryType.CameraVideo, video.Category);

                FavoriteFolder trip = manager.Favorites.Single();
                Assert.Equal("Trip", trip.Title);
                FavoriteItem item = trip.Items.Single();
                Assert.Equal(jpeg.UID, item.MediaId);
                Assert.Equal(camera.UID, item.FolderId);
            }
        }

        [Fact]
        public void VideosAreTheCameraRollsVideos()
        {
            using (var fx = PhotoBackup())
            {
                VideoManager videos = fx.Open().VideoManager;
                Assert.True(videos.Load(null, null).WaitTaskDone());
                Video movie = ((VideoFolder)videos.Folders.CameraFolder).Items.Single();
                Assert.Equal("IMG_0003.MOV", movie.FileName);
                Assert.Equal(Movie.Length, movie.Size);
            }
        }

        [Fact]
        public void ExportsAPhotoAndItsThumbnail()
        {
            using (var fx = PhotoBackup())
            {
                PhotoManager manager = fx.Open().PhotoManager;
                Assert.True(manager.Load(null, null).WaitTaskDone());
                Photo jpeg = manager.Folders.CameraFolder.Items[0];
                string photoFile = Path.Combine(fx.PackagePath, "export.jpg"), thumbFile = Path.Combine(fx.PackagePath, "thumb.jpg");

                Assert.True(((AsyncTask)jpeg.Get(new FileProvider(photoFile), null, null)).Start().WaitTaskDone());
                Assert.Equal(Jpeg(), File.ReadAllBytes(photoFile));

                Assert.True(((AsyncTask)jpeg.GetThumbnail(new FileProvider(thumbFile), new Size(4, 3), null, null)).Start().WaitTaskDone());
                using (var thumb = Image.FromFile(thumbFile))
                {
                    Assert.True(thumb.Width <= 4 && thumb.Height <= 3);
                }
            }
        }

        [Fact]
        public void ABackupWithoutPhotosDbLoadsNothing()
        {
            using (var fx = new BackupFixture())
            {
                PhotoManager manager = fx.Open().PhotoManager;
                Assert.False(manager.Load(null, null).WaitTaskDone());
                Assert.Equal(0, manager.PhotoCount);
            }
        }
    }
}
