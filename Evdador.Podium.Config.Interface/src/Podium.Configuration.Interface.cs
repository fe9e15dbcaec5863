using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Evdador.Diagnostics;
using Evdador.Network;

namespace Evdador.Podium.Config.Interface
{
	/// <summary>
	/// Event Arguments for list podcast event.
	/// </summary>
	public class ListPodcastsEventArgs
	{
		/// <summary>
		/// Only one of the failure message or the podcast list is set, depending on which
		/// constructor ran. The other stays null.
		/// </summary>
		bool m_succeeded;
		string m_failureMessage;
		IEnumerator m_podcastList;

		/// <summary>
		/// Initialises a new instance of the ListPodcastEventArgs for a failure message constructor.
		/// </summary>
		/// <param name="failureMessage">Failure message.</param>
		public ListPodcastsEventArgs( string failureMessage )
		{
			// A failure always leaves PodcastList null. Callers should check Succeeded before
			// reading it.
			m_failureMessage = failureMessage;
			m_succeeded = false;
		}

		/// <summary>
		/// Initialises a new instance of the ListPodcastEventArgs for a podcast list constructor.
		/// </summary>
		/// <param name="podcastList">List of podcasts.</param>
		public ListPodcastsEventArgs( IEnumerator podcastList )
		{
			// The enumerator is stored as passed. Reading it moves its position, so it can be read
			// only once unless the caller resets it.
			m_podcastList = podcastList;
			m_succeeded = true;
		}

		/// <summary>
		/// Returns true if creating the list was a success.
		/// </summary>
		public bool Succeeded
		{
			get { return m_succeeded; }
		}

		/// <summary>
		/// Returns the failure message.
		/// </summary>
		public string FailureMessage
		{
			get { return m_failureMessage; }
		}

		/// <summary>
		/// Returns the list of podcasts.
		/// </summary>
		public IEnumerator PodcastList
		{
			get { return m_podcastList; }
		}
	}

	/// <summary>
	/// Event arguments for connection established.
	/// </summary>
	public class ConnectionEstablishedEventArgs
	{
		string m_failureReason;
		bool m_success;

		/// <summary>
		/// Initialises a new instance of the ConnectionEstablishedEventArgs class.
		/// </summary>
		/// <param name="success">true or false s to whether the connection was established.</param>
		/// <param name="failureReason">Give the reason for the failure if not successful.</param>
		public ConnectionEstablishedEventArgs( bool success, string failureReason )
		{
			// The failure reason is stored whether or not success is true. Callers decide whether
			// it has any meaning.
			m_success = success;
			m_failureReason = failureReason;
		}

		/// <summary>
		/// Returns the failure message.
		/// </summary>
		public string FailureMessage
		{
			get { return m_failureReason; }
		}

		/// <summary>
		/// Returns success of connection attempted..
		/// </summary>
		public bool Success
		{
			get { return m_success; }
		}
	}

	/// <summary>
	/// Event arguments for when a podcast is deleted.
	/// </summary>
	public class DeletePodcastEventArgs
	{
		bool m_succeeded;
		string m_message;
		string m_podcastPath;
		/// <summary>
		/// CycleComplete lets one handler take a run of delete events and act once the last one
		/// arrives. Each event still reports its own success and message.
		/// </summary>
		bool m_cycleComplete;

		/// <summary>
		/// Initialises a new instance of the DeletePodcastEventArgs class.
		/// </summary>
		/// <param name="success">Was the podcast successfully deleted or not.</param>
		/// <param name="podcastPath">The active path of the podcast after the delete event has finished.</param>
		/// <param name="message">The message to tell the user if any failure occurs.</param>
		/// <param name="cycleComplete">Are there any more podcasts to delete.</param>
		public DeletePodcastEventArgs( bool success, string podcastPath, string message, bool cycleComplete )
		{
			m_succeeded = success;
			m_podcastPath = podcastPath;
			m_message = message;
			m_cycleComplete = cycleComplete;
		}

		/// <summary>
		/// Returns success of delete attempted.
		/// </summary>
		public bool Succeeded
		{
			get { return m_succeeded; }
		}

		/// <summary>
		/// The path and name of the podcast to be deleted.
		/// </summary>
		public string PodcastPath
		{
			get { return m_podcastPath; }
		}

		/// <summary>
		/// Message to tell user on failure
		/// </summary>
		public string Message
		{
			get { return m_message; }
		}

		/// <summary>
		/// Return true or false as to whether the current process is complete.
		/// </summary>
		public bool CycleComplete
		{
			get { return m_cycleComplete; }
		}
	}

	/// <summary>
	/// These delegates use plain event-argument classes that do not derive from EventArgs, so they
	/// are not EventHandler&lt;T&gt; types.
	/// </summary>
	public delegate void PodcastListDelegate( object sender, ListPodcastsEventArgs e );
	public delegate void TestConnectionResultDelegate( object sender, ConnectionEstablishedEventArgs connectionEstablished );
	public delegate void DeletePodcastEventHandler( object sender, DeletePodcastEventArgs deletePodcast );

