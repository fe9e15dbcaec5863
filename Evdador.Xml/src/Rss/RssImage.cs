/*
 * Holds the fields of an RSS channel image and converts them to and from an XML image element.
 * Every Save overload builds the element through Save(XmlDocument). That method asks one private
 * helper per child and appends only the non-null results, so children always appear in the order
 * url, title, link, width, height, description. Every Load overload parses its source into an
 * XmlDocument and ends in Load(XmlNode), which walks the node's children and copies matching text
 * into the properties. The Width and Height setters clamp their input, so every path that assigns
 * them keeps the stored values in range, including the six-argument constructor.
 */
using System.Collections.Generic;
using System.Xml;
using System.Collections;
using System.IO;

namespace Evdador.Xml.Rss
{
    /// <summary>
    /// An image container for an RSS Channel element.
    /// </summary>
    public class RssImage
    {
        private string m_url;
        private string m_title;
        private string m_link;
        /// <summary>
        /// Starts at zero, which the setter keeps as zero; Save leaves out the width element while
        /// it is zero.
        /// </summary>
        private int m_width;
        /// <summary>
        /// Starts at zero like the width, and Save leaves out the height element while it is zero.
        /// </summary>
        private int m_height;
        private string m_description;

        /// <summary>
        /// Gets or sets the URL to the GIF, JPEG or PNG image.
        /// </summary>
        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        /// <summary>
        /// Gets or sets the title of the image.
        /// </summary>
        /// <remarks>
        /// Used as the Alt attribute in the RSS XML.
        /// </remarks>
        public string Title
        {
            get { return m_title; }
            set { m_title = value; }
        }

        /// <summary>
        /// Gets or sets the link to the content that the
        /// image represents.
        /// </summary>
        public string Link
        {
            get { return m_link; }
            set { m_link = value; }
        }

        /// <summary>
        /// Gets or sets the width of the image.
        /// </summary>
        /// <remarks>
        /// The maximum width of the image is 144 pixels
        /// and the default is 88 pixels.
        /// </remarks>
        public int Width
        {
            get { return m_width; }
            set
            {
                // Values above the maximum are cut to it, so 200 is stored as 144.
                if (value > 144)
                {
                    value = 144;
                }
                // Negative values fall back to the default, so -5 is stored as 88. Zero passes
                // through unchanged and later makes Save omit the width element.
                if (value < 0)
                {
                    value = 88;
                }
                m_width = value;
            }
        }

        /// <summary>
        /// Gets or sets the height of the image.
        /// </summary>
        /// <remarks>
        /// The maximum height of the image is 400 pixels the 
        /// and the default is 31 pixels.
        /// </remarks>
        public int Height
        {
            get { return m_height; }
            set
            {
                // Values above the maximum are cut to it, so 500 is stored as 400.
                if (value > 400)
                {
                    value = 400;
                }
                // Negative values fall back to the default, so -1 is stored as 31. Zero is kept as
                // zero and Save then omits the height element.
                if (value < 0)
                {
                    value = 31;
                }
                m_height = value;
            }
        }

