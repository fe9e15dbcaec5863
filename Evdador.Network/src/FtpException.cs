/*
 * Errors raised by the FTP client. FtpException is the common base, so a single catch handles
 * every FTP failure (TimeoutCounter.cs declares the transfer, command and upload-in-progress
 * errors on top of it); FtpConnectionException reports a server that could not be reached and
 * keeps the socket error that caused it.
 */
using System;

namespace Evdador.Network
{
    /// <summary>
    /// Base of every error raised by the FTP client.
    /// </summary>
    public class FtpException : Exception
    {
        public FtpException()
        {
        }

        public FtpException(string message)
            : base(message)
        {
        }

        public FtpException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// A connection to the FTP server could not be made, e.g. the host name did not resolve.
    /// </summary>
    public class FtpConnectionException : FtpException
    {
        public FtpConnectionException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