	/// <summary>
	/// Well known place to allow log messages to be written to the event log.
	/// </summary>
	public class FtpLogStream : System.IO.MemoryStream
	{
		/// <summary>
		/// Reports a given message to the event log.
		/// </summary>
		public override void Write( byte[] buffer, int offset, int count )
		{
			// Each Write call is decoded on its own with the system default code page, so a
			// multi-byte character split across two calls is logged as two partial fragments.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append( System.Text.Encoding.Default.GetString( buffer, offset, count ) );
			string str = sb.ToString();

			// Any chunk containing the text PASS is treated as the FTP password command.
			// Any text before PASS is kept, and everything after the five characters starting at
			// PASS is replaced with one asterisk per character. For example, "PASS abc\r\n" gives a tail of five
			// characters and is logged as "PASS *****\r\n".
			if ( str.Contains( "PASS" ) )
			{
				// The tail still holds the trailing CR LF, so the masked length is the password
				// length plus two. The line break is then written again.
				int index = str.IndexOf( "PASS" );
				string pass = str.Length > index + 5 ? str.Substring( index + 5 ) : "";
				int length = pass.Length;

				System.Text.StringBuilder sbPass = new System.Text.StringBuilder( length );
				for ( int i = 0; i < length; i++ )
					sbPass.Append( "*" );

				str = str.Substring( 0, index ) + "PASS " + sbPass.ToString() + "\r\n";
			}

			// Nothing is kept in the underlying MemoryStream. The text goes only to the trace
			// listeners, prefixed so FTP traffic can be told apart.
			Trace.Write( "FTP: " + str );
		}
	}

	/// <summary>
	/// The class for holding data about each podcast that exists on the FTP server.
	/// </summary>
	public class PodcastDetails
	{
		private string m_podcastName;
		/// <summary>
		/// -1 marks a size that has not been worked out yet. It stays -1 when the
		/// name-and-directory constructor is used, and any real size is zero or more.
		/// </summary>
		private double m_currentSize = -1;
		private DateTime m_lastModified;
		private string m_directory;

		/// <summary>
		/// The name of the podcast.
		/// </summary>
		public string PodcastName
		{
			get { return m_podcastName; }
			set { m_podcastName = value; }
		}

		/// <summary>
		/// The current size of the podcast in octets.
		/// </summary>
		public double CurrentSize
		{
			get { return m_currentSize; }
			set { m_currentSize = value; }
		}

		/// <summary>
		/// When the podcast was last modified.
		/// </summary>
		public DateTime LastModified
		{
			get { return m_lastModified; }
			set { m_lastModified = value; }
		}

		/// <summary>
		/// What directory the podcast is stored in.
		/// </summary>
		public string Directory
		{
			get { return m_directory; }
			set { m_directory = value; }
		}

		/// <summary>
		/// Initialises a new instance of the PodcastDetails class with the name and directory of the podcast.  Size is waymarked to say that it hasn't been calculated yet.
		/// </summary>
		/// <param name="podcastName">Name of the podcast.</param>
		/// <param name="lastModified">The last modified date and time.</param>
		/// <param name="directory">The directory the podcast is located in.</param>
		public PodcastDetails( string podcastName, DateTime lastModified, string directory )
		{
			// Size keeps its -1 marker here. Only the constructor that takes a size replaces it.
			m_podcastName = podcastName;
			m_lastModified = lastModified;
			m_directory = directory;
		}

		/// <summary>
		/// Initialises a new instance of the PodcastDetails class with all values set, created from the FTP server stream.
		/// </summary>
		/// <param name="podcastName">Name of the podcast.</param>
		/// <param name="currentSize">Size of the podcast in Kb.</param>
		/// <param name="lastModified">The last modified date and time.</param>
		public PodcastDetails( string podcastName, double currentSize, DateTime lastModified )
		{
			// Directory stays null on this path. Only the other constructor sets it.
			m_podcastName = podcastName;
			m_lastModified = lastModified;
			m_currentSize = currentSize;
		}
	}

	/// <summary>
	/// Carries the state for the server permission checks across callbacks. The test folder and
	/// file names are filled in as the checks go on.
	/// </summary>
	internal class PermissionCheckArgs
	{
		string m_podcastRootFolder;
		string m_testFolderName;
		string m_testFileName;
		string m_testFullFileName;
		string m_webAddress;
		Publisher m_publisher;

		public PermissionCheckArgs( string podcastRootFolder, string webAddress )
		{
			m_podcastRootFolder = podcastRootFolder;
			m_webAddress = webAddress;
		}

