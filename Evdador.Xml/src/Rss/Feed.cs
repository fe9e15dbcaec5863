/*
 * Reads and writes a complete RSS 2.0 document built around a single Channel. Loading parses the
 * source into an XmlDocument, clears RssChannel and then walks the nodes. The rss element must
 * carry a version attribute equal to 2.0, and exactly one channel element is handed to
 * Channel.Load. Saving writes an XML declaration, an optional generator comment and the rss
 * element, whose only child is the XML from Channel.Save. Both directions share RssChannel, which
 * a new Feed fills with an empty Channel so it can be saved at once.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Collections;
using System.IO;
using System.Globalization;

namespace Evdador.Xml.Rss
{
    /// <summary>
    /// This class encapsulates the manufacture and consumption of RSS feeds.
    /// </summary>
    public class Feed
    {
        /// <summary>
        /// Used both to check the version attribute when loading and to write that attribute when
        /// saving.
        /// </summary>
        private const float m_version = 2.0f;
        private Channel m_rssChannel;

        /// <summary>
        /// Gets or sets a Channel object that encapsulates the RSS XML.
        /// </summary>
        public Channel RssChannel
        {
            get { return m_rssChannel; }
            set { m_rssChannel = value; }
        }

        /// <summary>
        /// Gets the RSS version.
        /// </summary>
        public float Version
        {
            get { return m_version; }
        }
        
        /// <summary>
        /// Constructor.
        /// </summary>
        public Feed()
        {
            // Starting with an empty channel lets Save run without the caller assigning one first.
            this.RssChannel = new Channel();
        }

        /// <summary>
        /// Loads a feed from an XML file or URL.
        /// </summary>
        /// <param name="filename">XML filename or URL.</param>
        public void Load(string filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(filename);
            Load(xmlDoc);
        }
        
        /// <summary>
        /// Loads a feed from an XML source.
        /// </summary>
        /// <param name="xmlReader">XmlReader instance.</param>
        public void Load(XmlReader xmlReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlReader);
            Load(xmlDoc);
        }

        /// <summary>
        /// Loads a feed from an XML source.
        /// </summary>
        /// <param name="textReader">TextReader instance.</param>
        public void Load(TextReader textReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(textReader);
            Load(xmlDoc);
        }

        /// <summary>
        /// Loads a feed from an XML source.
        /// </summary>
        /// <param name="inStream">Stream instance.</param>
        public void Load(Stream inStream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(inStream);
            Load(xmlDoc);
        }

        /// <summary>
        /// Loads a feed from an XML source.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument instance.</param>
        public void Load(XmlDocument xmlDoc)
        {
            // Clearing first lets the loader detect a missing or second channel. LoadNode throws
            // on a channel when one is already set, and the check below throws when none was
            // found. A load that throws leaves the earlier channel gone.
            this.RssChannel = null;
            LoadChildNodes(xmlDoc);

            if (this.RssChannel == null)
            {
                throw new FormatException("'channel' sub-element is required for the 'rss' element!");
            }
        }

        /// <summary>
        /// Called for the document and again for the rss element, so a channel element is accepted
        /// either as a child of rss or as the document's root element.
        /// </summary>
        private void LoadChildNodes(XmlNode node)
        {
            IEnumerator enumerator = node.ChildNodes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LoadNode(enumerator.Current as XmlNode);
            }
        }

        private void LoadNode(XmlNode node)
        {
            switch (node.Name)
            {
                // Every attribute is checked. An rss element with version "2.0" passes and one
                // with "0.91" throws; one with no version attribute throws after the loop.
                case "rss":
                    bool foundVersion = false; //set a flag to verify the 'rss' element has a 'version' attribute.
                    XmlNode attributeNode = null;
                    IEnumerator enumerator = node.Attributes.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        attributeNode = enumerator.Current as XmlNode;
                        if (attributeNode.Name == "version")
                        {
                            // A fixed format with '.' as the decimal separator and no group
                            // separators makes parsing independent of the machine culture, so
                            // "2.0" reads as 2.0 even where the local decimal mark is a comma.
                            // Text that is not a number makes float.Parse throw FormatException.
                            NumberFormatInfo numberFormat = new CultureInfo("en-GB", false).NumberFormat;
                            numberFormat.NumberDecimalSeparator = ".";
                            numberFormat.CurrencyGroupSeparator = string.Empty;
                            numberFormat.NumberGroupSeparator = string.Empty;
                            float version = float.Parse(attributeNode.Value, numberFormat);
                            // The comparison is between floats, so "2", "2.0" and "2.00" all pass.
                            if (version != this.Version)
                            {
                                throw new FormatException("This class only supports valid RSS version 2.0 feeds!");
                            }
                            foundVersion = true;
                        }
                    }
                    if (!foundVersion)
                    {
                        throw new FormatException("The 'rss' element requires a valid 'version' attribute!");
                    }

                    // Channel elements inside rss are reached only after the version check has
                    // passed.
                    LoadChildNodes(node);
                    break;
                case "channel":
                    // A second channel element throws, because RssChannel was cleared before the
                    // walk began and is set by the first one.
                    if (this.RssChannel != null)
                    {
                        throw new FormatException("Only 1 'channel' element is allowed per RSS feed!");
                    }
                    this.RssChannel = new Channel();
                    this.RssChannel.Load(node);
                    break;
            }
        }

        /// <summary>
        /// Saves the output to XML.
        /// </summary>
        /// <param name="xmlWriter">the XmlWriter instance.</param>
        public void Save(XmlWriter xmlWriter)
        {
            XmlDocument xmlDoc = new XmlDocument();
            Save(xmlDoc);
            xmlDoc.Save(xmlWriter);
        }

        /// <summary>
        /// Saves the output to XML.
        /// </summary>
        /// <param name="textWriter">a TextWriter instance.</param>
        public void Save(TextWriter textWriter)
        {
            XmlDocument xmlDoc = new XmlDocument();
            Save(xmlDoc);
            xmlDoc.Save(textWriter);
        }

        /// <summary>
        /// Saves the output to XML.
        /// </summary>
        /// <param name="outStream">a Stream instance.</param>
        public void Save(Stream outStream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            Save(xmlDoc);
            xmlDoc.Save(outStream);
        }

        /// <summary>
        /// Saves the output to XML.
        /// </summary>
        /// <param name="filename">the name of the file to write.</param>
        public void Save(string filename)
        {
            XmlDocument xmlDoc = new XmlDocument();
            Save(xmlDoc);
            xmlDoc.Save(filename);
        }

        /// <summary>
        /// Saves the output to XML.
        /// </summary>
        /// <param name="xmlDoc">the XmlDocument instance.</param>
        public void Save(XmlDocument xmlDoc)
        {
            // All three nodes are built before anything is appended, so a failure in building them
            // leaves xmlDoc untouched. The declaration is appended first because XML requires it
            // before any other node.
            XmlDeclaration xmlDeclaration = CreateXmlDeclaration(xmlDoc);
            XmlComment comment = CreateGeneratorComment(xmlDoc);
            XmlElement element = CreateRssElement(xmlDoc);

            xmlDoc.AppendChild(xmlDeclaration);
            if (comment != null)
            {
                xmlDoc.AppendChild(comment);
            }
            xmlDoc.AppendChild(element);
        }

        private XmlDeclaration CreateXmlDeclaration(XmlDocument xmlDoc)
        {
            return xmlDoc.CreateXmlDeclaration("1.0", null, null);
        }

        private XmlComment CreateGeneratorComment(XmlDocument xmlDoc)
        {
            XmlComment comment = null;
            // No comment is written when there is no channel or when its Generator is null or
            // empty.
            if (this.RssChannel != null
                && this.RssChannel.Generator != null
                && this.RssChannel.Generator != string.Empty)
            {
                StringBuilder sb = new StringBuilder();
                // The timestamp is the current UTC time formatted by the current culture, so the
                // comment differs on every save.
                sb.AppendFormat("RSS generated by {0} on {1}", this.RssChannel.Generator, DateTime.UtcNow);
                comment = xmlDoc.CreateComment(sb.ToString());
            }
            return comment;
        }

        private XmlElement CreateRssElement(XmlDocument xmlDoc)
        {
            XmlElement rssElement = xmlDoc.CreateElement("rss");
            XmlAttribute versionAttribute = xmlDoc.CreateAttribute("version");
            NumberFormatInfo numberFormat = new CultureInfo("en-GB", false).NumberFormat;
            numberFormat.NumberDecimalSeparator = ".";
            numberFormat.CurrencyGroupSeparator = string.Empty;
            numberFormat.NumberGroupSeparator = string.Empty;
            // Format "f1" with the fixed number format writes 2.0 as "2.0" on any culture, which
            // the loader then parses back to the same value.
            versionAttribute.Value = this.Version.ToString("f1", numberFormat);
            XmlElement channelElement = CreateChannelElement(xmlDoc);

            rssElement.Attributes.Append(versionAttribute);
            rssElement.AppendChild(channelElement);
            return rssElement;
        }

        private XmlElement CreateChannelElement(XmlDocument xmlDoc)
        {
            // A feed with no channel fails here with NullReferenceException, before Save has
            // appended anything to xmlDoc.
            if (this.RssChannel == null)
            {
                throw new NullReferenceException();
            }
            return this.RssChannel.Save(xmlDoc);
        }
    }
}
