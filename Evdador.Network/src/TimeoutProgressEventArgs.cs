/*
 * An immutable pair of integers describing a running timeout. Progress and Timeout are fixed by
 * the constructor and have no setters, so each report needs a new instance. No range or
 * relationship between the two values is enforced.
 */
using System;

namespace Evdador.Network
{
	/// <summary>
	/// Summary description for TimeoutProgressEventArgs.
	/// </summary>
    public class TimeoutProgressEventArgs
    {
        private int m_progress;
        private int m_timeout;

        public int Progress
        {
            get
            {
                return m_progress;
            }
        }
        
        public int Timeout
        {
            get
            {
                return m_timeout;
            }
        }

        public TimeoutProgressEventArgs(int progress, int timeout)
        {
            m_progress = progress;
            m_timeout = timeout;
        }
    }
}
