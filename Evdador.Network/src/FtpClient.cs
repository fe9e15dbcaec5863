/*
 * Extends FtpClientCore with a state machine that tags each outgoing command with a ClientState
 * and uses that state to route server replies to the login, upload, listing, deletion, directory
 * and sizing handlers. SendCommand sets m_state from the command word just before sending. The
 * reply handlers (OnLoginStatus, OnFileActionStatus, OnDirectoryStatus, DisconnectData) read
 * m_state to decide what a reply means, and most of them finish with SetIdle. Uploads run through
 * a queue of local paths: Upload fills it and totals the bytes, each completed STOR starts the
 * next file, and OnDataSent turns per-buffer progress into whole-batch progress. Directory sizing
 * issues LIST commands, counts the listings still outstanding, and adds up file sizes when that
 * count reaches zero; a send timeout snapshots the pending work, drops the connection, and calls
 * Retry to log in again and replay it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Net.Sockets;


namespace Evdador.Network {
	public class FtpClient : FtpClientCore {
		/// <summary>
		/// Set by SendCommand from the command word being sent (USER, LIST, DELE, STOR, PWD, MKD,
		/// RMD, CWD or CDUP), set to Retrying by Retry, and returned to Idle by SetIdle; only one
		/// value is held, so it always reflects the last recognised command sent.
		/// </summary>
		public enum ClientState {
			Idle,
			LoggingIn,
			Uploading,
			Listing,
			Deleting,
			RetrievingWorkingDirectory,
			CreatingDirectory,
			RemovingDirectory,
			ChangingWorkingDirectory,
			Retrying
		} // enum ClientState
		
		/// <summary>
		/// Both constants are applied by the constructor, and by Login(username, password) whenever
		/// an argument is null.
		/// </summary>
		public const string AnonymousUsername = "anonymous";
		public const string AnonymousPassword = "user@domain.com";

		#region Variables
		private ClientState m_state;
		/// <summary>
		/// Cleared on every successful connect and set only when the server answers with LoggedIn.
		/// </summary>
		private bool m_loggedIn;
		private bool m_autoLogin;
		/// <summary>
		/// Records whether USER went out directly, so that OnLoginStatus sends PASS the same way
		/// rather than queuing it behind other commands; it is cleared once PASS has been sent.
		/// </summary>
		private bool m_immediateLogin;
		/// <summary>
		/// Stays true from Retry until the last pending upload completes. While it is set,
		/// OnLoginStatus sends no PASS, a FileStatus reply is parsed as the resume offset, and STOR
		/// may be rewritten to APPE.
		/// </summary>
		private bool m_retrying;
		/// <summary>
		/// Local path of the file now being uploaded; it is read again when the server is ready for
		/// data and when a retry rebuilds the upload list.
		/// </summary>
		private string m_currentUploadFilePath;
		/// <summary>
		/// Paths still waiting to be uploaded; the file currently being sent has already been
		/// dequeued and is not in here.
		/// </summary>
		private Queue<string> m_pendingUploads;
		/// <summary>
		/// Defaults to zero, in which case WillRetry is false and Retry returns at once.
		/// </summary>
		private int m_maxUploadRetries;
		/// <summary>
		/// Reset only when the last file of a batch completes, so retries are counted across the
		/// whole batch and not per file.
		/// </summary>
		private int m_uploadRetryCount;
		/// <summary>
		/// Byte offset taken from a FileStatus reply during a retry; when it is above zero, STOR
		/// becomes APPE and only the bytes from this offset onward are sent; it is reset to 0 after
		/// every completed file.
		/// </summary>
		private int m_uploadRetryStartPosition;

		/// <summary>
		/// Bytes sent so far within the current buffer; together with the next field, this gives
		/// batch-wide progress.
		/// </summary>
		private long m_uploadingBytesCurrent;
		private long m_uploadingBytesCompletedBlocks;
		/// <summary>
		/// Sum of the local lengths of every file passed to the latest Upload call.
		/// </summary>
		private long m_uploadingBytesTotal;

		/// <summary>
		/// While this is true, DisconnectData hands finished listings to OnSizingStepComplete
		/// instead of OnListComplete, and SendCommand records each LIST path.
		/// </summary>
		private bool m_sizing;
		private bool m_recurseSizing;
		/// <summary>
		/// Number of listings requested but not yet processed; sizing ends when it falls to zero.
		/// </summary>
		private int m_directoriesToSize;
		/// <summary>
		/// Reported back in SizeReceived; it is null when the working directory was sized.
		/// </summary>
		private string m_rootSizingDirectory;
		private string m_currentSizingDirectory;
		/// <summary>
		/// Client-side copy of the remote working directory, starting at "/" and updated from
		/// successful PWD, CWD and CDUP replies.
		/// </summary>
		private string m_workingDirectory;

		/// <summary>
		/// Optional caller-supplied stream that receives the raw listing bytes; each List call
		/// replaces it.
		/// </summary>
		private MemoryStream m_inStream;
		private List<FtpListParser.FtpFileInfo> m_fileInfoList;
		/// <summary>
		/// One parsed listing per directory visited during a sizing run; its Count is reported as
		/// the folder count.
		/// </summary>
		private List<List<FtpListParser.FtpFileInfo>> m_sizingList;
		#endregion Variables

		#region Events

		public event FtpClientListReceivedEventHandler ListReceived;

		public event FtpClientSizeReceivedEventHandler SizeReceived;

		public event FtpClientUploadCompleteEventHandler UploadComplete;

		public event FtpClientDataSentEventHandler UploadProgress;
		/// <summary>
		/// Alias for UploadProgress, so subscribers get batch-wide totals instead of per-buffer
		/// counts; this declaration hides the base DataSent, and the constructor reaches the base
		/// event through base.DataSent.
		/// </summary>
		public event FtpClientDataSentEventHandler DataSent {
			add {
				UploadProgress += value;
			}
			remove {
				UploadProgress -= value;
			}
		}

		public event FtpClientDirectoryEventHandler DirectoryStatus;
		#endregion Events
		
		public bool LoggedIn {
			get {
				return m_loggedIn;
			}
		} // LoggedIn

		public bool AutoLogin {
			get {
				return m_autoLogin;
			}
			set {
				m_autoLogin = value;
			}
		} // AutoLogin
		
		public bool Retrying {
			get {
				return m_retrying;
			}
		}
		private int UploadRetryStartPosition {
			get {
				return m_uploadRetryStartPosition;
			}
			set {
				m_uploadRetryStartPosition = value;
			}
		}
		
		public MemoryStream InStream {
			get {
				return m_inStream;
			}
			set {
				m_inStream = value;
			}
		} // InStream
		
		/// <summary>
		/// Replaced by every parsed listing; after a sizing run it holds the last directory parsed.
		/// </summary>
		public List<FtpListParser.FtpFileInfo> FileList {
			get {
				return m_fileInfoList;
			}
		} // FileList
		
		public ClientState State {
			get {
				return m_state;
			}
		} // State

		public string WorkingDirectory {
			get {
				return m_workingDirectory;
			}
		} // WorkingDirectory
		
		/// <summary>
		/// The maximum number of times to retry a failed upload.
		/// </summary>
		public int MaxUploadRetries {
			get {
				return m_maxUploadRetries;
			}
			set {
				m_maxUploadRetries = value;
			}
		}
		
		/// <summary>
		/// Indicates whether an upload will be automatically retried if it
		/// fails.
		/// </summary>
		public bool WillRetry {
			// True only while an upload is the current state and retries remain; for example, with
			// MaxUploadRetries 3 it is true after two retries (2 < 3) and false after the third.
			get {
				return (State == ClientState.Uploading)
					&& (m_uploadRetryCount < m_maxUploadRetries);
			}
		}

		public FtpClient() {
			m_pendingUploads = new Queue<string>();
			// Subscribed first, so every base progress callback passes through OnDataSent and is
			// rescaled to the whole batch.
			base.DataSent += new FtpClientDataSentEventHandler(OnDataSent);
		
			Username = AnonymousUsername;
			Password = AnonymousPassword;
			m_workingDirectory = "/";
		} // FtpClient()
		
		~FtpClient() {
			Disconnect();
		} // ~FtpClient()
		
		#region Directory methods
		/// <summary>
		/// Prints the current working directory (PWD).
		/// </summary>
		public void PrintWorkingDirectory() {
			QueueCommand("PWD");
		}

		/// <summary>
		/// Changes the working directory (CWD).
		/// </summary>
		/// <param name="directory">The specified directory. Relative to the
		/// current root.</param>
		public void ChangeWorkingDirectory(string directory) {
			if (directory == null) {
				throw new ArgumentNullException("directory");
			}
			
			// Sending CWD would switch m_state to ChangingWorkingDirectory, which stops
			// OnFileActionStatus from treating the replies as upload replies; it would also change
			// where later queued STOR commands, which carry only a file name, store their files.
			if (m_state == ClientState.Uploading) {
				throw new FtpClientUploadInProgressException();
			}

			QueueCommand("CWD", directory);
		}

		/// <summary>
		/// Changes the working directory to the previous one (CDUP).
		/// </summary>
		public void ChangeDirectoryUp() {
			if (m_state == ClientState.Uploading) {
				throw new FtpClientUploadInProgressException();
			}
		
			QueueCommand("CDUP");
		}
		#endregion Directory methods

		#region Authentication methods
		/// <summary>
		/// Login: Sends the USER command with the current username. The response
		/// from this command will be used by the client to determine whether or
		/// not to send the password.
		/// </summary>
		public void Login(string username, string password) {
			// Only null falls back to the anonymous values; an empty string is kept as given.
			Username = ((username != null) ? username : AnonymousUsername);
			Password = ((password != null) ? password : AnonymousPassword);
			Login();
		} // Login()
		
		public void Login() {
			Login(false);
		} // Login()
		
		/// <summary>
		/// USER sent through SendCommand also sets m_state to LoggingIn, which is the state
		/// OnLoginStatus needs before it will answer PasswordNeeded.
		/// </summary>
		public void Login(bool immediate) {
			m_immediateLogin = immediate;
			if (immediate) {
				// Jump to the head of the queue.
				SendCommand("USER", Username);
			} else {
				// Send after other commands in queue.
				QueueCommand("USER", Username);
			}
		} // Login()

		/// <summary>
		/// Both LoggedIn and LoginFailed return the client to Idle; only PasswordNeeded continues
		/// the exchange by sending PASS.
		/// </summary>
		protected override void OnLoginStatus(FtpClientLoginEventArgs e) {
			switch ((FtpServerResponses)e.OpCode) {
				case FtpServerResponses.LoggedIn:
					m_loggedIn = true;
					SetIdle();
					break;
				case FtpServerResponses.LoginFailed:
					m_loggedIn = false;
					SetIdle();
					break;
				case FtpServerResponses.PasswordNeeded:
					// We don't want to respond to this if we're already logged
					// in! (e.g. OnNegativeCompletion on failed type change).
					if (m_state == ClientState.LoggingIn) {
						// During a retry, Retry has already queued PASS straight after USER, so
						// sending another one here would duplicate it.
						if (!Retrying) {
							if (m_immediateLogin) {
								ForceWait = true;
								SendCommand("PASS", Password);
								m_immediateLogin = false;
							} else {
								QueueCommand("PASS", Password);
							}
						}
					}
					break;
			} // switch
			base.OnLoginStatus(e);
		} // OnLoginStatus()

		#endregion Authentication methods
		
		#region Control methods
		public virtual void Disconnect() {
			// QUIT is queued behind any commands already pending, also while the connection is
			// still being made; nothing is queued when neither connected nor connecting.
			if (Connected || Connecting) {
				QueueCommand("QUIT");
			}
		} // Disconnect()
		
		/// <summary>
		/// A listing is known to be complete when its data connection closes, so this is where
		/// IncomingStream is turned into either a sizing step or a finished listing, after the
		/// base handler has closed the data socket: a listener that lists again at once must not
		/// find the old socket still open when the next PASV reply arrives.
		/// </summary>
		public override void DisconnectData(bool planned, string message, FtpClientStateChangeEventArgs e) {
			base.DisconnectData(planned, message, e);
			if (m_state == ClientState.Listing) {
				// Generate list(s).
				if (m_sizing) {
					OnSizingStepComplete();
				} else {
					OnListComplete(e);
				}
			}
		} // DisconnectData()

		#endregion Control methods
		
		#region Event handlers
		/// <summary>
		/// Overrides FtpClientCore connect success handler to log the user on to
		/// the server.
		/// </summary>
		protected override void OnConnectSuccess(FtpClientConnectEventArgs e) {
			// Every new connection starts logged out; with AutoLogin, USER is sent directly so
			// login comes ahead of commands already queued; Retry turns AutoLogin off because it
			// queues its own USER and PASS.
			if (e.Connected) {
				m_loggedIn = false;
				if (m_autoLogin) {
					ForceWait = true;
					Login(true);
				}
			}
			base.OnConnectSuccess (e);
		} // OnConnectSuccess()
		#endregion Event handlers
		
		#region Mode methods
		/// <summary>
		/// Type: Specifies the data type, to be either ASCII (A) or binary (I).
		/// </summary>
		/// <param name="type">'A' for ASCII representation. 'I' for binary/image
		/// representation.</param>
		/// <exception cref="ArgumentNullException">The specified string was
		/// null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified string
		/// had zero length or was not a valid type character.</exception>
		public void Type(byte type) {
			// The byte is taken as a character code, so (byte)'I' becomes "I"; validation happens
			// in the string overload.
			Type(Convert.ToChar(type).ToString());
		}
		
		/// <summary>
		/// Type: Specifies the data type, to be either ASCII (A) or binary (I).
		/// </summary>
		/// <param name="type">'A' for ASCII representation. 'I' for binary/image
		/// representation.</param>
		/// <exception cref="ArgumentNullException">The specified string was
		/// null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified string
		/// had zero length or was not a valid type character.</exception>
		public void Type(char type) {
			Type(type.ToString());
		}

		/// <summary>
		/// Type: Specifies the data type, to be either ASCII (A) or binary (I).
		/// </summary>
		/// <param name="type">'A' for ASCII representation. 'I' for binary/image
		/// representation.</param>
		/// <exception cref="ArgumentNullException">The specified string was
		/// null.</exception>
		/// <exception cref="ArgumentOutOfRangeException">The specified string
		/// had zero length or was not a valid type character.</exception>
		public void Type(string type) {
			// Only the first character is checked and the whole string is sent, so "I" and "A N"
			// pass unchanged, and "Ixyz" also passes because it starts with I.
			if (type == null) {
				throw new ArgumentNullException(type);
			}
			
			if (type.Length == 0) {
				throw new ArgumentOutOfRangeException("type", "The parameter "
					+ "had zero length!");
			}
			
			switch (type[0]) {
				case 'A':
				case 'C':
				case 'E':
				case 'I':
				case 'L':
				case 'N':
				case 'T':
				case 'a':
				case 'c':
				case 'e':
				case 'i':
				case 'l':
				case 'n':
				case 't':
					QueueCommand("TYPE", type);
					break;
				default:
					throw new ArgumentOutOfRangeException("type", "The "
						+ "parameter was not a valid FTP type!");
			} // switch
		} // Type()
		
		/// <summary>
		/// Sends the size command.
		/// </summary>
		/// <param name="remoteFile">Full path to the file on the remote server.
		/// Can be absolute or relative to the working directory (if any).</param>
		public void Size(string remoteFile) {
			// SIZE is not one of the words SendCommand maps to a state, so m_state keeps its
			// previous value while the command is outstanding.
			QueueCommand("SIZE", remoteFile);
		}

		/// <summary>
		/// Passive: Requests a data connection from the server.
		/// </summary>
		public void Passive() {
			QueueCommand("PASV");
		}
		#endregion Mode methods
		
		#region Upload methods
		private void UploadFile(string filePath) {
			m_currentUploadFilePath = filePath;

			string fileName = System.IO.Path.GetFileName(filePath);

			Type("I");
			Passive();
			QueueCommand("STOR", fileName);
		} // UploadFile()

		/// <summary>
		/// Uploads all the files specified.
		/// </summary>
		/// <param name="filePaths">The path to the files to be uploaded.</param>
		/// <exception cref="ArgumentOutOfRangeException">No file paths were
		/// specified or a null or blank path was specified in the file paths.
		/// </exception>
		/// <exception cref="FtpClientUploadInProgressException">An upload
		/// was already in progress or pending.</exception>
		public void Upload(params string[] filePaths) {
			// Null or empty input is rejected before any totals or queue contents change.
			if (filePaths == null || filePaths.Length < 1) {
				throw new ArgumentOutOfRangeException("filePaths");
			}
		
			if (m_state == ClientState.Uploading) {
				throw new FtpClientUploadInProgressException();
			}

			if (m_pendingUploads == null) {
				m_pendingUploads = new Queue<string>();
			}
			
			// Totals cover only the files passed in this call; when Retry calls Upload with the
			// current file and the remaining ones, progress is recomputed over just those files.
			m_uploadingBytesTotal = 0;
			m_uploadingBytesCompletedBlocks = 0;

			foreach (string file in filePaths) {
				if (string.IsNullOrEmpty(file)) {
					// A null or empty path throws; any paths earlier in the array have already
					// been enqueued at that point.
					throw new ArgumentOutOfRangeException();
				}

				System.IO.FileInfo fileInfo = new System.IO.FileInfo(file);
				// FileInfo.Length throws FileNotFoundException for a missing local file, so every
				// file must exist before anything is sent.
				m_uploadingBytesTotal += fileInfo.Length;
				
				m_pendingUploads.Enqueue(file);
			} // foreach
			
			// Starts only the first file; each following file is started from OnUploadComplete.
			UploadNextPendingFile();
		} // Upload()

		/// <summary>
		/// Takes one path off the queue; an empty queue does nothing.
		/// </summary>
		private void UploadNextPendingFile() {
			if (m_pendingUploads != null && m_pendingUploads.Count > 0) {
				string file = m_pendingUploads.Dequeue();
				if (file != null) {
					UploadFile(file);
				}
			}
		} // UploadNextPendingFile()

		/// <summary>
		/// Procedure to trigger right at the end of a successful upload.
		/// </summary>
		private void OnUploadComplete() {
			// The state goes back to Idle here, and the next file's STOR sets it to Uploading
			// again once that command is sent.
			SetIdle();
			UploadRetryStartPosition = 0;

			// Do we have any more pending uploads?
			if (m_pendingUploads != null && m_pendingUploads.Count > 0) {
				// Raised with true when more files remain in the queue, and with false for the
				// last file of the batch.
				if (UploadComplete != null) {
					UploadComplete(this, new FtpClientUploadCompleteEventArgs(
						m_currentUploadFilePath, true));
				}
				UploadNextPendingFile();
			} else {
				// If this is the last pending upload:
				m_retrying = false;
				m_uploadRetryCount = 0;
				if (UploadComplete != null) {
					UploadComplete(this, new FtpClientUploadCompleteEventArgs(
						m_currentUploadFilePath, false));
				}
				m_currentUploadFilePath = null;
			}
		} // OnUploadComplete()

		/// <summary>
		/// Wraps external DataSent events with some extra information. Total
		/// bytes sent, and total bytes to be sent are provided (taking into
		/// account all pending files during upload).
		/// </summary>
		private void OnDataSent(object sender, FtpClientDataSentEventArgs e) {
			// For example, with file A (1000 bytes) finished as one full buffer and file B sending
			// a 500-byte buffer at 200 bytes, completed is 1000 and current is 200, so 1200 of
			// 1500 is reported.
			if (e.DataSent == e.BufferSize) {
				// This block (buffer) is now complete. Tally this block into a
				// running total and reset the current byte count.
				m_uploadingBytesCompletedBlocks += e.BufferSize;
				m_uploadingBytesCurrent = 0;
			} else {
				m_uploadingBytesCurrent = Math.Min(e.DataSent, e.BufferSize);
			}

			if (UploadProgress != null) {
				UploadProgress(sender, new FtpClientDataSentEventArgs(
					(int)(m_uploadingBytesCurrent + m_uploadingBytesCompletedBlocks),
					(int)m_uploadingBytesTotal));
			}
		} // OnDataSent()
		#endregion Upload methods
		
		/// <summary>
		/// Copies the raw bytes to the caller's stream if one was given, parses IncomingStream into
		/// m_fileInfoList, returns to Idle, then reports which directory was listed, taking it from
		/// the last command sent.
		/// </summary>
		private void OnListComplete(FtpClientStateChangeEventArgs e) {
			// Copy the data stream returned over the data socket into a
			// stream we can manage (the one passed to us by the caller, in
			// this case).

			if (m_inStream != null) {
				m_inStream.Write(IncomingStream.ToArray(), 0, (int)(IncomingStream.Length));
			}

			ParseListStream(IncomingStream);

			SetIdle();
			
			string filename = null;
			
			string lastSentCommand = this.LastSentCommand;

			// Check for a directory in the LIST command arguments:
			string listPattern = "(?<command>[a-zA-Z]{1,})(?:\\s*)"
				+ "(?<switches>\\-[a-zA-Z0-9]{1,}){0,}(?:\\s*)"
				+ "(?<filename>[a-zA-Z0-9 \\-\\._\\&\\%\\(\\)\\!\\+\\',/]{0,})";
			// For "LIST -la docs/old", the groups are LIST, -la and docs/old; a bare "LIST" gives
			// an empty filename, and the working directory is reported instead. Characters outside
			// the set end the name, so "LIST a:b" yields "a".
			Regex lsRegex = new Regex(listPattern);
			Match lsMatch = lsRegex.Match(lastSentCommand);
			if (lsMatch.Success) {
				filename = lsMatch.Groups["filename"].Value;
			}
			
			if (string.IsNullOrEmpty(filename)) {
				filename = m_workingDirectory;
			}
			
			if (ListReceived != null) {
				ListReceived(
					this,
					new FtpClientListReceivedEventArgs(
						filename,
						m_fileInfoList,
						e
					) // FtpClientListReceivedEventArgs()
				); // ListReceived()
			} // if handler notNull
		} // OnListComplete()

		/// <summary>
		/// Handler for file action status messages: transfer started, file not
		/// accessible, file action okay/fail, file deleted/busy, etc.
		/// </summary>
		protected override void OnFileActionStatus(FtpClientStateChangeEventArgs e) {
			// Directory operations are handled entirely by OnDirectoryStatus, which calls its own
			// base handler; the return skips base.OnFileActionStatus for these states.
			if (m_state == ClientState.CreatingDirectory
				|| m_state == ClientState.RemovingDirectory
				|| m_state == ClientState.ChangingWorkingDirectory
				|| m_state == ClientState.RetrievingWorkingDirectory) {
				OnDirectoryStatus(this, e);
				return;
			}

			switch ((FtpServerResponses)e.OpCode) {
				case FtpServerResponses.DataConnectionAlreadyOpen:
				case FtpServerResponses.FileStatusOkay:
					if (m_state == ClientState.Uploading) {
						// We're ready for dataprot to send file.
						ForceWait = true;
						// The partial resend is used only on a retry that has a positive offset;
						// otherwise, the whole file is sent.
						if (Retrying && UploadRetryStartPosition > 0) {
							// If we are retrying and have a valid
							// UploadRetryStartPosition...
							int startPos = UploadRetryStartPosition;
							// Load the file being uploaded...
							FileStream fileStream = File.OpenRead(m_currentUploadFilePath);
							// For example, a 10000-byte file with offset 6000 sends the last 4000
							// bytes; an offset of 10000 or more leaves nothing to send, and the
							// data connection is closed as finished.
							if (startPos < fileStream.Length) {
								// Read it from the last good block onwards...
								byte[] dataBuffer = new byte[((int)fileStream.Length) - startPos];
								fileStream.Seek(startPos, SeekOrigin.Begin);
								fileStream.Read(dataBuffer, 0, dataBuffer.Length);
								// Restart it here...
								SendData(dataBuffer);
							} else {
								// unless we are at the end of the file, in
								// which case the file is complete.
								DisconnectData(true, "Upload retry complete!",
									e);
							}
							fileStream.Close();
						} else {
							// Else, just upload the entire file...
							byte[] data = File.ReadAllBytes(m_currentUploadFilePath);
							SendData(data);
						}
					} else if (m_state == ClientState.Listing) {
						// We're ready for the dataprot to receive the list.
						ForceWait = true;
					}
					break;
				case FtpServerResponses.ClosingDataConnection:
					// The end of an upload is taken from this reply; that is what triggers
					// UploadComplete and the next pending file.
					if (m_state == ClientState.Uploading) {
						OnUploadComplete();
					}
					break;
				case FtpServerResponses.FileActionSuccess:
					// Only a DELE is finished by this reply; in other states, the reply is just
					// passed on to the base handler.
					if (m_state == ClientState.Deleting) {
						SetIdle();
					}
					break;
				case FtpServerResponses.FileUnavailable:
					if (m_state == ClientState.Deleting
						|| m_state == ClientState.RemovingDirectory) {
						SetIdle();
					} else if (m_state == ClientState.Listing) {
						if (m_sizing) {
							OnSizingStepComplete();
						} else {
							OnListComplete(e);
						}
					}
					break;
			} // switch
			base.OnFileActionStatus (e);
		} // OnFileActionStatus()
		
		/// <summary>
		/// Parses a stream of directory listing info sent over the data socket.
		/// </summary>
		/// <param name="stream">The stream holding the listing.</param>
		private void ParseListStream(MemoryStream stream) {
			// A new parser is used for each call, and its result replaces m_fileInfoList outright.
			FtpListParser parser = new FtpListParser();
			m_fileInfoList = parser.ParseStream(stream);
		}
		
		/// <summary>
		/// Sends a list command with optional directory.
		/// </summary>
		/// <param name="arguments">The directory to retrieve information about.
		/// That is, an absolute or relative path to the directory to be enumerated.</param>
		public void List(params string[] arguments) {
			// With no destination stream, the raw listing bytes are not copied anywhere.
			List(null, arguments);
		}
		
		/// <summary>
		/// Sends a list command with optional directory.
		/// </summary>
		/// <param name="arguments">The directory to retrieve information about.
		/// That is, an absolute or relative path to the directory to be enumerated.</param>
		public void List(MemoryStream destStream, params string[] arguments) {
			// TYPE A and PASV are queued ahead of LIST so that the listing arrives as text over a
			// new passive data connection.
			Type("A");
			Passive();

			QueueCommand("LIST", arguments);

			// Replaces any stream left by an earlier List; during sizing, OnSizingStepComplete
			// passes this same stream to each child listing.
			m_inStream = destStream;
		}

		/// <summary>
		/// Deletes a file.
		/// </summary>
		/// <param name="filename">The full path to the file or a relative name.</param>
		public void Delete(string filename) {
			// Sending DELE sets m_state to Deleting, and the reply is then finished through
			// OnFileActionStatus or OnClientCommand.
			QueueCommand("DELE", filename);
		}

		#region Directory size methods
		public void GetDirectorySize(bool recurse) {
			GetDirectorySize(null, recurse);
		}
		/// <summary>
		/// The counter starts at 1 for the root listing. Each processed listing subtracts 1, and
		/// each subdirectory found adds 1. For a root with two leaf folders, the count goes 1, then
		/// 2 after the root, then 1, then 0, giving three listings before SizeReceived.
		/// </summary>
		public void GetDirectorySize(string directory, bool recurse) {
			MemoryStream listStream = new MemoryStream();
			m_sizingList = new List<List<FtpListParser.FtpFileInfo>>();

			m_sizing = true;
			m_rootSizingDirectory = directory;
			m_recurseSizing = recurse;
			m_directoriesToSize = 1;

			if (directory != null) {
				// Request the size of the specified directory.
				List(listStream, directory);
			} else {
				// Request the size of the current working directory.
				List(listStream);
			}
		}

		/// <summary>
		/// Returns true once a LIST or STOR has been issued again, which ends Retry's walk. PASV
		/// and TYPE are passed over because List and UploadFile queue their own, and any other
		/// command returns false, so it is neither reissued nor queued again.
		/// </summary>
		private bool ProcessCommandForRetry(FtpClientCommand command,
			object data) {
			if (command == null) {
				throw new ArgumentNullException("command");
			}

			bool success = false;

			switch (command.Command) {
				case "PASV":
				case "TYPE":
					// If we're at these, we're at the head of the union of
					// necessary commands. We were dropped after connect &
					// CWD.
					break;
				case "LIST":
					// Restores the tracked working directory on the new session before the command
					// is replayed; Retry has set m_state to Retrying, so the upload check here
					// does not throw.
					ChangeWorkingDirectory(WorkingDirectory);
					List(command.Arguments);
					success = true;
					break;
				case "STOR":
					ChangeWorkingDirectory(WorkingDirectory);
					// A FileStatus reply that arrives while retrying is parsed into
					// UploadRetryStartPosition, which then turns the STOR into APPE and limits
					// what is sent.
					Size(command.Arguments[0]);
					string[] pendingUploads = (string[])data;
					if (pendingUploads != null) {
						// The interrupted file goes first, followed by those that were still
						// pending; for example, "a.bin" with pending ["b.bin","c.bin"] becomes
						// Upload("a.bin","b.bin","c.bin").
						String[] filePaths = new String[pendingUploads.Length + 1];
						filePaths[0] = m_currentUploadFilePath;
						pendingUploads.CopyTo(filePaths, 1);
						Upload(filePaths);
					} else {
						Upload(m_currentUploadFilePath);
					}
					success = true;
					break;
			}
			
			return success;
		}

		protected void Retry(Queue<FtpClientCommand> commandQueue,
			params string[] pendingUploads) {
			// Clears the pending uploads and the base queues first; the snapshot arguments
			// survive, and Upload can enqueue the files again without duplicates.
			ClearQueues();
			
			// When retries are used up, the queues have already been cleared and no reconnect is
			// made.
			if (m_uploadRetryCount >= m_maxUploadRetries) {
				return;
			}
			
			m_retrying = true;
			// Set before the walk, so the ChangeWorkingDirectory and Upload calls made by
			// ProcessCommandForRetry do not see the Uploading state and throw.
			m_state = ClientState.Retrying;

			// With a maximum of 3, calls make attempts 1, 2 and 3, and the fourth call finds 3 >=
			// 3 and returns.
			m_uploadRetryCount++;
			
			bool ready = false;

			LogDataLine("Retrying: attempt " + m_uploadRetryCount.ToString()
				+ " of " + m_maxUploadRetries.ToString() + ".");

			// Do not attempt to log in automatically.
			AutoLogin = false;

			// Log the user on.
			QueueCommand("USER", Username);
			// PASS is queued here because OnLoginStatus skips it while Retrying, and AutoLogin is
			// off so OnConnectSuccess sends no second USER; AutoLogin stays off after the retry.
			QueueCommand("PASS", Password);

			if (commandQueue != null) {
				// Walk the stack.
				ready = false;
				// The snapshot is walked in order, starting with the command that timed out and
				// then those queued behind it, and it stops at the first LIST or STOR reissued.
				for(FtpClientCommand command = (commandQueue.Count > 0) ? commandQueue.Dequeue() : null;
					command != null;
					command = (commandQueue.Count > 0) ? commandQueue.Dequeue() : null) {
					if (string.Compare(command.Command, "STOR") == 0) {
						ready = ProcessCommandForRetry(command, pendingUploads);
					} else {
						ready = ProcessCommandForRetry(command, null);
					}
					if (ready) {
						break;
					}
				}

				// Restore the contents of the command queue.
				// Remember: the last connect will dequeue the TYPE and PASV
				// commands too, so we'll need to rebuild that too! (Just
				// rebuild the whole queue.)
				foreach (FtpClientCommand command in commandQueue) {
					// Commands after the reissued one are queued again in their old order; foreach
					// does not remove them from commandQueue.
					QueueCommand(command);
				}
			}
			
			// Connect comes last, so the login and the replayed commands are already queued when
			// the connection is made.
			Connect();
		} // Retry()

		/// <summary>
		/// The snapshot is built before DisconnectControl: first the last sent command, then the
		/// base CommandQueue, then a copy of the pending uploads.
		/// </summary>
		protected override void OnSendResponseTimeout(object sender, TimeoutEventArgs e) {
			LogDataLine("Timed out waiting for send response.");
			
			// Need this to resend.
			FtpClientCommand failedCommand = new FtpClientCommand(LastSentCommand);
			
			// Save a command queue to a new one.
			Queue<FtpClientCommand> commandQueue =
				new Queue<FtpClientCommand>();
			commandQueue.Enqueue(failedCommand);

			foreach (FtpClientCommand qCommand in CommandQueue) {
				commandQueue.Enqueue(qCommand);
			}

			// Need this to repopulate queue.
			string[] pendingUploads = null;
			if (m_pendingUploads != null && m_pendingUploads.Count > 0) {
				pendingUploads = m_pendingUploads.ToArray();
			}
			
			// Clear both queues, kill the control connection.
			DisconnectControl(false, "No response received to send for "
				+ ((e != null)?e.Period.ToString():"<unknown>")
				+ " seconds; send failed!");

			try {
				// Only ArgumentNullException is caught and logged; any other exception from
				// stopping the timer propagates, and Retry is then not reached.
				StopSendResponseTimeout();
			} catch (ArgumentNullException ex) {
				LogDataLine(ex.Message);
			}
					
			Retry(commandQueue, pendingUploads);
		} // OnSendResponseTimeout()
		#endregion Directory size methods

		/// <summary>
		/// Stores this directory's listing, and when recursion is on, queues a LIST for each real
		/// subdirectory, skipping "." and "..". It then counts this listing as done and finishes
		/// the run when none remain.
		/// </summary>
		private void OnSizingStepComplete() {
			try {
				ParseListStream(IncomingStream);
				List<FtpListParser.FtpFileInfo> fileList = new List<FtpListParser.FtpFileInfo>(m_fileInfoList);
				m_sizingList.Add(m_fileInfoList);
				if (m_recurseSizing) {
					foreach (FtpListParser.FtpFileInfo fi in fileList) {
						if (fi.IsDirectory
							&& fi.Name != "."
							&& fi.Name != "..") {
							m_directoriesToSize++;
							// Child paths are built from the directory recorded when the LIST was
							// sent; for example, "docs" plus "img" gives "docs/img". An empty
							// record, as for a bare LIST of the working directory, gives just
							// "img".
							bool uselocal = m_currentSizingDirectory != null
								&& m_currentSizingDirectory.Length > 0;
							List(m_inStream,
								(uselocal)?m_currentSizingDirectory + "/" + fi.Name:fi.Name);
						}
					}
				}
			} catch (Exception) {
				// Any failure is only logged, and the counter below is still decremented, so a
				// broken listing does not stop the run from finishing.
				LogDataLine("Failure sizing directory '" + m_currentSizingDirectory + "'.");
			}
			
			m_directoriesToSize--;
			if (m_directoriesToSize == 0)
					OnSizingComplete();
		} // OnSizingStepComplete()

		/// <summary>
		/// Only non-directory entries are counted; for example, a root holding files of 100 and 200
		/// bytes and one folder holding a 50-byte file gives 350 bytes, 3 files and 2 folders.
		/// </summary>
		private void OnSizingComplete() {
			if (m_sizingList == null) {
				LogDataLine("Error in FtpClient.OnSizeComplete(): sizing list is null.");
				m_sizingList = new List<List<FtpListParser.FtpFileInfo>>();
			}
			
			long size = 0;
			long fileCount = 0;
			// The state is reset before SizeReceived is raised, so a listing started from the
			// handler is not treated as part of the finished sizing run.
			SetIdle();
			m_sizing = false;

			foreach (List<FtpListParser.FtpFileInfo> fiList in m_sizingList) {
				foreach (FtpListParser.FtpFileInfo fi in fiList) {
					if (!fi.IsDirectory) {
						size += fi.Size;
						fileCount++;
					}
				}
			}
			
			if (SizeReceived != null)
				SizeReceived(this, new FtpClientSizeReceivedEventArgs(m_rootSizingDirectory,
					size, fileCount, m_sizingList.Count));
			LogDataLine("Get directory size complete! (" + size.ToString()
				+ " bytes - " + fileCount.ToString() + " files, "
				+ m_sizingList.Count.ToString() + " folders).");
		} // OnSizingComplete()

		private void ClearUploadQueue() {
			if (m_pendingUploads != null) {
				m_pendingUploads.Clear();
			}
		}
		
		/// <summary>
		/// Pending uploads are emptied along with the base queues, so a later completion does not
		/// start leftover files.
		/// </summary>
		protected override void ClearQueues() {
			ClearUploadQueue();
			
			base.ClearQueues();
		}

		/// <summary>
		/// Sends the command line specified, adding all necessary EOLs.
		/// </summary>
		/// <param name="commandLine">The command line to send, without the EOL.
		/// </param>
		protected override void SendCommand(string commandLine) {
			// The state is chosen from the start of the command line at send time, using a
			// case-sensitive comparison, so "list" would leave m_state unchanged.
			if (commandLine == null) {
				throw new ArgumentNullException("commandLine");
			}
			
			if (commandLine.StartsWith("USER", false, null)) {
				// During a retry this replaces the Retrying state with LoggingIn, so the login
				// replies are handled by OnLoginStatus.
				m_state = ClientState.LoggingIn;
			} else if (commandLine.StartsWith("LIST", false, null)) {
				// In the case of directory sizing, we will have a
				// directory we can read back.
				if (m_sizing) {
					// Check for a directory in the LIST command arguments:
					string listPattern = "(?<command>[a-zA-Z]{1,})(?:\\s*)"
						+ "(?<switches>\\-[a-zA-Z0-9]{1,}){0,}(?:\\s*)"
						+ "(?<filename>[a-zA-Z0-9 \\-\\._\\&\\%\\(\\)\\!\\+\\',/]{0,})";
					Regex lsRegex = new Regex(listPattern);
					Match lsMatch = lsRegex.Match(commandLine);
					if (lsMatch.Success) {
						// Records the path being listed so that OnSizingStepComplete can build
						// child paths beneath it.
						m_currentSizingDirectory = lsMatch.Groups["filename"].Value;
					}
				}
				
				m_state = ClientState.Listing;
			} else if (commandLine.StartsWith("DELE", false, null)) {
				m_state = ClientState.Deleting;
			} else if (commandLine.StartsWith("STOR", false, null)) {
				// On a retry with a resume offset, the line is rewritten, for example "STOR a.bin"
				// becomes "APPE a.bin", matching the partial data that OnFileActionStatus sends
				// from the offset.
				if (Retrying && UploadRetryStartPosition > 0) {
					commandLine = commandLine.Replace("STOR", "APPE");
				}

				m_state = ClientState.Uploading;
			} else if (commandLine.StartsWith("PWD", false, null)) {
				m_state = ClientState.RetrievingWorkingDirectory;
			} else if (commandLine.StartsWith("MKD", false, null)) {
				m_state = ClientState.CreatingDirectory;
			} else if (commandLine.StartsWith("RMD", false, null)) {
				m_state = ClientState.RemovingDirectory;
			} else if (commandLine.StartsWith("CWD", false, null)
				|| commandLine.StartsWith("CDUP", false, null)) {
				m_state = ClientState.ChangingWorkingDirectory;
			}
			
			base.SendCommand(commandLine);
		} // SendCommand()
		
		/// <summary>
		/// Handler for directory commands (MKD, CWD, PWD, etc.)
		/// </summary>
		protected override void OnDirectoryStatus(object sender, FtpClientStateChangeEventArgs e) {
			// The directory comes from the argument of the CWD, MKD or RMD that was sent, from the
			// parent of the working directory for CDUP, or from the path in the reply for PWD.
			if (e == null) {
				throw new ArgumentNullException("e",
					"FtpClientStateChangeEventArgs null in OnDirectoryStatus()");
			}
		
			FtpClientDirectoryEventArgs.DirectoryStatus directoryStatus =
				FtpClientDirectoryEventArgs.DirectoryStatus.Unspecified;
			string directory = null;

			// Some codes do not return the directory, but we still need to
			// check this to determine what we should do.
			if (m_state == ClientState.ChangingWorkingDirectory
				|| m_state == ClientState.CreatingDirectory
				|| m_state == ClientState.RemovingDirectory) {
				string lastSentCommand = LastSentCommand;
				
				if (lastSentCommand.StartsWith("CWD")
						|| lastSentCommand.StartsWith("MKD")
						|| lastSentCommand.StartsWith("RMD")) {
					// Determine what was the last directory command sent.
					string pattern = "(?<command>[a-zA-Z]*)(?:\\s*)"
						+ "(?<directory>.*)";
					// For example, "MKD photos" with working directory "/home/u/" gives
					// "/home/u/photos"; with working directory "/", TrimEnd leaves an empty string
					// and the result is "/photos".
					Regex regex = new Regex(pattern);
					Match match = regex.Match(lastSentCommand);
					
					if (match.Success) {
						string locDirName = match.Groups["directory"].Value;
						
						// Normalize the path: add the current working directory
						// if it is not absolute. This may actually not be
						// necessary, since we are forcing another pwd
						// immediately after we call this method.
						if (locDirName.StartsWith("/")) {
							// Absolute path. No problem.
							directory = locDirName;
						} else {
							directory = m_workingDirectory.TrimEnd('/')
								+ "/" + locDirName;
						}
					}
				} else if (lastSentCommand.StartsWith("CDUP")) {
					if (e.Succeeded) {
						// Strip last directory from this one.
						string workingDir = m_workingDirectory;
						// For example, "/a/b" has its last slash at index 2 and gives "/a", while
						// "/a" has it at index 0 and gives "/".
						int lastDir = workingDir.LastIndexOf('/');
						if (lastDir != 0) {
							directory = workingDir.Substring(0, lastDir); // from start to last dir
						} else {
							directory = "/";
						}
					} else {
						// If the original directory wasn't valid, there's
						// no point in changing it!
						directory = m_workingDirectory;
					}
				}
			} else {
				// Match the current working directory, if this is that response
				// we are parsing.
				string pathPattern = "\\\"(?<directory>[/a-zA-Z0-9 \\-\\._\\&" 
					+ "\\%\\(\\)\\!\\+\\',]*)\\\"";
				// A standard reply such as 257 "/pub/files" is current directory yields
				// /pub/files; without quotes, the fallback takes permitted characters from the
				// first slash onward.
				Regex pathRegex = new Regex(pathPattern);
				Match pathMatch = pathRegex.Match(e.Response);
				if (pathMatch.Success) {
					directory = pathMatch.Groups["directory"].Value;
				} else {
					// Support badly formatted servers who don't enclose the
					// directory in quotes (e.g. PureFTPd).
					int pathStart = e.Response.IndexOf('/');
					if (pathStart != -1) {
						string partialMatch = e.Response.Substring(pathStart);
						pathPattern = "(?<directory>[/a-zA-Z0-9 \\-\\._\\&" 
							+ "\\%\\(\\)\\!\\+\\',]*)";
						pathRegex = new Regex(pathPattern);
						pathMatch = pathRegex.Match(partialMatch);
						if (pathMatch.Success) {
							directory = pathMatch.Groups["directory"].Value;
						}
					}
				}
			} // if-else sent command ==

			// The working directory changes only on a successful PWD, CWD or CDUP with a non-empty
			// path; MKD and RMD only report their status.
			switch (m_state) {
				case ClientState.RetrievingWorkingDirectory:
					directoryStatus = FtpClientDirectoryEventArgs.DirectoryStatus.WorkingDirectory;
					if (e.Succeeded && !string.IsNullOrEmpty(directory)) {
						m_workingDirectory = directory;
					}
					break;
				case ClientState.ChangingWorkingDirectory:
					directoryStatus = FtpClientDirectoryEventArgs.DirectoryStatus.WorkingDirectory;
					if (e.Succeeded && !string.IsNullOrEmpty(directory)) {
						m_workingDirectory = directory;
					}
					break;
				case ClientState.CreatingDirectory:
					directoryStatus = FtpClientDirectoryEventArgs.DirectoryStatus.Created;
					break;
				case ClientState.RemovingDirectory:
					directoryStatus = FtpClientDirectoryEventArgs.DirectoryStatus.Removed;
					break;
			} // switch
			
			if (DirectoryStatus != null) {
				DirectoryStatus(this, new FtpClientDirectoryEventArgs(
					directory, directoryStatus, e));
			}
			
			// The state goes to Idle after DirectoryStatus has been raised, so handlers still see
			// the directory state.
			SetIdle();
			
			base.OnDirectoryStatus (sender, e);
		} // OnDirectoryStatus()

		/// <summary>
		/// Makes a directory on the remote machine.
		/// </summary>
		/// <param name="directory">The full or relative path to the directory to be
		/// created.</param>
		/// <exception cref="ArgumentOutOfRangeException">A null or empty string
		/// was passed in as the directory path.</exception>
		public void MakeDirectory(string directory) {
			if (string.IsNullOrEmpty(directory)) {
				throw new ArgumentOutOfRangeException("directory");
			}
			
			QueueCommand("MKD", directory);
		} // MakeDirectory()

		/// <summary>
		/// Removes a directory on the remote machine.
		/// </summary>
		/// <param name="directory">The full or relative path to the directory to be
		/// removed.</param>
		/// <exception cref="ArgumentOutOfRangeException">A null or empty string
		/// was passed in as the directory path.</exception>
		public void RemoveDirectory(string directory) {
			if (string.IsNullOrEmpty(directory)) {
				throw new ArgumentOutOfRangeException("directory");
			}
			
			QueueCommand("RMD", directory);
		} // RemoveDirectory()

		private void SetIdle() {
			m_state = ClientState.Idle;
		}

		/// <summary>
		/// Handles positive transfer/completion status messages from the
		/// server.
		/// </summary>
		protected override void OnPositiveCompletionStatus(object sender, FtpClientStateChangeEventArgs e) {
			if (e == null) {
				throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs null "
					+ "in OnPositiveCompletionStatus()");
			}
			
			FtpServerResponses opCode =
				(FtpServerResponses)e.OpCode;

			switch (opCode) {
				case FtpServerResponses.FileStatus:
					// Outside a retry, FileStatus replies are dropped here and never reach the
					// base handler; every other code is passed on.
					if (Retrying) {
						// Response from server re: STOR during retry.
						UploadRetryStartPosition = Int32.Parse(e.Response);
					}
					break;
				default:
					base.OnPositiveCompletionStatus(sender, e);
					break;
			} // switch
		} // OnPositiveCompletionStatus()
		
		/// <summary>
		/// Handles transient negative completion status messages from the
		/// server.
		/// </summary>
		protected override void OnTransientNegativeCompletionStatus(object sender, FtpClientStateChangeEventArgs e) {
			if (e == null) {
				throw new ArgumentNullException("e",
					"FtpClientStateChangeEventArgs null "
					+ "in OnTransientNegativeCompletionStatus()");
			}
			
			FtpServerResponses opCode =
				(FtpServerResponses)e.OpCode;
			
			switch (opCode) {
				// FileBusy is routed through OnFileActionStatus, which ends a directory operation
				// or passes it to the base file-action handler, and then through the base handler
				// here.
				case FtpServerResponses.FileBusy:
					OnFileActionStatus(e);
					break;
			} // switch

			base.OnTransientNegativeCompletionStatus (sender, e);
		} // OnTransientNegativeCompletionStatus()

		/// <summary>
		/// While deleting or logging in, the command event is rewrapped and routed to the matching
		/// status handler instead of the base handler.
		/// </summary>
		protected override void OnClientCommand(FtpClientCommandEventArgs e) {
			if (m_state == ClientState.Deleting) {
				OnFileActionStatus(new FtpClientStateChangeEventArgs(e));
			} else if (m_state == ClientState.LoggingIn) {
				OnLoginStatus(new FtpClientLoginEventArgs(e.Succeeded, e));
			} else {
				base.OnClientCommand(e);
			}
		} // OnClientCommand()
	} // class FtpClient
} // namespace Evdador.Network
