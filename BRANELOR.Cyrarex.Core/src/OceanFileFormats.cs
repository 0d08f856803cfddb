namespace BRANELOR.Cyrarex.Core
{
    /// <summary>
    /// Names of the file formats' regular-expression groups.
    /// </summary>
    internal static class OceanFileFormats
    {
        internal static class Taper2DTable
        {
            internal static class MultiPartEntryRegexBuilder
            {
                /// <summary>The group holding a label's text.</summary>
                internal const string labelContentGroupName = "labelContent";
            }
        }
    }
}
