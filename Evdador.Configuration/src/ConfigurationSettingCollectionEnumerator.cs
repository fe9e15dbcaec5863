using System;
using System.Collections;

namespace Evdador.Configuration
{
	/// <summary>
	/// Supports iteration through a ConfigurationSettingCollection.
	/// <remarks>
	/// Allows a ConfigurationSettingCollection to be used with a foreach
	/// statement, similarly to an IDictionaryEnumerator.  Since this 
	/// class is sealed, casts do not have to be used and type safe code is made
	/// less burdensome.
	/// </remarks>
	/// </summary>
	public sealed class ConfigurationSettingCollectionEnumerator : IDictionaryEnumerator
	{
		/// <summary>
		/// -1 means the enumerator sits before the first element, so Current is valid only after
		/// MoveNext has returned true.
		/// </summary>
		private int m_position = -1;
		/// <summary>
		/// Holds a reference to the live collection, not a copy, so changes show up while
		/// enumerating.
		/// </summary>
		private ConfigurationSettingCollection m_settings;

		/// <summary>
		/// Parameterized constructor.
		/// </summary>
		/// <param name="settings">The ConfigurationSettingCollection to iterate.</param>
		public ConfigurationSettingCollectionEnumerator(ConfigurationSettingCollection settings)
		{
			m_settings = settings;
		}

		#region IDictionaryEnumerator implementation
		/// <summary>
		/// Gets both the Key and Value of the current setting of the enumeration as an Object.
		/// </summary> 
		object IDictionaryEnumerator.Key
		{
			get { return Key; }
		}

		/// <summary>
		/// Gets both the Key and Value of the current setting of the enumeration.
		/// </summary> 
		public string Key
		{
			// The setting's name is used as the key, which matches the dictionary view of the
			// collection.
			get { return Current.Name; }
		}

		/// <summary>
		/// Gets both the value of the current setting of the enumeration as an Object.
		/// </summary> 
		object IDictionaryEnumerator.Value
		{
			get { return Value; }
		}

		/// <summary>
		/// Gets both the value of the current setting of the enumeration.
		/// </summary> 
		public string Value
		{
			// Never null, because ConfigurationSetting turns a null value into an empty string.
			get { return Current.Value; }
		}

		/// <summary>
		/// Gets both the Key and value of the current setting of the enumeration.
		/// </summary> 
		DictionaryEntry IDictionaryEnumerator.Entry
		{
			// Pairs the name with the value string, not with the setting object.
			get { return new DictionaryEntry(Key, Value); }
		}

		/// <summary>
		/// Gets both the Key and value of the current setting of the enumeration.
		/// </summary> 
		public ConfigurationSetting Entry
		{
			get { return Current; }
		}
		#endregion

		#region IEnumerator implementation
		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		void IEnumerator.Reset()
		{
			Reset();
		}

		/// <summary>
		/// Sets the enumerator to its initial position, which is before the first element in the collection.
		/// </summary>
		public void Reset()
		{
			m_position = -1;
		}

		/// <summary>
		/// Gets the current item in the enumeration.
		/// </summary>
		object IEnumerator.Current
		{
			get { return Current; }
		}

		/// <summary>
		/// Gets the current item in the enumeration.
		/// </summary>
		public ConfigurationSetting Current
		{
			// Reading Current before MoveNext, or after it has returned false, indexes out of
			// range and throws.
			get { return m_settings[m_position]; }
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection.
		/// </summary>
		/// <returns>True if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
		bool IEnumerator.MoveNext()
		{
			return MoveNext();
		}

		/// <summary>
		/// Advances the enumerator to the next element of the collection.
		/// </summary>
		/// <returns>True if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
		public bool MoveNext()
		{
			// Stops at Count - 1, so once the end is reached further calls keep returning false
			// and the position no longer changes.
			if (m_position < m_settings.Count - 1)
			{
				m_position++;
				return true;
			}
			else
			{
				return false;
			}
		}
		#endregion
	}
}
