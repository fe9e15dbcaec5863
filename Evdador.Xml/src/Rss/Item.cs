/*
 * Models one RSS item and converts it to and from XML through an in-memory XmlDocument. Every Load
 * overload reduces to Load(XmlNode), which dispatches each child element by name to a property.
 * Unknown elements are ignored, and later duplicates overwrite earlier ones, except categories,
 * which accumulate. Every Save overload builds an item element with Save(XmlDocument) and makes it
 * the document root before writing. A fresh or reset item has empty strings and a PubDate of the
 * current UTC time.
 */
namespace Evdador.Xml.Rss {
  using Evdador.Diagnostics;
  using System;
  using System.Xml;
  using System.IO;

  public class Item {

    #region Data Members
    private string m_title;
    private string m_link;
    private string m_description;
    private string m_author;
    /// <summary>
    /// Readonly, so the collection is created once and Categories has no setter; callers add to it
    /// in place.
    /// </summary>
    private readonly CategoryCollection m_categories = new CategoryCollection();
    private string m_comments;
    private Enclosure m_enclosure;
    private Guid m_guid;
    private DateTime m_pubDate;
    private Source m_source;
    #endregion

    #region Construction & Initialization
    public Item() {
      Reset();
    }

    /// <summary>
    /// Restores only the text fields and PubDate. Categories, enclosure, guid and source keep their
    /// current values, so an instance reused for another item carries them over.
    /// </summary>
    public void Reset() {
      m_title = string.Empty;
      m_link = string.Empty;
      m_description = string.Empty;
      m_author = string.Empty;
      m_comments = string.Empty;
      m_pubDate = DateTime.UtcNow;
    }
    #endregion

    #region Properties
    
