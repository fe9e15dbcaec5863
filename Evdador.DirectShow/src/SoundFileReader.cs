/*
 * Decodes a sound file into float samples, the work DirectShow's source and decoder filters did:
 * WAV through NAudio, MP3 through NLayer, Ogg Vorbis through NVorbis, and FLAC (plain or in Ogg)
 * through Debian's flac program into a temporary WAV. The type is read from the file's first
 * bytes, not from its name. ResamplingReader on top delivers the stereo 44.1 kHz frames the mixer
 * works in, from any frame of the file.
 */
using System;
using System.IO;
using System.Text;

using NAudio.Wave;

namespace Evdador.DirectShow
{
    /// <summary>
    /// Reads the samples of one file in its own rate and channel count.
    /// </summary>
    internal abstract class SoundFileReader : IDisposable
    {
        public abstract int SampleRate { get; }
        public abstract int Channels { get; }
        /// <summary>
        /// Length in frames (one sample for every channel).
        /// </summary>
        public abstract long Frames { get; }
        /// <summary>
        /// The file type the content is, from its first bytes.
        /// </summary>
        public abstract FileType ContentType { get; }
        public virtual int BitsPerSample { get { return 16; } }
        public abstract void Seek(long frame);
        /// <summary>
        /// Reads up to count interleaved samples; fewer only at the end of the file.
        /// </summary>
        public abstract int Read(float[] buffer, int offset, int count);
        public abstract void Dispose();

        /// <summary>
        /// Duration in 100 ns units.
        /// </summary>
        public long Duration
        {
            get { return SampleRate > 0 ? (long)Math.Round(Frames * (double)Library.OneSecond / SampleRate) : 0; }
        }

        public static SoundFileReader Open(string path)
        {
            switch (Sniff(path))
            {
                case Content.Wav:
                    return new WavReader(path, FileType.Wav);
                case Content.Mp3:
                    return new Mp3Reader(path);
                case Content.Flac:
                    return new FlacReader(path);
                default:
                    return new VorbisFileReader(path);
            }
        }

        private enum Content
        {
            Wav,
            Mp3,
            Flac,
            Vorbis
        }

        /// <summary>
        /// The kind of a file's content from its first bytes; anything else throws
        /// InvalidMediaTypeException.
        /// </summary>
        private static Content Sniff(string path)
        {
            if (path == null || !File.Exists(path))
            {
                throw new FileNotFoundException("Sound file not found", path);
            }

            byte[] head = new byte[64];
            int n;
            using (FileStream fs = File.OpenRead(path))
            {
                n = fs.Read(head, 0, head.Length);
            }
            string tag = Encoding.ASCII.GetString(head, 0, Math.Min(n, 4));

            if (tag == "RIFF")
                return Content.Wav;
            if (tag == "fLaC" || (tag == "OggS" && Encoding.ASCII.GetString(head, 0, n).Contains("FLAC")))
                return Content.Flac;
            if (tag == "OggS")
                return Content.Vorbis;
            if (tag.StartsWith("ID3") || (n > 1 && head[0] == 0xFF && (head[1] & 0xE0) == 0xE0))
                return Content.Mp3;
            throw new InvalidMediaTypeException("Unknown sound file type: " + path);
        }

        /// <summary>
        /// The file type a file's content is, read from its first bytes only (Ogg Vorbis and FLAC
        /// both count as OggFlac).
        /// </summary>
        public static FileType ContentTypeOf(string path)
        {
            switch (Sniff(path))
            {
                case Content.Wav: return FileType.Wav;
                case Content.Mp3: return FileType.Mp3;
                default: return FileType.OggFlac;
            }
        }

        private sealed class WavReader : SoundFileReader
        {
            private readonly WaveFileReader m_reader;
            private readonly ISampleProvider m_samples;
            private readonly FileType m_type;

