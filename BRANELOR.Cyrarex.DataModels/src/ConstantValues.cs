/*
 * Returns four fixed flag values and one integer parsed from a looked-up resource string.
 */
using System.Windows;

internal static class ConstantValues
{
    #region Public Static method(s)
    public static bool IsEnabled()
    {
        return true;
    }

    public static bool IsDisabled()
    {
        return false;
    }

    public static bool IsHidden()
    {
        return false;
    }

    public static bool IsLocked()
    {
        return false;
    }

    public static int ParseCount()
    {
        int count = 0;
        // TryParse gives 0 when the string is null or not an integer, so 0 is also the failure
        // result.
        int.TryParse(StringResources.LookupString(1233775471), out count);
        return count;
    }
    #endregion
}
