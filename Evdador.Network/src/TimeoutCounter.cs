/*
 * Counts down a timeout in seconds on a BackgroundWorker and reports it through the Timeout and
 * Progress events. Start packs the period and the OnTimeout and OnProgress callbacks into a
 * TimeoutData that DoWork receives, hands back with each progress tick, and returns as its result
 * when the run ends. Both completion and progress handlers call back under one static lock shared
 * by every counter. Stop requests cancellation, and a cancelled run raises no Timeout. The file
 * also declares exception types for FTP transfers, commands and uploads.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace Evdador.Network
{
    public class TimeoutCounter
    {
        private readonly string m_identifier;
        private BackgroundWorker m_backgroundWorker;

        public event TimeoutEventHandler Timeout;
        public event TimeoutProgressEventHandler Progress;

        public string ID { get { return m_identifier; } }
        /// <summary>
        /// The lock is static, so callbacks from all counters run one at a time. CompareExchange
        /// stores the new object only while the field is still null, so two racing threads both get
        /// the same stored object.
        /// </summary>
        protected static object Lock
        {
            get
            {
                // Keep the lock variable in our control; that way we can defer its creation until we need it.
                if (m_lock == null)
                {
                    object newLock = new object();
                    Interlocked.CompareExchange(ref m_lock, newLock, null);
                }
                return m_lock;
            }
        }
        private static object m_lock = null;

        public TimeoutCounter(string identifier)
        {
            if (String.IsNullOrEmpty(identifier))
                throw new ArgumentOutOfRangeException("identifier", "Must specify an ID for for a timeout counter.");

            m_identifier = identifier;
            m_backgroundWorker = new BackgroundWorker();
            m_backgroundWorker.DoWork += new DoWorkEventHandler(m_backgroundWorker_DoWork);
            m_backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(m_backgroundWorker_ProgressChanged);
            m_backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(m_backgroundWorker_RunWorkerCompleted);
            m_backgroundWorker.WorkerReportsProgress = true;
            m_backgroundWorker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Cancelled runs end here without a callback; otherwise the TimeoutData set as e.Result in
        /// DoWork supplies OnTimeout.
        /// </summary>
        private void m_backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            lock (Lock)
            {
                if (e.Cancelled == false)
                {
                    // Run the client completed callback (via the wrapping call)...
                    TimeoutData data = e.Result as TimeoutData;
                    if (data.TimeoutCallback != null)
                        data.TimeoutCallback(data.TimeoutPeriod);
                }
            }
        }

        private void m_backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            lock (Lock)
            {
                TimeoutProgress tp = e.UserState as TimeoutProgress;
                TimeoutData data = tp.Data;
                if (data.ProgressCallback != null)
                    data.ProgressCallback(tp.TotalSeconds, tp.TimeoutPeriod);
            }
        }

        /// <summary>
        /// Checks cancellation and reports progress about once a second until the period has
        /// passed. With a period of 10, after 3 seconds the percentage is 3*100/10 = 30 and
        /// TotalSeconds is 3. A period of 0 or less skips the loop, so the division is never
        /// reached and Timeout follows at once.
        /// </summary>
        private void m_backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            TimeoutData data = e.Argument as TimeoutData;
            BackgroundWorker worker = sender as BackgroundWorker;
            // Setting the e.Result to the data means that the cancel can deliver the timeout callback... see the
            // RunWorkerCompleted method...
            e.Result = data;

            // Before starting, check to see if we can skip straight to cancellation...
            if (worker.CancellationPending == true)
            {
                e.Cancel = true;
                return;
            }

            DateTime startedAt = DateTime.Now;
            DateTime cancelAt = startedAt.AddSeconds(data.TimeoutPeriod);
            while (DateTime.Now < cancelAt)
            {
                if (e.Cancel == true || worker.CancellationPending == true)
                {
                    e.Cancel = true;
                    return;
                }
                TimeSpan elapsed = DateTime.Now - startedAt;
                worker.ReportProgress((int)((elapsed.TotalSeconds * 100) / (double)data.TimeoutPeriod),
                    new TimeoutProgress(data, (int)elapsed.TotalSeconds, data.TimeoutPeriod));
                // Stop is noticed only at the next pass, so cancellation can take up to about a
                // second.
                Thread.Sleep(1000);
            }
            // A Stop that lands during the last sleep still counts as cancelled, so Timeout is not
            // raised.
            if (worker.CancellationPending == true)
                e.Cancel = true;
        }

        /// <summary>
        /// BackgroundWorker.RunWorkerAsync throws InvalidOperationException while a run is still
        /// busy, so Start cannot overlap a running countdown.
        /// </summary>
        public void Start(int timeoutSecs)
        {
            TimeoutData data = new TimeoutData(timeoutSecs);
            data.TimeoutCallback = OnTimeout;
            data.ProgressCallback = OnProgress;

            lock (Lock)
            {
                m_backgroundWorker.RunWorkerAsync(data);
            }
        }

        /// <summary>
        /// CancelAsync only sets CancellationPending; DoWork sees it on its next check and
        /// RunWorkerCompleted then skips the Timeout callback.
        /// </summary>
        public void Stop()
        {
            lock (Lock)
            {
                m_backgroundWorker.CancelAsync();
            }
        }

        protected virtual void OnTimeout(int period)
        {
            if (Timeout != null)
                Timeout(this, new TimeoutEventArgs(period));
        }

        protected virtual void OnProgress(int progress, int timeout)
        {
            if (Progress != null)
                Progress(this, new TimeoutProgressEventArgs(progress, timeout));
        }

        /// <summary>
        /// Carries the period and the two callbacks from Start into DoWork and back out as the
        /// worker's result and progress state.
        /// </summary>
        private class TimeoutData
        {
            private int m_timeoutPeriod;
            private ThreadCompletedCallback m_timeoutCallback;
            private ThreadProgressCallback m_progressCallback;

            public int TimeoutPeriod { get { return m_timeoutPeriod; } }
            public ThreadCompletedCallback TimeoutCallback { get { return m_timeoutCallback; } set { m_timeoutCallback = value; } }
            public ThreadProgressCallback ProgressCallback { get { return m_progressCallback; } set { m_progressCallback = value; } }

            public TimeoutData(int timeout)
            {
                m_timeoutPeriod = timeout;
            }

            public delegate void ThreadCompletedCallback(int period);
            public delegate void ThreadProgressCallback(int progress, int timeout);
        }

        /// <summary>
        /// Progress state passed through ReportProgress, carrying the TimeoutData so
        /// ProgressChanged can reach the callback.
        /// </summary>
        private class TimeoutProgress
        {
            public TimeoutData Data;
            public int TotalSeconds;
            public int TimeoutPeriod;

            public TimeoutProgress(TimeoutData data, int totalSeconds, int timeoutPeriod)
            {
                Data = data;
                TotalSeconds = totalSeconds;
                TimeoutPeriod = timeoutPeriod;
            }
        }
    }

    public class FtpTransferException : FtpException
    {
        public FtpTransferException()
        {
        }
    }

    public class FtpCommandException : FtpException
    {
        private readonly string m_command;

        public string Command { get { return m_command; } }

        /// <summary>
        /// Keeps the command text next to the message so a handler can see which command failed.
        /// </summary>
        public FtpCommandException(string command, string message)
            : base(message)
        {
            m_command = command;
        }
    }

    public class FtpClientUploadInProgressException : FtpException
    {
        public FtpClientUploadInProgressException()
            : base("File upload currently in progress; cannot start another.")
        {
        }
    }
}
