namespace BRANELOR.Cyrarex.Controls
{
    /// <summary>
    /// Accessor of the assembly's hidden strings, fetched by number. It holds no table: it gives
    /// the number back as text.
    /// </summary>
    internal static class EncryptedStrings
    {
        public static string DecodeString(int id)
        {
            return id.ToString();
        }
    }
}
