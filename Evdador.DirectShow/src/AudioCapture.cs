/*
 * Records from the capture device into a file, the work of the DirectShow capture graph. The
 * device's samples are written to a WAV file as they arrive; when the stream stops, a recording
 * asked for as MP3 or OggFlac is encoded from that WAV by lame or flac. Pause toggles between
 * streaming and paused; while paused nothing reaches the file.
 */
using System;
using System.IO;

using AudioDevices;
using NAudio.Wave;

namespace Evdador.DirectShow
{
    public class AudioCapture
    {
        private static bool m_useLameForMP3 = true;

        private readonly object m_lock = new object();
        private AudioCaptureState m_state = AudioCaptureState.Ready;
        private CaptureDevice m_device;
        private WaveFileWriter m_writer;
        private string m_wavPath;
        private string m_destPath;
        private FileType m_format;

        /// <summary>
        /// Whether MP3 recordings go through the LAME encoder rather than the MPEG Layer-3
        /// compressor; here both are the lame program.
        /// </summary>
        public static bool UseLameForMP3
        {
            get { return m_useLameForMP3; }
            set { m_useLameForMP3 = value; }
        }

        public AudioCaptureState State
        {
            get { lock (m_lock) { return m_state; } }
        }

        /// <summary>
        /// Starts recording from the named input device (null for the first one) into pFilePath.
        /// </summary>
        public void StreamToFile(string pFilePath, string pDeviceName, FileType format)
        {
            if (State != AudioCaptureState.Ready)
                throw new AudioCaptureException("A recording is already running");
            if (format != FileType.Wav && format != FileType.Mp3 && format != FileType.OggFlac)
                throw new WavDestException("Cannot record to files of type " + format);
            if (pDeviceName != null && Array.IndexOf(Library.GetAudioInputDeviceNames(), pDeviceName) < 0)
                throw new AudioCaptureException("No audio input device named " + pDeviceName);

            m_device = new CaptureDevice();
            m_destPath = pFilePath;
            m_format = format;
            m_wavPath = format == FileType.Wav ? pFilePath : ConvertedFileManager.GetUniqueTempSoundFilename(FileType.Wav);
            m_writer = new WaveFileWriter(m_wavPath, new WaveFormat(m_device.SampleRate, m_device.BitsPerSample, m_device.Channels));
            m_device.DataAvailable += new Action<byte[], int>(OnData);
            lock (m_lock) { m_state = AudioCaptureState.Streaming; }
            m_device.Start();
        }

        /// <summary>
        /// Pauses a streaming recording, or resumes a paused one.
        /// </summary>
        public void Pause()
        {
            lock (m_lock)
            {
                if (m_state == AudioCaptureState.Streaming)
                    m_state = AudioCaptureState.Paused;
                else if (m_state == AudioCaptureState.Paused)
                    m_state = AudioCaptureState.Streaming;
                if (m_device != null)
                    m_device.Paused = m_state == AudioCaptureState.Paused;
            }
        }

        /// <summary>
        /// Stops recording and finishes the file.
        /// </summary>
        public void StopStream()
        {
            CaptureDevice device;
            lock (m_lock)
            {
                if (m_state == AudioCaptureState.Ready)
                    return;
                m_state = AudioCaptureState.Ready;
                device = m_device;
                m_device = null;
            }
            device.Stop();
            lock (m_lock)
            {
                m_writer.Dispose();
                m_writer = null;
            }
            if (m_format != FileType.Wav)
            {
                try
                {
                    ExternalEncoder.Encode(m_wavPath, m_destPath, m_format);
                }
                finally
                {
                    File.Delete(m_wavPath);
                }
            }
        }

        private void OnData(byte[] buffer, int count)
        {
            lock (m_lock)
            {
                if (m_writer != null && m_state == AudioCaptureState.Streaming)
                    m_writer.Write(buffer, 0, count);
            }
        }
    }
}
