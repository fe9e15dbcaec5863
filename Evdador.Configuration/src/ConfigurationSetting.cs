using System;

namespace Evdador.Configuration
{
	/// <summary>
	/// Provides a generic storage class for a name/value pair.
	/// <remarks>
	/// Similar to the configuration file structure.  A setting is a name/value pair.
	/// The name identifies the setting and the value provides the data.
	/// </remarks>
	/// </summary>
	public sealed class ConfigurationSetting
	{
		private string m_name;
		private string m_value;

		/// <summary>
		/// Gets or sets the name of the setting.
		/// <exception cref="ArgumentNullException">The Name may not be null.</exception>
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set
			{
				// Name can never be null, so key lookups on Name never meet a null.
				if (value == null)
					throw new ArgumentNullException();
				m_name = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the setting.
		/// </summary>
		public string Value
		{
			get { return m_value; }
			set
			{
				m_value = value;
				// Null is stored as an empty string, so Value never returns null.
				if (m_value == null)
					m_value = "";
			}
		}

		/// <summary>
		/// Paramterized constructor that sets Name and Value.
		/// </summary>
		public ConfigurationSetting(string name, string value)
		{
			// Set through the properties so that both checks above also apply when constructing.
			Name = name;
			Value = value;
		}
	}
}
