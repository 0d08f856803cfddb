/// <summary>
/// Saves the default settings and silently swallows any exception the save throws.
/// </summary>
internal sealed class SettingsSaver
{
    public SettingsSaver()
    {
    }

    internal static void SaveSettings()
    {
        try
        {
            BRANELOR.Cyrarex.Controls.Properties.Settings.Default.Save();
        }
        catch
        {
        }
    }
}
