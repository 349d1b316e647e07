using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// 媒体文件夹记录
    /// </summary>
    class VideoFolderRecord : MediaFolderRecord
    {
    }

    /// <summary>
    /// 媒体共有属性
    /// </summary>
    class VideoRecord : PlayableMediaRecord
    { 
       public System.Drawing.Size Resolution;
    
    }

    /// <summary>
    /// 基础媒体记录
    /// </summary>
    class BaseMediaRecord : DataRecord
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title;

        /// <summary>
        /// 媒体类型
        /// </summary>
        public MediaType MediaType;

        /// <summary>
        /// 媒体大小
        /// </summary>
        public long Size;

        /// <summary>
        /// 加入媒体库的描述
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(DateTime), "")]
        public DateTime AddedTime;

        /// <summary>
        /// 修改时间描述
        /// </summary>
        [System.ComponentModel.DefaultValue(typeof(DateTime), "")]
        public DateTime ModifiedTime = DateTime.MinValue;

        /// <summary>
        /// 所在存储介质
        /// </summary>
        public StoreMedium StoreMedium;

        [System.Xml.Serialization.XmlIgnore()]
        public  MediaAttributes Attributes;

    }

    /// <summary>
    /// 文件媒体记录
    /// </summary>
    class FileMediaRecord : BaseMediaRecord
    {
        /// <summary>
        /// 文件名
        /// </summary>
        public string FileName;

        /// <summary>
        /// 扩展名
        /// </summary>
        public string Extension;

         /// <summary>
        /// 路径
        /// </summary>
        public string Path;

        public string MimeType;

        public byte[] Thumbnail;


    }

    class MediaRecord : FileMediaRecord
    {
        /// <summary>
        /// 分类
        /// </summary>
        public MediaCategoryType Category;
    }

    class PlayableMediaRecord : MediaRecord
    {
        public long Id;

        /// <summary>
        /// 字符串类型的Id
        /// </summary>
        public string UID;

        /// <summary>
        /// 持续时长
        /// </summary>
        public double Duration;

        /// <summary>
        /// 艺术家
        /// </summary>
        public string Artist;

        /// <summary>
        /// 专辑
        /// </summary>
        public string Album;

        /// <summary>
        /// 类型
        /// </summary>
        public string Genre;

        /// <summary>
        /// 年份
        /// </summary>
        [System.ComponentModel.DefaultValue(0)]
        public int Year;

      
    }

    /// <summary>
    /// 基础文件夹记录
    /// </summary>
    class BaseFolderRecord : DataRecord
    {
        /// <summary>
        /// 标题
        /// </summary>
        public string Title;

        /// <summary>
        /// 分类
        /// </summary>
        public MediaFolderCategory Category;

        /// <summary>
        /// 文件夹属性
        /// </summary>
        [System.Xml.Serialization.XmlIgnore()]
        public  MediaAttributes Attributes;
    }

    /// <summary>
    /// 媒体文件夹记录
    /// </summary>
    class MediaFolderRecord : BaseFolderRecord
    {
        public long Id;
        /// <summary>
        /// 文件夹路径
        /// </summary>
        public string Path;
    }
}
