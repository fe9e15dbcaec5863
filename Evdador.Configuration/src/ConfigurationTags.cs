namespace Evdador.Configuration
{
	/// <summary>
	/// Provides xml tags for configuration files.
	/// <remarks>
	/// By providing this data structure, it allows the configuration
	/// facility to grow structurally without breaking existing code that
	/// is utilizing this packge.  It provides a comprehensive guide to
	/// the structure of the configuration files too.
	/// </remarks>
	/// </summary>
	public sealed class ConfigurationTags
	{
		/// <summary>
		/// The loader compares element names case-sensitively against these tags, so changing them
		/// breaks reading files already saved.
		/// </summary>
		public const string Configuration = "configuration";
		/// <summary>
		/// Used to identify the ConfigurationTags.Section element of a configuration file.
		/// </summary>
		public const string Section = "section";
		/// <summary>
		/// Used to identify the ConfigurationTags.Setting element of a configuration file.
		/// </summary>
		public const string Setting = "setting";
	}
}
