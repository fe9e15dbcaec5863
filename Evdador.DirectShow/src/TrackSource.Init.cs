/*
 * Loads a track source: decodes the file once to learn its type, format and length, and, when
 * asked, builds the waveform samples from it. The samples are a peak envelope of the file mixed to
 * one channel: for every hundredth of a second its highest and its lowest sample, in that order,
 * as 16-bit values, which the waveform folds into pixels as it would the full sample stream.
 */
using System;

namespace Evdador.DirectShow
{
    public partial class TrackSource
    {
        /// <summary>
        /// Waveform points kept per second of sound (a highest and a lowest value each).
        /// </summary>
        internal const int WaveformBlocksPerSecond = 100;

        private unsafe void Init(string pFilePath, IntPtr progressBarHandle, bool buildSamples)
        {
            Cleanup();

            using (SoundFileReader reader = SoundFileReader.Open(pFilePath))
            {
                m_pFilePath = pFilePath;
                m_fileType = reader.ContentType;

                m_pMediaType = Unmanaged.NativeMemory.New<_AMMediaType>();
                m_pMediaType->fileType = (int)m_fileType;
                m_pMediaType->duration = reader.Duration;
                m_pWaveFormat = &m_pMediaType->format;
                m_pWaveFormat->wFormatTag = 1;
                m_pWaveFormat->nChannels = (ushort)reader.Channels;
                m_pWaveFormat->nSamplesPerSec = (uint)reader.SampleRate;
                m_pWaveFormat->wBitsPerSample = (ushort)reader.BitsPerSample;
                m_pWaveFormat->nBlockAlign = (ushort)(reader.Channels * reader.BitsPerSample / 8);
                m_pWaveFormat->nAvgBytesPerSec = m_pWaveFormat->nSamplesPerSec * m_pWaveFormat->nBlockAlign;

                m_MediaDuration = reader.Duration;
                m_OriginalMediaDuration = reader.Duration;

                if (buildSamples)
                {
                    m_pSampleCollection = new ManagedSampleCollection(BuildSamples(reader));
                }
            }
        }

        private static unsafe Unmanaged.SampleCollection* BuildSamples(SoundFileReader reader)
        {
            Unmanaged.SampleCollection* pSamples = Unmanaged.NativeMemory.New<Unmanaged.SampleCollection>();
            int channels = reader.Channels;
            int blockFrames = Math.Max(1, reader.SampleRate / WaveformBlocksPerSecond);
            float[] block = new float[blockFrames * channels];
            int read;
            while ((read = ReadBlock(reader, block)) > 0)
            {
                float max = float.MinValue, min = float.MaxValue;
                for (int i = 0; i + channels <= read; i += channels)
                {
                    float sum = 0;
                    for (int c = 0; c < channels; c++)
                        sum += block[i + c];
                    float value = sum / channels;
                    if (value > max) max = value;
                    if (value < min) min = value;
                }
                if (max < min)
                    break;
                pSamples->Add(ToShort(max));
                pSamples->Add(ToShort(min));
            }
            return pSamples;
        }

        private static int ReadBlock(SoundFileReader reader, float[] block)
        {
            int total = 0;
            while (total < block.Length)
            {
                int read = reader.Read(block, total, block.Length - total);
                if (read <= 0)
                    break;
                total += read;
            }
            return total;
        }

        private static short ToShort(float value)
        {
            return (short)Math.Max(-32768, Math.Min(32767, Math.Round(value * 32767.0)));
        }

        /// <summary>
        /// Lets go of the decoded data, as Release does.
        /// </summary>
        public void pj()
        {
            Release();
        }
    }
}
