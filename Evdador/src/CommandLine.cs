using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Evdador
{

	/// <summary>
	/// Gives access to the command line paramaters of the currently executing application.
	/// </summary>
	public class CommandLine
	{

		#region Methods (3) 

		// Public Methods (3) 

		/// <summary>
		/// Checks wether a particular command line key/value has been passed to the application.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		public static bool CheckKeyExists(string key)
		{
			string str;
			return m_arguments.TryGetValue(key, out str);
		}

		/// <summary>
		/// Parses and stores the command line arguments.
		/// </summary>
		public static void Initialise(string[] arguments)
		{
			StringBuilder sb = new StringBuilder();
			m_arguments = new Dictionary<string, string>();
			bool first = false;
			foreach (string argument in arguments)
			{
				if (!first)
				{
					first = true;
					string fileCandidate = argument;
					if (File.Exists(fileCandidate))
					{
						m_filename = fileCandidate;
						continue;
					}
				}
				if (argument != "=")
				{
					int i = argument.IndexOf('=');
					if (i == -1)
					{
						if (argument.StartsWith("-"))
						{
							m_arguments[argument.Substring(1)] = "true";
						}
						else
						{
							m_arguments[argument] = "true";
						}
					}
					else
					{
						string key = argument.Substring(0, i);
						if (key.StartsWith("-"))
						{
							key = key.Substring(1);
						}
						string value = argument.Substring(i + 1);
						m_arguments[key] = value;
					}
				}

				string quote = "";
				if (argument.IndexOf(' ') != -1)
				{
					quote = @"""";
				}
				sb.AppendFormat(@"{0}{1}{2} ", quote, argument, quote);

            }
			m_commandLine = sb.ToString().TrimEnd(new char[0]);
			m_initialised = true;
		}

		/// <summary>
		/// Returns the value associated with the relevant encountered key.
		/// </summary>
		/// <param name="key"></param>
		/// <returns></returns>
		/// <exception cref="KeyNotFoundException"/>		
		public static string GetValue(string key)
		{
			string str = null;
			if (m_arguments.TryGetValue(key, out str))
			{
				if (str == null)
				{
					str = "";
				}
			}
			else
			{
				throw new KeyNotFoundException();
			}
			return str;
		}

		#endregion Methods 

		#region Properties (3) 

		/// <summary>
		/// Signifies wether the command line class has been initialised with the command line or not.
		/// </summary>
		public static bool Initialised
		{
			get { return m_initialised; }
		}

		/// <summary>
		/// Returns the filename that was launched from the command line
		/// </summary>
		public static string Filename
		{
			get { return m_filename; }
		}

		/// <summary>
		///  Returns the full original command line
		/// </summary>
		/// <exception cref="ApplicationException" />
		public static string Original
		{
			get
			{
				if (!Initialised)
				{
					throw new ApplicationException("The CommandLine class has not been initialised!");
				}
				return m_commandLine;
			}
		}

		#endregion Properties 

		#region Fields (4) 

		private static bool m_initialised = false;
		private static Dictionary<string, string> m_arguments = null;
		private static string m_commandLine = null;
		private static string m_filename = null;

		#endregion Fields 

	}
}