    //********************************************************************************************
    /// <summary>
    /// The title of the item.
    /// </summary>
    //********************************************************************************************
    public string Title {
      get {
        return m_title;
      }
      set {
        m_title = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// The URL of the item.
    /// </summary>
    //********************************************************************************************
    public string Link {
      get {
        return m_link;
      }
      set {
        m_link = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// The item synopsis.
    /// </summary>
    //********************************************************************************************
    public string Description {
      get {
        return m_description;
      }
      set {
        m_description = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// Email address of the author of the item. 
    /// </summary>
    //********************************************************************************************
    public string Author {
      get {
        return m_author;
      }
      set {
        m_author = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// Category collection.
    /// </summary>
    //********************************************************************************************
    public CategoryCollection Categories {
      get {
        return m_categories;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// URL of a page for comments relating to the item.
    /// </summary>
    //********************************************************************************************
    public string Comments {
      get {
        return m_comments;
      }
      set {
        m_comments = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// Describes a media object that is attached to the item.
    /// </summary>
    //********************************************************************************************
    public Enclosure Enclosure {
      get {
        return m_enclosure;
      }
      set {
        m_enclosure = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// A string that uniquely identifies the item.
    /// </summary>
    //********************************************************************************************
    public Guid Guid {
      get {
        return m_guid;
      }
      set {
        m_guid = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// Indicates when the item was published.
    /// </summary>
    //********************************************************************************************
    public DateTime PubDate {
      get {
        return m_pubDate;
      }
      set {
        m_pubDate = value;
      }
    }

    //********************************************************************************************
    /// <summary>
    /// The RSS channel that the item came from.
    /// </summary>
    //********************************************************************************************
    public Source Source {
      get {
        return m_source;
      }
      set {
        m_source = value;
      }
    }
    #endregion

    #region De-serialization
    /// <summary>
    /// Each of these overloads parses the whole input into a document and then loads from its root
    /// element, which must be the item element itself.
    /// </summary>
    public void Load(XmlReader xmlReader) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.Load(xmlReader);
      Load(xmlDoc);
    }

    public void Load(TextReader textReader) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      xmlDoc.Load(textReader);
      Load(xmlDoc);
    }

    public void Load(Stream inStream) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.XmlResolver = null;
      xmlDoc.Load(inStream);
      Load(xmlDoc);
    }

    public void Load(XmlDocument xmlDoc) {
      Load(xmlDoc.DocumentElement);
    }

    //********************************************************************************************
    /// Loads this object's state from an item node in an XmlDocument Object
    //********************************************************************************************
    public void Load(XmlNode itemNode) {
      LoadChildNodes(itemNode);
    }

    private void LoadChildNodes(XmlNode node) {
      System.Collections.IEnumerator enumerator = node.ChildNodes.GetEnumerator();
      while (enumerator.MoveNext()) {
        LoadNode((XmlNode) enumerator.Current);
      }
    }

    /// <summary>
    /// Matching is on the qualified name and is case-sensitive, so prefixed or differently cased
    /// elements other than dc:creator match no case and are ignored.
    /// </summary>
    private void LoadNode(XmlNode node) {
      switch (node.Name) {
        case "title":
          Title = node.InnerText;
          break;
        case "link":
          Link = node.InnerText;
          break;
        case "description":
          Description = node.InnerText;
          break;
        case "author":
        case "dc:creator":
          Author = node.InnerText;
          break;
        case "category":
          // Each category element is appended, so loading into an item that already has categories
          // adds to them.
          Category category = new Category();
          category.Load(node);
          Categories.Add(category);
         break;
        case "comments":
          Comments = node.InnerText;
          break;
        // Enclosure, guid and source each get a new object that reads its own content from the
        // node, replacing any earlier one.
        case "enclosure":
          Enclosure = new Enclosure();
          Enclosure.Load(node);
          break;
        case "guid":
          Guid = new Guid();
          Guid.Load(node);
          break;
        case "pubDate":
          try {
            // An unparseable date leaves PubDate unchanged, so the construction-time default from
            // Reset survives. The catch names System.FormatException in full because the bare name
            // here resolves to this namespace's own exception type, which DateTime.Parse never
            // throws.
            this.PubDate = DateTime.Parse(node.InnerText, null, System.Globalization.DateTimeStyles.AdjustToUniversal);
          }
          catch (System.FormatException) {
          }
          break;
        case "source":
          Source = new Source();
          Source.Load(node);
          break;
      }
    }
    #endregion

    #region Serialization
    public void Save(XmlWriter xmlWriter) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.AppendChild(this.Save(xmlDoc));
      xmlDoc.Save(xmlWriter);
    }

    public void Save(TextWriter textWriter) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.AppendChild(this.Save(xmlDoc));
      xmlDoc.Save(textWriter);
    }

    public void Save(Stream outStream) {
      XmlDocument xmlDoc = new XmlDocument();
      xmlDoc.AppendChild(this.Save(xmlDoc));
      xmlDoc.Save(outStream);
    }

    /// <summary>
    /// Builds the element without attaching it to the document; callers append it. Null or empty
    /// strings produce no element. If the title and description are both empty, a FormatException
    /// is thrown before anything is appended.
    /// </summary>
    public XmlElement Save(XmlDocument xmlDoc) {
      XmlElement itemElement = xmlDoc.CreateElement("item");
      XmlElement titleElement = CreateTitleElement(xmlDoc);
      XmlElement linkElement = CreateLinkElement(xmlDoc);
      XmlElement descriptionElement = CreateDescriptionElement(xmlDoc);
      XmlElement authorElement = CreateAuthorElement(xmlDoc);
      XmlElement commentsElement = CreateCommentsElement(xmlDoc);
      XmlElement pubDateElement = CreatePubDateElement(xmlDoc);

      // Check for required fields
      if (titleElement == null && descriptionElement == null) 
        throw new FormatException("Either the 'title' or 'description' element is required for the 'item' element!");

      // Have to preserve element order
      if (titleElement != null) itemElement.AppendChild(titleElement);
      if (linkElement != null) itemElement.AppendChild(linkElement);
      if (descriptionElement != null) itemElement.AppendChild(descriptionElement);
      if (authorElement != null) itemElement.AppendChild(authorElement);
      // Categories come after the author and before the comments, one element per entry in
      // collection order.
      XmlElement element = null;
      CategoryEnumerator enumerator = Categories.GetEnumerator();
      while (enumerator.MoveNext()) {
        element = enumerator.Current.Save(xmlDoc);
        itemElement.AppendChild(element);
      }
      if (commentsElement != null) itemElement.AppendChild(commentsElement);
      // Enclosure, guid and source are written only when set; they stay null until loaded or
      // assigned.
      if (Enclosure != null) {
        XmlElement enclosureElement = Enclosure.Save(xmlDoc);
        itemElement.AppendChild(enclosureElement);
      }
      if (Guid != null) {
        XmlElement guidElement = Guid.Save(xmlDoc);
        itemElement.AppendChild(guidElement);
      }
      // pubDateElement is never null, so every saved item carries a pubDate.
      if (pubDateElement != null) itemElement.AppendChild(pubDateElement);
      if (Source != null) {
        XmlElement sourceElement = Source.Save(xmlDoc);
        itemElement.AppendChild(sourceElement);
      }
      return itemElement;
    }

    /// <summary>
    /// The Create helpers share one rule: null or empty text means the element is left out.
    /// </summary>
    private XmlElement CreateTitleElement(XmlDocument xmlDoc) {
      if (this.Title == null || this.Title == string.Empty) return null;
      XmlElement titleElement = xmlDoc.CreateElement("title");
      titleElement.InnerText = this.Title;
      return titleElement;
    }

    private XmlElement CreateLinkElement(XmlDocument xmlDoc) {
      if (this.Link == null || this.Link == string.Empty) return null;
      XmlElement linkElement = xmlDoc.CreateElement("link");
      linkElement.InnerText = this.Link;
      return linkElement;
    }

    private XmlElement CreateDescriptionElement(XmlDocument xmlDoc) {
      if (this.Description == null || this.Description == string.Empty) return null;
      XmlElement descriptionElement = xmlDoc.CreateElement("description");
      descriptionElement.InnerText = this.Description;
      return descriptionElement;
    }

    private XmlElement CreateAuthorElement(XmlDocument xmlDoc) {
      if (this.Author == null || this.Author == string.Empty) return null;
      // The author is written as dc:creator in the Dublin Core namespace rather than as an author
      // element.
      XmlElement authorElement = xmlDoc.CreateElement("dc", "creator", "http://purl.org/dc/elements/1.1/");
      authorElement.InnerText = this.Author;
      return authorElement;
    }

    private XmlElement CreateCommentsElement(XmlDocument xmlDoc) {
      if (this.Comments == null || this.Comments == string.Empty) return null;
      XmlElement commentsElement = xmlDoc.CreateElement("comments");
      commentsElement.InnerText = this.Comments;
      return commentsElement;
    }

    private XmlElement CreatePubDateElement(XmlDocument xmlDoc) {
      XmlElement pubDateElement = xmlDoc.CreateElement("pubDate");
      // The "r" pattern formats the value as given and appends GMT without converting it, so
      // PubDate is expected to hold UTC, as the Reset default does.
      pubDateElement.InnerText = this.PubDate.ToString("r"); // RFC 822, please!
      return pubDateElement;
    }
    #endregion
  }
}
