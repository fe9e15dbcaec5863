/*
 * Keeps speakers in insertion order in one private ArrayList, and each typed member forwards
 * straight to it. The explicit IList, ICollection and IEnumerable members call the typed members,
 * so code using either view reads and changes the same entries.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Ordered list of speakers backed by an ArrayList. The object-typed IList members cast with
	/// "as", so a non-ScriptActor value is stored or looked up as null.
	/// </summary>
	internal class ScriptActorCollection: IList
	{
		#region class members

		/// <summary>
		/// Sole storage for the collection; it accepts null and duplicates, and indexes count from
		/// zero.
		/// </summary>
		private ArrayList m_actors = new ArrayList();

		#endregion

		#region ScriptActors Methods

		public int Add(ScriptActor actor)
		{
			// Returns the index ArrayList assigns, which is the count before the add; adding to a
			// three-item list returns 3.
			return m_actors.Add(actor);
		}

		public void Clear()
		{
			m_actors.Clear();
		}

		/// <summary>
		/// ScriptActor does not override Equals, so this matches by reference and not by name or
		/// colour.
		/// </summary>
		public bool Contains(ScriptActor actor)
		{
			return m_actors.Contains(actor);
		}

		/// <summary>
		/// Returns -1 when the actor is absent; with duplicates, it gives the first index.
		/// </summary>
		public int IndexOf(ScriptActor actor)
		{
			return m_actors.IndexOf(actor);
		}

		public void Insert(int index, ScriptActor actor)
		{
			m_actors.Insert(index, actor);
		}

		public bool IsFixedSize
		{
			get
			{
				return m_actors.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return m_actors.IsReadOnly;
			}
		}

		/// <summary>
		/// Removes only the first matching entry and does nothing when there is none.
		/// </summary>
		public void Remove(ScriptActor actor)
		{
			m_actors.Remove(actor);
		}	

		/// <summary>
		/// An index outside 0 to Count-1 makes ArrayList throw ArgumentOutOfRangeException.
		/// </summary>
		public void RemoveAt(int index)
		{
			m_actors.RemoveAt(index);
		}	

		public ScriptActor this[int index]
		{
			get
			{
				// Returns null for any stored entry that is not a ScriptActor.
				return m_actors[index] as ScriptActor;
			}
			set
			{
				m_actors[index] = value;
			}
		}

		public void CopyTo(ScriptActor[] array, int index)
		{
			m_actors.CopyTo(array, index);
		}

		public int Count
		{
			get { return m_actors.Count; }
		}

		public bool IsSynchronised
		{
			get { return m_actors.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return m_actors.SyncRoot; }
		}

		/// <summary>
		/// A foreach over this type binds to this method instead of the object-typed interface
		/// method.
		/// </summary>
		public ScriptActorCollectionEnumerator GetEnumerator() 
		{
			return new ScriptActorCollectionEnumerator(this);
		}

		#endregion

		#region IList interface

		int IList.Add(object value) 
		{
			return Add(value as ScriptActor);
		}

		void IList.Clear() 
		{
			Clear();
		}

		bool IList.Contains(object value) 
		{
			return Contains(value as ScriptActor);
		}

		int IList.IndexOf(object value) 
		{
			return IndexOf(value as ScriptActor);
		}
		
		void IList.Insert(int index, object value) 
		{
			Insert(index, value as ScriptActor);
		}

		bool IList.IsFixedSize 
		{
			get { return IsFixedSize; }
		}

		bool IList.IsReadOnly 
		{
			get { return IsReadOnly; }
		}

		void IList.Remove(object value) 
		{
			Remove(value as ScriptActor);
		}

		void IList.RemoveAt(int index) 
		{
			RemoveAt(index);
		}

		object IList.this[int index] 
		{
			get { return this[index]; }
			set { this[index] = value as ScriptActor; }
		}
		#endregion

		#region ICollection interface

		void ICollection.CopyTo(Array array, int index)
		{
			// Any array type compatible with the stored entries is accepted.
			m_actors.CopyTo(array, index);
		}

		int ICollection.Count 
		{ 
			get { return Count; }
		}

		bool ICollection.IsSynchronized 
		{ 
			get { return IsSynchronised; }
		}

		object ICollection.SyncRoot 
		{ 
			get { return SyncRoot; }
		}
		#endregion

		#region IEnumerable interface

		IEnumerator IEnumerable.GetEnumerator() 
		{
			return GetEnumerator();
		}

		#endregion

	}
}
