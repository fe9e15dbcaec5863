using System;
using System.Collections;

namespace Evdador.Configuration
{
	/// <summary>
	/// Supports iteration through a ConfigurationSectionCollection.
	/// <remarks>
	/// Allows a ConfigurationSectionCollection to be used with a foreach
	/// statement, similarly to an IDictionaryEnumerator.  Since this 
	/// class is sealed, casts do not have to be used and type safe code is made
	/// less burdensome.
	/// </remarks>
	/// </summary>
	public sealed class ConfigurationSectionCollectionEnumerator : IDictionaryEnumerator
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
		private ConfigurationSectionCollection m_sections;

		/// <summary>
		/// Parameterized constructor.
		/// </summary>
		/// <param name="sections">The ConfigurationSectionCollection to iterate.</param>
		public ConfigurationSectionCollectionEnumerator(ConfigurationSectionCollection sections)
		{
			m_sections = sections;
		}

		#region IDictionaryEnumerator implementation
		/// <summary>
		/// Gets both the Key and Value of the current ConfigurationSection of the enumeration as an Object.
		/// </summary> 
		object IDictionaryEnumerator.Key
		{
			get { return Key; }
		}

		/// <summary>
		/// Gets both the Key and Value of the current ConfigurationSection of the enumeration.
		/// </summary> 
		public string Key
		{
			// The key is the section name, which matches the dictionary view of the sections.
			get { return Current.Name; }
		}

		/// <summary>
		/// Gets both the value of the current ConfigurationSection of the enumeration as an Object.
		/// </summary> 
		object IDictionaryEnumerator.Value
		{
			get { return Value; }
		}

		/// <summary>
		/// Gets both the value of the current ConfigurationSection of the enumeration.
		/// </summary> 
		public ConfigurationSettingCollection Value
		{
			// Returns the section's live settings collection, so changes to it change the section.
			get { return Current.Settings; }
		}

		/// <summary>
		/// Gets both the Key and value of the current ConfigurationSection of the enumeration.
		/// </summary> 
		DictionaryEntry IDictionaryEnumerator.Entry
		{
			// Pairs the section name with its settings collection, not with the section object.
			get { return new DictionaryEntry(Key, Value); }
		}

		/// <summary>
		/// Gets both the Key and value of the current ConfigurationSection of the enumeration.
		/// </summary> 
		public ConfigurationSection Entry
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
		public ConfigurationSection Current
		{
			// Reading Current before MoveNext, or after it has returned false, indexes out of
			// range and throws.
			get { return m_sections[m_position]; }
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
			if (m_position < m_sections.Count - 1)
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
