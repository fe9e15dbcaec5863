/*
 * Persists one podcast sound inside an XML project and restores it. Save writes a sound element
 * holding the timeline's master volume, its volume envelope points, its highlights, the two edit
 * flags and the exported audio file as base64. Load reads these back, but it only decodes the
 * audio into a new temp file and holds the volume attribute. ImportMP3 must be called afterwards
 * to add that file as a track to TimelineData and apply the held volume. ExportMP3 goes through
 * MarkAsExported to set the file that Save embeds, and the finaliser deletes the temp file that
 * Load created.
 */
using System;
using System.IO;
using System.Xml;
using Evdador.DirectShow;
using Evdador.Diagnostics;
using System.Drawing;
using System.Globalization;

namespace Evdador.Xml.Podcasting
{
    /// <summary>
    /// The file named by TempLoadFilename is deleted when this object is finalised, so a caller
    /// that needs the decoded audio for longer must copy it first.
    /// </summary>
    public class Sound : IPodcastingItem
    {
        /// <summary>
        /// These names are shared by Save and the Load methods, which match reader names exactly,
        /// so changing one alters the file format and stops existing files from loading that part.
        /// </summary>
        private const string SoundElement = "sound";
        private const string SoundDataElement = "sounddataelement";
        private const string VolumeAttribute = "volume";
        private const string VolumeEvelope = "volumeenvelope";
        private const string VolumeEdited = "volumeedited";
        private const string VolumeData = "volumedata";
        private const string VolumeTime = "volumeTime";
        private const string VolumeValue = "volumeValue";//base64
        private const string Highlights = "highlights";
        private const string HighlightData = "highlightdata";
        private const string HighlightColour = "highlightColour";
        private const string HighlightStartTime = "highlightStartTime";
        private const string HighlightEndTime = "highlightEndTime";
        private const string EditedSinceLastExportElement = "editedsincelastexport";
        private const string EditedSinceLastPublishElement = "editedsincelastpublish";

		// - Properties
        private TimelineData m_TimelineData = new TimelineData();
        private Waveform m_waveform = null;
		/// <summary>
		/// Path of the audio file that Save base64-encodes into the XML. If it is null, empty or
		/// missing on disk, Save writes no sound element at all.
		/// </summary>
		private string m_tempSaveFilename;
        /// <summary>
        /// Temp file decoded by Load from the sound data element, read by ImportMP3 and deleted by
        /// CleanUp.
        /// </summary>
        private string m_tempLoadFilename;
        
        private bool m_editedSinceLastExport;
        private bool m_editedSinceLastPublished;
        /// <summary>
        /// Master volume read by Load from the volume attribute. It stays at 100 when the attribute
        /// is absent and is only applied to TimelineData by ImportMP3.
        /// </summary>
        private int m_tempVolume = 100;

        /// <summary>
        /// Runs at garbage collection, so the temp load file can outlive its last use for an
        /// unpredictable time.
        /// </summary>
        ~Sound()
        {
            CleanUp();
        }

        #region Properties
		/// <summary>
		/// Marks this sound as exported.  It will return false when asked if it is edited since last exported
		/// </summary>
		public void MarkAsExported(string filePath)
		{
			// Save embeds whatever file this points at, so after a call the next Save writes the
			// audio from filePath.
			m_tempSaveFilename = filePath;
            m_editedSinceLastExport = false;
		}


        public bool EditedSinceLastExport
        {
            get { return m_editedSinceLastExport; }
            set { m_editedSinceLastExport = value; }
        }

        public bool EditedSinceLastPublished
        {
            get { return m_editedSinceLastPublished; }
            set { m_editedSinceLastPublished = value; }
        }

         public TimelineData TimelineData
        {
            get { return m_TimelineData; }
            // Replacing the whole timeline counts as an edit, but changes made through the
            // TimelineData object itself do not set this flag.
            set { m_TimelineData = value;  EditedSinceLastExport = true; }
        }

        public Waveform Waveform
        {
            get { return m_waveform; }
            set { m_waveform = value; }
        }

        public string TempSaveFilename
        {
            get { return m_tempSaveFilename; }
            set { m_tempSaveFilename = value;}
        }

        public string TempLoadFilename
        {
            get { return m_tempLoadFilename; }
            set { m_tempLoadFilename = value; }
        }

