using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace ZALRELIN.Device.Recovery
{
    /// <summary>
    /// Reads a SQLite file itself and finds the records of one table: the live cells of its b-tree,
    /// and the deleted cells left in free blocks, in the unallocated space of its pages and in freed pages.
    /// </summary>
    internal sealed class SQLiteRecordScanner
    {
        private readonly byte[] data;
        private readonly int pageSize;
        private readonly int usableSize;

        public SQLiteRecordScanner(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                data = new byte[fs.Length];
                fs.Read(data, 0, data.Length);
            }
            if (data.Length < 100 || Encoding.ASCII.GetString(data, 0, 15) != "SQLite format 3")
                throw new InvalidDataException("Not a SQLite database: " + path);
            pageSize = (data[16] << 8) | data[17];
            if (pageSize == 1)
                pageSize = 65536;
            usableSize = pageSize - data[20];
        }

        /// <summary>
        /// The columns of a table, from the CREATE statement in sqlite_master, and its root page.
        /// </summary>
        public bool FindTable(string table, out List<Column> columns, out int rootPage)
        {
            columns = null;
            rootPage = 0;
            List<KeyValuePair<long, object[]>> rows = new List<KeyValuePair<long, object[]>>();
            ReadTree(1, rows, new HashSet<int>());
            foreach (KeyValuePair<long, object[]> row in rows)
            {
                object[] v = row.Value;
                if (v.Length >= 5 && "table".Equals(v[0]) && string.Equals(v[1] as string, table, StringComparison.OrdinalIgnoreCase))
                {
                    rootPage = Convert.ToInt32(v[3]);
                    columns = ParseColumns(v[4] as string);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The live rows of the b-tree that starts at rootPage.
        /// </summary>
        public List<KeyValuePair<long, object[]>> ReadLive(int rootPage, HashSet<int> pages)
        {
            List<KeyValuePair<long, object[]>> rows = new List<KeyValuePair<long, object[]>>();
            ReadTree(rootPage, rows, pages);
            return rows;
        }

        /// <summary>
        /// The deleted rows that fit the table's columns, found in the table's own pages and in freed pages.
        /// </summary>
        public List<object[]> ReadDeleted(List<Column> columns, HashSet<int> tablePages)
        {
            List<object[]> found = new List<object[]>();
            foreach (int page in tablePages)
                ScanLeafFreeSpace(page, columns, found);
            foreach (int page in FreelistPages())
            {
                int offset = (page - 1) * pageSize;
                if (data[offset] == 0x0D)
                {
                    List<KeyValuePair<long, object[]>> rows = new List<KeyValuePair<long, object[]>>();
                    ReadLeafCells(page, rows);
                    foreach (KeyValuePair<long, object[]> row in rows)
                    {
                        if (Fits(row.Value, columns))
                            found.Add(WithRowId(row.Value, row.Key, columns));
                    }
                    ScanLeafFreeSpace(page, columns, found);
                }
            }
            return found;
        }

        public sealed class Column
        {
            public string Name;
            public string Type;
            public bool IsRowId;
        }

        private static List<Column> ParseColumns(string sql)
        {
            List<Column> columns = new List<Column>();
            int open = sql.IndexOf('('), close = sql.LastIndexOf(')');
            string body = sql.Substring(open + 1, close - open - 1);
            int depth = 0, start = 0;
            List<string> parts = new List<string>();
            for (int i = 0; i < body.Length; i++)
            {
                if (body[i] == '(') depth++;
                else if (body[i] == ')') depth--;
                else if (body[i] == ',' && depth == 0)
                {
                    parts.Add(body.Substring(start, i - start));
                    start = i + 1;
                }
            }
            parts.Add(body.Substring(start));
            foreach (string part in parts)
            {
                string p = part.Trim();
                if (Regex.IsMatch(p, @"^(PRIMARY|UNIQUE|CHECK|FOREIGN|CONSTRAINT)\b", RegexOptions.IgnoreCase))
                    continue;
                Match m = Regex.Match(p, @"^[""`\[]?([^""`\]\s]+)[""`\]]?\s*([A-Za-z]*)");
                Column c = new Column();
                c.Name = m.Groups[1].Value;
                c.Type = m.Groups[2].Value.ToUpperInvariant();
                c.IsRowId = c.Type == "INTEGER" && Regex.IsMatch(p, @"PRIMARY\s+KEY", RegexOptions.IgnoreCase);
                columns.Add(c);
            }
            return columns;
        }

        /// <summary>
        /// The values of a row with its rowid after them; the rowid column holds the rowid too.
        /// </summary>
        public static object[] WithRowId(object[] values, object rowid, List<Column> columns)
        {
            object[] result = new object[columns.Count + 1];
            Array.Copy(values, result, Math.Min(values.Length, columns.Count));
            result[columns.Count] = rowid;
            for (int i = 0; i < columns.Count; i++)
                if (columns[i].IsRowId && rowid != null)
                    result[i] = rowid;
            return result;
        }

        private void ReadTree(int page, List<KeyValuePair<long, object[]>> rows, HashSet<int> pages)
        {
            if (page < 1 || (long)page * pageSize > data.Length || !pages.Add(page))
                return;
            int offset = (page - 1) * pageSize;
            int hdr = page == 1 ? offset + 100 : offset;
            byte type = data[hdr];
            if (type == 0x0D)
            {
                ReadLeafCells(page, rows);
            }
            else if (type == 0x05)
            {
                int count = U16(hdr + 3);
                for (int i = 0; i < count; i++)
                    ReadTree((int)U32(offset + U16(hdr + 12 + 2 * i)), rows, pages);
                ReadTree((int)U32(hdr + 8), rows, pages);
            }
        }

        private void ReadLeafCells(int page, List<KeyValuePair<long, object[]>> rows)
        {
            int offset = (page - 1) * pageSize;
            int hdr = page == 1 ? offset + 100 : offset;
            int count = U16(hdr + 3);
            for (int i = 0; i < count; i++)
            {
                int cell = offset + U16(hdr + 8 + 2 * i);
                int p = cell;
                long payload = Varint(ref p);
                long rowid = Varint(ref p);
                byte[] record = ReadPayload(p, payload);
                object[] values = DecodeRecord(record, 0, record.Length);
                if (values != null)
                    rows.Add(new KeyValuePair<long, object[]>(rowid, values));
            }
        }

        private byte[] ReadPayload(int p, long payload)
        {
            int maxLocal = usableSize - 35;
            if (payload <= maxLocal)
                return Slice(p, (int)payload);
            int minLocal = (usableSize - 12) * 32 / 255 - 23;
            int local = minLocal + (int)((payload - minLocal) % (usableSize - 4));
            if (local > maxLocal)
                local = minLocal;
            byte[] result = new byte[payload];
            Array.Copy(data, p, result, 0, local);
            int done = local;
            long next = U32(p + local);
            while (done < payload && next > 0 && next * pageSize <= data.Length)
            {
                int o = (int)((next - 1) * pageSize);
                int n = (int)Math.Min(usableSize - 4, payload - done);
                Array.Copy(data, o + 4, result, done, n);
                done += n;
                next = U32(o);
            }
            return result;
        }

        private IEnumerable<int> FreelistPages()
        {
            List<int> pages = new List<int>();
            long trunk = U32(32);
            HashSet<long> seen = new HashSet<long>();
            while (trunk > 0 && trunk * pageSize <= data.Length && seen.Add(trunk))
            {
                int o = (int)((trunk - 1) * pageSize);
                long count = U32(o + 4);
                for (int i = 0; i < count && o + 8 + 4 * i + 4 <= data.Length; i++)
                    pages.Add((int)U32(o + 8 + 4 * i));
                trunk = U32(o);
            }
            return pages;
        }

        /// <summary>
        /// A deleted cell keeps its bytes but its first four, which now hold the free-block link and size
        /// (they held the payload length, the rowid, the header length and the first serial types).
        /// </summary>
        private void ScanLeafFreeSpace(int page, List<Column> columns, List<object[]> found)
        {
            int offset = (page - 1) * pageSize;
            int hdr = page == 1 ? offset + 100 : offset;
            if (data[hdr] != 0x0D)
                return;
            int count = U16(hdr + 3);
            int gapStart = hdr + 8 + 2 * count;
            int contentStart = U16(hdr + 5);
            int gapEnd = offset + (contentStart == 0 ? 65536 : contentStart);
            List<KeyValuePair<int, int>> regions = new List<KeyValuePair<int, int>>();
            int free = U16(hdr + 1);
            while (free > 0 && free < pageSize)
            {
                regions.Add(new KeyValuePair<int, int>(offset + free, offset + free + U16(offset + free + 2)));
                free = U16(offset + free);
            }
            regions.Add(new KeyValuePair<int, int>(gapStart, Math.Min(gapEnd, offset + usableSize)));
            foreach (KeyValuePair<int, int> region in regions)
            {
                int p = region.Key;
                while (p + 4 < region.Value)
                {
                    // a deleted cell starts with a free-block header, whose size is 4 or more (four zero bytes: never written space),
                    // or, when it joined the free block before it, with its payload length and rowid, which read as more too
                    if (U16(p + 2) < 4)
                    {
                        p++;
                        continue;
                    }
                    int end;
                    object[] values = DecodeDamagedCell(p, region.Value, columns, out end);
                    if (values != null)
                    {
                        found.Add(values);
                        p = end;
                    }
                    else
                    {
                        p++;
                    }
                }
            }
        }

        private object[] DecodeDamagedCell(int cell, int limit, List<Column> columns, out int end)
        {
            end = cell;
            for (int prefix = 2; prefix <= 5; prefix++)
            {
                int h = cell + prefix;
                long[] types = new long[columns.Count];
                int p = h + 1;
                bool ok = true;
                for (int i = 0; i < columns.Count && ok; i++)
                {
                    if (p < cell + 4)
                    {
                        if (!columns[i].IsRowId)
                            ok = false;
                        types[i] = 0;
                        p++;
                    }
                    else
                    {
                        if (p >= limit)
                            ok = false;
                        else
                            types[i] = Varint(ref p);
                    }
                }
                if (!ok)
                    continue;
                int headerLength = p - h;
                if (h >= cell + 4 && data[h] != headerLength)
                    continue;
                object[] values = DecodeValues(types, p, limit, out end);
                // the prefix holds the payload length (a varint of the bytes from h to end) and the rowid (a byte at least)
                if (values != null && Fits(values, columns) && (end - h < 128 ? 2 : end - h < 16384 ? 3 : 4) <= prefix)
                    return WithRowId(values, null, columns);
            }
            return null;
        }

        private static bool Fits(object[] values, List<Column> columns)
        {
            if (values.Length != columns.Count)
                return false;
            int nonNull = 0;
            for (int i = 0; i < values.Length; i++)
            {
                object v = values[i];
                if (v == null)
                    continue;
                nonNull++;
                string type = columns[i].Type;
                if (type.Contains("INT") && !(v is long))
                    return false;
                if ((type.Contains("CHAR") || type.Contains("TEXT") || type.Contains("CLOB")) && !(v is string || v is byte[]))
                    return false;
                if ((type.Contains("REAL") || type.Contains("FLOA") || type.Contains("DOUB") || type == "TIMESTAMP") && (v is string || v is byte[]))
                    return false;
            }
            return nonNull > 0;
        }

        private object[] DecodeRecord(byte[] record, int start, int length)
        {
            int p = start;
            long headerLength = Varint(record, ref p);
            List<long> types = new List<long>();
            while (p < start + headerLength && p < record.Length)
                types.Add(Varint(record, ref p));
            int end;
            return DecodeValues(record, types.ToArray(), start + (int)headerLength, start + length, out end);
        }

        private object[] DecodeValues(long[] types, int p, int limit, out int end)
        {
            return DecodeValues(data, types, p, limit, out end);
        }

        private static object[] DecodeValues(byte[] buf, long[] types, int p, int limit, out int end)
        {
            end = p;
            object[] values = new object[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                long t = types[i];
                int size = SerialSize(t);
                if (size < 0 || p + size > limit)
                    return null;
                switch (t)
                {
                    case 0: values[i] = null; break;
                    case 8: values[i] = 0L; break;
                    case 9: values[i] = 1L; break;
                    case 7: values[i] = BitConverter.Int64BitsToDouble(BigEndian(buf, p, 8)); break;
                    default:
                        if (t <= 6)
                        {
                            long v = BigEndian(buf, p, size);
                            int shift = 64 - size * 8;
                            values[i] = (v << shift) >> shift;
                        }
                        else if (t % 2 == 0)
                        {
                            byte[] blob = new byte[size];
                            Array.Copy(buf, p, blob, 0, size);
                            values[i] = blob;
                        }
                        else
                        {
                            values[i] = Encoding.UTF8.GetString(buf, p, size);
                        }
                        break;
                }
                p += size;
            }
            end = p;
            return values;
        }

        private static int SerialSize(long t)
        {
            switch (t)
            {
                case 0: case 8: case 9: return 0;
                case 1: return 1;
                case 2: return 2;
                case 3: return 3;
                case 4: return 4;
                case 5: return 6;
                case 6: case 7: return 8;
                case 10: case 11: return -1;
                default: return t > int.MaxValue ? -1 : (int)((t - 12) / 2);
            }
        }

        private static long BigEndian(byte[] buf, int p, int n)
        {
            long v = 0;
            for (int i = 0; i < n; i++)
                v = (v << 8) | buf[p + i];
            return v;
        }

        private long Varint(ref int p)
        {
            return Varint(data, ref p);
        }

        private static long Varint(byte[] buf, ref int p)
        {
            long v = 0;
            for (int i = 0; i < 9 && p < buf.Length; i++)
            {
                byte b = buf[p++];
                if (i == 8)
                    return (v << 8) | b;
                v = (v << 7) | (long)(b & 0x7F);
                if ((b & 0x80) == 0)
                    break;
            }
            return v;
        }

        private byte[] Slice(int p, int n)
        {
            byte[] result = new byte[Math.Max(0, Math.Min(n, data.Length - p))];
            Array.Copy(data, p, result, 0, result.Length);
            return result;
        }

        private int U16(int p)
        {
            return (data[p] << 8) | data[p + 1];
        }

        private long U32(int p)
        {
            return ((long)data[p] << 24) | ((long)data[p + 1] << 16) | ((long)data[p + 2] << 8) | data[p + 3];
        }
    }
}
