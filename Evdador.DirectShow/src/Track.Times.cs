/*
 * Reads a track's timeline and media times out in one call.
 */
namespace Evdador.DirectShow
{
    public partial class Track
    {
        public void GetTimelineTimes(ref long timeStart, ref long timeStop)
        {
            timeStart = m_TimelineStartTime;
            timeStop = m_TimelineStopTime;
        }

        /// <summary>
        /// Gives the media start and stop and returns the media duration.
        /// </summary>
        public long GetMediaTimes(ref long timeStart, ref long timeStop)
        {
            timeStart = m_MediaStartTime;
            timeStop = m_MediaStopTime;
            return m_MediaStopTime - m_MediaStartTime;
        }
    }
}