        /// <summary>
        /// Builds a path in folderPath that no file yet occupies. For example, with folder "/tmp"
        /// and name "Podcast", it first tries "/tmp/Podcast.mp3"; if that exists it tries
        /// "/tmp/Podcast1.mp3", then "/tmp/Podcast2.mp3", and so on.
        /// </summary>
        public static string GetUniqueTempSoundFilename(string folderPath, string friendlyName)
        {
            string seperator = new string(System.IO.Path.DirectorySeparatorChar, 1);
            // A separator is appended only when missing, so "/tmp" and "/tmp/" both give
            // "/tmp/Podcast.mp3".
            if (!folderPath.EndsWith(seperator))
            {
                folderPath += System.IO.Path.DirectorySeparatorChar;
            }

            int fileCounter = 1;
            string filePath = folderPath + friendlyName;
            if (!System.IO.Path.HasExtension(friendlyName))
			{
				 filePath += ".mp3";
            }
            // Each pass only checks for an existing file and creates nothing, so the returned name
            // is free only at the moment of the check.
            while (System.IO.File.Exists(filePath))
            {
                filePath = folderPath + String.Format(friendlyName + "{0}", fileCounter++);
				if (!System.IO.Path.HasExtension(friendlyName))
				{
					filePath += ".mp3";
				}
            }
            return filePath;
        }
        #endregion

		/// <summary>
		/// Removes any temp file created by this sound.
		/// </summary>
        private void CleanUp()
        {
            // Errors from the delete are passed to Trace at error level and otherwise ignored,
            // because this also runs from the finaliser.
            if (m_tempLoadFilename != null)
            {
                try
                {
                    System.IO.File.Delete(m_tempLoadFilename);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(" -- CleanUp -- \nFilename:-" + m_tempLoadFilename + "\n" + ex.ToString(), System.Diagnostics.TraceLevel.Error);
                }
            }
        }

      

        public void ImportMP3()
        {
            Trace.WriteLine(" -- ImportMP3 -- ", System.Diagnostics.TraceLevel.Info);
            // Without a prior Load that met a sound data element there is nothing to import, and
            // the method only traces.
            if (!String.IsNullOrEmpty(m_tempLoadFilename))
            {
                // The envelope points read by Load are taken before the track is added and handed
                // back through SetVolumeData afterwards, so the loaded points end up in the
                // timeline's volume list after the import.
                System.Collections.ArrayList volumeList = m_TimelineData.VolumeList.GetVolumeData();
                try
                {
                    Waveform.AddTrackToTimelineData(m_tempLoadFilename, m_TimelineData);
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);

                    // On failure the master volume and the taken envelope are not reapplied.
                    return;
                }
                m_TimelineData.MasterVolume = m_tempVolume;

                m_TimelineData.VolumeList.SetVolumeData(volumeList);
            }
            Trace.WriteLine(" -- ImportMP3 Done -- ", System.Diagnostics.TraceLevel.Info);
        }
       

		/// <summary>
		/// Export the mp3 and save it to the given file.  Marks this sound as exported
		/// </summary>
		/// <param name="filename"></param>
		public void ExportMP3(string folder, string filename)
        {
            Trace.WriteLine(" -- ExportMP3 -- ", System.Diagnostics.TraceLevel.Info);
            // The passed filename is replaced at once by the result of ConversionToMP3Needed. Only
            // when that result is null does an export run, to a unique "exportedfile.mp3"-style
            // name in folder.
            filename = Waveform.ConversionToMP3Needed(m_TimelineData, true);
            if (filename == null)
            {
                filename = GetUniqueTempSoundFilename(folder, "exportedfile");
                Waveform.Export(filename, m_TimelineData, false, FileType.MP3);
            }
            // Either path becomes the file Save embeds, and the export flag is cleared.
            MarkAsExported(filename);
            Trace.WriteLine(" -- ExportMP3 Done-- ", System.Diagnostics.TraceLevel.Info);
        }

