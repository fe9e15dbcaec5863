/*
 * Carries the start and end time and an optional starting value used to set up a playback progress
 * display; the values are fixed at construction.
 */
namespace Evdador.Podium.Controller
{
	/// <summary>
	/// This class holds all the data needed to initialise a progress bar.
	/// </summary>
	internal class InitialisePlaybackProgressEventArgs
	{
		private int m_startTime;

		public int StartTime
		{
			get { return m_startTime;}
		}

		private int m_endTime;

		public int EndTime
		{
			get	{ return m_endTime; }
		}

		private int m_startValue;

		public int StartValue
		{
			get	{ return m_startValue; }
		}

        /// <summary>
        /// When no starting value is given, it defaults to 0.
        /// </summary>
        public InitialisePlaybackProgressEventArgs(int startTime, int endTime)
            : this(startTime, endTime, 0)
        {
        }

		public InitialisePlaybackProgressEventArgs(int startTime, int endTime, int startValue)
		{
			m_startTime = startTime;
			m_endTime = endTime;
			m_startValue = startValue;
		}
	}
}