		public string PodcastRootFolder
		{
			get { return m_podcastRootFolder; }
		}

		public string TestFolderName
		{
			get { return m_testFolderName; }
			set
			{
				// A trailing slash is added so a file name can be joined straight on. For example,
				// "test" becomes "test/". Null and empty values are stored unchanged.
				if ( !String.IsNullOrEmpty(value) && ( !value.EndsWith( "/" ) ) )
					value += "/";

				m_testFolderName = value;
			}
		}

		public string TestFileName
		{
			get { return m_testFileName; }
			set { m_testFileName = value; }
		}

		public string TestFullFileName
		{
			get { return m_testFullFileName; }
			set { m_testFullFileName = value; }
		}

		public Publisher Publish
		{
			get
			{
				// The Publisher is created on first use and then reused for every check that
				// shares these arguments. The check is not locked, so two threads reading it at
				// once could each create one.
				if ( m_publisher == null )
					m_publisher = new Publisher();

				return m_publisher;
			}
		}

		public string WebAddress
		{
			get { return m_webAddress; }
		}
	}

	/// <summary>
	/// States wether to do UI events for the events involving a call back involving TestConnection call back.
	/// </summary>
	public enum CallBackFunctionType
	{
		/// <summary>
		/// No UI events needed to do - LogIn event.
		/// </summary>
		LogIn,
		/// <summary>
		/// No UI events needed to do - List event.
		/// </summary>
		List,
		/// <summary>
		/// No UI events needed to do - PermissionCheck event.
		/// </summary>
		PermissionCheck,
		/// <summary>
		/// No UI events needed to do - TestMakeDirectory event.
		/// </summary>
		TestMakeDirectory,
		/// <summary>
		/// No UI events needed to do - TestDeleteDirectory event.
		/// </summary>
		TestDeleteDirectory,
		/// <summary>
		/// No UI events needed to do - TestUploadFile event.
		/// </summary>
		TestUploadFile,
		/// <summary>
		/// No UI events needed to do - TestAppendFile event.
		/// </summary>
		TestAppendFile,
		/// <summary>
		/// No UI events needed to do - TestListDirectory event.
		/// </summary>
		TestListDirectory,
		/// <summary>
		/// No UI events needed to do - TestDeleteFile event.
		/// </summary>
		TestDeleteFile,
		/// <summary>
		/// No UI events needed to do - TestURL event.
		/// </summary>
		TestURL
	}

	/// <summary>
	/// Bundles the callback with its kind, whether to close the FTP connection afterwards, and
	/// optional arguments, so the code that completes the work knows what to invoke.
	/// </summary>
	internal class CallBackFunction
	{
		Delegate m_method;
		CallBackFunctionType m_callBackFunctionType;
		bool m_closeConnection;
		object m_arguments;

		/// <summary>
		/// Initialises a new instance of the CallBackFunction class.
		/// </summary>
		/// <param name="method">The method to call back following a return from thread management.</param>
		/// <param name="ftpClient">The FTP Client through which all file I/O to and from the FTP server will be directed.  To utilise resident FTP connection.</param>
		/// <param name="callBackFunctionType">The type of call back function this is - does not require UI operations.</param>
		/// <param name="closeConnection">Should the FTP connection be closed down after this method has completed.</param>
		public CallBackFunction( Delegate method, FtpClient ftpClient, CallBackFunctionType callBackFunctionType, bool closeConnection )
		{
			// The ftpClient parameter is accepted but not stored, so this object holds no client
			// reference.
			m_method = method;
			m_callBackFunctionType = callBackFunctionType;
			m_closeConnection = closeConnection;
		}

		/// <summary>
		/// Initialises a new instance of the CallBackFunction class.
		/// </summary>
		/// <param name="method">The method to call back following a return from thread management.</param>
		/// <param name="ftpClient">The FTP Client through which all file I/O to and from the FTP server will be directed.  To utilise resident FTP connection.</param>
		/// <param name="callBackFunctionType">The type of call back function this is - does not require UI operations.</param>
		/// <param name="arguments">These arguments to be passed back into the call back function.</param>
		/// <param name="closeConnection">Should the FTP connection be closed down after this method has completed.</param>
		public CallBackFunction( Delegate method, FtpClient ftpClient, CallBackFunctionType callBackFunctionType, bool closeConnection, object arguments )
			: this( method, ftpClient, callBackFunctionType, closeConnection )
		{
			// Arguments stays null when the four-parameter constructor is used.
			m_arguments = arguments;
		}

		/// <summary>
		/// Returns the method that is to be called on it's return from thread management.
		/// </summary>
		public Delegate Method
		{
			get { return m_method; }
		}

		/// <summary>
		/// The callback function type.
		/// </summary>
		public CallBackFunctionType CallBackFunctionType
		{
			get { return m_callBackFunctionType; }
			// Unlike the other members, the type can be changed after construction. This lets one
			// callback object be moved on to the next stage.
			set { m_callBackFunctionType = value; }
		}

