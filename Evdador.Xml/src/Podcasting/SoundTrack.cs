/*
 * Audio track that keeps one Sound per timeline entry of its TrackData and serialises them as a
 * track element. Setting the data rebinds existing sounds to timeline entries in order and creates
 * sounds for any surplus entries. Loading builds both lists side by side. The remaining methods
 * query or act on every sound in turn, and ExportSounds numbers the files it exports.
 */
namespace Evdador.Xml.Podcasting {
  using System.Collections;
  using System.Xml;
  using Evdador.DirectShow;

  public class SoundTrack : Track {
    #region Constants
    private const string TrackElement = "track";
    private const string SoundElement = "sound";
    private const string VolumeElement = "trackVolume";
    private const string VolumePercent = "volumePercent";
    #endregion

    #region Construction
    /// <summary>
    /// Assigning through the property runs the overridden SetData. The sound list field is
    /// initialised before this body runs, so it is already non-null.
    /// </summary>
    public SoundTrack(TrackData data) {
      TrackData = data;
    }
    #endregion

    #region Properties
    public SoundCollection SoundList {
      get {
        return m_soundCollection;
      }
      set {
        m_soundCollection = value;
      }
    }

    /// <summary>
    /// Pairs timeline entries with sounds by position. With two sounds and three entries, the first
    /// two sounds take the first two entries and a new Sound is made for the third. Null entries
    /// are skipped without using up a sound. Sounds beyond the number of entries keep their old
    /// data. The data must be non-null, because its list is read at once.
    /// </summary>
    protected override void SetData(TrackData data) {
      base.SetData(data);
      // We should maintain a 1-1 with Sound & TimelineData

      IEnumerator enumerator = SoundList.GetEnumerator();
      bool bSoundAdded = false;
      Sound sound;
      Sound existingSound;
      foreach (TimelineData timelineData in TrackData.TimelineDataList) {
        if (timelineData == null) continue;
        // Once a sound has been added, the enumerator is no longer advanced, so every later entry
        // also gets a new Sound.
        if (!bSoundAdded && enumerator.MoveNext()) {
          existingSound = enumerator.Current as Sound;
          if (existingSound != null) {
            existingSound.TimelineData = timelineData;
          }
        }
        else {
          sound = new Sound(timelineData);
          SoundList.Add(sound);
          bSoundAdded = true;
        }
      }
    }

    private SoundCollection m_soundCollection = new SoundCollection();
    #endregion

    #region Methods
    public bool ContainsLoadedSoundFiles() {
      SoundCollectionEnumerator enumerator = SoundList.GetEnumerator();
      while (enumerator.MoveNext()) {
        if (enumerator.Current.ContainsLoadedSoundFiles()) return true;
      }
      return false;
    }

    public bool HasSounds() {
      SoundCollectionEnumerator enumerator = SoundList.GetEnumerator();
      while (enumerator.MoveNext()) {
        if (enumerator.Current.HasSounds()) return true;
      }
      return false;
    }

    public void ImportAllSoundData(FileType internalFileType) {
      SoundCollectionEnumerator enumerator = SoundList.GetEnumerator();
      while (enumerator.MoveNext()) {
        enumerator.Current.ImportSoundData(internalFileType);
      }
    }

    /// <summary>
    /// Exports each non-null sound into folder as filename-SoundN, with N counting from 1 over
    /// exported sounds only; with filename "show", the second export is "show-Sound2". When
    /// bSamplesNotLoaded is true, nothing is numbered or exported, and each sound only runs
    /// TransferLoadSaveData.
    /// </summary>
    public void ExportSounds(string folder, string filename, FileType fileType, bool bSamplesNotLoaded, bool bOptimiseSave) {
      int i = 1;
      string fullFilename;
      SoundCollectionEnumerator enumerator = SoundList.GetEnumerator();
      while (enumerator.MoveNext()) {
        Sound sound = enumerator.Current;
        if (sound == null) continue;
        if (bSamplesNotLoaded) {
          sound.TransferLoadSaveData();
        }
        else {
          fullFilename = filename + string.Format("-Sound{0}", i);
          sound.ExportToFileType(folder, fullFilename, fileType, bOptimiseSave);
          i++;
        }
      }
    }
    #endregion

    #region IPodcastingItem
    /// <summary>
    /// Reads until the track end tag. Each sound element gets a fresh TimelineData, which is added
    /// to TrackData in the same step as its Sound is added to SoundList, keeping the two lists
    /// aligned by position. The volume is matched on the inner volumePercent element, so the
    /// trackVolume wrapper written by Save is passed over.
    /// </summary>
    public override void Load(XmlTextReader xmlTextReader) {
      TimelineData timelineData;
      Sound sound;
      while (xmlTextReader.Read()) {
        if (xmlTextReader.NodeType == XmlNodeType.Whitespace) continue;
        switch (xmlTextReader.Name) {
          case TrackElement:
            if (xmlTextReader.IsStartElement()) continue;
            return;
          case SoundElement:
            timelineData = new TimelineData();
            sound = new Sound(timelineData);
            sound.Load(xmlTextReader);
            TrackData.TimelineDataList.Add(timelineData);
            SoundList.Add(sound);
            continue;
          case VolumePercent:
            TrackData.TrackVolume = xmlTextReader.ReadElementContentAsInt();
            continue;
        }
      }
    }

    public override void Save(XmlTextWriter xmlTextWriter) {
      xmlTextWriter.WriteStartElement(TrackElement);
      // The type attribute is always Audio for this class, and Load does not read it back.
      xmlTextWriter.WriteAttributeString(TrackTypeAttribute, TrackType.Audio.ToString());
      xmlTextWriter.WriteStartElement(VolumeElement);
      xmlTextWriter.WriteElementString(VolumePercent, TrackData.TrackVolume.ToString());
      xmlTextWriter.WriteEndElement();
      SoundCollectionEnumerator enumerator = SoundList.GetEnumerator();
      while (enumerator.MoveNext()) {
        enumerator.Current.Save(xmlTextWriter);
      }
      xmlTextWriter.WriteEndElement();
    }
    #endregion
  }
}
