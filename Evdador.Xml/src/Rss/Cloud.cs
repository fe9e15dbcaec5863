/*
 * Holds the five settings of an RSS cloud element and converts them to and from a cloud XML
 * element. Every Save overload builds that element in a new XmlDocument through Save(XmlDocument)
 * and writes the document out. Every Load overload parses into an XmlDocument, takes its root
 * element as the cloud element and copies its attributes into the properties. Both directions use
 * the same attribute names, so a saved cloud loads back with the same values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Evdador.Xml.Rss {
	public class Cloud {
		private string m_domain;
		public string Domain {
			get { return m_domain; }
			set { m_domain = value; }
		}
		private int m_port;
		public int Port {
			get { return m_port; }
			set { m_port = value; }
		}
		private string m_path;
		public string Path {
			get { return m_path; }
			set { m_path = value; }
		}
		private string m_registeredProcedure;
		public string RegisteredProcedure {
			get { return m_registeredProcedure; }
			set { m_registeredProcedure = value; }
		}
		private string m_protocol;
		public string Protocol {
			get { return m_protocol; }
			set { m_protocol = value; }
		}

		public Cloud() {

		}

		public Cloud(string domain, int port, string path, string registeredProcedure, string protocol) {
			m_domain = domain;
			m_port = port;
			m_path = path;
			m_registeredProcedure = registeredProcedure;
			m_protocol = protocol;
		}

		/// <summary>
		/// The element becomes the document's root before the whole document is written to the
		/// target.
		/// </summary>
		public void Save(XmlWriter xmlWriter) {
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlCloud = Save(xmlDoc);
			if (xmlCloud != null) {
				xmlDoc.AppendChild(xmlCloud);
				xmlDoc.Save(xmlWriter);
			}
		}

		public void Save(TextWriter textWriter) {
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlCloud = Save(xmlDoc);
			if (xmlCloud != null) {
				xmlDoc.AppendChild(xmlCloud);
				xmlDoc.Save(textWriter);
			}
		}

		public void Save(Stream outStream) {
			XmlDocument xmlDoc = new XmlDocument();
			XmlElement xmlCloud = Save(xmlDoc);
			if (xmlCloud != null) {
				xmlDoc.AppendChild(xmlCloud);
				xmlDoc.Save(outStream);
			}
		}

		/// <summary>
		/// Returns an element owned by xmlDoc but not yet attached; the caller must append it.
		/// Domain, path and registerProcedure are left out when null or empty, and port is left out
		/// when it is 0. Protocol is always added.
		/// </summary>
		public XmlElement Save(XmlDocument xmlDoc) {
			XmlElement retVal = xmlDoc.CreateElement("cloud");
			XmlAttribute domainAttr = CreateDomainAttribute(xmlDoc);
			XmlAttribute portAttr = CreatePortAttribute(xmlDoc);
			XmlAttribute pathAttr = CreatePathAttribute(xmlDoc);
			XmlAttribute registeredProcedureAttr = CreateRegisteredProcedureAttribute(xmlDoc);
			XmlAttribute protocolAttr = CreateProtocolAttribute(xmlDoc);
			if (domainAttr != null) {
				retVal.Attributes.Append(domainAttr);
			}
			if (portAttr != null) {
				retVal.Attributes.Append(portAttr);
			}
			if (pathAttr != null) {
				retVal.Attributes.Append(pathAttr);
			}
			if (registeredProcedureAttr != null) {
				retVal.Attributes.Append(registeredProcedureAttr);
			}
			if (protocolAttr != null) {
				retVal.Attributes.Append(protocolAttr);
			}
			return retVal;
		}

		private XmlAttribute CreateDomainAttribute(XmlDocument xmlDoc) {
			if (string.IsNullOrEmpty(Domain)) {
				return null;
			}
			XmlAttribute attr = xmlDoc.CreateAttribute("domain");
			attr.InnerText = Domain;
			return attr;
		}

		private XmlAttribute CreatePortAttribute(XmlDocument xmlDoc) {
			if (Port == 0) {
				return null;
			}
			XmlAttribute attr = xmlDoc.CreateAttribute("port");
			attr.InnerText = Port.ToString();
			return attr;
		}

		private XmlAttribute CreatePathAttribute(XmlDocument xmlDoc) {
			if (string.IsNullOrEmpty(Path)) {
				return null;
			}
			XmlAttribute attr = xmlDoc.CreateAttribute("path");
			attr.InnerText = Path;
			return attr;
		}

		private XmlAttribute CreateRegisteredProcedureAttribute(XmlDocument xmlDoc) {
			if (string.IsNullOrEmpty(RegisteredProcedure)) {
				return null;
			}
			// The XML name is registerProcedure, not the property name. LoadAttribute matches the
			// same spelling, which keeps round trips working.
			XmlAttribute attr = xmlDoc.CreateAttribute("registerProcedure");
			attr.InnerText = RegisteredProcedure;
			return attr;
		}

		private XmlAttribute CreateProtocolAttribute(XmlDocument xmlDoc) {
			XmlAttribute attr = xmlDoc.CreateAttribute("protocol");
			attr.InnerText = Protocol;
			return attr;
		}

		/// <summary>
		/// Parses with the reader as the caller configured it. The TextReader and Stream overloads
		/// set XmlResolver to null, so external resources such as a DTD are not resolved while
		/// parsing.
		/// </summary>
		public void Load(XmlReader xmlReader) {
			XmlDocument doc = new XmlDocument();
			doc.Load(xmlReader);
			Load(doc);
		}

		public void Load(TextReader textReader) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(textReader);
			Load(doc);
		}

		public void Load(Stream inStream) {
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.Load(inStream);
			Load(doc);
		}

		public void Load(XmlDocument xmlDoc) {
			Load(xmlDoc.DocumentElement);
		}

		/// <summary>
		/// Only the node's attributes are read. Properties whose attribute is absent keep their
		/// current values, so loading into a used instance merges rather than resets.
		/// </summary>
		public void Load(XmlNode itemNode) {
			LoadAttributes(itemNode);
		}

		private void LoadAttributes(XmlNode node) {
			System.Collections.IEnumerator enumerator = node.Attributes.GetEnumerator();
			while (enumerator.MoveNext()) {
				LoadAttribute((XmlNode)enumerator.Current);
			}
		}

		/// <summary>
		/// Attribute names not listed here are ignored.
		/// </summary>
		private void LoadAttribute(XmlNode node) {
			switch (node.Name) {
				case "domain":
					Domain = node.InnerText;
					break;
				case "port":
					// A port that int.Parse rejects is swallowed, and Port keeps its previous
					// value, which is 0 on a new instance.
					try {
						Port = int.Parse(node.InnerText);
					}
					catch (Exception) {
					}
					break;
				case "path":
					Path = node.InnerText;
					break;
				case "protocol":
					Protocol = node.InnerText;
					break;
				case "registerProcedure":
					RegisteredProcedure = node.InnerText;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Multi-line text for display, one property per line. An unset port shows as 0.
		/// </summary>
		public override string ToString() {
			return "Domain " + Domain + "\nPort " + Port.ToString() + "\nPath" + Path + "\nProtocol " + Protocol + "\nRegistered Procedure " + RegisteredProcedure;
		}
	}
}
