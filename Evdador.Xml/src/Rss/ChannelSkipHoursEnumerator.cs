/*
 * Steps through the 24 flags of a ChannelSkipHours by hour, starting before hour 0; the limit of
 * 23 matches the fixed array size. Reading Current before the first MoveNext indexes hour -1 and
 * throws IndexOutOfRangeException.
 */
using System;
using System.Collections;


namespace Evdador.Xml.Rss
{
    public class ChannelSkipHoursEnumerator : IEnumerator
    {
        #region Members
        private int m_position;
        private ChannelSkipHours m_skipHours;
        #endregion

        #region Initialisation and clean-up
        public ChannelSkipHoursEnumerator(ChannelSkipHours skipHours)
        {
            m_position = -1;
            m_skipHours = skipHours;
        }
        #endregion

        #region Implementation of IEnumerator

        public void Reset()
        {
            m_position = -1;
        }


        public bool Current {
            get {

                return m_skipHours[m_position];
            }
        }


        Object IEnumerator.Current {
            get {
                return m_skipHours[m_position];
            }
        }


        public bool MoveNext()
        {
            if (m_position < 23) {

                m_position++;
                return true;
            }
            return false;
        }
        #endregion
    }
}
