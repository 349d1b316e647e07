using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// A property-list dictionary; values are strings, numbers, DateTime, byte[], NSArray or NSDictionary.
    /// Files and streams may be binary, XML or ASCII plists whatever format is named.
    /// </summary>
    public class NSDictionary : Dictionary<string, object>
    {
        public static NSDictionary FromFile(string fileName, NSPropertyListFormat format = NSPropertyListFormat.Binary)
        {
            using (Stream stream = File.OpenRead(fileName))
            {
                return FromStream(stream, format);
            }
        }

        public static NSDictionary FromStream(Stream stream, NSPropertyListFormat format = NSPropertyListFormat.Binary)
        {
            return PListHelper.FromPList(Claunia.PropertyList.PropertyListParser.Parse(stream)) as NSDictionary;
        }

        /// <summary>
        /// The value as T (numbers converted), or defaultValue when the key is missing or the value does not convert.
        /// </summary>
        public T TryGetValue<T>(string key, T defaultValue)
        {
            object value;
            if (!TryGetValue(key, out value) || value == null)
            {
                return defaultValue;
            }
            if (value is T)
            {
                return (T)value;
            }
            try
            {
                return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        public string TryGetString(string key)
        {
            return TryGetValue(key, (string)null);
        }

        public NSArray TryGetArray(string key, NSArray defaultValue)
        {
            return TryGetValue(key, defaultValue);
        }
    }
}
