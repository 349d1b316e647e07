using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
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
        // a JPEG whose size is missing (-1), a live photo (HEIC + MOV beside it) and two videos, one not in the backup (optimised
        // storage); the albums' assets in Z_26ASSETS.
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
INSERT INTO ZGENERICASSET VALUES (4, 35, 'B0000000-0000-0000-0000-000000000004', 1, 'DCIM/100APPLE', 'IMG_0004.MOV', 3, 560000300, 560000300, 3, 1, NULL, 2, 0);
INSERT INTO ZADDITIONALASSETATTRIBUTES VALUES (1, 1, -1, 8, 6), (2, 2, 16, 4032, 3024), (3, 3, 12, 1920, 1080), (4, 4, 12, 1920, 1080);
INSERT INTO Z_26ASSETS VALUES (1, 1, 1), (1, 2, 2), (1, 3, 3), (1, 4, 4), (2, 1, 1);");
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
                Assert.Equal(new[] { "IMG_0001.JPG", "IMG_0002.HEIC" }, camera.Items.Select(p => p.FileName).ToArray());   // videos: VideoManager only
                Assert.Empty(manager.Folders.LibraryFolder.Items);
                Assert.Equal(2, manager.PhotoCount);

                Photo jpeg = camera.Items[0], live = camera.Items[1];
                Assert.Equal(Jpeg().Length, jpeg.Size);   // size missing in the DB: the backup file's length
                Assert.False(jpeg.IsLivePhoto);
                Assert.True(live.IsLivePhoto && live.IsHeifPhoto);
                Assert.Equal("IMG_0002.MOV", live.LivePhotoName);
                Assert.Equal(Movie, ReadAll(live.Open(IOSPhotoFileType.LivePhoto, FileStreamAccess.Read, FileOptions.None)));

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
                Video movie = ((VideoFolder)videos.Folders.CameraFolder).Items.Single();   // IMG_0004.MOV, not in the backup, left out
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
        public void APhotoOfUnknownSizeMissingFromTheBackupIsStillListed()
        {
            using (var fx = PhotoBackup())
            {
                File.Delete(fx.AddFile("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0001.JPG", Jpeg()));
                PhotoManager manager = fx.Open().PhotoManager;
                Assert.True(manager.Load(null, null).WaitTaskDone());
                Assert.Equal(2, manager.PhotoCount);
            }
        }

        [Fact]
        public void AFavouriteAddedHereOutlivesAReload()
        {
            using (var fx = PhotoBackup())
            {
                PhotoManager manager = fx.Open().PhotoManager;
                Assert.True(manager.Load(null, null).WaitTaskDone());
                manager.Favorites.Add(manager.Folders.CameraFolder.UID, "Mine");
                Assert.True(manager.Load(null, null).WaitTaskDone());
                Assert.Equal(new[] { "Trip", "Mine" }, manager.Favorites.Select(f => f.Title).ToArray());
            }
        }

        [DllImport("libheif.so.1")] static extern IntPtr heif_context_alloc();
        // heif_error (returned in registers) is not read; a failure shows in the file written.
        [DllImport("libheif.so.1")] static extern void heif_image_create(int width, int height, int colorspace, int chroma, out IntPtr image);
        [DllImport("libheif.so.1")] static extern void heif_image_add_plane(IntPtr image, int channel, int width, int height, int bitDepth);
        [DllImport("libheif.so.1")] static extern IntPtr heif_image_get_plane(IntPtr image, int channel, out int stride);
        [DllImport("libheif.so.1")] static extern void heif_context_get_encoder_for_format(IntPtr context, int format, out IntPtr encoder);
        [DllImport("libheif.so.1")] static extern void heif_context_encode_image(IntPtr context, IntPtr image, IntPtr encoder, IntPtr options, IntPtr handle);
        [DllImport("libheif.so.1")] static extern void heif_context_write_to_file(IntPtr context, string file);

        // A 64x48 HEIC of one colour, encoded by libheif (HEVC) from interleaved RGB.
        static byte[] EncodeHeic(Color colour, string file)
        {
            IntPtr context = heif_context_alloc(), image, encoder;
            heif_image_create(64, 48, 1, 10, out image);
            heif_image_add_plane(image, 10, 64, 48, 8);
            IntPtr plane = heif_image_get_plane(image, 10, out int stride);
            byte[] row = Enumerable.Range(0, 64 * 3).Select(i => i % 3 == 0 ? colour.R : i % 3 == 1 ? colour.G : colour.B).ToArray();
            for (int y = 0; y < 48; y++)
            {
                Marshal.Copy(row, 0, plane + y * stride, row.Length);
            }
            heif_context_get_encoder_for_format(context, 1, out encoder);
            heif_context_encode_image(context, image, encoder, IntPtr.Zero, IntPtr.Zero);
            heif_context_write_to_file(context, file);
            return File.ReadAllBytes(file);
        }

        [Fact]
        public void AHeicPhotoOpensAsJpegAndHasAThumbnail()
        {
            using (var fx = PhotoBackup())
            {
                fx.AddFile("CameraRollDomain", "Media/DCIM/100APPLE/IMG_0002.HEIC", EncodeHeic(Color.FromArgb(200, 40, 100), Path.Combine(fx.PackagePath, "x.heic")));
                PhotoManager manager = fx.Open().PhotoManager;
                Assert.True(manager.Load(null, null).WaitTaskDone());
                Photo heic = manager.Folders.CameraFolder.Items[1];
                string thumbFile = Path.Combine(fx.PackagePath, "thumb.jpg");
                Assert.True(((AsyncTask)heic.GetThumbnail(new FileProvider(thumbFile), new Size(16, 12), null, null)).Start().WaitTaskDone());
                using (var jpeg = new Bitmap(new MemoryStream(ReadAll(heic.Open(IOSPhotoFileType.Adjustments, FileStreamAccess.Read, FileOptions.None)))))
                using (var thumb = new Bitmap(thumbFile))
                {
                    foreach (var (image, size) in new[] { (jpeg, new Size(64, 48)), (thumb, new Size(16, 12)) })
                    {
                        Assert.Equal(ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                        Assert.Equal(size, image.Size);
                        Color pixel = image.GetPixel(size.Width / 2, size.Height / 2);
                        Assert.True(Math.Abs(pixel.R - 200) + Math.Abs(pixel.G - 40) + Math.Abs(pixel.B - 100) < 30, pixel.ToString());
                    }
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
