/*
 * Holds an RSS enclosure's url, type and length and converts it to and from an "enclosure" element
 * whose data is all in attributes. Every Save overload builds the element in a fresh XmlDocument
 * and writes it only if all three values are present. Every Load overload loads a document and
 * reads the attributes of its root element.
 */
using System;
using System.Xml;
using System.IO;

namespace Evdador.Xml.Rss
{
    public class Enclosure
    {
        string m_url;
        long m_length;
        string m_type;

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

        public long Length
        {
            get
            {
                return m_length;
            }
            set
            {
                m_length = value;
            }
        }

        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        public Enclosure(string url, long length, string type)
        {
            this.m_url = url;
            this.m_type = type;
            this.m_length = length;
        }

        public Enclosure()
        {
        }

        #region Save calls to XmlDocument
        /// <summary>
        /// Write an XML representation of this instance to an XmlTextWriter.
        /// </summary>
        public void Save(XmlWriter xmlWriter)
        {
            // When Save(XmlDocument) returns null because a value is missing, nothing at all is
            // written.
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
            // enclosure is an empty element

            XmlElement element = xmlDoc.CreateElement("enclosure");


            XmlAttribute urlElement = CreateUrlElement(xmlDoc);
            XmlAttribute typeElement = CreateTypeElement(xmlDoc);
            XmlAttribute lengthElement = CreateLengthElement(xmlDoc);

            // A length of 0 counts as missing, so an enclosure with Length 0 is never written.
            if (urlElement == null || typeElement == null || lengthElement == null)
                return null;

            element.Attributes.Append(urlElement);
            element.Attributes.Append(typeElement);
            element.Attributes.Append(lengthElement);

            return element;

        }

        #region Each Element

        private XmlAttribute CreateUrlElement(
                            XmlDocument xmlDoc)
        {
            if (Url == null)
                return null;

            XmlAttribute elemAttr = xmlDoc.CreateAttribute("url");
            elemAttr.InnerText = Url;
            return elemAttr;
        }

        private XmlAttribute CreateTypeElement(
                            XmlDocument xmlDoc)
        {
            if (Type == null)
                return null;

            XmlAttribute elemAttr = xmlDoc.CreateAttribute("type");
            elemAttr.InnerText = Type;
            return elemAttr;
        }

        private XmlAttribute CreateLengthElement(
                            XmlDocument xmlDoc)
        {
            // Zero means unset here; see the check in Save(XmlDocument).
            if (Length == 0)
                return null;

            XmlAttribute elemAttr = xmlDoc.CreateAttribute("length");
            elemAttr.InnerText = Length.ToString();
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

            // Expects the enclosure element to be the document's root element.
            Load(xmlDoc.DocumentElement);
        }
        #endregion
        #region Load from each node.

        /// <summary>
        /// Load the instance from an xml node object.
        /// </summary>
        public void Load(XmlNode itemNode)
        {
            LoadAttributes(itemNode);
        }


        void LoadAttributes(XmlNode node)
        {
            // Attributes are applied in document order; unknown names are ignored, and values not
            // present in the node keep their current setting.
            foreach (XmlNode n in node.Attributes)
            {
                LoadAttribute(n);
            }
        }

        void LoadAttribute(XmlNode node)
        {
            switch (node.Name)
            {
                case "url":
                    this.Url = node.InnerText;
                    break;
                case "type":
                    this.Type = node.InnerText;
                    break;
                // Parsed as long: "12345" gives 12345, while text that is not a whole number within
                // long range is swallowed and Length keeps its previous value.
                case "length":
                    try
                    {
                        this.Length = long.Parse(node.InnerText);
                    }
                    catch
                    {
                    }
                    break;
            }
        }


        #endregion

        public override string ToString()
        {
            // Multi-line text with one labelled value per line.
            return "Url " + Url + "\ntype " + Type + "\nLength " + Length.ToString();
        }
    }
}
