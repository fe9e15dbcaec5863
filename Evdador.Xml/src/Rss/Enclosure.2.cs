/*
 * Holds an RSS enclosure's url, length and type and converts it to and from XML. Each writer or
 * stream Save overload builds the element through Save(XmlDocument) and writes nothing when that
 * returns null. Null is returned unless Url and Type are non-null and Length is non-zero. Each
 * Load overload reduces to Load(XmlNode), which reads only the node's attributes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace Evdador.Xml.Rss
{
    /// <summary>
    /// Summary description for Enclosure.
    /// </summary>
    public class Enclosure
    {
        // Data
        private string m_url;
        /// <summary>
        /// Zero doubles as "unset": an enclosure with length 0 is never written.
        /// </summary>
        private long m_length;
        private string m_type;

        
		// Methods

        public string Url
		{
            get { return m_url; }
            set { m_url = value; }
		}

        public long Length
        {
            get { return m_length; }
            set { m_length = value; }
		}

        public string Type
        {
            get { return m_type; }
            set { m_type = value; }
        }

        public Enclosure(string url, long length, string type)
        {
            m_url = url;
            m_type = type;
            m_length = length;
        }

        public Enclosure()
        {
        }
        
        #region Save
		public void Save(XmlWriter xmlWriter)
		{    		
			XmlDocument xmlDoc = new XmlDocument();
            // The built element becomes the document's root, so the writer receives this single
            // element and nothing else.
            XmlElement element = Save(xmlDoc);

            if (element != null)
            {
                xmlDoc.AppendChild(element);
                xmlDoc.Save(xmlWriter);
            }
		}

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
		
        /// <summary>
        /// Writes the contents of this enclosure instance to the xmlDoc
        /// and returns the enclosure element.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument this element belongs to.</param>
        /// <returns>A XmlElement.</returns>
        public XmlElement Save(XmlDocument xmlDoc)
        {
            // The element is created before validation but is only attached by the caller, so a
            // null return leaves xmlDoc unchanged.
            XmlElement element = xmlDoc.CreateElement("enclosure");
            
            XmlAttribute urlAttribute = CreateUrlElement(xmlDoc);
            XmlAttribute typeAttribute = CreateTypeElement(xmlDoc);
            XmlAttribute lengthAttribute = CreateLengthElement(xmlDoc);

            // An enclosure is only valid when all 3 attributes are present
            if (urlAttribute == null || typeAttribute == null || lengthAttribute == null)
            {
                return null;
            }

            element.Attributes.Append(urlAttribute);
            element.Attributes.Append(typeAttribute);
            element.Attributes.Append(lengthAttribute);

            return element;
        }
        
        private XmlAttribute CreateUrlElement(XmlDocument xmlDoc)
        {
            if (Url == null)
            {
                return null;
            }
            
            XmlAttribute attribute = xmlDoc.CreateAttribute("url");
            attribute.InnerText = this.Url;

            return attribute;
        }
        

        private XmlAttribute CreateTypeElement(XmlDocument xmlDoc)
        {
            if (Type == null)
            {
                return null;
            }

            XmlAttribute attribute = xmlDoc.CreateAttribute("type");
            attribute.InnerText = this.Type;

            return attribute;
        }
        
        private XmlAttribute CreateLengthElement(XmlDocument xmlDoc)
        {
            // A zero length counts as absent, so the whole enclosure is dropped by
            // Save(XmlDocument).
            if (Length == 0L)
            {
                return null;
            }

            XmlAttribute attribute = xmlDoc.CreateAttribute("length");
            attribute.InnerText = this.Length.ToString();

            return attribute;
        }
        #endregion

        #region Load

		public void Load(XmlReader xmlReader)
		{    		
			XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load( xmlReader );

            Load(xmlDoc);
		}

        public void Load(TextReader textReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // Clearing the resolver stops the parser from fetching external DTDs or entities named
            // in the input.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load( textReader );

            Load(xmlDoc);
        }

        public void Load(Stream inStream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load( inStream );
    
            Load(xmlDoc);
        }

        public void Load(XmlDocument xmlDoc)
        {
            // DocumentElement is the root element, so the enclosure must be the document's root
            // for its attributes to be read.
            Load(xmlDoc.DocumentElement);
        }

        public void Load(XmlNode itemNode)
        {
			LoadAttributes(itemNode);
		}

        /// <summary>
        /// Attributes with other names are ignored, and absent ones leave their properties
        /// unchanged.
        /// </summary>
        private void LoadAttributes(XmlNode node)
        {
            System.Collections.IEnumerator enumerator = node.Attributes.GetEnumerator();

            while (enumerator.MoveNext())
            {
                LoadAttribute((XmlNode)enumerator.Current);
            }
        }

        private void LoadAttribute(XmlNode node)
        {
            switch (node.Name)
            {
                case "url":
                    this.Url = node.InnerText;
                    break;
                case "type":
                    this.Type = node.InnerText;
                    break;
                case "length":			
					try
					{
						// A length that fails to parse, for example "12 KB", is silently skipped,
						// so Length keeps its earlier value, 0 on a new instance.
						this.Length = Int64.Parse(node.InnerText);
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
			// A three-line text form, for example "Url x\ntype audio/mpeg\nLength 100".
			return "Url " + Url + "\ntype " + Type + "\nLength " + Length.ToString();
		}
	}
}
