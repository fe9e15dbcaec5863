/*
 * Carries a list of highlights, two durations and a TimelineTimes selection whose start and end it
 * also exposes; the selection is held by reference, so writes through these accessors change the
 * caller's object.
 */
using System;
using System.Collections.Generic;

namespace Evdador.DirectShow
{
    [Serializable]
    public class HighlightInformation
    {
        /// <summary>
        /// Null until TrackTimelineStartEnd or TimelineSelectionTimes supplies one.
        /// </summary>
        private TimelineTimes m_pTimelineSelectionTimes = null;
        private long m_highlightTracksDuration;
        /// <summary>
        /// Null until set; the list is handed out and taken in by reference.
        /// </summary>
        private List<Highlight> m_pHighlights = null;
        private long m_TimelineDuration;
        /// <summary>
        /// Keeps the given object itself, so later changes on either side are seen by both.
        /// </summary>
        public void TrackTimelineStartEnd(TimelineTimes pTimelineTimes)
        {
            m_pTimelineSelectionTimes = pTimelineTimes;
        }
        #region Accessor Methods
        public long TimelineDuration
        {
            get
            {
                return m_TimelineDuration;
            }
            set
            {
                m_TimelineDuration = value;
            }
        }
        public long HighlightTracksDuration
        {
            get
            {
                return m_highlightTracksDuration;
            }
            set
            {
                m_highlightTracksDuration = value;
            }
        }
        public List<Highlight> Highlights
        {
            get
            {
                return m_pHighlights;
            }
            set
            {
                m_pHighlights = value;
            }
        }
        #endregion

        #region Convenience Accessor Methods
        /// <summary>
        /// Reads 0 while no selection is attached, and the setter then does nothing; otherwise it
        /// writes straight into the shared TimelineTimes.
        /// </summary>
        public long TimelineSelectionStart
        {
            get
            {
                TimelineTimes pTimes = m_pTimelineSelectionTimes;
                if (pTimes != null)
                {
                    return pTimes.Start;
                }
                return 0;
            }
            set
            {
                TimelineTimes pTimes = m_pTimelineSelectionTimes;
                if (pTimes != null)
                {
                    pTimes.Start = value;
                }
            }
        }
        /// <summary>
        /// Works like TimelineSelectionStart, for End.
        /// </summary>
        public long TimelineSelectionEnd
        {
            get
            {
                TimelineTimes pTimes = m_pTimelineSelectionTimes;
                if (pTimes != null)
                {
                    return pTimes.End;
                }
                return 0;
            }
            set
            {
                TimelineTimes pTimes = m_pTimelineSelectionTimes;
                if (pTimes != null)
                {
                    pTimes.End = value;
                }
            }
        }
        public TimelineTimes TimelineSelectionTimes
        {
            get
            {
                return m_pTimelineSelectionTimes;
            }
            set
            {
                m_pTimelineSelectionTimes = value;
            }
        }
        #endregion
    }
}
