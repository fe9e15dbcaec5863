/*
 * Holds a script as a list of actors, a list of spoken lines and one font size for all the text,
 * and turns it into XML and reads it back. Save writes all actors first and then the paragraphs.
 * Each paragraph stores its speaker as that actor's position in the actor list. Load walks a
 * reader node by node, rebuilds both lists in document order and turns each stored position back
 * into the actor object. Because speakers are linked by position, the order of the actors in the
 * XML is what ties paragraphs to speakers. The nested collection and enumerator types are thin
 * typed wrappers over List.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Evdador.Xml.Podcasting {
	public class Script : IPodcastingItem {
		/// <summary>
		/// Save and Load both use these names. fontSize and actorIndex become attributes and the
		/// rest become elements, so renaming one here changes the format on both sides at once.
		/// </summary>
		private const string ScriptElement = "script";
		private const string ActorsElement = "actors";
		private const string ActorElement = "actor";
		private const string NameElement = "name";
		private const string ParagraphsElement = "paragraphs";
		private const string ParagraphElement = "paragraph";
		private const string FontSizeElement = "fontSize";
		private const string ActorIndexElement = "actorIndex";

		/// <summary>
		/// One size for the whole script. Save writes it as an attribute of the paragraphs element,
		/// and Load reads it back from there.
		/// </summary>
		private float m_fontSize;
		public float FontSize {
			get { return m_fontSize; }
			set { m_fontSize = value; }
		}

		#region ScriptLineCollection class and associated Enumerator class
		/// <summary>
		/// Walks a ScriptLineCollection by index against the live collection, with no copy and no
		/// change check. Lines added or removed during a foreach are therefore seen rather than
		/// rejected.
		/// </summary>
		public class ScriptLineCollectionEnumerator : System.Collections.Generic.IEnumerator<Script.ScriptLine> {
			#region IEnumerator<ScriptLine> Members

			Script.ScriptLine System.Collections.Generic.IEnumerator<Script.ScriptLine>.Current {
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

			/// <summary>
			/// Starts one before the first line. Current is only valid after MoveNext has returned
			/// true, because index -1 makes the list indexer throw.
			/// </summary>
			private int m_position;
			private ScriptLineCollection m_collection;
			public ScriptLineCollectionEnumerator(ScriptLineCollection collection) {
				m_position = -1;
				m_collection = collection;
			}

			public ScriptLine Current {
				get { return m_collection[m_position]; }
			}
			/// <summary>
			/// With Count 3 the position goes -1, 0, 1, 2, and the fourth call returns false and
			/// leaves it at 2. With an empty collection Count - 1 is -1, so the first call already
			/// returns false.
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
		/// <summary>
		/// Typed list of lines backed by a private List. The explicit interface members only
		/// forward to the public ones, so callers get the same behaviour through IList or the
		/// concrete type. foreach on the concrete type uses the index-based enumerator above.
		/// </summary>
		public class ScriptLineCollection : System.Collections.Generic.IList<Script.ScriptLine> {
			#region IList<ScriptLine> Members

			int System.Collections.Generic.IList<Script.ScriptLine>.IndexOf(Script.ScriptLine item) {
				return IndexOf(item);
			}

			void System.Collections.Generic.IList<Script.ScriptLine>.Insert(int index, Script.ScriptLine item) {
				Insert(index, item);
			}

			void System.Collections.Generic.IList<Script.ScriptLine>.RemoveAt(int index) {
				RemoveAt(index);
			}

			Script.ScriptLine System.Collections.Generic.IList<Script.ScriptLine>.this[int index] {
				get {
					return this[index];
				}
				set {
					this[index] = value;
				}
			}

			#endregion

			#region ICollection<ScriptLine> Members

			void System.Collections.Generic.ICollection<Script.ScriptLine>.Add(Script.ScriptLine item) {
				Add(item);
			}

			void System.Collections.Generic.ICollection<Script.ScriptLine>.Clear() {
				Clear();
			}

			bool System.Collections.Generic.ICollection<Script.ScriptLine>.Contains(Script.ScriptLine item) {
				return Contains(item);
			}

			void System.Collections.Generic.ICollection<Script.ScriptLine>.CopyTo(Script.ScriptLine[] array, int arrayIndex) {
				CopyTo(array, arrayIndex);
			}

			int System.Collections.Generic.ICollection<Script.ScriptLine>.Count {
				get { return Count; }
			}

			bool System.Collections.Generic.ICollection<Script.ScriptLine>.IsReadOnly {
				get { return IsReadOnly; }
			}

			bool System.Collections.Generic.ICollection<Script.ScriptLine>.Remove(Script.ScriptLine item) {
				return Remove(item);
			}

			#endregion

			#region IEnumerable<ScriptLine> Members

			System.Collections.Generic.IEnumerator<Script.ScriptLine> System.Collections.Generic.IEnumerable<Script.ScriptLine>.GetEnumerator() {
				return GetEnumerator();
			}

			#endregion

			#region IEnumerable Members

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}

			#endregion

			private List<Script.ScriptLine> m_lines = new List<Script.ScriptLine>();
			public void Add(ScriptLine item) {
				m_lines.Add(item);
			}
			public void Clear() {
				m_lines.Clear();
			}
			public bool Contains(ScriptLine item) {
				return m_lines.Contains(item);
			}
			public void CopyTo(ScriptLine[] array) {
				CopyTo(array, 0);
			}
			public void CopyTo(ScriptLine[] array, int arrayIndex) {
				m_lines.CopyTo(array, arrayIndex);
			}
			public int Count {
				get { return m_lines.Count; }
			}
			public ScriptLineCollectionEnumerator GetEnumerator() {
				return new ScriptLineCollectionEnumerator(this);
			}
			public int IndexOf(ScriptLine item) {
				return IndexOf(item, 0, Count);
			}
			/// <summary>
			/// Searches from index to the end. With Count 5 and index 2 the count is 3, so
			/// positions 2 to 4 are checked.
			/// </summary>
			public int IndexOf(ScriptLine item, int index) {
				return IndexOf(item, index, Count - index);
			}
			public int IndexOf(ScriptLine item, int index, int count) {
				return m_lines.IndexOf(item, index, count);
			}
			public void Insert(int index, ScriptLine item) {
				m_lines.Insert(index, item);
			}
			public bool IsReadOnly {
				get { return false; }
			}
			public bool Remove(ScriptLine item) {
				return m_lines.Remove(item);
			}
			public void RemoveAt(int index) {
				m_lines.RemoveAt(index);
			}
			public ScriptLine this[int index] {
				get {
					return m_lines[index];
				}
				set {
					m_lines[index] = value;
				}
			}

		}
		#endregion
		/// <summary>
		/// One spoken paragraph: its text and the actor who speaks it. The actor is held by
		/// reference, and Save finds its number by looking that reference up in Actors, so it must
		/// be the same instance that is stored there.
		/// </summary>
		public class ScriptLine {
			private string m_text;
			private ScriptActor m_actor;
			public ScriptActor Actor {
				get { return m_actor; }
				set { m_actor = value; }
			}
			public string Text {
				get { return m_text; }
				set { m_text = value; }
			}
			public ScriptLine() {
				
			}
			public ScriptLine(string text, ScriptActor  actor) {
				m_text = text;
				m_actor = actor;
			}
		}

		#region ScriptActorCollection class and associated Enumerator class
		/// <summary>
		/// Same index-based walk as the line enumerator, over actors.
		/// </summary>
		public class ScriptActorCollectionEnumerator : System.Collections.Generic.IEnumerator<Script.ScriptActor> {
			#region IEnumerator<ScriptActor> Members

			Script.ScriptActor System.Collections.Generic.IEnumerator<Script.ScriptActor>.Current {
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
			private ScriptActorCollection m_collection;
			public ScriptActorCollectionEnumerator(ScriptActorCollection collection) {
				m_position = -1;
				m_collection = collection;
			}

			public ScriptActor Current {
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
		/// <summary>
		/// Typed list of actors backed by a private List. Each actor's position in it is the number
		/// that paragraphs refer to when saved and loaded.
		/// </summary>
		public class ScriptActorCollection : System.Collections.Generic.IList<Script.ScriptActor> {
			#region IList<ScriptActor> Members

			int System.Collections.Generic.IList<Script.ScriptActor>.IndexOf(Script.ScriptActor item) {
				throw new Exception("The method or operation is not implemented.");
			}

			void System.Collections.Generic.IList<Script.ScriptActor>.Insert(int index, Script.ScriptActor item) {
				throw new Exception("The method or operation is not implemented.");
			}

			void System.Collections.Generic.IList<Script.ScriptActor>.RemoveAt(int index) {
				throw new Exception("The method or operation is not implemented.");
			}

			Script.ScriptActor System.Collections.Generic.IList<Script.ScriptActor>.this[int index] {
				get {
					throw new Exception("The method or operation is not implemented.");
				}
				set {
					throw new Exception("The method or operation is not implemented.");
				}
			}

			#endregion

			#region ICollection<ScriptActor> Members

			void System.Collections.Generic.ICollection<Script.ScriptActor>.Add(Script.ScriptActor item) {
				throw new Exception("The method or operation is not implemented.");
			}

			void System.Collections.Generic.ICollection<Script.ScriptActor>.Clear() {
				throw new Exception("The method or operation is not implemented.");
			}

			bool System.Collections.Generic.ICollection<Script.ScriptActor>.Contains(Script.ScriptActor item) {
				throw new Exception("The method or operation is not implemented.");
			}

			void System.Collections.Generic.ICollection<Script.ScriptActor>.CopyTo(Script.ScriptActor[] array, int arrayIndex) {
				throw new Exception("The method or operation is not implemented.");
			}

			int System.Collections.Generic.ICollection<Script.ScriptActor>.Count {
				get { throw new Exception("The method or operation is not implemented."); }
			}

			bool System.Collections.Generic.ICollection<Script.ScriptActor>.IsReadOnly {
				get { throw new Exception("The method or operation is not implemented."); }
			}

			bool System.Collections.Generic.ICollection<Script.ScriptActor>.Remove(Script.ScriptActor item) {
				throw new Exception("The method or operation is not implemented.");
			}

			#endregion

			#region IEnumerable<ScriptActor> Members

			System.Collections.Generic.IEnumerator<Script.ScriptActor> System.Collections.Generic.IEnumerable<Script.ScriptActor>.GetEnumerator() {
				throw new Exception("The method or operation is not implemented.");
			}

			#endregion

			#region IEnumerable Members

			/// <summary>
			/// Resolves to the public typed GetEnumerator, so non-generic enumeration also walks by
			/// index.
			/// </summary>
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
				return GetEnumerator();
			}

			#endregion

			private List<Script.ScriptActor> m_actors = new List<Script.ScriptActor>();
			public void Add(ScriptActor item) {
				m_actors.Add(item);
			}
			public void Clear() {
				m_actors.Clear();
			}
			public bool Contains(ScriptActor item) {
				return m_actors.Contains(item);
			}
			public void CopyTo(ScriptActor[] array) {
				CopyTo(array, 0);
			}
			public void CopyTo(ScriptActor[] array, int arrayIndex) {
				m_actors.CopyTo(array, arrayIndex);
			}
			public int Count {
				get { return m_actors.Count; }
			}
			public ScriptActorCollectionEnumerator GetEnumerator() {
				return new ScriptActorCollectionEnumerator(this);
			}
			/// <summary>
			/// Starts at 0, and the next overload makes the count Count, so the whole list is
			/// searched. The result is -1 when the actor is absent, which Save writes as actorIndex
			/// -1.
			/// </summary>
			public int IndexOf(ScriptActor item) {
				return IndexOf(item, 0);
			}
			public int IndexOf(ScriptActor item, int index) {
				return IndexOf(item, index, Count - index);
			}
			public int IndexOf(ScriptActor item, int index, int count) {
				return m_actors.IndexOf(item, index, count);
			}
			public void Insert(int index, ScriptActor item) {
				m_actors.Insert(index, item);
			}
			public bool IsReadOnly {
				get { return false; }
			}
			public void Remove(ScriptActor item) {
				m_actors.Remove(item);
			}
			public void RemoveAt(int index) {
				m_actors.RemoveAt(index);
			}
			public ScriptActor this[int index] {
				get {
					return m_actors[index];
				}
				set {
					m_actors[index] = value;
				}
			}

		}
		#endregion
		/// <summary>
		/// A speaker identified only by a name. It defines no equality of its own, so lookups in
		/// Actors match by reference.
		/// </summary>
		public class ScriptActor {
			private string m_name;
			public string Name {
				get { return m_name; }
				set { m_name = value; }
			}

			public ScriptActor() {
				
			}

			public ScriptActor(string name) {
				m_name = name;
			}
		}
		/// <summary>
		/// Both start null. Save enumerates them directly, so both must be set before saving. Load
		/// creates each one the first time it meets its element, and otherwise appends to what is
		/// already there.
		/// </summary>
		private ScriptLineCollection m_lines;
		private ScriptActorCollection m_actors;

		public ScriptLineCollection Lines {
			get { return m_lines; }
			set { m_lines = value; }
		}
		public ScriptActorCollection Actors {
			get { return m_actors; }
			set { m_actors = value; }
		}
		#region IPodcastingItem Members

		/// <summary>
		/// Writes, at the writer's current position, a script element holding an actors element
		/// (one actor element with a name element per actor) followed by a paragraphs element
		/// carrying fontSize and one paragraph element per line, with actorIndex as an attribute
		/// and the text as content.
		/// </summary>
		public void Save(XmlTextWriter xmlTextWriter) {
			// A null writer throws before anything is written.
			if (xmlTextWriter == null) {
				throw new NullReferenceException("xmlTextWriter");
			}
			xmlTextWriter.WriteStartElement(ScriptElement);
			xmlTextWriter.WriteStartElement(ActorsElement);
			foreach (ScriptActor i in Actors) {
				xmlTextWriter.WriteStartElement(ActorElement);
				xmlTextWriter.WriteElementString(NameElement, i.Name);
				xmlTextWriter.WriteEndElement();
			}
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteStartElement(ParagraphsElement);
			// Written with the current culture's number format, which Load's float.Parse also
			// uses, so saving and loading must run under matching cultures for the value to
			// round-trip.
			xmlTextWriter.WriteAttributeString(FontSizeElement, FontSize.ToString());
			foreach (ScriptLine i in Lines) {
				xmlTextWriter.WriteStartElement(ParagraphElement);
				// Position of the speaker in Actors. With actors A and B, a line spoken by B
				// writes actorIndex 1. A line whose actor is null or not in Actors gets -1.
				int actorIndex = Actors.IndexOf(i.Actor);
				xmlTextWriter.WriteAttributeString(ActorIndexElement, actorIndex.ToString());
				xmlTextWriter.WriteString(i.Text);
				xmlTextWriter.WriteEndElement();
			}
			xmlTextWriter.WriteEndElement();
			xmlTextWriter.WriteEndElement();
		}

		/// <summary>
		/// Reads from the reader's current node until the script end tag and adds actors and lines
		/// into the existing collections. Each case keys on the node name only, so start and end
		/// tags with the same name land in the same case.
		/// </summary>
		public void Load(XmlTextReader xmlTextReader) {
			if (xmlTextReader == null) { throw new NullReferenceException(); }
			int actorOffset = Actors == null ? 0 : Actors.Count;
			do {
				if (xmlTextReader.NodeType != XmlNodeType.Whitespace) {
					switch (xmlTextReader.Name) {
						case ScriptElement:
							// The script start tag lets the loop continue. Its end tag ends the
							// load and leaves the reader on that end tag.
							if (xmlTextReader.IsStartElement()) { break; }
							return;
						case ActorsElement:
							// Runs on the actors start tag, so the collection exists before the
							// first name is added. The end tag reaches this case again and changes
							// nothing.
							if (Actors == null) {
								Actors = new ScriptActorCollection();
							}
							break;
						case NameElement:
							// ReadElementContentAsString returns the name's text and moves the
							// reader past its end tag. Actors are appended in document order,
							// which matches the positions Save wrote.
							ScriptActor actor = new ScriptActor(xmlTextReader.ReadElementContentAsString());
							Actors.Add(actor);
							break;
						case ParagraphsElement:
							// fontSize is read only while Lines is still null. A script that
							// already has Lines keeps its FontSize and gets the new lines
							// appended.
							if (Lines == null) {
								while (xmlTextReader.MoveToNextAttribute()) {
									if (xmlTextReader.Name == FontSizeElement) {
										float fontSize = float.Parse(xmlTextReader.Value);
										FontSize = fontSize;
									}
								}
								Lines = new ScriptLineCollection();
							}
							break;
						case ParagraphElement:
							// A missing actorIndex leaves -1, which loads as a line with no actor,
							// the same outcome Save gives an unknown actor. actorIndex 1 with
							// actors A and B gives B.
							int actorIndex = -1;
							while (xmlTextReader.MoveToNextAttribute()) {
								if (xmlTextReader.Name == ActorIndexElement) {
									actorIndex = int.Parse(xmlTextReader.Value);
								}
							}
							ScriptActor paragraphActor = actorIndex >=0 ? Actors[actorOffset + actorIndex] : null;
							ScriptLine scriptLine = new ScriptLine(xmlTextReader.ReadString(), paragraphActor);
							Lines.Add(scriptLine);
							break;
					}
				}
			} while (xmlTextReader.Read());
		}

		#endregion
	}
}
