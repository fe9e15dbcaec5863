// Stand-in for the sound card's capture input (the DirectShow audio capture filter), which this
// machine does not have. It delivers, at real-time pace, the samples of the WAV file named by the
// environment variable PODIUM_CAPTURE_WAV (16-bit PCM, its own rate and channels), then silence;
// without the variable it delivers silence at 44.1 kHz stereo.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace AudioDevices
{
    /// <summary>
    /// Start runs a background thread that wakes every 10 ms and raises DataAvailable with the
    /// frames the stopwatch says are due, at most a tenth of a second per block (4410 frames, 17640
    /// bytes at 44.1 kHz stereo). It reuses one buffer for every block, so handlers must copy what
    /// they keep. The constructor reads the RIFF chunks up to "data"; a format other than 16-bit
    /// PCM, or no data chunk, leaves the defaults. Stop asks the thread to end, joins it and closes
    /// the file.
    /// </summary>
    public sealed class CaptureDevice
    {
        public const string SourceVariable = "PODIUM_CAPTURE_WAV";
        public const string DeviceName = "Capture stand-in (PODIUM_CAPTURE_WAV)";

        private readonly object m_lock = new object();
        private Thread m_thread;
        private bool m_stopRequested;
        private bool m_paused;
        private BinaryReader m_wav;
        private long m_dataLeft;

        /// <summary>
        /// Raised on the capture thread with each block of 16-bit little-endian PCM bytes.
        /// </summary>
        public event Action<byte[], int> DataAvailable;

        public int SampleRate { get; private set; }
        public int Channels { get; private set; }
        public int BitsPerSample { get { return 16; } }

        public static string[] GetDeviceNames()
        {
            return new string[] { DeviceName };
        }

        public CaptureDevice()
        {
            SampleRate = 44100;
            Channels = 2;
            string path = Environment.GetEnvironmentVariable(SourceVariable);
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
                OpenWav(path);
        }

        private void OpenWav(string path)
        {
            BinaryReader reader = new BinaryReader(File.OpenRead(path));
            if (new string(reader.ReadChars(4)) != "RIFF")
            {
                reader.Close();
                return;
            }
            reader.ReadInt32();
            reader.ReadChars(4); // WAVE
            while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
            {
                string id = new string(reader.ReadChars(4));
                int size = reader.ReadInt32();
                if (id == "fmt ")
                {
                    short format = reader.ReadInt16();
                    Channels = reader.ReadInt16();
                    SampleRate = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt16();
                    short bits = reader.ReadInt16();
                    reader.BaseStream.Seek(size - 16, SeekOrigin.Current);
                    if (format != 1 || bits != 16)
                        break;
                }
                else if (id == "data")
                {
                    m_wav = reader;
                    m_dataLeft = size;
                    return;
                }
                else
                {
                    reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                }
            }
            SampleRate = 44100;
            Channels = 2;
            reader.Close();
        }

        public void Start()
        {
            lock (m_lock)
            {
                m_stopRequested = false;
                m_paused = false;
                m_thread = new Thread(Run);
                m_thread.IsBackground = true;
                m_thread.Name = "Capture";
                m_thread.Start();
            }
        }

        /// <summary>
        /// While paused the input goes on but nothing is delivered.
        /// </summary>
        public bool Paused
        {
            get { lock (m_lock) { return m_paused; } }
            set { lock (m_lock) { m_paused = value; } }
        }

        public void Stop()
        {
            Thread thread;
            lock (m_lock)
            {
                m_stopRequested = true;
                thread = m_thread;
                m_thread = null;
            }
            if (thread != null)
                thread.Join();
            if (m_wav != null)
            {
                m_wav.Close();
                m_wav = null;
            }
        }

        private void Run()
        {
            int blockAlign = Channels * 2;
            byte[] buffer = new byte[SampleRate / 10 * blockAlign];
            Stopwatch clock = Stopwatch.StartNew();
            long framesDone = 0;
            while (true)
            {
                Thread.Sleep(10);
                bool paused;
                lock (m_lock)
                {
                    if (m_stopRequested)
                        return;
                    paused = m_paused;
                }
                long due = (long)(clock.Elapsed.TotalSeconds * SampleRate) - framesDone;
                if (due <= 0)
                    continue;
                int frames = (int)Math.Min(due, buffer.Length / blockAlign);
                int bytes = frames * blockAlign;
                int fromFile = 0;
                if (m_wav != null && m_dataLeft > 0)
                {
                    fromFile = m_wav.Read(buffer, 0, (int)Math.Min(bytes, m_dataLeft));
                    m_dataLeft -= fromFile;
                }
                Array.Clear(buffer, fromFile, bytes - fromFile);
                framesDone += frames;

                Action<byte[], int> handler = DataAvailable;
                if (!paused && handler != null)
                    handler(buffer, bytes);
            }
        }
    }
}
