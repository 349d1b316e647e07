using System.Collections;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A property-list array; items are strings, numbers, DateTime, byte[], NSArray or NSDictionary.
    /// </summary>
    public class NSArray : ArrayList
    {
        public byte[] ToPlist()
        {
            return PListHelper.ToPlist(this);
        }
    }
}
