/*
 * Keeps named sections in one ordered ArrayList and exposes it both as a dictionary keyed by
 * section name and as a list indexed by position. Every name-based operation builds a fresh list
 * of names from the sections in order and uses a name's position in it to reach the matching
 * section, so a name's index always equals its section's list index. The explicit interface
 * members cast their object arguments, so a wrong type throws InvalidCastException, and forward to
 * the typed public members. Storage, counting, copying and synchronization properties are
 * delegated to the ArrayList.
 */
using System;
using System.Collections;

namespace Evdador.Configuration {
  public sealed class ConfigurationSectionCollection : IDictionary, IList {
    /// <summary>
    /// The single store for all sections; position here fixes list order and also the order of Keys
    /// and Values.
    /// </summary>
    private ArrayList m_sections = new ArrayList();
    #region IDictionary Implementation
    void IDictionary.Add(object key, object value) {
      Add((string)key, (ConfigurationSettingCollection)value);
    }

    /// <summary>
    /// Wraps the name and settings in a new section and appends it without checking for an existing
    /// name, so a duplicate is appended and name lookups keep finding the earlier one.
    /// </summary>
    public void Add(string key, ConfigurationSettingCollection value) {
      ConfigurationSection section = new ConfigurationSection(key, value);
      Add(section);
    }

    void IDictionary.Clear() {
      Clear();
    }

    public void Clear() {
      m_sections.Clear();
    }

    bool IDictionary.Contains(object key) {
      return Contains((string)key);
    }

    public bool Contains(string key) {
      // Keys is rebuilt on every call, so each name lookup allocates a new list and scans it
      // linearly; the first section whose name equals key wins.
      ArrayList keys = (ArrayList)Keys;
      return (keys.IndexOf(key) != -1);
    }

    IDictionaryEnumerator IDictionary.GetEnumerator() {
      return GetEnumerator();
    }

    public ConfigurationSectionCollectionEnumerator GetEnumerator() {
      return new ConfigurationSectionCollectionEnumerator(this);
    }

    void IDictionary.Remove(object key) {
      Remove((string)key);
    }

    /// <summary>
    /// A name that is not present is ignored without error; only the first section with that name
    /// is removed.
    /// </summary>
    public void Remove(string key) {
      if (key == null) {
        throw new ArgumentNullException();
      }
      ArrayList keys = (ArrayList)Keys;
      int idx = keys.IndexOf(key);
      if (idx != -1) {
        m_sections.RemoveAt(idx);
      }
    }

    public bool IsFixedSize {
      get {
        return m_sections.IsFixedSize;
      }
    }

    public bool IsReadOnly {
      get {
        return m_sections.IsReadOnly;
      }
    }

    object IDictionary.this[object key] {
      get {
        return this[(string)key];
      }
      set {
        this[(string)key] = (ConfigurationSettingCollection)value;
      }
    }

    /// <summary>
    /// The getter returns null for an unknown name rather than throwing.
    /// </summary>
    public ConfigurationSettingCollection this[string key] {
      get {
        if (key == null) {
          throw new ArgumentNullException();
        }
        ArrayList keys = (ArrayList)Keys;
        int idx = keys.IndexOf(key);
        if (idx == -1) {
          return null;
        }
        else {
          ConfigurationSection section = (ConfigurationSection)m_sections[idx];
          return section.Settings;
        }
      }
      // Setting by name can add, replace or remove. Example: with "db" at 0 and "log" at 1,
      // this["log"] = null removes index 1, this["db"] = s puts a new section at index 0 and keeps
      // its position, and this["mail"] = s appends at the end.
      set {
        ArrayList keys = (ArrayList)Keys;
        int idx = keys.IndexOf(key);
        if (idx != -1) {
          if (value != null) {
            m_sections[idx] = new ConfigurationSection(key, value);
          }
          else {
            RemoveAt(idx);
          }
        }
        else {
          if (value != null) {
            ConfigurationSection section = new ConfigurationSection(key, value);
            Add(section);
          }
        }
      }
    }

