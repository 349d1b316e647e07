using System.Collections;
using System.Collections.Generic;
using System.IO;
using PL = Claunia.PropertyList;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Binary property lists (as sms.db keeps them in blobs) to and from NSDictionary/NSArray, through plist-cil.
    /// </summary>
    public static class PListHelper
    {
        public static NSPropertyList PropFromPlist(byte[] data)
        {
            return new NSPropertyList(FromPList(PL.PropertyListParser.Parse(data)));
        }

        public static byte[] ToPlist(object root)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                PL.PropertyListParser.SaveAsBinary(ToPList(root), stream);
                return stream.ToArray();
            }
        }

        internal static object FromPList(PL.NSObject value)
        {
            PL.NSDictionary dict = value as PL.NSDictionary;
            if (dict != null)
            {
                NSDictionary result = new NSDictionary();
                foreach (KeyValuePair<string, PL.NSObject> entry in dict)
                {
                    result.Add(entry.Key, FromPList(entry.Value));
                }
                return result;
            }
            PL.NSArray array = value as PL.NSArray;
            if (array != null)
            {
                NSArray result = new NSArray();
                foreach (PL.NSObject item in array)
                {
                    result.Add(FromPList(item));
                }
                return result;
            }
            return value.ToObject();
        }

        private static PL.NSObject ToPList(object value)
        {
            IDictionary dict = value as IDictionary;
            if (dict != null)
            {
                PL.NSDictionary result = new PL.NSDictionary();
                foreach (DictionaryEntry entry in dict)
                {
                    result.Add((string)entry.Key, ToPList(entry.Value));
                }
                return result;
            }
            ArrayList array = value as ArrayList;
            if (array != null)
            {
                PL.NSObject[] items = new PL.NSObject[array.Count];
                for (int i = 0; i < items.Length; i++)
                {
                    items[i] = ToPList(array[i]);
                }
                return new PL.NSArray(items);
            }
            return PL.NSObject.Wrap(value);
        }
    }
}
