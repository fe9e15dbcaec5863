/*
 * Reads an XML configuration file, optionally decrypted with a password, into one application
 * section plus a list of custom sections, and writes them back in the same form. Open loads the
 * file into an XmlDocument and walks it through a chain of node loaders (document, configuration,
 * section, setting) that share m_currentLoadSection and m_firstSetting. If the first setting read
 * is ConfigurationDirectory, the application settings are cleared and the same file name is read
 * from that directory instead. Save writes all sections to that redirected path. When the
 * redirected directory differs from the local file's directory, Save also leaves a small local
 * file holding only the redirect setting.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Collections;
using System.Security.Cryptography;

namespace Evdador.Configuration
{
	/// <summary>
	/// Serves as the container for configuration settings on a per-application basis.
	/// </summary>
	public sealed class ApplicationConfiguration
	{
		/// <summary>
		/// True until the first setting of a load has been handled, and only Reset sets it back;
		/// after one load, a later Open on the same instance treats ConfigurationDirectory as a
		/// plain setting.
		/// </summary>
		private bool m_firstSetting = true;
		/// <summary>
		/// Name of the setting that redirects loading to another directory; Save removes it from
		/// the full file and writes it alone into the local file.
		/// </summary>
		private const string ConfigurationDirectory = "ConfigurationDirectory";

		private string m_configFilePath;
		private string m_remoteConfigDirectory;

		private ApplicationConfigurationSection m_appSection = new ApplicationConfigurationSection();
		private ConfigurationSectionCollection m_customSections = new ConfigurationSectionCollection();

		/// <summary>
		/// Section that setting elements are added to while parsing; LoadConfigurationChildNode
		/// sets it before it walks a section's children.
		/// </summary>
		private ConfigurationSection m_currentLoadSection;

		private bool m_encrypted;
		private string m_encryptionPassword;

		/// <summary>
		/// Path to config file to load.
		/// </summary>
		public string ConfigFilePath
		{
			get { return m_configFilePath; }
			set { m_configFilePath = value; }
		}

		/// <summary>
		/// Path to config file to user found in alternate location.
		/// </summary>
		public string RemoteConfigDirectory
		{
			get { return m_remoteConfigDirectory; }
			set 
			{ 
				if (value == null)
				{
					m_remoteConfigDirectory = null;
				}
				else
				{
					// A value that is not an existing directory is taken as a file path and
					// reduced to its parent, so "C:\cfg\app.exe.config" stores "C:\cfg" when that
					// folder exists; a root path with no parent is kept as given, and the result
					// must exist or DirectoryNotFoundException is thrown.
					string dir = value;
					if (!Directory.Exists(value))
					{
						dir = Path.GetDirectoryName(value);
						if (dir == null)
							dir = value;
					}
			
					if (!Directory.Exists(dir))
						throw new DirectoryNotFoundException();

					m_remoteConfigDirectory = dir;
				}
			}
		}

		/// <summary>
		/// Determines if all sections in the configuration file are in the same directory.
		/// </summary>
		public bool IsSingleFileConfiguration
		{
			get { return GetIsSingleFileConfiguration(m_configFilePath, m_remoteConfigDirectory); }
		}

		/// <summary>
		/// The main section where general configuration settings are stored.
		/// </summary>
		public ApplicationConfigurationSection ApplicationSection
		{
			get { return m_appSection; }
		}

		/// <summary>
		/// Container that holds all sections not defined as the application or user sections.
		/// </summary>
		public ConfigurationSectionCollection CustomSections
		{
			get { return m_customSections; }
		}

		/// <summary>
		/// Determines if settings in the configuration file are to be loaded with encryption.
		/// </summary>
		public bool Encrypted
		{
			get { return m_encrypted; }
			set { m_encrypted = value; }
		}

		/// <summary>
		/// The key used for encryption.
		/// </summary>
		public string EncryptionPassword
		{
			get { return m_encryptionPassword; }
			set { m_encryptionPassword = value; }
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public ApplicationConfiguration()
		{
		}

		/// <summary>
		/// Paramterized constructor.
		/// </summary>
		public ApplicationConfiguration(string configFilePath) : this()
		{
			ConfigFilePath = configFilePath;
		}

		/// <summary>
		/// With either path missing there is no redirect, so the result is true; otherwise the
		/// config file's directory text is compared exactly and case-sensitively with the remote
		/// directory, with no path normalization, so "C:\app\app.exe.config" against "C:\app" gives
		/// true.
		/// </summary>
		private bool GetIsSingleFileConfiguration(string configFilePath, string remoteConfigDirectory)
		{
			if (configFilePath == null || remoteConfigDirectory == null)
				return true;

			string configFileDir = Path.GetDirectoryName(configFilePath);
			return (String.Compare(configFileDir, remoteConfigDirectory) == 0);
		}

		private string GetRemoteConfigPath()
		{
			return GetRemoteConfigPath(m_configFilePath, m_remoteConfigDirectory);
		}

		/// <summary>
		/// Builds the path where the full settings live by placing the config file name in the
		/// remote directory, e.g. "C:\app\app.exe.config" with "D:\shared" gives
		/// "D:\shared\app.exe.config"; with no remote directory the result is the config path
		/// itself, and with no config path it is null.
		/// </summary>
		private string GetRemoteConfigPath(string configFilePath, string remoteConfigDirectory)
		{
			if (configFilePath == null)
				return null;

			if (remoteConfigDirectory == null)
				return configFilePath;

			return Path.Combine(
				remoteConfigDirectory,
				Path.GetFileName(configFilePath));
		}

		/// <summary>
		/// Returns a readable stream that the caller must close; when decryption applies, the whole
		/// file is decrypted into memory and the file handle is closed before returning.
		/// </summary>
		private Stream OpenFileStream(string path)
		{
			if (path == null)
				throw new ArgumentNullException("path");
			if (!File.Exists(path))
				throw new FileNotFoundException(null, path);

			Stream strm = null;

			// Encryption is used only when the flag is set and the password is non-empty;
			// SaveFileStream applies the same test, so a file written with given settings is read
			// back with them.
			if (Encrypted == true && !string.IsNullOrEmpty(EncryptionPassword))
			{
				FileStream fileStrm = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
				strm = new MemoryStream();
				try
				{
					Cryptography.Decrypt(fileStrm, strm, EncryptionPassword);
				}
				finally
				{
					fileStrm.Close();
				}
			}
			else
			{
				strm = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			}
			return strm;
		}

		#region Stream Helpers
		private static string ConvertStreamToString(Stream stream)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (stream.CanRead == false)
				throw new ArgumentException();

			byte[] chunk = new byte[1024];
			int length = 0;
			long origPos = stream.Position;
			stream.Position = 0;

			StringBuilder builder = new StringBuilder();

			do
			{
				length = stream.Read(chunk, 0, 1024);

				if (length > 0)
				{
					builder.Append(ASCIIEncoding.ASCII.GetString(chunk, 0, length));
				}
			} while (length != 0);

			stream.Position = origPos;
			return builder.ToString();
		}

		/// <summary>
		/// Loads the parsed XML into the given document and closes the stream even when parsing
		/// throws.
		/// </summary>
		private void LoadXmlDocument(ref XmlDocument xmlDocument, string path)
		{
			Stream fileStream = OpenFileStream(path);
			try
			{
				xmlDocument.Load(fileStream);
			}
			finally
			{
				fileStream.Close();
			}
		}

		/// <summary>
		/// FileMode.Create replaces any existing file at path; the data is either copied as is or
		/// passed through Cryptography.Encrypt, matching the choice OpenFileStream makes on
		/// reading.
		/// </summary>
		private void SaveFileStream(Stream stream, string path)
		{
			if (stream == null)
				throw new ArgumentNullException("stream");
			if (string.IsNullOrEmpty(path))
				throw new ArgumentNullException("path");

			if (Encrypted == false || string.IsNullOrEmpty(EncryptionPassword))
			{
				FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
				try
				{
					CopyStreamToStream(stream, fileStream);
				}
				finally
				{
					fileStream.Close();
				}
			}
			else
			{
				FileStream fileStrm = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None);
				try
				{
					Cryptography.Encrypt(stream, fileStrm, EncryptionPassword);
				}
				finally
				{
					fileStrm.Close();
				}
			}
		}

		private void CopyStreamToStream(Stream input, Stream output)
		{
			CopyStreamToStream(input, 0, output);
		}

		/// <summary>
		/// Copies input byte by byte from inputPosition to its end, then moves input back to the
		/// position it had on entry so the caller sees it unchanged; a start beyond the length
		/// throws ArgumentException.
		/// </summary>
		private void CopyStreamToStream(Stream input, long inputPosition, Stream output)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			if (output == null)
				throw new ArgumentNullException("output");
			if (input.CanRead == false)
				throw new ArgumentException();
			if (output.CanWrite == false)
				throw new ArgumentException();
			if (inputPosition > input.Length)
				throw new ArgumentException();

			long origPos = input.Position;
			input.Position = inputPosition;
			
			int byteRead = 0;
			while ((byteRead = input.ReadByte()) != -1)
			{
				// ReadByte returns 0 to 255 for data and -1 only at the end, so the conversion
				// never overflows.
				output.WriteByte(Convert.ToByte(byteRead));
			}

			input.Position = origPos;
		}

		/// <summary>
		/// The document is serialized to memory and then handed to SaveFileStream, which writes it
		/// plain or encrypted; in the plain case the copy starts at offset 0, so the position Save
		/// leaves in the stream does not matter.
		/// </summary>
		private void SaveXmlDocument(ref XmlDocument xmlDocument, string path)
		{
			MemoryStream memoryStream = new MemoryStream();
			xmlDocument.Save(memoryStream);
			SaveFileStream(memoryStream, path);
			memoryStream.Close();
		}
		#endregion

		/// <summary>
		/// Opens the specified configuration file for reading.
		/// <exception cref="NullReferenceException">ConfigurationFilePath must be set prior to call.</exception>
		/// </summary> 
		public void Open()
		{
			if (m_configFilePath == null)
				throw new NullReferenceException();

			XmlDocument xmlDocument = new XmlDocument();
			// If configuration directory is specified, open specified file
			// using that directory.
			if (!string.IsNullOrEmpty(m_remoteConfigDirectory))
			{
				// Only the file name of the configured path is kept and joined to the remote
				// directory, so a set RemoteConfigDirectory makes Open read the redirected copy
				// directly without going through the local file.
				string fileName = Path.GetFileName(m_configFilePath);
				string remoteFilePath = Path.Combine(m_remoteConfigDirectory, fileName);
				LoadXmlDocument(ref xmlDocument, remoteFilePath);
			}
			else
			{
				LoadXmlDocument(ref xmlDocument, m_configFilePath);
			}
			
			// Parsing appends to the sections already in memory; the application settings are
			// cleared only when a redirect setting triggers Reset.
			LoadChildNodes(xmlDocument, new LoadNodeFunction(LoadDocumentChildNode));
		}

		/// <summary>
		/// Called during parsing after LoadSettingNode has stored the redirect directory; it parses
		/// the redirected file with the same loaders, so its settings land in the same sections.
		/// </summary>
		private void OpenRemoteConfig()
		{
			if (m_remoteConfigDirectory == null)
				throw new NullReferenceException();
			if (!Directory.Exists(m_remoteConfigDirectory))
				throw new DirectoryNotFoundException(m_remoteConfigDirectory);

			XmlDocument xmlDocument = new XmlDocument();
			string filePath = GetRemoteConfigPath();
			LoadXmlDocument(ref xmlDocument, filePath);
			LoadChildNodes(xmlDocument, new LoadNodeFunction(LoadDocumentChildNode));
		}

		/// <summary>
		/// Saves all modifications to the configuration file.
		/// </summary>
		public void Save()
		{
			Save(false);
		}

		/// <summary>
		/// Save all modifications to the configuration file.
		/// </summary>
		/// <param name="skipRemoteConfig">Specify true to skip writing the alternate configuration file, if there is one.</param>
		public void Save(bool skipRemoteConfig)
		{
			Save(m_configFilePath, m_remoteConfigDirectory, skipRemoteConfig);
		}

		/// <summary>
		/// Saves the configuration to the specified path.
		//  <param name="configFilePath">The path for the save to be performed to.</param>
		/// </summary>
		public void SaveAs(string configFilePath)
		{
			SaveAs(configFilePath, false);
		}

		/// <summary>
		/// Saves the configuration to the specified path.
		/// </summary>
		/// <param name="configFilePath"></param>
		/// <param name="skipRemoteConfig">Specify true to skip writing the alternate configuration file, if there is one.</param>
		public void SaveAs(string configFilePath, bool skipRemoteConfig)
		{
			// Keeps the current redirect folder, if there is one.
			SaveAs(configFilePath, m_remoteConfigDirectory, skipRemoteConfig);
		}

		/// <summary>
		/// Saves the configuration to the specified path.
		//  <param name="configFilePath">The path for the save to be performed to.</param>
		/// </summary>
		public void SaveAs(string configFilePath, string remoteConfigDirectory)
		{
			SaveAs(configFilePath, remoteConfigDirectory, false);
		}

		/// <summary>
		/// Saves the configruation to the specified path.
		/// </summary>
		/// <param name="configFilePath">The path for the save to be performed to.</param>
		/// <param name="skipRemoteConfig">Specify true to skip writing the alternate configuration file, if there is one.</param>
		/// <exception cref="ArgumentNullException">configFilePath may not be null.</exception>
		public void SaveAs(string configFilePath, string remoteConfigDirectory, bool skipRemoteConfig)
		{
			Save(configFilePath, remoteConfigDirectory, skipRemoteConfig);
		}

		private void Save(string configFilePath, string remoteConfigDirectory)
		{
			Save(configFilePath, remoteConfigDirectory, false);
		}

		/// <summary>
		/// All public Save and SaveAs overloads end here; the paths are used only for this write,
		/// and the stored ConfigFilePath and RemoteConfigDirectory stay unchanged.
		/// </summary>
		private void Save(string configFilePath, string remoteConfigDirectory, bool skipRemoteConfig)
		{
			if (configFilePath == null)
				throw new ArgumentNullException();

			// Target of the full write; for a single-file configuration this is the config path
			// itself, or the same file reached through its own directory.
			string filePath = GetRemoteConfigPath(configFilePath, remoteConfigDirectory);
			
			XmlDocument xmlDocument;
			XmlDeclaration xmlDeclaration;
			XmlComment xmlComment;
			XmlElement configurationElement;

			// Uses these arguments, so SaveAs with a different path follows the given redirect.
			bool isSingleFileConfiguration = GetIsSingleFileConfiguration(configFilePath, remoteConfigDirectory);

			// With skipRemoteConfig true the full file is not written and, if redirected, only the
			// local redirect file is rewritten.
			if (skipRemoteConfig == false)
			{
				// Assigning null through the indexer removes the setting, so the full file never
				// carries the redirect and loading it cannot redirect again.
				m_appSection.Settings[ConfigurationDirectory] = null;
			
				xmlDocument = new XmlDocument();
				xmlDeclaration = CreateXmlDeclaration(xmlDocument);
				xmlComment = CreateXmlComment(xmlDocument);
				configurationElement = CreateConfigurationXmlElement(xmlDocument);
				xmlDocument.AppendChild(xmlDeclaration);
				xmlDocument.AppendChild(xmlComment);
				xmlDocument.AppendChild(configurationElement);

				SaveXmlDocument(ref xmlDocument, filePath);

				if (isSingleFileConfiguration == false)
				{
					// The redirect setting is put back in memory after the write, now at the end
					// of the application settings; in the single-file case it stays removed.
					m_appSection.Settings[ConfigurationDirectory] = remoteConfigDirectory;
				}
			}
			
			// Example: config "C:\app\app.exe.config" with remote "D:\shared" writes everything to
			// "D:\shared\app.exe.config". Here it then writes to "C:\app\app.exe.config" a
			// configuration element holding one Application section with one
			// ConfigurationDirectory setting whose text is "D:\shared".
			if (isSingleFileConfiguration == false)
			{
				xmlDocument = new XmlDocument();
				xmlDeclaration = CreateXmlDeclaration(xmlDocument);
				xmlComment = CreateXmlComment(xmlDocument);
				configurationElement = xmlDocument.CreateElement(ConfigurationTags.Configuration);

				// The redirect is placed as the first setting of the file, which is the only
				// position where LoadSettingNode follows it.
				XmlElement configurationDirectorySection = xmlDocument.CreateElement(ConfigurationTags.Section);
				XmlAttribute configurationDirectorySectionName = xmlDocument.CreateAttribute(ConfigurationAttributes.Name);
				configurationDirectorySectionName.Value = m_appSection.Name;
				configurationDirectorySection.Attributes.Append(configurationDirectorySectionName);
				XmlElement configurationDirectorySetting = xmlDocument.CreateElement(ConfigurationTags.Setting);
				configurationDirectorySectionName = xmlDocument.CreateAttribute(ConfigurationAttributes.Name);
				configurationDirectorySectionName.Value = ConfigurationDirectory;
				configurationDirectorySetting.Attributes.Append(configurationDirectorySectionName);
				configurationDirectorySetting.InnerText = remoteConfigDirectory;
				configurationDirectorySection.AppendChild(configurationDirectorySetting);

				configurationElement.AppendChild(configurationDirectorySection);

				xmlDocument.AppendChild(xmlDeclaration);
				xmlDocument.AppendChild(xmlComment);
				xmlDocument.AppendChild(configurationElement);

				SaveXmlDocument(ref xmlDocument, configFilePath);
			}
		}

		#region Xml Creation Helpers
		private XmlDeclaration CreateXmlDeclaration(XmlDocument xmlDoc)
		{
			// Version 1.0 with no encoding or standalone attribute.
			return xmlDoc.CreateXmlDeclaration("1.0", null, null);
		}

		private XmlComment CreateXmlComment(XmlDocument xmlDoc)
		{
			return xmlDoc.CreateComment("DO NOT MODIFY THIS FILE!");
		}

		private XmlElement CreateConfigurationXmlElement(XmlDocument xmlDoc)
		{
			XmlElement configNode = xmlDoc.CreateElement(ConfigurationTags.Configuration);
			XmlElement[] sections = CreateSectionXmlElementArray(xmlDoc);
			foreach (XmlElement element in sections)
				configNode.AppendChild(element);

			return configNode;
		}

		private XmlElement[] CreateSectionXmlElementArray(XmlDocument xmlDoc)
		{
			// One slot more than the custom sections, for the application section at index 0; with
			// two custom sections the array holds Application, custom[0] and custom[1], so the
			// application section is always written first.
			XmlElement[] sections = new XmlElement[CustomSections.Count + 1];
			for (int i = 0; i < sections.Length; i++)
			{
				sections[i] = xmlDoc.CreateElement(ConfigurationTags.Section);
				XmlAttribute sectionName = xmlDoc.CreateAttribute(ConfigurationAttributes.Name);
				XmlElement[] settings;
				if (i == 0)
				{
					sectionName.Value = m_appSection.Name;
					settings = CreateSettingXmlElementArray(xmlDoc, m_appSection.Settings);
				}
				else
				{
					sectionName.Value = m_customSections[i-1].Name;
					settings = CreateSettingXmlElementArray(xmlDoc, m_customSections[i-1].Settings);
				}
				sections[i].Attributes.Append(sectionName);
				foreach (XmlElement element in settings)
					sections[i].AppendChild(element);
			}
			return sections;
		}

		private XmlElement[] CreateSettingXmlElementArray(XmlDocument xmlDoc, ConfigurationSettingCollection settings)
		{
			XmlElement[] elements = new XmlElement[settings.Count];
			for (int i = 0; i < settings.Count; i++)
			{
				XmlAttribute settingName = xmlDoc.CreateAttribute(ConfigurationAttributes.Name);
				settingName.Value = settings[i].Name;
				elements[i] = xmlDoc.CreateElement(ConfigurationTags.Setting);
				// Value is never null because the ConfigurationSetting setter turns null into an
				// empty string; InnerText escapes markup characters.
				elements[i].InnerText = settings[i].Value;
				elements[i].Attributes.Append(settingName);
			}
			return elements;
		}
		#endregion

		private void DeleteFiles(string configFilePath, string actualConfigPath)
		{
			if (File.Exists(configFilePath))
				File.Delete(configFilePath);
			if (File.Exists(actualConfigPath))
				File.Delete(actualConfigPath);
		}

		/// <summary>
		/// Clears all sections and sets the first setting flag to initial state.
		/// </summary>
		public void Reset()
		{
			// Only the application settings are cleared; custom sections and the stored paths are
			// kept.
			m_firstSetting = true;
			m_appSection.Settings.Clear();
		}

		private delegate bool LoadNodeFunction(XmlNode node);

		/// <summary>
		/// Calls loadNode on each child in document order and stops at the first false, returning
		/// false so the stop travels up through every loader level.
		/// </summary>
		private bool LoadChildNodes(XmlNode node, LoadNodeFunction loadNode)
		{
			IEnumerator enumerator = node.ChildNodes.GetEnumerator();
			while (enumerator.MoveNext())
			{
				if (loadNode((XmlNode)enumerator.Current) == false)
					return false;
			}
			return true;
		}

		private bool LoadDocumentChildNode(XmlNode node)
		{
			// Nodes other than the configuration element, such as the XML declaration and the
			// comment, fall through and are skipped.
			switch (node.Name)
			{
				case ConfigurationTags.Configuration:
					if (LoadChildNodes(node, new LoadNodeFunction(LoadConfigurationChildNode)) == false)
						return false;
					break;
			}
			return true;
		}

		private bool LoadConfigurationChildNode(XmlNode node)
		{
			switch (node.Name)
			{
				case ConfigurationTags.Section:
					XmlNode curXmlNode = null;
					IEnumerator enumerator = node.Attributes.GetEnumerator();
					while (enumerator.MoveNext())
					{
						curXmlNode = (XmlNode)enumerator.Current;
						if (curXmlNode.Name == ConfigurationAttributes.Name)
						{
							// The literal matches the name ApplicationConfigurationSection uses,
							// so the Application section fills m_appSection; any other name
							// creates and adds a new custom section.
							if (curXmlNode.Value == "Application")
							{
								m_currentLoadSection = m_appSection;
							}
							else
							{
								ConfigurationSection customSection = new ConfigurationSection(curXmlNode.Value);
								m_customSections.Add(customSection);
								m_currentLoadSection = customSection;
							}
							// A section's settings are read only when its name attribute is found;
							// a section without one contributes nothing.
							if (LoadChildNodes(node, new LoadNodeFunction(LoadSectionChildNode)) == false)
								return false;
						}
					}
					break;
			}

			return true;
		}

		private bool LoadSectionChildNode(XmlNode node)
		{
			switch (node.Name)
			{
				case ConfigurationTags.Setting:
					XmlNode curXmlNode = null;
					IEnumerator enumerator = node.Attributes.GetEnumerator();
					while (enumerator.MoveNext())
					{
						curXmlNode = (XmlNode)enumerator.Current;
						// A setting element without a name attribute is skipped, and other child
						// elements of a section are ignored.
						if (curXmlNode.Name == ConfigurationAttributes.Name)
						{
							if (LoadSettingNode(node, curXmlNode.Value, m_currentLoadSection) == false)
								return false;
						}
					}
					break;
			}
			return true;
		}

		private bool LoadSettingNode(XmlNode node, string name, ConfigurationSection section)
		{
			if (section == null)
				throw new ArgumentNullException("section");

			// moreSettings false ends parsing of the current file once a redirect has been
			// followed, so settings after it in the local file are never read.
			bool moreSettings = true;
			bool openRemoteConfig = false;
			// Only the first setting of a load can redirect; Reset here drops application settings
			// held from earlier and briefly sets m_firstSetting back to true.
			if (name == ConfigurationDirectory && m_firstSetting == true)
			{
				Reset();
				moreSettings = false;
				if (!Directory.Exists(node.InnerText))
					throw new DirectoryNotFoundException(node.InnerText);
				RemoteConfigDirectory = node.InnerText;
				openRemoteConfig = true;
			}
			// Cleared before OpenRemoteConfig runs, so a ConfigurationDirectory inside the
			// redirected file is stored as a plain setting and redirection cannot chain.
			m_firstSetting = false;
			ConfigurationSetting setting = new ConfigurationSetting(name, node.InnerText);
			// Add(ConfigurationSetting) appends without checking names, so a name repeated in the
			// file gives two entries and the string indexer returns the first.
			section.Settings.Add(setting);
			// The redirect setting itself is already in memory when the redirected file is read.
			if (openRemoteConfig)
				OpenRemoteConfig();
			return moreSettings;
		}
	}
}
