using System;
using System.Text;

namespace ZALRELIN.Common
{
    public static class PhoneNumberUtils
    {
        private const int MinMatch = 7;

        /// <summary>
        /// Same text, or the same dial digits. Loosely the last 7 digits must match; strictly the shorter
        /// number must be the end of the longer one (which may add a country or trunk code).
        /// </summary>
        public static bool compare(string a, string b, bool useStrictComparison)
        {
            if (string.Equals(a, b, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            string x = Digits(a);
            string y = Digits(b);
            if (x.Length < MinMatch || y.Length < MinMatch)
            {
                return x.Length > 0 && x == y;
            }
            if (useStrictComparison)
            {
                return x.EndsWith(y) || y.EndsWith(x);
            }
            return x.Substring(x.Length - MinMatch) == y.Substring(y.Length - MinMatch);
        }

        private static string Digits(string number)
        {
            StringBuilder digits = new StringBuilder();
            foreach (char c in number ?? string.Empty)
            {
                if (char.IsDigit(c) || c == '*' || c == '#')
                {
                    digits.Append(c);
                }
            }
            return digits.ToString();
        }
    }
}
