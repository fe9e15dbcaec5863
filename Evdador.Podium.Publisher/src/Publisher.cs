using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.IO;
using System.Text;

using Evdador.Network;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium
{
	/// <summary>
	/// Provides a delegate for handling <see cref="Evdador.Podium.Publisher.PublishProgressChanged"/> events.
	/// </summary>
	public delegate void PublishProgressChangedEventHandler(object sender, PublishProgressChangedEventArgs e);

	/// <summary>
	/// Provides a delegate for handling <see cref="Evdador.Podium.Publisher.FilePublished"/> events.
	/// </summary>
	public delegate void FilePublishedEventHandler(object sender, FilePublishedEventArgs e);

	/// <summary>
	/// Provides a delegate for handling <see cref="Evdador.Podium.Publisher.PublishComplete"/> events.
	/// </summary>
	public delegate void PublishCompleteEventHandler(object sender, PublishCompleteEventArgs e);

	/// <summary>
	/// Provides a delegate for handling <see cref="Evdador.Podium.Publisher.PodcastChecked"/> events.
	/// </summary>
	public delegate void PodcastCheckEventHandler(object sender, PodcastCheckEventArgs e);

	/// <summary>
	/// Handles publishing operations to a remote FTP server. Only one publish operation can happen at
	/// a time per Publisher object.
	/// </summary>
	public class Publisher
	{
		/// <summary>
		/// Occurs when a publish operation has begun.
		/// </summary>
		public event EventHandler PublishStarted;
		/// <summary>
		/// Occurs when the progress of the current publish operation has changed.
		/// </summary>
		public event PublishProgressChangedEventHandler PublishProgressChanged;
		/// <summary>
		/// Occurs when a file has been uploaded.
		/// </summary>
		public event FilePublishedEventHandler FilePublished;
		/// <summary>
		/// Occurs when the current publish operation has finished.
		/// </summary>
		public event PublishCompleteEventHandler PublishComplete;
		/// <summary>
		/// Occurs when the publisher completes a Podcast file check.
		/// </summary>
		public event PodcastCheckEventHandler PodcastChecked;

		/// <summary>
		/// This enumeration defines the state of the Publisher.
		/// </summary>
		private enum State
		{
			Idle,
			Publishing,
			Validating
		}
		/// <summary>
		/// This enumeration defines sub-states of Publisher states.
		/// For example, subState "Checking" allows us to check for
		/// the existence of a remote directory before uploading.
		/// </summary>
		private enum SubState
		{
			Idle,
			Checking
		}

		private PublishData m_data;
		/// <summary>
		/// Gets or sets the PublishData for this Publisher. Required for all publish operations.
		/// </summary>
		public PublishData Data
		{
			get { return m_data; }
			set { m_data = value; }
		}

		private FtpClient m_ftpClient;
		private int m_currentUpload;
		private float m_progress;
		private long m_bytesToUpload, m_bytesUploaded, m_bytesLastUploaded;
		private State m_state;
		private SubState m_subState;
		private string m_podcastCheckPath;
		private Stack<string> m_makeDirStack;
		/// <summary>
		/// Returns the current progress of the publish operation, in percent-complete.
		/// </summary>
		public float Progress
		{
			get { return m_progress; }
		}

		/// <summary>
		/// Basic constructor.
		/// </summary>
		public Publisher()
		{
			m_state = State.Idle;
		}

		/// <summary>
		/// Constructor with arguments.
		/// </summary>
		/// <param name="data">PublishData object, containing user settings.</param>
		public Publisher(PublishData data)
			: this()
		{
			Data = data;
		}

		/// <summary>
		/// Shared by every Publisher instance because it is static, so progress updates from
		/// separate publishers serialize on this one object.
		/// </summary>
		private static object m_lock;
		protected static object Lock
		{
			get
			{
				if (m_lock == null)
				{
					object newObj = new object();
					// Only the first thread to swap in a non-null object wins, so all callers end
					// up locking the same instance even if several race here.
					object oldObj = System.Threading.Interlocked.CompareExchange(ref m_lock, newObj, null);
				}
				return m_lock;
			}
		}

		#region FtpClient Event Handlers

		private void HandleFtpEventException(Exception e, string sourceFunction)
		{
			if (e != null)
			{
				Trace.WriteLine("FTP: Unhandled exception in " + sourceFunction + "():");
				if (e.InnerException != null)
					Trace.WriteLine(e.InnerException.ToString());
				Trace.WriteLine(e.ToString());
			}
		}

		/// <summary>
		/// Called from FtpClient object when the control connection (port 21) is disconnected.
		/// </summary>
		private void ftpClient_ControlDisconnect(object sender, FtpClientDisconnectEventArgs e)
		{
			try
			{
				// A retrying client will reconnect on its own, so failure is reported only when no
				// retry is coming.
				if (!e.Planned && !m_ftpClient.WillRetry)
					OnPublishComplete(false, e.Message);
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_ControlDisconnect");
			}
		}

		/// <summary>
		/// Called from FtpClient object when the data connection is disconnected.
		/// </summary>
		private void ftpClient_DataDisconnect(object sender, FtpClientDisconnectEventArgs e)
		{
			try
			{
				if (!e.Planned)
					OnPublishComplete(false, e.Message);
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_DataDisconnect");
			}
		}

		/// <summary>
		/// Called from FtpClient object on changes to the status of a file transfer operation
		/// </summary>
		private void ftpClient_FileActionStatus(object sender, FtpClientFileActionEventArgs e)
		{
			try
			{
				if (e.Failed)
					OnPublishComplete(false, m_ftpClient.LastSentCommand + "\r\n" + e.Response);
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_FileActionStatus");
			}
		}

		/// <summary>
		/// Called from FtpClient object when the status of a directory operation (MKD, CWD, CHDIR) has changed.
		/// </summary>
		private void ftpClient_DirectoryStatus(object sender, FtpClientDirectoryEventArgs e)
		{
			try
			{
				if (m_state == State.Publishing)
				{
					if (e.Succeeded)
					{
						if (e.Status == FtpClientDirectoryEventArgs.DirectoryStatus.WorkingDirectory)
						{
							if (m_subState == SubState.Checking)
							{
								// We're at our requested directory, check for podcast to avoid duplicates
								m_ftpClient.GetDirectorySize(m_data.PublishDestination, true);
							}
							else
							{
								// m_currentUpload indexes the block being worked on, and
								// UploadNextBlock advances it before each directory change.
								PublishData.FileUploadDirectoryMap fudm = m_data.UploadList[m_currentUpload];
								if (DirectoryNamesMatch(e.DirectoryName, fudm.DestinationDirectory))
								{
									// During a retry the client resumes the pending transfer
									// itself, so queuing the files again would upload them twice.
									if (!m_ftpClient.Retrying)
										m_ftpClient.Upload(fudm.SourceFiles.ToArray());
								}
								else
								{
									// We're at an unexpected existing directory, no problem
									m_ftpClient.MakeDirectory(m_makeDirStack.Pop());
								}
							}
						}
						else if (e.Status == FtpClientDirectoryEventArgs.DirectoryStatus.Created)
						{
							PublishData.FileUploadDirectoryMap fudm = m_data.UploadList[m_currentUpload];
							if (DirectoryNamesMatch(e.DirectoryName, fudm.DestinationDirectory))
							{
								// The target folder has just been made, so changing into it again
								// yields a Current status that starts the upload.
								m_ftpClient.ChangeWorkingDirectory(e.DirectoryName);
							}
							else
							{
								try
								{
									// Pop throws on an empty stack, which would end the publish
									// here instead of looping.
									m_ftpClient.MakeDirectory(m_makeDirStack.Pop());
								}
								catch (Exception ex)
								{
									OnPublishComplete(false, ex.Message);
								}
							}
						}
					}
					else
					{
						if (e.Status == FtpClientDirectoryEventArgs.DirectoryStatus.WorkingDirectory)
						{
							if (m_subState == SubState.Checking)
							{
								m_subState = SubState.Idle;
								UploadNextBlock();
							}
							else
							{
								var root = m_data.UploadList[m_currentUpload].DestinationDirectory;
								string newDir = e.DirectoryName;
								try
								{
									// The missing folder is remembered so it can be created after
									// stepping up to its parent; for example, "/a/b/" trims to
									// "/a/b" and the parent is "/a/".
									m_makeDirStack.Push(newDir);

									// Get the path root for a subdirectory
									newDir = newDir.TrimEnd('/');
									// When the path has no slash, LastIndexOf returns -1, so the
									// substring is empty.
									m_ftpClient.ChangeWorkingDirectory(newDir.Substring(0, newDir.LastIndexOf('/') + 1));
								}
								catch (Exception ex)
								{
									OnPublishComplete(false, ex.Message);
								}
							}
						}
						else
						{
							// Failed, abort for now
							OnPublishComplete(false, m_ftpClient.LastSentCommand + "\r\n" + e.Response);
						}
					}
				}
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_DirectoryStatus");
			}
		}

		/// <summary>
		/// Called from FtpClient object when the upload of a file has completed.
		/// </summary>
		private void ftpClient_UploadComplete(object sender, FtpClientUploadCompleteEventArgs e)
		{
			try
			{
				// Notify anyone that another file has been uploaded
				if (FilePublished != null)
					FilePublished(this, new FilePublishedEventArgs(e.Filepath));

				// Only the last file of a block moves on, so each block's destination directory is
				// entered once.
				if (!e.UploadsPending)
				{
					// For example, with 3 blocks the final block is index 2, and finishing it ends
					// the publish.
					if (m_currentUpload < m_data.UploadList.Count - 1)
					{
						UploadNextBlock();
					}
					else
					{
						OnPublishComplete(true, "Upload complete!");
					}
				}
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_UploadComplete");
			}
		}

		/// <summary>
		/// Called from FtpClient object whenever the upload total bytes sent has changed.
		/// </summary>
		private void ftpClient_UploadProgress(object sender, FtpClientDataSentEventArgs e)
		{
			try
			{
				lock (Lock)
				{
					// DataSent counts bytes for the current file, so only the increase since the
					// last report is added; m_bytesLastUploaded is reset to 0 for each block.
					m_bytesUploaded += e.DataSent - m_bytesLastUploaded;
					m_bytesLastUploaded = e.DataSent;
					// For example, 512 of 2048 bytes gives 25. A total of 0 would divide by zero
					// as a float and give NaN or infinity without throwing.
					m_progress = (float)(m_bytesUploaded * 100) / (float)m_bytesToUpload;
					OnPublishProgressChanged(new PublishProgressChangedEventArgs(m_progress));
				}
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_UploadProgress");
			}
		}

		/// <summary>
		/// Called from FtpClient object when the client was able to contact the server.
		/// </summary>
		private void ftpClient_ClientConnectSuccess(object sender, FtpClientConnectEventArgs e)
		{
		}

		/// <summary>
		/// Called from FtpClient object when it was unable to contact the server.
		/// </summary>
		private void ftpClient_ClientConnectFailure(object sender, FtpClientConnectEventArgs e)
		{
			try
			{
				switch (m_state)
				{
					case State.Publishing:
						OnPublishComplete(false, "Failed to connect: " + e.Message);
						break;
					case State.Validating:
						OnPodcastChecked(false, false, 0, "Failed to connect: " + e.Message);
						break;
				}
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_ClientConnectFailure");
			}
		}

		/// <summary>
		/// Called from FtpClient object on updates to the login operation.
		/// </summary>
		private void ftpClient_LoginStatus(object sender, FtpClientLoginEventArgs e)
		{
			try
			{
				switch ((FtpServerResponses)e.OpCode)
				{
					case FtpServerResponses.LoggedIn:
						// While retrying, the logged-in reply belongs to a reconnect, and
						// restarting the upload there would reset progress.
						if (!m_ftpClient.Retrying)
						{
							if (m_state == State.Publishing)
								StartUpload();
							else if (m_state == State.Validating)
								m_ftpClient.List(m_podcastCheckPath);
						}
						break;
					case FtpServerResponses.LoginFailed:
						if (m_state == State.Publishing)
							OnPublishComplete(false, "Login failed: " + e.Response);
						else if (m_state == State.Validating)
							OnPodcastChecked(false, false, 0, "Login failed: " + e.Response);
						break;
				}
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_LoginStatus");
			}
		}

		private void ftpClient_ListReceived(object sender, FtpClientListReceivedEventArgs e)
		{
			try
			{
				if (m_state == State.Validating)
				{
					long size = 0;
					bool exists = e.FileList.Count > 0;
					if (exists)
						size = e.FileList[0].Size;
					OnPodcastChecked(true, exists, size, null);
				}
			}
			catch (Exception ex)
			{
				HandleFtpEventException(ex, "ftpClient_ListReceived");
			}
		}
		#endregion

		/// <summary>
		/// Aborts any current publish operation.
		/// </summary>
		public void AbortPublish()
		{
			// Only a connected client is torn down; the resulting planned disconnect does not
			// raise a failure.
			if (m_ftpClient != null && m_ftpClient.Connected)
				m_ftpClient.DisconnectAll(true, null, null);
		}

		/// <summary>
		/// Checks for existence and size of possibly existing podcast file.
		/// </summary>
		/// <param name="path">The remote path of the podcast we're looking for.</param>
		public void CheckPodcastFile(string path)
		{
			// m_data must be set before this call; a null Data throws NullReferenceException
			// before any validation.
			if (!m_data.ValidForCheck)
				throw new System.ApplicationException("The check data hasn't been set correctly!");
			if (path == null || path == "")
				throw new System.ArgumentException("Invalid path");

			m_state = State.Validating;
			m_podcastCheckPath = path;

			// Any earlier client is replaced without disconnecting it first.
			m_ftpClient = new FtpClient();
			m_ftpClient.Log = new StreamWriter(new LogStream());
			m_ftpClient.Username = m_data.Username;
			m_ftpClient.Password = m_data.Password;

			m_ftpClient.AutoLogin = true;

			m_ftpClient.ControlConnectFailure += ftpClient_ClientConnectFailure;
			m_ftpClient.LoginStatus += ftpClient_LoginStatus;
			m_ftpClient.ListReceived += ftpClient_ListReceived;

			Trace.WriteLine(" -- Beginning Podcast Check -- ", TraceLevel.Info);

			FtpConnect(m_data.ServerAddress, m_data.ServerPort);
		}

		/// <summary>
		/// Begins publish operation by setting up publish state and connecting to remote server.
		/// </summary>
		public void BeginPublish()
		{
			if (!m_data.ValidForPublish)
				throw new System.ApplicationException("The publish data hasn't been set correctly!");

			if (PublishStarted != null)
				PublishStarted(this, EventArgs.Empty);

			m_state = State.Publishing;
			// Folders that the server reports as missing get pushed here, deepest first, and are
			// popped as each parent is reached.
			m_makeDirStack = new Stack<string>();

			// Starts at -1 because UploadNextBlock increments it before use, so the first block is
			// index 0.
			m_currentUpload = -1;

			if (m_ftpClient != null)
			{
				// The old client is dropped while its handlers are still attached, so late events
				// from it can still reach this object.
				m_ftpClient.DisconnectAll(true, "Closing old connection", null);
			}

			// Prep FtpClient object
			m_ftpClient = new FtpClient();
			m_ftpClient.Log = new StreamWriter(new LogStream());
			m_ftpClient.Username = m_data.Username;
			m_ftpClient.Password = m_data.Password;

			m_ftpClient.AutoLogin = true;
			m_ftpClient.MaxUploadRetries = 3;

			m_ftpClient.LoginStatus += ftpClient_LoginStatus;
			m_ftpClient.ControlConnectSuccess += ftpClient_ClientConnectSuccess;
			m_ftpClient.ControlConnectFailure += ftpClient_ClientConnectFailure;
			m_ftpClient.UploadProgress += ftpClient_UploadProgress;
			m_ftpClient.UploadComplete += ftpClient_UploadComplete;
			m_ftpClient.DirectoryStatus += ftpClient_DirectoryStatus;
			m_ftpClient.FileActionStatus += ftpClient_FileActionStatus;
			m_ftpClient.DataDisconnect += ftpClient_DataDisconnect;
			m_ftpClient.ControlDisconnect += ftpClient_ControlDisconnect;

			Trace.WriteLine(" -- Beginning Publish -- ", TraceLevel.Info);
			FtpConnect(m_data.ServerAddress, m_data.ServerPort);
		}

		/// <summary>
		/// Compares two directories by case-insensitive string match on everything but leading and trailing slash characters.
		/// </summary>
		/// <param name="directory1">The first directory to compare.</param>
		/// <param name="directory2">The second directory to compare.</param>
		/// <returns>True if both directories match.</returns>
		private bool DirectoryNamesMatch(string directory1, string directory2)
		{
			// Slashes on both ends are ignored and case is ignored, so "/Pod/" and "pod" match.
			string d1 = directory1.TrimStart('/').TrimEnd('/');
			string d2 = directory2.TrimStart('/').TrimEnd('/');
			return (String.Compare(d1, d2, true) == 0);
		}

		/// <summary>
		/// Worker function for cleaning up after and notifying user of a completed (success or failure) publish operation.
		/// </summary>
		/// <param name="success">Success/fail boolean.</param>
		/// <param name="message">Optional message, should be included on failures.</param>
		private void OnPublishComplete(bool success, string message)
		{
			// Handlers are removed before disconnecting so that the planned disconnect does not
			// call back into this method.
			m_ftpClient.LoginStatus -= ftpClient_LoginStatus;
			m_ftpClient.ControlConnectSuccess -= ftpClient_ClientConnectSuccess;
			m_ftpClient.ControlConnectFailure -= ftpClient_ClientConnectFailure;
			m_ftpClient.UploadProgress -= ftpClient_UploadProgress;
			m_ftpClient.UploadComplete -= ftpClient_UploadComplete;
			m_ftpClient.DirectoryStatus -= ftpClient_DirectoryStatus;
			m_ftpClient.FileActionStatus -= ftpClient_FileActionStatus;
			m_ftpClient.DataDisconnect -= ftpClient_DataDisconnect;
			m_ftpClient.ControlDisconnect -= ftpClient_ControlDisconnect;
			m_ftpClient.Disconnect();

			// Any later FTP event that reaches a handler will hit null here; the handler catches
			// and logs the exception.
			m_ftpClient = null;
			m_bytesLastUploaded = 0;
			m_bytesToUpload = 0;
			m_bytesUploaded = 0;
			m_progress = 0f;

			m_state = State.Idle;

			// Listeners are notified after the state is reset, so they may start a new publish
			// from inside the event.
			if (PublishComplete != null)
				PublishComplete(this, new PublishCompleteEventArgs(success, message));

			Trace.WriteLine(" -- Publish " + (success ? "completed successfully!" : "failed!") + " -- ", success ? TraceLevel.Info : TraceLevel.Error);
		}

		/// <summary>
		/// Resets publisher state for readiness of upload after successful connect and login.
		/// </summary>
		private void StartUpload()
		{
			m_bytesToUpload = 0;
			// Reading every local file length up front fixes the denominator that progress is
			// measured against; a file deleted since it was queued ends the publish as failed.
			try
			{
				foreach (PublishData.FileUploadDirectoryMap fudm in m_data.UploadList)
				{
					foreach (string filename in fudm.SourceFiles)
					{
						FileInfo fileInfo = new FileInfo(filename);
						m_bytesToUpload += fileInfo.Length;
					}
				}
			}
			catch (Exception ex)
			{
				OnPublishComplete(false, ex.Message);
				return;
			}

			UploadNextBlock();
		}

		/// <summary>
		/// Queues up the next set of uploads.
		/// </summary>
		private void UploadNextBlock()
		{
			m_currentUpload++;

			m_bytesLastUploaded = 0;
			// Each block begins with a directory change, and its status event decides whether to
			// upload the files or create missing folders.
			m_ftpClient.ChangeWorkingDirectory(m_data.UploadList[m_currentUpload].DestinationDirectory);
		}

		/// <summary>
		/// Worker function for sending the <see cref="Evdador.Podium.Publisher.PublishProgressChanged"/> signal.
		/// </summary>
		/// <param name="e">The <see cref="PublishProgressChangedEventArgs"/> for this signal.</param>
		protected virtual void OnPublishProgressChanged(PublishProgressChangedEventArgs e)
		{
			if (PublishProgressChanged != null)
				PublishProgressChanged(this, e);
		}

		#region Podcast Validator

		private void FtpConnect(string serverAddress, int port)
		{
			try
			{
				// A literal IP is connected to directly; any other address string is treated as a
				// host name.
				IPAddress ip = IPAddress.Parse(serverAddress);
				m_ftpClient.Connect(ip, port);
			}
			catch (FormatException)
			{
				m_ftpClient.Connect(serverAddress, port);
			}
		}

		private void OnPodcastChecked(bool success, bool exists, long size, string message)
		{
			// Removing a new delegate instance works because delegates wrapping the same method
			// and target compare equal.
			m_ftpClient.ListReceived -= new FtpClientListReceivedEventHandler(ftpClient_ListReceived);
			m_ftpClient.LoginStatus -= new FtpClientLoginEventHandler(ftpClient_LoginStatus);
			m_ftpClient.ControlConnectFailure -= new FtpClientConnectEventHandler(ftpClient_ClientConnectFailure);
			m_ftpClient.Disconnect();

			m_ftpClient = null;

			if (PodcastChecked != null)
				PodcastChecked(this, new PodcastCheckEventArgs(success, exists, size, message));

			Trace.Write("Podcast check ", success ? TraceLevel.Info : TraceLevel.Error);
			if (success)
				Trace.Write("succeeded; exists: " + exists + ", size: " + size);
			else
				Trace.Write("failed!");
			// A success has a null message, so this prints empty parentheses.
			Trace.WriteLine(" (" + message + ").");

			Trace.WriteLine(" -- Podcast Checked -- ", TraceLevel.Info);
		}

		#endregion

		protected class LogStream : MemoryStream
		{
			public override void Write(byte[] buffer, int offset, int count)
			{
				StringBuilder sb = new StringBuilder();
				// Each write is decoded with the system ANSI code page and traced instead of being
				// stored; the buffer is never kept.
				sb.Append(Encoding.Default.GetString(buffer, offset, count));
				Trace.Write("FTP: " + sb.ToString());
			}
		}
	}
}
