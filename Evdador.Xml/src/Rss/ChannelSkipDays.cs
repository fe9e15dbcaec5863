/*
 * Tracks which weekdays an RSS channel asks readers to skip, as bits in one private value, and
 * reads or writes them as a skipDays element with day children. Each day property tests, sets or
 * clears its own bit, and None reports that no bit is set. Save(XmlDocument) returns null when no
 * day is set, and the writer overloads then emit nothing. Load only sets bits for recognised day
 * names, so it merges with days that are already set.
 */
namespace Evdador.Xml.Rss {
  using System;
  using System.Xml;

  public class ChannelSkipDays {
    #region Data Members
    #region Enums
    /// <summary>
    /// One bit per weekday, so any combination fits in one value: Monday and Friday together give
    /// 0x11.
    /// </summary>
    enum Days {
      None     = 0,
      Monday   = 0x1,
      Tuesday  = 0x2,
      Wednesday= 0x4,
      Thursday = 0x8,
      Friday   = 0x10,
      Saturday = 0x20,
      Sunday   = 0x40,
    }
    #endregion
    /// <summary>
    /// Starts empty, so a new instance reports None and saves nothing.
    /// </summary>
    private Days m_days = Days.None;
    #endregion
    #region Properties
    public bool Monday {
      get {
        // Masking isolates this day's bit, so other days being set does not affect the result.
        return (m_days & Days.Monday) == Days.Monday;
      }
      set {
        if (!value) {
          // Clearing uses the complement mask, which leaves the other six bits untouched. Setting
          // a day that is already set, or clearing one that is already clear, changes nothing.
          m_days = m_days & ~Days.Monday;
        }
        else {
          m_days = m_days | Days.Monday;
        }
      }
    }

    public bool Tuesday {
      get {
        return (m_days & Days.Tuesday) == Days.Tuesday;
      }
      set {
        if (!value) {
          m_days = m_days & ~Days.Tuesday;
        }
        else {
          m_days = m_days | Days.Tuesday;
        }
      }
    }

    public bool Wednesday {
      get {
        return (m_days & Days.Wednesday) == Days.Wednesday;
      }
      set {
        if (!value) {
          m_days = m_days & ~Days.Wednesday;
        }
        else {
          m_days = m_days | Days.Wednesday;
        }
      }
    }

    public bool Thursday {
      get {
        return (m_days & Days.Thursday) == Days.Thursday;
      }
      set {
        if (!value) {
          m_days = m_days & ~Days.Thursday;
        }
        else {
          m_days = m_days | Days.Thursday;
        }
      }
    }

    public bool Friday {
      get {
        return (m_days & Days.Friday) == Days.Friday;
      }
      set {
        if (!value) {
          m_days = m_days & ~Days.Friday; 
        }
        else {
          m_days = m_days | Days.Friday;
        }
      }
    }

    public bool Saturday {
      get {
        return (m_days & Days.Saturday) == Days.Saturday;
      }
      set {
        if (!value) {
          m_days = m_days & ~Days.Saturday;
        }
        else {
          m_days = m_days | Days.Saturday;
        }
      }
    }

    public bool Sunday {
      get {
        return (m_days & Days.Sunday) == Days.Sunday;
      }
      set {
        if (!value) {
          m_days = m_days & ~Days.Sunday;
        }
        else {
          m_days = m_days | Days.Sunday;
        }
      }
    }

    /// <summary>
    /// Read-only. To clear all days, each day property must be set to false.
    /// </summary>
    public bool None {
      get {
        return m_days == Days.None;
      }
    }
    #endregion

    #region Serialization and Deserialization
    /// <summary>
    /// Writes a document whose root is skipDays. When no day is set, nothing at all reaches the
    /// writer, not even an empty element.
    /// </summary>
    public void Save(XmlWriter xmlWriter) {
      XmlDocument xmlDoc = new XmlDocument();
      XmlElement xsdElement = this.Save(xmlDoc);
      if (xsdElement != null) {
        xmlDoc.AppendChild(xsdElement);
        xmlDoc.Save(xmlWriter);
      }
    }

