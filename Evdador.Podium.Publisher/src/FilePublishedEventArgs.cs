namespace Evdador.Podium
{
	/// <summary>
	/// Provides information about a file upload to <see cref="Evdador.Podium.Publisher.FilePublished"/> event listeners.
	/// </summary>
	public class FilePublishedEventArgs
	{
		/// <summary>
		/// Holds the local source path exactly as it was queued in the upload list, not the remote
		/// path.
		/// </summary>
		private string m_filepath;
		/// <summary>
		/// Path to the file that was uploaded
		/// </summary>
		public string Filepath
		{
			get { return m_filepath; }
		}

		/// <summary>
		/// Construtor
		/// </summary>
		/// <param name="filepath">Path to the uploaded file</param>
		public FilePublishedEventArgs(string filepath)
		{
			m_filepath = filepath;
		}
	}
}
