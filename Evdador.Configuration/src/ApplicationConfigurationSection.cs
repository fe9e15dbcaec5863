namespace Evdador.Configuration
{
	/// <summary>
	/// Provides a storage class for the application configuration section.
	/// <remarks>
	/// Inherits from ConfigurationSection to easily portray the family 
	/// relationship between the two classes.  The implementation is
	/// somewhat tighter than ConfigurationSection.  (Using a constant
	/// instead of a variable for the section name.
	/// </remarks>
	/// </summary>
	public sealed class ApplicationConfigurationSection : ConfigurationSection
	{
		/// <summary>
		/// ApplicationConfiguration matches the literal "Application" when loading, so this value
		/// must stay the same as that one.
		/// </summary>
		private const string ApplicationSectionName = "Application";

		/// <summary>
		/// Default Constructor.
		/// <remarks>
		/// Since the name is constant, there is no need to allow users to
		/// create this class with empty constructor.
		/// </remarks>
		/// </summary>
		public ApplicationConfigurationSection() 
			: base(ApplicationSectionName)
		{

		}

		/// <summary>
		/// Parameterized constructor.
		/// <remarks>
		/// Allows for setting of the internal container.
		/// </remarks>
		/// </summary>
		public ApplicationConfigurationSection(ConfigurationSettingCollection settings)
			: base(ApplicationSectionName, settings)
		{

		}
	}
}
