/*
 * Holds the four fields of an RSS textInput block and converts them to and from XML through an
 * in-memory XmlDocument. Every Save overload builds a detached textInput element via
 * Save(XmlDocument), attaches it as the document root and writes the document to the given target.
 * Every Load overload parses the source into a document and reads the children of its first node.
 * Only non-empty fields are written, and loading changes only the fields whose elements are
 * present.
 */
using System.IO;
using System.Xml;
using Debug = Evdador.Diagnostics.Debug;

namespace Evdador.Xml.Rss
{
    public class TextInput
    {
        #region Fields (4)

        private string m_title;

        private string m_description;

        private string m_name;

        private string m_link; 

        #endregion Fields 

        #region Properties (4)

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

        #endregion Properties 

        #region Constructors (2) 

        public TextInput()
        {
            
        }

        /// <summary>
        /// Stores the values as given; nulls are allowed and simply make Save leave those elements
        /// out.
        /// </summary>
        public TextInput(string title, string description, string name, string link)
        {
            m_title         = title;
            m_description   = description;
            m_name          = name;
            m_link          = link;
        } 

        #endregion Constructors 

        #region Methods (15) 

        /// <summary>
        /// Each call uses a fresh XmlDocument, so the written output holds only the textInput
        /// element as its root.
        /// </summary>
        public void Save(XmlWriter xmlWriter)
        {
            XmlDocument xmlDoc      = new XmlDocument();
            XmlElement textInput    = Save(xmlDoc);

            if(textInput != null) {
                xmlDoc.AppendChild(textInput);
                xmlDoc.Save(xmlWriter);
            } // end if
        }

        public void Save(TextWriter textWriter)
        {
            XmlDocument xmlDoc      = new XmlDocument();
            XmlElement textInput    = Save(xmlDoc);

            if(textInput != null) {
                xmlDoc.AppendChild(textInput);
                xmlDoc.Save(textWriter);
            } // end if
        }

        public void Save(Stream outStream)
        {
            XmlDocument xmlDoc      = new XmlDocument();
            XmlElement textInput    = Save(xmlDoc);

            if(textInput != null) {
                xmlDoc.AppendChild(textInput);
                xmlDoc.Save(outStream);
            } // end if
        }

        /// <summary>
        /// Children are appended in a fixed order (title, description, name, link), and any field
        /// that is null or empty is left out. The returned element belongs to xmlDoc but is not yet
        /// attached to it, so the caller decides where it goes.
        /// </summary>
        public XmlElement Save(XmlDocument xmlDoc)
        {
            XmlElement textInput    = xmlDoc.CreateElement("textInput"); 
            XmlElement title        = CreateTitleElement(xmlDoc);
            XmlElement description  = CreateDescriptionElement(xmlDoc);
            XmlElement name         = CreateNameElement(xmlDoc);
            XmlElement link         = CreateLinkElement(xmlDoc);

            if(title != null) {
            	textInput.AppendChild(title);
            } // end if

            if(description != null) {
                textInput.AppendChild(description);
            } // end if

            if(name != null) {
                textInput.AppendChild(name);
            } // end if

            if(link != null) {
                textInput.AppendChild(link);
            } // end if

            return textInput;
        }

        /// <summary>
        /// Returns null for a null or empty Title so the caller can skip it; the same rule holds
        /// for the three sibling helpers below.
        /// </summary>
        private XmlElement CreateTitleElement(XmlDocument xmlDoc)
        {
            if(string.IsNullOrEmpty(Title)) {
                return null;
            } else {
                XmlElement title = xmlDoc.CreateElement("title");
                title.InnerText = Title;
                return title;
            } // end if
        }

        private XmlElement CreateDescriptionElement(XmlDocument xmlDoc)
        {
            if(string.IsNullOrEmpty(Description)) {
                return null;
            } else {
                XmlElement description = xmlDoc.CreateElement("description");
                description.InnerText = Description;
                return description;
            } // end if
        }

        private XmlElement CreateNameElement(XmlDocument xmlDoc)
        {
            if(string.IsNullOrEmpty(Name)) {
                return null;
            } else {
                XmlElement name = xmlDoc.CreateElement("name");
                name.InnerText = Name;
                return name;
            } // end if
        }

        private XmlElement CreateLinkElement(XmlDocument xmlDoc)
        {
            if(string.IsNullOrEmpty(Link)) {
                return null;
            } else {
                XmlElement link = xmlDoc.CreateElement("link");
                link.InnerText = Link;
                return link;
            } // end if
        }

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
        /// Reads only the document's root element, taken as the textInput element; its
        /// attributes are not read.
        /// </summary>
        public void Load(XmlDocument xmlDoc)
        {
            Load(xmlDoc.DocumentElement);
        }

        public void Load(XmlNode itemNode)
        {
            LoadChildNodes(itemNode);
        }

        /// <summary>
        /// Every direct child is passed to LoadNode; grandchildren are not visited except through
        /// InnerText.
        /// </summary>
        private void LoadChildNodes(XmlNode node)
        {
            foreach(XmlNode childNode in node.ChildNodes) {
                LoadNode(childNode);
            } // end foreach
        }


        /// <summary>
        /// Matching is by exact, case-sensitive element name, and unknown names are ignored; a
        /// later duplicate overwrites an earlier one. Fields with no matching element keep their
        /// previous value, so an empty Title saved and then loaded into a new TextInput comes back
        /// null, because no title element was written.
        /// </summary>
        private void LoadNode(XmlNode node)
        {
            switch(node.Name)
            {
                case "title":
                    // InnerText joins all text beneath the node, so markup nested inside title is
                    // flattened to plain text.
                    Title = node.InnerText;
                    break;
                case "description":
                    Description = node.InnerText;
                    break;
                case "name":
                    Name = node.InnerText;
                    break;
                case "link":
                    Link = node.InnerText;
                    break;
            } // end switch
        }

        #endregion Methods 
    }
}
