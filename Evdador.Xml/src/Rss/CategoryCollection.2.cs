/*
 * A list of RSS Category objects backed by an ArrayList. Its public members take and return
 * Category, while the IList and ICollection members are explicit and take object; both kinds
 * delegate straight to the inner list. Enumeration goes through a CategoryEnumerator built over
 * this collection.
 */
using System;
using System.Collections;

namespace Evdador.Xml.Rss
{
    /// <summary>
    /// Summary description for CategoryCollection.
    /// </summary>
    public class CategoryCollection : IList, ICollection
    {
        // Data
        private ArrayList m_rssCategories = new ArrayList();


        // Methods
        public CategoryCollection()
        {
        }
        #region IList Members

        public bool IsReadOnly
        {
            get { return m_rssCategories.IsReadOnly; }
        }

        /// <summary>
        /// Reading casts the stored object to Category, so an element stored through the untyped
        /// IList indexer or Add must be a Category for this to succeed.
        /// </summary>
        public Category this[int index]
        {
            get
            {
                return (Category)m_rssCategories[index];
            }
            set
            {
                m_rssCategories[index] = value;
            }
        }

        /// <summary>
        /// Untyped access for IList callers. Values are stored as given, with no Category check.
        /// </summary>
        Object IList.this[int index]
        {
            get
            {
                return m_rssCategories[index];
            }
            set
            {
                m_rssCategories[index] = value;
            }
        }

        public void RemoveAt(int index)
        {
            m_rssCategories.RemoveAt(index);
        }


        public void Insert(int index, Category value)
        {
            m_rssCategories.Insert(index, value);
        }

        void IList.Insert(int index, Object value)
        {
            m_rssCategories.Insert(index, value);
        }

        public void Remove(Category value)
        {
            m_rssCategories.Remove(value);
        }

        void IList.Remove(Object value)
        {
            m_rssCategories.Remove(value);
        }

        /// <summary>
        /// Takes object rather than Category, so this public member also serves IList callers and
        /// uses the inner list's equality check.
        /// </summary>
        public bool Contains(object value)
        {
            return m_rssCategories.Contains(value);
        }

        bool IList.Contains(Object value)
        {
            return m_rssCategories.Contains(value);
        }


        public void Clear()
        {
            m_rssCategories.Clear();
        }


        public int IndexOf(Category value)
        {
            return m_rssCategories.IndexOf(value);
        }

        int IList.IndexOf(Object value)
        {
            return m_rssCategories.IndexOf(value);
        }

        /// <summary>
        /// Returns the index the ArrayList gave the new element, which is the previous Count; for
        /// example, adding to a list of two returns 2.
        /// </summary>
        public int Add(Category value)
        {
            return m_rssCategories.Add(value);
        }

        int IList.Add(Object value)
        {
            return m_rssCategories.Add(value);
        }

        public bool IsFixedSize
        {
            get { return m_rssCategories.IsFixedSize; }
        }

        #endregion

        #region ICollection Members

        public bool IsSynchronized
        {
            get { return m_rssCategories.IsSynchronized; }
        }

        public int Count
        {
            get { return m_rssCategories.Count; }
        }

        /// <summary>
        /// Copies the categories into rssArray starting at index; the array needs room for Count
        /// elements from that index.
        /// </summary>
        public void CopyTo(Category[] rssArray, int index)
        {
            m_rssCategories.CopyTo(rssArray, index);
        }

        void ICollection.CopyTo(System.Array array, int index)
        {
            m_rssCategories.CopyTo(array, index);
        }

        public object SyncRoot
        {
            get { return m_rssCategories.SyncRoot; }
        }

        #endregion

        #region IEnumerable Members

        /// <summary>
        /// Because this public method returns the typed enumerator, foreach over the collection
        /// yields Category items without a cast.
        /// </summary>
        public CategoryEnumerator GetEnumerator()
        {
            return new CategoryEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return new CategoryEnumerator(this);
        }

        #endregion
    }
}
