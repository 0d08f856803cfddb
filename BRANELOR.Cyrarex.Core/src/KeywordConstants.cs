namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Text pieces of a keyword data line and entry names the storage treats specially. A data line
    /// starts with a blank; entries are separated by ", "; a list parameter is written "/a, b/" and
    /// a labelled item of it "#label: value".
    /// </summary>
    public static class KeywordConstants
    {
        public const string KEYWORD_LINE_MARKER = " ";
        public const string KEYWORD_BLANK = " ";
        public const string KEYWORD_ENTRY_SEPARATOR = ", ";
        public const string KEYWORD_GROUP_LIST = "/{0}/";
        public const string KEYWORD_GROUP_LIST_ELEMENT_DELIMITER = "{0}: ";
        public const string KEYWORD_ENTRYNAME_LENGTHSCALE = "LengthScale";
        public const string KEYWORD_ENTRYNAME_PBUTYPE = "PBUType";
    }
}
