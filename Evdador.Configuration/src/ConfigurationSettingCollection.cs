using System;
using System.Collections;

namespace Evdador.Configuration
{
	/// <summary>
	/// Provides a simple wrapper class around ArrayList.
	/// <remarks>
	/// ConfigurationSettingCollection derives from the IDictionary interface, which provides 
	/// access to any entries through the [] operator using the associated key.  This allows
	/// ConfigurationSettingCollection to function similarly to the Hashtable class.
	/// </remarks>
	/// </summary>
	public sealed class ConfigurationSettingCollection : IDictionary, IList
	{
		/// <summary>
		/// Holds ConfigurationSetting objects in insertion order. Lookups by name scan this list,
		/// and the index of a name in Keys matches the index of its setting here.
		/// </summary>
		private ArrayList m_settings = new ArrayList();

		/// <summary>
		/// Default Constructor.
		/// </summary>
		public ConfigurationSettingCollection()
		{

		}

		#region IDictionary implementation
		/// <summary>
		/// Adds a setting, with the specified key and value, to the collection.
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		/// <param name="value">The value of the setting.</param>
		void IDictionary.Add(object key, object value)
		{
			// Both casts throw InvalidCastException for arguments that are not strings. A null key
			// reaches ConfigurationSetting.Name and throws ArgumentNullException.
			Add((String)key, (String)value);
		}

		/// <summary>
		/// Adds a setting, with the specified key and value, to the collection.
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		/// <param name="value">The value of the setting.</param>
		public void Add(String key, String value)
		{
			// A name that already exists is rejected, as IDictionary.Add requires.
			if (Contains(key))
				throw new ArgumentException("A setting with the same name already exists.", "key");
			ConfigurationSetting setting = new ConfigurationSetting(key, value);
			Add(setting);
		}

		/// <summary>
		/// Removes all settings from the collection.
		/// </summary>
		void IDictionary.Clear()
		{
			Clear();
		}

		/// <summary>
		/// Removes all settings from the collection.
		/// </summary>
		public void Clear()
		{
			m_settings.Clear();
		}

		/// <summary>
		/// Gets a value indicating whether a setting with the specified key exists in the collection. 
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		/// <returns>True if settings exists.</returns>
		bool IDictionary.Contains(object key)
		{
			return Contains((String)key);
		}

		/// <summary>
		/// Gets a value indicating whether a setting with the specified key exists in the collection. 
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		/// <returns>True if settings exists.</returns>
		public bool Contains(String key)
		{
			// Builds a fresh key list on every call, so the cost grows with the number of
			// settings. Matching uses String.Equals, so it is case-sensitive.
			ArrayList list = new ArrayList(Keys);
			return (list.IndexOf(key) != -1);
		}

		/// <summary>
		/// Returns an IDictionaryEnumerator in the collection.
		/// </summary>
		/// <returns>An IDictionaryEnumerator.</returns>
		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Returns an ConfigurationSettingCollectionEnumerator in the collection.
		/// </summary>
		/// <returns>An ConfigurationSettingCollectionEnumerator.</returns>
		public ConfigurationSettingCollectionEnumerator GetEnumerator()
		{
			// The enumerator reads the live list by index. Removing settings while enumerating
			// shifts the entries and can skip or repeat one.
			return new ConfigurationSettingCollectionEnumerator(this);
		}

		/// <summary>
		/// Removes the specified setting from the collection.
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		void IDictionary.Remove(object key)
		{
			Remove((String)key);
		}

		/// <summary>
		/// Removes the specified setting from the collection.
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		public void Remove(String key)
		{
			if (key == null)
				throw new ArgumentNullException();

			// Removes only the first setting with this name. A duplicate added through Add stays
			// in the list.
			ArrayList list = new ArrayList(Keys);
			int indx = list.IndexOf(key);
			// A missing key is ignored silently rather than raising an error.
			if (indx != -1)
				m_settings.RemoveAt(indx);
		}

		/// <summary>
		/// Returns a value indicating whether the ConfigurationSettingCollection has a fixed size.
		/// </summary>
		public bool IsFixedSize
		{
			get { return m_settings.IsFixedSize; }
		}

		/// <summary>
		/// Returns a value indicating whether the ConfigurationSettingCollection is read-only.
		/// </summary>
		public bool IsReadOnly
		{
			get { return m_settings.IsReadOnly; }
		}

		/// <summary>
		/// Gets or sets the value of the specified setting.
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		/// <returns>The value of the setting.</returns>
		object IDictionary.this[object key]
		{
			get { return this[(String)key]; }
			set { this[(String)key] = (String)value; }
		}

