/*
 * Models an episode's audio as an ordered set of tracks held in two parallel lists: TrackList
 * holds SoundTrack objects and CompositionData.TrackDataList holds the TrackData each one wraps.
 * CreateNewTrack and Load add to both lists together. The CompositionData setter rebinds or
 * resizes TrackList to match a replacement list. Save writes a media element carrying the zoom
 * level followed by each track, and Load reads the same shape back from a streaming reader.
 * ExportSounds gives every track a numbered file name, and the two edited flags and
 * TempSaveFilename record export state.
 */
using System;
using System.Collections;
using System.Linq;
using System.Xml;
using System.Diagnostics;
using Evdador.DirectShow;

namespace Evdador.Xml.Podcasting
{
    public class Media
    {
        #region Constants
        /// <summary>
        /// TrackElement is the element name Load matches to start reading a track.
        /// </summary>
        public const string TrackElement = "track";
        public const string SoundElement = "sound";

        /// <summary>
        /// MediaElement is both written by Save and matched by Load, as is ZoomLevelAttribute.
        /// Changing either stops files written with the old name from loading.
        /// </summary>
        private const string MediaElement = "media";
        private const string ZoomLevelAttribute = "zoomLevel";
        #endregion

        #region Members
        // The path to where we saved audio whilst we exported it in order 
        // to improve performance
        private string m_tempSaveFilename;

        /// <summary>
        /// MarkMediaAsExported is the only method here that changes these flags, and it only clears
        /// this one. Otherwise both are set through the public properties alone.
        /// </summary>
        private bool m_editedSinceLastExport;
        private bool m_editedSinceLastPublished;
        /// <summary>
        /// Entry i wraps entry i of m_pData.TrackDataList when tracks are added through
        /// CreateNewTrack or Load. GetTrack and GetNumTracks look at TrackList only.
        /// </summary>
        private ArrayList m_trackList;
        private CompositionData m_pData;
        #endregion

        #region Initialisation and clean-up
        /// <summary>
        /// Starts with an empty composition and no tracks, so Load and CreateNewTrack have both
        /// lists ready to append to.
        /// </summary>
        public Media()
        {
            m_pData = new CompositionData();
            TrackList = new ArrayList();
        }

        public Media(bool createDefaultTrack)
        {
            m_pData = new CompositionData();
            TrackList = new ArrayList();

            // The default track gets one empty TimelineData, and CreateNewTrack(TrackData)
            // registers it in both lists.
            if (createDefaultTrack)
            {
                // Create a track with a default timeline item
                var trackData = new TrackData();
                var timelineData = new TimelineData();
                trackData.TimelineDataList.Add(timelineData);

                this.CreateNewTrack(trackData);
            }
        }
        #endregion

        #region Properties
        private ArrayList TrackList
        {
            get {
                return m_trackList;
            }
            set {
                m_trackList = value;
            }
        }

        public CompositionData CompositionData
        {
            get
            {
                return m_pData;
            }

            // Replaces the composition and reuses the existing SoundTrack objects in order, giving
            // each the next TrackData. TrackData whose TimelineDataList is null is skipped
            // entirely. Example: with three tracks and two new TrackData, the first two tracks are
            // rebound and the third is removed. With four TrackData, the fourth gets a new
            // SoundTrack and nothing is removed.
            set
            {
                m_pData = value;

                IEnumerator trackListEnumerator = TrackList.GetEnumerator();
                // Once this flag is set, MoveNext is never called again because the &&
                // short-circuits. This matters because TrackList has just been added to, and an
                // ArrayList enumerator throws InvalidOperationException after its list changes.
                bool isAllTrackDataProcessed = false;

                foreach (TrackData td in value.TrackDataList)
                {
                    if (td.TimelineDataList != null)
                    {
                        if (isAllTrackDataProcessed == false &&
                             trackListEnumerator.MoveNext() == true)
                        {
                            // An entry that is not a SoundTrack is left as it is but still uses up
                            // one TrackData.
                            SoundTrack soundTrack = trackListEnumerator.Current as SoundTrack;

                            if (soundTrack != null)
                            {
                                soundTrack.TrackData = td;
                            }
                        }
                        else
                        {
                            SoundTrack soundTrack = new SoundTrack( td );
                            TrackList.Add( soundTrack );
                            isAllTrackDataProcessed = true;
                        }
                    }
                }

                if (isAllTrackDataProcessed == false)
                {
                    // The surplus is counted against the full TrackDataList count, including
                    // entries skipped for a null TimelineDataList.
                    int numberSoundTracksToRemove = TrackList.Count - value.TrackDataList.Count;

                    if (numberSoundTracksToRemove > 0)
                    {
                        TrackList.RemoveRange(value.TrackDataList.Count, numberSoundTracksToRemove);
                    }
                }
            }
        }

