using System;
using System.Text;
using System.Net.Sockets;
using System.IO;

namespace Evdador.Network {
	/// <summary>
	/// Used for processing of incoming FTP packets and populating data members of this class with raw or preformatted
	/// data returned by FTP server.
	/// </summary>
	public class FtpClientStateMachine {
		private const int initialBufferSize = 1024;

		/// <summary>
		/// Used to notify client of changes in state of underlying connection.
		/// </summary>
		public event FtpClientStateChangeEventHandler StateChange;

		/// <summary>
		/// Used to remember OpCode returned by last FTP call.
		/// </summary>
		private int m_responseOpCode;

		/// <summary>
		/// Used to remember server's response for last command issued.
		/// </summary>
		private string m_responseString;

		/// <summary>
		/// Used by connection handler to receive the FTP Response codes and any requested data. Set up internaly.
		/// </summary>
		private byte[] m_buffer;

		/// <summary>
		/// Used to hold multi-line server response as it comes in
		/// </summary>
		private MemoryStream m_bufferStream;

		private Socket m_socket;

		public int OpCode {
			get {
				return m_responseOpCode;
			}
		}
		public string Response {
			get {
				return m_responseString;
			}
		}

		public byte[] Buffer {
			get {
				return m_buffer;
			}
		}
		public int BufferSize {
			get {
				return m_buffer.Length;
			}
		}

		/// <summary>
		/// Socket might change if server changes ports in PASSIVE mode
		/// </summary>
		public Socket Socket {
			get {
				return m_socket;
			}
			set {
				m_socket = value;
			}
		}

		#region Constructor & Destructor
		public FtpClientStateMachine() {
			m_buffer = new byte[initialBufferSize];
			m_bufferStream = new MemoryStream(initialBufferSize);
		}

		~FtpClientStateMachine() {
			m_bufferStream.Close();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Method used to process incoming ftp exchange.
		/// </summary>
		public void FillByteBucket(byte[] data) {
			FillByteBucket(data, data.Length);
		}

		/// <summary>
		/// Method used to process incoming ftp exchange.
		/// </summary>
		public void FillByteBucket(byte[] data, int size) {
			// Only appends the first size bytes of data; nothing is parsed until ParseByteBucket
			// runs.
			m_bufferStream.Write(data, 0, size);
		}

		public bool ParseByteBucket() {
			bool gotCompleteResponse = false;
			byte[] buffer = m_bufferStream.ToArray();

			// One char per byte, so string indices below equal byte offsets into buffer.
			string str = System.Text.Encoding.GetEncoding(28591).GetString(buffer);

			// Multiline lets ^ match at the start of any line. Three digits followed by a space
			// mark the last line of a reply, while continuation lines use "ddd-" and do not match,
			// so a multi-line reply is only taken once its final line has arrived.
			System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^\d{3} ", System.Text.RegularExpressions.RegexOptions.Multiline);
			System.Text.RegularExpressions.Match match = regex.Match(str);
			if (match.Success) {
				int opCodeIndex = match.Index;

				if (str.Substring(opCodeIndex, 2) == "\r\n") {
					opCodeIndex += 2;
				}

				// Without CRLF the final line is still incomplete, so the method returns false and
				// keeps every byte buffered for the next call.
				int endOfLine = str.IndexOf("\r\n", opCodeIndex);
				if (endOfLine != -1) {
					int startOfTextCodeIndex = 4;//our opcodes starts at 0
					if (str.Substring(0, 2) == "\r\n") {
						startOfTextCodeIndex += 2;
					}
					
					// The regex guarantees three digits here, so the parse always gets a number
					// from 000 to 999.
					int opCode = int.Parse(str.Substring(opCodeIndex, 3));
					string textCode = System.Text.Encoding.UTF8.GetString(buffer, startOfTextCodeIndex, endOfLine - startOfTextCodeIndex);
					gotCompleteResponse = true;

					//multiline FTP response
					textCode = textCode.Replace("\r\n"+opCode.ToString()+" ", "\r\n");
					textCode = textCode.Replace("\r\n"+opCode.ToString()+"-", "\r\n");

					SetServerResponse(opCode, textCode);

					// Bytes after the parsed reply stay in the buffer so the next ParseByteBucket
					// call can read them.
					int leftOverLength = buffer.Length - endOfLine;

					m_bufferStream = new MemoryStream(initialBufferSize);//clear mem stream
					m_bufferStream.Write(buffer, endOfLine, leftOverLength);//re-adding extra left-over after parsing
				}
			}

			return gotCompleteResponse;

		}
		#endregion

		#region Private Methods

		private void SetServerResponse(int opCode, string response) {
			if (StateChange != null) {
				// Listeners get both the old and the new code and text. Inside the handler, OpCode
				// and Response still return the previous values.
				StateChange(this, new FtpClientStateChangeEventArgs(m_responseOpCode, opCode, m_responseString, response));
			}
			m_responseOpCode = opCode;
			m_responseString = response;
		}
		#endregion

		/// <summary>
		/// Used internaly to reinitialize object state prior to processing a new ftp command.
		/// </summary>
		internal void Reset() {
			// Drops any unparsed bytes, so a partial reply buffered before the call is lost.
			m_buffer = new byte[initialBufferSize];
			m_bufferStream = new MemoryStream(initialBufferSize);
		}		
	}
}
