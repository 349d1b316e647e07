/*
 * Gives access to the settings managers of an iCloud backup device. The wallpaper and sound
 * managers are created on first access and then reused for the life of this object. The brightness
 * and date-time properties throw NotImplementedException.
 */
using System;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iCloudBackup
{
    internal class DeviceSettingManager : IDeviceSettings
    {
        private iCloudDevice device;

        public DeviceSettingManager(iCloudDevice device)
        {
            this.device = device;
        }

        private WallpaperSettingManager wallpaperSettings;

        public IWallpaperSetting WallpapaperSetting
        {
            get
            {
                // Created from the device given at construction on the first read; later reads
                // return the same instance.
                if (this.wallpaperSettings == null)
                {
                    this.wallpaperSettings = new WallpaperSettingManager(this.device);
                }
                return this.wallpaperSettings;
            }
        }

        /// <summary>
        /// The explicit interface property returns the concrete SoundSetting, so both views share
        /// one lazily created instance.
        /// </summary>
        ISoundSetting IDeviceSettings.SoundSetting
        {
            get { return this.SoundSetting; }
        }

        private SoundSettingManager soundSettings;
        /// <summary>
        /// 取得铃声设置
        /// </summary>
        public SoundSettingManager SoundSetting
        {
            get
            {
                if (this.soundSettings == null)
                {
                    this.soundSettings = new SoundSettingManager(this.device);
                }
                return this.soundSettings;
            }
        }

        public IBrightnessSetting BrightnessSetting
        {
            get { throw new NotImplementedException(); }
        }

        public IDatetimeSetting DatetimeSetting
        {
            get { throw new NotImplementedException(); }
        }
    }
}
