/*
 * Abstract base for a track bound to a TrackData, with XML load and save left to subclasses.
 * Assigning TrackData goes through the virtual SetData, so a subclass can rebuild its own state
 * whenever the data changes.
 */
namespace Evdador.Xml.Podcasting {
  using System.Xml;
  using Evdador.DirectShow;

  public abstract class Track {
    #region Enums
    public enum TrackType {
      Audio,
      Video
    }
    #endregion
    #region Constants
    protected const string TrackTypeAttribute = "type";
    #endregion
    #region Xml Serialization and Deserialization 
    public abstract void Load(XmlTextReader xmlTextReader);
    public abstract void Save(XmlTextWriter xmlTextWriter);
    #endregion

    public TrackData TrackData {
      get {
        return m_trackData;
      }
      set {
        SetData(value);
      }
    }

    protected virtual void SetData(TrackData data) {
      m_trackData = data;
    }
    #region Data
    private TrackData m_trackData;
    #endregion
  }
}
