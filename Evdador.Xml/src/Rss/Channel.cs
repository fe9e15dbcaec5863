/*
 * Models an RSS 2.0 channel and converts it to and from a DOM tree. Every Load overload parses
 * into an XmlDocument and passes its first child to Load(XmlNode). That method clears the three
 * required fields, dispatches each child element by name to a property or to a nested object's own
 * Load, and then checks that title and description were found. Every Save overload builds a
 * detached channel element through Save(XmlDocument), writing required elements first and optional
 * ones in a fixed order, and omitting those left empty or at their sentinel. Reset sets the
 * defaults the constructor starts from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Evdador.Xml.Rss
{
    public class Channel
    {
        // Required Members
        private string m_title;
        private string m_link;
        private string m_description;

        // Optional Members
        private string m_language;
        private string m_copyright;
        private string m_managingEditor;
        private string m_webMaster;
        /// <summary>
        /// Not set by Reset, so a new channel holds DateTime.MinValue here, and Save always writes
        /// it.
        /// </summary>
        private DateTime m_pubDate;
        private DateTime m_lastBuildDate;
        private string m_generator;
        private string m_docs;
        /// <summary>
        /// The value -1 means no ttl. CreateTtlElement omits the element only for that value, so 0
        /// or any other number is written.
        /// </summary>
        private int m_ttl;
        private string m_rating;

        // complex elements
        private readonly ItemCollection		m_items				= new ItemCollection();
        /// <summary>
        /// These readonly collections live as long as the channel. Load appends to them and Reset
        /// does not clear them, so loading twice into one Channel accumulates categories and items.
        /// </summary>
        private readonly CategoryCollection m_categories		= new CategoryCollection();
        /// <summary>
        /// Nested objects stay null until they are loaded or assigned, and Save writes each one
        /// only when it is non-null.
        /// </summary>
        private Cloud						m_cloud;
        private RssImage					m_image;
        private TextInput					m_textInput;
        private ChannelSkipHours			m_skipHours;
        private ChannelSkipDays				m_skipDays;

        /// <summary>
        /// Exposes the live collection. There is no setter, so callers add items to it directly, as
        /// the podcasting episodes do through the feed's channel.
        /// </summary>
        public ItemCollection	Items
        {
            get
            {
                return m_items;
            }
        }

        /// <summary>
        /// The plain accessors do no validation. Checks happen only in Load(XmlNode) and in the
        /// Create helpers used by Save.
        /// </summary>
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

        public string	Link
        {
            get
            {
                return m_link;
            }
            set
            {
                m_link = value;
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
                m_description = value;
            }
        }

        public string	Language
        {
            get
            {
                return m_language;
            }
            set
            {
                m_language = value;
            }
        }

        public string	Copyright
        {
            get
            {
                return m_copyright;
            }
            set
            {
                m_copyright = value;
            }
        }

        public string	ManagingEditor
        {
            get
            {
                return m_managingEditor;
            }
            set
            {
                m_managingEditor = value;
            }
        }

        public string	WebMaster
        {
            get
            {
                return m_webMaster;
            }
            set
            {
                m_webMaster = value;
            }
        }

        public DateTime	PubDate
        {
            get
            {
                return m_pubDate;
            }
            set
            {
                m_pubDate = value;
            }
        }

        public DateTime	LastBuildDate
        {
            get
            {
                return m_lastBuildDate;
            }
            set
            {
                m_lastBuildDate = value;
            }
        }

        public CategoryCollection	Categories
        {
            get
            {
                return m_categories;
            }
        }

        public string	Generator
        {
            get
            {
                return m_generator;
            }
            set
            {
                m_generator = value;
            }
        }

        public string	Docs
        {
            get
            {
                return m_docs;
            }
            set
            {
                m_docs = value;
            }
        }

        public Cloud	Cloud
        {
            get
            {
                return m_cloud;
            }
            set
            {
                m_cloud = value;
            }
        }

        public int	Ttl
        {
            get
            {
                return m_ttl;
            }
            set
            {
                m_ttl = value;
            }
        }

        public RssImage	Image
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

        public string	Rating
        {
            get
            {
                return m_rating;
            }
            set
            {
                m_rating = value;
            }
        }

        public TextInput	TextInput
        {
            get
            {
                return m_textInput;
            }
            set
            {
                m_textInput = value;
            }
        }

        public ChannelSkipHours	SkipHours
        {
            get
            {
                return m_skipHours;
            }
            set
            {
                m_skipHours = value;
            }
        }

        public ChannelSkipDays	SkipDays
        {
            get
            {
                return m_skipDays;
            }
            set
            {
                m_skipDays = value;
            }
        }


        /// <summary>
        /// Starts from Reset's defaults, so a new channel already has a lastBuildDate and the
        /// language en-gb.
        /// </summary>
        public Channel()
        {
            Reset();
        }

        /// <summary>
        /// Restores defaults: empty strings for text fields, language en-gb, lastBuildDate stamped
        /// with the current UTC time, ttl -1 and null nested objects. PubDate, Categories and Items
        /// are left as they are.
        /// </summary>
        public void	Reset()
        {
            m_title = String.Empty;
            m_link = String.Empty;
            m_description = String.Empty;
            m_language = "en-gb";
            m_copyright = String.Empty;
            m_managingEditor = String.Empty;
            m_webMaster = String.Empty;
            m_lastBuildDate = DateTime.UtcNow;
            m_generator = String.Empty;
            m_docs = String.Empty;
            m_cloud = null;
            m_ttl = -1;
            m_image = null;
            m_rating = String.Empty;
            m_textInput = null;
            m_skipHours = null;
            m_skipDays = null;
        }

        /// <summary>
        /// Parses the whole input into a DOM first, so a parse error propagates from
        /// XmlDocument.Load before any field of the channel is changed. The TextReader and Stream
        /// overloads below work the same way.
        /// </summary>
        public void	Load( XmlReader xmlReader )
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load( xmlReader );

            Load( xmlDoc );
        }

        public void	Load( TextReader textReader )
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load( textReader );

            Load( xmlDoc );
        }

        public void	Load( Stream inStream )
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load( inStream );

            Load( xmlDoc );
        }

        /// <summary>
        /// Uses the channel child of the root element when there is one, otherwise the root element
        /// itself, which matches the shape the Save overloads produce.
        /// </summary>
        public void	Load( XmlDocument xmlDoc )
        {
            XmlNode channelNode = xmlDoc.DocumentElement["channel"];
            Load( channelNode != null ? channelNode : xmlDoc.DocumentElement );
        }

        /// <summary>
        /// Title, Link and Description are set to null first so their absence can be detected
        /// afterwards. Every other field keeps its previous value when its element is missing. An
        /// element that is present but empty sets the text to an empty string, which passes the
        /// check below.
        /// </summary>
        public void	Load( XmlNode channelNode )
        {
            Title = null;
            Link = null;
            Description = null;

            LoadChildNodes( channelNode );

            // 'Title' and 'Description' are required sub-elements according to the specification.
            if( ( this.Title == null ) || ( this.Description == null ) )
            {
                // Link is not checked here, although Save refuses an empty link later.
                throw ( new FormatException( "'Title' and 'Description' sub-elements are required for the 'channel' element!" ) );
            }
        }

        /// <summary>
        /// Visits children in document order. When an element repeats, single-valued fields take
        /// the last occurrence and collection elements add one entry each.
        /// </summary>
        private void	LoadChildNodes( XmlNode node )
        {
            IEnumerator childNodes = node.ChildNodes.GetEnumerator();

            while( childNodes.MoveNext() )
            {
                LoadNode( (XmlNode)childNodes.Current );
            }
        }

        /// <summary>
        /// Matching is by exact, case-sensitive element name. Unknown names, comments and text
        /// nodes fall through every case and are ignored.
        /// </summary>
        private void	LoadNode( XmlNode node )
        {
            switch( node.Name )
            {
                case "title":
                {
                    // InnerText concatenates all descendant text, so any markup inside the element
                    // is flattened to its text.
                    Title = node.InnerText;
                    break;
                }
                case "link":
                {
                    Link = node.InnerText;
                    break;
                }
                case "description":
                {
                    Description = node.InnerText;
                    break;
                }
                case "language":
                {
                    Language = node.InnerText;
                    break;
                }
                case "copyright":
                {
                    Copyright = node.InnerText;
                    break;
                }
                case "managingEditor":
                {
                    ManagingEditor = node.InnerText;
                    break;
                }
                case "webMaster":
                {
                    WebMaster = node.InnerText;
                    break;
                }
                case "pubDate":
                {
                    // A date that DateTime.Parse cannot read leaves PubDate at its previous value
                    // instead of failing the load. Parsing follows the current culture's rules.
                    try
                    {
                        PubDate = DateTime.Parse( node.InnerText );
                    }
                    catch( System.FormatException )
                    {
                    }
                    break;
                }
                case "lastBuildDate":
                {
                    try
                    {
                        LastBuildDate = DateTime.Parse( node.InnerText );
                    }
                    catch( System.FormatException )
                    {
                    }
                    break;
                }
                case "category":
                {
                    // Each category element adds a new Category, so repeated categories all
                    // survive a load.
                    Category category = new Category();
                    category.Load( node );
                    Categories.Add( category );
                    break;
                }
                case "generator":
                {
                    Generator = node.InnerText;
                    break;
                }
                case "docs":
                {
                    Docs = node.InnerText;
                    break;
                }
                case "cloud":
                {
                    // A fresh Cloud replaces any earlier one before Cloud.Load is given this node.
                    // The image, textInput, skipHours and skipDays cases below work the same way.
                    Cloud = new Cloud();
                    Cloud.Load( node );
                    break;
                }
                case "ttl":
                {
                    // Only FormatException is swallowed, so a number outside the Int32 range
                    // raises OverflowException to the caller. A parsed -1 cannot be told apart
                    // from no ttl and is not saved.
                    try
                    {
                        Ttl = Int32.Parse( node.InnerText );
                    }
                    catch( System.FormatException )
                    {
                    }
                    break;
                }
                case "image":
                {
                    Image = new RssImage();
                    Image.Load( node );
                    break;
                }
                case "rating":
                {
                    Rating = node.InnerText;
                    break;
                }
                case "textInput":
                {
                    TextInput = new TextInput();
                    TextInput.Load( node );
                    break;
                }
                case "skipHours":
                {
                    SkipHours = new ChannelSkipHours();
                    SkipHours.Load( node );
                    break;
                }
                case "skipDays":
                {
                    SkipDays = new ChannelSkipDays();
                    SkipDays.Load( node );
                    break;
                }
                case "item":
                {
                    // Each item element becomes a new Item appended after those already present,
                    // so document order is kept.
                    Item item = new Item();
                    item.Load( node );
                    Items.Add( item );
                    break;
                }
            }
        }

        /// <summary>
        /// Builds a new document holding only the channel element, with no enclosing rss element,
        /// and writes it to the target. The other two overloads differ only in the target type.
        /// </summary>
        public void	Save( XmlWriter xmlWriter )
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild( Save( xmlDoc ) );

            xmlDoc.Save( xmlWriter );
        }

        public void	Save( TextWriter textWriter )
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild( Save( xmlDoc ) );

            xmlDoc.Save( textWriter );
        }

        public void	Save( Stream outStream )
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.AppendChild( Save( xmlDoc ) );

            xmlDoc.Save( outStream );
        }

        /// <summary>
        /// The required elements are created before anything is appended, so a missing title or
        /// link throws before the tree is built. The append order fixes the output order: title,
        /// link, description, language through lastBuildDate, categories, generator, docs, cloud,
        /// ttl, image, rating, textInput, skipDays, skipHours and finally items.
        /// </summary>
        public XmlElement Save( XmlDocument xmlDoc )
        {
            XmlElement channelElement	= xmlDoc.CreateElement( "channel" );

            XmlElement titleElement		= CreateTitleElement( xmlDoc );
            XmlElement linkElement		= CreateLinkElement( xmlDoc );
            XmlElement descriptionElement	= CreateDescriptionElement( xmlDoc );

            channelElement.AppendChild( titleElement );
            channelElement.AppendChild( linkElement );
            channelElement.AppendChild( descriptionElement );

            XmlElement languageElement      = CreateLanguageElement( xmlDoc );
            XmlElement copyrightElement     = CreateCopyrightElement( xmlDoc );
            XmlElement managingEditorElement= CreateManagingEditorElement( xmlDoc );
            XmlElement webMasterElement     = CreateWebMasterElement( xmlDoc );
            // The two date creators never return null, so both dates are written on every save.
            XmlElement pubDateElement       = CreatePubDateElement( xmlDoc );
            XmlElement lastBuildDateElement = CreateLastBuildDateElement( xmlDoc );
            XmlElement generatorElement     = CreateGeneratorElement( xmlDoc );
            XmlElement docsElement          = CreateDocsElement( xmlDoc );
            XmlElement ttlElement           = CreateTtlElement( xmlDoc );
            XmlElement ratingElement        = CreateRatingElement( xmlDoc );

            if( languageElement != null )
            {
                channelElement.AppendChild( languageElement );
            }
            if( copyrightElement != null )
            {
                channelElement.AppendChild( copyrightElement );
            }
            if( managingEditorElement != null )
            {
                channelElement.AppendChild( managingEditorElement );
            }
            if( webMasterElement != null )
            {
                channelElement.AppendChild( webMasterElement );
            }
            if( pubDateElement != null )
            {
                channelElement.AppendChild( pubDateElement );
            }
            if( lastBuildDateElement != null )
            {
                channelElement.AppendChild( lastBuildDateElement );
            }

            XmlElement categoryElement = null;
            foreach( Category category in Categories )
            {
                categoryElement = category.Save( xmlDoc );
                channelElement.AppendChild( categoryElement );
            }

            if( generatorElement != null )
            {
                channelElement.AppendChild( generatorElement );
            }
            if( docsElement != null )
            {
                channelElement.AppendChild( docsElement );
            }

            if( Cloud != null )
            {
                XmlElement cloudElement = Cloud.Save( xmlDoc );
                channelElement.AppendChild( cloudElement );
            }

            if( ttlElement != null )
            {
                channelElement.AppendChild( ttlElement );
            }

            if( Image != null )
            {
                XmlElement imageElement = Image.Save( xmlDoc );
                channelElement.AppendChild( imageElement );
            }

            if( ratingElement != null )
            {
                channelElement.AppendChild( ratingElement );
            }

            if( TextInput != null )
            {
                XmlElement textInputElement = TextInput.Save( xmlDoc );
                channelElement.AppendChild( textInputElement );
            }

            // SkipDays and SkipHours may return null from their own Save, and in that case nothing
            // is appended.
            if( SkipDays != null )
            {
                XmlElement skipDaysElement = SkipDays.Save( xmlDoc );
                if( skipDaysElement != null )
                {
                    channelElement.AppendChild( skipDaysElement );
                }
            }

            if( SkipHours != null )
            {
                XmlElement skipHoursElement = SkipHours.Save( xmlDoc );
                if( skipHoursElement != null )
                {
                    channelElement.AppendChild( skipHoursElement );
                }
            }

            XmlElement itemElement = null;
            foreach( Item item in Items )
            {
                itemElement = item.Save( xmlDoc );
                channelElement.AppendChild( itemElement );
            }

            return channelElement;
        }

        /// <summary>
        /// An empty title is treated like a null one and reported with a NullReferenceException
        /// carrying the message. Link follows the same rule.
        /// </summary>
        private XmlElement	CreateTitleElement( XmlDocument xmlDoc )
        {
            // Required element.
            if( ( Title == null ) || ( Title == string.Empty ) )
            {
                throw ( new System.NullReferenceException( "'Title' is a required element in the RSS 2.0 specification!" ) );
            }

            XmlElement titleElement = xmlDoc.CreateElement( "title" );
            titleElement.InnerText = Title;

            return titleElement;
        }

        private XmlElement	CreateLinkElement( XmlDocument xmlDoc )
        {
            // Required element.
            if( ( Link == null ) || ( Link == string.Empty ) )
            {
                throw ( new System.NullReferenceException( "'Link' is a required element in the RSS 2.0 specification!" ) );
            }

            XmlElement linkElement = xmlDoc.CreateElement( "link" );
            linkElement.InnerText = Link;

            return linkElement;
        }

        /// <summary>
        /// A missing description falls back to the title. With Title "Weekly Show" and Description
        /// empty, the output is a description element containing Weekly Show. CreateTitleElement
        /// runs first, so Title is never empty here.
        /// </summary>
        private XmlElement	CreateDescriptionElement( XmlDocument xmlDoc )
        {
            XmlElement descriptionElement = xmlDoc.CreateElement( "description" );

            if( !string.IsNullOrEmpty( Description ) )
            {
                descriptionElement.InnerText = Description;
            }
            else
            {
                // 'Description' is a required element.
                descriptionElement.InnerText = Title;
            }

            return descriptionElement;
        }

        private XmlElement	CreateLanguageElement( XmlDocument xmlDoc )
        {
            if( ( Language == null ) || ( Language == string.Empty ) )
            {
                return null;
            }

            XmlElement languageElement = xmlDoc.CreateElement( "language" );
            languageElement.InnerText = Language;

            return languageElement;
        }

        private XmlElement	CreateCopyrightElement( XmlDocument xmlDoc )
        {
            if( ( Copyright == null ) || ( Copyright == string.Empty ) )
            {
                return null;
            }

            XmlElement copyrightElement = xmlDoc.CreateElement( "copyright" );
            copyrightElement.InnerText = Copyright;

            return copyrightElement;
        }

        private XmlElement	CreateManagingEditorElement( XmlDocument xmlDoc )
        {
            if( ( ManagingEditor == null ) || ( ManagingEditor == string.Empty ) )
            {
                return null;
            }

            XmlElement managingEditorElement = xmlDoc.CreateElement( "managingEditor" );
            managingEditorElement.InnerText = ManagingEditor;

            return managingEditorElement;
        }

        private XmlElement	CreateWebMasterElement( XmlDocument xmlDoc )
        {
            if( ( WebMaster == null ) || ( WebMaster == string.Empty ) )
            {
                return null;
            }

            XmlElement webMasterElement = xmlDoc.CreateElement( "webMaster" );
            webMasterElement.InnerText = WebMaster;

            return webMasterElement;
        }

        /// <summary>
        /// Format "r" produces the RFC 1123 pattern and appends GMT, so a local date is converted
        /// to UTC first. An unset PubDate is written as the DateTime.MinValue date.
        /// </summary>
        private XmlElement	CreatePubDateElement( XmlDocument xmlDoc )
        {
            XmlElement pubDateElement = xmlDoc.CreateElement( "pubDate" );
            pubDateElement.InnerText = ( PubDate.Kind == DateTimeKind.Local ? PubDate.ToUniversalTime() : PubDate ).ToString( "r" );

            return pubDateElement;
        }

        private XmlElement	CreateLastBuildDateElement( XmlDocument xmlDoc )
        {
            XmlElement lastBuildDateElement = xmlDoc.CreateElement( "lastBuildDate" );
            lastBuildDateElement.InnerText = ( LastBuildDate.Kind == DateTimeKind.Local ? LastBuildDate.ToUniversalTime() : LastBuildDate ).ToString( "r" );

            return lastBuildDateElement;
        }

        private XmlElement	CreateGeneratorElement( XmlDocument xmlDoc )
        {
            if( ( Generator == null ) || ( Generator == string.Empty ) )
            {
                return null;
            }

            XmlElement generatorElement = xmlDoc.CreateElement( "generator" );
            generatorElement.InnerText = Generator;

            return generatorElement;
        }

        private XmlElement	CreateDocsElement( XmlDocument xmlDoc )
        {
            if( ( Docs == null ) || ( Docs == string.Empty ) )
            {
                return null;
            }

            XmlElement docsElement = xmlDoc.CreateElement( "docs" );
            docsElement.InnerText = Docs;

            return docsElement;
        }

        /// <summary>
        /// Only the sentinel -1 suppresses the element. Other negative values are written as they
        /// are.
        /// </summary>
        private XmlElement	CreateTtlElement( XmlDocument xmlDoc )
        {
            if ( Ttl == -1 )
            {
                return null;
            }

            XmlElement ttlElement = xmlDoc.CreateElement( "ttl" );
            ttlElement.InnerText = Ttl.ToString();

            return ttlElement;
        }

        private XmlElement	CreateRatingElement( XmlDocument xmlDoc )
        {
            if ( ( Rating == null ) || ( Rating == string.Empty ) )
            {
                return null;
            }

            XmlElement ratingElement = xmlDoc.CreateElement( "rating" );
            ratingElement.InnerText = Rating;

            return ratingElement;
        }
    }
}
