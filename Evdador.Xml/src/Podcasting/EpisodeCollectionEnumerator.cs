/*
 * Walks an EpisodeCollection by index, reading the live collection at each step instead of a copy.
 * The position starts at -1, so Current is only valid after MoveNext has returned true. MoveNext
 * stops once the position reaches Count - 1, and Reset puts it back to -1 for another pass.
 */
using System;
using System.Collections.Generic;

namespace Evdador.Xml.Podcasting {
	public class EpisodeCollectionEnumerator : System.Collections.Generic.IEnumerator<Episode> {
		#region IEnumerator<Episode> Members

		Episode System.Collections.Generic.IEnumerator<Episode>.Current {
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
		private EpisodeCollection m_collection;
		public EpisodeCollectionEnumerator(EpisodeCollection collection) {
			m_position = -1;
			m_collection = collection;
		}

		public Episode Current {
			get { return m_collection[m_position]; }
		}
		/// <summary>
		/// With 2 episodes the position goes -1, 0, 1, and the third call returns false. With none,
		/// the first call returns false.
		/// </summary>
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
