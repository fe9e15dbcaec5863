/*
 * Reads and writes an RSS category element whose text is Value. Save(XmlDocument) builds the
 * element, or returns null when Value is null or empty. The writer, text and stream overloads then
 * write nothing; otherwise they put the element in a fresh document and save it. The Load
 * overloads parse the input into a document and take the text of its root element.
 */
using System;
using System.Xml;
using System.IO;


namespace Evdador.Xml.Rss
{
    /// <summary>
    ///
    /// This class contains information about a feed item category
    /// </summary>
    public class Category
    {
        #region Members
        private string m_category;
        #endregion

        #region Initialisation and clean-up
        public Category()
        {
        }


        /// <summary>
        /// Any string is accepted, including null, for which Save returns no element.
        /// </summary>
        public Category(String category)
        {
            m_category = category;
        }
        #endregion

        #region Public Properties
        public string Value
        {
            get {
                return m_category;
            }

            set {
                m_category = value;
            }
        }
        #endregion

        #region Save
        public void Save(XmlWriter xmlWriter)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlElement = Save(xmlDoc);

            if (xmlElement != null)
            {
                xmlDoc.AppendChild(xmlElement);
                xmlDoc.Save(xmlWriter);
            }
        }


        public void Save(TextWriter textWriter)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlElement = Save(xmlDoc);

            if (xmlElement != null)
            {
                xmlDoc.AppendChild(xmlElement);
                xmlDoc.Save(textWriter);
            }
        }


        public void Save(Stream outStream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement xmlElement = Save(xmlDoc);

            if (xmlElement != null)
            {
                xmlDoc.AppendChild(xmlElement);
                xmlDoc.Save(outStream);
            }
        }


        public XmlElement Save(XmlDocument xmlDoc)
        {
            XmlElement itemElement;

            if (string.IsNullOrEmpty(Value))
            {
                // As this element is optional, just return null
                return null;
            }

            // InnerText is set as text, so characters such as < and & are escaped on output.
            itemElement = xmlDoc.CreateElement("category");
            itemElement.InnerText = Value;
            return itemElement;
        }
        #endregion

        #region Load
        public void Load(XmlReader xmlReader)
        {
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.Load(xmlReader);
            Load(xmlDoc);
        }


        public void Load(TextReader textReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            xmlDoc.Load(textReader);
            Load(xmlDoc);
        }


        public void Load(Stream inStream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;

            xmlDoc.Load(inStream);
            Load(xmlDoc);
        }


        public void Load(XmlDocument xmlDoc)
        {
            // We assume that the root element is where the category data
            // resides
            Load(xmlDoc.DocumentElement);
        }


        /// <summary>
        /// InnerText joins all descendant text of the node, and Value is replaced even when that
        /// text is empty.
        /// </summary>
        public void Load(XmlNode itemNode)
        {
            Value = itemNode.InnerText;
        }
        #endregion
    }
}
