namespace Evdador.Podium.Controller
{
	/// <summary>
	/// This class is used to pass values that will update the progress bar.
	/// </summary>
	internal class UpdatePlaybackProgressEventArgs
	{
		/// <summary>
		/// New position for the progress bar. No range check is made here.
		/// </summary>
		private int m_value;

		public int Value
		{
			get { return m_value;}
		}

		public UpdatePlaybackProgressEventArgs(int value)
		{
			m_value = value;
		}
	}
}
