/*
 * Steps through a PodcastCollection by position, reading the live collection on each access rather
 * than a snapshot, so items added or removed during a loop are seen instead of raising an error.
 * The position starts at -1. MoveNext advances it while an item remains, and Current indexes the
 * collection at that position.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Xml.Podcasting {
	public class PodcastCollectionEnumerator : System.Collections.Generic.IEnumerator<Podcast> {
		#region IEnumerator<Podcast> Members

		Podcast System.Collections.Generic.IEnumerator<Podcast>.Current {
			get { return Current; }
		}

		#endregion

		#region IDisposable Members

		void System.IDisposable.Dispose() {
			
		}

		#endregion

		#region IEnumerator Members

		object System.Collections.IEnumerator.Current {
			get { return Current; }
		}

		bool System.Collections.IEnumerator.MoveNext() {
			return MoveNext();
		}

		void System.Collections.IEnumerator.Reset() {
			Reset();
		}

		#endregion

		private int m_position;
		private PodcastCollection m_collection;
		public PodcastCollectionEnumerator(PodcastCollection collection) {
			m_position = -1;
			m_collection = collection;
		}

		public Podcast Current {
			get { return m_collection[m_position]; }
		}
		public bool MoveNext() {
			if (m_position < m_collection.Count - 1) {
				m_position++;
				return true;
			}
			else {
				return false;
			}
		}
		public void Reset() {
			m_position = -1;
		}

	}
}
