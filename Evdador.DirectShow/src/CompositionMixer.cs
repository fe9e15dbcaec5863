/*
 * Mixes a play list the way the DirectShow editing services rendered it: every track of every
 * AudioTrackData is placed at its timeline time (the entry's StartTime plus the track's own
 * timeline start), reads its media range from the source file, is scaled by the entry's volume
 * keyframes and is summed with the others. Output is stereo float at 44.1 kHz, read in blocks by
 * the sound output or written to a file by Export.
 */
using System;
using System.Collections.Generic;

using NAudio.Wave;

namespace Evdador.DirectShow
{
    internal sealed class CompositionMixer : AudioDevices.ISampleSource, IDisposable
    {
        public const int Channels = 2;

        private sealed class Segment
        {
            public string Path;
            public long Start;       // first frame on the timeline
            public long End;         // frame after the last
            public long MediaStart;  // frame in the file at Start
            public VolumeKeyframes Volumes;
            public ResamplingReader Reader;
            public long NextFrame = -1;
        }

        private readonly List<Segment> m_segments = new List<Segment>();
        private readonly long m_startFrame;
        private readonly long m_stopFrame;
        private long m_position;
        private float[] m_scratch = new float[0];

        public CompositionMixer(List<AudioTrackData> pAudioTrackDataList, long start, long stop)
        {
            long end = 0;
            if (pAudioTrackDataList != null)
            {
                foreach (AudioTrackData pData in pAudioTrackDataList)
                {
                    if (pData == null || pData.SourceList == null)
                        continue;

                    VolumeKeyframes volumes = new VolumeKeyframes(pData.VolumeList);
                    foreach (Track pTrack in pData.SourceList)
                    {
                        if (pTrack == null || pTrack.GetFilePath() == null || pTrack.MediaDuration <= 0)
                            continue;

                        Segment segment = new Segment();
                        segment.Path = pTrack.GetFilePath();
                        long timelineStart = pData.StartTime + pTrack.TimelineStartTime;
                        long timelineStop = timelineStart + pTrack.MediaDuration;
                        if (pData.StopTime > pData.StartTime && timelineStop > pData.StopTime)
                            timelineStop = pData.StopTime;
                        segment.Start = ToFrames(timelineStart);
                        segment.End = ToFrames(timelineStop);
                        segment.MediaStart = ToFrames(pTrack.MediaStartTime);
                        segment.Volumes = volumes;
                        if (segment.End > segment.Start)
                        {
                            m_segments.Add(segment);
                            end = Math.Max(end, segment.End);
                        }
                    }
                }
            }
            m_startFrame = Math.Max(0, ToFrames(start));
            m_stopFrame = stop >= 0 ? ToFrames(stop) : end;
        }

        public static long ToFrames(long time)
        {
            return (long)Math.Round(time * (double)ResamplingReader.MixRate / Library.OneSecond);
        }

        public static long ToTime(long frames)
        {
            return (long)Math.Round(frames * (double)Library.OneSecond / ResamplingReader.MixRate);
        }

        public int SampleRate { get { return ResamplingReader.MixRate; } }
        int AudioDevices.ISampleSource.Channels { get { return Channels; } }

        public long StartFrame { get { return m_startFrame; } }
        public long StopFrame { get { return m_stopFrame; } }

