/*
 * Represents one podcast episode: text metadata, a cover image, publishing state, the sound
 * enclosure, an ordered chapter collection, and a separate backing chapter addressed as index -1.
 * Save writes one episode element, with the flags as attributes and the rest as child elements.
 * Load reads the same shape back from the reader's current position, attributes first and then
 * children up to the episode end tag. Save(Feed) turns the episode into an RSS item when it is
 * marked for publishing. Edit flags on each chapter's Media drive the republish checks, and the
 * Mark methods reset them.
 */
using System;
using System.Xml;
using Evdador.Xml.Rss;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;

namespace Evdador.Xml.Podcasting
{
    public class Episode : IPodcastingItem, IFeed
    {
        #region Private Fields

        /// <summary>
        /// Never left null, because the setter substitutes an empty collection. The loops below
        /// therefore iterate it without checks.
        /// </summary>
        private ChapterCollection m_chapters = new ChapterCollection();

        private string m_title;
        private string m_author;
        private string m_description;
        /// <summary>
        /// Saved as ticks only while IsPublished is true. Save(Feed) overwrites it with the current
        /// UTC time whenever IsPublished is false.
        /// </summary>
        private DateTime m_publishedDate;

        private bool m_publish = true; // publish should default to true, when we create a new episode.
        /// <summary>
        /// Separate from m_publish. m_publish decides whether Save(Feed) adds an item, while this
        /// flag decides whether the published date is kept and written out.
        /// </summary>
        private bool m_isPublished;

        private string m_soundEnclosureURL;
        /// <summary>
        /// Written as a number but read back with ReadElementContentAsInt, so a saved value has to
        /// fit in an Int32 to load.
        /// </summary>
        private long m_soundEnclosureFilelength;
        private string m_podcastFilename;
        private string m_mp3SavePath;

        private EpisodeStatus m_episodeStatus;
        /// <summary>
        /// Round-trips through the lastchapterselected attribute. It is stored as given and never
        /// checked against ChapterCount.
        /// </summary>
        private int m_lastChapterSelected;

        private Image m_image;

        /// <summary>
        /// Kept outside m_chapters, so ChapterCount, removal by index and the Mark methods leave it
        /// alone. Index -1 addresses it in GetChapter, SetChapter and IndexOf.
        /// </summary>
        private Chapter m_backingChapter;
        #endregion

        #region Properties

        public Chapter BackingChapter
        {
            get
            {
                return m_backingChapter;
            }
            set
            {
                m_backingChapter = value;
            }
        }

        public string	Title
        {
            get
            {
                return m_title;
            }
            set
            {
                m_title = value;
            }
        }

        public string	Author
        {
            get
            {
                return m_author;
            }
            set
            {
                m_author = value;
            }
        }

