namespace Evdador.Podium
{
	/// <summary>
	/// Provides status and progress information about a file upload to <see cref="Evdador.Podium.Publisher.PublishProgressChanged"/> event listeners.
	/// </summary>
	public class PublishProgressChangedEventArgs
	{
		/// <summary>
		/// Holds the value as computed from bytes sent over total bytes, on a 0 to 100 scale, and
		/// is not clamped here.
		/// </summary>
		private float m_percent;
		/// <summary>
		/// Percentage-complete of the publish operation.
		/// </summary>
		public float Percent
		{
			get { return m_percent; }
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="percent">Percentage-complete of the publish operation.</param>
		public PublishProgressChangedEventArgs(float percent)
		{
			m_percent = percent;
		}
	}
}
