/*
 * Walks a SoundCollection by index, starting before the first item and moving one position per
 * MoveNext call. Current reads the collection's indexer at that position, and the explicit
 * interface members just forward to the public ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Evdador.Xml.Podcasting
{
    public class SoundCollectionEnumerator : IEnumerator<Sound>
    {
        #region Fields

        private int m_position;

        private SoundCollection m_collection;

        #endregion

        #region Constructors

        public SoundCollectionEnumerator(SoundCollection collection)
        {
            m_position = -1;
            m_collection = collection;
        }

        #endregion

        #region IEnumerator Members

        public Sound Current
        {
            get { return m_collection[m_position]; }
        }

        /// <summary>
        /// Reads Count on every call and advances only while a next index exists. With Count 3 the
        /// calls give positions 0, 1 and 2, then return false and leave the position at 2. An empty
        /// collection returns false at once.
        /// </summary>
        public bool MoveNext()
        {
            if(m_position < (m_collection.Count-1)) {
                m_position++;

                return true;
            } else {
                return false;
            } // end if else
        }

        public void Reset()
        {
            m_position = -1;
        }

        #endregion
        
        #region IEnumerator<Sound> Members

        Sound IEnumerator<Sound>.Current
        {
            get { return Current; }
        }

        void IDisposable.Dispose()
        {
        }

        object IEnumerator.Current
        {
            get { return Current;  }
        }

        bool IEnumerator.MoveNext()
        {
            return MoveNext();
        }

        void IEnumerator.Reset()
        {
            Reset();
        }

        #endregion
    }
}
