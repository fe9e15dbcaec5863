namespace Evdador.Configuration
{
	/// <summary>
	/// Provides a generic storage class for a section in a configuration file or storage.
	/// <remarks>
	/// ConfigurationSection is the container for storing setting collections.  Since it
	/// is inherited by ApplicationConfigurationSection, the structure for section parsing must remain
	/// constant.  If a section needs different parsing orders, it must not use the basic
	/// ConfigurationSection class.
	/// </remarks>
	/// </summary>
	public class ConfigurationSection
	{
		private string m_name;
		/// <summary>
		/// This initializer is overwritten by both constructors, so it never survives construction.
		/// </summary>
		private ConfigurationSettingCollection m_settings = new ConfigurationSettingCollection();

		/// <summary>
		/// Gets or sets the name of the section.
		/// </summary>
		public virtual string Name
		{
			get { return m_name; }
			// The name is not validated, so null is accepted here.
			set { m_name = value; }
		}

		/// <summary>
		/// Gets or sets the settings of the section.
		/// </summary>
		public ConfigurationSettingCollection Settings
		{
			get { return m_settings; }
			// Accepts null. Code that later reads Settings would then fail with
			// NullReferenceException.
			set { m_settings = value; }
		}

		/// <summary>
		/// Constructor that sets Name.
		/// <remarks>
		/// Creates new Settings container.
		/// </remarks>
		/// </summary>
		public ConfigurationSection(string name)
		{
			m_name = name;
			m_settings = new ConfigurationSettingCollection();
		}

		/// <summary>
		/// Parameterized constructor, stores container for settings.
		/// </summary>
		public ConfigurationSection(string name, ConfigurationSettingCollection settings)
		{
			m_name = name;
			// Keeps the passed collection rather than a copy, so the caller and the section share
			// the same settings.
			m_settings = settings;
		}
	}
}
