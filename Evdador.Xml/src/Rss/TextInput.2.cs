/*
 * Holds an RSS textInput block made of title, description, name and link, and converts it to and
 * from XML. Save(XmlDocument) always returns an element and adds a child only for each field that
 * is neither null nor empty, so an empty instance yields a bare textInput element. Each Load
 * overload reaches Load(XmlNode), which reads the node's child elements by name.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;

namespace Evdador.Xml.Rss
{
    /// <summary>
    /// Summary description for TextInput.
    /// </summary>
    public class TextInput
    {
        // Data
        private string m_title;
        private string m_description;
        private string m_name;
        private string m_link;

		public string Title
		{
            get { return m_title; }
            set { m_title = value; }
		}

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
		}

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
		}

        public string Link
        {
            get { return m_link; }
            set { m_link = value; }
        }

        
        public TextInput()
        {
        }

        /// <summary>
        /// Arguments may be null or empty; such fields are simply left out when saving.
        /// </summary>
        public TextInput(string title, string description, string name, string link)
        {
            m_title = title;
            m_description = description;
            m_name = name;
            m_link = link;
        }
        #region Save
        public void Save(XmlWriter xmlWriter)
        {
            // The null check in these wrappers never skips here, because Save(XmlDocument) never
            // returns null.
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
        /// Writes the contents of this textInput instance to the xmlDoc
        /// and returns the textInput element.
        /// </summary>
        /// <param name="xmlDoc">XmlDocument this element belongs to.</param>
        /// <returns>A XmlElement.</returns>
        public XmlElement Save(XmlDocument xmlDoc)
        {
            // Children are always appended in the order title, description, name, link, whatever
            // the order in which they were loaded.
            XmlElement element = xmlDoc.CreateElement("textInput");

            XmlElement titleElement = CreateTitleElement(xmlDoc);
            XmlElement descriptionElement = CreateDescriptionElement(xmlDoc);
            XmlElement nameElement = CreateNameElement(xmlDoc);
            XmlElement linkElement = CreateLinkElement(xmlDoc);

            if (titleElement != null)
            {
                element.AppendChild(titleElement);
            }

            if (descriptionElement != null)
            {
                element.AppendChild(descriptionElement);
            }

            if (nameElement != null)
            {
                element.AppendChild(nameElement);
            }

            if (linkElement != null)
            {
                element.AppendChild(linkElement);
            }

            // Never null, unlike the enclosure and source builders, so even an instance with no
            // fields set is written.
            return element;
        }

        private XmlElement CreateTitleElement(XmlDocument xmlDoc)
        {
            // Empty strings count as absent, so a field set to "" is not written and stays unset
            // after a save and reload.
            if (String.IsNullOrEmpty(Title))
            {
                return null;
            }

            XmlElement element = xmlDoc.CreateElement("title");
            element.InnerText = this.Title;

            return element;
        }

        private XmlElement CreateDescriptionElement(XmlDocument xmlDoc)
        {
            if (String.IsNullOrEmpty(Description))
            {
                return null;
            }

            XmlElement element = xmlDoc.CreateElement("description");
            element.InnerText = this.Description;

            return element;
        }

        private XmlElement CreateNameElement(XmlDocument xmlDoc)
        {
            if (String.IsNullOrEmpty(Name))
            {
                return null;
            }

            XmlElement element = xmlDoc.CreateElement("name");
            element.InnerText = this.Name;

            return element;
        }

        private XmlElement CreateLinkElement(XmlDocument xmlDoc)
        {
            if (String.IsNullOrEmpty(Link))
            {
                return null;
            }

            XmlElement element = xmlDoc.CreateElement("link");
            element.InnerText = this.Link;

            return element;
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

        /// <summary>
        /// Reads from the document's root element, so a leading declaration or comment node is
        /// passed over in favour of the textInput element.
        /// </summary>
        public void Load(XmlDocument xmlDoc)
        {
            Load(xmlDoc.DocumentElement);
        }

        public void Load(XmlNode itemNode)
        {
            // Only direct children are examined, so fields nested deeper are not found.
            LoadChildNodes(itemNode);
        }

        private void LoadChildNodes(XmlNode node)
        {
            // Children are handled in document order, so when an element name repeats, the last
            // one wins. For example, two title children leave Title holding the second.
            System.Collections.IEnumerator enumerator = node.ChildNodes.GetEnumerator();

            while (enumerator.MoveNext())
            {
                LoadNode((XmlNode)enumerator.Current);
            }
        }

        private void LoadNode(XmlNode node)
        {
            // Matching uses the node's full name and is case-sensitive, so "Title" or a prefixed
            // "x:title" is ignored. Comment and text nodes also fall through, and any field whose
            // child is absent keeps its current value.
            switch (node.Name)
            {
                case "title":
                    // InnerText flattens any nested markup into plain text.
                    this.Title = node.InnerText;
                    break;
                case "description":
                    this.Description = node.InnerText;
                    break;
                case "name":
                    this.Name = node.InnerText;
                    break;
                case "link":
                    this.Link = node.InnerText;
                    break;
            }
        }
        #endregion
    }
}
