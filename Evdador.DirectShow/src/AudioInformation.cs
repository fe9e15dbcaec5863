/*
 * Carries the details for placing an audio file on the timeline: an optional loaded source, the
 * file path, the timeline span, the part of the media used, a new-track flag and an optional list
 * of highlights. Track's constructor reads it. It reuses TrackSource when that is set and
 * otherwise loads a new source from FilePath. Every constructor leaves Highlights null, so a list
 * must be assigned before highlights are added.
 */
using System;

using _GUID = global::System.Int64;

namespace Evdador.DirectShow
{
    public class AudioInformation
    {
        /// <summary>
        /// The only constructor that takes NewTrack; the six-argument form always sets it to false.
        /// </summary>
        public AudioInformation(TrackSource trackSource, String filePath, long timelineStart, long timelineStop,
       long mediaStart, long mediaStop, bool newTrack)
        {
            m_trackSource = trackSource;
            m_filePath = filePath;
            // Timeline times place the clip on the timeline, while media times pick the part of
            // the file that plays. Track works out a duration from each pair on its own, so the
            // two spans need not match.
            m_timelineStart = timelineStart;
            m_timelineStop = timelineStop;
            m_mediaStart = mediaStart;
            m_mediaStop = mediaStop;
            m_newTrack = newTrack;
            m_highlights = null;
        }

        public AudioInformation(TrackSource trackSource, String filePath, long timelineStart, long timelineStop,
           long mediaStart, long mediaStop)
        {
            m_trackSource = trackSource;
            m_filePath = filePath;
            m_timelineStart = timelineStart;
            m_timelineStop = timelineStop;
            m_mediaStart = mediaStart;
            m_mediaStop = mediaStop;
            m_newTrack = false;
            m_highlights = null;
        }

        public AudioInformation()
        {
            m_trackSource = null;
            m_filePath = null;
            m_timelineStart = 0;
            m_timelineStop = 0;
            m_mediaStart = 0;
            m_mediaStop = 0;
            m_newTrack = false;
            m_highlights = null;
        }

        public TrackSource TrackSource { get { return m_trackSource; } set { m_trackSource = value; } }
        public String FilePath { get { return m_filePath; } set { m_filePath = value; } }
        public long TimelineStart { get { return m_timelineStart; } set { m_timelineStart = value; } }
        public long TimelineStop { get { return m_timelineStop; } set { m_timelineStop = value; } }
        public long MediaStart { get { return m_mediaStart; } set { m_mediaStart = value; } }
        public long MediaStop { get { return m_mediaStop; } set { m_mediaStop = value; } }
        public bool NewTrack { get { return m_newTrack; } set { m_newTrack = value; } }
        /// <summary>
        /// Gives back the list itself, not a copy, so changes made through it are seen by every
        /// holder of this object.
        /// </summary>
        public System.Collections.Generic.List<Highlight> Highlights { get { return m_highlights; } set { m_highlights = value; } }

        /// <summary>
        /// Makes the same assignments as the seven-argument constructor, including setting
        /// Highlights back to null.
        /// </summary>
        private void Initialise(TrackSource trackSource, String filePath, long timelineStart, long timelineStop,
       long mediaStart, long mediaStop, bool newTrack)
        {
            m_trackSource = trackSource;
            m_filePath = filePath;
            m_timelineStart = timelineStart;
            m_timelineStop = timelineStop;
            m_mediaStart = mediaStart;
            m_mediaStop = mediaStop;
            m_newTrack = newTrack;
            m_highlights = null;
        }

        private TrackSource m_trackSource;
        private String m_filePath;
        private long m_timelineStart;
        private long m_timelineStop;
        private long m_mediaStart;
        private long m_mediaStop;
        private bool m_newTrack;
        private System.Collections.Generic.List<Highlight> m_highlights;
    }
}
