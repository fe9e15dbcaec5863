/*
 * Packs a timeline's audio, volume envelope and highlights into a project XML element and rebuilds
 * them from it. Saving uses the segment list set by export or TransferLoadSaveData. Each segment
 * is written with its format, its start offset and its file path passed to Base64.SaveBinaryData.
 * Loading decodes each segment into a new temp file, queues it in the load list and keeps volume
 * data aside. ImportSoundData must then be called to add those files as tracks and apply the
 * volume data. The load list owns its temp files: they are deleted when the list is replaced and
 * when the object is finalized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Drawing;
using System.Diagnostics;

using System.Xml;
using Evdador.Drawing;
using Evdador.DirectShow;

using Evdador.Diagnostics;
using Trace = Evdador.Diagnostics.Trace;




namespace Evdador.Xml.Podcasting
{
    /// <summary>
    /// Except for a few case where we transfer files around, 
    /// this is the only object that knows about actual files 
    /// with file paths. The other objects work with the object models.
    /// The EditedSinceLastExport flag: if this value is false there is no need to re-export 
    /// the files to the temp file system.
    /// On each change by the user we should flag this as being 
    /// true. False should only happen on export or import.
    /// </summary>
    public class Sound : IPodcastingItem
    {
        /// <summary>
        /// Element and attribute names of the saved XML; Save and the Load methods must agree on
        /// them, so renaming one stops files already saved from loading.
        /// </summary>
        const string SoundElement = "sound";      
		const string SoundDataElement = "sounddataelement";
        const string SoundDataFormatAttribute = "format";
        const string SoundDataOffsetAttribute = "segmentStart";

       
        const string VolumeAttribute = "volume";
        const string VolumeEvelope = "volumeenvelope";
        const string VolumeEdited = "volumeedited";
        /// <summary>
        /// VolumeData and VolumeTime are only ever read; Save writes volume points only in the
        /// absolute form, VolumeDataAbsolute with VolumeTimeAbsolute.
        /// </summary>
        const string VolumeData = "volumedata";
        const string VolumeDataAbsolute = "volumedataabsolute";
        const string VolumeTime = "volumeTime";
        const string VolumeTimeAbsolute = "volumetimeabsolute";
        const string VolumeValue = "volumeValue";
        
        const string Highlights = "highlights";
        const string HighlightData = "highlightdata";
        const string HighlightColour = "highlightColour";
        const string HighlightColourIndexAttribute = "paletteIndex";
        const string HighlightStartTime = "highlightStartTime";
        const string HighlightEndTime = "highlightEndTime";


        const string EditedSinceLastExportElement = "editedsincelastexport";
        const string EditedSinceLastPublishElement = "editedsincelastpublish";

        /// <summary>
        /// The timeline that supplies everything Save writes and receives everything Load and
        /// ImportSoundData restore.
        /// </summary>
        private TimelineData m_timelineData;

        /// <summary>
        /// Segments decoded from a loaded project into temp files; starts empty so
        /// ContainsLoadedSoundFiles and ImportSoundData can test Count without a null check.
        /// </summary>
        private List<SoundSegmentData> m_tempLoadData = new List<SoundSegmentData>();
        /// <summary>
        /// Segments that Save writes; stays null until an export or TransferLoadSaveData sets it,
        /// and while null or empty Save writes no sound element at all.
        /// </summary>
        private List<SoundSegmentData> m_tempSaveData;

        /// <summary>
        /// Relative volume points from volumedata elements, gathered during Load and converted once
        /// by ImportSoundData, which then clears this list.
        /// </summary>
        private List<VolumeData> m_tempVolumeData;
        /// <summary>
        /// Master volume from the sound element's volume attribute; keeps 100 when the attribute is
        /// absent and is applied to the timeline at load and again on import.
        /// </summary>
        private int m_tempVolume = 100; //Master volume only.

        /// <summary>
        /// Cleared only by MarkAsExported or by a loaded value; set again whenever TimelineData is
        /// replaced.
        /// </summary>
        private bool m_editedSinceLastExport;

        /// <summary>
        /// Use for quickSave and loading before worpress upload.
        /// </summary>
        private bool m_editedSinceLastPublished;

        public Sound(TimelineData data)
        {
            m_timelineData = data;
        }

        /// <summary>
        /// Deletes the temp files of any loaded segments, so the files exist only as long as this
        /// object.
        /// </summary>
        ~Sound()
        {
            CleanUpLoadData();
        }


        /// <summary>
        /// Records the freshly exported files as what Save will write and clears the edited flag,
        /// so no second export is needed until something changes.
        /// </summary>
        private void MarkAsExported(List<SoundSegmentData> saveData)
        {
            m_tempSaveData = saveData;
            m_editedSinceLastExport = false;
        }

        public bool EditedSinceLastExport
        {
            get
            {
                return m_editedSinceLastExport;
            }
            set
            {
                m_editedSinceLastExport = value;
            }
        }

        public int TempVolume
        {
            get
            {
                return m_tempVolume;
            }
        }

        private List<VolumeData> TempVolumeData
        {
            get
            {
                return m_tempVolumeData;
            }
            set
            {
                m_tempVolumeData = value;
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

        public TimelineData TimelineData
        {
            get
            {
                return m_timelineData;
            }
            set
            {
                this.m_timelineData = value;
                // A new timeline invalidates any exported files, so the next save needs a fresh
                // export.
                EditedSinceLastExport = true;
            }
        }

        private List<SoundSegmentData> TempLoadData
        {
            get
            {
                return m_tempLoadData;
            }
            set
            {
                // Deletes the files of the segments being replaced before taking the new list, so
                // the old temp files are not left behind.
                this.CleanUpLoadData();
                this.m_tempLoadData = value;
            }
        }

        /// <summary>
        /// This is either m_tempLoadData or the result of our export.
        /// </summary>
        private List<SoundSegmentData> TempSaveData
        {
            get
            {
                return m_tempSaveData;
            }
            set
            {
                this.m_tempSaveData = value;
            }
        }


        /// <summary>
        /// Lets a project that was loaded but not edited be saved again from its decoded temp files
        /// without exporting; the copy is a new list of the same segment objects.
        /// </summary>
        public void TransferLoadSaveData()
        {
            this.TempSaveData = new List<SoundSegmentData>(this.TempLoadData);
        }

        public bool ContainsLoadedSoundFiles()
        {
            return (TempLoadData.Count > 0);
        }

        /// <summary>
        /// Shared by every call, and never reset, so suffix numbers keep rising for the life of the
        /// process.
        /// </summary>
        private static int m_tempFileNumber = 1;
        public static string GetUniqueTempSoundFilename(string folderPath,
            string friendlyName, FileType type)
        {
            // Makes sure exactly one separator sits between the folder and the file name.
            string directorySeparator = new string(Path.DirectorySeparatorChar, 1);

            if (!folderPath.EndsWith(directorySeparator))
                folderPath = folderPath + Path.DirectorySeparatorChar;


            string originalName;
            string extension;

            // An extension already in the friendly name wins over the one for the file type, so
            // "show.mp3" keeps ".mp3" whatever type is passed.
            if (Path.HasExtension(friendlyName))
            {
                originalName = Path.GetFileNameWithoutExtension(friendlyName);
                extension = Path.GetExtension(friendlyName);
            }
            else
            {
                originalName = friendlyName;
                extension = AudioService.GetExtensionForFileType(type);
            }


            String filename = folderPath + originalName + extension;

            // Tries numbered names until one is free: with "show.mp3" taken and the counter at 1,
            // the result is "show1.mp3" and the counter becomes 2.
            while (File.Exists(filename))
            {
                filename = folderPath + string.Format(originalName + "{0}" + extension, (m_tempFileNumber++));
            }

            return filename;
        }

        /// <summary>
        /// Deletes each loaded segment's file. A failed delete is traced, not thrown, so the
        /// remaining files are still tried; the list itself is left unchanged.
        /// </summary>
        void CleanUpLoadData()
        {
            if (this.TempLoadData != null && this.TempLoadData.Count > 0)
            {
                foreach (SoundSegmentData segment in this.TempLoadData)
                {
                    String filename = segment.Filename;
                    try
                    {
                        File.Delete(filename);
                    }
                    catch (Exception e)
                    {
                        Trace.WriteLine(" -- CleanUp -- \nFilename:-" + filename + "\n" + e.ToString(),
                            TraceLevel.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Adds every loaded segment as a track at its saved offset and applies the loaded master
        /// volume and volume points. Does nothing when no segments were loaded.
        /// </summary>
        public void ImportSoundData(FileType internalFileType)
        {
            Trace.WriteLine(" -- ImportSoundData -- ", TraceLevel.Info);

            if (this.TempLoadData.Count > 0)
            {
                // Taken before the tracks are added; it is written back unchanged unless legacy
                // relative volume data replaces it below.
                List<VolumeTime> volumeTimes = this.TimelineData.VolumeList.GetVolumeTimes();

                try
                {
                    foreach (SoundSegmentData segment in this.TempLoadData)
                    {
                        String filename = segment.Filename;
                        // A segment with no file name is skipped, not added as a track.
                        if (!string.IsNullOrEmpty(filename))
                        {
                            TimelineData.TrackList.Add(filename, segment.Offset, internalFileType);
                        }
                    }


                    TimelineData.SetNewSamples(true);

                    TimelineData.RebuildWaveformPath = true;

                }
                catch (Exception e)
                {
                    // The error is traced and rethrown, so the volume steps below do not run when
                    // a track fails to load.
                    Trace.WriteLine(e, TraceLevel.Error);
                    throw e;
                }

                if (this.TempVolumeData != null)
                {
                    // Converts relative volume points to absolute times. This runs after the
                    // tracks are added because it takes TimelineData.Duration as its time base.
                    volumeTimes = VolumeEnvelope.ConvertVolumeDataListToVolumeList(
                            TempVolumeData, TimelineData.Duration);

                    // Cleared so that a second import does not convert the same points again.
                    TempVolumeData = null;
                }

                this.TimelineData.MasterVolume = m_tempVolume;
                this.TimelineData.VolumeList.SetVolumeTimes(volumeTimes);
            }
            Trace.WriteLine(" -- ImportSoundData Done -- ", TraceLevel.Info);
        }

        public void ExportToFileType(string folder, string filename, FileType fileType, bool bOptimiseSave)
        {
            this.ExportToFileType(folder, filename, fileType, IntPtr.Zero, bOptimiseSave);
        }

        /// <summary>
        /// Writes the timeline to temp files in the folder and makes them the segments Save will
        /// embed; filename is a friendly base name, not a full path.
        /// </summary>
        public void ExportToFileType(string folder, string filename, FileType fileType, IntPtr progressHandle, bool bOptimiseSave)
        {
            if (Trace.GetLevel() == TraceLevel.Info)
                Trace.WriteLine(" -- ExportToFileType -- ", TraceLevel.Info);

            // Used when no name is given, which leads to files such as "exportedfile.mp3" or
            // "exportedfile1.mp3".
            string exportName = "exportedfile";
            if (filename != null)
                exportName = filename;

            List<SoundSegmentData> segments = new List<SoundSegmentData>();

            // This type is exported as one file per chunk, each with its own start offset; every
            // other type is exported as a single file at offset 0.
            if (fileType == FileType.MpgAudioWithWaveform)
            {
                List<AudioTrackData> dataSegments = TimelineData.SplitToChunks();
                List<AudioTrackData>.Enumerator en = dataSegments.GetEnumerator();

                while (en.MoveNext())
                {
                    FileType exportType = fileType;

                    //multifile export is not currently a streamed process.
                    long offset = en.Current.StartTime;
                    // Rebases the chunk so it starts at zero and keeps its start as the segment
                    // offset: a chunk from 5000 to 9000 becomes 0 to 4000 with offset 5000, and
                    // import places it back at 5000.
                    en.Current.StopTime -= offset;
                    en.Current.StartTime = 0;


                    // With bOptimiseSave, a chunk that needs no conversion to wave is saved as
                    // wave, and the segment records that type so loading uses the matching
                    // extension and format.
                    if (bOptimiseSave)
                    {
                        if (AudioService.ConversionRequired(en.Current, FileType.WavAudioWithWaveform) == false)
                        {
                            exportType = FileType.WavAudioWithWaveform;
                        }
                    }

                    // Each chunk gets its own file name, since the same base name would otherwise
                    // collide.
                    String tempFilename = GetUniqueTempSoundFilename(folder, exportName, exportType);

                    Composition.Export(en.Current, tempFilename, exportType);

                    SoundSegmentData segment = new
                        SoundSegmentData(tempFilename, offset, exportType);

                    segments.Add(segment);
                }

            }
            else
            {

                string tempFilename = GetUniqueTempSoundFilename(folder, exportName, fileType);

                Composition.Export(this.TimelineData, tempFilename, fileType, progressHandle, false);

                SoundSegmentData segment = new SoundSegmentData(tempFilename, 0, fileType);

                segments.Add(segment);
            }
            // Replaces the segments Save writes and clears EditedSinceLastExport.
            MarkAsExported(segments);

            if (Trace.GetLevel() == TraceLevel.Info)
                Trace.WriteLine(" -- ExportToFileType Done-- ", TraceLevel.Info);

        }

        /// <summary>
        /// True only when a timeline is set and has at least one track; a null timeline counts as
        /// no sound.
        /// </summary>
        public bool HasSounds()
        {
            if (this.TimelineData != null)
                if (this.TimelineData.GetTrackCount() > 0)
                    return true;

            return false;
        }

        /// <summary>
        /// One saved audio file: its path, its start on the timeline, and its format. All three are
        /// set once in the constructor and have no setters.
        /// </summary>
        internal class SoundSegmentData
        {
            public SoundSegmentData(string filename, long offset, FileType filetype)
            {
                this.m_filename = filename;
                this.m_offset = offset;
                this.m_filetype = filetype;
            }

            private string m_filename;
            public string Filename
            {
                get
                {
                    return m_filename;
                }
            }

            private long m_offset;
            public long Offset
            {
                get
                {
                    return m_offset;
                }

            }

            private FileType m_filetype;
            public FileType Type
            {
                get
                {
                    return m_filetype;
                }
            }
        }

        #region Save

        /// <summary>
        /// Writes the sound element: master volume, volume envelope, highlights, the two edited
        /// flags, then one element per segment. Needs an export or TransferLoadSaveData first,
        /// since without segments it writes nothing.
        /// </summary>
        public void Save(XmlTextWriter xmlTextWriter)
        {
            if (xmlTextWriter == null)
                throw new NullReferenceException("xmlTextReader");

            if (this.TempSaveData != null && this.TempSaveData.Count > 0)
            {
                xmlTextWriter.WriteStartElement(SoundElement);
                // Read back by Load into m_tempVolume, which ImportSoundData applies.
                xmlTextWriter.WriteAttributeString(VolumeAttribute, this.TimelineData.MasterVolume.ToString());


                // Volume
                xmlTextWriter.WriteStartElement(VolumeEvelope);
                xmlTextWriter.WriteAttributeString(VolumeEdited, this.TimelineData.VolumeEdited.ToString());

                // The loader reads volume values as XML floats, which need "." as the decimal
                // point and no group separators. With "N" and this format, 0.75 is written as
                // "0.75" and 1234.5 as "1234.50".
                NumberFormatInfo provider = new CultureInfo("en-GB", false).NumberFormat;
                provider.NumberDecimalSeparator = ".";
                provider.CurrencyGroupSeparator = "";
				provider.NumberGroupSeparator = "";


                List<VolumeTime> volumeTimes = this.TimelineData.VolumeList.GetVolumeTimes();
                foreach (VolumeTime time in volumeTimes)
                {
                    xmlTextWriter.WriteStartElement(VolumeDataAbsolute);
                    xmlTextWriter.WriteElementString(VolumeTimeAbsolute, time.Time.ToString());
                    xmlTextWriter.WriteElementString(VolumeValue, time.Volume.ToString("N", provider));
                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteEndElement();


                // The highlights element is left out entirely when there are none; Load then adds
                // no highlights.
                if (this.TimelineData.HighlightList.Highlights != null && this.TimelineData.HighlightList.Highlights.Count > 0)
                {
                    xmlTextWriter.WriteStartElement(Highlights);
                    foreach (Highlight h in this.TimelineData.HighlightList.Highlights)
                    {
                        xmlTextWriter.WriteStartElement(HighlightData);

                        xmlTextWriter.WriteElementString(HighlightStartTime, h.StartTime.ToString());
                        xmlTextWriter.WriteElementString(HighlightEndTime, h.EndTime.ToString());

                        xmlTextWriter.WriteStartElement(HighlightColour);
                        // The palette index attribute carries the colour. The text content, always
                        // the name of gray here, is read only when the attribute is missing or
                        // empty.
                        xmlTextWriter.WriteAttributeString(HighlightColourIndexAttribute, h.ColorIndex.ToString());

                        xmlTextWriter.WriteString(System.Drawing.Color.Gray.Name.ToString());
                        xmlTextWriter.WriteEndElement();

                        xmlTextWriter.WriteEndElement();
                    }
                    xmlTextWriter.WriteEndElement();
                }


                // Lowercase because XML boolean parsing on load accepts "true" and "false" but not
                // "True" and "False".
                xmlTextWriter.WriteElementString(EditedSinceLastExportElement,
                    this.EditedSinceLastExport.ToString().ToLower());

                xmlTextWriter.WriteElementString(EditedSinceLastPublishElement,
                   this.EditedSinceLastPublished.ToString().ToLower());


                // Segments come last; each one is written with its format and offset attributes.
                foreach (SoundSegmentData segment in this.TempSaveData)
                {
                    xmlTextWriter.WriteStartElement(SoundDataElement);
                    xmlTextWriter.WriteAttributeString(SoundDataFormatAttribute, segment.Type.ToString());
                    xmlTextWriter.WriteAttributeString(SoundDataOffsetAttribute, segment.Offset.ToString());
                    Base64.SaveBinaryData(xmlTextWriter, segment.Filename);
                    xmlTextWriter.WriteEndElement();
                }

                xmlTextWriter.WriteEndElement();
            }
        }

        #endregion


        #region Load

        /// <summary>
        /// Expects the reader to be on the sound element's start tag, and reads until that
        /// element's end tag. Segments go into the load list and their temp files, volume and
        /// highlights go into the timeline or are held for ImportSoundData.
        /// </summary>
        public void Load(XmlTextReader xmlTextReader)
        {
            if (xmlTextReader == null)
                throw new NullReferenceException("xmlTextReader");

            // The volume attribute is read before the loop, since Read moves the reader off the
            // element and its attributes.
            if (xmlTextReader.MoveToFirstAttribute())
            {
                do
                {
                    if (xmlTextReader.Name == VolumeAttribute)
                    {
                        m_tempVolume = xmlTextReader.ReadContentAsInt();
                        // Set at once too, so a sound saved again before its import keeps it.
                        this.TimelineData.MasterVolume = m_tempVolume;
                    }
                }
                while (xmlTextReader.MoveToNextAttribute());
            }

            // A read of an element's content already leaves the reader on the next node, which
            // the loop then takes without reading on.
            bool positioned = false;
            while (positioned || xmlTextReader.Read())
            {
                positioned = false;
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case SoundElement:
                            // The sound end tag means the element is finished; control returns to
                            // the caller.
                            if (xmlTextReader.IsStartElement() != true) return;
                            break;

                        case SoundDataElement:
                            {
                                string fileTypeString = xmlTextReader.GetAttribute(SoundDataFormatAttribute);
                                string offsetString = xmlTextReader.GetAttribute(SoundDataOffsetAttribute);

                                // A segment without attributes is taken as wave at offset 0; a
                                // format name that is not a FileType member, or an offset that is
                                // not a number, throws.
                                FileType fileType = FileType.WavAudioWithWaveform;
                                long offset = 0;
                                if (fileTypeString != null)
                                    fileType = (FileType)Enum.Parse(typeof(FileType), fileTypeString);

                                if (offsetString != null)
                                    offset = Int64.Parse(offsetString);


                                // Each segment is decoded into a new, unused file in the system
                                // temp folder, named like "Podcast.wav" or "Podcast3.wav".
                                String filename = GetUniqueTempSoundFilename(System.IO.Path.GetTempPath(),
                                 "Podcast" + AudioService.GetExtensionForFileType(fileType),
                                 fileType);

                                // Added before the data is written, so the file is in the load
                                // list, and is deleted by CleanUpLoadData, even if decoding fails.
                                TempLoadData.Add(new SoundSegmentData(filename, offset, fileType));

                                Base64.LoadBinaryData(xmlTextReader, filename);
                                positioned = true;
                            }
                            break;

                        case EditedSinceLastExportElement:
                            // Restores the saved flags; these may override state set earlier in
                            // the session.
                            this.EditedSinceLastExport = xmlTextReader.ReadElementContentAsBoolean();
                            positioned = true;
                            break;

                        case EditedSinceLastPublishElement:
                            this.EditedSinceLastPublished = xmlTextReader.ReadElementContentAsBoolean();
                            positioned = true;
                            break;


                        // Volume, not part of the timeline data or model
                        case VolumeEvelope:
                            // Hands over to a nested reader that stops at the envelope's end tag,
                            // so this loop resumes after it.
                            this.LoadVolumeEnvelope(xmlTextReader);
                            break;


                        case Highlights:
                            LoadHighlights(xmlTextReader);
                            break;


                    }
                }
            }
        }



        /// <summary>
        /// Sets VolumeEdited from the attribute, false when it is missing or not a boolean, then
        /// reads volume points until the envelope's end tag.
        /// </summary>
        void LoadVolumeEnvelope(XmlTextReader xmlTextReader)
        {
            string volumeEditedString = xmlTextReader.GetAttribute(VolumeEdited);

            if (volumeEditedString != null)
            {
                try
                {
                    this.TimelineData.VolumeEdited = bool.Parse(volumeEditedString);
                }
                catch (FormatException)
                {
                    this.TimelineData.VolumeEdited = false;
                }
            }
            else
            {
                this.TimelineData.VolumeEdited = false;
            }

            // An empty envelope element has no end tag, so reading on would consume the following
            // elements; return at once.
            if (xmlTextReader.Name == VolumeEvelope && xmlTextReader.IsEmptyElement)
                return;


            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case VolumeEvelope:
                            if (xmlTextReader.IsStartElement() != true) return;
                            break;

                        case VolumeEdited:
                            this.TimelineData.VolumeEdited = xmlTextReader.ReadContentAsBoolean();
                            break;

                        // Relative points are held for conversion at import, while absolute points
                        // go straight into the timeline's volume list.
                        case VolumeData:
                            this.LoadVolumeData(xmlTextReader);
                            break;
                        case VolumeDataAbsolute:
                            this.LoadVolumeDataAbsolute(xmlTextReader);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds a new volume point to the list returned by GetVolumeTimes before its children are
        /// read, then sets its time and volume on that same object as the children arrive.
        /// </summary>
        void LoadVolumeDataAbsolute(XmlTextReader xmlTextReader)
        {
            VolumeTime volumeData = new VolumeTime();
            TimelineData.VolumeList.GetVolumeTimes().Add(volumeData);

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case VolumeDataAbsolute:
                            if (xmlTextReader.IsStartElement() != true) return;
                            break;


                        case VolumeTimeAbsolute:
                            long seconds = xmlTextReader.ReadElementContentAsLong();
                            volumeData.Time = seconds;
                            break;

                        case VolumeValue:
                            volumeData.Volume = xmlTextReader.ReadElementContentAsFloat();
                            break;
                    }
                }

            }
        }

        /// <summary>
        /// Adds a relative point to TempVolumeData, creating the list on first use, and fills it
        /// until its end tag; the conversion happens later in ImportSoundData.
        /// </summary>
        void LoadVolumeData(XmlTextReader xmlTextReader)
        {
            VolumeData volumeData = new VolumeData();

            if (TempVolumeData == null)
                TempVolumeData = new List<VolumeData>();

            TempVolumeData.Add(volumeData);
            
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case VolumeData:
                            if (xmlTextReader.IsStartElement() != true) return;
                            break;

                        case VolumeTime:
                            volumeData.Time = xmlTextReader.ReadElementContentAsFloat();
                            break;


                        case VolumeValue:
                            volumeData.Volume = xmlTextReader.ReadElementContentAsFloat();
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads each highlightdata child until the highlights end tag.
        /// </summary>
        void LoadHighlights(XmlTextReader xmlTextReader)
        {
            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case Highlights:
                            if (xmlTextReader.IsStartElement() != true) return;
                            break;

                        case HighlightData:
                            LoadHighlightData(xmlTextReader);
                            break;


                    }
                }
            }
        }

        /// <summary>
        /// Adds a highlight to the timeline first, then sets its start, end and colour from the
        /// child elements; if a child is missing, that value stays at its default.
        /// </summary>
        void LoadHighlightData(XmlTextReader xmlTextReader)
        {
            Highlight highlight = new Highlight();
            TimelineData.HighlightList.Highlights.Add(highlight);

            while (xmlTextReader.Read())
            {
                if (xmlTextReader.NodeType != XmlNodeType.Whitespace)
                {
                    switch (xmlTextReader.Name)
                    {
                        case HighlightData:
                            if (xmlTextReader.IsStartElement() != true) return;
                            break;

                        case HighlightStartTime:
                            highlight.StartTime = xmlTextReader.ReadElementContentAsLong();
                            break;

                        case HighlightEndTime:
                            highlight.EndTime = xmlTextReader.ReadElementContentAsLong();
                            break;

                        case HighlightColour:
                            // The colour end tag arrives here too; skip it.
                            if (xmlTextReader.IsStartElement() != true)
                                continue;

                            // A palette index, when present, is used as it is, and the text
                            // content is not read.
                            string indexString = xmlTextReader.GetAttribute(HighlightColourIndexAttribute);
                            if (!string.IsNullOrEmpty(indexString))
                            {
                                highlight.ColorIndex = int.Parse(indexString);
                                continue;
                            }
                            // With no index, the colour is looked up by name in the active
                            // palette.
                            Color highlightColor = Color.FromName(xmlTextReader.ReadElementContentAsString());
                            highlight.ColorIndex = ColourPalette.ActivePalette.IndexOf(highlightColor);
                            break;


                    }
                }
            }
        }


        #endregion
    }
}
