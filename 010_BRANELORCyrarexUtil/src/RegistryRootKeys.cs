namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// The predefined registry root handles (HKEY_*), as RegistryUtil passes them to the Win32 API.
    /// </summary>
    public enum RegistryRootKeys : uint
    {
        HKCR = 0x80000000,
        HKCU = 0x80000001,
        HKLM = 0x80000002,
        HKU = 0x80000003,
        HKCC = 0x80000005
    }
}
