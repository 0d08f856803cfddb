namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The predefined registry root handles (HKEY_*), as RegistryUtil passes them to the Win32 API.
    /// </summary>
    public enum RegistryRootKeys : uint
    {
        HKLM = 0x80000002
    }
}
