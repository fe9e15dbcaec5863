/*
 * Keeps an ordered List of Chapter objects behind IList<Chapter> and serialises them as a chapters
 * element with one child per chapter. The public members forward to the List, and the explicit
 * interface members forward to the public ones, so both routes behave alike. Save writes each
 * chapter in order through Chapter.Save. Load appends chapters read by Chapter.Load until the
 * closing chapters tag. ChapterContainsLoadedSoundFiles looks into each chapter's Media.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using Evdador.Xml;
using Evdador.Xml.Rss;

namespace Evdador.Xml.Podcasting
{
    public class ChapterCollection : IList<Chapter>, IPodcastingItem
    {
        #region Constants
        /// <summary>
        /// Save writes these names and Load matches them, so changing either stops files written
        /// with the old names from loading.
        /// </summary>
        const string ChaptersElement = "chapters";
        const string ChapterElement = "chapter";
        #endregion

        #region Init
        public ChapterCollection()
        {
        }


        public void Add(Chapter item)
        {
            m_collection.Add( item );
        }


        public void Clear()
        {
            m_collection.Clear();
        }


        public bool Contains(Chapter item)
        {
            return m_collection.Contains( item );
        }


        public void CopyTo(Chapter[] array)
        {
            this.CopyTo(array, 0);
        }


        /// <summary>
        /// Throws ArgumentException when the array lacks room for Count items from arrayIndex
        /// onward.
        /// </summary>
        public void CopyTo(Chapter[] array, int arrayIndex)
        {
            m_collection.CopyTo( array, arrayIndex );
        }


        public int Count
        {
            get
            {
                return m_collection.Count;
            }
        }


        /// <summary>
        /// Always false, since the List behind it can always be changed.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }


        public bool Remove(Chapter item)
        {
            return m_collection.Remove( item );
        }


        /// <summary>
        /// Returns the concrete enumerator type, which foreach uses directly. Both interface
        /// GetEnumerator methods return the same type.
        /// </summary>
        public ChapterCollectionEnumerator GetEnumerator()
        {
            return new ChapterCollectionEnumerator( this );
        }


        public int IndexOf(Chapter item)
        {
            return this.IndexOf(item, 0);
        }


        /// <summary>
        /// Searches from index to the end, comparing chapters with Equals. An index greater than
        /// Count throws ArgumentOutOfRangeException.
        /// </summary>
        public int IndexOf(Chapter item, int index)
        {
            return m_collection.IndexOf( item, index );
        }


        public int IndexOf(Chapter item, int index, int count)
        {
            return m_collection.IndexOf( item, index, count );
        }


        /// <summary>
        /// index may equal Count to append; anything larger throws ArgumentOutOfRangeException.
        /// </summary>
        public void Insert(int index, Chapter item)
        {
            m_collection.Insert( index, item );
        }


        public void RemoveAt(int index)
        {
            m_collection.RemoveAt( index );
        }


        public Chapter this[int index]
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
        /// Chapters with no Media are skipped. The first chapter whose Media reports loaded sound
        /// files ends the search with true, and an empty collection gives false.
        /// </summary>
        public bool ChapterContainsLoadedSoundFiles()
        {
            foreach (Chapter chapter in m_collection)
            {
                if (chapter.Media != null)
                {
                    if (chapter.Media.ContainsLoadedSoundFiles())
                    {
                        return true;
                    }
                }
            }

            return false;
        }


        int IList<Chapter>.IndexOf(Chapter item)
        {
 	        return this.IndexOf( item );
        }


        void IList<Chapter>.Insert(int index, Chapter item)
        {
 	        this.Insert( index, item );
        }


        void IList<Chapter>.RemoveAt(int index)
        {
 	        this.RemoveAt( index );
        }


        Chapter IList<Chapter>.this[int index]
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


        void ICollection<Chapter>.Add(Chapter item)
        {
	        this.Add(item);
        }


        void ICollection<Chapter>.Clear()
        {
	        this.Clear ();
        }


        bool ICollection<Chapter>.Contains(Chapter item)
        {
	        return this.Contains (item);
        }


        void ICollection<Chapter>.CopyTo(Chapter[] array, int arrayIndex)
        {
	        this.CopyTo (array, arrayIndex);
        }


        int ICollection<Chapter>.Count
        {
	        get
            {
                return this.Count;
            }
        }


        bool ICollection<Chapter>.IsReadOnly
        {
	        get
            {
                return this.IsReadOnly;
            }
        }


        bool ICollection<Chapter>.Remove(Chapter item)
        {
	        return this.Remove (item);
        }


        IEnumerator<Chapter> IEnumerable<Chapter>.GetEnumerator()
        {
	        return this.GetEnumerator();
        }


        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
	        return this.GetEnumerator();
        }
        #endregion


        #region Save

        /// <summary>
        ///
        /// Handle the serialisation of these items
        /// </summary>
        public void Save(XmlTextWriter xmlTextWriter)
        {
            // A null writer is rejected up front. An empty collection still writes an empty
            // chapters element.
            if (xmlTextWriter == null)
            {
                throw new NullReferenceException();
            }

            // Create the chapters element
            xmlTextWriter.WriteStartElement( ChaptersElement );

            // Serialise all this collections items
            foreach( Chapter chapter in m_collection )
            {
                chapter.Save( xmlTextWriter );
            }

            // Close off the chapters element
            xmlTextWriter.WriteEndElement();
        }


        /// <summary>
        ///
        /// Handle the deserialisation of these items
        /// </summary>
        public void Load(XmlTextReader xmlTextReader )
        {
            if (xmlTextReader == null)
            {
                throw new NullReferenceException();
            }

            // A self-closing chapters element holds no chapters and has no closing tag to wait for.
            if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == ChaptersElement && xmlTextReader.IsEmptyElement)
            {
                return;
            }

            // Read runs before each check, so the node the reader is on at the call is skipped.
            // Being on the chapters start tag or just before it both work. Chapters are appended
            // to those already held.
            while (xmlTextReader.Read() == true)
            {
                // We're only interested in elements, so skip any whitespace
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace )
                {
                    Chapter chapter;

                    // Names are matched whatever the node type, so the closing chapters tag is
                    // told apart from the opening one only by IsStartElement.
                    switch (xmlTextReader.Name)
                    {
                        case ChaptersElement:
                            // Is this the start element? Then carry on
                            // reading the chapters
                            if (xmlTextReader.IsStartElement() == true && xmlTextReader.IsEmptyElement == false)
                                continue;

                            // We found the closing element so drop out of
                            // the while loop
                            return;

                        case ChapterElement:
                            chapter = new Chapter();
                            // Chapter.Load reads from the current chapter element, then the loop
                            // resumes with the next Read.
                            chapter.Load( xmlTextReader );
                            Add( chapter );
                            break;

                        // Other names, such as those of nested elements Chapter.Load left unread,
                        // are passed over.
                        default:
                            break;
                    }
                }
            }
        }
        #endregion

        #region Private members
        List<Chapter>   m_collection = new List<Chapter>();
        #endregion
    }
}
