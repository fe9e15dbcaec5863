/*
 * Holds a start and end time pair that callers can change, and works out the span between them
 * each time it is read.
 */
namespace Evdador.DirectShow
{
    public class TimelineTimes
    {
        public TimelineTimes(long start, long end)
        {
            m_start = start;
            m_end = end;
        }

        public long Start
        {
            get
            {
                return m_start;
            }
            set
            {
                m_start = value;
            }
        }

        public long End
        {
            get
            {
                return m_end;
            }
            set
            {
                m_end = value;
            }
        }

        /// <summary>
        /// Worked out from the two fields on every read and never checked, so Start 500 with End
        /// 200 gives -300.
        /// </summary>
        public long Duration
        {
            get
            {
                return m_end - m_start;
            }
        }

        private long m_start;
        private long m_end;
    }
}
