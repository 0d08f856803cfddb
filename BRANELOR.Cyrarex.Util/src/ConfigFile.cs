using System;
using System.IO;
using System.Linq;
using System.Configuration;
using BRANELOR.Cyrarex.Util.IO;
using System.Threading;
using System.Security.Permissions;

namespace BRANELOR.Cyrarex.Util
{
	/// <summary>
	/// Helper to read and write appsettings keys in a config file.
	/// </summary>
	public class ConfigFile : ApplicationSettingsBase, IDisposable
	{
		//NOTE: Keys are case sensitive

		private System.Configuration.ExeConfigurationFileMap _configFileMap;
		/// <summary>
		/// Each ConfigFile watches its own file.
		/// </summary>
		private FileMonitor _fileMonitor;
		private Configuration _configuration;
		private EventHandler _reloadedHandler;
		private EventHandler<ConfigSettingChangedEventArgs> _settingChangedHandler;

		private ConfigFile(String configFilePath)
		{
			// Watch the file
			
			_fileMonitor = new FileMonitor(configFilePath);
			_fileMonitor.FileStatusChanged += HandleFileChanged;
			_fileMonitor.FileChanged += HandleFileChanged;
			_fileMonitor.MonitorEnabled = true;

			// Map exe to file
			
			_configFileMap = new ExeConfigurationFileMap() 
			{ 
				ExeConfigFilename = configFilePath 
			};

			// The file is loaded only after the monitor is attached, so a change during
			// construction still triggers a reload.
			LoadSettingsFromFile();
		}

		/// <summary>
		/// Index into the config file key/value pairs
		/// </summary>
		/// <param name="key">The key, case sensitive</param>
		/// <returns></returns>
		public override object this[string key]
		{
			get
			{
				if (ContainsKey(key))
					return _configuration.AppSettings.Settings[key].Value;
				else
					return null;
			}
			set
			{
				String oldSetting = null;
				if (ContainsKey(key))
				{
					oldSetting = _configuration.AppSettings.Settings[key].Value;
					// Value is converted with ToString and is never null-checked, so a null value
					// throws.
					_configuration.AppSettings.Settings[key].Value = value.ToString();
				}
				else
				{
					_configuration.AppSettings.Settings.Add(key, value.ToString());
				}
				// Saving writes the file, and the monitor may then reload it and raise
				// SettingsReloaded as well as SettingChanged.
				_configuration.Save();
				
				// Raise event
				if (_settingChangedHandler != null)
					_settingChangedHandler(
						this, 
						new ConfigSettingChangedEventArgs(key, value.ToString(), oldSetting));
			}
		}

		/// <summary>
		/// Registers a config file to be used.
		/// </summary>
		/// <param name="path">Full path to config file.</param>
		/// <returns>A ConfigFile for the config file given in the path parameter</returns>
		/// <exception cref="System.ArgumentException">If path is invalid.</exception>
		public static ConfigFile AccessConfigFile(String path)
		{
			if (!CommonOperations.IsValidPath(path, false))
				throw new ArgumentException("Config file path is invalid.");

			String dir = Path.GetDirectoryName(path);
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);

			// The cast relies on Synchronized returning this same instance.
			return (ConfigFile)ConfigFile.Synchronized(new ConfigFile(path));
		}

		/// <summary>
		/// Check if a key is in the config file
		/// </summary>
		/// <param name="key">The key</param>
		/// <returns></returns>
		public bool ContainsKey(String key)
		{
			// Linear search over all keys, and the match is case-sensitive.
			return _configuration.AppSettings.Settings.AllKeys.Contains(key);
		}

		/// <summary>
		/// Event raised whe the configuration settings are reloaded from disk.
		/// Indicates, that this config file changed externally
		/// </summary>
		public event EventHandler SettingsReloaded
		{
			add
			{
				// Lock-free subscribe: retries the CompareExchange until no other thread has
				// changed the delegate in between.
				EventHandler handler = _reloadedHandler;
				EventHandler assumedHandler;

				do
				{
					assumedHandler = handler;
					EventHandler newHandler = assumedHandler + value;
					handler = Interlocked.CompareExchange<EventHandler>(
						ref _reloadedHandler, newHandler, assumedHandler);
				} while (handler != assumedHandler);
			}
			remove
			{
				EventHandler handler = _reloadedHandler;
				EventHandler assumedHandler;

				do
				{
					assumedHandler = handler;
					EventHandler newHandler = assumedHandler - value;
					handler = Interlocked.CompareExchange<EventHandler>(
						ref _reloadedHandler, newHandler, assumedHandler);
				} while (handler != assumedHandler);
			}
		}

		/// <summary>
		/// Event raised whe a Key/Value pair is added/changed.
		/// </summary>
		public event EventHandler<ConfigSettingChangedEventArgs> SettingChanged
		{
			add
			{
				EventHandler<ConfigSettingChangedEventArgs> handler = _settingChangedHandler;
				EventHandler<ConfigSettingChangedEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;
					EventHandler<ConfigSettingChangedEventArgs> newHandler = 
						assumedHandler + value;
					handler = Interlocked.CompareExchange<EventHandler<ConfigSettingChangedEventArgs>>(
						ref _settingChangedHandler, newHandler, assumedHandler);
				} while (handler != assumedHandler);
			}
			remove
			{
				EventHandler<ConfigSettingChangedEventArgs> handler = _settingChangedHandler;
				EventHandler<ConfigSettingChangedEventArgs> assumedHandler;

				do
				{
					assumedHandler = handler;
					EventHandler<ConfigSettingChangedEventArgs> newHandler = 
						assumedHandler - value;
					handler = Interlocked.CompareExchange<EventHandler<ConfigSettingChangedEventArgs>>(
						ref _settingChangedHandler, newHandler, assumedHandler);
				} while (handler != assumedHandler);
			}
		}
		  

		// -------------- PRIVATE --------------

		#region Private Members

		/// <summary>
		/// Handles the file changed event.
		/// </summary>
		/// <param name="sender">The watching object that detected the change.</param>
		/// <param name="args">The arguments that describe the change.</param>
		private void HandleFileChanged(Object sender, FileMonitorEventArgs args)
		{
			LoadSettingsFromFile();
		}

		#endregion

		#region IDisposable Members
		/// <summary>
		/// Stops watching the config file.
		/// </summary>
		public void Dispose()
		{
			_fileMonitor.MonitorEnabled = false;
			_fileMonitor.FileChanged -= HandleFileChanged;
			_fileMonitor.FileStatusChanged -= HandleFileChanged;
		}
		#endregion

		private void LoadSettingsFromFile()
		{
			try
			{
				_configuration = ConfigurationManager.OpenMappedExeConfiguration(
					_configFileMap, ConfigurationUserLevel.None);
			}
			catch
			{
				// file probably corrupt, replace it
				File.Delete(_configFileMap.ExeConfigFilename);
				_configuration = ConfigurationManager.OpenMappedExeConfiguration(
					_configFileMap, ConfigurationUserLevel.None);
			}

			// Raise event that we reloaded
			if (_reloadedHandler != null)
				_reloadedHandler(this, EventArgs.Empty);
		}
	}
}
