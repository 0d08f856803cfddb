/*
 * Machine-wide settings backed by a ConfigFile under the common application data folder, at a
 * location built from a company name and a version. Boolean and delay settings are parsed from the
 * file on first read and cached in nullable fields. Path settings are read live and fall back to
 * folders computed in the constructor. The file's per-setting change event resets the matching
 * cache and is re-raised as SettingChanged with a property name, while a full reload clears every
 * cache and raises Updated. Default gives a lazily created shared instance, and Dispose detaches
 * from the file and disposes it.
 */
using System;

namespace BRANELOR.Cyrarex.Util
{
  public class CyrarexGlobalConfig : IDisposable
  {
    /// <summary>
    /// Backing field for Default, filled on the first read of that property.
    /// </summary>
    private static CyrarexGlobalConfig s_default;

    /// <summary>
    /// Source of every setting; the constructor attaches two handlers to it and Dispose removes
    /// them.
    /// </summary>
    private ConfigFile m_appConfigFile;

    /// <summary>
    /// In these nullable caches, null means not yet parsed from the file; the getters fill them,
    /// and the change and reload handlers reset them to null.
    /// </summary>
    private bool? m_enableWCFDetectionBlock;
    /// <summary>
    /// Held only in memory and never written to the config file; while true it overrides the stored
    /// debug-logging setting.
    /// </summary>
    private bool m_forcedDebugLoggingState_V18 = false;
    private bool? m_enableDebugLog;
    private bool? m_enableMetrics;
    private int? m_serviceRestartDelay;

    public CyrarexGlobalConfig(string shortCommpany, string shortVersion)
    {
      InvalidateHelpers();

      #region construct subpath and config file path

      // subpath is shortCommpany, then a fixed segment, then a segment formatted from
      // shortVersion; the config file, log, examples and database folders all hang off it.
      var subpath = System.IO.Path.Combine(
        shortCommpany, HiddenStrings.Lookup(1661403241),
        string.Format(HiddenStrings.Lookup(1661403255), shortVersion));

      // The config file lives under CommonApplicationData, which is shared by all users rather
      // than kept per user.
      var fullpath_config =
        System.IO.Path.Combine(
          Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
          subpath, HiddenStrings.Lookup(1661403273));

      #endregion

      // Handlers are attached right after opening, so later edits or reloads of the file reach the
      // caches.
      m_appConfigFile = ConfigFile.AccessConfigFile(fullpath_config);
      m_appConfigFile.SettingsReloaded += OnSettingsReloaded;
      m_appConfigFile.SettingChanged += OnAppSettingChanged;

      #region construct paths from subpath

      // These fallback paths are static, so each constructor call overwrites them for every
      // instance.
      s_debugLoggingRootDir =
        System.IO.Path.Combine(
          Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
          subpath, HiddenStrings.Lookup(1661403298));

      // Examples go under CommonDocuments, while logs and the database stay under
      // CommonApplicationData.
      s_standardExamplesRootDir =
        System.IO.Path.Combine(
          Environment.GetFolderPath(System.Environment.SpecialFolder.CommonDocuments), subpath,
          HiddenStrings.Lookup(1661403314));

      // The database root is subpath itself, with no extra segment.
      s_databaseRootDir =
        System.IO.Path.Combine(
          Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
          subpath);

      #endregion
    }


    /// <summary>
    /// The first read constructs an instance from two fixed lookup strings; later reads return that
    /// same instance.
    /// </summary>
    public static CyrarexGlobalConfig Default
    {
      get
      {
        if (s_default == null)
        {
          s_default = new CyrarexGlobalConfig(HiddenStrings.Lookup(1661403339),
            HiddenStrings.Lookup(1661403348));
        }

        return s_default;
      }
    }

    #region filesystem

    private static string s_debugLoggingRootDir;

    private static string s_standardExamplesRootDir;
    private static string s_databaseRootDir;

