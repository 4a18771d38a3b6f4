namespace Temple.Ext
{
    public static class StringExt
    {
        /// <summary>
        /// Replaces the first occurrence of oldValue only; the text is returned unchanged when it has none.
        /// </summary>
        public static string ReplaceFirst(this string text, string oldValue, string newValue)
        {
            int index = text.IndexOf(oldValue, System.StringComparison.Ordinal);
            return index < 0 ? text : text.Substring(0, index) + newValue + text.Substring(index + oldValue.Length);
        }
    }
}
