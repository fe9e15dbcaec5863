/*
 * Exception types for configuration failures: a base that carries only a message, and subclasses
 * that also keep the file or directory not found, the file a permission failure concerns, or the
 * setting that is missing.
 */
using System;

namespace Evdador.Podium.Config.Interface
{
	public class ConfigInterfaceException : Exception
	{
		public ConfigInterfaceException(string message) : base(message)
		{
		}

	}

	public class ConfigFileNotFoundException : ConfigInterfaceException
	{
		private string m_filename;

		public ConfigFileNotFoundException(string message, string filename)
			: base(message)
		{
			m_filename = filename;
		}

		public string Filename
		{
			get { return m_filename; }
		}
	}

	public class ConfigDirectoryNotFoundException : ConfigInterfaceException
	{
		private string m_directory;

		public ConfigDirectoryNotFoundException(string message, string directory)
			: base(message)
		{
			m_directory = directory;
		}

		public string Directory
		{
			get { return m_directory; }
		}
	}

	public class ConfigPermissionException : ConfigInterfaceException
	{
		private string m_filename;

		public ConfigPermissionException(string message, string filename)
			: base(message)
		{
			m_filename = filename;
		}

		/// <summary>
		/// Leaves Filename null, so callers reading it must allow for no file name.
		/// </summary>
		public ConfigPermissionException(string message)
			: base(message)
		{
		}

		public string Filename
		{
			get { return m_filename; }
		}
	}

	/// <summary>
	/// Derives from Exception directly rather than ConfigInterfaceException, so a catch for the
	/// base type does not catch it.
	/// </summary>
	public class MissingSettingException : Exception
	{
		private MissingSetting m_missingSetting;

		public MissingSettingException(MissingSetting missingSetting, string message)
			: base(message)
		{
			m_missingSetting = missingSetting;
		}

		public MissingSetting MissingSetting
		{
			get { return m_missingSetting; }
		}

	}
}