        /// <summary>
        /// Gets or sets the description to display when the image is selected
        /// on the certain RSS Reader, such as newsgator.
        /// </summary>
        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public RssImage()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url">the source for the image.</param>
        /// <param name="title">the title of the image.</param>
        /// <param name="link">the link the the content that the image is linked to.</param>
        public RssImage(string url, string title, string link)
        {
            this.Url = url;
            this.Title = title;
            this.Link = link;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="url">the source for the image.</param>
        /// <param name="title">the title of the image.</param>
        /// <param name="link">the link the the content that the image is linked to.</param>
        /// <param name="width">image width.</param>
        /// <param name="height">image height.</param>
        /// <param name="description">image description.</param>
        public RssImage(string url, string title, string link, int width, int height, string description)
            : this(url, title, link)
        {
            // Assigning through the setters applies the clamping, so a width of 300 is stored as
            // 144 and a height of -1 as 31.
            this.Width = width;
            this.Height = height;
            this.Description = description;
        }

        /// <summary>
        /// Saves the output to XML.
        /// </summary>
        /// <param name="xmlWriter">the XmlWriter instance.</param>
        public void Save(XmlWriter xmlWriter)
        {
            // A fresh document is needed because the element must be created by the document it is
            // appended to; here the image element becomes that document's root.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement element = Save(xmlDoc);
            if (element != null)
            {
                xmlDoc.AppendChild(element);
                xmlDoc.Save(xmlWriter);
            }
        }

        /// <summary>
        /// Saves the output to XML.
        /// </summary>
        /// <param name="textWriter">a TextWriter instance.</param>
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
        /// Saves the output to XML.
        /// </summary>
        /// <param name="outStream">a Stream instance.</param>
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
        /// Saves the output to XML.
        /// </summary>
        /// <param name="xmlDoc">the XmlDocument instance.</param>
        public XmlElement Save(XmlDocument xmlDoc)
        {
            // The element is created by xmlDoc but not attached to it, so the caller chooses where
            // it goes; the writer and stream overloads make it the root.
            XmlElement imageElement = xmlDoc.CreateElement("image");

            XmlElement urlElement = CreateUrlElement(xmlDoc);
            XmlElement titleElement = CreateTitleElement(xmlDoc);
            XmlElement linkElement = CreateLinkElement(xmlDoc);
            XmlElement widthElement = CreateWidthElement(xmlDoc);
            XmlElement heightElement = CreateHeightElement(xmlDoc);
            XmlElement descriptionElement = CreateDescriptionElement(xmlDoc);

            // The url, title and link helpers always return an element, so those three are always
            // written. The width, height and description helpers may return null, and then that
            // child is skipped.
            if (urlElement != null)
            {
                imageElement.AppendChild(urlElement);
            }
            if (titleElement != null)
            {
                imageElement.AppendChild(titleElement);
            }
            if (linkElement != null)
            {
                imageElement.AppendChild(linkElement);
            }
            if (widthElement != null)
            {
                imageElement.AppendChild(widthElement);
            }
            if (heightElement != null)
            {
                imageElement.AppendChild(heightElement);
            }
            if (descriptionElement != null)
            {
                imageElement.AppendChild(descriptionElement);
            }

            return imageElement;
        }

        private XmlElement CreateUrlElement(XmlDocument xmlDoc)
        {
            XmlElement element = xmlDoc.CreateElement("url");
            element.InnerText = this.Url;
            return element;
        }

        private XmlElement CreateTitleElement(XmlDocument xmlDoc)
        {
            XmlElement element = xmlDoc.CreateElement("title");
            element.InnerText = this.Title;
            return element;
        }

        private XmlElement CreateLinkElement(XmlDocument xmlDoc)
        {
            XmlElement element = xmlDoc.CreateElement("link");
            element.InnerText = this.Link;
            return element;
        }

        private XmlElement CreateWidthElement(XmlDocument xmlDoc)
        {
            // A width of zero means no width was set, so the element is left out rather than
            // written as 0.
            if (this.Width > 0)
            {
                XmlElement element = xmlDoc.CreateElement("width");
                element.InnerText = this.Width.ToString();
                return element;
            }
            else
            {
                return null;
            }
        }

        private XmlElement CreateHeightElement(XmlDocument xmlDoc)
        {
            // As with the width, zero means unset and no height element is produced.
            if (this.Height > 0)
            {
                XmlElement element = xmlDoc.CreateElement("height");
                element.InnerText = this.Height.ToString();
                return element;
            }
            else
            {
                return null;
            }
        }

        private XmlElement CreateDescriptionElement(XmlDocument xmlDoc)
        {
            // Only null leaves the element out; an empty string still produces an empty
            // description element.
            if (this.Description != null)
            {
                XmlElement element = xmlDoc.CreateElement("description");
                element.InnerText = this.Description;
                return element;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Loads an RssImage from an XML source.
        /// </summary>
        /// <param name="xmlReader">the XmlReader instance.</param>
        public void Load(XmlReader xmlReader)
        {
            // The whole source is parsed before any property changes, so a parse error leaves this
            // image exactly as it was.
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(xmlReader);
            Load(xmlDoc);
        }

        /// <summary>
        /// Loads an RssImage from an XML source.
        /// </summary>
        /// <param name="textReader">the TextReader instance.</param>
        public void Load(TextReader textReader)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(textReader);
            Load(xmlDoc);
        }

        /// <summary>
        /// Loads an RssImage from an XML source.
        /// </summary>
        /// <param name="inStream">the Stream instance.</param>
        public void Load(Stream inStream)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(inStream);
            Load(xmlDoc);
        }

        /// <summary>
        /// Loads an RssImage from an XML source.
        /// </summary>
        /// <param name="xmlDoc">the XmlDocument instance.</param>
        public void Load(XmlDocument xmlDoc)
        {
            // The document's root element is taken as the image node, and its children are read.
            Load(xmlDoc.DocumentElement);
        }

        /// <summary>
        /// Loads an RssImage from an XML source.
        /// </summary>
        /// <param name="itemNode">XML image node.</param>
        public void Load(XmlNode itemNode)
        {
            LoadChildNodes(itemNode);
        }

        private void LoadChildNodes(XmlNode node)
        {
            // Every child node goes to LoadNode, including text or comment nodes, and LoadNode
            // ignores any name it does not match.
            IEnumerator enumerator = node.ChildNodes.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LoadNode(enumerator.Current as XmlNode);
            }
        }

        private void LoadNode(XmlNode node)
        {
            // Matching is by exact, case-sensitive name. Any other child, or a width or height
            // that is not a whole number, leaves its property unchanged, so an instance that is
            // loaded twice keeps its earlier value there. If a name repeats, the last occurrence
            // wins.
            switch (node.Name)
            {
                case "url":
                    this.Url = node.InnerText;
                    break;
                case "title":
                    this.Title = node.InnerText;
                    break;
                case "link":
                    this.Link = node.InnerText;
                    break;
                case "width":
                    if (int.TryParse(node.InnerText, out int width))
                        this.Width = width;
                    break;
                case "height":
                    if (int.TryParse(node.InnerText, out int height))
                        this.Height = height;
                    break;
                case "description":
                    this.Description = node.InnerText;
                    break;
            }
        }

        /// <summary>
        /// Formatted method that outputs the properties of the current RssImage instance.
        /// </summary>
        public override string ToString()
        {
            // Fields are joined with \n line breaks, and a null string shows as nothing after its
            // label.
            return "URL " + this.Url +
                "\nTitle " + this.Title +
                "\nLink " + this.Link +
                "\nWidth " + this.Width.ToString() +
                "\nHeight " + this.Height.ToString() +
                "\nDescription " + this.Description;
        }
    }
}
