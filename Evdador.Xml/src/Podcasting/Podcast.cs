/*
 * Holds a podcast's text fields, cover image and episodes, and moves them between three forms: the
 * project XML, an RSS feed and a JPEG file. Save writes a podcast element with the title, author,
 * description and the image as Base64 in its own encoded format, then hands over to the episode
 * collection. Load walks the reader until the closing podcast tag and fills the same fields.
 * Save(Feed) copies the text into the feed's channel, stamps both channel dates with the current
 * UTC time and passes the episodes on to fill the items. The channel image is set only when the
 * image and all three image strings are present.
 */
namespace Evdador.Xml.Podcasting {
	using System;
  using System.Drawing;
  using System.Drawing.Imaging;
  using System.IO;
  using System.Xml;
  using Rss;
  using Evdador.Diagnostics;

  public class Podcast : IPodcastingItem, IFeed {
    private const string PodcastElement = "podcast";
    private const string TitleElement = "title";
    private const string AuthorElement = "author";
    private const string DescriptionElement = "description";
    private const string ImageElement = "image";
    private const string EpisodesElement = "episodes";

    public string Title {
      get {
        return m_title;
      }
      set {
        m_title = value;
      }
    }

    public string Author {
      get {
        return m_author;
      }
      set {
        m_author = value;
      }
    }

    public string Description {
      get {
        return m_description;
      }
      set {
        m_description = value;
      }
    }

    public Image Image {
      get {
        return m_image;
      }
      set {
        m_image = value;
      }
    }

    public string ImageURL {
      get {
        return m_imageURL;
      }
      set {
        m_imageURL = value;
      }
    }

    public string ImageTitle {
      get {
        return m_imageTitle;
      }
      set {
        m_imageTitle = value;
      }
    }

    public string ImageLink {
      get {
        return m_imageLink;
      }
      set {
        m_imageLink = value;
      }
    }

    /// <summary>
    /// Never returns null. The setter swaps null for an empty collection and the field starts
    /// non-null. The getter's null branch returns a fresh collection that is not stored, so items
    /// added to it would not be kept.
    /// </summary>
    public EpisodeCollection Episodes {
      get {
        if (m_episodes == null) return new EpisodeCollection();
        return m_episodes;
      }
      set {
        m_episodes = value;
        if (m_episodes == null) {
          m_episodes = new EpisodeCollection();
        }
      }
    }

    /// <summary>
    /// Writes the cover as JPEG whatever its stored format. Returns false when there is no image,
    /// or when the save throws, in which case the error is traced. A null or empty filename raises
    /// NullReferenceException instead.
    /// </summary>
    public bool ExportImage(string filename) {
      if (string.IsNullOrEmpty(filename)) {
        throw new NullReferenceException("filename");
      }
      if (Image != null) {
        try {
          Image.Save(filename, ImageFormat.Jpeg);
          return true;
        }
        catch (Exception e) {
          Trace.WriteLine(e, System.Diagnostics.TraceLevel.Error);
        }
      }
      return false;
    }

    #region IPodcastingItem Methods
    /// <summary>
    /// Title, author and description are written even when null, which gives empty elements. The
    /// image element appears only when an image exists.
    /// </summary>
    public void Save(XmlTextWriter xmlTextWriter) {
      if (xmlTextWriter == null) {
        throw new NullReferenceException("xmlTextWriter");
      }
      xmlTextWriter.WriteStartElement(PodcastElement);
      xmlTextWriter.WriteElementString(TitleElement, Title);
      xmlTextWriter.WriteElementString(AuthorElement, Author);
      xmlTextWriter.WriteElementString(DescriptionElement, Description);
      if (Image != null) {
        xmlTextWriter.WriteStartElement(ImageElement);
        MemoryStream memoryStream = new MemoryStream();
        // RawFormat keeps the image's own encoding in the project file, whereas ExportImage always
        // converts to JPEG.
        m_image.Save(memoryStream, m_image.RawFormat);
        Base64.SaveBinaryData(xmlTextWriter, memoryStream);
        xmlTextWriter.WriteEndElement();
      }
      // The episode collection writes its own element inside the podcast element, so this call
      // must come before the closing tag below.
      Episodes.Save(xmlTextWriter);
      xmlTextWriter.WriteEndElement();
    }

    //********************************************************************************************
    /// <summary> Loads state from Xml Text Reader</summary>
    //********************************************************************************************
    public void Load(XmlTextReader xmlTextReader) {
      if (xmlTextReader == null) throw new NullReferenceException();
      // Loops over nodes until the podcast end tag. The opening podcast tag is stepped over, and
      // elements with other names are passed over.
      bool positioned = false;
      while (positioned || xmlTextReader.Read()) {
        positioned = false;
        if (xmlTextReader.NodeType == XmlNodeType.Whitespace) continue;
        switch (xmlTextReader.Name) {
          case PodcastElement:
            // IsStartElement is true on the opening tag, so reading goes on. On the end tag it is
            // false and the method returns, leaving the reader just past the podcast.
            if (xmlTextReader.IsStartElement()) continue;
            return;
          case TitleElement:
            Title = xmlTextReader.ReadElementContentAsString();
            positioned = true;
            continue;
          case AuthorElement:
            Author = xmlTextReader.ReadElementContentAsString();
            positioned = true;
            continue;
          case DescriptionElement:
            Description = xmlTextReader.ReadElementContentAsString();
            positioned = true;
            continue;
          case ImageElement:
            Image = Base64.LoadBinaryImage(xmlTextReader);
            positioned = true;
            continue;
          case EpisodesElement:
            // The episode collection reads its own subtree from the shared reader.
            Episodes.Load(xmlTextReader);
            continue;
        }
      }
    }
    #endregion

    #region RSS Feed Support
    public void Save(Feed feed) {
      feed.RssChannel.Title = Title;
      feed.RssChannel.Description = Description;
      // The channel language is always en-gb, whatever the podcast contains.
      feed.RssChannel.Language = "en-gb"; 
      feed.RssChannel.PubDate = DateTime.UtcNow;
      feed.RssChannel.LastBuildDate = DateTime.UtcNow;

      // The channel image needs the image plus a URL, title and link. If any of the strings is
      // empty, the channel keeps whatever Image it already had.
      if (Image != null && !string.IsNullOrEmpty(ImageLink) && !string.IsNullOrEmpty(ImageTitle) && !string.IsNullOrEmpty(ImageURL)) {
        feed.RssChannel.Image = new RssImage(ImageURL, ImageTitle, ImageLink);
      }
      Episodes.Save(feed);
    }
    #endregion

    #region Data Members
    private string m_title;
    private string m_author;
    private string m_description;
    private Image m_image;
    private string m_imageURL;
    private string m_imageTitle;
    private string m_imageLink;
    private EpisodeCollection m_episodes = new EpisodeCollection();
    #endregion
  }
}
