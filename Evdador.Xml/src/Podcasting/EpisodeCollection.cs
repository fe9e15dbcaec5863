/*
 * Holds an ordered list of episodes and moves it between three forms: an in-memory list
 * implementing IList<Episode>, an XML episodes element, and RSS feed items. Save wraps each
 * episode's own XML output in one episodes element. Load walks the reader until that element's end
 * tag and lets each Episode consume its own episode element. Save(Feed) hands the episodes to the
 * feed in reverse list order. The list is the only state, and the explicit interface members
 * forward to the public ones so both call paths behave the same.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Evdador.Xml.Rss;

namespace Evdador.Xml.Podcasting
{
    public class EpisodeCollection : IList<Episode>, IPodcastingItem, IFeed
    {
        /// <summary>
        /// Backing store. Insertion order is kept and is the order used for XML output, while the
        /// feed receives it reversed. Duplicates and null entries are not rejected by Add or
        /// Insert.
        /// </summary>
        private List<Episode> m_collection = new List<Episode>();

        public void	Add( Episode item )
        {
            m_collection.Add( item );
        }
			
        public void	Clear()
        {
            m_collection.Clear();
        }
			
        public bool	Contains( Episode item )
        {
            return m_collection.Contains( item );
        }
			
        public void	CopyTo( Episode[] array )
        {
            CopyTo( array, 0 );
        }
			
        public void	CopyTo( Episode[] array, int arrayIndex )
        {
            m_collection.CopyTo( array, arrayIndex );
        }
			
        public int	Count
        {
            get
            {
                return m_collection.Count;
            }
        }
					
        /// <summary>
        /// Bounds-checked lookup. Any index below zero, or at or past Count, yields null instead of
        /// the ArgumentOutOfRangeException the indexer would raise.
        /// </summary>
        public Episode	GetEpisode( int index )
        {
            if( ( index >= 0 ) && ( index < m_collection.Count ) )
            {
                return m_collection[ index ];
            }
            return null;
        }
			
        public bool	IsReadOnly
        {
            get
            {
                return false;
            }

        }

        public bool	Remove( Episode item )
        {
            return m_collection.Remove( item );
        }
			
        /// <summary>
        /// Returns the concrete enumerator type. The generic and non-generic GetEnumerator
        /// implementations below both hand out this same enumerator type.
        /// </summary>
        public EpisodeCollectionEnumerator	GetEnumerator()
        {
            return new EpisodeCollectionEnumerator( this );
        }

        public int	IndexOf( Episode item )
        {
            return IndexOf( item, 0, m_collection.Count );
        }
			
        /// <summary>
        /// Searches from index to the end, because the count is Count minus index. With five
        /// episodes and index 2, positions 2, 3 and 4 are examined. An index outside 0..Count
        /// surfaces as an exception from List.IndexOf.
        /// </summary>
        public int	IndexOf( Episode item, int index )
        {
            return IndexOf( item, index, m_collection.Count - index );
        }
			
        public int	IndexOf( Episode item, int index, int count )
        {
            return m_collection.IndexOf( item, index, count );
        }
			
        public void	Insert( int index, Episode item )
        {
            m_collection.Insert( index, item );
        }
			
        public void	RemoveAt( int index )
        {
            m_collection.RemoveAt( index );
        }
			
        public Episode	this[ int index ]
        {
        	get
            {
        		return m_collection[ index ];
        	}
        	set
            {
        		m_collection[ index ] = value;
        	}

        }
        #region IList<Episode> Members

        int IList<Episode>.IndexOf( Episode item )
        {
            return IndexOf( item );
        }

        void IList<Episode>.Insert( int index, Episode item )
        {
            Insert( index, item );
        }

        void IList<Episode>.RemoveAt( int index )
        {
            RemoveAt( index );
        }

        Episode IList<Episode>.this[ int index ]
        {
            get
            {
                return this[ index ];
            }
            set
            {
                this[ index ] = value;
            }
        }

        #endregion

        #region ICollection<Episode> Members

        void ICollection<Episode>.Add( Episode item )
        {
            Add( item );
        }

        void ICollection<Episode>.Clear()
        {
            Clear();
        }

        bool ICollection<Episode>.Contains( Episode item )
        {
            return Contains( item );
        }

        void ICollection<Episode>.CopyTo( Episode[] array, int arrayIndex )
        {
            CopyTo( array, arrayIndex );
        }

        int ICollection<Episode>.Count
        {
            get
            {
                return Count;
            }
        }

        bool ICollection<Episode>.IsReadOnly
        {
            get
            {
                return IsReadOnly;
            }
        }

        bool ICollection<Episode>.Remove( Episode item )
        {
            return Remove( item );
        }

        #endregion

        #region IEnumerable<Episode> Members

        IEnumerator<Episode> IEnumerable<Episode>.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IPodcastingItem Members

        private const string EpisodesElement = "episodes";
        private const string EpisodeElement	= "episode";

        /// <summary>
        /// Writes every episode inside one episodes element in list order. A null writer raises
        /// NullReferenceException before anything is written.
        /// </summary>
        public void Save( XmlTextWriter xmlTextWriter )
        {
            if( xmlTextWriter == null )
            {
                throw ( new NullReferenceException() );
            }

            xmlTextWriter.WriteStartElement( EpisodesElement );

            foreach( Episode episode in m_collection )
            {
                episode.Save( xmlTextWriter );
            }

            xmlTextWriter.WriteEndElement();
        }

        /// <summary>
        /// The do-while examines the current node before the first Read, so the reader is expected
        /// to sit on the episodes start element. Each episode element is given to a new Episode,
        /// which reads through to its own end tag. The loop returns when it meets the episodes end
        /// tag. Loaded episodes are appended to whatever the collection already holds.
        /// </summary>
        public void Load( XmlTextReader xmlTextReader )
        {
            if( xmlTextReader == null )
            {
                throw ( new NullReferenceException() );
            }

            do
            {
                // Whitespace nodes are skipped, and any element name not matched below is passed
                // over.
                if( xmlTextReader.NodeType != XmlNodeType.Whitespace )
                {
                    switch( xmlTextReader.Name )
                    {
                        case EpisodesElement:
                        {
                            // The start tag carries the same name, and only the end tag, or a
                            // self-closing element with no episodes, finishes loading.
                            if( !xmlTextReader.IsStartElement() || xmlTextReader.IsEmptyElement )
                            {
                                return;
                            }
                            break;
                        }

                        case EpisodeElement:
                        {
                            Episode episode = new Episode();
                            episode.Load( xmlTextReader );
                            this.Add( episode );
                            break;
                        }
                    }
                }
            }
            while( xmlTextReader.Read() );
        }
        #endregion

        #region IFeed Members

        /// <summary>
        /// The copy is reversed, not the collection itself, so list order is unchanged. With
        /// episodes A, B and C, the feed is offered C, then B, then A. Each Episode decides for
        /// itself whether it becomes an item.
        /// </summary>
        public void Save(Feed feed)
        {
            // List needs to be reversed, so when the episodes are added to the feed they get added to the top of the RSS file.
            List<Episode> reversedList = new List<Episode>( m_collection );
            reversedList.Reverse();

            foreach ( Episode episode in reversedList )
            {
                episode.Save( feed );
            }
        }

        #endregion
    }
}
