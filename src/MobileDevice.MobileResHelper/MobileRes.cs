// Imported under aliases by the Kik files (KikThreadList.cs, SmsAttachment.cs), which use none of their members.
namespace MobileDevice.MobileResHelper
{
    internal static class MsgResService
    {
    }

    internal static class MobileResUtils
    {
    }
}

namespace MobileDevice.MobileResRecord
{
    internal static class MsgResItem
    {
    }

    internal static class SmsResItem
    {
    }
}