		/// <summary>
		/// Gets or sets the value of the specified setting.
		/// </summary>
		/// <param name="key">The key for the setting.</param>
		/// <returns>The value of the setting.</returns>
		public string this[string key]
		{
			get
			{
				// The getter rejects a null key, but the setter does not check for null.
				if (key == null)
					throw new ArgumentNullException();

				ArrayList keyList = new ArrayList(Keys);
				int indx = keyList.IndexOf(key);
				// A missing name reads as null, which lets callers tell it apart from a stored
				// empty string.
				if (indx == -1)
					return null;
				
				ConfigurationSetting setting = (ConfigurationSetting)m_settings[indx];
				return setting.Value;
			}
			set
			{
				// A null key finds no match and falls through to the add branch, where
				// ConfigurationSetting throws ArgumentNullException.
				ArrayList keyList = new ArrayList(Keys);
				int indx = keyList.IndexOf(key);
				if (indx != -1)
				{
					// Assigning null removes the setting rather than storing an empty value.
					// ApplicationConfiguration.Save relies on this to drop ConfigurationDirectory.
					if (value != null)
					{
						((ConfigurationSetting)m_settings[indx]).Value = value;
					}
					else
					{
						// The index from keyList lines up with m_settings because Keys is built
						// from it in the same order.
						RemoveAt(indx);
					}
				}
				else if (value != null)
				{
					// Assigning null to a missing name adds nothing, so the collection never gains
					// an entry holding null.
					ConfigurationSetting setting = new ConfigurationSetting(key, value);
					Add(setting);
				}
			}
		}

		/// <summary>
		/// Gets an ICollection containing the keys of the ConfigurationSettingCollection.
		/// </summary>
		ICollection IDictionary.Keys
		{
			get { return Keys; }
		}

		/// <summary>
		/// Gets an ICollection containing the keys of the ConfigurationSettingCollection.
		/// </summary>
		public ICollection Keys
		{
			get
			{
				// Returns a snapshot copy, so changes to it do not reach the collection.
				ArrayList keyList = new ArrayList(m_settings.Count);
				foreach (ConfigurationSetting setting in m_settings)
				{
					keyList.Add(setting.Name);
				}

				return keyList;
			}
		}

		/// <summary>
		/// Gets an ICollection containing the values of the ConfigurationSettingCollection.
		/// </summary>
		ICollection IDictionary.Values
		{
			get { return Values; }
		}

		/// <summary>
		/// Gets an ICollection containing the values of the ConfigurationSettingCollection.
		/// </summary>
		public ICollection Values
		{
			get
			{
				// Returns a snapshot copy of the values, in the same order as Keys.
				ArrayList valueList = new ArrayList(m_settings.Count);
				foreach (ConfigurationSetting setting in m_settings)
				{
					valueList.Add(setting.Value);
				}

				return valueList;
			}
		}
		#endregion

		#region IList implementation
		/// <summary>
		/// Returns if the IList object is read-only.
		/// </summary>
		bool IList.IsReadOnly
		{
			get { return IsReadOnly; }
		}

		/// <summary>
		/// Gets or sets the ConfigurationSetting at the specified index.
		/// </summary>
		/// <param name="index">Index to be gotten from or sent to.</param>
		/// <returns>The setting.</returns>
		object IList.this[int index]
		{
			get { return this[index]; }
			// Throws InvalidCastException unless the value is a ConfigurationSetting.
			set { this[index] = (ConfigurationSetting)value; }
		}

		/// <summary>
		/// Gets or sets the ConfigurationSetting at the specified index.
		/// </summary>
		/// <param name="index">Index to be gotten from or sent to.</param>
		/// <returns>The setting.</returns>
		public ConfigurationSetting this[int index]
		{
			get { return (ConfigurationSetting)m_settings[index]; }
			// Replaces the entry in place without checking for null or duplicate names.
			set { m_settings[index] = value; }
		}

		/// <summary>
		/// Removes the setting at the specified index from the collection.
		/// </summary>
		/// <param name="index">The index of the setting to be removed.</param>
		void IList.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		/// <summary>
		/// Removes the setting at the specified index from the collection.
		/// </summary>
		/// <param name="index">The index of the setting to be removed.</param>
		public void RemoveAt(int index)
		{
			m_settings.RemoveAt(index);
		}

		/// <summary>
		/// Inserts a setting at the specified index.
		/// </summary>
		/// <param name="index">Index the setting will be added at.</param>
		/// <param name="value">The setting to be added.</param>
		void IList.Insert(int index, object value)
		{
			Insert(index, (ConfigurationSetting)value);
		}

		/// <summary>
		/// Inserts a setting at the specified index.
		/// </summary>
		/// <param name="index">Index the setting will be added at.</param>
		/// <param name="value">The setting to be added.</param>
		public void Insert(int index, ConfigurationSetting value)
		{
			// Inserts by position, so a name that already exists can end up duplicated.
			m_settings.Insert(index, value);
		}

		/// <summary>
		/// Removes the specified setting from the collection.
		/// </summary>
		/// <param name="value">The setting to be removed.</param>
		void IList.Remove(object value)
		{
			Remove((ConfigurationSetting)value);
		}

