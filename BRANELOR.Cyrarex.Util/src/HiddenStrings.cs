namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// Accessor of the assembly's hidden strings, fetched by number. The table is not part of this
    /// code: each string is returned as its id in text.
    /// </summary>
    internal static class HiddenStrings
    {
        internal static string Lookup(int id)
        {
            return id.ToString();
        }
    }
}