		/// <summary>
		/// Returns whether this objects TimelineData has any inserted MP3's in it.
		/// </summary>
		/// <returns></returns>
        public bool HasSounds()
        {
			// True only when a timeline exists and holds at least one track; a null timeline
			// counts as no sounds.
			if(TimelineData != null)
			{
				if(TimelineData.GetTrackCount() > 0)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
            return false;
        }

        #region Save
        /// <summary>
        /// Save the outter element of the IPodcast.
        /// </summary>
        /// <param name="xmlTextWriter"></param>
        public void Save(XmlTextWriter xmlTextWriter)
        {
            if (xmlTextWriter == null)
                throw new NullReferenceException("xmlTextReader");

            // A sound that has never been marked as exported, or whose file has since been
            // deleted, is silently left out of the project.
            if (!String.IsNullOrEmpty(m_tempSaveFilename) && System.IO.File.Exists(m_tempSaveFilename))
            {
                xmlTextWriter.WriteStartElement(SoundElement);
                // The master volume is written with the current culture's ToString; envelope points
                // use the invariant culture so Load can parse them back as XML numbers.
                xmlTextWriter.WriteAttributeString(VolumeAttribute, m_TimelineData.MasterVolume.ToString());// get from MasterValume
                

                    xmlTextWriter.WriteStartElement(VolumeEvelope);// - VolumeEnvelope
                    // Boolean.ToString gives "True" or "False". LoadVolumeEnvelope reads this with
                    // Boolean.Parse, which accepts either case.
                    xmlTextWriter.WriteAttributeString(VolumeEdited, m_TimelineData.VolumeEdited.ToString());
                    foreach (Evdador.DirectShow.VolumeData volumeData in m_TimelineData.VolumeList.GetVolumeData())
                    {
                        xmlTextWriter.WriteStartElement(VolumeData);// - VolumeData
                        xmlTextWriter.WriteElementString(VolumeTime, volumeData.Time.ToString(CultureInfo.InvariantCulture));// time
                        xmlTextWriter.WriteElementString(VolumeValue, volumeData.Volume.ToString(CultureInfo.InvariantCulture));// volume
                        xmlTextWriter.WriteEndElement();
                    }
                    xmlTextWriter.WriteEndElement();

                    // The highlights element is omitted when the list is null or empty, and Load
                    // then adds no highlights.
                    if (m_TimelineData.HighlightList.Highlights != null && m_TimelineData.HighlightList.Highlights.Count > 0)
                    {
                        xmlTextWriter.WriteStartElement(Highlights);
                        foreach (Evdador.DirectShow.Highlight highlight in m_TimelineData.HighlightList.Highlights)
                        {
                            xmlTextWriter.WriteStartElement(HighlightData);
                            xmlTextWriter.WriteElementString(HighlightStartTime, highlight.StartTime.ToString());
                            xmlTextWriter.WriteElementString(HighlightEndTime, highlight.EndTime.ToString());
                            // Color.Name is the colour's name for named colours, such as "Red",
                            // and its ARGB hex digits for others, such as "ff123456".
                            // ColourFromName reverses both forms.
                            xmlTextWriter.WriteElementString(HighlightColour, highlight.Colour.Name.ToString());
                            xmlTextWriter.WriteEndElement();
                        }
                        xmlTextWriter.WriteEndElement();
                    }


                    // The text is lowercased because ReadElementContentAsBoolean in Load accepts
                    // XML Schema booleans such as "true" but not "True".
                    xmlTextWriter.WriteElementString(EditedSinceLastExportElement, EditedSinceLastExport.ToString().ToLower());
                    xmlTextWriter.WriteElementString(EditedSinceLastPublishElement, EditedSinceLastPublished.ToString().ToLower());                    // Get the temp file and save it to the XML
 
                    xmlTextWriter.WriteStartElement(SoundDataElement);// SoundData
                    // The audio is written last, after all the metadata, and is streamed from the
                    // file on disk at the time of saving.
                    Base64.SaveBinaryData(xmlTextWriter, m_tempSaveFilename);
                    xmlTextWriter.WriteEndElement();
                xmlTextWriter.WriteEndElement();
            }
        }
        #endregion

        #region Load
        /// <summary>
        /// The reader must be positioned on the sound start element: its attributes are read first,
        /// and the loop then runs until the matching sound end tag.
        /// </summary>
        public void Load(XmlTextReader xmlTextReader)
        {
            // Sanity check
            if (xmlTextReader == null)
                throw new NullReferenceException("xmlTextReader");

            // Save the attributes
            while (xmlTextReader.MoveToNextAttribute())
            {
                switch (xmlTextReader.Name)
                {
                    case VolumeAttribute:
                        // Only held here. ImportMP3 applies it after the track is added.
                        m_tempVolume = xmlTextReader.ReadContentAsInt();
                       
                        break;
                }
            }

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        // The start tag is skipped and the end tag ends the load. Child elements
                        // with unknown names fall through the switch and are ignored.
                        case SoundElement:
                            if (xmlTextReader.IsStartElement())
                                continue;
                            else
                                return;
                        case SoundDataElement:
                            // Each sound data element is decoded into a new unique "Podcast" file
                            // in the system temp folder, which CleanUp later deletes.
                            m_tempLoadFilename = GetUniqueTempSoundFilename(System.IO.Path.GetTempPath(), "Podcast");
                            Base64.LoadBinaryData(xmlTextReader, m_tempLoadFilename);
                            break;
                        case EditedSinceLastExportElement:
                            EditedSinceLastExport = xmlTextReader.ReadElementContentAsBoolean();
                            break;
                        case EditedSinceLastPublishElement:
                            EditedSinceLastPublished = xmlTextReader.ReadElementContentAsBoolean();
                            break;
                        case VolumeEvelope:
                            LoadVolumeEnvelope(xmlTextReader);
                            break;
                        case Highlights:
                            LoadHighlights(xmlTextReader);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads one volume envelope element, starting with the reader on its start tag and
        /// returning at its end tag, and adds each volume data child to the timeline's volume list.
        /// </summary>
        private void LoadVolumeEnvelope(XmlTextReader xmlTextReader)
        {
            // A missing or unparseable attribute leaves the envelope marked as not edited rather
            // than failing the load.
            string attributeValue = xmlTextReader.GetAttribute(VolumeEdited);
            if (attributeValue != null)
            {
                try
                {
                    this.m_TimelineData.VolumeEdited = Boolean.Parse(attributeValue);
                }
                catch (FormatException)
                {
                    this.m_TimelineData.VolumeEdited = false;
                }
            }
            else
            {
                this.m_TimelineData.VolumeEdited = false;
            }
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case VolumeEvelope:
                            if (xmlTextReader.IsStartElement())
                                continue;
                            else
                                return;
                        // A volume edited child element, if present, overrides the attribute value
                        // read above.
                        case VolumeEdited:
                            m_TimelineData.VolumeEdited = xmlTextReader.ReadContentAsBoolean();
                            break;
                        case VolumeData:
                            LoadVolumeData(xmlTextReader);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// The new point is added to the list before its children are read, so an entry missing a
        /// time or value element is still added with that field's default.
        /// </summary>
        private void LoadVolumeData(XmlTextReader xmlTextReader)
        {
            Evdador.DirectShow.VolumeData volumedata = new Evdador.DirectShow.VolumeData(); 
            m_TimelineData.VolumeList.GetVolumeData().Add(volumedata);
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case VolumeData:
                            if (xmlTextReader.IsStartElement())
                                continue;
                            else
                                return;
                        case VolumeTime:
                            // ReadElementContentAsFloat parses the invariant-culture text that
                            // Save writes, for example "1.5", regardless of the machine's culture.
                            volumedata.Time = (float)xmlTextReader.ReadElementContentAsFloat();
                            break;
                        case VolumeValue:
                            volumedata.Volume = (float)xmlTextReader.ReadElementContentAsFloat();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the highlights element up to its end tag and passes each highlight data child on
        /// to LoadHighlightData.
        /// </summary>
        private void LoadHighlights(XmlTextReader xmlTextReader)
        {
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case Highlights:
                            if (xmlTextReader.IsStartElement())
                                continue;
                            else
                                return;
                        case HighlightData:
                            LoadHighlightData(xmlTextReader);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// First tries a colour name. If the name is unknown and parses as hex, it is read as ARGB
        /// bits. For example, "ff123456" overflows a positive int but HexNumber parsing yields the
        /// negative int with the same bits, and FromArgb gives alpha 255 and RGB 12,34,56 in hex.
        /// </summary>
        private static Color ColourFromName(string name)
        {
            Color colour = Color.FromName(name);
            int argb;
            if (!colour.IsKnownColor && int.TryParse(name, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out argb))
                colour = Color.FromArgb(argb);
            return colour;
        }

        private void LoadHighlightData(XmlTextReader xmlTextReader)
        {
            Evdador.DirectShow.Highlight highlight = new Evdador.DirectShow.Highlight();
            TimelineData.HighlightList.Highlights.Add(highlight);
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case HighlightData:
                            if (xmlTextReader.IsStartElement())
                                continue;
                            else
                                return;
                        case HighlightStartTime:
                            // Start and end times are read as XML longs and match the plain
                            // integer text written by Save.
                            highlight.StartTime = xmlTextReader.ReadElementContentAsLong();
                            break;
                        case HighlightEndTime:
                            highlight.EndTime = xmlTextReader.ReadElementContentAsLong();
                            break;
                        case HighlightColour:
                            highlight.Colour = ColourFromName(xmlTextReader.ReadElementContentAsString());
                            break;
                    }
                }
            }
        }
        #endregion
    }
}
