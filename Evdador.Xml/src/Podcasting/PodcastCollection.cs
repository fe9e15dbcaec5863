/*
 * Keeps Podcast items in a private List and exposes them as an IList. The explicit interface
 * members only forward to the public ones, so callers get the same behaviour through IList or the
 * concrete type. foreach on the concrete type binds to the public GetEnumerator and walks the list
 * by index through PodcastCollectionEnumerator.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Xml.Podcasting {
	public class PodcastCollection : System.Collections.Generic.IList<Podcast> {
		#region IList<Podcast> Members

		int System.Collections.Generic.IList<Podcast>.IndexOf(Podcast item) {
			return IndexOf(item);
		}

		void System.Collections.Generic.IList<Podcast>.Insert(int index, Podcast item) {
			Insert(index, item);
		}

		void System.Collections.Generic.IList<Podcast>.RemoveAt(int index) {
			RemoveAt(index);
		}

		Podcast System.Collections.Generic.IList<Podcast>.this[int index] {
			get {
				return this[index];
			}
			set {
				this[index] = value;
			}
		}

		#endregion

		#region ICollection<Podcast> Members

		void System.Collections.Generic.ICollection<Podcast>.Add(Podcast item) {
			Add(item);
		}

		void System.Collections.Generic.ICollection<Podcast>.Clear() {
			Clear();
		}

		bool System.Collections.Generic.ICollection<Podcast>.Contains(Podcast item) {
			return Contains(item);
		}

		void System.Collections.Generic.ICollection<Podcast>.CopyTo(Podcast[] array, int arrayIndex) {
			CopyTo(array, arrayIndex);
		}

		int System.Collections.Generic.ICollection<Podcast>.Count {
			get { return Count; }
		}

		bool System.Collections.Generic.ICollection<Podcast>.IsReadOnly {
			get { return IsReadOnly; }
		}

		bool System.Collections.Generic.ICollection<Podcast>.Remove(Podcast item) {
			return Remove(item);
		}

		#endregion

		#region IEnumerable<Podcast> Members

		System.Collections.Generic.IEnumerator<Podcast> System.Collections.Generic.IEnumerable<Podcast>.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

		private List<Podcast> m_collection = new List<Podcast>();

		public void Add(Podcast item) {
			m_collection.Add(item);
		}
		public void Clear() {
			m_collection.Clear();
		}
		public bool Contains(Podcast item) {
			return m_collection.Contains(item);
		}
		public void CopyTo(Podcast[] array) {
			CopyTo(array, 0);
		}
		public void CopyTo(Podcast[] array, int arrayIndex) {
			m_collection.CopyTo(array, arrayIndex);
		}
		public int Count {
			get { return m_collection.Count; }
		}
		/// <summary>
		/// Each call returns a new enumerator placed before the first item, so nested or repeated
		/// loops do not share a position.
		/// </summary>
		public PodcastCollectionEnumerator GetEnumerator() {
			return new PodcastCollectionEnumerator(this);
		}
		/// <summary>
		/// Searches the whole list, with start 0 and count Count, and returns -1 when the item is
		/// absent. Matching follows List's default equality for Podcast.
		/// </summary>
		public int IndexOf(Podcast item) {
			return IndexOf(item, 0, Count);
		}
		/// <summary>
		/// Searches from index to the end. With 5 items and index 2 it checks positions 2, 3 and 4.
		/// </summary>
		public int IndexOf(Podcast item, int index) {
			return IndexOf(item, index, Count - index);
		}
		public int IndexOf(Podcast item, int index, int count) {
			return m_collection.IndexOf(item, index, count);
		}
		public void Insert(int index, Podcast item) {
			m_collection.Insert(index, item);
		}
		/// <summary>
		/// Always false, because every member changes the backing list in place.
		/// </summary>
		public bool IsReadOnly {
			get { return false; }
		}
		public bool Remove(Podcast item) {
			return m_collection.Remove(item);
		}
		public void RemoveAt(int index) {
			m_collection.RemoveAt(index);
		}
		public Podcast this[int index] {
			get {
				return m_collection[index];
			}
			set {
				m_collection[index] = value;
			}
		}

	}
}
