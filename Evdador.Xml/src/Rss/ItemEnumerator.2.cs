/*
 * Lets foreach walk an ItemCollection by index, starting one before the first item. With three
 * items, MoveNext returns true three times (positions 0, 1 and 2) and then false, leaving the
 * position at 2. Current reads the collection live at the current position.
 */
using System;
using System.Collections;

namespace Evdador.Xml.Rss
{
    /// <summary>
    /// Summary description for ItemEnumerator.
    /// </summary>
    public class ItemEnumerator : IEnumerator
    {
        // Data
        private int m_position;
        private ItemCollection m_list;


        // Methods
        public ItemEnumerator(ItemCollection list)
        {
            m_position = -1;
            m_list = list;
        }

        #region IEnumerator Members

        public void Reset()
        {
            m_position = -1;
        }

        public Item Current
        {
            get { return m_list[m_position]; }
        }

        Object IEnumerator.Current
        {
            get { return m_list[m_position]; }
        }

        public bool MoveNext()
        {
            // The position never passes the last index, so repeated calls after the end keep
            // returning false.
            if (m_position < m_list.Count - 1)
            {
                m_position++;
                return true;
            }

            return false;
        }

        #endregion
    }
}