    ICollection IDictionary.Keys {
      get {
        return Keys;
      }
    }

    /// <summary>
    /// Returns a new snapshot, so changing it does not alter the collection, and later changes to
    /// the collection do not show in it.
    /// </summary>
    public ICollection Keys {
      get {
        ArrayList keys = new ArrayList(m_sections.Count);
        foreach (ConfigurationSection section in m_sections) {
          keys.Add(section.Name);
        }
        return keys;
      }
    }

    ICollection IDictionary.Values {
      get {
        return Values;
      }
    }

    public ICollection Values {
      get {
        ArrayList values = new ArrayList(m_sections.Count);
        foreach (ConfigurationSection section in m_sections) {
          values.Add(section.Settings);
        }
        return values;
      }
    }
    #endregion
    #region IList Members
    bool IList.IsReadOnly {
      get {
        return this.IsReadOnly;
      }
    }

    object IList.this[int index] {
      get {
        return this[index];
      }

      set {
        this[index] = (ConfigurationSection)value;
      }
    }

    /// <summary>
    /// The setter stores the section exactly as given and never checks its name, so it can leave
    /// two sections with the same name.
    /// </summary>
    public ConfigurationSection this[int index] {
      get {
        return (ConfigurationSection) m_sections[index];
      }
      set {
        m_sections[index] = value;
      }
    }

    void IList.RemoveAt(int index) {
      this.RemoveAt(index);
    }

    public void RemoveAt(int index) {
      m_sections.RemoveAt(index);
    }

    void IList.Insert(int index, object value) {
      this.Insert(index, (ConfigurationSection)value);
    }

    public void Insert(int index, ConfigurationSection value) {
      m_sections.Insert(index, value);
    }

    void IList.Remove(object value) {
      this.Remove((ConfigurationSection)value);
    }

    /// <summary>
    /// Matches by section equality, not by name; removal by name goes through Remove(string).
    /// </summary>
    public void Remove(ConfigurationSection value) {
      m_sections.Remove(value);
    }

    bool IList.Contains(object value) {
      return this.Contains((ConfigurationSection)value);
    }

    public bool Contains(ConfigurationSection value) {
      return m_sections.Contains(value);
    }

    void IList.Clear() {
      this.Clear();
    }

    int IList.IndexOf(object value) {
      return this.IndexOf((ConfigurationSection)value);
    }

    public int IndexOf(ConfigurationSection value) {
      return m_sections.IndexOf(value);
    }

    int IList.Add(object value) {
      return this.Add((ConfigurationSection)value);
    }

    /// <summary>
    /// Returns the position the ArrayList assigns to the appended section, which is the count
    /// before the call.
    /// </summary>
    public int Add(ConfigurationSection value) {
      return m_sections.Add(value);
    }

    bool IList.IsFixedSize {
      get {
        return this.IsFixedSize;
      }
    }

    bool ICollection.IsSynchronized {
      get {
        return this.IsSynchronized;
      }
    }

    public bool IsSynchronized {
      get {
        return m_sections.IsSynchronized;
      }
    }

    int ICollection.Count {
      get {
        return this.Count;
      }
    }

    public int Count {
      get {
        return m_sections.Count;
      }
    }

    void ICollection.CopyTo(Array array, int index) {
      this.CopyTo(array, index);
    }

    /// <summary>
    /// Copies the ConfigurationSection objects themselves, in list order, into array starting at
    /// index.
    /// </summary>
    public void CopyTo(Array array, int index) {
      m_sections.CopyTo(array, index);
    }

    object ICollection.SyncRoot {
      get {
        return this.SyncRoot;
      }
    }

    public object SyncRoot {
      get {
        return m_sections.SyncRoot;
      }
    }

    /// <summary>
    /// Non-generic enumeration uses the same collection enumerator as the dictionary view.
    /// </summary>
    IEnumerator IEnumerable.GetEnumerator() {
      return this.GetEnumerator();
    }
    #endregion
  }
}
