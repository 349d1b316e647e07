namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A parsed property list whose root is a dictionary, an array or a plain value.
    /// </summary>
    public class NSPropertyList
    {
        private object content;

        public NSPropertyList(object content)
        {
            this.content = content;
        }

        public NSDataType ContectType
        {
            get { return content is NSDictionary ? NSDataType.NSDictionaryType : content is NSArray ? NSDataType.NSArrayType : NSDataType.Unknown; }
        }

        public NSArray ContentArray
        {
            get { return content as NSArray; }
        }

        public NSDictionary ContentDict
        {
            get { return content as NSDictionary; }
        }
    }
}
