/*
 * Reads and writes an RSS guid element whose text is Value and whose isPermaLink attribute is
 * IsPermaLink, true by default. Save(XmlDocument) builds the element and returns null when Value
 * is null. The writer, text and stream overloads wrap that element in a fresh document, and write
 * nothing when it is null. The Load overloads parse the input into a document and read its root
 * element.
 */
using System;
using System.Xml;
using System.IO;


namespace Evdador.Xml.Rss
{
	public class Guid
	{
		#region Members
		private bool    m_isPermaLink = true;
		private string  m_value;
		#endregion

		#region Initialisation and clean-up
		public Guid()
		{
			// by default we are a permalink
		}


		public Guid(String value, bool isPermaLink)
		{
			m_value = value;
			m_isPermaLink = isPermaLink;
		}
        #endregion

        #region Public Properties
        public bool IsPermaLink
        {
            get {
                return m_isPermaLink;
            }

            set {
                m_isPermaLink = value;
            }
        }


		public string Value
		{
			get {
                return m_value;
            }

			set {
                m_value = value;
            }
		}
		#endregion

		#region Save
		public void Save(XmlWriter xmlWriter)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlElement = Save(xmlDoc);

			if (xmlElement != null) {

				xmlDoc.AppendChild(xmlElement);
				xmlDoc.Save(xmlWriter);
			}
		}


		public void Save(TextWriter textWriter)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlElement = Save(xmlDoc);

			if (xmlElement != null) {

				xmlDoc.AppendChild(xmlElement);
				xmlDoc.Save(textWriter);
			}
		}


		public void Save(Stream outStream)
		{
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlElement = Save(xmlDoc);

			if (xmlElement != null) {

				xmlDoc.AppendChild(xmlElement);
				xmlDoc.Save(outStream);
			}
		}


		public XmlElement Save(XmlDocument xmlDoc)
		{
			XmlElement itemElement;
			XmlAttribute xmlAttribute;

            if (Value == null) {
                return null;
            }

			itemElement = xmlDoc.CreateElement("guid");
			itemElement.InnerText = Value;


			xmlAttribute = CreateIsPermaLinkAttribute(xmlDoc);

			if (xmlAttribute != null) {
				itemElement.Attributes.Append(xmlAttribute);
			}

			return itemElement;
		}


		private XmlAttribute CreateIsPermaLinkAttribute(XmlDocument xmlDoc)
		{
			XmlAttribute xmlAttribute = xmlDoc.CreateAttribute("isPermaLink");
			xmlAttribute.InnerText = IsPermaLink.ToString().ToLower();
			return xmlAttribute;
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
			// We assume that the root element is where the guid data
			// resides
			Load(xmlDoc.DocumentElement);
		}


		/// <summary>
		/// InnerText joins all descendant text. IsPermaLink keeps its previous value when the node
		/// has no isPermaLink attribute, so loading into a reused object does not reset it to true.
		/// </summary>
		public void Load(XmlNode itemNode)
		{
			Value = itemNode.InnerText;
			LoadAttributes(itemNode);
		}


		private void LoadAttributes(XmlNode node)
		{
			System.Collections.IEnumerator xmlElementEnum = node.Attributes.GetEnumerator();

			while (xmlElementEnum.MoveNext()) {
				LoadAttribute((XmlNode)xmlElementEnum.Current);
			}
		}
		
		
		/// <summary>
		/// Attributes other than isPermaLink are ignored.
		/// </summary>
		private void LoadAttribute(XmlNode node)
		{
			switch (node.Name)
			{
				case "isPermaLink":
					// Only the exact text "true" sets IsPermaLink; any other value, including
					// other casings, sets it false.
					IsPermaLink = (node.InnerText == "true" ? true : false);
					break;

				default:
					break;
			}
		}
		#endregion

		#region ToString
		public override string ToString()
		{
			// Produces two lines, for example "isPermaLink True" and " GUID abc".
			return "isPermaLink " + IsPermaLink + "\n" + " GUID " + Value;
		}
		#endregion
	}
}
