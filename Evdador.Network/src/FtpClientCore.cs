/*
 * Runs an FTP client over an asynchronous TCP control socket and a data socket that is opened on
 * demand. Connect resolves the host and begins an async connect. OnConnect then starts a receive
 * loop that feeds bytes to the state machine, whose parsed replies come back through
 * OnStateChange. OnStateChange checks each reply against the last sent command and dispatches on
 * the reply code's first digit to handlers that raise the public events, open a passive data
 * connection or disconnect. It then either sends the next queued command or keeps waiting. Uploads
 * are sent in chunks, downloads are read until EOF, and a named timeout counter guards the
 * server's reply after an upload.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.Net.Sockets;
using System.Threading;

using System.IO;
using System.Text.RegularExpressions;

namespace Evdador.Network
{
    /// <summary>
    /// Handles the underlying FTP client logic.
    /// </summary>
    public class FtpClientCore
    {
        #region Constants

        /// <summary>
        /// Identifier of the timeout counter started after an upload's last chunk. OnTimeout
        /// compares counter IDs with this value to route that counter to OnSendResponseTimeout
        /// instead of the public Timeout event, and OnStateChange stops it on any valid reply.
        /// </summary>
        private const string SendResponseID = "Send Response";

        #endregion
        #region Variables

        /// <summary>
        /// Created in Connect when null and set back to null by DisconnectControl. Connected,
        /// QueueCommand, Send and Receive all treat null as "no control connection".
        /// </summary>
        private Socket m_controlSocket; // Control socket
        /// <summary>
        /// Created by OpenDataConnection only when null and set back to null by DisconnectData.
        /// OnReceiveData compares the callback's socket with this field to drop completions from a
        /// socket that has since been closed.
        /// </summary>
        private Socket m_dataSocket; // Data socket

        /// <summary>
        /// When null, LogData writes nothing. The writer itself is the lock object for writes,
        /// because logging happens from socket callback threads and timeout threads.
        /// </summary>
        private StreamWriter m_logStream;

        /// <summary>
        /// Default "localhost" and 21 are set in the constructor. Every Connect overload overwrites
        /// both, with the DNS host name when a lookup succeeds or with the dotted address text
        /// otherwise.
        /// </summary>
        private string m_remoteServer;
        private int m_remotePort;

        private string m_username;
        private string m_password;

        /// <summary>
        /// Holds the control receive buffer, accumulates reply bytes and parses them. Its
        /// StateChange event is wired to OnStateChange in the constructor. Send and Receive point
        /// its Socket at the current control socket and pass it as async state, so callbacks reach
        /// the socket through it.
        /// </summary>
        private FtpClientStateMachine m_stateMachine;
        /// <summary>
        /// Carries the data socket, the upload buffer and offset, and the bytes received. It is
        /// created once and Reset only when OpenDataConnection creates a new data socket.
        /// </summary>
        private FtpClientDataTransfer m_dataTransfer;

        /// <summary>
        /// Set to Sending by SendData, to Receiving by ReceiveData, and to None only when a new
        /// data socket is created. OnFileActionStatus reads it so that a preliminary reply does not
        /// start a read during an upload, and a closing reply does not close the socket during a
        /// download.
        /// </summary>
        private TransferState m_transferState;
        /// <summary>
        /// Text of the most recent line passed to SendCommand(string), without the line ending. The
        /// response validator matches replies against it, and OnFileActionStatus takes the file
        /// name from it. DisconnectControl resets it.
        /// </summary>
        private string m_lastSentCommand;

        // Callbacks for asynchronous actions
        private AsyncCallback m_connectCB;
        /// <summary>
        /// Each delegate is built once in the constructor and reused for every Begin call. The
        /// async state passed alongside tells each callback which socket and buffer the operation
        /// used.
        /// </summary>
        private AsyncCallback m_sendCB;
        private AsyncCallback m_sendDataCB;
        private AsyncCallback m_receiveCB;
        private AsyncCallback m_receiveDataCB;

        /// <summary>
        /// FIFO of commands waiting for the previous reply. The same instance is the lock object
        /// under which QueueCommand and OnStateChange decide whether to send now or wait.
        /// </summary>
        private Queue<FtpClientCommand> m_commandQueue;

        /// <summary>
        /// Set to true when a command is handed to BeginSend and when the connection completes,
        /// because the server's greeting must arrive before the first command. After each valid
        /// reply OnStateChange copies m_forceWait into it, and DisconnectControl clears it.
        /// </summary>
        private bool m_waitingForResponse;
        /// <summary>
        /// One-shot flag. When it is true at the end of a valid reply's handling, the client keeps
        /// waiting instead of sending the next queued command, and the flag is cleared.
        /// OnWaitUntilReady sets it.
        /// </summary>
        private bool m_forceWait;
        /// <summary>
        /// True only between BeginConnect and OnConnect, or until BeginConnect throws
        /// synchronously.
        /// </summary>
        private bool m_connecting;

        // Associated countdown timers with simple text descriptors
        private List<TimeoutCounter> m_timeoutCounters;

        #endregion
        #region Events

        /// <summary>
        /// Notification that a control connection has been established.
        /// </summary>
        public event FtpClientConnectEventHandler ControlConnect;

        /// <summary>
        /// Notification that a control connection has been established successfully.
        /// </summary>
        public event FtpClientConnectEventHandler ControlConnectSuccess;

        /// <summary>
        /// Notification that a control connection attempt has failed.
        /// </summary>
        public event FtpClientConnectEventHandler ControlConnectFailure;

        /// <summary>
        /// Notification that a control connection has been closed.
        /// </summary>
        public event FtpClientDisconnectEventHandler ControlDisconnect;

        /// <summary>
        /// Notification that the client state has changed.
        /// </summary>
        public event FtpClientStateChangeEventHandler StateChange;

        /// <summary>
        /// Notification that a login attempt has completed.
        /// </summary>
        public event FtpClientLoginEventHandler LoginStatus;

        /// <summary>
        /// Notification that a command has been received.
        /// </summary>
        public event FtpClientCommandEventHandler ClientCommand;

        /// <summary>
        /// Notification about the status of a file operation.
        /// </summary>
        public event FtpClientFileActionEventHandler FileActionStatus;

        /// <summary>
        /// Notification that a data connection has been closed.
        /// </summary>
        public event FtpClientDisconnectEventHandler DataDisconnect;

        /// <summary>
        /// Notification about data being sent on the client data socket.
        /// </summary>
        public event FtpClientDataSentEventHandler DataSent;

        /// <summary>
        /// Notification that a timeout event has occured.
        /// </summary>
        public event TimeoutEventHandler Timeout;

        /// <summary>
        /// Notification about the current progress towards a timeout event.
        /// </summary>
        public event TimeoutProgressEventHandler TimeoutProgress;
        #endregion
        #region Properties

        /// <summary>
        /// The StreamWriter instance that all activity should be written to.
        /// </summary>
        public StreamWriter Log
        {
            get { return m_logStream; }
            set { m_logStream = value; }
        }

        /// <summary>
        /// The address of the presently connected FTP server.
        /// </summary>
        public string RemoteServer
        {
            get { return m_remoteServer; }
        }

        /// <summary>
        /// The port associated with the presently connected FTP server.
        /// </summary>
        public int RemotePort
        {
            get { return m_remotePort; }
        }

        /// <summary>
        /// The username to be associated with FTP commands.
        /// </summary>
        public string Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        /// <summary>
        /// The password to be associated with FTP commands.
        /// </summary>
        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }

        /// <summary>
        /// Determines whether the control connection socket is value and connected.
        /// </summary>
        public bool Connected
        {
            // Socket.Connected reports the state as of the socket's last operation, so this can
            // stay true until a send or receive discovers that the peer has gone.
            get { return (m_controlSocket != null) && (m_controlSocket.Connected); }
        }

        /// <summary>
        /// True from Connect until the connection attempt has succeeded or failed.
        /// </summary>
        public bool Connecting
        {
            get { return m_connecting; }
        }

        /// <summary>
        /// Exposes the transfer object's Data stream, where received data ends up. The constructor
        /// sets m_dataTransfer and nothing in this class assigns null to it, so the null branch is
        /// defensive.
        /// </summary>
        public MemoryStream IncomingStream
        {
            get
            {
                if (m_dataTransfer == null) return null;
                return m_dataTransfer.Data;
            }
        }

		public string LastSentCommand
		{
			get { return m_lastSentCommand; }
		}

        /// <summary>
        /// Lets a caller hold the queue for one extra reply: the next valid reply leaves the client
        /// waiting, and the flag then clears itself.
        /// </summary>
        public bool ForceWait
        {
            get { return m_forceWait; }
            set { m_forceWait = value; }
        }

        /// <summary>
        /// Returns a copy taken without the queue's lock. Changes to the copy do not affect the
        /// real queue.
        /// </summary>
        protected Queue<FtpClientCommand> CommandQueue
        {
            get { return new Queue<FtpClientCommand>(m_commandQueue); }
        }
        #endregion
        #region Constructors

        /// <summary>
        /// Initialise a FtpClientCore instance.
        /// </summary>
        public FtpClientCore()
        {
            // The state machine's StateChange event is wired to OnStateChange, so every reply the
            // state machine parses flows through that single method.
            this.m_stateMachine = new FtpClientStateMachine();
            this.m_dataTransfer = new FtpClientDataTransfer();

            this.m_connectCB = new AsyncCallback(this.OnConnect);
            this.m_sendCB = new AsyncCallback(this.OnSend);
            this.m_sendDataCB = new AsyncCallback(this.OnSendData);
            this.m_receiveCB = new AsyncCallback(this.OnReceive);
            this.m_receiveDataCB = new AsyncCallback(this.OnReceiveData);

            this.m_stateMachine.StateChange += new FtpClientStateChangeEventHandler(this.OnStateChange);

            this.m_remoteServer = "localhost";
            this.m_remotePort = 21;
            this.m_lastSentCommand = "No commands sent.";

            this.m_commandQueue = new Queue<FtpClientCommand>();

            this.m_timeoutCounters = new List<TimeoutCounter>();
        }

        #endregion
        #region Destructor

        /// <summary>
        /// Stops every counter still in m_timeoutCounters and empties the list when the instance is
        /// finalised.
        /// </summary>
        ~FtpClientCore()
        {
            this.StopAllTimeoutCounters();
        }

        #endregion
        #region Logging Methods

        /// <summary>
        /// Logs the given data to the log stream, appending a newline
        /// to the end of the stream buffer.
        /// </summary>
        /// <param name="data">The data to be output to the log stream.</param>
        /// <exception cref="System.ArgumentNullException">The 'data' argument was null.</exception>
        protected void LogDataLine(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");

            // Bytes are decoded as ASCII, so any byte above 127 is logged as '?'. The CRLF ending
            // matches the line ending used on the wire.
            this.LogData(ASCIIEncoding.ASCII.GetString(data) + "\r\n");
        }

        /// <summary>
        /// Decodes only the first size bytes. For example, a 4096-byte receive buffer holding a
        /// 17-byte read logs just those 17 bytes.
        /// </summary>
        protected void LogDataLine(byte[] data, int size)
        {
            if (data == null) throw new ArgumentNullException("data");

            this.LogData(ASCIIEncoding.ASCII.GetString(data, 0, size) + "\r\n");
        }

        /// <summary>
        /// Logs the given string to the log stream, appending a new line
        /// to the end of the string buffer.
        /// </summary>
        /// <param name="data">The string to be output to the log stream.</param>
        /// <exception cref="System.ArgumentNullException">The 'data' argument was null.</exception>
        protected void LogDataLine(string data)
        {
            if (data == null) throw new ArgumentNullException("data");

            this.LogData(data + "\r\n");
        }

        /// <summary>
        /// Logs the given data to the log stream.
        /// </summary>
        /// <param name="data">The data to be output to the log stream.</param>
        /// <exception cref="System.ArgumentNullException">The 'data' argument was null.</exception>
        protected void LogData(byte[] data)
        {
            if (data == null) throw new ArgumentNullException("data");

            this.LogData(ASCIIEncoding.ASCII.GetString(data));
        }

        protected void LogData(byte[] data, int size)
        {
            if (data == null) throw new ArgumentNullException("data");

            this.LogData(ASCIIEncoding.ASCII.GetString(data, 0, size));
        }

        /// <summary>
        /// Logs the given string to the log stream.
        /// </summary>
        /// <param name="data">The string to be output to the log stream.</param>
        /// <exception cref="System.ArgumentNullException">The 'data' argument was null.</exception>
        protected void LogData(string data)
        {
            // A null argument throws even when no log stream is set, so callers must never pass
            // null.
            if (data == null) throw new ArgumentNullException("data");

            if (m_logStream != null)
            {
                // A writer disposed elsewhere is ignored here, so logging after the log is closed
                // never interrupts networking.
                try
                {
                    // Replies, data transfers and timeouts are logged from different threads.
                    lock (m_logStream)
                    {
                        m_logStream.Write(data);
                        m_logStream.Flush();
                    }
                }
                catch (ObjectDisposedException) { }
            }
        }



        #endregion
        #region Connection Methods

        /// <summary>
        /// Connects to the presently specified remote server, using the default port.
        /// </summary>
        public void Connect()
        {
            // Re-resolves the stored server name through Connect(string, int). The first call
            // therefore uses the constructor defaults, localhost and port 21.
            this.Connect(this.m_remoteServer, this.m_remotePort);
        }

        /// <summary>
        /// Connects to the named remote server, using the default port.
        /// </summary>
        /// <param name="hostname">A DNS name, or an IPv4 address.</param>
        public void Connect(string hostname)
        {
            this.Connect(hostname, this.m_remotePort);
        }

        /// <summary>
        /// Connects to the named remote server, using the specified port.
        /// </summary>
        /// <param name="hostname">A DNS name, or an IPv4 address.</param>
        /// <param name="portNumber">A port to connect to.</param>
        /// <exception cref="System.ArgumentNullException">The 'hostname' argument was null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The 'portNumber' was unreasonable.</exception>
        public void Connect(string hostname, int portNumber)
        {
            if (hostname == null) throw new ArgumentNullException("hostname");

            try
            {
                // Resolves the name and keeps the canonical host name for logging and
                // RemoteServer.
                IPHostEntry ipHostEntry = Dns.GetHostEntry(hostname);
                this.m_remoteServer = ipHostEntry.HostName;
                this.m_remotePort = portNumber;

                // Array.Find returns the first IPv4 address, or null if the lookup returned none.
                // In that case Connect(IPAddress, int, bool) throws ArgumentNullException, which
                // the catch below does not handle. Reverse lookup is skipped because the name is
                // already known.
                this.Connect(Array.Find(ipHostEntry.AddressList, a => a.AddressFamily == AddressFamily.InterNetwork), portNumber, false);
            }
            catch (SocketException ex)
            {
                this.LogDataLine("SocketException in Connect(String, Int32):" + ex.Message);
                // DNS failures reach the caller wrapped in FtpConnectionException, with the
                // SocketException as the inner exception.
                throw new FtpConnectionException("Invalid hostname: " + hostname, ex);
            }
        }

        /// <summary>
        /// Connects to a remote server specified by IP address.
        /// </summary>
        /// <param name="address">The IP address of a remote FTP server.</param>
        /// <param name="portNumber">A port to connect to.</param>
        /// <exception cref="System.ArgumentNullException">The 'address' argument was null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The 'portNumber' was unreasonable.</exception>
        public void Connect(IPAddress address, int portNumber)
        {
            // Passing true makes the core overload do a reverse DNS lookup, so RemoteServer shows
            // a host name where one can be found.
            this.Connect(address, portNumber, true);
        }

        public void Connect(IPAddress address, int portNumber, bool resolveAddress)
        {
            if (address == null) throw new ArgumentNullException("address");

            // IPEndPoint throws ArgumentOutOfRangeException for a port outside 0 to 65535, which
            // is the only port check these overloads make.
            IPEndPoint ipEndPoint = new IPEndPoint(address, portNumber);
            this.Connect(ipEndPoint, resolveAddress);
        }

        /// <summary>
        /// Connects to a remote server specified by IP endpoint.
        /// </summary>
        /// <param name="endPoint">The IP endpoint (IP address and port) of a remote FTP server.</param>
        /// <exception cref="System.ArgumentNullException">The 'endPoint' argument was null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The endpoint specified a bad port.</exception>
        public void Connect(IPEndPoint endPoint)
        {
            if (endPoint == null) throw new ArgumentNullException("endPoint");

            this.Connect(endPoint, true);
        }

        /// <summary>
        /// Core connect. An existing connected control socket is closed first, and
        /// DisconnectControl also sets it to null, resets the state machine and clears the queue.
        /// The null check then creates a new socket. A socket that exists but is not connected is
        /// reused.
        /// </summary>
        public void Connect(IPEndPoint endPoint, bool resolveAddress)
        {
            if (endPoint == null) throw new ArgumentNullException("endPoint");

            if ((this.m_controlSocket != null) && (this.m_controlSocket.Connected))
                this.DisconnectControl(true, "Disconnecting old connection");

            if (this.m_controlSocket == null)
                this.m_controlSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            if (resolveAddress)
            {
                try
                {
                    // A reverse-lookup failure is not fatal. RemoteServer falls back to the dotted
                    // address text.
                    IPHostEntry ipHostEntry = Dns.GetHostEntry(endPoint.Address);
                    this.m_remoteServer = ipHostEntry.HostName;
                }
                catch (SocketException ex)
                {
                    this.LogDataLine("SocketException in Connect(IPEndPoint, Boolean)[1]:" + ex.Message);
                    this.m_remoteServer = endPoint.Address.ToString();
                }
            }
            else this.m_remoteServer = endPoint.Address.ToString();

            try
            {
                this.m_remotePort = endPoint.Port;
                this.LogDataLine("Attempting to connect to '" + this.m_remoteServer + ":"
                    + this.m_remotePort.ToString() + "'...");

                // Set before BeginConnect so Connecting is true while the attempt is pending. A
                // synchronous SocketException clears it and goes through OnConnectFailure, which
                // also disconnects everything.
                this.m_connecting = true;
                this.m_controlSocket.BeginConnect(endPoint, this.m_connectCB, this.m_controlSocket);
            }
            catch (SocketException ex)
            {
                this.m_connecting = false;
                this.LogDataLine("SocketException in Connect(IPEndPoint, Boolean)[2]:" + ex.Message);
                this.OnConnectFailure(new FtpClientConnectEventArgs(false, ex.Message));
            }
        }

        /// <summary>
        /// Completion callback for BeginConnect on a pool thread. EndConnect rethrows any connect
        /// error. On success, m_waitingForResponse is set so that commands queued before the
        /// greeting stay queued until OnStateChange handles it, and the receive loop is started.
        /// ControlConnect is raised here, whereas ControlConnectSuccess waits for the server's
        /// ConnectionReady reply.
        /// </summary>
        protected void OnConnect(IAsyncResult ar)
        {
            bool exceptionOccurred = false;
            string message = null;

            Socket s = (Socket)ar.AsyncState;
            this.m_connecting = false;
            try
            {
                s.EndConnect(ar);
                this.m_waitingForResponse = true;
                this.Receive();
            }
            catch (SocketException ex)
            {
                this.LogDataLine("SocketException in OnConnect():" + ex.Message);
                exceptionOccurred = true;
                message = ex.Message;
            }

            if (exceptionOccurred)
            {
                this.OnConnectFailure(new FtpClientConnectEventArgs(false, message));
                return;
            }

            if (this.ControlConnect != null)
                this.ControlConnect(this, new FtpClientConnectEventArgs(s.Connected, message));
        }

        protected virtual void OnConnectSuccess(FtpClientConnectEventArgs e)
        {
            if (this.ControlConnectSuccess != null)
                this.ControlConnectSuccess(this, e);
        }

        /// <summary>
        /// Raises the failure event first, then tears down both sockets, which also resets the
        /// state machine and empties the command queue.
        /// </summary>
        protected virtual void OnConnectFailure(FtpClientConnectEventArgs e)
        {
            if (this.ControlConnectFailure != null)
                this.ControlConnectFailure(this, e);

            this.DisconnectAll(false, "Connection attempt failed", null);
        }

        #endregion
        #region Disconnection Methods

        /// <summary>
        /// Closes the control socket of an FTP connection.
        /// </summary>
        public virtual void DisconnectControl(bool planned, string message)
        {
            // Double-checked against the static Lock, which every FtpClientCore instance shares,
            // so closing sockets is serialised across clients. ControlDisconnect handlers run
            // while that lock is held.
            if (m_controlSocket != null)
            {
                lock (FtpClientCore.Lock)
                {
                    if (m_controlSocket != null)
                    {
                        try
                        {
                            // The remote endpoint is captured before Close, because a closed
                            // socket can no longer report it.
                            string remote = Convert.ToString(m_controlSocket.RemoteEndPoint);
                            m_controlSocket.Shutdown(SocketShutdown.Both);
                            m_controlSocket.Close();
                            m_controlSocket = null;

                            if (this.ControlDisconnect != null)
                                this.ControlDisconnect(this, new FtpClientDisconnectEventArgs(planned, message));

                            this.LogDataLine("Closed control connection to '" + remote + "' (" + (planned ? "planned" : "unplanned") + ").");
                        }
                        catch (SocketException ex)
                        {
                            this.LogDataLine("SocketException in DisconnectControl(): " + ex.Message);
                            this.LogDataLine("Control socket disconnection failed!");

                            if (this.ControlDisconnect != null)
                                this.ControlDisconnect(this, new FtpClientDisconnectEventArgs(planned, message));
                        }
                        finally
                        {
                            this.m_waitingForResponse = false;
                            this.m_lastSentCommand = "No commands sent.";
                            this.m_stateMachine.Reset();

                            this.ClearQueues();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes the data socket of an FTP connection.
        /// </summary>
        public virtual void DisconnectData(bool planned, string message, FtpClientStateChangeEventArgs e)
        {
            // Same double-checked close as DisconnectControl, but only for the data socket. It
            // leaves m_transferState and the transfer object as they were, so OnFileActionStatus
            // still sees the last direction.
            if (m_dataSocket != null)
            {
                lock (FtpClientCore.Lock)
                {
                    if (m_dataSocket != null)
                    {
                        try
                        {
                            string remote = Convert.ToString(m_dataSocket.RemoteEndPoint);
                            m_dataSocket.Shutdown(SocketShutdown.Both);
                            m_dataSocket.Close();
                            m_dataSocket = null;

                            if (this.DataDisconnect != null)
                                this.DataDisconnect(this, new FtpClientDisconnectEventArgs(planned, message));

                            this.LogDataLine("Closed data connection to '" + remote + "' (" + (planned ? "planned" : "unplanned") + ").");
                        }
                        catch (SocketException ex)
                        {
                            this.LogDataLine("SocketException in DisconnectData(): " + ex.Message);
                            this.LogDataLine("Data socket disconnection failed!");

                            if (this.DataDisconnect != null)
                                this.DataDisconnect(this, new FtpClientDisconnectEventArgs(planned, message));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Closes all open connections.
        /// </summary>
        public void DisconnectAll(bool planned, string message, FtpClientStateChangeEventArgs e)
        {
            // The control socket is closed before the data socket, so ControlDisconnect is raised
            // before DataDisconnect.
            this.DisconnectControl(planned, message);
            this.DisconnectData(planned, message, e);
        }

        #endregion
        #region Login Methods

        protected virtual void OnLoginStatus(FtpClientLoginEventArgs e)
        {
            if (this.LoginStatus != null)
                this.LoginStatus(this, e);
        }

        #endregion
        #region Data Connection methods

        /// <summary>
        /// Opens the data connection based on the FTP server's response to the PASV command.
        /// </summary>
        /// <param name="response">The FTP server's response.</param>
        /// <exception cref="System.ArgumentNullException">The 'response' argument was null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">The connection information is invalid.</exception>
        public void OpenDataConnection(string response)
        {
            // Finds six comma-separated groups of one to three digits anywhere in the reply. For
            // example, "227 Entering Passive Mode (10,0,0,5,19,137)" yields 10,0,0,5 and 19,137.
            // Digit groups such as 300 pass the pattern and are rejected later by IPAddress.Parse.
            if (response == null) throw new ArgumentNullException("response");

            Regex r = new Regex(@"(\d{1,3},){5}\d{1,3}");
            Match m = r.Match(response);
            if (m.Success)
            {
                string s = m.Value;
                string[] numbers = s.Split(new char[] { ',' });

                if (numbers.Length == 6)
                {
                    int h1 = int.Parse(numbers[0]);
                    int h2 = int.Parse(numbers[1]);
                    int h3 = int.Parse(numbers[2]);
                    int h4 = int.Parse(numbers[3]);
                    int p1 = int.Parse(numbers[4]);
                    int p2 = int.Parse(numbers[5]);

                    this.OpenDataConnection(h1, h2, h3, h4, p1, p2);
                }
                else throw new ArgumentOutOfRangeException("response", response, "The 'response' parameter must contain a server address and port of the form 'h1,h2,h3,h4,p1,p2'!");
            }
            else throw new ArgumentOutOfRangeException("response", response, "The 'response' parameter must contain a server address and port of the form 'h1,h2,h3,h4,p1,p2'!");
        }

        /// <summary>
        /// Opens the data connection using the specified address and port information.
        /// </summary>
        /// <param name="h1"></param>
        /// <param name="h2"></param>
        /// <param name="h3"></param>
        /// <param name="h4"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        public void OpenDataConnection(int h1, int h2, int h3, int h4,
            int p1, int p2)
        {
            // Rebuilds the dotted IPv4 text from the four address numbers and parses it, so any
            // octet above 255 throws FormatException here.
            StringBuilder addressBuilder = new StringBuilder(15);
            addressBuilder.AppendFormat("{0}.{1}.{2}.{3}", h1, h2, h3, h4);

            IPAddress remoteAddress = IPAddress.Parse(addressBuilder.ToString());
            // The port is sent as two bytes, high byte first. For example, 19 and 137 give 19*256
            // + 137 = 5001.
            int port = (p1 << 8) + p2;

            this.OpenDataConnection(new IPEndPoint(remoteAddress, port));
        }

        public void OpenDataConnection(IPAddress address, int portNumber)
        {
            this.OpenDataConnection(new IPEndPoint(address, portNumber));
        }

        /// <summary>
        /// Connect here blocks until the TCP connection is made or fails. When called from the
        /// EnteringPassiveMode handler, this keeps the next queued command from being sent before
        /// the data socket is open. Failures are logged and passed to DisconnectData rather than
        /// thrown.
        /// </summary>
        public void OpenDataConnection(IPEndPoint remoteEP)
        {
            this.LogDataLine("Opening data connection to '" + remoteEP.Address.ToString()
                + ":" + remoteEP.Port.ToString() + "'.");

            try
            {
                if (this.m_dataSocket == null)
                {
                    // Direction and buffers are reset only when a new socket is created. An
                    // existing data socket is reconnected with its transfer state intact.
                    this.m_transferState = TransferState.None;

                    this.m_dataSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                    this.m_dataTransfer.Reset();
                }

                this.m_dataSocket.Connect(remoteEP);
            }
            catch (SocketException ex)
            {
                this.LogDataLine("SocketException in OpenDataConnection(IPEndPoint): " + ex.Message);
                this.DisconnectData(false, ex.Message, null);
            }
        }

        /// <summary>
        /// Raises FileActionStatus for a file reply and drives the data socket. The regular
        /// expression takes the leading letters of the last command as the verb and the run of
        /// allowed characters after the spaces as the name. For example, "STOR report.txt" gives
        /// "report.txt", and "RETR a#b" gives "a" because '#' ends the name.
        /// </summary>
        protected virtual void OnFileActionStatus(FtpClientStateChangeEventArgs e)
        {
            string filename = "<unknown>";

            string lastCommand = this.LastSentCommand;
            string pattern = @"(?<command>[a-zA-Z]*)(?:\s*)(?<filename>[/a-zA-Z0-9 \-\._\&\%\(\)\!\+\',]*)";
            Regex r = new Regex(pattern);
            Match m = r.Match(lastCommand);
            if (m.Success)
            {
                filename = m.Groups["filename"].Value;
            }

            // A preliminary reply means the server is about to use the data connection, so a read
            // loop is started unless an upload is in progress.
            if ((FtpServerResponses)e.OpCode == FtpServerResponses.DataConnectionAlreadyOpen
                || (FtpServerResponses)e.OpCode == FtpServerResponses.FileStatusOkay)
            {
                if (m_transferState != TransferState.Sending && m_dataSocket != null)
                {
                    this.ReceiveData();
                }
            }
            else if ((FtpServerResponses)e.OpCode == FtpServerResponses.ClosingDataConnection)
            {
                if (m_transferState != TransferState.Receiving && m_dataSocket != null)
                {
                    this.DisconnectData(true, e.Response, e);
                }
            }

            if (this.FileActionStatus != null) this.FileActionStatus(this,
                new FtpClientFileActionEventArgs(filename, e));
        }


        #endregion
        #region Command Methods

        /// <summary>
        /// Adds the specified command to the command queue.
        /// </summary>
        /// <param name="command">The primary command string to the appended to the queue.</param>
        /// <param name="arguments"></param>
        public void QueueCommand(string command, params string[] arguments)
        {
            // FtpClientCommand splits a whole line when no arguments are given, so
            // QueueCommand("RETR a.txt") and QueueCommand("RETR", "a.txt") queue the same command.
            this.QueueCommand(new FtpClientCommand(command, arguments));
        }

        /// <summary>
        /// Adds the provided commaned to the queue of commands waiting
        /// to be sent to the server.
        /// </summary>
        /// <param name="commaned">The command to be queued.</param>
        protected void QueueCommand(FtpClientCommand command)
        {
            if (this.m_commandQueue != null)
            {
                // Decided under the queue's lock, as OnStateChange decides whether to send the next
                // command: a command queued while the last reply is handled must not be left behind.
                lock (this.m_commandQueue)
                {
                    // The command waits in the queue when there is no connected control socket or
                    // a reply is still pending. When the client is idle but older commands remain
                    // queued, it is still enqueued, so commands leave in FIFO order. Only an idle
                    // client with an empty queue sends at once, and Send then marks the client as
                    // waiting.
                    if ((this.m_controlSocket == null) || (!this.m_controlSocket.Connected) || (this.m_waitingForResponse))
                    {
                        this.m_commandQueue.Enqueue(command);
                    }
                    else
                    {
                        if (this.m_commandQueue.Count > 0)
                        {
                            this.m_commandQueue.Enqueue(command);
                        }
                        else
                        {
                            this.SendCommand(command);
                        }
                    }
                }
            }
            else
            {
                this.LogDataLine("Command queue null in QueueCommand()!");
            }
        }

        /// <summary>
        /// Takes no lock itself. Its caller in this class, OnStateChange, holds the queue's lock
        /// while calling it, and each call sends at most one command.
        /// </summary>
        protected void SendNextQueuedCommand()
        {
            if (this.m_commandQueue != null)
            {
                if (this.m_commandQueue.Count > 0)
                {
                    this.SendCommand(this.m_commandQueue.Dequeue());
                }
            }
            else
            {
                this.LogDataLine("Command queue null in SendNextQueuedCommand()");
            }
        }

        /// <summary>
        /// Sends an FTP command to the connected FTP server.
        /// </summary>
        /// <param name="command">The command to be sent to the FTP server.</param>
        /// <param name="arguments">An optional list of arguments to be used by the command.</param>
        /// <exception cref="System.ArgumentNullException">One or more arguments were null</exception>
        protected void SendCommand(string command, params string[] arguments)
        {
            if (command == null) throw new ArgumentNullException("command");
            if (arguments == null) throw new ArgumentNullException("arguments");

            // Arguments are appended with one leading space each. For example, ("RETR", "a.txt")
            // gives "RETR a.txt".
            StringBuilder builder = new StringBuilder(command, arguments.Length + 1);

            foreach (string s in arguments)
            {
                builder.AppendFormat(" {0}", s);
            }

            // C# prefers the overload without params for a single string argument, so this goes to
            // SendCommand(string commandLine) rather than back into this method.
            this.SendCommand(builder.ToString());
        }

        /// <summary>
        /// Records the line before sending it so that OnStateChange validates the reply against
        /// this command. FTP control lines end with CRLF, and ASCII encoding turns any non-ASCII
        /// character into '?'.
        /// </summary>
        protected virtual void SendCommand(string commandLine)
        {
            if (commandLine == null) throw new ArgumentNullException("commandLine");

            this.m_lastSentCommand = commandLine;
            this.Send(ASCIIEncoding.ASCII.GetBytes(commandLine + "\r\n"));
        }

        protected void SendCommand(FtpClientCommand command)
        {
            if (command == null) throw new ArgumentNullException("command");

            this.SendCommand(command.ToString());
        }

        /// <summary>
        /// Logs the outgoing line, masking the whole line when it starts with PASS in any case, so
        /// the password never reaches the log. The state machine travels as async state with its
        /// Socket pointed at the current control socket. The waiting flag is set before BeginSend
        /// so a concurrent QueueCommand holds its command back.
        /// </summary>
        private void Send(byte[] buffer)
        {
            string logged = ASCIIEncoding.ASCII.GetString(buffer);
            if (logged.StartsWith("PASS", StringComparison.OrdinalIgnoreCase))
                this.LogDataLine("PASS ****");
            else
                this.LogData(buffer);
            try
            {
                this.m_stateMachine.Socket = m_controlSocket;

                if (this.m_controlSocket != null)
                {
                    this.m_waitingForResponse = true;
                    this.m_controlSocket.BeginSend(buffer, 0, buffer.Length, SocketFlags.None, this.m_sendCB, this.m_stateMachine);
                }
            }
            catch (SocketException ex)
            {
                this.LogDataLine("SocketException in Send():" + ex.Message);
                // A synchronous send failure tears down both sockets, which also clears the queue.
                // A disposed socket is only logged.
                this.DisconnectAll(false, ex.Message, null);
            }
            catch (ObjectDisposedException)
            {
                this.LogDataLine("ObjectDisposedException in Send().");
            }
        }

        /// <summary>
        /// Completes a control-socket send. The reply to the command arrives through the receive
        /// loop, not here.
        /// </summary>
        protected virtual void OnSend(IAsyncResult ar)
        {
            if (ar == null) throw new ArgumentNullException("ar");

            // fsm.Socket can be null when Send ran without a control socket, and the socket can be
            // closed before this callback runs. Both cases are logged instead of thrown on the
            // pool thread.
            FtpClientStateMachine fsm = (FtpClientStateMachine)ar.AsyncState;

            try
            {
                if (fsm != null && fsm.Socket != null)
                {
                    fsm.Socket.EndSend(ar);
                }
                else if (fsm != null)
                {
                    this.LogDataLine("FtpClientCore.OnSend(): Sent data on unknown socket?!");
                }
            }
            catch (SocketException ex)
            {
                this.LogDataLine("SocketException in OnSend():" + ex.Message);
                this.DisconnectAll(false, ex.Message, null);
            }
            catch (ObjectDisposedException)
            {
                this.LogDataLine("ObjectDisposedException in OnSend().");
            }
            catch (NullReferenceException ex)
            {
                this.LogDataLine("NullReferenceException caught in OnSend(): " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Offset 0 starts a new upload and stores the buffer in the transfer object. Later chunks
        /// are sent through the other overload with a nonzero offset.
        /// </summary>
        protected void SendData(byte[] buffer)
        {
            this.SendData(buffer, 0);
        }

        protected void SendData(byte[] buffer, int offset)
        {
            try
            {
                this.m_dataTransfer.Socket = m_dataSocket;
                this.m_dataTransfer.Offset = offset;
                // Marks the data socket as uploading, so a preliminary reply does not start a read
                // on it and a closing reply may close it.
                this.m_transferState = TransferState.Sending;

                if (offset == 0)
                {
                    this.m_dataTransfer.Buffer = buffer;
                }

                if (this.m_dataSocket != null)
                {
                    // Each BeginSend covers at most the socket's send buffer size. For example, a
                    // 20000-byte buffer with an 8192-byte send buffer goes out as 8192, 8192 and
                    // 3616 bytes, starting at offsets 0, 8192 and 16384.
                    this.m_dataSocket.BeginSend(buffer, offset,
                        Math.Min(buffer.Length - offset, m_dataSocket.SendBufferSize),
                        SocketFlags.None, m_sendDataCB, this.m_dataTransfer);
                }
            }
            catch (SocketException ex)
            {
                this.LogDataLine("SocketException in SendData(): " + ex.Message);
                this.DisconnectData(false, ex.Message, null);
            }
            catch (Exception ex)
            {
                this.LogDataLine("General exception in SendData(): " + ex.ToString());
                this.DisconnectData(false, ex.Message, null);
            }
        }

        /// <summary>
        /// Completion callback for each upload chunk. The next offset comes from the bytes EndSend
        /// actually reports, not from the requested length, so a short send is picked up by the
        /// next chunk.
        /// </summary>
        private void OnSendData(IAsyncResult ar)
        {
            try
            {
                FtpClientDataTransfer dataTransfer = ((FtpClientDataTransfer)ar.AsyncState);

                if (dataTransfer.Socket.Connected)
                {
                    int n = dataTransfer.Socket.EndSend(ar);

                    // Reported before the data socket closes, so the last progress comes before
                    // the server's reply that ends the transfer.
                    if (this.DataSent != null)
                        this.DataSent(this, new FtpClientDataSentEventArgs(dataTransfer.Offset + n, dataTransfer.BufferSize));

                    // Continues while data remains. Continuing the 20000-byte example: after the
                    // third chunk, 16384 + 3616 = 20000 is no longer less than the total, so the
                    // upload ends.
                    if (dataTransfer.Offset + n < dataTransfer.BufferSize)
                    {
                        this.SendData(dataTransfer.Buffer, dataTransfer.Offset + n);
                    }
                    else
                    {
                        // Need a timeout in the event there's no response from the server over the
                        // control socket, which signifies the end of the transfer operation. It
                        // starts before the data socket closes, since closing it is what makes the
                        // server reply.
                        this.StartSendResponseTimeout();

                        // Closing the data socket is what tells the server that the upload is
                        // complete.
                        this.DisconnectData(true, "Tranfer complete", null);
                    }
                }
            }
            catch (SocketException ex)
            {
                this.LogDataLine("SocketException in OnSendData(): " + ex.Message);
                this.DisconnectData(false, ex.Message, null);
            }
        }


        /// <summary>
        /// Arms one receive into the state machine's buffer. OnReceive rearms it after each chunk,
        /// so the control socket has one receive outstanding while connected.
        /// </summary>
        private void Receive()
        {
            if (this.m_stateMachine != null)
            {
                this.m_stateMachine.Socket = m_controlSocket;

                if (this.m_controlSocket != null)
                {
                    try
                    {
                        m_controlSocket.BeginReceive(this.m_stateMachine.Buffer, 0,
                            this.m_stateMachine.BufferSize, SocketFlags.None, this.m_receiveCB,
                            this.m_stateMachine);
                    }
                    catch (SocketException ex)
                    {
                        this.LogDataLine("SocketException in Receive():" + ex.Message);
                        this.DisconnectAll(false, ex.Message, null);
                    }
                }
            }
            else
            {
                this.LogDataLine("m_stateMachine null in Receive()!");
            }
        }

        /// <summary>
        /// Completion callback for the control receive loop. A read of zero bytes means the server
        /// closed the connection, which is treated as a planned disconnect. fsm.Socket is
        /// re-pointed by Send and Receive and can be null after a disconnect, which the
        /// NullReferenceException handler logs.
        /// </summary>
        protected virtual void OnReceive(IAsyncResult ar)
        {
            if (ar == null) throw new ArgumentNullException("ar");

            FtpClientStateMachine fsm = (FtpClientStateMachine)ar.AsyncState;
            try
            {
                if (fsm.Socket.Connected)
                {
                    try
                    {
                        int bytesRead = fsm.Socket.EndReceive(ar);
                        if (bytesRead > 0)
                        {
                            fsm.FillByteBucket(fsm.Buffer, bytesRead);
                            // One read can hold several replies (e.g. 125 and 226 of a short
                            // listing); each call parses one, so parse until none is complete.
                            while (fsm.ParseByteBucket()) { }

                            // The receive is rearmed only after all parsed replies have been
                            // handled, so replies are processed one at a time and in order on this
                            // callback thread.
                            this.Receive();
                        }
                        else
                            this.DisconnectAll(true, null, null);
                    }
                    catch (SocketException ex)
                    {
                        this.LogDataLine("SocketException in OnReceive():" + ex.Message);
                        this.DisconnectAll(false, ex.Message, null);
                    }
                }
                else
                {
                    this.DisconnectAll(true, null, null);
                }
            }
            catch (ObjectDisposedException)
            {
                this.LogDataLine("ObjectDisposedException caught in OnReceive()");
            }
            catch (NullReferenceException ex)
            {
                this.LogDataLine("NullReferenceException caught in OnReceive(): " + ex.ToString());
            }
        }

        /// <summary>
        /// Arms one receive into the transfer buffer and marks the data socket as downloading.
        /// OnReceiveData appends each chunk and calls back here until EOF.
        /// </summary>
        private void ReceiveData()
        {
            if (this.m_dataTransfer != null)
            {
                this.m_dataTransfer.Socket = m_dataSocket;

                if (this.m_dataSocket != null)
                {
                    try
                    {
                        this.m_transferState = TransferState.Receiving;
                        this.m_dataSocket.BeginReceive(this.m_dataTransfer.Buffer, 0,
                            this.m_dataTransfer.BufferSize, SocketFlags.None, this.m_receiveDataCB,
                            this.m_dataTransfer);
                    }
                    catch (SocketException ex)
                    {
                        this.LogDataLine("SocketException in ReceiveData(): " + ex.Message);
                        this.DisconnectData(false, ex.Message, null);
                    }
                }
            }
            else
            {
                this.LogDataLine("m_dataTransfer null in ReceiveData()!");
            }
        }

        /// <summary>
        /// Completion callback for downloads. A callback whose socket is not the current data
        /// socket is dropped, for example one from a socket closed and replaced since the receive
        /// began.
        /// </summary>
        protected virtual void OnReceiveData(IAsyncResult ar)
        {
            if (ar == null) throw new ArgumentNullException("ar");

            FtpClientDataTransfer dataTransfer = (FtpClientDataTransfer)ar.AsyncState;
            if (dataTransfer != null)
            {
                if (dataTransfer.Socket == null || dataTransfer.Socket != this.m_dataSocket)
                {
                    this.LogDataLine("Receiving data on unknown socket!");
                    return;
                }

                try
                {
                    int bytesRead = dataTransfer.Socket.EndReceive(ar);
                    if (bytesRead > 0)
                    {
                        dataTransfer.FillByteBucket(dataTransfer.Buffer, bytesRead);
                        this.ReceiveData();
                    }
                    else
                    {
                        // EOF ends the download. m_transferState stays Receiving, so the later
                        // ClosingDataConnection reply does not try to close the socket again.
                        DisconnectData(true, "EOF; all data received.", null);
                    }
                }
                catch (SocketException ex)
                {
                    this.LogDataLine("SocketException in OnReceiveData(): " + ex.Message);
                    this.DisconnectData(false, ex.Message, null);
                }
            }
        }

        protected virtual void OnClientCommand(FtpClientCommandEventArgs e)
        {
            if (this.ClientCommand != null)
                this.ClientCommand(this, e);
        }

        #endregion
        #region Queue Methods

        private void ClearCommandQueue()
        {
            if (this.m_commandQueue != null)
            {
                lock (this.m_commandQueue)
                    this.m_commandQueue.Clear();
            }
        }

        /// <summary>
        /// Virtual so that derived clients can clear queues of their own. DisconnectControl calls
        /// it from its finally block on every control disconnect.
        /// </summary>
        protected virtual void ClearQueues()
        {
            this.ClearCommandQueue();
        }

        #endregion
        #region State Change Methods

        /// <summary>
        /// Handles each reply parsed by the state machine. Invalid replies are logged and otherwise
        /// ignored: no handler runs, no event is raised and the waiting flag stays set. Valid
        /// replies stop the Send Response counter, are dispatched by their first digit, are raised
        /// as StateChange, and then release the queue unless m_forceWait holds it.
        /// </summary>
        protected virtual void OnStateChange(object sender, FtpClientStateChangeEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs invalid in OnStateChange()");

            try
            {
                bool valid = FtpResponseValidator.Instance.CheckValid(this.LastSentCommand,
                    (FtpServerResponses)e.OpCode);

                this.LogDataLine(e.OpCode.ToString() + " " + e.Response + " "
                    + (valid ? "(valid)" : "(invalid)"));

                if (valid)
                {
                    // If the matching SendResponse timeout is active, turn it off.
                    try
                    {
                        // StopTimeoutCount throws ArgumentException when no counter has this ID,
                        // which is the normal case whenever no upload has just finished.
                        this.StopSendResponseTimeout();
                    }
                    catch (ArgumentException) { }

                    // The reply code's text, for example "227", must be three characters long. Its
                    // first digit selects the handler, so 227 goes to the positive-completion
                    // handler, which opens the passive data connection.
                    string opCodeString = e.OpCode.ToString();

                    // Ignore xx8, xx9 operation codes, these are not relevant to client-server relations.
                    if (opCodeString.Length == 3)
                    {
                        switch (opCodeString[0])
                        {
                            case '1':
                                this.OnPositivePrelimaryStatus(sender, e);
                                break;
                            case '2':
                                this.OnPositiveCompletionStatus(sender, e);
                                break;
                            case '3':
                                this.OnPositiveIntermediateStatus(sender, e);
                                break;
                            case '4':
                                this.OnTransientNegativeCompletionStatus(sender, e);
                                break;
                            case '5':
                                this.OnPermanentNegativeCompletionStatus(sender, e);
                                break;
                        }
                    }

                    // Raised only after the internal handler has run, so subscribers see the data
                    // connection already opened or the sockets already closed.
                    if (this.StateChange != null)
                        this.StateChange(this, e);

                    lock (this.m_commandQueue)
                    {
                        // Example: a ServiceReadyAfterTime reply sets m_forceWait in
                        // OnWaitUntilReady, so this line leaves the client waiting and clears the
                        // flag, and the next valid reply then sends the queued command. Exceptions
                        // from the handlers skip this block, so the waiting flag keeps its
                        // previous value.
                        this.m_waitingForResponse = this.m_forceWait;
                        if (m_forceWait) m_forceWait = false;

                        if (!this.m_waitingForResponse)
                            this.SendNextQueuedCommand();
                    }
                }
            }
            catch (Exception ex)
            {
                // Anything a handler throws ends up here, for example a FormatException from
                // parsing a malformed passive address, because this method runs inside the receive
                // callback and must not throw.
                this.LogDataLine("General exception in OnStateChange():");
                if (ex.InnerException != null) this.LogDataLine(ex.InnerException.Message);
                this.LogDataLine(ex.Message);
            }
        }

        protected virtual void OnPositivePrelimaryStatus(object sender, FtpClientStateChangeEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs invalid in OnPositivePrelimaryStatus()");

            switch ((FtpServerResponses)e.OpCode)
            {
                // The server asked the client to wait. The queue is held and a countdown is
                // started.
                case FtpServerResponses.ServiceReadyAfterTime:
                    this.OnWaitUntilReady(new FtpClientWaitUntilReadyEventArgs(e.Response));
                    break;

                // File action completed successfully; performed in preparation for subsequent commands.
                case FtpServerResponses.DataConnectionAlreadyOpen:
                case FtpServerResponses.FileStatusOkay:
                    this.OnFileActionStatus(e);
                    break;
            }
        }

        protected virtual void OnPositiveCompletionStatus(object sender, FtpClientStateChangeEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs invalid in OnPositiveCompletionStatus()");

            switch ((FtpServerResponses)e.OpCode)
            {
                // Command OK so far
                case FtpServerResponses.CommandSuperfluous:
                case FtpServerResponses.CommandOkay:
                    {
                        this.OnClientCommand(new FtpClientCommandEventArgs(e));
                        break;
                    }

                // Login prelim.
                case FtpServerResponses.ConnectionReady:
                    {
                        bool connected = false;
                        if (this.m_stateMachine != null && this.m_stateMachine.Socket != null)
                            connected = this.m_stateMachine.Socket.Connected;

                        this.OnConnectSuccess(new FtpClientConnectEventArgs(connected, null));
                        break;
                    }

                // Server closing connection
                case FtpServerResponses.ServerClosingConnection:
                    {
                        this.OnConnectionClosed(sender, e);
                        break;
                    }

                // Successful operation; disconnect.
                case FtpServerResponses.ClosingDataConnection:
                case FtpServerResponses.FileActionSuccess:
                    {
                        this.OnFileActionStatus(e);
                        break;
                    }

                // Login completed
                case FtpServerResponses.LoggedIn:
                    {
                        this.OnLoginStatus(new FtpClientLoginEventArgs(true, e));
                        break;
                    }

                // Entering passive mode
                case FtpServerResponses.EnteringPassiveMode:
                    {
                        // Opens the data socket synchronously, before StateChange is raised and
                        // before the next queued command is sent. A transfer command queued after
                        // PASV therefore goes out with the data socket already connected.
                        this.OpenDataConnection(e.Response);
                        break;
                    }

                case FtpServerResponses.CurrentDirectoryOrMakeDirectory:
                    {
                        this.OnDirectoryStatus(sender, e);
                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        protected virtual void OnPositiveIntermediateStatus(object sender, FtpClientStateChangeEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs invalid in OnPositiveIntermediateStatus()");

            switch ((FtpServerResponses)e.OpCode)
            {
                // The server wants more login information, so login is reported as not yet
                // complete.
                case FtpServerResponses.PasswordNeeded:
                case FtpServerResponses.StoreAccountNeeded:
                    this.OnLoginStatus(new FtpClientLoginEventArgs(false, e));
                    break;
            }
        }

        protected virtual void OnTransientNegativeCompletionStatus(object sender, FtpClientStateChangeEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs invalid in OnTransientNegativeCompletionStatus()");

            switch ((FtpServerResponses)e.OpCode)
            {
                // Server closing connection
                case FtpServerResponses.ServiceUnavailable:
                    {
                        this.OnConnectionClosed(sender, e);
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        private void OnConnectionClosed(object sender, FtpClientStateChangeEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs invalid in OnConnectionClosed()");

            // The reply's Succeeded value becomes the planned flag of both disconnect events.
            this.DisconnectAll(e.Succeeded, e.Response, e);
        }

        protected virtual void OnPermanentNegativeCompletionStatus(object sender, FtpClientStateChangeEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "FtpClientStateChangeEventArgs invalid in OnPermanentNegativeCompletionStatus()");

            switch ((FtpServerResponses)e.OpCode)
            {
                // Command invalid
                case FtpServerResponses.InvalidCommand:
                case FtpServerResponses.InvalidParameters:
                case FtpServerResponses.CommandNotImplemented:
                case FtpServerResponses.BadCommandSequence:
                    {
                        this.OnClientCommand(new FtpClientCommandEventArgs(e));
                        break;
                    }

                // Invalid login
                case FtpServerResponses.LoginFailed:
                    {
                        this.OnLoginStatus(new FtpClientLoginEventArgs(false, e));
                        break;
                    }

                // Failed file action
                case FtpServerResponses.FileUnavailable:
                // Failed file actions are passed on wrapped in a new event-args object built from
                // e.
                case FtpServerResponses.InvalidFileName:
                    {
                        this.OnFileActionStatus(new FtpClientStateChangeEventArgs(e));
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Sets the one-shot wait flag and starts a counter. TimeToWait is multiplied by 60 to give
        /// the seconds StartTimeoutCount logs, so 5 gives 300 seconds.
        /// </summary>
        private void OnWaitUntilReady(FtpClientWaitUntilReadyEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", " FtpClientWaitUntilReadyEventArgs invalid in OnWaitUntilReady()");

            this.m_forceWait = true;

            // Start a wait counter 
            this.StartTimeoutCount("Wait Until Ready", e.TimeToWait * 60);
        }

        /// <summary>
        /// Empty hook for derived clients. It is called for the CurrentDirectoryOrMakeDirectory
        /// reply.
        /// </summary>
        protected virtual void OnDirectoryStatus(object sender, FtpClientStateChangeEventArgs e)
        {
        }

        #endregion
        #region Timeout Counter Methods

        /// <summary>
        /// Each call adds a new counter even if one with the same identifier is running.
        /// StopTimeoutCount removes only the first match, so duplicates must each be stopped.
        /// </summary>
        public void StartTimeoutCount(string identifier, int timeout)
        {
            TimeoutCounter counter = new TimeoutCounter(identifier);
            counter.Timeout += new TimeoutEventHandler(this.OnTimeout);
            counter.Progress += new TimeoutProgressEventHandler(this.OnTimeoutProgress);

            this.LogDataLine("Starting timeout count \"" + identifier + "\" (" + timeout.ToString() + " secs).");

            m_timeoutCounters.Add(counter);
            counter.Start(timeout);
        }

        /// <summary>
        /// Throws ArgumentException when the identifier is empty or no counter has it. Callers that
        /// stop the Send Response counter catch that exception.
        /// </summary>
        public void StopTimeoutCount(string identifier)
        {
            if (string.IsNullOrEmpty(identifier)) throw new ArgumentException("Must specify the identifier of the timer to be stopped.",
                "identifier");

            bool timerFound = false;
            if (m_timeoutCounters != null)
            {
                foreach (TimeoutCounter counter in m_timeoutCounters)
                {
                    if (string.Compare(counter.ID, identifier) == 0)
                    {
                        this.LogDataLine("Stopping timeout count \"" + identifier + "\".");

                        timerFound = true;
                        counter.Stop();
                        this.m_timeoutCounters.Remove(counter);
                        // Leaving the loop right after Remove is required, because continuing a
                        // foreach over a modified List throws InvalidOperationException.
                        break;
                    }
                }
            }

            if (!timerFound)
            {
                throw new ArgumentException("Timer with identifier \"" + identifier + "\" does not exist.", "identifier");
            }
        }

        /// <summary>
        /// The Send Response counter is handled internally and never reaches the public Timeout
        /// event. Every other counter is forwarded with the counter as the sender.
        /// </summary>
        protected virtual void OnTimeout(object sender, TimeoutEventArgs e)
        {
            if (sender != null)
            {
                TimeoutCounter counter = sender as TimeoutCounter;
                if (string.Compare(counter.ID, SendResponseID) == 0)
                {
                    this.OnSendResponseTimeout(sender, e);
                    return;
                }
            }

            if (this.Timeout != null)
                this.Timeout(sender, e);
        }

        protected virtual void OnTimeoutProgress(object sender, TimeoutProgressEventArgs e)
        {
            if (this.TimeoutProgress != null)
                this.TimeoutProgress(sender, e);
        }

        /// <summary>
        /// Stops each counter, then empties the list. The finaliser calls this.
        /// </summary>
        protected void StopAllTimeoutCounters()
        {
            if (m_timeoutCounters != null)
            {
                foreach (TimeoutCounter counter in this.m_timeoutCounters)
                {
                    counter.Stop();
                }

                this.m_timeoutCounters.Clear();
            }
        }

        /// <summary>
        /// Stops any earlier Send Response counter first, so at most one runs, then allows 40
        /// seconds for the server's reply after an upload.
        /// </summary>
        private void StartSendResponseTimeout()
        {
            try
            {
                this.StopSendResponseTimeout();
            }
            catch (ArgumentException) { }

            this.StartTimeoutCount(SendResponseID, 40);
        }

        protected void StopSendResponseTimeout()
        {
            this.StopTimeoutCount(SendResponseID);
        }

        /// <summary>
        /// Runs when no valid reply arrived within the Send Response period. It closes the control
        /// socket, which also clears the queue, and then removes the expired counter.
        /// </summary>
        protected virtual void OnSendResponseTimeout(object sender, TimeoutEventArgs e)
        {
            // No response from the server after the data transfer; something's wrong,
            // so kill the control connection.
            this.DisconnectControl(false, "No response received to send for " + e.Period + " seconds; send failed!");
            this.StopSendResponseTimeout();
        }
        #endregion
        #region Inner Classes
        /// <summary>
        /// A command name with its arguments. When no arguments are given, the whole line is split
        /// after trimming leading spaces. For example, "  RETR my file.txt" becomes "RETR" with
        /// ["my", "file.txt"]. A doubled inner space yields an empty argument, so ToString
        /// reproduces the spacing.
        /// </summary>
        protected class FtpClientCommand
        {
            string m_command;
            string[] m_arguments;

            public string Command
            {
                get { return m_command; }
                set { m_command = value; }
            }

            public string[] Arguments
            {
                get { return m_arguments; }
                set { m_arguments = value; }
            }

            public FtpClientCommand(string command, params string[] arguments)
            {
                // An empty command string also throws ArgumentNullException, not
                // ArgumentException.
                if (string.IsNullOrEmpty(command)) throw new ArgumentNullException("command");

                if (arguments == null || arguments.Length == 0)
                {
                    command = command.TrimStart(' ');

                    int index = command.IndexOf(' ');
                    if (index != -1)
                    {
                        // Only the spaces between the verb and the first argument are trimmed. For
                        // example, "CWD  dir" gives "CWD" and ["dir"].
                        string args = command.Substring(index).TrimStart(' ');
                        command = command.Substring(0, index);
                        arguments = args.Split(' ');
                    }
                }

                m_command = command;
                m_arguments = arguments;
            }

            /// <summary>
            /// Rejoins the name and arguments with single spaces. This is the exact line
            /// SendCommand sends and records as the last command.
            /// </summary>
            public override string ToString()
            {
                StringBuilder builder = new StringBuilder(m_command);

                if (m_arguments != null)
                {
                    foreach (string s in m_arguments)
                    {
                        builder.AppendFormat(" {0}", s);
                    }
                }

                return builder.ToString();
            }
        }
        #endregion

        #region Nested Types
        /// <summary>
        /// The direction in which the current data socket is in use. OnFileActionStatus reads it to
        /// decide whether to start reading or to close the socket.
        /// </summary>
        private enum TransferState
        {
            None,
            Sending,
            Receiving
        }
        #endregion
        /// <summary>
        /// Lazily created lock shared by all instances. CompareExchange keeps only the first object
        /// stored, so threads that race here all return the same lock.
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
        private static object m_lock;
    }
}