            public WavReader(string path, FileType type)
            {
                m_reader = new WaveFileReader(path);
                m_samples = m_reader.ToSampleProvider();
                m_type = type;
            }

            public override int SampleRate { get { return m_reader.WaveFormat.SampleRate; } }
            public override int Channels { get { return m_reader.WaveFormat.Channels; } }
            public override int BitsPerSample { get { return m_reader.WaveFormat.BitsPerSample; } }
            public override long Frames { get { return m_reader.SampleCount; } }
            public override FileType ContentType { get { return m_type; } }
            public override void Seek(long frame) { m_reader.Position = frame * m_reader.WaveFormat.BlockAlign; }
            public override int Read(float[] buffer, int offset, int count) { return m_samples.Read(buffer, offset, count); }
            public override void Dispose() { m_reader.Dispose(); }
        }

        private sealed class FlacReader : SoundFileReader
        {
            private readonly string m_tempWav;
            private readonly WavReader m_reader;

            public FlacReader(string path)
            {
                m_tempWav = ConvertedFileManager.GetUniqueTempSoundFilename(FileType.Wav);
                bool ogg = false;
                using (FileStream fs = File.OpenRead(path)) { ogg = fs.ReadByte() == 'O'; }
                ExternalEncoder.Run(ExternalEncoder.Flac, (ogg ? "--ogg " : "") + "-d -s -f -o " + ExternalEncoder.Quote(m_tempWav) + " " + ExternalEncoder.Quote(path));
                m_reader = new WavReader(m_tempWav, FileType.OggFlac);
            }

            public override int SampleRate { get { return m_reader.SampleRate; } }
            public override int Channels { get { return m_reader.Channels; } }
            public override int BitsPerSample { get { return m_reader.BitsPerSample; } }
            public override long Frames { get { return m_reader.Frames; } }
            public override FileType ContentType { get { return FileType.OggFlac; } }
            public override void Seek(long frame) { m_reader.Seek(frame); }
            public override int Read(float[] buffer, int offset, int count) { return m_reader.Read(buffer, offset, count); }
            public override void Dispose()
            {
                m_reader.Dispose();
                try { File.Delete(m_tempWav); } catch (IOException) { }
            }
        }

        private sealed class Mp3Reader : SoundFileReader
        {
            private readonly NLayer.MpegFile m_file;

            public Mp3Reader(string path)
            {
                m_file = new NLayer.MpegFile(path);
            }

            public override int SampleRate { get { return m_file.SampleRate; } }
            public override int Channels { get { return m_file.Channels; } }
            public override long Frames { get { return m_file.Length / (sizeof(float) * m_file.Channels); } }
            public override FileType ContentType { get { return FileType.Mp3; } }
            public override void Seek(long frame) { m_file.Position = frame * sizeof(float) * m_file.Channels; }
            public override int Read(float[] buffer, int offset, int count) { return m_file.ReadSamples(buffer, offset, count); }
            public override void Dispose() { m_file.Dispose(); }
        }

        private sealed class VorbisFileReader : SoundFileReader
        {
            private readonly NVorbis.VorbisReader m_reader;

            public VorbisFileReader(string path)
            {
                m_reader = new NVorbis.VorbisReader(path);
            }

            public override int SampleRate { get { return m_reader.SampleRate; } }
            public override int Channels { get { return m_reader.Channels; } }
            public override long Frames { get { return m_reader.TotalSamples; } }
            public override FileType ContentType { get { return FileType.OggFlac; } }
            public override void Seek(long frame) { m_reader.SamplePosition = frame; }
            public override int Read(float[] buffer, int offset, int count) { return m_reader.ReadSamples(buffer, offset, count); }
            public override void Dispose() { m_reader.Dispose(); }
        }
    }

    /// <summary>
    /// Delivers a file as stereo frames at the mix rate, converting channels (mono to both sides,
    /// the first two of more) and rate (linear interpolation) as it goes.
    /// </summary>
    internal sealed class ResamplingReader : IDisposable
    {
        public const int MixRate = 44100;

