/*
 * Wraps a private List<Sound> and exposes it through IList<Sound>, with every public member
 * forwarding to the matching List<T> call. The explicit interface members forward to the public
 * ones, so callers holding the collection as IList<Sound> or ICollection<Sound> get the same
 * behaviour. Enumeration goes through SoundCollectionEnumerator, which is built from this
 * instance. foreach uses it directly, and the interface GetEnumerator methods return it as well.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace Evdador.Xml.Podcasting
{
    /// <summary>
    /// Represents a strongly typed list of objects that can be accessed by index. 
    /// Provides methods to search and manipulate lists.
    /// </summary>
    public class SoundCollection : IList<Sound>
    {
        /// <summary>
        /// This is the only storage. It is created once and never replaced, so Clear empties it in
        /// place.
        /// </summary>
        private List<Sound> m_collection = new List<Sound>();

        /// <summary>
        /// Constructor.
        /// </summary>
        public SoundCollection()
        {
        }

        #region IList<Sound> Members

        /// <summary>
        /// Adds an object to the end of the List<T>.
        /// </summary>
        public void Add(Sound item)
        {
            // Nothing is checked before adding, so duplicates are kept.
            m_collection.Add(item);
        }

        /// <summary>
        /// Removes all elements from the List<T>.
        /// </summary>
        public void Clear()
        {
            m_collection.Clear();
        }

        /// <summary>
        /// Determines whether an element is in the List<T>.
        /// </summary>
        public bool Contains(Sound item)
        {
            // Uses the default equality comparer for Sound, as List<T>.Contains does.
            return m_collection.Contains(item);
        }

        /// <summary>
        /// Copies the entire List<T> to a compatible one-dimensional array, 
        /// starting at the beginning of the target array.
        /// </summary>
        public void CopyTo(Sound[] array)
        {
            // Writes the items into the array starting at index 0, so the array needs room for
            // Count items.
            CopyTo(array, 0);
        }

        /// <summary>
        /// Copies the entire List<T> to a compatible one-dimensional array, 
        /// starting at the specified index of the target array.
        /// </summary>
        public void CopyTo(Sound[] array, int arrayIndex)
        {
            m_collection.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Gets the number of elements actually contained in the List<T>.
        /// </summary>
        public int Count
        {
            get { return m_collection.Count; }
        }

        /// <summary>
        /// Gets a value indicating whether the List<T> is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            // Always false, because every mutating member passes straight through to the list.
            get { return false; }
        }

        /// <summary>
        /// Removes the first occurrence of a specific object from the List<T>.
        /// </summary>
        public bool Remove(Sound item)
        {
            // Only the first match is removed, and the method returns false when the item is not
            // present.
            return m_collection.Remove(item);
        }

        /// <summary>
        /// Returns the concrete enumerator type so that foreach over a SoundCollection binds to it;
        /// the explicit interface versions below hand back the same kind of object.
        /// </summary>
        public SoundCollectionEnumerator GetEnumerator()
        {
            return new SoundCollectionEnumerator(this);
        }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index 
        /// of the first occurrence within the range of elements in the List<T> 
        /// that extends from the first element to the last element.
        /// </summary>
        public int IndexOf(Sound item)
        {
            // Searches the whole list, from index 0 with a count equal to Count.
            return IndexOf(item, 0, Count);
        }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index 
        /// of the first occurrence within the range of elements in the List<T> 
        /// that extends from the specified index to the last element.
        /// </summary>
        public int IndexOf(Sound item, int index)
        {
            // The count covers everything from index to the end: with 5 items and index 2, it
            // searches positions 2 to 4. An index above Count makes the count negative, and
            // List<T>.IndexOf then throws ArgumentOutOfRangeException.
            return IndexOf(item, index, Count - index);
        }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index 
        /// of the first occurrence within the range of elements in the List<T> 
        /// that starts at the specified index and contains the specified number of elements.
        /// </summary>
        public int IndexOf(Sound item, int index, int count)
        {
            // Returns -1 when the item is not found within the range. A found position is an index
            // into the whole list, not into the range.
            return m_collection.IndexOf(item, index, count);
        }

        /// <summary>
        /// Inserts an element into the List<T> at the specified index.
        /// </summary>
        public void Insert(int index, Sound item)
        {
            m_collection.Insert(index, item);
        }

        /// <summary>
        /// Removes the element at the specified index of the List<T>.
        /// </summary>
        public void RemoveAt(int index)
        {
            m_collection.RemoveAt(index);
        }

        /// <summary>
        /// Gets or sets the element at the specified index.
        /// </summary>
        public Sound this[int index]
        {
            get
            {
                return m_collection[index];
            }
            set
            {
                m_collection[index] = value;
            }
        }

        /// <summary>
        /// The explicit interface members only forward to the public ones, so changing a public
        /// member also changes what interface callers see.
        /// </summary>
        int IList<Sound>.IndexOf(Sound item)
        {
            return this.IndexOf(item);
        }

        void IList<Sound>.Insert(int index, Sound item)
        {
            this.Insert(index, item);
        }

        void IList<Sound>.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        Sound IList<Sound>.this[int index]
        {
            get
            {
                return this[index];
            }
            set
            {
                this[index] = value;
            }
        }

        void ICollection<Sound>.Add(Sound item)
        {
            this.Add(item);
        }

        void ICollection<Sound>.Clear()
        {
            this.Clear();
        }

        bool ICollection<Sound>.Contains(Sound item)
        {
            return this.Contains(item);
        }

        void ICollection<Sound>.CopyTo(Sound[] array, int arrayIndex)
        {
            this.CopyTo(array, arrayIndex);
        }

        int ICollection<Sound>.Count
        {
            get
            {
                return this.Count;
            }
        }

        bool ICollection<Sound>.IsReadOnly
        {
            get
            {
                return this.IsReadOnly;
            }
        }

        bool ICollection<Sound>.Remove(Sound item)
        {
            return this.Remove(item);
        }

        IEnumerator<Sound> IEnumerable<Sound>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        #endregion
    }
}
