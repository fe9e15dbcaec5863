/*
 * Groups a list of tracks with the overall timeline start and end. The empty constructor leaves
 * both null, so callers must assign them before use.
 */
using System.Collections.Generic;


namespace Evdador.DirectShow
{
    public class TrackInformation
    {
        private List<Track> m_tracks;
        private TimelineTimes m_timelineTimes;

        public TrackInformation()
        {

        }

        public System.Collections.Generic.List<Track> Tracks { get { return m_tracks; } set { m_tracks = value; } }
        public TimelineTimes TimelineTimes { get { return m_timelineTimes; } set { m_timelineTimes = value; } }
    }
}