		/// <summary>
		/// Returns whether the FTP connection should be closed down after this method has finished.
		/// </summary>
		public bool CloseConnection
		{
			get { return m_closeConnection; }
		}

		/// <summary>
		/// The arguments that should be sent back to the call back function.
		/// </summary>
		public object Arguments
		{
			get { return m_arguments; }
		}
	}

	/// <summary>
	/// The distribution settings for the podcast.
	/// </summary>
	public class DistributionSettings
	{
		string m_ftpAddress;
		int m_port;
		string m_username;
		string m_password;
		bool m_anonymous;
		string m_podcastFolder;
		string m_webAddress;

		/// <summary>
		/// The FTP address the podcasts are located.
		/// </summary>
		public string FtpAddress
		{
			get { return m_ftpAddress; }
			set { m_ftpAddress = value; }
		}

		/// <summary>
		/// The FTP port the podcasts are located.
		/// </summary>
		public int Port
		{
			get { return m_port; }
			set { m_port = value; }
		}

		/// <summary>
		/// The FTP username used to access the podcasts.
		/// </summary>
		public string Username
		{
			get { return m_username; }
			set { m_username = value; }
		}

		/// <summary>
		/// The FTP password used to access the podcasts.
		/// </summary>
		public string Password
		{
			get { return m_password; }
			set { m_password = value; }
		}

		/// <summary>
		/// If the FTP username and password set to anonymous is required.
		/// </summary>
		public bool Anonymous
		{
			get { return m_anonymous; }
			set { m_anonymous = value; }
		}

		/// <summary>
		/// The podcast folder on the FTP server.
		/// </summary>
		public string PodcastFolder
		{
			get { return m_podcastFolder; }
			set { m_podcastFolder = value; }
		}

		/// <summary>
		/// The website address of where the podcasts are located.
		/// </summary>
		public string WebAddress
		{
			get { return m_webAddress; }
			set { m_webAddress = value; }
		}

		/// <summary>
		/// Initialises a new instance of the DistributionSettings class with just an FTP address, port and podcast folder.
		/// </summary>
		/// <param name="ftpAddress">The FTP address the podcasts are located.</param>
		/// <param name="port">The FTP port the podcasts are located.</param>
		/// <param name="podcastFolder">The podcast folder on the FTP server.</param>
		/// <param name="webAddress">The website address of where the podcasts are located.</param>
		public DistributionSettings( string ftpAddress, int port, string podcastFolder, string webAddress )
		{
			FtpAddress = ftpAddress;
			Port = port;
			// This constructor always sets anonymous login with fixed anonymous credentials and
			// marks Anonymous true. The other constructor always sets it false, whatever
			// credentials it is given.
			Username = "anonymous";
			Password = "user@domain.com";
			Anonymous = true;
			PodcastFolder = podcastFolder;
			WebAddress = webAddress;
		}

		/// <summary>
		/// Initialises a new instance of the DistributionSettings class with all values set.
		/// </summary>
		/// <param name="ftpAddress">The FTP address the podcasts are located.</param>
		/// <param name="port">The FTP port the podcasts are located.</param>
		/// <param name="username">The FTP username used to access the podcasts.</param>
		/// <param name="password">The FTP password used to access the podcasts.</param>
		/// <param name="podcastFolder">The podcast folder on the FTP server.</param>
		/// <param name="webAddress">The website address of where the podcasts are located.</param>
		public DistributionSettings( string ftpAddress, int port, string username, string password, string podcastFolder, string webAddress )
		{
			FtpAddress = ftpAddress;
			Port = port;
			Username = username;
			Password = password;
			Anonymous = false;
			PodcastFolder = podcastFolder;
			WebAddress = webAddress;
		}

		/// <summary>
		/// Initialises a new instance of the DistributionSettings class with just an FTP address, port and podcast folder.
		/// </summary>
		public DistributionSettings() : this( "", 21, "", "" )
		{
		}
	}

	#region Missing settings

	/// <summary>
	/// Possible missing settings in the configuration.
	/// </summary>
	public enum MissingSetting
	{
		/// <summary>
		/// Sets the FTP address missing setting.
		/// </summary>
		FtpAddress,
		/// <summary>
		/// Sets the FTP user name missing setting.
		/// </summary>
		FtpUserName,
		/// <summary>
		/// Sets the FTP password missing setting.
		/// </summary>
		FtpPassword,
		/// <summary>
		/// Sets the FTP port missing setting.
		/// </summary>
		FtpPort,
		/// <summary>
		/// Sets the podcast folder missing setting.
		/// </summary>
		PodcastFolder,
		/// <summary>
		/// Sets the web address missing setting.
		/// </summary>
		WebAddress
	}
	#endregion Missing settings

}
