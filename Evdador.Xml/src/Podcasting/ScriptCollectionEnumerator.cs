/*
 * Enumerates a ScriptCollection by index for foreach and IEnumerator<Script> use. MoveNext
 * advances only while the position is below Count - 1, rereading Count on every call. The explicit
 * interface members forward to the public ones, and Dispose does nothing.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Evdador.Xml;
using Evdador.Xml.Rss;

namespace Evdador.Xml.Podcasting
{
    public class ScriptCollectionEnumerator : IEnumerator<Script>
    {
        public ScriptCollectionEnumerator( ScriptCollection collection )
        {
            m_position = -1;
            m_collection = collection;
        }


        public Script Current
        {
            get
            {
                return m_collection[m_position];
            }
        }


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


        Script IEnumerator<Script>.Current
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

        /// <summary>
        /// -1 before the first MoveNext. After the last item it stays on Count - 1, so Current
        /// keeps returning that item.
        /// </summary>
        private int m_position;
        private ScriptCollection m_collection;
    }
}
