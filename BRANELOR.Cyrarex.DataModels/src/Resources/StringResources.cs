/// <summary>
/// Accessor of the strings the code fetches by number. The table of texts is not part of the
/// repository: the accessor holds none and returns the number as text.
/// </summary>
internal static class StringResources
{
    public static string LookupString(int id)
    {
        return id.ToString();
    }
}
