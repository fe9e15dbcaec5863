/*
 * Holds an RSS source, whose element text is the source name and whose url attribute links to it,
 * and converts it to and from XML. Save(XmlDocument) returns null unless both Value and Url are
 * non-null, and each writer or stream Save overload then writes nothing. Each Load overload ends
 * in Load(XmlNode), which takes the node's text as Value and its url attribute as Url.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace Evdador.Xml.Rss
{
    /// <summary>
    /// Summary description for Source.
    /// </summary>
    public class Source
    {
        // Data
        private string m_value;
        private string m_url;
        
        public string Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        public Source()
        {
        }

        public Source(string value, string url)
        {
            m_url = url;
            m_value = value;
        }

        #region Save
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
        /// Writes the contents of this source instance to the xmlDoc
        /// and returns the source element.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument this element belongs to.</param>
        /// <returns>A XmlElement.</returns>
        public XmlElement Save(XmlDocument xmlDoc)
        {
            // Only null is rejected, so an empty Value still produces an element with no text.
            if (Value == null)
            {
                return null;
            }

            XmlElement element = xmlDoc.CreateElement("source");            
            element.InnerText = this.Value;

            XmlAttribute urlAttribute = CreateUrlAttribute(xmlDoc);

            // The element is built before the URL check, but a missing URL discards it; a source
            // with text and no URL is never written.
            if(urlAttribute != null)
            {   
                element.Attributes.Append(urlAttribute);
            }
            else
            {
                // A Source element requires the URL attribute to be considered valid
                return null;
            }

            return element;
        }


        private XmlAttribute CreateUrlAttribute(XmlDocument xmlDoc)
        {
            if (Url == null)
            {
                return null;
            }
            
            XmlAttribute attribute = xmlDoc.CreateAttribute("url");
            attribute.InnerText = this.Url;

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
            // The source must be the document's root element.
            Load(xmlDoc.DocumentElement);
        }

       
        public void Load(XmlNode itemNode)
        {	
            // InnerText joins the text of all descendants, so markup nested inside the source
            // element is flattened into Value.
            this.Value = itemNode.InnerText;
            LoadAttributes(itemNode);
		}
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
            // Names are compared exactly, so other attributes, or a url attribute spelt with a
            // prefix or different case, are ignored and leave Url unchanged.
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
			// Debug text on two lines: the URL, then the source name.
			return "Url " + Url + "\nSource " + Value;
		}
        
	}
}