        private readonly SoundFileReader m_reader;
        private readonly double m_step;
        private double m_sourcePos;
        // decoded source frames (stereo) from m_bufferStart
        private float[] m_buffer = new float[0];
        private int m_bufferFrames;
        private long m_bufferStart;
        private long m_decodePos;
        private float[] m_decode = new float[0];
        private bool m_ended;

        public ResamplingReader(SoundFileReader reader)
        {
            m_reader = reader;
            m_step = reader.SampleRate / (double)MixRate;
        }

        /// <summary>
        /// Moves to a frame counted at the mix rate.
        /// </summary>
        public void Seek(long frame)
        {
            m_sourcePos = frame * m_step;
            long first = (long)Math.Floor(m_sourcePos);
            if (first < m_bufferStart || first > m_bufferStart + m_bufferFrames)
            {
                m_reader.Seek(first);
                m_bufferStart = first;
                m_decodePos = first;
                m_bufferFrames = 0;
                m_ended = false;
            }
        }

        /// <summary>
        /// Reads count stereo frames into buffer; silence past the end of the file. Returns the
        /// number of frames that came from the file.
        /// </summary>
        public int Read(float[] buffer, int offset, int count)
        {
            long first = (long)Math.Floor(m_sourcePos);
            long last = (long)Math.Floor(m_sourcePos + (count - 1) * m_step) + 1;
            Fill(first, last);

            int real = 0;
            for (int i = 0; i < count; i++)
            {
                double pos = m_sourcePos + i * m_step;
                long index = (long)Math.Floor(pos);
                double frac = pos - index;
                int a = (int)(index - m_bufferStart);
                float l = 0, r = 0;
                if (a >= 0 && a < m_bufferFrames)
                {
                    l = m_buffer[a * 2];
                    r = m_buffer[a * 2 + 1];
                    if (frac > 0 && a + 1 < m_bufferFrames)
                    {
                        l += (float)((m_buffer[a * 2 + 2] - l) * frac);
                        r += (float)((m_buffer[a * 2 + 3] - r) * frac);
                    }
                    real++;
                }
                buffer[offset + i * 2] = l;
                buffer[offset + i * 2 + 1] = r;
            }
            m_sourcePos += count * m_step;
            return real;
        }

        private void Fill(long first, long last)
        {
            // drop what lies before first
            int drop = (int)Math.Min(Math.Max(0, first - m_bufferStart), m_bufferFrames);
            if (drop > 0)
            {
                Array.Copy(m_buffer, drop * 2, m_buffer, 0, (m_bufferFrames - drop) * 2);
                m_bufferFrames -= drop;
                m_bufferStart += drop;
            }
            int want = (int)(last + 1 - (m_bufferStart + m_bufferFrames));
            if (want <= 0 || m_ended)
            {
                return;
            }
            if (m_buffer.Length < (m_bufferFrames + want) * 2)
            {
                Array.Resize(ref m_buffer, (m_bufferFrames + want) * 2);
            }
            int channels = m_reader.Channels;
            if (m_decode.Length < want * channels)
            {
                m_decode = new float[want * channels];
            }
            int got = 0;
            while (got < want)
            {
                int read = m_reader.Read(m_decode, got * channels, (want - got) * channels);
                if (read <= 0)
                {
                    m_ended = true;
                    break;
                }
                got += read / channels;
            }
            for (int i = 0; i < got; i++)
            {
                float l = m_decode[i * channels];
                float r = channels > 1 ? m_decode[i * channels + 1] : l;
                m_buffer[(m_bufferFrames + i) * 2] = l;
                m_buffer[(m_bufferFrames + i) * 2 + 1] = r;
            }
            m_bufferFrames += got;
            m_decodePos += got;
        }

        public void Dispose()
        {
            m_reader.Dispose();
        }
    }
}
