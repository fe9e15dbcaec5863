/*
 * Wraps an ArrayList as an IList whose public members take and return Item, while the explicit
 * IList members accept any Object. Every call forwards to the private list, and enumeration hands
 * out an ItemEnumerator over this collection.
 */
using System;
using System.Collections;


namespace Evdador.Xml.Rss
{
    #region ItemCollection class
    public class ItemCollection : IList
    {
        #region Initialisation and clean-up
        public ItemCollection()
        {
        }
        #endregion

        #region Implementation of IList
        public bool IsReadOnly
        {
            get {
                return m_rssItems.IsReadOnly;
            }
        }


        #region Array access
        public Item this[int index] {

            get {
                // The cast throws InvalidCastException for an element stored as a non-Item through
                // the IList members.
                return (Item)m_rssItems[index];
            }

            set {
                m_rssItems[index] = value;
            }
        }


        Object IList.this[int index] {

            get {
                return m_rssItems[index];
            }

            set {
                m_rssItems[index] = value;
            }
        }
        #endregion

        #region List modifiers
        public void RemoveAt(int index)
        {
            m_rssItems.RemoveAt(index);
        }


        public void Insert(int index, Item value)
        {
            m_rssItems.Insert(index, value);
        }


        /// <summary>
        /// The IList forms store any object without checking its type. The typed indexer and
        /// CopyTo(Item[], int) then fail on such an element.
        /// </summary>
        void IList.Insert(int index, Object value)
        {
            m_rssItems.Insert(index, value);
        }
        #endregion

        #region List accessors
        public void Remove(Item value)
        {
            m_rssItems.Remove(value);
        }


        void IList.Remove(Object value)
        {
            m_rssItems.Remove(value);
        }


        /// <summary>
        /// This public Contains takes Object, not Item, so it and IList.Contains do the same
        /// search.
        /// </summary>
        public bool Contains(Object value)
        {
            return m_rssItems.Contains(value);
        }


        bool IList.Contains(Object value)
        {
            return m_rssItems.Contains(value);
        }


        public void Clear()
        {
            m_rssItems.Clear();
        }


        public int IndexOf(Item value)
        {
            return m_rssItems.IndexOf(value);
        }


        int IList.IndexOf(Object value)
        {
            return m_rssItems.IndexOf(value);
        }
        #endregion

        #region List information
        public int Add(Item value)
        {
            // Returns the index the item was placed at, which equals the Count before the call.
            return m_rssItems.Add(value);
        }


        int IList.Add(Object value)
        {
            return m_rssItems.Add(value);
        }


        public bool IsFixedSize {
            get {
                return m_rssItems.IsFixedSize;
            }
        }
        #endregion

        #region Implementation of ICollection
        public bool IsSynchronized {
            get {
                return m_rssItems.IsSynchronized;
            }
        }


        public int Count {
            get {
                return m_rssItems.Count;
            }
        }


        #region CopyTo
        /// <summary>
        /// Throws InvalidCastException from the ArrayList copy if a stored element is not an Item.
        /// Throws ArgumentException if the array is too short from index onward.
        /// </summary>
        public void CopyTo(Item[] rssArray, int index)
        {
            m_rssItems.CopyTo(rssArray, index);
        }


        void ICollection.CopyTo(Array array, int index)
        {
            m_rssItems.CopyTo(array, index);
        }
        #endregion

        public Object SyncRoot {
            get {
                return m_rssItems.SyncRoot;
            }
        }
        #endregion

        #region Enumeraring the collection
        public ItemEnumerator GetEnumerator()
        {
            return new ItemEnumerator(this);
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ItemEnumerator(this);
        }
        #endregion
        #endregion

        #region Private members
        /// <summary>
        /// Created with the collection and never replaced, so IsReadOnly and IsFixedSize always
        /// report false.
        /// </summary>
        private ArrayList m_rssItems = new ArrayList();
        #endregion
    }
    #endregion
}
