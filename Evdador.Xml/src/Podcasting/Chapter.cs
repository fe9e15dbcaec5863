/*
 * Reads and writes one podcast chapter as a chapter element holding a title, the media and the
 * script. Saving writes the title, then the media, then the script; loading walks the reader node
 * by node, accepts those children in any order and returns at the closing chapter tag. Sound
 * elements found directly in the chapter are attached to the first sound track. However loading
 * finishes, a chapter that ended up with no tracks gets a track carrying one default sound.
 */
using System;
using System.Xml;
using Evdador.DirectShow;
using Debug = Evdador.Diagnostics.Debug;

namespace Evdador.Xml.Podcasting
{
    public class Chapter 
    : 
        IPodcastingItem
    {
        private const string ChapterElement = "chapter";

        private const string TitleElement = "title";

        private const string ScriptElement = "script";

        private const string SoundElement = "sound";

        private const string MediaElement = "media";

        private string m_name;

        /// <summary>
        /// Script and Media are never handed out as null: the getters recreate a missing object and
        /// the setters turn a null into a new empty one.
        /// </summary>
        private Script m_script = new Script();

        private Media m_media = new Media();

        public Chapter()
        {
        }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public Script Script
        {
            get
            {
                if(m_script == null) {
                    m_script = new Script();
                } // end if
                return m_script;
            }
            set
            {
                m_script = value != null ? value : new Script();
            }
        }

        public Media Media
        {
            get
            {
                if(m_media == null) {
                    m_media = new Media();
                } // end if

                return m_media;
            }
            set
            {
                m_media = (value != null) ? value : new Media();
            }
        }

        /// <summary>
        /// Requires a writer and throws NullReferenceException without one; the element order
        /// written here is media before script.
        /// </summary>
        public void Save(XmlTextWriter xmlTextWriter)
        {
            if(xmlTextWriter == null) {
                throw new NullReferenceException("xmlTextWriter");
            } // end if

            xmlTextWriter.WriteStartElement(ChapterElement);
                xmlTextWriter.WriteElementString(TitleElement, Name);
                if(Media != null) {
                    Media.Save(xmlTextWriter);
                } // end if

                Script.Save(xmlTextWriter);
            xmlTextWriter.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader at or before the chapter start and consumes nodes up to and including
        /// the closing chapter tag, so a caller reading a larger document continues after this
        /// chapter.
        /// </summary>
        public void Load(XmlTextReader xmlTextReader)
        {
            if(xmlTextReader == null) {
                throw new NullReferenceException();
            } // end if

            while(xmlTextReader.Read())
            {
                if(xmlTextReader.NodeType != XmlNodeType.Whitespace) {
                    switch(xmlTextReader.Name)
                    {
                        case ChapterElement:
                            // Only the end tag counts; the start tag of chapter falls through to
                            // break. Example: a chapter holding just a title reaches here with no
                            // tracks and leaves with one track holding one default sound.
                            if(!xmlTextReader.IsStartElement()) {
                                if(Media.GetNumTracks() < 1) {
                                    Media.CreateNewTrack();
                                    
                                    SoundTrack newMediaTrack = Media.GetTrack(0);
                                    TimelineData newTimelineData = new TimelineData();
                                    Sound newSound = new Sound(newTimelineData);

                                    newMediaTrack.TrackData.TimelineDataList.Add(newTimelineData);
                                    newMediaTrack.SoundList.Add(newSound);
                                } // end if
                                
                                return; // Done parsing
                            } // end if
                            break;    
                        case TitleElement:
                            Name = xmlTextReader.ReadString();
                            break;
                        case ScriptElement:
                            if(Script == null) {
                                Script = new Script();
                            } // end if

                            Script.Load(xmlTextReader); // Load Script
                            break;
                        // Each sound gets its own TimelineData, which is added to the first
                        // track's timeline list alongside the sound itself, so the two lists grow
                        // in step.
                        case SoundElement:
                            if(Media == null) {
                                Media = new Media();
                            } // end if 

                            // Make sure there is at least 1 track
                            if(Media.GetNumTracks() < 1) {
                                Media.CreateNewTrack();
                            } // end if

                            // Get first track
                            SoundTrack mediaTrack = Media.GetTrack(0);

                            // Create new timeline data and sound
                            TimelineData timelineData = new TimelineData();
                            Sound sound = new Sound(timelineData);

                            // Load sound data
                            sound.Load(xmlTextReader);
                            
                            mediaTrack.TrackData.TimelineDataList.Add(timelineData);
                            // Each sound overwrites the track volume, so with two sounds of volume
                            // 50 and 80 the track ends at 80.
                            mediaTrack.TrackData.TrackVolume = sound.TempVolume;
                            mediaTrack.SoundList.Add(sound);
                            break;
                        case MediaElement:
                            if(Media == null) {
                                Media = new Media();
                            } // end if
                            Media.Load(xmlTextReader);
                            break;
                    } // end switch
                } // end if
            } // end while

            // Reached only when the reader runs out before a closing chapter tag; here one track
            // is created and the default sound goes into it.
            if(Media.GetNumTracks() < 1) {
                Media.CreateNewTrack();

                SoundTrack newMediaTrack = Media.GetTrack(0);
                TimelineData newTimelineData = new TimelineData();
                Sound newSound = new Sound(newTimelineData);

                newMediaTrack.TrackData.TimelineDataList.Add(newTimelineData);
                newMediaTrack.SoundList.Add(newSound);
            } // end if
        }
    } // end class
} // end namespace
