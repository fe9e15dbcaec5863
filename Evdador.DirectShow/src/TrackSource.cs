/*
 * Stands for one audio file used as a track source: its path, file type, native media type and
 * wave format pointers, sample collection and durations. Only the path is serialised; every native
 * field is marked NonSerialized and comes back at its default after deserialisation. Both
 * constructors reset every field before Init loads the file. The FilePath setter reloads through
 * Init. Cleanup frees the media type and the sample collection, and Release calls Cleanup after
 * suppressing finalisation.
 */
using System;
using Evdador.DirectShow;
using System.Runtime.InteropServices;

using _GUID = global::System.Int64;

namespace Evdador.DirectShow
{
    [Serializable]
    public partial class TrackSource
    {
        private string m_pFilePath;

        [NonSerialized]
        private FileType m_fileType;
        [NonSerialized]
        private unsafe _AMMediaType *m_pMediaType;
        [NonSerialized]
        private unsafe tWAVEFORMATEX* m_pWaveFormat;
        [NonSerialized]
        private ManagedSampleCollection m_pSampleCollection;
        [NonSerialized]
        private long m_MediaDuration;
        [NonSerialized]
        private long m_OriginalMediaDuration;


        /// <summary>
        /// buildSamples goes straight to Init; the two-argument constructor always passes true.
        /// </summary>
        public unsafe TrackSource(string pFilePath, IntPtr progressBarHandle, bool buildSamples)
        {
            m_pFilePath = null;
            m_fileType = FileType.Unknown;
            m_pMediaType = null;
            m_pWaveFormat = null;
            m_pSampleCollection = null;
            m_MediaDuration = 0;
            m_OriginalMediaDuration = 0;

            Init(pFilePath, progressBarHandle, buildSamples);
        }
        
        public unsafe TrackSource(string pFilePath, IntPtr progressBarHandle)
        {
            m_pFilePath = null;
            m_fileType = FileType.Unknown;
            m_pMediaType = null;
            m_pWaveFormat = null;
            m_pSampleCollection = null;
            m_MediaDuration = 0;
            m_OriginalMediaDuration = 0;

            Init(pFilePath, progressBarHandle, true);
        }

        public unsafe void Cleanup()
        {
            if (m_pMediaType != null)
            {
                Unmanaged.NativeMemory.Delete(m_pMediaType);
                m_pMediaType = null;
            }

            if (m_pSampleCollection != null)
            {
                m_pSampleCollection.DeleteSampleCollection();
                m_pSampleCollection = null;
            }
        }

        public String FilePath { get { return m_pFilePath; } 
            // A null value is ignored and the current file stays loaded; any other path reloads
            // through Init with a zero progress bar handle and sample building on.
            protected set { if(value != null) { IntPtr progressBarHandle = new IntPtr(0); Init(value, progressBarHandle, true); }} }
        public FileType FileType { get { return m_fileType; } }
        /// <summary>
        /// True only when a wave format is present and reports exactly two channels; mono and more
        /// than two channels both give false.
        /// </summary>
        public unsafe Boolean IsStereo() { return ((m_pWaveFormat != null) && (m_pWaveFormat->nChannels == 2)); }
        public unsafe int BitsPerSample()
        {
            if (m_pWaveFormat != null)
            {
                // File types not listed here, such as Unknown, fall through to return 0, as does a
                // missing wave format.
                switch (m_fileType)
                {
                    case FileType.WAV_FILE:
                    case FileType.MP3_FILE:
                    case FileType.AAC_FILE:
                    case FileType.OGG_FILE:
                        return (int)(m_pWaveFormat->wBitsPerSample);
                    
                    case FileType.CD_TRACK:
                        return 16; // CD track audio stream is always 16 bit
                }
            }

            return 0;
        }
        /// <summary>
        /// Returns 0 until a wave format has been set.
        /// </summary>
        public unsafe int SampleRate() { if (m_pWaveFormat != null) { return (int)(m_pWaveFormat->nSamplesPerSec); } return 0; }
        public void GetWaveformValues(WaveformData pData, double samplesStart, double samplesEnd)
        {
            // The start and end values are percentages of the whole media, as
            // Track.GetWaveformValues works them out; nothing happens without a sample collection
            // or a target object.
            if ((m_pSampleCollection != null) && (pData != null))
            {
                m_pSampleCollection.GetSamples(pData, samplesStart, samplesEnd);                
            }
        }
        public long MediaDuration { get { return m_MediaDuration; } }
        public long OriginalMediaDuration { get { return m_OriginalMediaDuration; } }

        public void Release()
        {
            // Cleanup nulls both native fields, so calling Release or Cleanup again does nothing
            // further.
            GC.SuppressFinalize(this);
            Cleanup();
        }
    }
}
