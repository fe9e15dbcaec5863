/*
 * Walks a CategoryCollection by index from a position before the first item. MoveNext rereads
 * Count on every call, so it sees items added during enumeration. After the last item the position
 * stays on it.
 */
using System;
using System.Collections;


namespace Evdador.Xml.Rss
{
    public class CategoryEnumerator : IEnumerator
    {
        public CategoryEnumerator(CategoryCollection list)
        {
            m_position = -1;
            m_list = list;
        }


        public void Reset()
        {
            m_position = -1;
        }


        public Category Current {
            get {

                return m_list[m_position];
            }
        }


        Object System.Collections.IEnumerator.Current {
            get {
                return m_list[m_position];
            }
        }


        public bool MoveNext()
        {
            if (m_position < (m_list.Count - 1))
            {
                m_position++;
                return true;
            }
            return false;
        }


        private int m_position;
        private CategoryCollection m_list;
    }
}
