using System;
using System.IO;

namespace Evdador.Configuration
{
	/// <summary>
	/// Provides easy access to configuration files throughout the service.
	/// </summary>
	public sealed class ConfigurationManager
	{
		/// <summary>
		/// Creates a configuration class that contains all of the configuration settings.
		/// </summary>
		/// <param name="applicationPath">The path to the exectuable.</param>
		/// <returns>An ApplicationConfiguration containing the configuration settings.</returns>
		public static ApplicationConfiguration OpenApplicationConfiguration(string applicationPath)
		{
			if (applicationPath == null)
				throw new ArgumentNullException(applicationPath);
			if (!File.Exists(applicationPath))
				throw new FileNotFoundException();

			// The file is expected next to the program, named like "app.exe.config".
			string configFilePath = applicationPath + ".config";
			ApplicationConfiguration config = new ApplicationConfiguration(configFilePath);
			// Opens straight away, so a missing config file throws FileNotFoundException here.
			config.Open();
			return config;
		}

		/// <summary>
		/// Creates a configuration class that contains the configuration settings
		/// for the user.
		/// </summary>
		/// <returns>A UserConfiguration.</returns>
		public static UserConfiguration OpenUserConfiguration()
		{
			// The stub loads nothing, so the returned object is always empty.
			UserConfiguration config = new UserConfiguration();
			config.Open();
			return config;
		}
	}
}
