/*
 * Plays and exports play lists of AudioTrackData, the work the DirectShow filter graph did. A play
 * list is mixed by CompositionMixer; playback hands the mix to the sound output stand-in, which
 * consumes it at real-time pace, and export writes it to a WAV file, encoded on to MP3 or FLAC
 * where asked. The end of playback is signalled to the window the service was made for, as the
 * graph's notify message did: a MixingDesk gets message 0x8004 through its own WndProc on its own
 * thread, and that calls back into HandleEvents. Without a window the service handles the end
 * itself.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using AudioDevices;

namespace Evdador.DirectShow
{
    public class AudioService
    {
        private readonly Control m_window;
        private readonly SoundOutput m_output = new SoundOutput();
        private CompositionMixer m_mixer;
        private List<AudioTrackData> m_playList;
        private long m_start;
        private long m_stop;
        private bool m_rebuild;
        private volatile bool m_completed;

        public AudioService(IntPtr hWnd)
        {
            m_window = hWnd != IntPtr.Zero ? Control.FromHandle(hWnd) : null;
            m_output.Finished += new EventHandler(OnOutputFinished);
        }

        /// <summary>
        /// Mixes the play list from start to stop (100 ns units) and starts playing it.
        /// </summary>
        public void PlayComposition(List<AudioTrackData> pAudioTrackDataList, long start, long stop)
        {
            Stop();
            m_playList = pAudioTrackDataList;
            m_start = start;
            m_stop = stop;
            m_rebuild = false;
            Start();
        }

        private void Start()
        {
            ReleaseMixer();
            m_mixer = new CompositionMixer(m_playList, m_start, m_stop);
            m_completed = false;
            m_output.Play(m_mixer);
        }

        /// <summary>
        /// Writes the mix of the whole play list to pDestFile in the given format.
        /// </summary>
        public void ExportComposition(List<AudioTrackData> pAudioTrackDataList, string pDestFile, FileType format)
        {
            long stop = -1;
            if (pAudioTrackDataList != null)
            {
                foreach (AudioTrackData pData in pAudioTrackDataList)
                {
                    if (pData != null && pData.StopTime > stop)
                        stop = pData.StopTime;
                }
            }
            if (stop == 0)
                stop = -1;

            using (CompositionMixer mixer = new CompositionMixer(pAudioTrackDataList, 0, stop))
            {
                if (format == FileType.Wav)
                {
                    mixer.WriteWav(pDestFile);
                }
                else
                {
                    string tempWav = ConvertedFileManager.GetUniqueTempSoundFilename(FileType.Wav);
                    try
                    {
                        mixer.WriteWav(tempWav);
                        ExternalEncoder.Encode(tempWav, pDestFile, format);
                    }
                    finally
                    {
                        if (File.Exists(tempWav))
                            File.Delete(tempWav);
                    }
                }
            }
        }

        public PlayState GetPlayState()
        {
            switch (m_output.State)
            {
                case OutputState.Playing:
                    return PlayState.Playing;
                case OutputState.Paused:
                    return PlayState.Paused;
                default:
                    return PlayState.Stopped;
            }
        }

        /// <summary>
        /// The playing position on the timeline, in 100 ns units.
        /// </summary>
        public long GetCurrentPosition()
        {
            CompositionMixer mixer = m_mixer;
            if (mixer == null)
                return 0;
            return CompositionMixer.ToTime(mixer.StartFrame + m_output.FramesPlayed);
        }

        /// <summary>
        /// The end of what is being played, in 100 ns units.
        /// </summary>
        public long GetMediaSeekingDuration()
        {
            CompositionMixer mixer = m_mixer;
            if (mixer == null)
                return 0;
            return CompositionMixer.ToTime(mixer.StopFrame);
        }

        public void Pause()
        {
            m_output.Pause();
        }

        /// <summary>
        /// Resumes a pause, mixing anew from the paused position when the composition was marked
        /// for rebuilding meanwhile; after a stop, plays the play list again from its start.
        /// </summary>
        public void PlayResume()
        {
            if (m_output.State == OutputState.Paused && !m_rebuild)
            {
                m_output.Resume();
            }
            else if (m_playList != null && m_output.State != OutputState.Playing)
            {
                long start = m_start;
                if (m_output.State == OutputState.Paused)
                    m_start = GetCurrentPosition();
                m_rebuild = false;
                m_output.Stop();
                Start();
                m_start = start;
            }
        }

        public void Stop()
        {
            m_output.Stop();
        }

        /// <summary>
        /// Handles the end of playback: stops the output and lets the sources go.
        /// </summary>
        public void HandleEvents()
        {
            if (m_completed)
            {
                m_completed = false;
                m_output.Stop();
                ReleaseMixer();
            }
        }

        /// <summary>
        /// The compositon changed: the next PlayResume mixes the play list anew.
        /// </summary>
        public void MarkForRebuild()
        {
            m_rebuild = true;
        }

        public void ReleaseInterfaces()
        {
            m_output.Stop();
            ReleaseMixer();
            m_playList = null;
        }

        private void ReleaseMixer()
        {
            CompositionMixer mixer = m_mixer;
            m_mixer = null;
            if (mixer != null)
                mixer.Dispose();
        }

        private void OnOutputFinished(object sender, EventArgs e)
        {
            m_completed = true;
            MixingDesk desk = m_window as MixingDesk;
            if (desk != null && desk.IsHandleCreated && !desk.IsDisposed)
            {
                desk.PostGraphNotify();
            }
            else
            {
                HandleEvents();
            }
        }

        public static string GetExtensionForFileType(FileType type)
        {
            switch (type)
            {
                case FileType.Wav: return ".wav";
                case FileType.Mp3: return ".mp3";
                case FileType.Mp4: return ".mp4";
                case FileType.OggFlac: return ".ogg";
                case FileType.M4a: return ".m4a";
                default: return "";
            }
        }

        /// <summary>
        /// True when the sources must be rendered to give the format, false when one file of that
        /// format already holds them.
        /// </summary>
        public static bool ConversionRequired(AudioTrackData pAudioTrackData, FileType format)
        {
            return Composition.ConversionRequired(pAudioTrackData, format);
        }
    }
}
