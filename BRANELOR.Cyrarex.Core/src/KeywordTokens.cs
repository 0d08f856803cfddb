namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// The characters that open a line of a keyword file: "$" a section, "*" a keyword.
    /// </summary>
    public static class KeywordTokens
    {
        public const string SectionStart = "$";
        public const string KeywordStart = "*";
    }
}
