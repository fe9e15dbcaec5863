/*
 * Places one span of a TrackSource on the timeline, holding the source with a timeline start and
 * stop and the media start and stop it plays. It is built from AudioInformation, copied field by
 * field from another track, or made empty. It turns its times into a WaveformData request on the
 * source. Copies share one TrackSource object rather than duplicating it. So Clear on any copy
 * frees the native data that all copies read.
 */
using System;
using System.Collections.Generic;

using Unmanaged = Evdador.DirectShow.Unmanaged;

namespace Evdador.DirectShow
{
    [Serializable]
    public partial class Track 
    {
        private TrackSource m_pSource;
        private long m_TimelineStartTime;
        private long m_TimelineStopTime;
        private long m_MediaStartTime;
        private long m_MediaStopTime;

        // Constructors
        public Track(Track pTrack)
        {
            // A null argument leaves every field at its default: no source and all times zero.
            if(pTrack != null) pTrack.CopyTo(this);
        }

        /// <summary>
        /// A source already set on pInfo is reused as it is; otherwise one is loaded from
        /// pInfo.FilePath with sample building on. A null pInfo gives an empty track.
        /// </summary>
        public Track(AudioInformation pInfo, IntPtr progressBarHandle)
        {
            m_pSource = null;
            m_TimelineStartTime = 0;
            m_TimelineStopTime = 0;
            m_MediaStartTime = 0;
            m_MediaStopTime = 0;
            if (pInfo != null)
            {
                if (pInfo.TrackSource != null)
                {
                    m_pSource = pInfo.TrackSource;
                }
                else
                {
                    m_pSource = new TrackSource(pInfo.FilePath, progressBarHandle);
                }
                m_TimelineStartTime = pInfo.TimelineStart;
                m_TimelineStopTime = pInfo.TimelineStop;
                m_MediaStartTime = pInfo.MediaStart;
                m_MediaStopTime = pInfo.MediaStop;
            }
        }
    
        public Track()
        {
            m_pSource = null;
            m_TimelineStartTime = 0;
            m_TimelineStopTime = 0;
            m_MediaStartTime = 0;
            m_MediaStopTime = 0;
        }

        // Public methods
        public void Clear()
        {
            // Release frees the native data now, before the reference is dropped; a second Clear
            // finds null and does nothing.
            if (m_pSource != null) { m_pSource.Release();  m_pSource = null; }
        }

        public String GetFilePath()
        {
            if (m_pSource != null)
            {
                return m_pSource.FilePath;
            }

            return null;
        }
    
        public void SetMediaTimes(long timeStart, long timeStop)
        {
            m_MediaStartTime = timeStart;
            m_MediaStopTime = timeStop;
        }

        public long MediaStartTime { get { return m_MediaStartTime; } set { m_MediaStartTime = value; } }
        public long MediaStopTime { get { return m_MediaStopTime; } set { m_MediaStopTime = value; } }
        /// <summary>
        /// The span of the file this track plays, worked out from its own media times and never
        /// checked, so it can be negative.
        /// </summary>
        public long MediaDuration { get { return (m_MediaStopTime - m_MediaStartTime); } }
        /// <summary>
        /// Comes from the source's full length, not from this track's media times; it is 0 when no
        /// source is attached.
        /// </summary>
        public long OriginalMediaDuration { get { if(m_pSource != null) { return m_pSource.OriginalMediaDuration; } else { return 0; } } }

        public void SetTimelineTimes(long timeStart, long timeStop)
        {
            m_TimelineStartTime = timeStart;
            m_TimelineStopTime = timeStop;
        }

        public long TimelineStartTime { get { return m_TimelineStartTime; } set { m_TimelineStartTime = value; } }
        public long TimelineStopTime { get { return m_TimelineStopTime; } set { m_TimelineStopTime = value; } }
        /// <summary>
        /// Worked out from the two timeline fields each time, so it changes as soon as either
        /// setter or SetTimelineTimes runs.
        /// </summary>
        public long TimelineDuration { get { return m_TimelineStopTime - m_TimelineStartTime; } }
        


        public FileType FileType { get { return GetFileType(); } }

        public TrackSource Source { get { return m_pSource; } set { m_pSource = value; } }
    
        /// <summary>
        /// Copies the source reference, not the source, and ignores a null target.
        /// </summary>
        public void CopyTo(Track pTrack)
        {
            if(pTrack != null)
            {
                pTrack.m_pSource = m_pSource;
                pTrack.m_TimelineStartTime = m_TimelineStartTime;
                pTrack.m_TimelineStopTime = m_TimelineStopTime;
                pTrack.m_MediaStartTime = m_MediaStartTime;
                pTrack.m_MediaStopTime = m_MediaStopTime;
            }
        }

        public Track Clone()
        {
            return new Track(this);
        }

        

        /// <summary>
        /// Adds at most one WaveformData to the buffer; nothing is added when the buffer or source
        /// is missing or the source's duration is zero.
        /// </summary>
        public void GetWaveformValues(List<WaveformData> pSampleBuffer)
        {
            if (pSampleBuffer != null)
            {
                if (m_pSource != null)
                {
                    long duration = m_pSource.MediaDuration;
                    // Guards the division below, where a zero duration would give infinite or
                    // undefined percentages.
                    if (duration != 0)
                    {
                        WaveformData data = new WaveformData();

                        long timelineStart = m_TimelineStartTime; // set to the start of the track
                                                                  // timeline time = timeline stop - time line start

                        long timelineTime = m_TimelineStopTime - m_TimelineStartTime; // set to the duration of the track
                        double totalMediaTime = (double)duration;

                        // Media times become percentages of the whole source: a 60-second source
                        // (600,000,000 units) with media times of 15 s to 45 s sends a range of 25
                        // to 75.
                        m_pSource.GetWaveformValues(data, (((double)m_MediaStartTime) * 100.0f) / totalMediaTime, (((double)m_MediaStopTime) * 100.0) / totalMediaTime);
                        // Set after the source fills the data, so the timeline values always
                        // belong to this track.
                        data.TimelineTime = timelineTime;
                        data.TimelineStart = timelineStart;

                        pSampleBuffer.Add(data);
                        
                    }
                }
            }
        }

        /// <summary>
        /// Returns Unknown when no source is attached.
        /// </summary>
        private FileType GetFileType()
        {
            if (m_pSource != null)
            {
                return m_pSource.FileType;
            }
            return FileType.Unknown;
        }
    }
}
