using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;

namespace A
{
    class CloudVersionInfo : XKQ<SLV>, WTP, XZB, RJP, FXP, QRN, CXP, WRN, IKQ, XJP//图片类
    {
        private CloudFile m_file;

        #region constructor
        public CloudVersionInfo(CloudFile file)
        {
            m_file = file;
        }

        public CloudVersionInfo(CloudFile file, string fileName, string path, string thumbnail, ZALRELIN.Device.MediaType mediaType)
            : this(file)
        {
            QT.BL(fileName, path, thumbnail, mediaType);
        }

        public CloudVersionInfo(CloudFile file, string path)
            : this(file)
        {
            QT.BL(path);
        }

        public CloudVersionInfo(CloudFile file, SLV data)
            : base(data)
        {
            m_file = file;
        }
        #endregion

        public void CopyFrom(object obj)
        {
            WTP versionInfo = JUB.I(obj);
            if (versionInfo != null)
            {
                ((TTP)QT).fileName = ((CXP)versionInfo).FileName;
                ((TTP)QT).mediaType = ((FXP)versionInfo).MediaType;
                ((TTP)QT).text = ((FXP)versionInfo).Caption;
                ((TTP)QT).@extension = ((CXP)versionInfo).Extension;
                ((TTP)QT).fileSize = ((FXP)versionInfo).FileSize;

                ((TTP)QT).createTime = ((FXP)versionInfo).CreateTime;
                ((TTP)QT).modifiedTime = ((FXP)versionInfo).ModifiedTime;
            }
        }

        public XJN SyncItem(ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object obj)
        {
            return null;
        }

        public Stream OpenRead(AKN mediaType, FileOptions options)
        {
            return new YTP(LocalPath).I(mediaType, options);
        }

        public XJN Download(GDN qualityType, ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            return new YTP(LocalPath).I(qualityType, completedHandler, obj);
        }

        public XJN Capture(KDN captureSize, ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            return null;
        }

        public XJN DownloadThumbnail(GDN qualityType, Size thumbnailSize, ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            return new YTP(QT.DL).I(qualityType, thumbnailSize, completedHandler, obj);
        }

        public XJN UpdateThumbnail(KDN size, ZALRELIN.Device.SyncCompletedHandler completedHandler, object obj)
        {
            throw new NotSupportedException();
        }

        public Image GetThumbnail(Size size)
        {
            Image thumb = new YTP(QT.DL).I(size);
            if (thumb == null)
            {
                if (MediaType == (ZALRELIN.Device.MediaType)(4))
                {
                    thumb = new YTP(QT.Z).I(size);
                }
            }
            if (thumb != null)
            {
                if (QT.I)
                {
                    thumb.RotateFlip(System.Drawing.RotateFlipType.RotateNoneFlipX);
                }
            }
            return thumb;
        }

        public CloudFile File
        {
            get { return m_file; }
        }

        public int Index
        {
            get
            {
                return m_file.Versions.IndexOf(this);
            }
        }

        public long FileLength
        {
            get
            {
                try
                {
                    if (!String.IsNullOrEmpty(LocalPath))
                    {
                        FileInfo finfo = new FileInfo(LocalPath);
                        if (finfo.Exists)
                        {
                            return finfo.Length;
                        }
                    }
                    return 0;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        public string LocalPath
        {
            get
            {
                return QT.Z;
            }
        }

        public string RemotePath
        {
            get
            {
                return QT.LL;
            }
        }

        public string ThumbnailPath
        {
            get
            {
                return QT.DL;
            }
        }

        public string MimeType
        {
            get
            {
                return ((TTP)QT).mimeType;
            }
        }

        public int ID
        {
            get
            {
                return ((TTP)QT).id;
            }
            set
            {
                ((TTP)QT).id = value;
            }
        }

        object RJP.ID
        {
            get { return ((TTP)QT).id; }
        }

        public string Extension
        {
            get { return ((TTP)QT).@extension; }
            set
            {
                ((TTP)QT).@extension = value;
            }
        }

        public string FileName
        {
            get
            {
                return ((TTP)QT).fileName;
            }
            set
            {
                ((TTP)QT).fileName = value;
            }
        }

        public string FullPath
        {
            get
            {
                return QT.Z;
            }
            set
            {
                QT.Z = value;
            }
        }

        public QNP StorageType
        {
            get
            {
                return (QNP)1;
            }
        }

        public BNP SourceType
        {
            get
            {
                return (BNP)0;
            }
        }

        public string Caption
        {
            get
            {
                return ((TTP)QT).text;
            }
            set
            {
                ((TTP)QT).text = value;
            }
        }

        public ZALRELIN.Device.MediaType MediaType
        {
            get { return ((TTP)QT).mediaType; }
        }

        public bool IsSupported
        {
            get { return MediaType != (ZALRELIN.Device.MediaType)16; }
        }

        public long FileSize
        {
            get
            {
                return ((TTP)QT).fileSize;
            }
        }

        public DateTime CreateTime
        {
            get
            {
                return ((TTP)QT).createTime;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return ((TTP)QT).modifiedTime;
            }
        }
    }
}
