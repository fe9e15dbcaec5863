/*
 * Holds an RSS source's text and url and converts it to and from a "source" element whose text is
 * the value and whose url is an attribute. Every Save overload builds the element in a fresh
 * XmlDocument and writes nothing unless both parts are set. Every Load overload reads the root
 * element of a loaded document.
 */
using System.Xml;
using System.IO;

namespace Evdador.Xml.Rss
{
    public class Source
    {
        string m_value;
        string m_url;

        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }

        public string Url
        {
            get
            {
                return m_url;
            }
            set
            {
                m_url = value;
            }
        }

        public Source()
        {
        }

        public Source(string value, string url)
        {
            this.m_url = url;
            this.m_value = value;
        }

        #region Save calls to XmlDocument
        /// <summary>
        /// Write an XML representation of this instance to an XmlTextWriter.
        /// </summary>
        public void Save(XmlWriter xmlWriter)
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement element = Save(xmlDoc);

            if (element != null)
            {
                xmlDoc.AppendChild(element);
                xmlDoc.Save(xmlWriter);
            }
        }

        /// <summary>
        /// Write an XML representation of this instance to a TextWriter.
        /// </summary>
        public void Save(TextWriter textWriter)
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement element = Save(xmlDoc);

            if (element != null)
            {
                xmlDoc.AppendChild(element);
                xmlDoc.Save(textWriter);
            }
        }

        /// <summary>
        /// Write an XML representation of this instance to a stream.
        /// </summary>
        public void Save(Stream outStream)
        {
            XmlDocument xmlDoc = new XmlDocument();

            XmlElement element = Save(xmlDoc);

            if (element != null)
            {
                xmlDoc.AppendChild(element);
                xmlDoc.Save(outStream);
            }
        }
        #endregion
        /// <summary>
        /// Write an XML representation of this item.
        /// </summary>
        public XmlElement Save(XmlDocument xmlDoc)
        {
            // Both the text and the url are required: either one null gives null, and then the
            // Save overloads write nothing.
            if (this.Value == null)
                return null;
            XmlElement element =
                    xmlDoc.CreateElement("source");
            element.InnerText = Value;

            XmlAttribute urlElement = CreateUrlAttribute(xmlDoc);

            // A source without a url is dropped entirely rather than written without the
            // attribute.
            if (urlElement != null)
                element.Attributes.Append(urlElement);
            else return null;

            return element;

        }

        #region Each Element

        private XmlAttribute CreateUrlAttribute(
                            XmlDocument xmlDoc)
        {
            if (Url == null)
                return null;

            XmlAttribute elemAttr = xmlDoc.CreateAttribute("url");
            elemAttr.InnerText = Url;
            return elemAttr;
        }
        #endregion

        #region Load Call Document
        /// <summary>
        /// Load instance from an XmlReader
        /// </summary>
        public void Load(XmlReader xmlReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlReader);
            Load(xmlDoc);
        }

        /// <summary>
        /// Load instance from a text reader
        /// </summary>
        public void Load(TextReader textReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Clearing the resolver stops the document from fetching external DTDs or entities
            // while loading.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(textReader);
            Load(xmlDoc);
        }

        /// <summary>
        /// Load instance from a stream
        /// </summary>
        public void Load(Stream inStream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(inStream);
            Load(xmlDoc);
        }

        /// <summary>
        /// Load the instance from an xml document object.
        /// </summary>
        public void Load(XmlDocument xmlDoc)
        {

            // Expects the source element to be the document's root element.
            Load(xmlDoc.DocumentElement);
        }
        #endregion
        #region Load from each node.

        /// <summary>
        /// Load the instance from an xml node object.
        /// </summary>
        public void Load(XmlNode itemNode)
        {
            // The value is the node's full inner text, including the text of any child elements.
            this.Value = itemNode.InnerText;
            LoadAttributes(itemNode);
        }


        void LoadAttributes(XmlNode node)
        {
            foreach (XmlNode n in node.Attributes)
            {
                LoadAttribute(n);
            }
        }

        void LoadAttribute(XmlNode node)
        {
            // Only the url attribute is read; any other attribute is ignored.
            switch (node.Name)
            {
                case "url":
                    this.Url = node.InnerText;
                    break;

            }
        }


        #endregion

        public override string ToString()
        {
            // Multi-line text with the url and the source value on separate lines.
            return "Url " + Url + "\nSource " + Value;
        }
    }
}
