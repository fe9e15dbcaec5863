/*
 * Enumerates a ChapterCollection by index. The explicit IEnumerator members forward to the public
 * Current, MoveNext and Reset, and Dispose is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace Evdador.Xml.Podcasting
{
    public class ChapterCollectionEnumerator : IEnumerator<Chapter>
    {
        public ChapterCollectionEnumerator( ChapterCollection collection )
        {
            m_position = -1;
            m_collection = collection;
        }


        public Chapter Current
        {
            get
            {
                // Before the first MoveNext the index is -1, which the collection's List indexer
                // rejects with ArgumentOutOfRangeException.
                return m_collection[m_position];
            }
        }


        /// <summary>
        /// Count is reread on each call and no version is checked, so changing the collection
        /// mid-enumeration throws nothing. Removing an earlier item shifts the rest down, and one
        /// item is passed over.
        /// </summary>
        public bool MoveNext()
        {
            if (m_position < m_collection.Count - 1)
            {
                m_position++;
                return true;
            }

            return false;
        }


        public void Reset()
        {
            m_position = -1;
        }


        Chapter IEnumerator<Chapter>.Current
        {
            get
            {
                return Current;
            }
        }


        void IDisposable.Dispose()
        {
        }


        object System.Collections.IEnumerator.Current
        {
            get
            {
                return Current;
            }
        }


        bool System.Collections.IEnumerator.MoveNext()
        {
            return MoveNext();
        }


        void System.Collections.IEnumerator.Reset()
        {
            Reset();
        }

        private int m_position;
        private ChapterCollection m_collection;
    }
}
