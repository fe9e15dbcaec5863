/*
 * Carries volume data between callers: the envelope points, the current selection range, the
 * timeline and tracks durations, and a master volume. It only stores values and computes nothing.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Evdador.Diagnostics;
using Evdador.Drawing;

namespace Evdador.DirectShow
{
	/// <summary>
	/// Holds the information on the items that make up the volume control.
	/// </summary>
	public class VolumeInformation
	{
        private List<VolumeTime>    m_pVolumes;
        private TimelineTimes       m_pSelectionTimes;
        private long                m_timelineDuration;
        private long                m_tracksDuration;
        private int                 m_MasterVolume;
        
        /// <summary>
        /// Every field keeps its default, so Volumes and SelectionTimes start null and the numbers
        /// start at 0.
        /// </summary>
        public VolumeInformation()
        {
		}

        #region Volume Properties

        public List<VolumeTime> Volumes
        {
            get { return m_pVolumes; }
            set { m_pVolumes = value; }
        }

        public long TimelineDuration
        {
            get { return m_timelineDuration; }
            set { m_timelineDuration = value; }
        }

        public TimelineTimes SelectionTimes
        {
            get { return m_pSelectionTimes; }
            set { m_pSelectionTimes = value; }
        }

        /// <summary>
        /// Reads and writes go through the current SelectionTimes object, so a write changes that
        /// object for everyone holding it. With no selection the getter returns 0 and the setter
        /// does nothing.
        /// </summary>
        public long TimelineSelectionStart
        {
            get
            {
                TimelineTimes pTimes = m_pSelectionTimes;
                if (pTimes != null)
                {
                    return pTimes.Start;
                }
                return 0;
            }
            set
            {
                TimelineTimes pTimes = m_pSelectionTimes;
                if (pTimes != null)
                {
                    pTimes.Start = value;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as TimelineSelectionStart, applied to the End of the selection.
        /// </summary>
        public long TimelineSelectionEnd
        {
            get
            {
                TimelineTimes pTimes = m_pSelectionTimes;
                if (pTimes != null)
                {
                    return pTimes.End;
                }
                return 0;
            }
            set
            {
                TimelineTimes pTimes = m_pSelectionTimes;
                if (pTimes != null)
                {
                    pTimes.End = value;
                }
            }
        }

        public long VolumeTracksDuration
        {
            get { return m_tracksDuration; }
            set { m_tracksDuration = value; }
        }

        public int MasterVolume
        {
            get { return m_MasterVolume; }
            set { m_MasterVolume = value; }
        }

        #endregion
    }
}
