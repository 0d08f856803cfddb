namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The choices made on the pages of the text import wizard.
    /// </summary>
    public class TextImportWizardData : WizardData
    {
        /// <summary>How the columns of a line are found.</summary>
        public enum ColumnDelimiters
        {
            Delimited,
            FixedWidth
        }

        /// <summary>The page a preview is made for.</summary>
        public enum Page
        {
            Delimiters,
            FixedWidth
        }

        public TextImportWizardData()
        {
            ColumnDelims = ColumnDelimiters.Delimited;
            StartAtRow = 1;
            AllowWhiteSpaceBeforeComment = true;
            TabSpacing = 8;
        }

        public ColumnDelimiters ColumnDelims { get; set; }
        public int StartAtRow { get; set; }
        public bool StopAtFirstBlankLine { get; set; }
        public bool UseCommentC { get; set; }
        public bool UseCommentAsterisk { get; set; }
        public bool UseCommentDollar { get; set; }
        public bool UseCommentForwardSlashes { get; set; }
        public bool UseCommentCustom { get; set; }
        public string CustomCommentString { get; set; }
        public bool AllowWhiteSpaceBeforeComment { get; set; }
        public bool RespectDoubleQuotes { get; set; }
        public bool RespectSingleQuotes { get; set; }
        public bool StripQuotes { get; set; }
        public bool UseSpaceDelimiter { get; set; }
        public bool UseTabDelimiter { get; set; }
        public bool UseCommaDelimiter { get; set; }
        public bool UseSemicolonDelimiter { get; set; }
        public bool UseCustomDelimiter { get; set; }
        public string CustomDelimiter { get; set; }
        public bool ConsecutiveDelimitersAsOne { get; set; }
        public int TabSpacing { get; set; }
    }
}