		/// <summary>
		/// Removes the specified setting from the collection.
		/// </summary>
		/// <param name="value">The setting to be removed.</param>
		public void Remove(ConfigurationSetting value)
		{
			// Compares by reference, because ConfigurationSetting does not override Equals. An
			// equal name and value in a different instance is not removed.
			m_settings.Remove(value);
		}
		
		/// <summary>
		/// Returns value indicating if collection contains the specified setting.
		/// </summary>
		/// <param name="value">The setting searched for.</param>
		/// <returns>True if setting exist in collection.</returns>
		bool IList.Contains(object value)
		{
			return Contains((ConfigurationSetting)value);
		}

		/// <summary>
		/// Returns value indicating if collection contains the specified setting.
		/// </summary>
		/// <param name="value">The setting searched for.</param>
		/// <returns>True if setting exist in collection.</returns>
		public bool Contains(ConfigurationSetting value)
		{
			// Matches by reference, not by name; use Contains(string) for a name lookup.
			return m_settings.Contains(value);
		}

		/// <summary>
		/// Removes all settings from the collection.
		/// </summary>
		void IList.Clear()
		{
			Clear();
		}

		/// <summary>
		/// Returns the index of the specified setting.
		/// </summary>
		/// <param name="value">The setting searched for.</param>
		/// <returns>The index or -1 if none found.</returns>
		int IList.IndexOf(object value)
		{
			return IndexOf((ConfigurationSetting)value);
		}

		/// <summary>
		/// Returns the index of the specified setting.
		/// </summary>
		/// <param name="value">The setting searched for.</param>
		/// <returns>The index or -1 if none found.</returns>
		public int IndexOf(ConfigurationSetting value)
		{
			return m_settings.IndexOf(value);
		}

		/// <summary>
		/// Adds a setting to the collection.
		/// </summary>
		/// <param name="value">The setting to be added.</param>
		/// <returns>The index of the setting.</returns>
		int IList.Add(object value)
		{
			return Add((ConfigurationSetting)value);
		}

		/// <summary>
		/// Adds a setting to the collection.
		/// </summary>
		/// <param name="value">The setting to be added.</param>
		/// <returns>The index of the setting.</returns>
		public int Add(ConfigurationSetting value)
		{
			// Returns the new index from ArrayList.Add. No duplicate-name check is made.
			return m_settings.Add(value);
		}

		/// <summary>
		/// Returns value indicating if the collection has a fixed size.
		/// </summary>
		bool IList.IsFixedSize
		{
			get { return IsFixedSize; }
		}
		#endregion

		#region ICollection implementation
		/// <summary>
		/// Gets a value indicating whether the ConfigurationSettingCollection is synchronized.
		/// </summary>
		bool ICollection.IsSynchronized
		{
			get { return IsSynchronized; }
		}

		/// <summary>
		/// Gets a value indicating whether the ConfigurationSettingCollection is synchronized.
		/// </summary>
		public bool IsSynchronized
		{
			get { return m_settings.IsSynchronized; }
		}

		/// <summary>
		/// Gets the number of settings in the ConfigurationSettingCollection.
		/// </summary>
		/// <returns>The settings count.</returns>
		int ICollection.Count
		{
			get { return Count; }
		}
		
		/// <summary>
		/// Gets the number of settings in the ConfigurationSettingCollection.
		/// </summary>
		/// <returns>The settings count.</returns>
		public int Count
		{
			get { return m_settings.Count; }
		}

		/// <summary>
		/// Copies the settings in the ConfigurationSettingCollection to an array.
		/// </summary>
		/// <param name="array">The Array that is the destination.</param>
		/// <param name="index">The index in the desitination at which copying begins.</param>
		void ICollection.CopyTo(Array array, int index)
		{
			CopyTo(array, index);
		}

		/// <summary>
		/// Copies the settings in the ConfigurationSettingCollection to an array.
		/// </summary>
		/// <param name="array">The Array that is the destination.</param>
		/// <param name="index">The index in the desitination at which copying begins.</param>
		public void CopyTo(Array array, int index)
		{
			// Copies ConfigurationSetting objects, not key/value pairs, even when called through
			// the dictionary interface.
			m_settings.CopyTo(array, index);
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the ConfigurationSettingCollection.
		/// </summary>
		/// <returns>An object used for synchronization.</returns>
		object ICollection.SyncRoot
		{
			get { return SyncRoot; }
		}

		/// <summary>
		/// Gets an object that can be used to synchronize access to the ConfigurationSettingCollection.
		/// </summary>
		/// <returns>An object used for synchronization.</returns>
		public object SyncRoot
		{
			get { return m_settings.SyncRoot; }
		}
		#endregion

		#region IEnumerable implementation
		/// <summary>
		/// Returns an IEnumerator that can iterate through the ConfigurationSettingCollection. 
		/// </summary>
		/// <returns>An IEnumerator for the ConfigurationSettingCollection. </returns>
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion
	}
}
