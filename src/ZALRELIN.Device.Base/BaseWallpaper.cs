using System;
using System.Collections.Generic;
using ZALRELIN.Common;

namespace ZALRELIN.Device.Base
{
    public enum WallpaperType
    {
        Home,
        Lock
    }

    public enum WallpaperKind
    {
        User,
        System
    }

    public interface IWallpaper : IDataItem
    {
        string Title { get; }
        string FileName { get; }
        string Path { get; }
        WallpaperType Type { get; }
        WallpaperKind Kind { get; }
    }

    public interface IWallpaperList
    {
        IWallpaper Add(string destFilePath, WallpaperType category);
    }

    public interface IWallpaperSetting : IMobileReadSync
    {
        IWallpaperList Items { get; }
    }

    public class BaseWallpaperRecord : DataRecord
    {
        public string title;
        public string fileName;
        public string path;
        public WallpaperType type;
        public WallpaperKind kind;
    }

    /// <summary>
    /// The picture of the home or the lock screen.
    /// </summary>
    public class BaseWallpaper : DataItem<BaseWallpaperRecord>, IWallpaper
    {
        public BaseWallpaper(IFileInfo fileInfo, WallpaperType type)
            : this(fileInfo.FullName, type)
        {
        }

        public BaseWallpaper(string fileName, WallpaperType type)
        {
            this.Record.path = fileName;
            this.Record.fileName = System.IO.Path.GetFileName(fileName);
            this.Record.type = type;
        }

        public string Title
        {
            get { return this.Record.title; }
            set { this.Record.title = value; }
        }

        public string FileName
        {
            get { return this.Record.fileName; }
            set { this.Record.fileName = value; }
        }

        public string Path
        {
            get { return this.Record.path; }
        }

        public WallpaperType Type
        {
            get { return this.Record.type; }
        }

        public WallpaperKind Kind
        {
            get { return this.Record.kind; }
            set { this.Record.kind = value; }
        }
    }

    /// <summary>
    /// Apple's preset wallpapers, known by the MD5 of their .cpbitmap file.
    /// </summary>
    public static class WallpaperBlacklist
    {
        /// <summary>
        /// Lower-case hex MD5s of the preset .cpbitmap files. The code names none of them; they are added here.
        /// </summary>
        internal static readonly HashSet<string> PresetMD5s = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static bool IsPresetWallpaper(string md5)
        {
            return md5 != null && PresetMD5s.Contains(md5);
        }
    }
}
