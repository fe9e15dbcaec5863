/*
 * Keeps RSS categories in an ArrayList and exposes them through IList, with typed Category members
 * for callers and explicit object members for the non-generic interface. Every operation forwards
 * straight to the list.
 */
using System;
using System.Collections;

namespace Evdador.Xml.Rss
{
    public class CategoryCollection : IList
    {
        #region Fields (1) 

        private ArrayList m_rssCategories = new ArrayList(); 

        #endregion Fields 

        #region Constructors (1) 

        public CategoryCollection()
        {

        } 

        #endregion Constructors 

        #region Properties (2) 

        public bool IsReadOnly
        {
            get { return m_rssCategories.IsReadOnly; }
        }

        /// <summary>
        /// The getter casts the stored object to Category, so an object that is not a Category,
        /// added through the IList members, makes this read throw InvalidCastException.
        /// </summary>
        public Category this[int index]
        {
            get { return (Category)m_rssCategories[index]; }
            set { m_rssCategories[index] = value; }
        }

        #endregion Properties 

        #region Methods (16) 

        #region IList Members


        object IList.this[int index]
        {
            get { return m_rssCategories[index]; }
            set { m_rssCategories[index] = value; }
        }

        public void RemoveAt(int index)
        {
            m_rssCategories.RemoveAt(index);
        }

        /// <summary>
        /// An index equal to Count appends; a larger or negative index makes the ArrayList throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Insert(int index, Category value)
        {
            m_rssCategories.Insert(index, value);
        }

        void IList.Insert(int index, object value)
        {
            m_rssCategories.Insert(index, value);
        }

        /// <summary>
        /// Removes only the first entry equal to value and does nothing if none matches.
        /// </summary>
        public void Remove(Category value)
        {
            m_rssCategories.Remove(value);
        }

        void IList.Remove(object value)
        {
            m_rssCategories.Remove(value);
        }

        public bool Contains(object value)
        {
            return m_rssCategories.Contains(value);
        }

        bool IList.Contains(object value)
        {
            return m_rssCategories.Contains(value);
        }

        public void Clear()
        {
            m_rssCategories.Clear();
        }

        /// <summary>
        /// Returns -1 when value is absent, otherwise the first matching index.
        /// </summary>
        public int IndexOf(Category value)
        {
            return m_rssCategories.IndexOf(value);
        }

        int IList.IndexOf(object value)
        {
            return m_rssCategories.IndexOf(value);
        }

        /// <summary>
        /// Returns the index the new entry took, which is the old Count, so adding a third category
        /// returns 2. Duplicates and null are accepted.
        /// </summary>
        public int Add(Category value)
        {
            return m_rssCategories.Add(value);
        }

        int IList.Add(object value)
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

        public void CopyTo(Category[] rssArray, int index)
        {
            m_rssCategories.CopyTo(rssArray, index);
        }

        void ICollection.CopyTo(Array array, int index)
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
        /// Each call returns a new CategoryEnumerator over this collection; the non-generic
        /// GetEnumerator below hands out the same kind.
        /// </summary>
        public CategoryEnumerator GetEnumerator()
        {
            return new CategoryEnumerator(this);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion        

        #endregion Methods 
    }
} 