        public string TempSaveFilename
        {
            get {
                return m_tempSaveFilename;
            }

            set {
                m_tempSaveFilename = value;
            }
        }


        public bool EditedSinceLastExport
        {
            get {
                return m_editedSinceLastExport;
            }

            set {
                m_editedSinceLastExport = value;
            }
        }


        public bool EditedSinceLastPublished
        {
            get
            {
                return m_editedSinceLastPublished;
            }

            set
            {
                m_editedSinceLastPublished = value;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Returns null when the entry is not a SoundTrack. An index outside 0 to Count - 1 makes
        /// the ArrayList indexer throw ArgumentOutOfRangeException.
        /// </summary>
        public SoundTrack GetTrack(int index)
        {
            SoundTrack soundTrack = null;

            if (TrackList != null)
            {
                soundTrack = TrackList[index] as SoundTrack;
            }

            return soundTrack;
        }


        /// <summary>
        /// Creates an empty TrackData and adds it and its SoundTrack to the two lists together,
        /// keeping their indexes aligned.
        /// </summary>
        public SoundTrack CreateNewTrack()
        {
            TrackData td = new TrackData();
            m_pData.TrackDataList.Add(td);
            SoundTrack newTrack = new SoundTrack( td );
            TrackList.Add( newTrack );
            return newTrack;
        }


        /// <summary>
        /// The same TrackData instance is passed to the new SoundTrack and added to TrackDataList.
        /// </summary>
        public SoundTrack CreateNewTrack(TrackData data)
        {
            SoundTrack newTrack = new SoundTrack(data);
            TrackList.Add(newTrack);
            m_pData.TrackDataList.Add(data);
            return newTrack;
        }


        public int GetNumTracks()
        {
            int numTracks = 0;

            if (TrackList != null)
            {
                numTracks = TrackList.Count;
            }

            return numTracks;
        }


        /// <summary>
        /// Records where the audio was written and clears EditedSinceLastExport, leaving
        /// EditedSinceLastPublished as it was.
        /// </summary>
        public void MarkMediaAsExported(String filepath)
        {
            TempSaveFilename = filepath;
            EditedSinceLastExport = false;
        }


        /// <summary>
        /// This function indicates whether the specified media has
        /// any sound files that have at least been partially loaded.
        /// </summary>
        /// <returns>
        /// True if partially loaded sounds are present.
        /// False otherwise
        /// </returns>
        public bool ContainsLoadedSoundFiles()
        {
            // Stops at the first track that reports loaded sound files. With no tracks the answer
            // is false, and HasSounds below works the same way.
            foreach (SoundTrack st in TrackList)
            {
                if (st.ContainsLoadedSoundFiles())
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// This function indicates whether the specified media has
        /// any sound files present or has tracks with sound files
        /// that have not been partially loaded.
        /// </summary>
        /// <returns>
        /// True if either Sound or SoundSample objects exist..
        /// False otherwise
        /// </returns>
        public bool HasSounds()
        {
            foreach (SoundTrack st in TrackList)
            {
                if (st.HasSounds())
                {
                    return true;
                }
            }

            return false;
        }


        public void Save(XmlTextWriter xmlTextWriter)
        {
            // The zoom level is written as decimal integer text, the form Load reads back with
            // int.Parse.
            String strZoom = CompositionData.ZoomLevel.ToString();

            // Create the media element
            xmlTextWriter.WriteStartElement(MediaElement);
            xmlTextWriter.WriteAttributeString(ZoomLevelAttribute, strZoom);

            foreach (SoundTrack soundTrack in TrackList)
            {
                soundTrack.Save(xmlTextWriter);
            }

            // end the media element
            xmlTextWriter.WriteEndElement();
        }


        /// <summary>
        /// The do-while examines the current node before the first Read, so the caller may leave
        /// the reader on the media start element. Tracks are appended without clearing existing
        /// ones. Reading returns at the media end element, or runs to the end of input if none
        /// appears.
        /// </summary>
        public void Load(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader == null) {
                throw new NullReferenceException();
            }

            // Process until we run out of nodes
            do
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace )
                {
                    switch (xmlTextReader.Name)
                    {
                        case MediaElement:
                            if (xmlTextReader.IsStartElement() == true)
                            {
                                // A media element with no zoomLevel attribute, or an empty one,
                                // keeps the current ZoomLevel. A non-numeric value makes int.Parse
                                // throw FormatException.
                                if (xmlTextReader.HasAttributes == false) break;

                                // Read the zoom level attribute
                                String strZoom = xmlTextReader.GetAttribute(ZoomLevelAttribute);
                                if (String.IsNullOrEmpty(strZoom) == true) break;

                                CompositionData.ZoomLevel = int.Parse(strZoom);
                                break;
                            }

                            // We hit the end media marker so we are done, drop out of the loop
                            // and return
                            return;

                        case TrackElement:
                            {
                                // The track is loaded through a fresh TrackData, which goes into
                                // TrackDataList at the same position as the SoundTrack in
                                // TrackList.
                                TrackData td = new TrackData();
                                SoundTrack soundTrack = new SoundTrack(td);
                                soundTrack.Load(xmlTextReader);

                                // If the media doesn't have sound data, it will only have an empty track.
                                // This kind of track isn't saved in .mmd files so we must add a new
                                // TimelineData and Sound object
                                if (soundTrack.SoundList != null &&
                                    soundTrack.SoundList.Count == 0)
                                {
                                    TimelineData timelineData = new TimelineData();
                                    Sound sound = new Sound(timelineData);
                                    soundTrack.TrackData.TimelineDataList.Add(timelineData);
                                    soundTrack.SoundList.Add(sound);
                                }

                                m_pData.TrackDataList.Add( td );
                                TrackList.Add( soundTrack );
                            }
                            break;
                    }
                }
            } while (xmlTextReader.Read() == true);
        }


        public void ImportAllSoundData( FileType internalFileType )
        {
            foreach (SoundTrack soundTrack in TrackList)
            {
                soundTrack.ImportAllSoundData( internalFileType );
            }
        }


        /// <summary>
        /// trackNumber counts every track, exported or not, so names keep track positions. With
        /// filename "ep" and sound only on tracks 1 and 3, the names are "ep-Track1" and
        /// "ep-Track3". Passing bSamplesNotLoaded as true exports every track.
        /// </summary>
        public void ExportSounds(string folder,
                                 string filename,
                                 FileType fileType,
                                 bool bSamplesNotLoaded,
                                 bool bOptimiseSave )
        {
            int trackNumber = 1;
            string newFilename;
            
            foreach( SoundTrack soundTrack in TrackList)
            {
                if( soundTrack.HasSounds() || bSamplesNotLoaded)
                {
                    newFilename = filename + String.Format("-Track{0}", trackNumber);
                    soundTrack.ExportSounds(folder, newFilename, fileType, bSamplesNotLoaded, bOptimiseSave);
                }

                trackNumber++;
            }
        }
        #endregion
    }
}