        /// <summary>
        /// Mixes the next count interleaved samples; fewer, down to 0, at the stop time.
        /// </summary>
        public int Read(float[] buffer, int offset, int count)
        {
            long frame = m_startFrame + m_position;
            int frames = (int)Math.Max(0, Math.Min(count / Channels, m_stopFrame - frame));
            Array.Clear(buffer, offset, frames * Channels);
            if (m_scratch.Length < frames * Channels)
                m_scratch = new float[frames * Channels];

            foreach (Segment segment in m_segments)
            {
                long from = Math.Max(frame, segment.Start);
                long to = Math.Min(frame + frames, segment.End);
                if (from >= to)
                {
                    if (segment.Reader != null && frame >= segment.End)
                    {
                        segment.Reader.Dispose();
                        segment.Reader = null;
                    }
                    continue;
                }
                if (segment.Reader == null)
                {
                    segment.Reader = new ResamplingReader(SoundFileReader.Open(segment.Path));
                    segment.NextFrame = -1;
                }
                long mediaFrame = segment.MediaStart + (from - segment.Start);
                if (segment.NextFrame != mediaFrame)
                    segment.Reader.Seek(mediaFrame);
                int n = (int)(to - from);
                segment.Reader.Read(m_scratch, 0, n);
                segment.NextFrame = mediaFrame + n;

                int at = offset + (int)(from - frame) * Channels;
                for (int i = 0; i < n; i++)
                {
                    float gain = segment.Volumes.GainAt(from + i);
                    buffer[at + i * 2] += m_scratch[i * 2] * gain;
                    buffer[at + i * 2 + 1] += m_scratch[i * 2 + 1] * gain;
                }
            }
            m_position += frames;
            return frames * Channels;
        }

        /// <summary>
        /// Goes back to the start.
        /// </summary>
        public void Rewind()
        {
            m_position = 0;
        }

        /// <summary>
        /// Writes the whole mix to a 16-bit stereo WAV file.
        /// </summary>
        public void WriteWav(string path)
        {
            Rewind();
            float[] block = new float[8192 * Channels];
            using (WaveFileWriter writer = new WaveFileWriter(path, new WaveFormat(ResamplingReader.MixRate, 16, Channels)))
            {
                int read;
                while ((read = Read(block, 0, block.Length)) > 0)
                {
                    for (int i = 0; i < read; i++)
                    {
                        block[i] = Math.Max(-1f, Math.Min(1f, block[i]));
                    }
                    writer.WriteSamples(block, 0, read);
                }
            }
        }

        public void Dispose()
        {
            foreach (Segment segment in m_segments)
            {
                if (segment.Reader != null)
                {
                    segment.Reader.Dispose();
                    segment.Reader = null;
                }
            }
        }
    }

    /// <summary>
    /// The volume keyframes of one play list entry, as GetVolumeListForDES makes them: percentages
    /// at timeline times; a keyframe marked Interpolate is ramped to from the one before it, any
    /// other takes effect at its time. No keyframes leaves the level unchanged.
    /// </summary>
    internal sealed class VolumeKeyframes
    {
        private readonly double[] m_frames;
        private readonly float[] m_gains;
        private readonly bool[] m_ramp;
        private int m_last;

        public VolumeKeyframes(List<VolumeTime> pVolumes)
        {
            List<VolumeTime> volumes = new List<VolumeTime>();
            if (pVolumes != null)
            {
                foreach (VolumeTime v in pVolumes)
                    if (v != null) volumes.Add(v);
            }
            m_frames = new double[volumes.Count];
            m_gains = new float[volumes.Count];
            m_ramp = new bool[volumes.Count];
            for (int i = 0; i < volumes.Count; i++)
            {
                m_frames[i] = volumes[i].Time * (double)ResamplingReader.MixRate / Library.OneSecond;
                m_gains[i] = (float)(volumes[i].Volume / 100.0);
                m_ramp[i] = volumes[i].Interpolate;
            }
        }

        public float GainAt(long frame)
        {
            int count = m_frames.Length;
            if (count == 0)
                return 1f;
            if (frame <= m_frames[0])
                return m_gains[0];

            // frames come in rising order, so the search goes on from the last answer
            int i = m_last < count && m_frames[m_last] <= frame ? m_last : 0;
            while (i + 1 < count && m_frames[i + 1] <= frame)
                i++;
            m_last = i;

            if (i + 1 < count && m_ramp[i + 1] && m_frames[i + 1] > m_frames[i])
            {
                double ratio = (frame - m_frames[i]) / (m_frames[i + 1] - m_frames[i]);
                return (float)(m_gains[i] + (m_gains[i + 1] - m_gains[i]) * ratio);
            }
            return m_gains[i];
        }
    }
}
