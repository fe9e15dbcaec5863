/*
 * Holds one chunk of back-to-back tracks as TimelineData.SplitToChunks builds it: track copies
 * re-based so the chunk starts at 0, a volume list, and the chunk's absolute start and stop on the
 * timeline.
 */
namespace Evdador.DirectShow
{
    using System.Collections.Generic;

    public class AudioTrackData
    {
        private List<Track> m_pSourceList;
        private List<VolumeTime> m_pVolumeList;
        private long m_startTime;
        private long m_stopTime;

        /// <summary>
        /// Both lists are copied into new List&lt;T&gt; objects, but the Track and VolumeTime items
        /// are shared with the caller. A null source list makes the List&lt;T&gt; constructor throw
        /// ArgumentNullException, while a null volume list becomes an empty one; start and stop
        /// stay 0 until set.
        /// </summary>
        public AudioTrackData(List<Track> pSourceList, List<VolumeTime> pVolumeList)
        {
            this.m_pSourceList = new List<Track>(pSourceList);
            if (pVolumeList != null)
            {
                this.m_pVolumeList = new List<VolumeTime>(pVolumeList);
            }
            else
            {
                this.m_pVolumeList = new List<VolumeTime>();
            }
            this.m_startTime = 0L;
            this.m_stopTime = 0L;
        }

        /// <summary>
        /// The setter replaces the list by reference, without the copy the constructor makes.
        /// </summary>
        public List<Track> SourceList
        {
            get
            {
                return this.m_pSourceList;
            }
            set
            {
                this.m_pSourceList = value;
            }
        }

        public List<VolumeTime> VolumeList
        {
            get
            {
                return this.m_pVolumeList;
            }
            set
            {
                this.m_pVolumeList = value;
            }
        }

        public long StartTime
        {
            get
            {
                return this.m_startTime;
            }
            set
            {
                this.m_startTime = value;
            }
        }

        public long StopTime
        {
            get
            {
                return this.m_stopTime;
            }
            set
            {
                this.m_stopTime = value;
            }
        }
    }
}
