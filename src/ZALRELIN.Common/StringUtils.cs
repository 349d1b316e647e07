namespace ZALRELIN.Common
{
    public static class StringUtils
    {
        public static string RemoveStart(string text, string start)
        {
            return text != null && text.StartsWith(start) ? text.Substring(start.Length) : text;
        }
    }
}