    public void Save(System.IO.TextWriter textWriter) {
      XmlDocument xmlDoc = new XmlDocument();
      XmlElement xsdElement = this.Save(xmlDoc);
      if (xsdElement != null) {
        xmlDoc.AppendChild(xsdElement);
        xmlDoc.Save(textWriter);
      }
    }

    public void Save(System.IO.Stream outStream) {
      XmlDocument xmlDoc = new XmlDocument();
      XmlElement xsdElement = this.Save(xmlDoc);
      if (xsdElement != null) {
        xmlDoc.AppendChild(xsdElement);
        xmlDoc.Save(outStream);
      }
    }

    /// <summary>
    /// Children follow week order from Monday, whatever order the days were set in: with 0x11, the
    /// element holds Monday, then Friday.
    /// </summary>
    public XmlElement Save(XmlDocument xmlDoc) {
      if (None) return null;
      XmlElement xsdElement = xmlDoc.CreateElement("skipDays"); // "skipDays"
      if (Monday) xsdElement.AppendChild(SaveDayInfo("Monday", xmlDoc));
      if (Tuesday) xsdElement.AppendChild(SaveDayInfo("Tuesday", xmlDoc));
      if (Wednesday) xsdElement.AppendChild(SaveDayInfo("Wednesday", xmlDoc));
      if (Thursday) xsdElement.AppendChild(SaveDayInfo("Thursday", xmlDoc));
      if (Friday) xsdElement.AppendChild(SaveDayInfo("Friday", xmlDoc));
      if (Saturday) xsdElement.AppendChild(SaveDayInfo("Saturday", xmlDoc));
      if (Sunday) xsdElement.AppendChild(SaveDayInfo("Sunday", xmlDoc));
      return xsdElement;
    }

    private XmlElement SaveDayInfo(string day, XmlDocument xmlDoc) {
      XmlElement dayTextElement = xmlDoc.CreateElement("day");
      dayTextElement.InnerText = day;
      return dayTextElement;
    }

    //********************************************************************************************
    /// <summary>
    /// Loads the news syndication >skipDays<. Corresponds to the Xml node */>skipDays<.
    /// </summary>
    //********************************************************************************************
    public void Load(XmlReader xmlReader) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.Load(xmlReader);
      Load(xmlDoc);
    }

    public void Load(System.IO.TextReader textReader) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      xmlDoc.Load(textReader);
      Load(xmlDoc);
    }

    public void Load(System.IO.Stream inStream) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      xmlDoc.Load(inStream);
      Load(xmlDoc);
    }

    public void Load(XmlDocument xmlDoc) {
      Load(xmlDoc.DocumentElement);
    }

    //********************************************************************************************
    /// Loads this object's state from a skipDays node in an XmlDocument Object
    //********************************************************************************************
    public void Load(XmlNode itemNode) {
      // Expects the skipDays node itself, and reads each of its children as one day.
      LoadChildNodes(itemNode);
    }

    private void LoadChildNodes(XmlNode node) {
      System.Collections.IEnumerator enumerator = node.ChildNodes.GetEnumerator();
      while (enumerator.MoveNext()) {
        LoadNode((XmlNode) enumerator.Current);
      }
    }

    /// <summary>
    /// Only the text is checked, not the child element's name. The text must match an English day
    /// name exactly, with a capital first letter; any other text, including text with surrounding
    /// whitespace, is ignored. Days are only ever set here, never cleared.
    /// </summary>
    private void LoadNode(XmlNode node) {
      string day = node.InnerText;
      switch (day) {
        case "Monday":
          Monday = true;
          break;
        case "Tuesday":
          Tuesday = true;
          break;
        case "Wednesday":
          Wednesday = true;
          break;
        case "Thursday":
          Thursday = true;
          break;
        case "Friday":
          Friday = true;
          break;
        case "Saturday":
          Saturday = true;
          break;
        case "Sunday":
          Sunday = true;
          break;
      }
    }
    #endregion
  }
}
