/*
 * Holds the process-wide podcast publishing settings (FTP server, credentials, folders, web
 * address, password checks), loads and saves them through ApplicationConfiguration, and runs FTP
 * work against that server: listing published podcasts, deleting them and testing a connection.
 * Property setters raise SettingModified whenever a value really changes. LoadConfigurationFile,
 * SaveConfigurationFile and SetConfiguration clear it again once memory and the stored settings
 * agree. FTP operations are asynchronous: a callback is queued in m_callBackList, and the nested
 * FtpConnection forwards client events (login, listing, directory, file action, disconnect) back
 * to private handlers here, which pick the waiting callback by type and remove it once invoked. A
 * separate client, m_testClient, runs connection tests with its own handlers and reports through
 * m_testCallback.
 */
using System;
using System.IO;
using System.Net;
using System.Diagnostics;
using Microsoft.Win32;
using System.Security;
using System.Threading;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Collections.Generic;

using Evdador.Diagnostics;
using Evdador.Configuration;
using Evdador.Network;
using static Evdador.Network.FtpListParser;
using Evdador.Xml;
using Evdador.Xml.Rss;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Config.Interface
{
	/// <summary>
	/// Singleton: the constructor is private and GetInstance and Instance hand out one shared
	/// object, so every caller reads and changes the same settings and drives the same FTP
	/// connection.
	/// </summary>
	public class PodcastConfiguration
	{
		#region Event Handlers
		/// <summary>
		/// Raised for each successfully deleted feed file, each failed file deletion, a feed that
		/// cannot be loaded, and at the end of a deletion session; the last DeletePodcastEventArgs
		/// argument is true only for the end-of-session notices sent from the disconnect handler.
		/// </summary>
		public event Evdador.Podium.Config.Interface.DeletePodcastEventHandler PodcastDeletionStatus;
		#endregion
		#region Private Data Fields
		private const string ConfigurationFilename = "podium.config";
		/// <summary>
		/// Registry path under HKEY_LOCAL_MACHINE holding recently used configuration directories
		/// as values named "File 0", "File 1" and so on, newest first; AddRecentFilesEntry
		/// maintains it and GetConfigurationFileList reads it.
		/// </summary>
		private const string ConfigurationFilesMru = @"SOFTWARE\Evdador\Podium\Configuration\MRU";
		/// <summary>
		/// The same value is passed by OpenApplicationConfiguration and
		/// SaveApplicationConfiguration, so opening and saving must agree on it.
		/// </summary>
		private const string ConfigurationEncryptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
		/// <summary>
		/// 1024 × 1024 bytes.
		/// </summary>
		public const int OneMebibyte = 1048576;
		/// <summary>
		/// Name of the feed file looked for in each podcast folder; listing and deletion also
		/// accept "PodcastRssFeed.xml" as a second name.
		/// </summary>
		public const string RssFeedFileName = "rss.xml";
		/// <summary>
		/// WebAddressValid and WebDistributionSettingsSpecified treat these exact default values as
		/// not configured.
		/// </summary>
		public const string DefaultWebAddress = "http://www.example.com/";
		public const string DefaultFtpAddress = "ftp.example.com";
		/// <summary>
		/// Standard FTP control port, also used when the stored port cannot be parsed.
		/// </summary>
		public const int DefaultFtpPort = 21;

		private string m_ftpAddress = DefaultFtpAddress;
		private int m_port = DefaultFtpPort;
		private bool m_AccessDenied = false;
		private bool m_anonymousUser = false;
		private string m_username = null;
		private string m_ftpPassword;
		private string m_rootDirectory = null;
		private string m_podcastFolder = null;
		private string m_webAddress = DefaultWebAddress;
		private bool m_passwordChecking = true;
		/// <summary>
		/// The default application password comes from the string resources; CheckPassword compares
		/// against it until a loaded configuration supplies another.
		/// </summary>
		private String m_password = Sr.GetString("DefaultPassword");
		private bool m_publishPasswordChecking = true;
		/// <summary>
		/// Set by OpenApplicationConfiguration; true means the file was opened in encrypted form,
		/// and Decrypt then returns stored values unchanged.
		/// </summary>
		private bool m_encryptedConfiguration = false;
		private string m_configFileLocation;
		private string m_copyright;
		private string m_link;
		private string m_localConfigurationFolderPath;
		/// <summary>
		/// Null means there is no separate configuration folder; otherwise it holds that folder,
		/// always ending with a directory separator.
		/// </summary>
		private string m_remoteConfigurationFolderPath = null;
		private bool m_settingModified = false;
		/// <summary>
		/// Podcasts found by the current listing; cleared when the first reply of a listing arrives
		/// and handed to the List callback as an enumerator once every folder has been checked.
		/// </summary>
		private List<Evdador.Podium.Config.Interface.PodcastDetails> m_publishedPodcast = new List<Evdador.Podium.Config.Interface.PodcastDetails>();
		private ApplicationConfiguration m_appConfig = null;
		/// <summary>
		/// Subdirectories of the podcast folder still waiting to be inspected during a listing;
		/// ftpClient_ListReceived takes them one at a time from the front.
		/// </summary>
		private List<FtpFileInfo> m_PodcastFolderList = new List<FtpFileInfo>();
		private FtpFileInfo m_podcastFileInfo = null;
		/// <summary>
		/// Name of the folder whose LIST request is in flight, used to label the PodcastDetails
		/// added when its feed file is seen.
		/// </summary>
		private string m_podcastFolderName;
		/// <summary>
		/// False until the first LIST reply of a listing has been read; tells
		/// ftpClient_ListReceived whether a reply is the folder list or the contents of one folder.
		/// </summary>
		private bool m_receivedPodcastFolderList = false;
		/// <summary>
		/// True from the point DeleteWebPodcast starts collecting files until a disconnect ends the
		/// session; drives Busy and tells the disconnect handler to report a deletion result.
		/// </summary>
		private bool m_deletingPodcasts = false;
		/// <summary>
		/// Directories in which a feed file was found; appended to during listings.
		/// </summary>
		private List<string> m_podcastDirectoryList = new List<string>();
		/// <summary>
		/// Pending callbacks tagged with a CallBackFunctionType; entries are added before an FTP
		/// operation starts and removed when the matching event is reported.
		/// </summary>
		private CallBackList m_callBackList = new CallBackList();
		private FtpConnection m_ftpConnection;
		private static PodcastConfiguration m_instance = null;
		/// <summary>
		/// Created on first use by the Lock property.
		/// </summary>
		private static object m_lock = null;
		/// <summary>
		/// Starts true; LoadConfigurationFile sets it false when the file is missing, unreadable or
		/// its folder is gone.
		/// </summary>
		private bool m_configFileLoaded = true;
		#endregion
		/// <summary>
		/// Private so that instances come only from GetInstance; the FtpConnection keeps a
		/// back-reference so it can report client events to this object.
		/// </summary>
		private PodcastConfiguration()
		{
			m_ftpConnection = new FtpConnection(this);
		}

		#region Properties
		private bool EncryptedConfiguration
		{
			get { return m_encryptedConfiguration; }
			set { m_encryptedConfiguration = value; }
		}

		/// <summary>
		/// Result flag of the last LoadConfigurationFile call, separate from IsConfigFileLoaded.
		/// </summary>
		public bool ConfigFileLoaded
		{
			get { return m_configFileLoaded; }
			set { m_configFileLoaded = value; }
		}

		/// <summary>
		/// Gets the unique podcast settings instance.
		/// </summary>
		public static PodcastConfiguration Instance
		{
			get
			{
				return GetInstance();
			}
		}

		/// <summary>
		/// Interlocked.CompareExchange stores newLock only if m_lock is still null, so when two
		/// threads race here both return the single object that won; ftpClient_ListReceived locks
		/// on it.
		/// </summary>
		protected static object Lock
		{
			get
			{
				if (m_lock == null)
				{
					object newLock = new object();
					Interlocked.CompareExchange(ref m_lock, newLock, null);
				}
				return m_lock;
			}
		}

		/// <summary>
		/// Gets or sets the FTP Address
		/// </summary>
		public string FtpAddress
		{
			get { return m_ftpAddress; }
			set
			{
				// A change is recorded only when the value really differs: null or empty to
				// non-empty, the reverse, or a CompareTo mismatch. Example: stored "a" and new "a"
				// fail all three tests, so SettingModified is untouched; stored null and new "a"
				// pass the second. The same test guards the other string setters.
				if ((!string.IsNullOrEmpty(m_ftpAddress) && string.IsNullOrEmpty(value))
					|| (string.IsNullOrEmpty(m_ftpAddress) && !string.IsNullOrEmpty(value))
					|| (m_ftpAddress != null && m_ftpAddress.CompareTo(value) != 0))
				{
					SettingModified = true;
					m_ftpAddress = value;
				}
			}
		}
		/// <summary>
		/// Get or Sets the Port
		/// </summary>
		public int Port
		{
			get { return m_port; }
			set
			{
				// Assigning the current number leaves SettingModified untouched.
				if (m_port != value)
				{
					SettingModified = true;
					m_port = value;
				}
			}
		}
		/// <summary>
		/// Get or Sets whether or not we are connecting as an anonymous user.
		/// </summary>
		public bool AnonymousUser
		{
			get { return m_anonymousUser; }
			set
			{
				// Only a real switch of the flag marks the settings modified.
				if (m_anonymousUser != value)
				{
					SettingModified = true;
					m_anonymousUser = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the username
		/// </summary>
		public string FtpUsername
		{
			get { return m_username; }
			set
			{
				if ((string.IsNullOrEmpty(m_username) && !string.IsNullOrEmpty(value))
					|| (!string.IsNullOrEmpty(m_username) && string.IsNullOrEmpty(value))
					|| (m_username != null && m_username.CompareTo(value) != 0))
				{
					SettingModified = true;
					m_username = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the password
		/// </summary>
		public string FtpPassword
		{
			get { return m_ftpPassword; }
			set
			{
				if ((string.IsNullOrEmpty(m_ftpPassword) && !string.IsNullOrEmpty(value))
					|| (!string.IsNullOrEmpty(m_ftpPassword) && string.IsNullOrEmpty(value))
					|| (m_ftpPassword != null && m_ftpPassword.CompareTo(value) != 0))
				{
					SettingModified = true;
					m_ftpPassword = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the server path
		/// </summary>
		public string RootDirectory
		{
			get { return m_rootDirectory; }
			set
			{
				if ((string.IsNullOrEmpty(m_rootDirectory) && !string.IsNullOrEmpty(value))
					|| (!string.IsNullOrEmpty(m_rootDirectory) && string.IsNullOrEmpty(value))
					|| (m_rootDirectory != null && m_rootDirectory.CompareTo(value) != 0))
				{
					// The trailing slash is added after the change test, so assigning "pub" while
					// "pub/" is stored still counts as a change and stores "pub/" again.
					if (value != null && !value.EndsWith("/"))
					{
						value += "/";
					}
					SettingModified = true;
					m_rootDirectory = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the webAddress.
		/// </summary>
		public string WebAddress
		{
			get { return m_webAddress; }
			set
			{
				if ((string.IsNullOrEmpty(m_webAddress) && !string.IsNullOrEmpty(value))
					|| (!string.IsNullOrEmpty(m_webAddress) && string.IsNullOrEmpty(value))
					|| (m_webAddress != null && m_webAddress.CompareTo(value) != 0))
				{
					if (value != null && value != DefaultWebAddress && !value.EndsWith("/"))
					{
						value += "/";
					}
					SettingModified = true;
					m_webAddress = value;
				}
			}
		}
		/// <summary>
		/// Gets or sets the podcast folder.
		/// </summary>
		public string PodcastFolder
		{
			get { return m_podcastFolder; }
			set
			{
				if ((string.IsNullOrEmpty(m_podcastFolder) && !string.IsNullOrEmpty(value))
					|| (!string.IsNullOrEmpty(m_podcastFolder) && string.IsNullOrEmpty(value))
					|| (m_podcastFolder != null && m_podcastFolder.CompareTo(value) != 0))
				{
					// The trailing slash lets DeleteWebPodcast and ftpClient_ListReceived append a
					// folder name directly, as in "pod/" + "ep1" + "/".
					if (value != null && !value.EndsWith("/"))
					{
						value += "/";
					}
					SettingModified = true;
					m_podcastFolder = value;
				}
			}
		}

		/// <summary>
		/// Only a deletion session counts as busy; listings and connection tests do not set
		/// m_deletingPodcasts.
		/// </summary>
		public bool Busy
		{
			get
			{
				return m_deletingPodcasts;
			}
		}
		public string BusyReason
		{
			get
			{
				if (m_deletingPodcasts)
				{
					return "Deleting podcasts.";
				}
				return "Not busy!";
			}
		}

		public bool PasswordChecking
		{
			get { return m_passwordChecking; }
			set
			{
				if (m_passwordChecking != value)
				{
					SettingModified = true;
					m_passwordChecking = value;
				}
			}
		}

		public bool PublishPasswordChecking
		{
			get { return m_publishPasswordChecking; }
			set
			{
				if (m_publishPasswordChecking != value)
				{
					SettingModified = true;
					m_publishPasswordChecking = value;
				}
			}
		}


		/// <summary>
		/// Application password compared by CheckPassword and saved only while a password check is
		/// on; it is separate from FtpPassword.
		/// </summary>
		public string Password
		{
			get { return m_password; }
			set
			{
				if ((!string.IsNullOrEmpty(m_password) && string.IsNullOrEmpty(value))
					|| (string.IsNullOrEmpty(m_password) && !string.IsNullOrEmpty(value))
					|| (m_password != null && m_password.CompareTo(value) != 0))
				{
					SettingModified = true;
					m_password = value;
				}
			}
		}
		public string ConfigFileLocation
		{
			get { return m_configFileLocation; }
			set
			{
				if ((!string.IsNullOrEmpty(m_configFileLocation) && string.IsNullOrEmpty(value))
					|| (string.IsNullOrEmpty(m_configFileLocation) && !string.IsNullOrEmpty(value))
					|| (m_configFileLocation != null && m_configFileLocation.CompareTo(value) != 0))
				{
					SettingModified = true;
					m_configFileLocation = value;
				}
			}
		}
		public string Copyright
		{
			get { return m_copyright; }
			set
			{
				if ((!string.IsNullOrEmpty(m_copyright) && string.IsNullOrEmpty(value))
					|| (string.IsNullOrEmpty(m_copyright) && !string.IsNullOrEmpty(value))
					|| (m_copyright != null && m_copyright.CompareTo(value) != 0))
				{
					SettingModified = true;
					m_copyright = value;
				}
			}
		}
		public string Link
		{
			get { return m_link; }
			set
			{
				if ((!string.IsNullOrEmpty(m_link) && string.IsNullOrEmpty(value))
					|| (string.IsNullOrEmpty(m_link) && !string.IsNullOrEmpty(value))
					|| (m_link != null && m_link.CompareTo(value) != 0))
				{
					SettingModified = true;
					m_link = value;
				}
			}
		}
		/// <summary>
		/// Set by every property setter on a real change and cleared after a load, a save or
		/// SetConfiguration, so it tells whether memory holds values not yet written.
		/// </summary>
		public bool SettingModified
		{
			get { return m_settingModified; }
			set { m_settingModified = value; }
		}
		/// <summary>
		/// Depends only on ConfigFileLocation being non-empty, not on the ConfigFileLoaded flag.
		/// </summary>
		public bool IsConfigFileLoaded
		{
			get { return !string.IsNullOrEmpty(ConfigFileLocation); }
		}
		#endregion
		#region Find Directories
		/// <summary>
		/// Computes the common configuration folder once and caches it in
		/// m_localConfigurationFolderPath, so later calls skip the directory checks in
		/// GetCommonConfigDir.
		/// </summary>
		private String FindLocalConfigurationDir()
		{
			if (string.IsNullOrEmpty(m_localConfigurationFolderPath))
			{
				m_localConfigurationFolderPath = GetCommonConfigDir();
			}
			else if (string.IsNullOrEmpty(m_localConfigurationFolderPath) && File.Exists(ConfigurationFilename))
			{
				m_localConfigurationFolderPath = System.Windows.Forms.Application.StartupPath;
			}
			return m_localConfigurationFolderPath;
		}

		private string RemoteConfigurationDir
		{
			get { return m_remoteConfigurationFolderPath; }
			// The setter appends the platform separator, so "D:\share" is stored as "D:\share\";
			// null is stored unchanged and means no separate folder.
			set
			{
				if (value != null)
				{
					String separator = new String(Path.DirectorySeparatorChar, 1);
					if (!value.EndsWith(separator))
					{
						value += Path.DirectorySeparatorChar;
					}
				}
				m_remoteConfigurationFolderPath = value;
			}
		}
		#endregion
		#region Get Directories and Files
		/// <summary>
		/// The separate configuration folder wins when set; otherwise the local common folder is
		/// used.
		/// </summary>
		public string GetConfigFileDirectory()
		{
			if (string.IsNullOrEmpty(RemoteConfigurationDir))
			{
				return FindLocalConfigurationDir();
			}
			return RemoteConfigurationDir;
		}

		private string GetConfigFileName(String directory)
		{
			String filename = Path.Combine(directory, ConfigurationFilename);
			return filename;
		}

		/// <summary>
		/// Returns the full local path of podium.config, or null only if the local folder lookup
		/// gives null.
		/// </summary>
		public string GetLocalConfigurationFileName()
		{
			String directory = FindLocalConfigurationDir();
			if (directory != null)
			{
				String filename = Path.Combine(directory, ConfigurationFilename);
				return filename;
			}
			return null;
		}

		/// <summary>
		/// Null when no separate configuration folder is set.
		/// </summary>
		public string GetRemoteConfigurationFileName()
		{
			String directory = RemoteConfigurationDir;
			if (directory != null)
			{
				String filename = Path.Combine(directory, ConfigurationFilename);
				return filename;
			}
			return null;
		}

		/// <summary>
		/// Application.CommonAppDataPath ends in product and version folders; the two
		/// GetDirectoryName calls strip those, then "Podium" and "Configuration Files" are appended
		/// and created if absent. If either step yields null the startup folder is used instead.
		/// </summary>
		private string GetCommonConfigDir()
		{
			String commonDir = System.Windows.Forms.Application.CommonAppDataPath;
			commonDir = Path.GetDirectoryName(commonDir);
			if (commonDir != null)
			{
				commonDir = Path.GetDirectoryName(commonDir);
				if (commonDir != null)
				{
					commonDir = Path.Combine(commonDir, "Podium");
					if (!Directory.Exists(commonDir))
					{
						Directory.CreateDirectory(commonDir);
					}
					commonDir = Path.Combine(commonDir, "Configuration Files");
					if (!Directory.Exists(commonDir))
					{
						Directory.CreateDirectory(commonDir);
					}
				}
			}
			if (commonDir == null)
			{
				commonDir = System.Windows.Forms.Application.StartupPath;
			}
			return commonDir;
		}
		#endregion
		#region Load and Save Configuration Files
		/// <summary>
		/// Opens the configuration, copies every stored setting into the properties and returns
		/// true. Returns false, keeping current values, when the local file or folder is missing;
		/// throws ConfigPermissionException on access errors and the Config*NotFound exceptions
		/// when a separate file or folder is gone.
		/// </summary>
		public bool LoadConfigurationFile()
		{
			try
			{
				Trace.WriteLine("PodcastConfiguration::LoadConfigurationFile()", TraceLevel.Info);
				m_appConfig = new ApplicationConfiguration(GetLocalConfigurationFileName());
				// The separate folder chosen in this session, possibly null, is handed to the
				// configuration object before it opens.
				m_appConfig.RemoteConfigDirectory = RemoteConfigurationDir;
				OpenApplicationConfiguration();
				// When the configuration spans more than one file, the folder recorded there is
				// adopted only if none was chosen in this session.
				if (!m_appConfig.IsSingleFileConfiguration)
				{
					if (RemoteConfigurationDir == null)
					{
						RemoteConfigurationDir = m_appConfig.RemoteConfigDirectory;
					}
				}
				// Only the exact text "False", as written by bool.ToString in
				// SaveConfigurationFile, turns the check off; a missing or other value turns it
				// on.
				if (m_appConfig.ApplicationSection.Settings["passwordchecking"] == "False")
				{
					PasswordChecking = false;
				}
				else
				{
					PasswordChecking = true;
				}
				if (m_appConfig.ApplicationSection.Settings["publishpasswordchecking"] == "False")
				{
					PublishPasswordChecking = false;
				}
				else
				{
					PublishPasswordChecking = true;
				}
				// Decrypt reverses the character shift only when the file was opened in plain
				// form.
				Password = Decrypt(m_appConfig.ApplicationSection.Settings["password"]);
				LoadWebDistributionSettings();
				// Loading went through the setters, which flagged each value as changed; clearing
				// here records that memory matches the file.
				SettingModified = false;
				ConfigFileLoaded = true;
				return true;
			}
			catch (System.UnauthorizedAccessException)
			{
				// The message names podium.config under the active directory, the separate folder
				// if one is set.
				string configFile = GetConfigFileName(GetConfigFileDirectory());
				string message = String.Format(Sr.GetString("UnauthorizedAccess"), configFile);
				Trace.WriteLine(message, TraceLevel.Error);
				ConfigFileLoaded = false;
				throw new ConfigPermissionException(message, configFile);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				// Only a missing separate file is an error; any other missing file is reported by
				// returning false with current values kept.
				if (!string.IsNullOrEmpty(ex.FileName))
				{
					if (!m_appConfig.IsSingleFileConfiguration)
					{
						if (ex.FileName.CompareTo(GetConfigFileName(m_appConfig.RemoteConfigDirectory)) == 0)
						{
							string message = String.Format(Sr.GetString("FileNotFound"), ex.FileName);
							Trace.WriteLine(message, TraceLevel.Error);
							throw new ConfigFileNotFoundException(message, ex.FileName);
						}
					}
				}
				SettingModified = false;
				ConfigFileLoaded = false;
				return false;
			}
			catch (System.IO.DirectoryNotFoundException e)
			{
				ConfigFileLoaded = false;
				// Returns false without throwing only when the exception message is empty or
				// equals the local configuration file name.
				if (!string.IsNullOrEmpty(e.Message))
				{
					if (e.Message.CompareTo(GetLocalConfigurationFileName()) != 0)
					{
						string message = String.Format(Sr.GetString("DirectoryNotFound"), e.Message);
						throw new ConfigDirectoryNotFoundException(message, e.Message);
					}
				}
				return false;
			}
			finally
			{
				Trace.WriteLine("PodcastConfiguration::LoadConfigurationFile() Done", TraceLevel.Info);
			}
		}

		/// <summary>
		/// Tries the encrypted format first; a CryptographicException leads to reopening the file
		/// unencrypted and clearing EncryptedConfiguration, which switches Decrypt to its
		/// character-shift mode.
		/// </summary>
		private void OpenApplicationConfiguration()
		{
			try
			{
				m_appConfig.Encrypted = true;
				m_appConfig.EncryptionPassword = ConfigurationEncryptionPassword;
				m_appConfig.Open();
				EncryptedConfiguration = true;
			}
			catch (CryptographicException)
			{
				m_appConfig.Encrypted = false;
				m_appConfig.Open();
				EncryptedConfiguration = false;
			}
		}

		/// <summary>
		/// Always writes the encrypted format, so a file read in plain form is stored encrypted on
		/// the next save.
		/// </summary>
		private void SaveApplicationConfiguration()
		{
			m_appConfig.Encrypted = true;
			m_appConfig.EncryptionPassword = ConfigurationEncryptionPassword;
			m_appConfig.Save();
		}

		/// <summary>
		/// Loads the web distribution settings from the configuration file.
		/// </summary>
		private void LoadWebDistributionSettings()
		{
			Trace.WriteLine("LoadWebDistributionSettings", TraceLevel.Info);
			if (m_appConfig == null)
			{
				throw new System.NullReferenceException("m_appConfig");
			}
			// A missing ftpaddress or webaddress key falls back to the defaults, while other
			// missing text settings such as ftpusername end up null.
			string ftpAddress = m_appConfig.ApplicationSection.Settings["ftpaddress"];
			FtpAddress = ((ftpAddress != null) ? ftpAddress : DefaultFtpAddress);
			AnonymousUser = m_appConfig.ApplicationSection.Settings["anonymoususer"] == "True";
			FtpUsername = m_appConfig.ApplicationSection.Settings["ftpusername"];
			FtpPassword = Decrypt(m_appConfig.ApplicationSection.Settings["ftppassword"]);
			RootDirectory = m_appConfig.ApplicationSection.Settings["rootwebfolder"];
			PodcastFolder = m_appConfig.ApplicationSection.Settings["podcastfolder"];
			Copyright = m_appConfig.ApplicationSection.Settings["copyright"];
			Link = m_appConfig.ApplicationSection.Settings["link"];
			string webAddress = m_appConfig.ApplicationSection.Settings["webaddress"];
			WebAddress = ((webAddress != null) ? webAddress : DefaultWebAddress);
			try
			{
				// A null or non-numeric port makes int.Parse throw, and the catch falls back to
				// port 21.
				Port = int.Parse(m_appConfig.ApplicationSection.Settings["port"]);
			}
			catch
			{
				Port = DefaultFtpPort;
			}
			Trace.WriteLine("LoadWebDistributionSettings Done", TraceLevel.Info);
		}

		/// <summary>
		/// Opens the active configuration file for writing and closes it at once, changing nothing.
		/// Only UnauthorizedAccessException becomes ConfigPermissionException; other failures, such
		/// as a missing file under FileMode.Open, reach the caller.
		/// </summary>
		public void IsConfigFileWritable()
		{
			try
			{
				Trace.WriteLine("IsConfigFileWritable", TraceLevel.Info);
				string fullConfigFilename = GetConfigFileName(GetConfigFileDirectory());
				if (fullConfigFilename != null)
				{
					using (FileStream fs = new FileStream(fullConfigFilename, FileMode.Open, FileAccess.Write))
					{
						fs.Close();
					}
				}
			}
			catch (UnauthorizedAccessException)
			{
				string message = Sr.GetString("UnauthorizedAccess");
				Trace.WriteLine(message, TraceLevel.Error);
				throw new ConfigPermissionException(message);
			}
			finally
			{
				Trace.WriteLine("IsConfigFileWritable Done", TraceLevel.Info);
			}
		}

		/// <summary>
		/// Saves a newly created ApplicationConfiguration for the local file without copying any
		/// property values into it; ChangeSavedFolder calls this before reloading from a newly
		/// chosen folder.
		/// </summary>
		public void SaveLocalConfigurationFile()
		{
			try
			{
				Trace.WriteLine("PodcastConfiguration::SaveLocalConfigurationFile()", TraceLevel.Info);
				m_appConfig = new ApplicationConfiguration(GetLocalConfigurationFileName());
				SaveApplicationConfiguration();
			}
			catch (UnauthorizedAccessException)
			{
				string message = Sr.GetString("UnauthorizedAccess");
				Trace.WriteLine(message, TraceLevel.Error);
				throw new ConfigPermissionException(message);
			}
			catch (FileNotFoundException ex)
			{
				if (!string.IsNullOrEmpty(ex.FileName))
				{
					if (!m_appConfig.IsSingleFileConfiguration)
					{
						if (ex.FileName.CompareTo(GetConfigFileName(m_appConfig.RemoteConfigDirectory)) == 0)
						{
							string message = String.Format("Unable to load the configuration file: {0}.This may be due to the configuration file being deleted or you may not have sufficient permissions to access this file. The default settings will be used.", ex.FileName);
							Trace.WriteLine(message, TraceLevel.Error);
							throw new ConfigFileNotFoundException(message, ex.FileName);
						}
					}
				}
				SettingModified = false;
			}
			catch (DirectoryNotFoundException e)
			{
				if (!string.IsNullOrEmpty(e.Message))
				{
					if (e.Message.CompareTo(GetLocalConfigurationFileName()) != 0)
					{
						string message = String.Format("The directory {0} where the configuration file was last stored could not be found. The default settings will be used.", e.Message);
						Trace.WriteLine(message, TraceLevel.Error);
						throw new ConfigDirectoryNotFoundException(message, e.Message);
					}
				}
			}
			finally
			{
				Trace.WriteLine("PodcastConfiguration::SaveLocalConfigurationFile() Done", TraceLevel.Info);
			}
		}
		/// <summary>
		/// Saves the podcast distribution settings in the configuration file.
		/// This should be called when previous settings are saved or changed.
		/// </summary>
		/// <exception cref=" Evdador.Podium.Config.Interface.ConfigDirectoryNotFoundException">
		/// The file has been previously saved in a directory which no longer exists.
		/// </exception>
		/// <exception cref=" Evdador.Podium.Config.Interface.ConfigFileNotFoundException">
		/// The file has been previously saved in a directory but it is no longer found in that directory.
		/// </exception>
		/// <exception cref=" Evdador.Podium.Config.Interface.ConfigPermissionException">
		/// No write permissions on the file.
		/// </exception>
		public void SaveConfigurationFile()
		{
			try
			{
				m_appConfig = new ApplicationConfiguration(GetLocalConfigurationFileName());
				m_appConfig.ConfigFilePath = GetLocalConfigurationFileName();
				// With a separate folder, that folder is recorded on the configuration object and
				// moved to the front of the recently used list; otherwise the local folder goes to
				// the front.
				if (!string.IsNullOrEmpty(RemoteConfigurationDir))
				{
					m_appConfig.RemoteConfigDirectory = RemoteConfigurationDir;
					AddRecentFilesEntry(m_appConfig.RemoteConfigDirectory);
				}
				else
				{
					AddRecentFilesEntry(FindLocalConfigurationDir());
				}
				m_appConfig.ApplicationSection.Settings["passwordchecking"] = PasswordChecking.ToString();
				m_appConfig.ApplicationSection.Settings["publishpasswordchecking"] = PublishPasswordChecking.ToString();
				// The application password is written only while one of the checks uses it;
				// otherwise the key is left out of the newly built configuration.
				if ((PasswordChecking) || (PublishPasswordChecking))
				{
					m_appConfig.ApplicationSection.Settings["password"] = Encrypt(m_password);
				}
				m_appConfig.ApplicationSection.Settings["ftpaddress"] = m_ftpAddress;
				m_appConfig.ApplicationSection.Settings["anonymoususer"] = this.AnonymousUser.ToString();
				m_appConfig.ApplicationSection.Settings["ftpusername"] = m_username;
				// Encrypt returns its input unchanged; the file as a whole is written encrypted by
				// SaveApplicationConfiguration.
				m_appConfig.ApplicationSection.Settings["ftppassword"] = Encrypt(m_ftpPassword);
				m_appConfig.ApplicationSection.Settings["rootwebfolder"] = m_rootDirectory;
				m_appConfig.ApplicationSection.Settings["podcastfolder"] = m_podcastFolder;
				m_appConfig.ApplicationSection.Settings["webaddress"] = m_webAddress;
				m_appConfig.ApplicationSection.Settings["port"] = m_port.ToString();
				m_appConfig.ApplicationSection.Settings["copyright"] = m_copyright;
				m_appConfig.ApplicationSection.Settings["link"] = m_link;
				SaveApplicationConfiguration();
				SettingModified = false;
			}
			catch (System.UnauthorizedAccessException)
			{
				string message = String.Format(Sr.GetString("UnauthorizedAccess"), GetConfigFileName(GetConfigFileDirectory()));
				Trace.WriteLine(message, TraceLevel.Error);
				throw new ConfigPermissionException(message);
			}
			catch (System.IO.FileNotFoundException ex)
			{
				if (!string.IsNullOrEmpty(ex.FileName))
				{
					if (!m_appConfig.IsSingleFileConfiguration)
					{
						if (ex.FileName.CompareTo(GetConfigFileName(m_appConfig.RemoteConfigDirectory)) == 0)
						{
							string message = String.Format(Sr.GetString("FileNotFound"), ex.FileName);
							Trace.WriteLine(message, TraceLevel.Error);
							throw new ConfigFileNotFoundException(message, ex.FileName);
						}
					}
				}
				SettingModified = false;
			}
			catch (System.IO.DirectoryNotFoundException e)
			{
				// A missing folder is an error only for a configuration spanning several files;
				// for a single local file the exception is swallowed and SettingModified keeps its
				// value.
				if (!m_appConfig.IsSingleFileConfiguration)
				{
					string message = String.Format(Sr.GetString("DirectoryNotFound"), e.Message);
					Trace.WriteLine(message, TraceLevel.Error);
					throw new ConfigDirectoryNotFoundException(message, e.Message);
				}
			}
		}
		#endregion
		#region Validate web address

		public static bool WebAddressValid(string webAddress)
		{
			if (!string.IsNullOrEmpty(webAddress) && webAddress.Contains("://")
				&& (webAddress != PodcastConfiguration.DefaultWebAddress))
			{
				return true;
			}
			return false;
		}
		#endregion
		#region Reset Configuration to Default
		/// <summary>
		/// Goes through the setters, so SettingModified becomes true if any value actually changes.
		/// </summary>
		private void ResetToDefault()
		{
			PasswordChecking = false;
			PublishPasswordChecking = false;
			Password = null;
			FtpAddress = DefaultFtpAddress;
			AnonymousUser = false;
			FtpUsername = null;
			FtpPassword = null;
			RootDirectory = null;
			PodcastFolder = null;
			WebAddress = DefaultWebAddress;
			Port = DefaultFtpPort;
		}
		#endregion
		#region Set Configuration
		/// <summary>
		/// Applies the specified settings to the configuration.
		/// </summary>
		/// <param name="settings">The new configuration settings.</param>
		public void SetConfiguration(DistributionSettings settings)
		{
			if (settings == null)
			{
				throw new ArgumentNullException("settings");
			}
			FtpAddress = settings.FtpAddress;
			Port = settings.Port;
			FtpUsername = settings.Username;
			FtpPassword = settings.Password;
			AnonymousUser = settings.Anonymous;
			PodcastFolder = settings.PodcastFolder;
			WebAddress = settings.WebAddress;
			SettingModified = false;
			// An open connection is dropped so the next FTP operation connects and logs in with
			// the new values.
			if (m_ftpConnection.Client.Connected)
			{
				m_ftpConnection.Client.Disconnect();
			}
		}
		#endregion
		#region Delete Podcast
		/// <summary>
		/// Names are folder names under PodcastFolder. If a login is needed first, the work
		/// continues later in DeleteConnectionEstablished; results arrive through
		/// PodcastDeletionStatus.
		/// </summary>
		public void DeletePodcast(List<string> podcastDeleteList)
		{
			Trace.WriteLine("DeletePodcast Entered", TraceLevel.Info);
			DeleteWebPodcast(podcastDeleteList);
			Trace.WriteLine("Delete Podcast Done: Unable to find the Podcast.", TraceLevel.Info);
		}

		/// <summary>
		/// LogIn callback queued by DeleteWebPodcast through FtpConnect. The delete list travels as
		/// the callback's Arguments, and the invoking code removes the entry only after this
		/// returns, so the scan still finds it. On success deletion restarts on the logged-in
		/// client; on failure the first requested name is reported.
		/// </summary>
		private void DeleteConnectionEstablished(object sender, ConnectionEstablishedEventArgs e)
		{
			string podcastPath = "<unknown>";
			foreach (CallBackFunction callBackFunction in m_callBackList)
			{
				if (callBackFunction.CallBackFunctionType == CallBackFunctionType.LogIn)
				{
					List<string> podcastDeleteList = callBackFunction.Arguments as List<string>;
					if (e.Success)
					{
						DeleteWebPodcast(podcastDeleteList);
					}
					else
					{
						if (podcastDeleteList != null)
						{
							podcastPath = podcastDeleteList[0];
						}
					}
				}
			}
			if (!e.Success)
			{
				DeletePodcastFailureMessage(podcastPath, e.FailureMessage);
			}
		}

		private void DeletePodcastFailureMessage(string podcastPath, string message)
		{
			if (PodcastDeletionStatus != null)
			{
				PodcastDeletionStatus(this, new DeletePodcastEventArgs(false, podcastPath, message, false));
			}
		}

		/// <summary>
		/// Deletes the podcasts in the given folders. These folder names are the same
		/// as stored in the FTP server under the podcast folder.
		/// </summary>
		/// <param name="podcastDeleteList">
		/// The names of the podcast folders to delete.
		/// </param>
		private void DeleteWebPodcast(List<string> podcastDeleteList)
		{
			// A null or empty list does nothing. Without a logged-in client it connects and
			// returns, and DeleteConnectionEstablished calls back here once login succeeds.
			if (podcastDeleteList == null || podcastDeleteList.Count == 0)
			{
				return;
			}
			List<FolderToDelete> foldersToDelete = new List<FolderToDelete>();
			if (!m_ftpConnection.Client.Connected || !m_ftpConnection.Client.LoggedIn)
			{
				Trace.WriteLine("GetPodcastList() : Creating a connection", TraceLevel.Info);
				FtpConnect(new TestConnectionResultDelegate(DeleteConnectionEstablished), podcastDeleteList);
				return;
			}
			foreach (String item in podcastDeleteList)
			{
				String podcastFolder = PodcastFolder + item + "/";
				// The URL is scheme, escaped user and password, server, port, then the folder
				// path; escaping keeps characters such as '@' or ':' in credentials from splitting
				// the URL. PodcastFolder "/pod/" and item "ep1" give a path ending in
				// ":21/pod/ep1/" with the default port.
				string folderString = "ftp://" + Uri.EscapeDataString(m_ftpConnection.Client.Username)
						+ ":" + Uri.EscapeDataString(m_ftpConnection.Client.Password) + "@"
						+ m_ftpConnection.Client.RemoteServer + ":"
						+ m_ftpConnection.Client.RemotePort + podcastFolder;
				string fileString = RssFeedFileName;
				string filename = folderString + fileString;
				FolderToDelete folderToDelete = new FolderToDelete();
				folderToDelete.FolderName = PodcastFolder + item;
				Feed feed = new Feed();
				try
				{
					try
					{
						// A WebException on rss.xml triggers one retry with the alternative feed
						// name. Any failure of that retry, or any other exception, reports the
						// folder and returns before anything is deleted, including folders already
						// collected from earlier list entries.
						feed.Load(filename);
					}
					catch (WebException e)
					{
						Trace.WriteLine(e, TraceLevel.Error);
						fileString = "PodcastRssFeed.xml";
						filename = folderString + fileString;
						feed.Load(filename);
					}
				}
				catch (Exception e)
				{
					Trace.WriteLine(e, TraceLevel.Error);
					string message = "Podcast \"" + item + "\" could not be deleted: unable to load the RSS feed from \"ftp://" + m_ftpConnection.Client.RemoteServer + ":" + m_ftpConnection.Client.RemotePort + podcastFolder + fileString + "\"";
					DeletePodcastFailureMessage(podcastFolder, message);
					return;
				}
				// Set before any FTP command is sent, so the disconnect that ends the session is
				// reported as a deletion result.
				m_deletingPodcasts = true;
				if (feed.RssChannel.Image != null)
				{
					// Only the file name of each URL is kept, so the file is deleted from the
					// podcast folder itself wherever the URL points.
					string imageFilename = Path.GetFileName(feed.RssChannel.Image.Url);
					Trace.WriteLine("Delete Image " + imageFilename, TraceLevel.Error);
					folderToDelete.FileList.Add(imageFilename);
				}
				foreach (Item rssitem in feed.RssChannel.Items)
				{
					if (rssitem.Enclosure != null)
					{
						string mp3Filename = Path.GetFileName(rssitem.Enclosure.Url);
						Trace.WriteLine("Delete MP3 " + podcastFolder + mp3Filename, TraceLevel.Info);
						folderToDelete.FileList.Add(mp3Filename);
					}
				}
				Trace.WriteLine("Delete RSS Feed " + podcastFolder + fileString, TraceLevel.Info);
				// The feed file is added last in each folder; ftpClient_FileActionStatus reports a
				// successful deletion only for names containing ".xml".
				folderToDelete.FileList.Add(fileString);
				foldersToDelete.Add(folderToDelete);
			}
			String currentDirectory = m_ftpConnection.Client.WorkingDirectory;
			// Every file of a folder is deleted before RemoveDirectory, since FTP servers commonly
			// refuse to remove a folder that still holds files.
			foreach (FolderToDelete folderToDelete in foldersToDelete)
			{
				foreach (String file in folderToDelete.FileList)
				{
					m_ftpConnection.Client.Delete(folderToDelete.FolderName + "/" + file);
				}
				m_ftpConnection.Client.RemoveDirectory(folderToDelete.FolderName);
			}
			// This disconnect ends the session; ftpClient_DataDisconnect then raises the final
			// PodcastDeletionStatus.
			m_ftpConnection.Client.Disconnect();
		}
		#endregion
		#region Change saved folder
		/// <summary>
		/// Changes the folder where the distribution settings are saved as well as 
		/// loads the settings from the new path and makes it the new default.
		/// </summary>
		/// <param name="folderPath">
		/// The path where the settings file will be saved.
		/// </param>
		public bool ChangeSavedFolder(String folderPath)
		{
			// Returns false when folderPath equals the current separate folder or the user
			// cancels, true otherwise. Choosing the local folder just clears the separate one.
			// Another folder becomes the separate folder; if it already holds podium.config the
			// user picks No (record the folder and save the configuration object), Yes (rewrite
			// the local file and reload everything) or Cancel (restore the previous folder).
			Trace.WriteLine("ChangeSavedFolder " + folderPath, TraceLevel.Info);
			if (folderPath == null)
			{
				throw new NullReferenceException("folderPath");
			}
			if (!Directory.Exists(folderPath))
			{
				throw new DirectoryNotFoundException(folderPath);
			}
			// RemoteConfigurationDir always ends with a separator, so this comparison matches only
			// a folderPath given with one.
			if ((folderPath != RemoteConfigurationDir))
			{
				if (FindLocalConfigurationDir() == folderPath)
				{
					if (!string.IsNullOrEmpty(RemoteConfigurationDir))
					{
						RemoteConfigurationDir = null;
						return true;
					}
					return true;
				}
				else
				{
					string previousFolder = RemoteConfigurationDir;
					RemoteConfigurationDir = folderPath;
					bool proceed = true;
					if (File.Exists(GetConfigFileName(folderPath)))
					{
						OptionsDialog dlg = new OptionsDialog(Sr.GetString("OverwriteConfigSetting1"), Sr.GetString("OverwriteConfigSetting2"));
						DialogResult result = dlg.ShowDialog();
						if (result == DialogResult.No)
						{
							proceed = false;
							m_appConfig.RemoteConfigDirectory = folderPath;
							SaveApplicationConfiguration();
							return true;
						}
						else if (result == DialogResult.Yes)
						{
							proceed = true;
						}
						else if (result == DialogResult.Cancel)
						{
							proceed = false;
							RemoteConfigurationDir = previousFolder;
						}
					}
					else
					{
						// No configuration file there yet: the folder stays set as the separate
						// configuration folder.
						return true;
					}
					if (proceed)
					{
						SaveLocalConfigurationFile();
						LoadConfigurationFile();
						return true;
					}
				}
			}
			return false;
		}

		#endregion
		#region Configuration File List
		/// <summary>
		/// Reads "File 0", "File 1" and so on in order and stops at the first missing value, so a
		/// gap hides later entries. A SecurityException on opening leaves the list empty.
		/// </summary>
		public List<string> GetConfigurationFileList()
		{
			List<string> retVal = new List<string>();
			RegistryKey key = null;
			try
			{
				key = Registry.LocalMachine.OpenSubKey(ConfigurationFilesMru);
			}
			catch (SecurityException se)
			{
				Trace.WriteLine(se, TraceLevel.Error);
			}
			if (key != null)
			{
				int fileCount = 0;
				while (true)
				{
					string fileIndex = String.Format("File {0}", fileCount++);
					string file = (string)key.GetValue(fileIndex);
					if (file == null)
					{
						break;
					}
					retVal.Add(file);
				}
				key.Close();
			}
			return retVal;
		}

		/// <summary>
		/// Puts directory in "File 0" and shifts the other entries down one slot, dropping an
		/// existing case-insensitive match and anything past "File 9". Example: entries A, B, C
		/// with directory B: A is written to "File 1", "File 2" is deleted when B is met, C is
		/// rewritten to "File 2", then B goes to "File 0", giving B, A, C.
		/// </summary>
		private void AddRecentFilesEntry(string directory)
		{
			RegistryKey key = null;
			try
			{
				key = Registry.LocalMachine.OpenSubKey(ConfigurationFilesMru, true);
				if (key == null)
				{
					key = Registry.LocalMachine.CreateSubKey(ConfigurationFilesMru);
				}
			}
			catch (SecurityException se)
			{
				Trace.WriteLine(se, TraceLevel.Error);
			}
			catch (UnauthorizedAccessException uae)
			{
				Trace.WriteLine(uae, TraceLevel.Error);
			}
			if (key != null)
			{
				bool finished = false;
				int keyCount = 1;
				int newKeyCount = 1;
				string value = null;
				string name = null;
				string newDirectory = (string)key.GetValue("File 0");
				do
				{
					name = String.Format("File {0}", keyCount);
					value = (string)key.GetValue(name);
					// Stops at the first empty slot or once the old "File 8" has been handled, so
					// at most ten entries remain.
					if ((newDirectory == null) || (keyCount == 10))
					{
						finished = true;
					}
					else
					{
						if (newDirectory.ToLower().CompareTo(directory.ToLower()) != 0)
						{
							string newName = String.Format("File {0}", newKeyCount);
							key.SetValue(newName, newDirectory);
							++newKeyCount;
						}
						else
						{
							// The slot just read is deleted but its value is already held in
							// value, and it is rewritten into the same slot on the next pass
							// unless the list ends there.
							key.DeleteValue(name, false);
						}
					}
					newDirectory = value;
					keyCount++;
				}
				while (finished == false);
				key.SetValue("File 0", directory);
				key.Close();
			}
		}
		#endregion
		#region Settings Matching
		/// <summary>
		/// Compares the seven fields SetConfiguration copies using string value equality;
		/// RootDirectory and the password settings are not considered. The stored folder and web
		/// address carry the trailing slash added by their setters, so incoming values without it
		/// do not match.
		/// </summary>
		public bool Match(DistributionSettings settings)
		{
			if ((settings.FtpAddress != m_ftpAddress)
				|| (settings.Port != m_port)
				|| (settings.Username != m_username)
				|| (settings.Password != m_ftpPassword)
				|| (settings.Anonymous != AnonymousUser)
				|| (settings.PodcastFolder != m_podcastFolder)
				|| (settings.WebAddress != m_webAddress))
			{
				return false;
			}
			return true;
		}
		#endregion
		#region WebDistributionSettingsSpecified
		/// <summary>
		/// Indicates whether or not all the ftp settings are specified.
		/// </summary>
		public bool WebDistributionSettingsSpecified()
		{
			// Throws MissingSettingException naming the first missing setting instead of returning
			// false. The default FTP address counts as missing, and username and password are
			// required only for non-anonymous logins.
			if (string.IsNullOrEmpty(FtpAddress) || (FtpAddress == DefaultFtpAddress))
			{
				throw new MissingSettingException(MissingSetting.FtpAddress, "Invalid FTP address.");
			}
			if (Port == 0)
			{
				throw new MissingSettingException(MissingSetting.FtpPort, "Invalid port number.");
			}
			if (!AnonymousUser && string.IsNullOrEmpty(FtpUsername))
			{
				throw new MissingSettingException(MissingSetting.FtpUserName, "Invalid FTP username.");
			}
			if (!AnonymousUser && string.IsNullOrEmpty(FtpPassword))
			{
				throw new MissingSettingException(MissingSetting.FtpPassword, "Invalid FTP password.");
			}
			if (string.IsNullOrEmpty(PodcastFolder))
			{
				throw new MissingSettingException(MissingSetting.PodcastFolder, "Invalid Podcast folder.");
			}
			return true;
		}
		#endregion
		#region Connect to a web host
		/// <summary>
		/// The login outcome reaches callBack later through the login-status event; errors thrown
		/// while connecting go straight to SendLogInFailureMessage.
		/// </summary>
		public void FtpConnect(TestConnectionResultDelegate callBack, object arguments = null)
		{
			Trace.WriteLine("FtpConnect", TraceLevel.Info);
			// Reading Client here creates the FtpClient when needed, which the Handle* calls below
			// rely on because they subscribe on the field directly.
			m_ftpConnection.Client.Password = (AnonymousUser) ? "user@domain.com" : FtpPassword;
			m_ftpConnection.Client.Username = (AnonymousUser) ? "anonymous" : FtpUsername;
			m_ftpConnection.Client.AutoLogin = true;
			// Each Handle* call subscribes only once, so repeated FtpConnect calls do not stack
			// duplicate handlers.
			m_ftpConnection.HandleListReceivedEvent(true);
			m_ftpConnection.HandleConnectionEvent(true);
			m_ftpConnection.HandleLoginStatusEvent(true);
			m_ftpConnection.HandleDisconnectionEvent(true);
			m_ftpConnection.HandleFileActionStatusEvent(true);
			if (callBack != null)
			{
				// With CloseConnection false, the failure-reporting methods leave the client
				// connected for this entry.
				m_callBackList.Add(new CallBackFunction(callBack, m_ftpConnection.Client, CallBackFunctionType.LogIn, false, arguments));
			}

			try
			{
				try
				{
					// A literal IP address is connected directly; a FormatException from
					// IPAddress.Parse means a host name, which is then passed as text.
					IPAddress addressToConnect = IPAddress.Parse(FtpAddress);
					m_ftpConnection.Client.Connect(addressToConnect, Port);
				}
				catch (System.FormatException)
				{
					m_ftpConnection.Client.Connect(FtpAddress, Port);
				}
			}
			catch (FtpConnectionException fex)
			{
				SendLogInFailureMessage(m_ftpConnection.Client, fex.Message);
			}
			catch (System.ArgumentException ae)
			{
				SendLogInFailureMessage(m_ftpConnection.Client, ae.Message);
			}
			Trace.WriteLine("FtpConnect Done", TraceLevel.Info);
		}

		/// <summary>
		/// Called on a successful login. Handles only the first PermissionCheck callback and
		/// returns true so the plain login notice is not sent; an exception removes that entry, and
		/// the method returns at once so iteration never continues over the changed list.
		/// </summary>
		private bool IsPermissionsCheckNeeded(object sender, FtpClientLoginEventArgs e)
		{
			foreach (CallBackFunction callBackFunction in m_callBackList)
			{
				if (callBackFunction.CallBackFunctionType == CallBackFunctionType.PermissionCheck)
				{
					try
					{
						if (callBackFunction.Arguments == null)
						{
							Trace.WriteLine("CheckPermissions(): CallBackFunction.Arguments are invalid", TraceLevel.Info);
							m_callBackList.InvokeCallback(callBackFunction, new ConnectionEstablishedEventArgs(false, "Podcast folder not specified."));
						}
						else
						{
							PermissionCheck(callBackFunction);
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex, TraceLevel.Error);
						m_callBackList.Remove(callBackFunction);
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Maps a callback's current step to the next test: PermissionCheck runs TestMakeDirectory,
		/// TestMakeDirectory runs TestUploadFile, TestUploadFile runs TestDeleteFile and
		/// TestDeleteFile runs TestDeleteDirectory. Each test returns true, so the failure status
		/// below is sent only for a type with no case, such as TestURL.
		/// </summary>
		private void PermissionCheck(CallBackFunction callBackFunction)
		{
			if (callBackFunction == null)
			{
				throw new System.NullReferenceException("callBackFunction");
			}
			switch (callBackFunction.CallBackFunctionType)
			{
				case CallBackFunctionType.PermissionCheck:
					if (TestMakeDirectory(callBackFunction))
					{ return; }
					break;
				case CallBackFunctionType.TestMakeDirectory:
					if (TestUploadFile(callBackFunction))
					{ return; }
					break;
				case CallBackFunctionType.TestUploadFile:
					if (TestDeleteFile(callBackFunction))
					{ return; }
					break;
				case CallBackFunctionType.TestDeleteFile:
					if (TestDeleteDirectory(callBackFunction))
					{ return; }
					break;
				case CallBackFunctionType.TestURL:
				default:
					break;
			}
			Trace.WriteLine("PermissionCheck error", TraceLevel.Error);
			SendConnectionStatus(m_ftpConnection.Client, false, "Unknown reason");
		}

		/// <summary>
		/// Used by FTP event handlers: on success it finds the waiting callback by step type and
		/// client and advances it; on failure it reports through the LogIn callback.
		/// </summary>
		private void ReportResult(bool success, string failureMessage, CallBackFunctionType callBackFunctionType, FtpClient ftpClient)
		{
			if (!success)
			{
				SendConnectionStatus(ftpClient, success, failureMessage);
			}
			else
			{
				CallBackFunction callBackFunction = m_callBackList.FindCallBackFunction(callBackFunctionType, ftpClient);
				if (callBackFunction != null)
				{
					PermissionCheck(callBackFunction);
				}
			}
		}

		/// <summary>
		/// Used by callers that already hold the callback, such as OnPublishComplete.
		/// </summary>
		private void ReportResult(bool success, string failureMessage, CallBackFunctionType callBackFunctionType, CallBackFunction callBackFunction)
		{
			if (!success)
			{
				SendConnectionStatus(m_ftpConnection.Client, success, failureMessage);
			}
			else
			{
				if (callBackFunction != null)
				{
					PermissionCheck(callBackFunction);
				}
			}
		}

		/// <summary>
		/// Returns a string containing the day in DD, month in MM and year in YY and hour and minute seperated
		/// by dashes.
		/// </summary>
		/// <returns>a string containing the day in DD, month in MM and year in YY</returns>
		private string GetFriendlyTestFolderName()
		{
			// Day, month, year modulo 100, hour and minute are each padded to two digits, giving
			// "Test" plus ten digits; hour 9 and minute 5 contribute "0905". Two tests in the same
			// minute get the same name.
			DateTime time = DateTime.Now;
			int day = time.Day;
			int month = time.Month;
			int year = time.Year % 100;
			int hour = time.Hour;
			int minute = time.Minute;
			string strDate = day.ToString("D2") + month.ToString("D2") + year.ToString("D2")
								+ hour.ToString("D2") + minute.ToString("D2");
			return ("Test" + strDate);
		}
		#endregion
		#region Event Handlers
		#region Publishing Completed event handler
		/// <summary>
		/// Finds the callback of the given step whose PermissionCheckArgs refer to this exact
		/// Publisher instance; returns null if there is none.
		/// </summary>
		private CallBackFunction FindCallBackFromPublish(Publisher publish, CallBackFunctionType callBackFunctionType)
		{
			if (publish != null)
			{
				foreach (CallBackFunction callBackFunction in m_callBackList)
				{
					if (callBackFunction.CallBackFunctionType == callBackFunctionType)
					{
						PermissionCheckArgs args = callBackFunction.Arguments as PermissionCheckArgs;
						if (args!=null)
						{
							if (args.Publish == publish)
							{
								return callBackFunction;
							}
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Unsubscribes first so a later publish on the same Publisher does not run this again,
		/// then advances the permission check from the upload step.
		/// </summary>
		private void OnPublishComplete(object sender, PublishCompleteEventArgs e)
		{
			Trace.WriteLine("PublishComplete", TraceLevel.Info);
			Publisher publish = sender as Publisher;
			publish.PublishComplete -= new PublishCompleteEventHandler(OnPublishComplete);
			CallBackFunction callBackFunction = FindCallBackFromPublish(publish, CallBackFunctionType.TestUploadFile);
			ReportResult(e.Success, e.Message, CallBackFunctionType.TestUploadFile, callBackFunction);
		}
		#endregion
		/// <summary>
		/// Delivers the login outcome to the first LogIn callback only, with the server response as
		/// failure text when login failed. The entry is removed even if the callback throws, and
		/// the loop stops right after.
		/// </summary>
		private void SendLogInStatusMessage(object sender, FtpClientLoginEventArgs e)
		{
			foreach (CallBackFunction callBackFunction in m_callBackList)
			{
				if (callBackFunction.CallBackFunctionType == CallBackFunctionType.LogIn)
				{
					try
					{
						ConnectionEstablishedEventArgs args = new ConnectionEstablishedEventArgs(e.LoginSuccess, e.LoginSuccess ? null : e.Response);
						callBackFunction.Method.DynamicInvoke(new Object[] { this, args });
					}
					finally
					{
						m_callBackList.Remove(callBackFunction);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Same delivery for errors raised while connecting; the client is disconnected only if the
		/// entry asked for it.
		/// </summary>
		private void SendLogInFailureMessage(object sender, String message)
		{
			foreach (CallBackFunction callBackFunction in m_callBackList)
			{
				if (callBackFunction.CallBackFunctionType == CallBackFunctionType.LogIn)
				{
					try
					{
						ConnectionEstablishedEventArgs args = new ConnectionEstablishedEventArgs(false, message);
						callBackFunction.Method.DynamicInvoke(new Object[] { this, args });
					}
					finally
					{
						FtpClient ftpClient = sender as FtpClient;
						if (ftpClient != null && callBackFunction.CloseConnection)
						{
							ftpClient.Disconnect();
						}
						m_callBackList.Remove(callBackFunction);
					}
					break;
				}
			}
		}

		private void SendConnectionStatus(FtpClient ftpClient, bool success, string failureReason)
		{
			SendConnectionStatus(ftpClient, new ConnectionEstablishedEventArgs(success, failureReason));
		}

		/// <summary>
		/// Reports to the first LogIn callback; sender must be an FtpClient whenever
		/// CloseConnection is set, because of the direct cast.
		/// </summary>
		private void SendConnectionStatus(Object sender, ConnectionEstablishedEventArgs e)
		{
			foreach (CallBackFunction callBackFunction in m_callBackList)
			{
				if (callBackFunction.CallBackFunctionType == CallBackFunctionType.LogIn)
				{
					try
					{
						callBackFunction.Method.DynamicInvoke(new Object[] { this, e });
					}
					finally
					{
						if (callBackFunction.CloseConnection)
						{
							FtpClient ftpClient = (FtpClient) sender;
							ftpClient.Disconnect();
						}
						m_callBackList.Remove(callBackFunction);
					}
					break;
				}
			}
		}

		/// <summary>
		/// Passing null avoids a second List callback; the one added by the first GetPodcastList
		/// call is still waiting.
		/// </summary>
		private void ListConnectionEstablished(object sender, ConnectionEstablishedEventArgs e)
		{
			if (e.Success)
			{
				GetPodcastList((PodcastListDelegate) null);
			}
			else
			{
				PodcastListFailureMessage(e.FailureMessage);
			}
		}

		private void PodcastListFailureMessage(string message)
		{
			m_callBackList.InvokeCallback(CallBackFunctionType.List, new ListPodcastsEventArgs(message));
		}

		private void PodcastList(System.Collections.IEnumerator podcastListEnumerator)
		{
			if (podcastListEnumerator == null)
			{
				throw new System.NullReferenceException("podcastListEnumerator");
			}
			m_callBackList.InvokeCallback(CallBackFunctionType.List, new ListPodcastsEventArgs(podcastListEnumerator));
		}
		#endregion
		#region Podcast List
		/// <summary>
		/// Throws MissingSettingException if settings are incomplete. LIST of PodcastFolder returns
		/// the folder list to ftpClient_ListReceived, which walks each subfolder and finally
		/// invokes the List callback with the podcasts found. When no session is open it connects
		/// first and ListConnectionEstablished calls back here.
		/// </summary>
		public void GetPodcastList(PodcastListDelegate callBack)
		{
			Trace.WriteLine("GetPodcastList()", TraceLevel.Info);
			WebDistributionSettingsSpecified();
			if (callBack != null)
			{
				m_callBackList.Add(new CallBackFunction(callBack, m_ftpConnection.Client, CallBackFunctionType.List, false));
			}
			// Lets an unexpected disconnect during the listing be reported as a listing failure.
			m_ftpConnection.m_gettingPodcastList = true;
			if (!m_ftpConnection.Client.Connected || !m_ftpConnection.Client.LoggedIn)
			{
				Trace.WriteLine("GetPodcastList() : Creating a connection", TraceLevel.Info);
				TestConnectionResultDelegate connectedCallBack = new TestConnectionResultDelegate(ListConnectionEstablished);
				FtpConnect(connectedCallBack);
			}
			else
			{
				Trace.WriteLine("GetPodcastList() : Retrieving Podcast List for \"" + PodcastFolder + "\"", TraceLevel.Info);
				m_ftpConnection.Client.ChangeWorkingDirectory(PodcastFolder);
				m_ftpConnection.Client.List(new string[0]);
			}
			Trace.WriteLine("GetPodcastList() Done", TraceLevel.Info);
		}
		#endregion
		#region Password checking and encryption
		/// <summary>
		/// Null and empty count as equal on both sides, so with no stored password an empty entry
		/// passes.
		/// </summary>
		public bool CheckPassword(String password)
		{
			string oldPassword = (m_password != null) ? m_password : "";
			string newPassword = (password != null) ? password : "";
			if (newPassword != oldPassword)
			{
				return false;
			}
			return true;
		}

		public string Encrypt(String original)
		{
			return original;
		}

		/// <summary>
		/// For a file read in plain form each character is shifted down by its position plus one;
		/// "bd" gives 'b'−1 = 'a' and 'd'−2 = 'b', so "ab". Values from an encrypted file, and null
		/// or empty values, are returned as they are.
		/// </summary>
		private string Decrypt(String encrypted)
		{
			if (EncryptedConfiguration)
			{
				return encrypted;
			}
			if (string.IsNullOrEmpty(encrypted))
			{
				return encrypted;
			}
			char[] origCharArray = encrypted.ToCharArray();
			int length;
			for (length = 0; length < origCharArray.Length; length++)
			{
				origCharArray[length] = (char)(origCharArray[length] - (char)(length + 1));
			}
			string decrypted = new string(origCharArray);
			return decrypted;
		}
		#endregion
		#region Get Instance and Reset
		/// <summary>
		/// Gets the unique podcast settings instance.
		/// </summary>
		public static PodcastConfiguration GetInstance()
		{
			// Creates the single instance lazily on first access.
			if (m_instance == null)
			{
				m_instance = new PodcastConfiguration();
			}
			return m_instance;
		}

		/// <summary>
		/// Disconnects and drops the main client and its event subscriptions; the next Client
		/// access builds a new FtpClient, and the next FtpConnect subscribes again.
		/// </summary>
		public void Reset()
		{
			if (m_ftpConnection.Client != null)
			{
				m_ftpConnection.Client.Disconnect();
				m_ftpConnection.Dispose();
			}
		}
		#endregion
		#region Test Connection
		/// <summary>
		/// Client used only for connection tests, kept apart from m_ftpConnection with its own
		/// handlers; testClient_ControlDisconnect sets it back to null.
		/// </summary>
		private FtpClient m_testClient = null;
		private string m_testFolder;
		private string m_testFilename;
		private TestConnectionResultDelegate m_testCallback;
		/// <summary>
		/// Anonymous form: logs in as "anonymous" with a fixed e-mail-style password.
		/// </summary>
		public bool TestConnection(string ftpAddress, int port, string podcastFolder, string webAddress, bool checkPermissions, TestConnectionResultDelegate callback)
		{
			return TestConnection(ftpAddress,port,"anonymous","user@domain.com",podcastFolder,webAddress,checkPermissions,callback);
		}
		/// <summary>
		/// Runs the test synchronously: connect, make a folder, upload a temporary file, delete it,
		/// remove the folder, disconnect. Always returns true; the outcome reaches callback from
		/// testClient_ControlDisconnect.
		/// </summary>
		public bool TestConnection(string ftpAddress, int port, string ftpUserName, string ftpPassword, string podcastFolder, string webAddress, bool checkPermissions, TestConnectionResultDelegate callback)
		{
			Trace.WriteLine("Testing connection...", TraceLevel.Info);
			if (m_testClient == null)
			{
				m_testClient = new FtpClient();
			}
			m_testCallback = callback;
			m_testFolder = podcastFolder;
			m_testClient.Username = ftpUserName;
			m_testClient.Password = ftpPassword;
			m_testClient.Log = new StreamWriter(new FtpLogStream());
			m_testClient.AutoLogin = true;
			m_testClient.ControlConnectFailure += new FtpClientConnectEventHandler(testClient_ControlConnectFailure);
			m_testClient.FileActionStatus += new FtpClientFileActionEventHandler(testClient_FileActionStatus);
			m_testClient.DirectoryStatus += new FtpClientDirectoryEventHandler(testClient_DirectoryStatus);
			m_testClient.LoginStatus += new FtpClientLoginEventHandler(testClient_LoginStatus);
			m_testClient.Timeout += new TimeoutEventHandler(testClient_Timeout);
			m_testClient.ControlDisconnect += new FtpClientDisconnectEventHandler(testClient_ControlDisconnect);
			m_testClient.DataDisconnect += new FtpClientDisconnectEventHandler(testClient_DataDisconnect);
			try
			{
				try
				{
					IPAddress addressToConnect = IPAddress.Parse(ftpAddress);
					m_testClient.Connect(addressToConnect, port);
				}
				catch (System.FormatException)
				{
					m_testClient.Connect(ftpAddress, port);
				}
				// The order matters: the upload goes into the new folder, the delete removes that
				// file, and the folder can be removed only once it is empty.
				TestMakeDirectory(null);
				TestUploadFile(null);
				TestDeleteFile(null);
				TestDeleteDirectory(null);
				m_testClient.Disconnect();
			}
			catch (System.ArgumentException ae)
			{
				// Errors are routed through the disconnect handler as unplanned, so the callback
				// and the handler cleanup run for them as well.
				testClient_ControlDisconnect(this, new FtpClientDisconnectEventArgs(false, ae.Message));
			}
			catch (FtpException fex)
			{
				testClient_ControlDisconnect(this, new FtpClientDisconnectEventArgs(false, fex.Message));
			}
			m_testFolder = null;
			m_testFilename = null;
			return true;
		}

		/// <summary>
		/// Lets a caller abort a running test; a null client means no test is in progress.
		/// </summary>
		public void TestDisconnect(string reason)
		{
			if (m_testClient != null)
			{
				m_testClient.DisconnectAll(false, reason, null);
			}
		}

		/// <summary>
		/// Appends the timed name directly to the podcast folder, so "/pod/" gives "/pod/Test" plus
		/// ten digits and "/pod" gives "/podTest" plus ten digits; any trailing slash is trimmed
		/// before the folder is made.
		/// </summary>
		private bool TestMakeDirectory(CallBackFunction callBackFunction)
		{
			string friendlyFoldername = GetFriendlyTestFolderName();
			m_testFolder += friendlyFoldername;
			m_testFolder = m_testFolder.TrimEnd(new char[] { '/' });
			m_testClient.MakeDirectory(m_testFolder);
			return true;
		}

		/// <summary>
		/// Writes a one-line temporary file; the remote copy keeps the temporary file's name, which
		/// TestDeleteFile uses.
		/// </summary>
		private bool TestUploadFile(CallBackFunction callbackFunction)
		{
			string filename = System.IO.Path.GetTempFileName();
			using (StreamWriter sw = File.CreateText(filename))
			{
				sw.WriteLine("This is a Test file");
				sw.Close();
			}
			m_testFilename = Path.GetFileName(filename);
			m_testClient.ChangeWorkingDirectory(m_testFolder);
			m_testClient.Upload(new String[] { filename });
			return true;
		}

		private bool TestDeleteFile(CallBackFunction callbackFunction)
		{
			m_testClient.Delete(m_testFolder + "/" + m_testFilename);
			return true;
		}

		/// <summary>
		/// Steps out of the test folder first, since TestUploadFile made it the working directory.
		/// </summary>
		private bool TestDeleteDirectory(CallBackFunction callbackFunction)
		{
			m_testClient.ChangeDirectoryUp();
			m_testClient.RemoveDirectory(m_testFolder);
			return true;
		}

		/// <summary>
		/// Only an unplanned data-channel drop aborts the test.
		/// </summary>
		private void testClient_DataDisconnect(object sender, FtpClientDisconnectEventArgs e)
		{
			if (!e.Planned)
			{
				m_testClient.DisconnectAll(false, e.Message, null);
			}
		}

		/// <summary>
		/// Final step of every test: notifies the caller, success for a planned disconnect and the
		/// message otherwise, then unsubscribes all seven handlers and drops the client so the next
		/// TestConnection starts with a new FtpClient.
		/// </summary>
		private void testClient_ControlDisconnect(object sender, FtpClientDisconnectEventArgs e)
		{
			if (e.Planned)
			{
				m_testCallback.Invoke(this, new ConnectionEstablishedEventArgs(true, ""));
			}
			else
			{
				m_testCallback.Invoke(this, new ConnectionEstablishedEventArgs(false, e.Message));
			}
			m_testCallback = null;
			m_testClient.ControlConnectFailure -= new FtpClientConnectEventHandler(testClient_ControlConnectFailure);
			m_testClient.FileActionStatus -= new FtpClientFileActionEventHandler(testClient_FileActionStatus);
			m_testClient.DirectoryStatus -= new FtpClientDirectoryEventHandler(testClient_DirectoryStatus);
			m_testClient.LoginStatus -= new FtpClientLoginEventHandler(testClient_LoginStatus);
			m_testClient.Timeout -= new TimeoutEventHandler(testClient_Timeout);
			m_testClient.ControlDisconnect -= new FtpClientDisconnectEventHandler(testClient_ControlDisconnect);
			m_testClient.DataDisconnect -= new FtpClientDisconnectEventHandler(testClient_DataDisconnect);
			m_testClient = null;
		}

		private void testClient_Timeout(object sender, TimeoutEventArgs e)
		{
			m_testClient.DisconnectAll(false, "Connection timed out!", null);
		}

		/// <summary>
		/// Each failure event passes the server response as the reason given to DisconnectAll.
		/// </summary>
		private void testClient_LoginStatus(object sender, FtpClientLoginEventArgs e)
		{
			if (e.Failed)
			{
				m_testClient.DisconnectAll(false, e.Response, e);
			}
		}

		private void testClient_DirectoryStatus(object sender, FtpClientDirectoryEventArgs e)
		{
			if (e.Failed)
			{
				m_testClient.DisconnectAll(false, e.Response, e);
			}
		}

		private void testClient_FileActionStatus(object sender, FtpClientFileActionEventArgs e)
		{
			if (e.Failed)
			{
				m_testClient.DisconnectAll(false, e.Response, e);
			}
		}

		/// <summary>
		/// A failed control connection is reported the same way as an unplanned disconnect.
		/// </summary>
		private void testClient_ControlConnectFailure(object sender, FtpClientConnectEventArgs e)
		{
			testClient_ControlDisconnect(sender, new FtpClientDisconnectEventArgs(false, e.Message));
		}
		#endregion
		#region FTP Connection class
		/// <summary>
		/// The FtpConnection class provides a simple way to create events and remove them without
		/// risking inadvertently adding the same event twice which would generate the same event twice
		/// and also eliminate the need to remove these event handling lines in Dispose.
		/// </summary>
		class FtpConnection
		{
			/// <summary>
			/// Created lazily by Client; the Handle* methods use the field directly and expect it
			/// to exist.
			/// </summary>
			private FtpClient m_ftpClient;
			private PodcastConfiguration m_parent;
			/// <summary>
			/// Set by GetPodcastList and cleared when the listing finishes or fails; makes an
			/// unplanned disconnect report a listing failure.
			/// </summary>
			public bool m_gettingPodcastList;

			public FtpConnection(PodcastConfiguration parent)
			{
				m_parent = parent;
			}

			#region Events
			/// <summary>
			/// One flag per event group records whether its handler is attached, so Handle*(true)
			/// never subscribes twice and Handle*(false) removes only a handler that was attached.
			/// </summary>
			private bool m_handlingConnectionEvent;
			private bool m_handlingDirectoryStatusEvent;
			private bool m_handlingDisconnectionEvent;
			private bool m_handlingFileActionStatusEvent;
			private bool m_handlingListReceivedEvent;
			private bool m_handlingLoginStatusEvent;
			public void HandleConnectionEvent(bool handleEvent)
			{
				if (handleEvent)
				{
					if (!m_handlingConnectionEvent)
					{
						m_handlingConnectionEvent = true;
						m_ftpClient.ControlConnectSuccess += new FtpClientConnectEventHandler(ftpClient_ConnectionEstablished);
						m_ftpClient.ControlConnectFailure += new FtpClientConnectEventHandler(ftpClient_ConnectionEstablished);
					}
				}
				else
				{
					if (m_handlingConnectionEvent)
					{
						m_handlingConnectionEvent = false;
						m_ftpClient.ControlConnectSuccess -= new FtpClientConnectEventHandler(ftpClient_ConnectionEstablished);
						m_ftpClient.ControlConnectFailure -= new FtpClientConnectEventHandler(ftpClient_ConnectionEstablished);
					}
				}
			}

			public void HandleDirectoryStatusEvent(bool handleEvent)
			{
				if (handleEvent)
				{
					if (!m_handlingDirectoryStatusEvent)
					{
						m_handlingDirectoryStatusEvent = true;
						m_ftpClient.DirectoryStatus += new FtpClientDirectoryEventHandler(ftpClient_DirectoryStatus);
					}
				}
				else
				{
					if (m_handlingDirectoryStatusEvent)
					{
						m_handlingDirectoryStatusEvent = false;
						m_ftpClient.DirectoryStatus -= new FtpClientDirectoryEventHandler(ftpClient_DirectoryStatus);
					}
				}
			}

			public void HandleDisconnectionEvent(bool handleEvent)
			{
				if (handleEvent)
				{
					if (!m_handlingDisconnectionEvent)
					{
						m_handlingDisconnectionEvent = true;
						m_ftpClient.ControlDisconnect += new FtpClientDisconnectEventHandler(ftpClient_ControlDisconnect);
						m_ftpClient.DataDisconnect += new FtpClientDisconnectEventHandler(ftpClient_DataDisconnect);
					}
				}
				else
				{
					if (m_handlingDisconnectionEvent)
					{
						m_handlingDisconnectionEvent = false;
						m_ftpClient.ControlDisconnect -= new FtpClientDisconnectEventHandler(ftpClient_ControlDisconnect);
						m_ftpClient.DataDisconnect -= new FtpClientDisconnectEventHandler(ftpClient_DataDisconnect);
					}
				}
			}

			public void HandleFileActionStatusEvent(bool handleEvent)
			{
				if (handleEvent)
				{
					if (!m_handlingFileActionStatusEvent)
					{
						m_handlingFileActionStatusEvent = true;
						m_ftpClient.FileActionStatus += new FtpClientFileActionEventHandler(ftpClient_FileActionStatus);
					}
				}
				else
				{
					if (m_handlingFileActionStatusEvent)
					{
						m_handlingFileActionStatusEvent = false;
						m_ftpClient.FileActionStatus -= new FtpClientFileActionEventHandler(ftpClient_FileActionStatus);
					}
				}
			}

			public void HandleListReceivedEvent(bool handleEvent)
			{
				if (handleEvent)
				{
					if (!m_handlingListReceivedEvent)
					{
						m_handlingListReceivedEvent = true;
						m_ftpClient.ListReceived += new FtpClientListReceivedEventHandler(ftpClient_ListReceived);
					}
				}
				else
				{
					if (m_handlingListReceivedEvent)
					{
						m_handlingListReceivedEvent = false;
						m_ftpClient.ListReceived -= new FtpClientListReceivedEventHandler(ftpClient_ListReceived);
					}
				}
			}

			public void HandleLoginStatusEvent(bool handleEvent)
			{
				if (handleEvent)
				{
					if (!m_handlingLoginStatusEvent)
					{
						m_handlingLoginStatusEvent = true;
						m_ftpClient.LoginStatus += new FtpClientLoginEventHandler(ftpClient_LogInStatus);
					}
				}
				else
				{
					if (m_handlingLoginStatusEvent)
					{
						m_handlingLoginStatusEvent = false;
						m_ftpClient.LoginStatus -= new FtpClientLoginEventHandler(ftpClient_LogInStatus);
					}
				}
			}

			/// <summary>
			/// Detaches every handler before dropping the client; the flags return to false, so the
			/// next FtpConnect attaches them to the new client.
			/// </summary>
			public void Dispose()
			{
				HandleConnectionEvent(false);
				HandleDirectoryStatusEvent(false);
				HandleDisconnectionEvent(false);
				HandleFileActionStatusEvent(false);
				HandleListReceivedEvent(false);
				HandleLoginStatusEvent(false);
				m_ftpClient = null;
			}
			#endregion

			/// <summary>
			/// Creates a client with a log writer on first access; the setter replaces the client
			/// without moving any handlers.
			/// </summary>
			public FtpClient Client
			{
				get
				{
					if (m_ftpClient == null)
					{
						m_ftpClient = new FtpClient();
						m_ftpClient.Log = new StreamWriter(new FtpLogStream());
					}
					return m_ftpClient;
				}
				set
				{
					m_ftpClient = value;
				}
			}
			#region ftpClient event handlers
			/// <summary>
			/// Only traces the outcome; connection results reach callers through the login-status
			/// event.
			/// </summary>
			public void ftpClient_ConnectionEstablished(object sender, FtpClientConnectEventArgs e)
			{
				Trace.WriteLine("ConnectionEstablished", TraceLevel.Info);
				FtpClient ftpClient = (FtpClient) sender;
				if (e.Connected)
				{
					Trace.WriteLine("Connection Established.", TraceLevel.Info);
				}
				else
				{
					Trace.WriteLine("Connection Failed!", TraceLevel.Info);
				}
				Trace.WriteLine("ConnectionEstablished Done", TraceLevel.Info);
			}

			#region Make Directory Status
			/// <summary>
			/// Reply code 257 is the FTP "pathname created" reply; anything else fails the
			/// make-directory step of a permission check.
			/// </summary>
			public void ftpClient_DirectoryStatus(object sender, FtpClientDirectoryEventArgs e)
			{
				Trace.WriteLine("MakeFolderStatus", TraceLevel.Info);
				FtpClient ftpClient = sender as FtpClient;
				if (ftpClient == null)
				{
					throw new NullReferenceException("ftpClient");
				}
				if ((e.Status == FtpClientDirectoryEventArgs.DirectoryStatus.Created)
						&& (e.OpCode == 257))
				{
					m_parent.ReportResult(true, null, CallBackFunctionType.TestMakeDirectory, ftpClient);
				}
				else
				{
					m_parent.ReportResult(false, "Unable to make a new folder.", CallBackFunctionType.TestMakeDirectory, ftpClient);
				}
			}
			#endregion

			#region Control Disconnect
			/// <summary>
			/// Control and data disconnects are handled the same way.
			/// </summary>
			public void ftpClient_ControlDisconnect(object sender, FtpClientDisconnectEventArgs e)
			{
				ftpClient_DataDisconnect(sender, e);
			}

			/// <summary>
			/// Unplanned drop: a listing in progress gets a retry hint; a deletion in progress is
			/// reported as successful only if the last command sent was QUIT. A planned disconnect
			/// during a deletion is always reported as success.
			/// </summary>
			public void ftpClient_DataDisconnect(object sender, FtpClientDisconnectEventArgs e)
			{
				if (!e.Planned)
				{
					if (m_gettingPodcastList)
					{
						m_gettingPodcastList = false;
						m_parent.PodcastListFailureMessage(e.Message + "; please try again.");
					}
					else if (m_parent.m_deletingPodcasts)
					{
						if (m_parent.PodcastDeletionStatus != null)
						{
							if (m_ftpClient.LastSentCommand.Contains("QUIT"))
							{
								m_parent.PodcastDeletionStatus(this, new DeletePodcastEventArgs(true, "", "Podcast deletion cycle completed successfully.", true));
							}
							else
							{
								m_parent.PodcastDeletionStatus(this, new DeletePodcastEventArgs(false, "", "Podcast deletion cycle failed:\n" + e.Message, true));
							}
							m_parent.m_deletingPodcasts = false;
						}
					}
				}
				else if (m_parent.m_deletingPodcasts)
				{
					if (m_parent.PodcastDeletionStatus != null)
					{
						m_parent.PodcastDeletionStatus(this, new DeletePodcastEventArgs(true, "", "Podcast deletion cycle completed successfully.", true));
						m_parent.m_deletingPodcasts = false;
					}
				}
			}
			#endregion

			#region File Action Status
			/// <summary>
			/// Uses the last command text to tell which file a reply belongs to: "DELE
			/// /pod/ep1/rss.xml" yields "/pod/ep1/rss.xml" after stripping "DELE ". Successes are
			/// reported only for names containing ".xml"; every failure is reported.
			/// </summary>
			public void ftpClient_FileActionStatus(object sender, FtpClientFileActionEventArgs e)
			{
				string lastCommand = m_ftpClient.LastSentCommand;
				if (lastCommand.Contains("DELE"))
				{
					if (e.Succeeded)
					{
						if (lastCommand.Contains(".xml") && (m_parent.PodcastDeletionStatus != null))
						{
							m_parent.PodcastDeletionStatus(this, new DeletePodcastEventArgs(true, lastCommand.Substring("DELE".Length + 1), "Podcast deleted successfully.", false));
						}
					}
					else
					{
						if (m_parent.PodcastDeletionStatus != null)
						{
							m_parent.PodcastDeletionStatus(this, new DeletePodcastEventArgs(false, lastCommand.Substring("DELE".Length + 1), e.Response, false));
						}
					}
				}
			}
			#endregion

			#region List Received
			/// <summary>
			/// The first reply of a listing is PodcastFolder's contents and queues its
			/// subdirectories; each later reply is one subfolder, recorded if it holds a feed file.
			/// Example with folders A and B, only A holding a feed: reply 1 queues both and lists
			/// A; reply 2 records A and lists B; reply 3 finds the queue empty, so the client
			/// disconnects and the callback gets an enumerator over A.
			/// </summary>
			public void ftpClient_ListReceived(object sender, FtpClientListReceivedEventArgs e)
			{
				Trace.WriteLine("ListReceived()", TraceLevel.Info);
				string podcastFolder;
				// The lock serialises changes to the shared listing fields with any other reply
				// handled at the same time.
				lock (PodcastConfiguration.Lock)
				{
					if (!m_parent.m_receivedPodcastFolderList)
					{
						m_parent.m_receivedPodcastFolderList = true;
						m_parent.m_PodcastFolderList.Clear();
						m_parent.m_publishedPodcast.Clear();
						foreach (FtpFileInfo file in e.FileList)
						{
							if (file.IsDirectory)
							{
								Trace.WriteLine("Filename: " + file.Name, TraceLevel.Info);
								m_parent.m_PodcastFolderList.Add(file);
							}
						}
					}
					else
					{
						foreach (FtpFileInfo file in e.FileList)
						{
							if (!file.IsDirectory)
							{
								if ((file.Name == RssFeedFileName) || (file.Name == "PodcastRssFeed.xml"))
								{
									Trace.WriteLine("Add Podcast to list: " + m_parent.m_podcastFolderName, TraceLevel.Info);
									m_parent.m_podcastDirectoryList.Add(e.Directory);
									m_parent.m_publishedPodcast.Add(new PodcastDetails(m_parent.m_podcastFolderName, file.Date, e.Directory));
									// One feed file is enough; the rest of the folder's entries
									// are skipped.
									break;
								}
							}
						}
					}
				}
				{
					// The next folder's name is saved before its LIST is sent, so the reply can be
					// labelled with it.
					if (m_parent.m_PodcastFolderList.Count > 0)
					{
						m_parent.m_podcastFileInfo = m_parent.m_PodcastFolderList[0];
						podcastFolder = m_parent.PodcastFolder + m_parent.m_PodcastFolderList[0].Name + "/";
						m_parent.m_podcastFolderName = m_parent.m_PodcastFolderList[0].Name;
						m_ftpClient.ChangeWorkingDirectory(podcastFolder);
						m_parent.m_PodcastFolderList.RemoveAt(0);
						m_ftpClient.List(new string[0]);
					}
					else
					{
						lock (PodcastConfiguration.Lock)
						{
							// Flags are reset before Disconnect so the disconnect handler does not
							// report this finished listing as a failure.
							m_parent.m_receivedPodcastFolderList = false;
							m_gettingPodcastList = false;
						}
						m_ftpClient.Disconnect();
						m_parent.PodcastList((System.Collections.IEnumerator) m_parent.m_publishedPodcast.GetEnumerator());
					}
				}
				Trace.WriteLine("ListReceived() Done", TraceLevel.Info);
			}
			#endregion

			#region LogIn Status
			/// <summary>
			/// This event is fired when ftp's Login status changes.
			/// </summary>
			/// <param name="sender">The ftp object which has triggered this event.</param>
			/// <param name="e">The values sent with the event handler.</param>
			public void ftpClient_LogInStatus(object sender, FtpClientLoginEventArgs e)
			{
				Trace.WriteLine("LogInStatus", TraceLevel.Info);
				// 331 asks for the password and is an intermediate step of login, so it is ignored
				// and the final reply decides.
				if (e.OpCode != 331)
				{
					if (e.Failed)
					{
						// On failure the LogIn callback is told first, then the client is
						// disconnected.
						m_parent.SendLogInStatusMessage(sender, e);

						FtpClient ftpClient = sender as FtpClient;
						if (ftpClient != null)
						{
							ftpClient.Disconnect();
						}
					}
					else
					{
						// A successful login goes to the permission-check chain when one is
						// queued, otherwise to the LogIn callback.
						if (!m_parent.IsPermissionsCheckNeeded(sender, e))
						{
							m_parent.SendLogInStatusMessage(sender, e);
						}
					}
				}
				Trace.WriteLine("LogInStatus Done", TraceLevel.Info);
			}
			#endregion
			#endregion
		}
		#endregion

		#region FolderToDelete class
		/// <summary>
		/// Folder path under PodcastFolder and the bare file names inside it, deleted in list order
		/// before the folder itself is removed.
		/// </summary>
		class FolderToDelete
		{
			public string FolderName;
			public List<String> FileList;
			public FolderToDelete()
			{
				FileList = new List<String>();
			}
		}
		#endregion
	}
}
