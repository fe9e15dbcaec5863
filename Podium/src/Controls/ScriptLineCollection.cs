/*
 * Keeps the script's lines in order in an ArrayList and wraps it with typed members. The
 * non-generic IList and ICollection members forward to those typed members, converting with "as".
 * Lookups by text box or actor button scan the lines in order. Iteration uses
 * ScriptLineCollectionEnumerator, which indexes this collection live.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
	internal class ScriptLineCollection : IList
	{
		#region class members

		private ArrayList m_lines = new ArrayList();

		#endregion
		
		#region ScriptLineCollection Methods

		public int Add(ScriptLine line)
		{
			return m_lines.Add(line);
		}

		public void Clear()
		{
			m_lines.Clear();
		}

		public bool Contains(ScriptLine line)
		{
			return m_lines.Contains(line);
		}

		public int IndexOf(ScriptLine line)
		{
			return m_lines.IndexOf(line);
		}
		
		/// <summary>
		/// Finds a line by reference equality on its text box, scanning from the first line. The
		/// first match wins, and null is returned when none matches.
		/// </summary>
		public ScriptLine ScriptLineOf(ScriptLineTextBox textBox) 
		{
			ScriptLineCollectionEnumerator enumerator = GetEnumerator();

			while (enumerator.MoveNext())
			{
				if (enumerator.Current.TextBox == textBox)
				{
					return enumerator.Current;
				}
			}

			return null;
		}

		/// <summary>
		/// True as soon as any line has a text box with at least one character. Null lines and
		/// lines without a text box are skipped, so an empty collection gives false.
		/// </summary>
		public bool IsScript()
		{
			foreach(ScriptLine line in this)
			{
				if(line != null)
				{
					if(line.TextBox != null)
					{
						if(line.TextBox.Text.Length > 0)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		public ScriptLine ScriptLineOf(RoundTextButton button) 
		{
			ScriptLineCollectionEnumerator enumerator = GetEnumerator();

			while (enumerator.MoveNext())
			{
				if (enumerator.Current.ActorButton == button)
				{
					return enumerator.Current;
				}
			}

			return null;
		}

		public void Insert(int index, ScriptLine line)
		{
			m_lines.Insert(index, line);
		}

		public bool IsFixedSize
		{
			get
			{
				return m_lines.IsFixedSize;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return m_lines.IsReadOnly;
			}
		}

		public void Remove(ScriptLine line)
		{
			m_lines.Remove(line);
		}	

		public void RemoveAt(int index)
		{
			m_lines.RemoveAt(index);
		}	

		public ScriptLine this[int index]
		{
			get
			{
				// An entry that is not a ScriptLine reads back as null.
				return m_lines[index] as ScriptLine;
			}
			set
			{
				m_lines[index] = value;
			}
		}

		public void CopyTo(ScriptLine[] array, int index)
		{
			m_lines.CopyTo(array, index);
		}

		public int Count
		{
			get { return m_lines.Count; }
		}

		public bool IsSynchronised
		{
			get { return m_lines.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return m_lines.SyncRoot; }
		}

		/// <summary>
		/// Returns the typed enumerator, so foreach over this collection yields ScriptLine without
		/// casts.
		/// </summary>
		public ScriptLineCollectionEnumerator GetEnumerator() 
		{
			return new ScriptLineCollectionEnumerator(this);
		}

		#endregion		// End of ScriptLines Methods

		#region IList interface

		/// <summary>
		/// A value that is not a ScriptLine is converted to null by "as", so null is what gets
		/// added.
		/// </summary>
		int IList.Add(object value) 
		{
			return Add(value as ScriptLine);
		}

		void IList.Clear() 
		{
			Clear();
		}

		bool IList.Contains(object value) 
		{
			return Contains(value as ScriptLine);
		}

		int IList.IndexOf(object value) 
		{
			return IndexOf(value as ScriptLine);
		}
		
		void IList.Insert(int index, object value) 
		{
			Insert(index, value as ScriptLine);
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
			Remove(value as ScriptLine);
		}

		void IList.RemoveAt(int index) 
		{
			RemoveAt(index);
		}

		object IList.this[int index] 
		{
			get { return this[index]; }
			set { this[index] = value as ScriptLine; }
		}
		#endregion

		#region ICollection interface

		void ICollection.CopyTo(Array array, int index)
		{
			CopyTo(array as ScriptLine[], index);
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