    public bool IsEnabledWCFDetectionBlock
    {
      get
      {
        // The first read parses the stored text with bool.TryParse, which accepts true or false in
        // any letter case. For example, "True" caches true, while a missing entry, a non-string
        // value or "yes" caches false.
        if (!m_enableWCFDetectionBlock.HasValue)
        {
          bool enable_wcf;

          // ReSharper disable PossibleNullReferenceException
          if (bool.TryParse(m_appConfigFile[HiddenStrings.Lookup(1661403363)] as string, out enable_wcf))
          {
            // ReSharper restore PossibleNullReferenceException
            m_enableWCFDetectionBlock = enable_wcf;
          }
          else
          {
            m_enableWCFDetectionBlock = false; // default: disabled
            return m_enableWCFDetectionBlock.Value;
          }
        }
        return m_enableWCFDetectionBlock.Value == true;
      }
      // Fills the cache and writes the bool to the file, so later reads return the set value
      // without reparsing.
      set
      {
        m_enableWCFDetectionBlock = value;
        m_appConfigFile[HiddenStrings.Lookup(1661403363)] = (m_enableWCFDetectionBlock = value);
      }
    }


    public bool IsForcedDebugLogging
    {
      get => m_forcedDebugLoggingState_V18;
      set => m_forcedDebugLoggingState_V18 = value;
    }

    public bool IsEnabledDebugLogging
    {
      get
      {
        // The forced flag is checked before the cache, so a forced true hides the stored setting
        // without changing it.
        if (IsForcedDebugLogging)
        {
          return true;
        }

        // Same parse-and-cache rule as IsEnabledWCFDetectionBlock: anything that bool.TryParse
        // rejects becomes false.
        if (!m_enableDebugLog.HasValue)
        {
          bool enable;

          // ReSharper disable PossibleNullReferenceException
          if (bool.TryParse(m_appConfigFile[HiddenStrings.Lookup(1661403904)] as string, out enable))
          {
            // ReSharper restore PossibleNullReferenceException
            m_enableDebugLog = enable;
          }
          else
          {
            m_enableDebugLog = false; // default: disabled
            return false;
          }
        }
        return m_enableDebugLog.Value == true;
      }
      set
      {
        m_enableDebugLog = value;
        m_appConfigFile[HiddenStrings.Lookup(1661403904)] = value;
      }
    }

    public bool IsEnabledRuntimePerformanceReporting
    {
      get
      {
        if (!m_enableMetrics.HasValue)
        {
          bool enable;

          // ReSharper disable PossibleNullReferenceException
          if (bool.TryParse(m_appConfigFile[HiddenStrings.Lookup(1661403922)] as string, out enable))
          {
            // ReSharper restore PossibleNullReferenceException
            m_enableMetrics = enable;
          }
          else
          {
            // default: disabled
            m_enableMetrics = false;
            return m_enableMetrics.Value;
          }
        }
        return m_enableMetrics.Value == true;
      }
      set
      {
        m_enableMetrics = value;
        m_appConfigFile[HiddenStrings.Lookup(1661403922)] = value;
      }
    }

    /// <summary>
    /// A string stored in the file overrides the constructor-computed default, and a missing or
    /// non-string entry falls back to it. Nothing is cached, so each read queries the file.
    /// </summary>
    public string DebugLoggingRootDir
    {
      get
      {
        // ReSharper disable once PossibleNullReferenceException
        return (m_appConfigFile[HiddenStrings.Lookup(1661403965)] as string) ??
               s_debugLoggingRootDir;
      }
    }

    public string StandardExamplesRootDir
    {
      get
      {
        // ReSharper disable once PossibleNullReferenceException
        return (m_appConfigFile[HiddenStrings.Lookup(1661403983)] as string) ??
               s_standardExamplesRootDir;
      }
    }

    /// <summary>
    /// Unlike the other path properties, this one has no fallback, so it returns null when the
    /// entry is missing or not a string.
    /// </summary>
    public string RuntimePerformanceDatabaseDir
    {
      get
      {
        return m_appConfigFile[HiddenStrings.Lookup(1661404001)] as string;
      }
      set { m_appConfigFile[HiddenStrings.Lookup(1661404001)] = value; }
    }

