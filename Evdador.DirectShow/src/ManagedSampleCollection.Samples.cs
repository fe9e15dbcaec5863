/*
 * Hands out a span of the sample collection to a WaveformData: the samples between two
 * percentages of the whole source, as pointers into the collection's own memory.
 */
using System;

namespace Evdador.DirectShow
{
    public partial class ManagedSampleCollection
    {
        /// <summary>
        /// Fills pData with the samples from startPercent to endPercent of the collection. The
        /// pointers stay valid until the collection is deleted.
        /// </summary>
        public unsafe void GetSamples(WaveformData pData, double startPercent, double endPercent)
        {
            if (pData == null || m_pSampleCollection == null)
                return;

            int count = m_pSampleCollection->Count;
            long first = (long)Math.Floor(count * Math.Max(0.0, startPercent) / 100.0);
            long last = (long)Math.Ceiling(count * Math.Min(100.0, endPercent) / 100.0);
            first = Math.Min(first, count);
            last = Math.Max(first, Math.Min(last, count));

            Unmanaged.tagUnmanagedWaveformData data;
            data.sizeInSamples = last - first;
            data.pSamplesStart = m_pSampleCollection->pSamples + first;
            data.pSamplesEnd = m_pSampleCollection->pSamples + last;
            data.timelineTime = pData.TimelineTime;
            data.timelineStart = pData.TimelineStart;
            data.pixels = pData.Pixels;
            pData.CopyFrom(&data);
        }
    }
}
