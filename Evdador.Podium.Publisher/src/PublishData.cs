using System;
using System.Collections.Generic;
using System.IO;

namespace Evdador.Podium
{
	/// <summary>
	/// Holds the account, server and upload settings needed for publish and check operations.
	/// </summary>
	public class PublishData
	{
		/// <summary>
		/// Maps a remote destination directory to the local source file paths to be uploaded there.
		/// </summary>
		public class FileUploadDirectoryMap
		{
			private string m_destinationDirectory;
			/// <summary>
			/// The remote directory target for uploads.
			/// </summary>
			public string DestinationDirectory
			{
				get { return m_destinationDirectory; }
			}

			private List<string> m_sourceFiles;
			/// <summary>
			/// List of files associated with a destination directory, for uploads.
			/// </summary>
			public List<string> SourceFiles
			{
				get { return m_sourceFiles; }
			}

			/// <summary>
			/// Constructor.
			/// </summary>
			/// <param name="directory">The remote directory that this object represents.</param>
			public FileUploadDirectoryMap(string directory)
			{
				m_destinationDirectory = directory;
				m_sourceFiles = new List<string>();
			}
		}

		/// <summary>
		/// This class provides a list of mappings between local files and remote directories for performing uploads.
		/// </summary>
		public class FileUploadList : List<FileUploadDirectoryMap>
		{
			/// <summary>
			/// Add a source file and a destination directory pair to the list.
			/// If the destination directory specified doesn't exist already, it is created.
			/// </summary>
			/// <param name="sourcePath">Local source file to be uploaded.</param>
			/// <param name="destinationDir">Remote target directory for upload.</param>
			public void Add(string sourcePath, string destinationDir)
			{
				if (sourcePath == null || sourcePath == "")
					throw new ArgumentException("Invalid source path to upload.", "sourcePath");
				if (destinationDir == null || destinationDir == "")
					throw new ArgumentException("Invalid destination directory for upload.", "destinationDir");

				FileUploadDirectoryMap fudm = null;

				// The file must exist when it is queued, and its length is read again only when
				// the upload starts.
				if (!File.Exists(sourcePath))
					throw new FileNotFoundException("Source file cannot be found!", sourcePath);

				foreach (FileUploadDirectoryMap tempFudm in this)
				{
					// Matching is an exact, case-sensitive comparison, so "/pod" and "/pod/"
					// become separate blocks.
					if (tempFudm.DestinationDirectory == destinationDir)
					{
						fudm = tempFudm;
						break;
					}
				}

				if (fudm == null)
				{
					// Reaching here means the destination directory doesn't exist
					// in our list of FileUploadDirectoryMaps, so we need to create one
					fudm = new FileUploadDirectoryMap(destinationDir);
					// Blocks keep the order in which their directories were first added, and they
					// are uploaded in that order.
					base.Add(fudm);
				}

				fudm.SourceFiles.Add(sourcePath);
			}
		}

		private string m_username;
		/// <summary>
		/// The username for publish account.
		/// </summary>
		public string Username
		{
			get { return m_username; }
			set { m_username = value; }
		}

		private string m_password;
		/// <summary>
		/// The password for publish account.
		/// </summary>
		public string Password
		{
			get { return m_password; }
			set { m_password = value; }
		}

		private string m_serverAddress;
		/// <summary>
		/// The DNS URI or IP address for remote FTP server.
		/// </summary>
		public string ServerAddress
		{
			get { return m_serverAddress; }
			set { m_serverAddress = value; }
		}

		private int m_serverPort;
		/// <summary>
		/// The TCP port number for the remote FTP server.
		/// </summary>
		public int ServerPort
		{
			get { return m_serverPort; }
			set
			{
				// A value of 0 is rejected here even though the constructor leaves the port at 0
				// until it is set.
				if (value < 1)
					throw new ArgumentOutOfRangeException();
				m_serverPort = value;
			}
		}

		private FileUploadList m_uploadList;
		/// <summary>
		/// Returns a FileUploadList describing all mappings of source and destinations for uploads. 
		/// </summary>
		public FileUploadList UploadList
		{
			get { return m_uploadList; }
			set { m_uploadList = value; }
		}

		private string m_publishDestination;
		/// <summary>
		/// The remote destination directory for uploads.
		/// </summary>
		public string PublishDestination
		{
			get { return m_publishDestination; }
			set { m_publishDestination = value; }
		}

		/// <summary>
		/// Test for validity of PublishData.
		/// </summary>
		public bool ValidForPublish
		{
			get
			{
				// Requires at least one queued block, because UploadNextBlock indexes the list
				// without checking its bounds.
				return (ValidForCheck && UploadList.Count > 0);
			}
		}

		/// <summary>
		/// Tests for validity of PublishData.
		/// </summary>
		public bool ValidForCheck
		{
			get
			{
				// The port is not checked, so a port still at 0 passes this test.
				return !(string.IsNullOrEmpty(ServerAddress) || string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(Password));
			}
		}

		/// <summary>
		/// Basic constructor.
		/// </summary>
		public PublishData()
		{
			m_username = "";
			m_password = "";
			m_serverAddress = "";
			m_serverPort = 0;

			m_uploadList = new FileUploadList();
		}

		/// <summary>
		/// Adds a new file to put in the upload list with the default publish destination for remote directory.
		/// </summary>
		/// <param name="sourcePath">Fully qualified path to the source file for upload.</param>
		public void AddUpload(string sourcePath)
		{
			if (string.IsNullOrEmpty(m_publishDestination))
				throw new Exception("Destination folder must be set before upload can be added!");
			m_uploadList.Add(sourcePath, m_publishDestination);
		}

		/// <summary>
		/// Adds a new file to put in the upload list with a specified subdirectory of the remote publish destination folder as the destination.
		/// </summary>
		/// <param name="sourcePath">Fully qualified path to the source file for upload.</param>
		/// <param name="destinationSubFolder">Folder name of remote subdirectory for upload.</param>
		public void AddUpload(string sourcePath, string destinationSubFolder)
		{
			if (string.IsNullOrEmpty(m_publishDestination))
				throw new Exception("Destination folder must be set before upload can be added!");
			// Joins the parts with exactly one slash, so "/pod/" and "/ep1" give "/pod/ep1".
			m_uploadList.Add(sourcePath, m_publishDestination.TrimEnd('/') + "/" + destinationSubFolder.TrimStart('/'));
		}
	}
}
