using System;

namespace BRANELOR.Cyrarex.Util
{
	/// <summary>
	/// Event args that describe the key/value pair that changed
	/// </summary>
	public class ConfigSettingChangedEventArgs : EventArgs
	{
		private readonly String _key;
		private readonly String _oldValue;
		private readonly String _newValue;

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigSettingChangedEventArgs"/> class.
		/// Key was deleted
		/// </summary>
		/// <param name="key">The key.</param>
		public ConfigSettingChangedEventArgs(String key)
		{
			this._key = key;
			// The single-argument form marks a deletion: both values are null.
			this._newValue = this._oldValue = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigSettingChangedEventArgs"/> class.
		/// Indicates an addition of a new Key/Value pair
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="newValue">The new value.</param>
		public ConfigSettingChangedEventArgs(String key, String newValue)
		{
			this._key = key;
			// An addition has no previous value, so OldValue is null.
			this._newValue = newValue;
			this._oldValue = null;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ConfigSettingChangedEventArgs"/> class.
		/// Indicates an edit
		/// </summary>
		/// <param name="key">The key.</param>
		/// <param name="newValue">The new value.</param>
		/// <param name="oldValue">The old value.</param>
		public ConfigSettingChangedEventArgs(String key, String newValue, String oldValue)
		{
			this._key = key;
			this._newValue = newValue;
			// Argument order is new value then old value, the reverse of the property order below.
			this._oldValue = oldValue;
		}

		/// <summary>
		/// Gets the setting key.
		/// </summary>
		/// <value>The setting key.</value>
		public String SettingKey { get { return _key; } }
		/// <summary>
		/// Gets the old value.
		/// </summary>
		/// <value>The old value.</value>
		public String OldValue { get { return _oldValue; } }
		/// <summary>
		/// Gets the new value.
		/// </summary>
		/// <value>The new value.</value>
		public String NewValue { get { return _newValue; } }
	}
}
