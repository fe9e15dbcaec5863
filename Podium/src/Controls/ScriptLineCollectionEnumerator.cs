/*
 * Walks a ScriptLineCollection by index, starting before the first line. It reads the collection
 * live, which ScriptLineOf relies on for its scans.
 */
using System.Collections;

namespace Evdador.Podium.Controls
{
	internal class ScriptLineCollectionEnumerator : IEnumerator
	{
		#region class members

		int m_position;
		ScriptLineCollection m_collection;

		#endregion

		public ScriptLineCollectionEnumerator(ScriptLineCollection collection)
		{
			m_position = -1;
			m_collection = collection;
		}

		public ScriptLine Current 
		{
			get 
			{
				return m_collection[m_position];
			}
		}

		public bool MoveNext() 
		{
			// Count is read on every call, so lines added during a walk are visited. Current is
			// valid only after MoveNext has returned true.
			if (m_position < m_collection.Count-1) 
			{
				++m_position;
				return true;
			}
		
			return false;
		}

		public void Reset() 
		{
			m_position = -1;
		}

		object IEnumerator.Current 
		{
			get { return Current; }
		}

		bool IEnumerator.MoveNext() 
		{
			return MoveNext();
		}

		void IEnumerator.Reset() 
		{
			Reset();
		}
	}
}
