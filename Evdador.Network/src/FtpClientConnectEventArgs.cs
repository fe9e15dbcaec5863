/*
 * Carries the outcome of an FTP control-connection attempt, whether it connected and a message, to
 * handlers such as ConnectionEstablished.
 */
#region Using Directives

using System;

#endregion

namespace Evdador.Network
{
    public class FtpClientConnectEventArgs : EventArgs
    {
        private bool m_isConnected;
        private string m_message;

        public bool Connected
        {
            get
            {
                return m_isConnected;
            }
        }

        public string Message
        {
            get
            {
                return m_message;
            }
        }

        /// <summary>
        /// Both values are fixed here and exposed read-only.
        /// </summary>
        public FtpClientConnectEventArgs(bool connected, string message)
        {
            m_isConnected = connected;
            m_message = message;
        }
    }
}
