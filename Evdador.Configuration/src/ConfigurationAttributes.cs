namespace Evdador.Configuration
{
	/// <summary>
	/// Provides xml attributes for configuration files.
	/// <remarks>
	/// By providing this data structure, it allows the configuration
	/// facility to grow structurally without breaking existing code that
	/// is utilizing this packge.  It provides a comprehensive guide to
	/// the structure of the configuration files too.
	/// </remarks>
	/// </summary>
	public sealed class ConfigurationAttributes
	{
		/// <summary>
		/// This is the attribute that names both sections and settings. Load matches it
		/// case-sensitively.
		/// </summary>
		public const string Name = "name";
	}
}
