using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.iCloudBackup
{
    /// <summary>
    /// The string table: texts by byte offset, from the Lang.txt shipped in the assembly.
    /// </summary>
    static class Lang
    {
        private static Dictionary<int, string> texts;

        public static string Get(int id)
        {
            if (texts == null)
            {
                var table = new Dictionary<int, string>();
                using (var reader = new StreamReader(typeof(Lang).Assembly.GetManifestResourceStream("Lang.txt")))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        int tab = line.IndexOf('\t');
                        if (!line.StartsWith("#") && tab > 0)
                        {
                            table[int.Parse(line.Substring(0, tab))] = line.Substring(tab + 1);
                        }
                    }
                }
                texts = table;
            }
            return texts[id];
        }
    }
}