        public string	Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description		= value;
            }
        }

        public Image	Image
        {
            get
            {
                return m_image;
            }
            set
            {
                m_image = value;
            }
        }

        public int lastChapterSelected
        {
            get
            {
                return (m_lastChapterSelected);
            }
            set
            {
                m_lastChapterSelected = value;
            }
        }

        /// <summary>
        /// The getter is private, so outside code reaches chapters only through the index-based
        /// methods and ChapterCollectionEnumerator. Assigning null installs an empty collection.
        /// </summary>
        public ChapterCollection Chapters
        {
            private get
            {
                if (m_chapters == null)
                {
                    return new ChapterCollection();
                }

                return m_chapters;
            }
            set
            {
                m_chapters = value;

                if (m_chapters == null)
                {
                    m_chapters = new ChapterCollection();
                }
            }
        }

        /// <summary>
        /// The backing chapter is checked with null guards first. Chapters in the collection are
        /// dereferenced directly, so each one must have a Media object. Returns true on the first
        /// edited sound found.
        /// </summary>
        public bool ChaptersSoundEditedSincePublish()
        {
            if ( ( BackingChapter != null ) && ( BackingChapter.Media != null ) && ( BackingChapter.Media.EditedSinceLastPublished == true ) )
            {
                return true;
            }

            foreach (Chapter chapter in this.m_chapters)
            {
                if (chapter.Media.EditedSinceLastPublished == true)
                {
                    return true;
                }
            }
            return false;
        }

        public string PodcastFilename
        {
            get
            {
                return (m_podcastFilename);
            }
            set
            {
                m_podcastFilename = value;
            }
        }

        /// <summary>
        /// Applies the same edit test as ChaptersSoundEditedSincePublish. It yields null whenever
        /// any sound changed since publishing, and otherwise the stored path, which may itself be
        /// null.
        /// </summary>
        public string Mp3SavePathIfValid
        {
            get
            {
                if ( ( BackingChapter != null ) && ( BackingChapter.Media != null ) && ( BackingChapter.Media.EditedSinceLastPublished == true ) )
                {
                    return null;
                }

                foreach (Chapter chapter in m_chapters)
                {
                    if (chapter.Media.EditedSinceLastPublished == true)
                    {
                        return null;
                    }
                }
                return (m_mp3SavePath);
            }
        }

        public string Mp3SavePath
        {
            get
            {
                return (m_mp3SavePath);
            }
            set
            {
                m_mp3SavePath = value;
            }
        }

        public int ChapterCount
        {
            get
            {
                return Chapters.Count;
            }
        }

        public ChapterCollectionEnumerator ChapterCollectionEnumerator
        {
            get
            {
                return Chapters.GetEnumerator();
            }
        }

        public int IndexOf(Chapter chapter)
        {
            // The backing chapter is not part of the chapter collection, it doesn't have an index. return -1.
            if (chapter == BackingChapter)
            {
                return -1;
            }

            return Chapters.IndexOf(chapter);
        }

        /// <summary>
        /// A negative index, including -1, is ignored rather than rejected, so the backing chapter
        /// is removed only through RemoveBackingChapter. An index at or past ChapterCount reaches
        /// RemoveAt on the collection.
        /// </summary>
        public void RemoveChapterAt( int index)
        {
            // These chapter indices are zero based indices in the chapter collection, note that the backing chapter is NOT a real chapter.
            if( index >= 0 )
            {
                Chapters.RemoveAt(index);
            }
        }

        public void RemoveBackingChapter()
        {
            BackingChapter = null;
        }

        public void InsertChapter( int index, Chapter newChapter)
        {
            // These chapter indices are zero based indices in the chapter collection, note that the backing chapter is NOT a real chapter.
            Chapters.Insert(index, newChapter);
        }

        public void AddChapter(Chapter chapter)
        {
            Chapters.Add(chapter);
        }

        /// <summary>
        /// Any index other than -1 goes straight to the collection indexer, which decides what
        /// happens when the index is out of range.
        /// </summary>
        public Chapter GetChapter( int chapterIndex )
        {
            // Index -1 is the backing chapter.
            if (chapterIndex == -1)
            {
                return BackingChapter;
            }

            if (Chapters != null)
            {
                return Chapters[chapterIndex];
            }

            return null;
        }

        /// <summary>
        /// Mirrors GetChapter. An index of -1 replaces the backing chapter, and passing null
        /// removes it. Any other index replaces a collection entry in place.
        /// </summary>
        public void SetChapter( int chapterIndex, Chapter chapter )
        {
            // Index -1 is the backing chapter.
            if (chapterIndex == -1)
            {
                BackingChapter = chapter;
                return;
            }

            Chapters[chapterIndex] = chapter;
        }

        /// <summary>
        /// Only collection chapters are reset. The backing chapter's Media flags are not touched by
        /// this method or the two below it.
        /// </summary>
        public void MarkChaptersSoundNotEditedAfterExport()
        {
            foreach (Chapter chapter in m_chapters)
            {
                chapter.Media.EditedSinceLastExport = false;
            }
        }

        public void MarkChaptersSoundNotEditedAfterPublish()
        {
            foreach (Chapter chapter in m_chapters)
            {
                chapter.Media.EditedSinceLastPublished = false;
            }
        }

        public void MarkChaptersSoundNotEdited()
        {
            foreach (Chapter chapter in m_chapters)
            {
                chapter.Media.EditedSinceLastPublished = false;
                chapter.Media.EditedSinceLastExport = false;
            }
        }

        public DateTime PublishedDate
        {
            get
            {
                return m_publishedDate;
            }
            set
            {
                m_publishedDate = value;
            }
        }

        public bool Publish
        {
            get
            {
                return m_publish;
            }
            set
            {
                m_publish = value;
            }
        }

        public bool IsPublished
        {
            get
            {
                return m_isPublished;
            }
            set
            {
                m_isPublished = value;
            }
        }

        public EpisodeStatus EpisodeStatus
        {
            get
            {
                return (m_episodeStatus);
            }
            set
            {
                m_episodeStatus = value;
            }
        }

        public string SoundEnclosureURL
        {
            get
            {
                return (m_soundEnclosureURL);
            }
            set
            {
                m_soundEnclosureURL = value;
            }
        }

        public long SoundEnclosureLength
        {
            get
            {
                return (m_soundEnclosureFilelength);
            }
            set
            {
                m_soundEnclosureFilelength = value;
            }
        }

        #endregion


        /// <summary>
        /// Metafiles (WMF and EMF) are recognised by comparing the RawFormat GUID, because
        /// ImageFormat instances are identified by GUID rather than by reference.
        /// </summary>
        private bool ImageIsMetafile(Image image)
        {
            if (image != null)
            {
                return ((image.RawFormat.Guid == ImageFormat.Wmf.Guid) || (image.RawFormat.Guid == ImageFormat.Emf.Guid));
            }

            return false;
        }

        /// <summary>
        /// MemoryBmp is the raw format of bitmaps created in memory, and GDI+ has no encoder for
        /// it, so Save switches these images to PNG.
        /// </summary>
        private bool ImageIsMemoryBitmap(Image image)
        {
            if (image != null)
            {
                return (image.RawFormat.Guid == ImageFormat.MemoryBmp.Guid);
            }

            return false;
        }

        #region IPodcastingItem Members

        private const string EpisodeElement             = "episode";

        private const string TitleElement               = "title";
        private const string AuthorElement              = "author";
        private const string DescriptionElement         = "description";
        private const string ChaptersElement            = "chapters";

        private const string LastChapterSelectedAttribute       = "lastchapterselected";
        private const string PublishAttribute				    = "publish";
        private const string PublishDateTicksAttribute    = "publishdateticks";
        private const string IsPublishedAttribute            = "ispublished";

        private const string EnclosureURLElement        = "enclosureurl";
        private const string EnclosureLengthElement     = "enclosurelength";
        private const string PodcastFilenameElement     = "podcastfilename";

        private const string ImageElement               = "image";

        private const string BackingChapterElement      = "backingchapter"; 

        private const string TrueValue                  = "true";
        private const string FalseValue                 = "false";


        private const int    bufferSize                 = 4096;

        /// <summary>
        /// Attributes are written in the order publish, publishdateticks (only when IsPublished),
        /// lastchapterselected, ispublished. Booleans are lowered to "true" or "false" so that
        /// ReadContentAsBoolean accepts them. Text elements are written even when null, and the
        /// chapters element comes before the optional backingchapter wrapper.
        /// </summary>
        public void Save(XmlTextWriter xmlTextWriter)
        {
            if (xmlTextWriter == null)
            {
                throw (new NullReferenceException());
            }

            xmlTextWriter.WriteStartElement(EpisodeElement);

            xmlTextWriter.WriteAttributeString(PublishAttribute, Publish.ToString().ToLower());

            if (IsPublished == true)
            {
                // Ticks keep the full precision of the date, at 100 nanoseconds each. Load
                // rebuilds the value with new DateTime(ticks), which keeps the instant but not the
                // Kind.
                xmlTextWriter.WriteAttributeString(PublishDateTicksAttribute, PublishedDate.Ticks.ToString());
            }

            xmlTextWriter.WriteAttributeString(LastChapterSelectedAttribute, lastChapterSelected.ToString());
            xmlTextWriter.WriteAttributeString(IsPublishedAttribute, IsPublished.ToString().ToLower());

            xmlTextWriter.WriteElementString(TitleElement, Title);

            xmlTextWriter.WriteElementString(AuthorElement, Author);

            xmlTextWriter.WriteElementString(DescriptionElement, Description);

            if (Image != null)
            {
                xmlTextWriter.WriteStartElement(ImageElement);
                // The image is encoded into memory first so its bytes can be handed to
                // Base64.SaveBinaryData inside the image element.
                MemoryStream outStream = new MemoryStream();
                // If it is a meta file then we can't encode so we need to change the format.
                ImageFormat exportFormat = Image.RawFormat;
                if ((ImageIsMetafile(Image) == true) || (ImageIsMemoryBitmap(Image)))
                {
                    exportFormat = ImageFormat.Png;
                }

                Image.Save(outStream, exportFormat);
                Base64.SaveBinaryData(xmlTextWriter, outStream);
                xmlTextWriter.WriteEndElement();
            }


            xmlTextWriter.WriteElementString( EnclosureURLElement, SoundEnclosureURL );

            xmlTextWriter.WriteElementString( EnclosureLengthElement, SoundEnclosureLength.ToString() );

            xmlTextWriter.WriteElementString( PodcastFilenameElement, PodcastFilename );

            Chapters.Save(xmlTextWriter);

            if (BackingChapter != null)
            {
                xmlTextWriter.WriteStartElement(BackingChapterElement);
                BackingChapter.Save(xmlTextWriter);
                xmlTextWriter.WriteEndElement();
            }

            xmlTextWriter.WriteEndElement();
        }

        /// <summary>
        /// The reader must stand on the episode start element. The first loop walks its attributes
        /// by name, and the second reads child nodes until the matching end tag. Names not listed
        /// are skipped.
        /// </summary>
        public void Load( XmlTextReader xmlTextReader )
        {
            if( xmlTextReader == null )
            {
                throw ( new NullReferenceException() );
            }
            do
            {
                switch( xmlTextReader.Name )
                {
                    case PublishAttribute:
                    {
                        // Any value other than exactly "false" counts as true, so "False" or "no"
                        // leaves publishing on. The other attributes are parsed strictly and throw
                        // on bad text.
                        bool boolValue = xmlTextReader.Value != FalseValue;
                        m_publish = boolValue;
                        break;
                    }
                    case LastChapterSelectedAttribute:
                    {
                        lastChapterSelected = xmlTextReader.ReadContentAsInt();
                        break;
                    }
                    case IsPublishedAttribute:
                    {
                        IsPublished = xmlTextReader.ReadContentAsBoolean();
                        break;
                    }
                    case PublishDateTicksAttribute:
                    {
                        // The ticks become a DateTime of unspecified kind, which Save(Feed) uses
                        // as the item's date without conversion.
                        PublishedDate = new DateTime(xmlTextReader.ReadContentAsLong());
                        break;
                    }
                }

            } while ( xmlTextReader.MoveToNextAttribute() );

            // Iterate till the end of the episode element. A read of an element's content already
            // leaves the reader on the next node, which the loop then takes without reading on.
            bool positioned = false;
            while( positioned || xmlTextReader.Read() )
            {
                positioned = false;
                if( xmlTextReader.NodeType != XmlNodeType.Whitespace )
                {
                    switch( xmlTextReader.Name )
                    {
                        case EpisodeElement:
                        {
                            // Reaching the episode end tag ends the load and leaves the reader
                            // there, so the caller's loop continues from it.
                            if( !xmlTextReader.IsStartElement() )
                            {
                                return;
                            }
                            break;
                        }

                        case TitleElement:
                        {
                            this.Title			= xmlTextReader.ReadElementContentAsString();
                            positioned = true;
                            break;
                        }

                        case AuthorElement:
                        {
                            this.Author			= xmlTextReader.ReadElementContentAsString();
                            positioned = true;
                            break;
                        }

                        case DescriptionElement:
                        {
                            this.Description	= xmlTextReader.ReadElementContentAsString();
                            positioned = true;
                            break;
                        }

                        case ImageElement:
                        {
                            Image = Base64.LoadBinaryImage(xmlTextReader);
                            positioned = true;
                            break;
                        }

                        case ChaptersElement:
                        {
                            // Chapters.Load consumes the chapters element. EpisodeStatus is then
                            // derived from what it loaded, as either Loaded or Empty.
                            Chapters.Load( xmlTextReader );

                            // If any of the chapters contain sounds, then we need to add some sounds
                            // to the backing track as well.
                            EpisodeStatus = ( Chapters.ChapterContainsLoadedSoundFiles() == true ) ? EpisodeStatus.Loaded : EpisodeStatus.Empty;
                            break;
                        }

                        case EnclosureURLElement:
                        {
                            SoundEnclosureURL			= xmlTextReader.ReadElementContentAsString();
                            positioned = true;
                            break;
                        }

                        case EnclosureLengthElement:
                        {
                            SoundEnclosureLength		= xmlTextReader.ReadElementContentAsInt();
                            positioned = true;
                            break;
                        }

                        case PodcastFilenameElement:
                        {
                            PodcastFilename				= xmlTextReader.ReadElementContentAsString();
                            positioned = true;
                            break;
                        }

                        case BackingChapterElement:
                        {
                            // Only the start tag loads a chapter. The backingchapter end tag also
                            // reaches this case and is ignored.
                            if (xmlTextReader.IsStartElement() == true)
                            {
                                Chapter chapter = new Chapter();
                                chapter.Load(xmlTextReader);
                                BackingChapter = chapter;
                            }
                            break;
                        }
                    }
                }
            }
        }

    #endregion

        #region IFeed Members

        /// <summary>
        /// Nothing is added unless there is an enclosure URL and Publish is set. While IsPublished
        /// is false, the date is restamped with the current UTC time on every call, because
        /// IsPublished is not changed here. Once IsPublished is true, the stored date is reused.
        /// The enclosure type is always audio/mpeg.
        /// </summary>
        public void Save(Feed feed)
        {
            if ((SoundEnclosureURL != null) && (Publish == true))
            {
                Item item = new Item();
                item.Title = Title;
                item.Author = Author;
                item.Description = Description;
                
                if (IsPublished == false)
                {
                    PublishedDate = DateTime.UtcNow;
                }
                
                item.PubDate = PublishedDate;
                item.Enclosure = new Enclosure(SoundEnclosureURL, SoundEnclosureLength, "audio/mpeg");
                // Each call appends one new item, so saving the same episode to a feed twice
                // produces two items.
                feed.RssChannel.Items.Add(item);
            }
        }

        #endregion
    }
}
