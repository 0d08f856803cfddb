namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Named messages of the keyword forms.
    /// </summary>
    internal static class MLIF
    {
        internal const string KWD_Form_Validate_Empty_Optional = "Keyword {0}: an optional group has no lines.";
    }
}
