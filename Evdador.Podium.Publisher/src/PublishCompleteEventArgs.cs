using System;

namespace Evdador.Podium
{
	/// <summary>
	/// Provides status information about a completed publish to <see cref="Evdador.Podium.Publisher.PublishComplete"/> event listeners.
	/// </summary>
	public class PublishCompleteEventArgs : System.EventArgs
	{
		/// <summary>
		/// Set to false for connect, login, directory, file action or unplanned disconnect
		/// failures.
		/// </summary>
		private bool m_success;
		/// <summary>
		/// <b>true</b> if the publish operation succeeded; <b>false</b> otherwise.
		/// </summary>
		public bool Success
		{
			get { return m_success; }
		}

		/// <summary>
		/// Carries the last FTP command and the server response on directory or file action
		/// failures, and "Upload complete!" on success.
		/// </summary>
		private string m_message;
		/// <summary>
		/// Error message; <b>null</b> if publish operation succeeded.
		/// </summary>
		public string Message
		{
			get { return m_message; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="success">Success/Fail boolean.</param>
		/// <param name="message">Optional error message.</param>
		public PublishCompleteEventArgs(bool success, string message)
		{
			m_success = success;
			m_message = message;
		}
	}
}
