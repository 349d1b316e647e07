using System;
using System.Collections.Generic;
using System.Text;

namespace ZALRELIN.Serialization
{
    /// <summary>
    /// Reads a typedstream (NSArchiver) archive and collects the text of every string in it
    /// (e.g. the attachment GUIDs of iOS 5 madrid_attachmentInfo). No data gives no strings.
    /// </summary>
    public class NSUnarchiver
    {
        private const int New = 0x84, Nil = 0x85, EndOfObject = 0x86, FirstReference = -110;

        private byte[] data;
        private int pos;
        private List<string> shared = new List<string>();
        private List<string> strings = new List<string>();

        public NSUnarchiver(byte[] data)
        {
            this.data = data;
            if (data != null && data.Length > 0)
            {
                pos = 1;
                ReadBytes();
                ReadInt();
                while (pos < data.Length)
                {
                    ReadGroup();
                }
            }
        }

        public List<string> Strings
        {
            get { return strings; }
        }

        private int ReadInt()
        {
            int value = (sbyte)data[pos++];
            if (value == -127)
            {
                value = BitConverter.ToInt16(data, pos);
                pos += 2;
            }
            else if (value == -126)
            {
                value = BitConverter.ToInt32(data, pos);
                pos += 4;
            }
            return value;
        }

        private byte[] ReadBytes()
        {
            byte[] bytes = new byte[ReadInt()];
            Array.Copy(data, pos, bytes, 0, bytes.Length);
            pos += bytes.Length;
            return bytes;
        }

        private string ReadShared()
        {
            if (data[pos] == New)
            {
                pos++;
                shared.Add(Encoding.UTF8.GetString(ReadBytes()));
                return shared[shared.Count - 1];
            }
            if (data[pos] == Nil)
            {
                pos++;
                return null;
            }
            return shared[ReadInt() - FirstReference];
        }

        private void ReadObject()
        {
            if (data[pos] != New)
            {
                ReadInt();
                return;
            }
            pos++;
            while (data[pos] == New)
            {
                pos++;
                ReadShared();
                ReadInt();
            }
            ReadInt();
            while (data[pos] != EndOfObject)
            {
                ReadGroup();
            }
            pos++;
        }

        private void ReadGroup()
        {
            string type = ReadShared();
            for (int i = 0; i < type.Length; i++)
            {
                switch (type[i])
                {
                    case '@':
                        ReadObject();
                        break;
                    case '+':
                        strings.Add(Encoding.UTF8.GetString(ReadBytes()));
                        break;
                    case '*':
                        if (data[pos++] == New)
                        {
                            ReadShared();
                        }
                        break;
                    case 'f':
                    case 'd':
                        if (data[pos] == 0x83)
                        {
                            pos += type[i] == 'f' ? 5 : 9;
                        }
                        else
                        {
                            ReadInt();
                        }
                        break;
                    case '[':
                        int close = type.IndexOf(']', i);
                        char item = type[close - 1];
                        for (int n = int.Parse(type.Substring(i + 1, close - i - 2)); n > 0; n--)
                        {
                            if (item == '@')
                            {
                                ReadObject();
                            }
                            else if (item == 'c' || item == 'C')
                            {
                                pos++;
                            }
                            else
                            {
                                ReadInt();
                            }
                        }
                        i = close;
                        break;
                    default:
                        ReadInt();
                        break;
                }
            }
        }
    }
}
