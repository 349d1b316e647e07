using System.Drawing;
using ZALRELIN.Device;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Conversion
{
    public interface IEncodeParams
    {
    }

    /// <summary>
    /// What a media file must be converted to before it is put on a device.
    /// </summary>
    public class EPEncodeParams : IEncodeParams
    {
        private Size screenSize;
        private MediaType mediaType;
        private MobilePlatformID platform;

        public static EPEncodeParams Build(Size screenSize, MediaType mediaType, MobilePlatformID platform)
        {
            EPEncodeParams ret = new EPEncodeParams();
            ret.screenSize = screenSize;
            ret.mediaType = mediaType;
            ret.platform = platform;
            return ret;
        }

        public static EPEncodeParams BuildAudioEncodeParams(MobilePlatformID platform)
        {
            return Build(Size.Empty, MediaType.Audio, platform);
        }
    }
}
