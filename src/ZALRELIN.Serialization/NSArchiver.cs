using System;
using System.IO;
using System.Text;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Writes text as the typedstream (NSArchiver) NSAttributedString that sms.db keeps in attributedBody:
    /// one run carrying __kIMMessagePartAttributeName = 0.
    /// </summary>
    public class NSArchiver
    {
        private const string Head = "\x04\x0Bstreamtyped\x81\xE8\x03\x84\x01@\x84\x84\x84\x12NSAttributedString\x00\x84\x84\x08NSObject\x00\x85"
            + "\x92\x84\x84\x84\x08NSString\x01\x94\x84\x01+";
        private const string Run = "\x86\x84\x02iI\x01";
        private const string Tail = "\x92\x84\x84\x84\x0CNSDictionary\x00\x94\x84\x01i\x01\x92\x84\x96\x96\x1D__kIMMessagePartAttributeName\x86"
            + "\x92\x84\x84\x84\x08NSNumber\x00\x84\x84\x07NSValue\x00\x94\x84\x01*\x84\x99\x99\x00\x86\x86\x86";

        private string text = string.Empty;

        public void Add(string value)
        {
            text += value;
        }

        public byte[] GetAttributeBody
        {
            get
            {
                Encoding latin1 = Encoding.GetEncoding("iso-8859-1");
                byte[] utf8 = Encoding.UTF8.GetBytes(text);
                MemoryStream stream = new MemoryStream();
                Write(stream, latin1.GetBytes(Head));
                WriteInt(stream, utf8.Length);
                Write(stream, utf8);
                Write(stream, latin1.GetBytes(Run));
                WriteInt(stream, text.Length);
                Write(stream, latin1.GetBytes(Tail));
                return stream.ToArray();
            }
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }

        private static void WriteInt(Stream stream, int value)
        {
            if (value < 0x80)
            {
                stream.WriteByte((byte)value);
            }
            else if (value <= short.MaxValue)
            {
                stream.WriteByte(0x81);
                Write(stream, BitConverter.GetBytes((short)value));
            }
            else
            {
                stream.WriteByte(0x82);
                Write(stream, BitConverter.GetBytes(value));
            }
        }
    }
}
