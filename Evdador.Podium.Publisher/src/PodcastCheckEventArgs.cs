using System;

namespace Evdador.Podium
{
	/// <summary>
	/// Provides result information about a Podcast check to <see cref="Evdador.Podium.Publisher.PodcastChecked"/> event listeners.
	/// </summary>
	public class PodcastCheckEventArgs : System.EventArgs
	{
		/// <summary>
		/// False for connect or login failures; a reachable server that simply lacks the file still
		/// reports true here.
		/// </summary>
		private bool m_success;
		/// <summary>
		/// <b>true</b> if the check operation was able to complete; <b>false</b> otherwise.
		/// </summary>
		public bool Success
		{
			get { return m_success; }
		}

		/// <summary>
		/// True when the LIST reply held at least one entry; only the entry count is tested, never
		/// the name.
		/// </summary>
		private bool m_exists;
		/// <summary>
		/// <b>true</b> if the specified Podcast already exists in remote server; <b>false</b> otherwise.
		/// </summary>
		public bool Exists
		{
			get { return m_exists; }
		}

		/// <summary>
		/// Holds the size of the first entry in the LIST reply, and is 0 when no entry came back or
		/// the check failed.
		/// </summary>
		private long m_size;
		/// <summary>
		/// If podcast exists, this returns its size.
		/// </summary>
		public long Size
		{
			get { return m_size; }
		}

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
		/// <param name="success">Indicates whether the operation completed successfully.</param>
		/// <param name="exists">Indicates whether the specified podcast already exists on the remote server.</param>
		/// <param name="size">If podcast exists, this parameter holds its size.</param>
		/// <param name="message">Optional error/status message.</param>
		public PodcastCheckEventArgs(bool success, bool exists, long size, string message)
		{
			m_success = success;
			m_exists = exists;
			m_size = size;
			m_message = message;
		}
	}
}
