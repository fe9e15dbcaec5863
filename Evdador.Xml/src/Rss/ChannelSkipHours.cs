/*
 * Holds the RSS skipHours setting as 24 flags, one per hour from 0 to 23, and converts it to and
 * from a skipHours element with one hour child per set flag. Save(XmlDocument) builds the element,
 * and the writer, text and stream overloads wrap it in a fresh document. Load reads the child
 * nodes of the document's root element. Enumeration yields all 24 flags in hour order.
 */
using System;
using System.IO;
using System.Xml;
using System.Collections;


namespace Evdador.Xml.Rss
{
    public class ChannelSkipHours : IEnumerable
    {
        #region Members
        /// <summary>
        /// The index is the hour. The length of 24 is also assumed by ChannelSkipHoursEnumerator,
        /// which stops after index 23.
        /// </summary>
        private bool[] m_hours = new bool[24];
        #endregion

        #region Initialisation and clean-up
        public ChannelSkipHours()
        {
            Reset();
        }
        #endregion

        #region Indexers, properties and conversion operators
        /// <summary>
        /// Indexes outside 0 to 23 throw IndexOutOfRangeException from the array.
        /// </summary>
        public bool this[int index]
        {
            get
            {
                return m_hours[index];
            }

            set
            {
                m_hours[index] = value;
            }
        }
        #endregion

        #region Skip hour management
        public void Reset()
        {
            Reset(false);
        }


        /// <summary>
        /// Sets every hour to value; Reset() with no argument clears them all.
        /// </summary>
        public void Reset(bool value)
        {
            for (int x = 0; x < m_hours.Length; x++)
                m_hours[x] = value;
        }
        #endregion

        #region Implementation of IEnumerable
        public ChannelSkipHoursEnumerator GetEnumerator()
        {
            return new ChannelSkipHoursEnumerator(this);
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return new ChannelSkipHoursEnumerator(this);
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
            bool noSkipHours = true;

            // Check to see if there any skip hours to save. If there are none, simply return
            // null
            foreach(bool hour in m_hours)
            {
                if (hour == true)
                {
                    noSkipHours = false;
                    break;
                }
            }

            if (noSkipHours == true)
                return null;

            XmlElement itemElement;
            XmlElement hourElement;

            // Create the main parent element for this data type
            itemElement = xmlDoc.CreateElement("skipHours");

            // Output all the skipping hours
            int index = 0;

            // Hours are written in ascending order with their index as text: flags at 3 and 22
            // give <hour>3</hour> then <hour>22</hour>.
            foreach(bool hour in m_hours)
            {
                if (hour == true)
                {
                    // Create a new element
                    hourElement = xmlDoc.CreateElement("hour");
                    hourElement.InnerText = index.ToString();
                    itemElement.AppendChild(hourElement);
                }

                index++;
            }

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
            Load(xmlDoc.DocumentElement);
        }


        public void Load(XmlNode itemNode)
        {
            LoadChildNodes(itemNode);
        }


        /// <summary>
        /// Loading sets flags but never clears them, so call Reset first to replace the hours
        /// rather than merge with them.
        /// </summary>
        private void LoadChildNodes(XmlNode node)
        {
            IEnumerator xmlElementEnum = node.ChildNodes.GetEnumerator();

            while (xmlElementEnum.MoveNext())
            {
                LoadNode((XmlNode)xmlElementEnum.Current);
            }
        }


        /// <summary>
        /// Text that does not parse as an integer, or an hour outside 0 to 23, throws inside the
        /// try and is ignored. Bad entries and whitespace nodes therefore leave the flags
        /// unchanged.
        /// </summary>
        private void LoadNode(XmlNode node)
        {
            try
            {
                int hour = Int32.Parse(node.InnerText);
                m_hours[hour] = true;
            }
            catch(System.Exception)
            {
            }
        }
        #endregion
    }
}