    // path to Service's database
    public string ServiceDatabaseRootDir
    {
      get
      {
        return
          // ReSharper disable once PossibleNullReferenceException
          (m_appConfigFile[HiddenStrings.Lookup(1661404037)] as string) ??
          s_databaseRootDir;
      }
    }

    #endregion

    #region flow control

    /// <summary>
    /// Parsed with int.TryParse and cached. For example, "250" gives 250, while a missing or
    /// non-numeric entry gives 1000. There is no setter; a change in the file resets the cache
    /// through the change handler.
    /// </summary>
    public int ServiceRestartDelay
    {
      get
      {
        if (!m_serviceRestartDelay.HasValue)
        {
          int delay;
          if (int.TryParse(m_appConfigFile[HiddenStrings.Lookup(1661404055)] as string, out delay))
          {
            m_serviceRestartDelay = delay;
          }
          else
          {
            m_serviceRestartDelay = 1000; // default: 1s
          }
        }

        return m_serviceRestartDelay.Value;
      }
    }

    #endregion

    #region events

    /// <summary>
    ///   Sent after the whole file is loaded/reloaded
    /// </summary>
    public event EventHandler Updated;

    /// <summary>
    ///   Sent after a particular setting is changed
    /// </summary>
    public event System.ComponentModel.PropertyChangedEventHandler SettingChanged;

    /// <summary>
    /// Maps a changed config key to a property name for PropertyChanged. Keys with a cache also
    /// reset it to null, so the next getter rereads the file. Path keys have no cache and only
    /// notify. Unrecognized keys return without raising SettingChanged.
    /// </summary>
    private void OnAppSettingChanged(object sender, ConfigSettingChangedEventArgs e)
    {
      if (SettingChanged == null)
      {
        return;
      }

      // ensure fresh evaluation of related values
      System.ComponentModel.PropertyChangedEventArgs changedArgs = null;
      switch (e.SettingKey)
      {
        case string key when key == HiddenStrings.Lookup(1661403363): m_enableWCFDetectionBlock = default(bool?); changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661404081)); break;
        case string key when key == HiddenStrings.Lookup(1661403904): m_enableDebugLog = default(bool?); changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661411260)); break;
        case string key when key == HiddenStrings.Lookup(1661403922): m_enableMetrics = default(bool?); changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661404112)); break;
        case string key when key == HiddenStrings.Lookup(1661403965): changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661404157)); break;
        case string key when key == HiddenStrings.Lookup(1661403983): changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661403671)); break;
        case string key when key == HiddenStrings.Lookup(1661404001): changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661404001)); break;
        case string key when key == HiddenStrings.Lookup(1661404037): changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661403701)); break;
        case string key when key == HiddenStrings.Lookup(1661404055): m_serviceRestartDelay = default(int?); changedArgs = new System.ComponentModel.PropertyChangedEventArgs(HiddenStrings.Lookup(1661404055)); break;
        default: return;
      }
      SettingChanged?.Invoke(this, changedArgs);
    }

    /// <summary>
    /// Every cache is cleared before Updated is raised, so listeners that read properties inside
    /// their handler see the reloaded values.
    /// </summary>
    private void OnSettingsReloaded(object sender, EventArgs e)
    {
      InvalidateHelpers();
      // invalidate cached properties
      Updated?.Invoke(this, EventArgs.Empty);
    }

    #endregion

    #region implementation of IDisposable

    /// <summary>
    /// Detaches both handlers before disposing the file, so it no longer calls back into this
    /// instance, then clears the caches.
    /// </summary>
    public void Dispose()
    {
      m_appConfigFile.SettingsReloaded -= OnSettingsReloaded;
      m_appConfigFile.SettingChanged -= OnAppSettingChanged;
      m_appConfigFile?.Dispose();

      InvalidateHelpers();
    }

    // invalidate cache
    private void InvalidateHelpers()
    {
      m_enableWCFDetectionBlock = default(bool?);
      m_enableDebugLog = default(bool?);
      m_enableMetrics = default(bool?);
      m_serviceRestartDelay = default(int?);
    }

    #endregion
  }
}
