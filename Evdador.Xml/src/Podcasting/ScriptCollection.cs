/*
 * A list of Script objects backed by a private List<Script>, with the usual list operations
 * exposed as its own public members. The explicit IList, ICollection and IEnumerable members all
 * forward to those public ones, so behaviour is the same whether it is called through the class or
 * through an interface. Enumeration, however it is declared, yields a ScriptCollectionEnumerator
 * built over this collection. Nulls and duplicates are accepted, as List<T> accepts them, and
 * out-of-range indexes throw from the list.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Xml.Podcasting {
  //********************************************************************************************
  /// <summary>
  /// Indexed script collection class.
  /// </summary>
  //********************************************************************************************
  public class ScriptCollection : IList<Script> {
    public void Add(Script item) {
      m_collection.Add(item);
    }

    public void Clear() {
      m_collection.Clear();
    }

    public bool Contains(Script item) {
      return m_collection.Contains(item);
    }

    /// <summary>
    /// Copies all items from position 0 of array onwards; the array must have room for Count items.
    /// </summary>
    public void CopyTo(Script[] array) {
      CopyTo(array, 0);
    }

    public void CopyTo(Script[] array, int arrayIndex) {
      m_collection.CopyTo(array, arrayIndex);
    }

    public int Count {
      get { return m_collection.Count; }
    }

    /// <summary>
    /// Always false; nothing in the collection blocks changes.
    /// </summary>
    public bool IsReadOnly {
      get { return false; }
    }

    public bool Remove(Script item) {
      return m_collection.Remove(item);
    }

    /// <summary>
    /// Returns a new enumerator on each call. Because it is typed as the concrete class, foreach
    /// over the class uses it directly, while the interface members return the same kind of object.
    /// </summary>
    public ScriptCollectionEnumerator GetEnumerator() {
      return new ScriptCollectionEnumerator(this);
    }

    public int IndexOf(Script item) {
      return IndexOf(item, 0, Count);
    }

    /// <summary>
    /// Searches from index to the end: with Count 5 and index 2, the count is 3, covering positions
    /// 2 to 4. An index equal to Count gives a count of 0 and returns -1. An index past Count gives
    /// a negative count, and List throws.
    /// </summary>
    public int IndexOf(Script item, int index) {
      return IndexOf(item, index, Count - index);
    }

    public int IndexOf(Script item, int index, int count) {
      return m_collection.IndexOf(item, index, count);
    }

    public void Insert(int index, Script item) {
      m_collection.Insert(index, item);
    }

    public void RemoveAt(int index) {
      m_collection.RemoveAt(index);
    }

    public Script this[int index] {
      get {
        return m_collection[index];
      }
      set {
        m_collection[index] = value;
      }
    }

    #region IList<Script> Members

    int IList<Script>.IndexOf(Script item) {
      return IndexOf(item);
    }

    void IList<Script>.Insert(int index, Script item) {
      Insert(index, item);
    }

    void IList<Script>.RemoveAt(int index) {
      RemoveAt(index);
    }

    Script IList<Script>.this[int index] {
      get {
        return this[index];
      }
      set {
        this[index] = value;
      }
    }

    #endregion

    #region ICollection<Script> Members

    void ICollection<Script>.Add(Script item) {
      Add(item);
    }

    void ICollection<Script>.Clear() {
      Clear();
    }

    bool ICollection<Script>.Contains(Script item) {
      return Contains(item);
    }

    void ICollection<Script>.CopyTo(Script[] array, int arrayIndex) {
      CopyTo(array, arrayIndex);
    }

    int ICollection<Script>.Count {
      get { return Count; }
    }

    bool ICollection<Script>.IsReadOnly {
      get { return IsReadOnly; }
    }

    bool ICollection<Script>.Remove(Script item) {
      return Remove(item);
    }

    #endregion

    #region IEnumerable<Script> Members

    IEnumerator<Script> IEnumerable<Script>.GetEnumerator() {
      return GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
      return GetEnumerator();
    }

    #endregion

    #region Data Members
    private List<Script> m_collection = new List<Script>();
    #endregion
  }
}
