/// <summary>
/// Saves the application's settings, silently discarding any exception the save throws.
/// </summary>
internal sealed class SettingsSaver
   {
   internal static void SaveSettings()
      {
      try
         {
         BRANELOR.Cyrarex.DynDispImage.Properties.Settings.Default.Save();
         }
      catch { }
      }
   }
