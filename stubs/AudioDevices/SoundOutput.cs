// Stand-in for the sound card output (the DirectShow audio renderer), which this machine does not
// have. It consumes its source at real-time pace on a thread of its own, counts the frames played,
// reports its state and raises Finished when the source runs dry. The samples go nowhere.
using System;
using System.Diagnostics;
using System.Threading;

namespace AudioDevices
{
    public enum OutputState
    {
        Stopped,
        Playing,
        Paused
    }

    public sealed class SoundOutput
    {
        private readonly object m_lock = new object();
        private ISampleSource m_source;
        private Thread m_thread;
        private OutputState m_state = OutputState.Stopped;
        private long m_framesPlayed;
        private bool m_stopRequested;

        /// <summary>
        /// Raised on the output thread once the source has nothing more to play.
        /// </summary>
        public event EventHandler Finished;

        public OutputState State { get { lock (m_lock) { return m_state; } } }

        public long FramesPlayed { get { lock (m_lock) { return m_framesPlayed; } } }

        public void Play(ISampleSource source)
        {
            Stop();
            lock (m_lock)
            {
                m_source = source;
                m_framesPlayed = 0;
                m_stopRequested = false;
                m_state = OutputState.Playing;
                m_thread = new Thread(Run);
                m_thread.IsBackground = true;
                m_thread.Name = "Sound output";
                m_thread.Start();
            }
        }

        public void Pause()
        {
            lock (m_lock)
            {
                if (m_state == OutputState.Playing)
                    m_state = OutputState.Paused;
            }
        }

        public void Resume()
        {
            lock (m_lock)
            {
                if (m_state == OutputState.Paused)
                    m_state = OutputState.Playing;
            }
        }

        public void Stop()
        {
            Thread thread;
            lock (m_lock)
            {
                m_stopRequested = true;
                m_state = OutputState.Stopped;
                thread = m_thread;
                m_thread = null;
            }
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
        }

        private void Run()
        {
            ISampleSource source;
            lock (m_lock) { source = m_source; }
            int channels = Math.Max(1, source.Channels);
            float[] buffer = new float[source.SampleRate / 10 * channels];
            Stopwatch clock = Stopwatch.StartNew();
            double playedSeconds = 0;
            bool finished = false;

            while (true)
            {
                Thread.Sleep(10);
                lock (m_lock)
                {
                    if (m_stopRequested)
                        return;
                    if (m_state == OutputState.Paused)
                    {
                        // the clock stands still while paused
                        clock.Reset();
                        playedSeconds = 0;
                        continue;
                    }
                }
                if (!clock.IsRunning)
                    clock.Start();

                int due = (int)((clock.Elapsed.TotalSeconds - playedSeconds) * source.SampleRate);
                if (due <= 0)
                    continue;
                due = Math.Min(due, buffer.Length / channels);
                int read = source.Read(buffer, 0, due * channels) / channels;
                playedSeconds += (double)due / source.SampleRate;
                lock (m_lock)
                {
                    if (m_stopRequested)
                        return;
                    m_framesPlayed += read;
                    if (read < due)
                    {
                        finished = true;
                        m_state = OutputState.Stopped;
                        m_thread = null;
                    }
                }
                if (finished)
                    break;
            }
            EventHandler handler = Finished;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
