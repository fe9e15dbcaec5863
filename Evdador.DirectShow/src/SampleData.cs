/*
 * Holds one block of waveform summary values, kept as a list in TimelineData.WaveformSampleData:
 * maximum, minimum and RMS value lists, plus the block's offset and duration.
 */
namespace Evdador.DirectShow
{
    using System;
    using System.Collections.Generic;

    [Serializable]
    public class SampleData
    {
        /// <summary>
        /// The three value lists start empty rather than null, so they can be counted and
        /// enumerated without checks unless a setter assigns null.
        /// </summary>
        private List<short> m_pWaveformMaxValues = new List<short>();
        private List<short> m_pWaveformMinValues = new List<short>();
        /// <summary>
        /// RMS values are held as int, while the maximum and minimum lists hold short values.
        /// </summary>
        private List<int> m_pWaveformRMSValues = new List<int>();
        /// <summary>
        /// Offset starts at 0 and Duration at its default of 0 until set.
        /// </summary>
        private long m_offset = 0L;
        private long m_duration;

        /// <summary>
        /// Setters replace the list by reference without copying it.
        /// </summary>
        public List<short> WaveformMaxValues
        {
            get
            {
                return this.m_pWaveformMaxValues;
            }
            set
            {
                this.m_pWaveformMaxValues = value;
            }
        }

        public List<short> WaveformMinValues
        {
            get
            {
                return this.m_pWaveformMinValues;
            }
            set
            {
                this.m_pWaveformMinValues = value;
            }
        }

        public List<int> WaveformRMSValues
        {
            get
            {
                return this.m_pWaveformRMSValues;
            }
            set
            {
                this.m_pWaveformRMSValues = value;
            }
        }

        public long Offset
        {
            get
            {
                return this.m_offset;
            }
            set
            {
                this.m_offset = value;
            }
        }

        public long Duration
        {
            get
            {
                return this.m_duration;
            }
            set
            {
                this.m_duration = value;
            }
        }
    }
}
