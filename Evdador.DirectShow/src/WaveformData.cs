/*
 * Carries one span of waveform samples: a sample count, start and end pointers into 16-bit sample
 * memory, the timeline start and span it covers, and a pixel count. It holds pointers only and
 * never frees the memory behind them. The native-record constructor and CopyFrom copy the same six
 * fields from a native record. The copy constructor copies the pointers, so both objects read one
 * shared buffer.
 */
using System;

namespace Evdador.DirectShow
{
    public class WaveformData
    {
        private long m_numSamples;
        private unsafe short* m_samplesStart;
        private unsafe short* m_samplesEnd;
        private long m_timelineTime;
        private long m_timelineStart;
        private Int32 m_pixels;

        public unsafe WaveformData(Unmanaged.tagUnmanagedWaveformData* data)
        {
            m_numSamples = data->sizeInSamples;
            m_samplesStart = data->pSamplesStart;
            m_samplesEnd = data->pSamplesEnd;
            m_timelineTime = data->timelineTime;
            m_timelineStart = data->timelineStart;
            m_pixels = data->pixels;
        }

        public unsafe WaveformData(WaveformData data)
        {
            m_numSamples = data.m_numSamples;
            m_samplesStart = data.m_samplesStart;
            m_samplesEnd = data.m_samplesEnd;
            m_timelineTime = data.m_timelineTime;
            m_timelineStart = data.m_timelineStart;
            m_pixels = data.m_pixels;
        }

        /// <summary>
        /// Starts with null pointers and zero counts, for a caller to fill in later.
        /// </summary>
        public unsafe WaveformData() 
        {
            m_numSamples = 0;
            m_samplesStart = (short*)0;
            m_samplesEnd = (short*)0;
            m_timelineTime = 0;
            m_timelineStart = 0;
            m_pixels = 0;
        }

        public long NumSamples { get { return m_numSamples; } }
        public unsafe short* SamplesStart { get { return m_samplesStart; } }
        public unsafe short* SamplesEnd { get { return m_samplesEnd; } }
        /// <summary>
        /// Only the timeline and pixel values have setters; the count and pointers change only
        /// through a constructor or CopyFrom.
        /// </summary>
        public long TimelineTime { get { return m_timelineTime; } set { m_timelineTime = value; } }
        public long TimelineStart { get { return m_timelineStart; } set { m_timelineStart = value; } }

        public Int32 Pixels { get { return m_pixels; } set { m_pixels = value; } }

        /// <summary>
        /// Overwrites all six fields, so an object can be reused for a new native record without
        /// making a new one.
        /// </summary>
        public unsafe void CopyFrom(Unmanaged.tagUnmanagedWaveformData* data)
        {
            m_numSamples = data->sizeInSamples;
            m_samplesStart = (short*)(data->pSamplesStart);
            m_samplesEnd = (short*)(data->pSamplesEnd);
            m_timelineTime = data->timelineTime;
            m_timelineStart = data->timelineStart;
            m_pixels = data->pixels;
        }
    }
}
