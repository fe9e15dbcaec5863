/*
 * Keeps a composition's track data in a CompositionData and a matching list of AudioTrack
 * wrappers, and plays and exports them through one AudioService. Each editing method first pushes
 * an undo record, then changes the AudioTrack, then calls MarkForRebuild on the service. An undo
 * record is a full copy of the composition, a copy of one track's first timeline, or an add-track
 * or delete-track marker. Undo and Redo pop the newest record, call Perform on it with this
 * object, and push the record it returns onto the other stack. Export copies a file already
 * rendered in the requested format when one exists, and renders a playlist of AudioTrackData when
 * none exists or the copy fails. Assigning Data rebinds the existing wrappers to the new track
 * data in order, adds or trims wrappers to match, and raises the data changed event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Evdador.Drawing;

namespace Evdador.DirectShow
{
    /// <summary>
    /// Manages the audio tracks and handles the creation of new tracks. 
    /// </summary>
    [Serializable]
    public partial class Composition
    {
        /// <summary>
        /// Selects which stack RecordUndoRedo pushes its snapshot onto: 0 for the undo stack and 1
        /// for the redo stack.
        /// </summary>
        protected enum UndoRedoType
        {
            Redo = 1,
            Undo = 0
        }

        /// <summary>
        /// The Data setter calls this delegate after every reassignment of the composition data,
        /// passing a new CompositionDataChangedEventArgs. While it is null, no event is raised.
        /// </summary>
        public CompositionDataChangedEventHandler m_pCompositionDataChanged;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="pMixingDesk"></param>
        public Composition(MixingDesk pMixingDesk)
        {
            // Every Composition starts with an empty wrapper list and empty data, and owns one
            // AudioService for its lifetime. m_undoEnabled is set to true just before the check
            // below, so the constructor always creates both undo stacks.
            m_pTrackList = new List<AudioTrack>();
            m_pData = new CompositionData();
            m_pUndoStack = null;
            m_pRedoStack = null;
            m_undoEnabled = true;

            // Without a MixingDesk the service is built on a zero window handle; otherwise it uses
            // the desk's Handle.
            IntPtr hWnd = new IntPtr(0);

            if (pMixingDesk != null)
            {
                hWnd = pMixingDesk.Handle;
            }

            m_pAudioService = new AudioService(hWnd);
            if (m_undoEnabled)
            {
                m_pUndoStack = new List<DirectShowUndoRecord>();
                m_pRedoStack = new List<DirectShowUndoRecord>();
            }
        }

        /// <summary>
        /// Reports whether a TrackSource has been cached for this exact path string in the static
        /// table, which every Composition in the process shares. The lookup is a plain key match,
        /// so two spellings of the same file count as different entries.
        /// </summary>
        private static bool FileInUse(string pFilePath)
        {
            if (m_TrackSourceTable != null)
            {
                return m_TrackSourceTable.Contains(pFilePath);
            }
            return false;
        }

        /// <summary>
        /// Exports a .des file to a file on disk (.wav, .mp3, .wma)
        /// </summary>
        /// <param name="pDestFile"></param>
        /// <param name="format"></param>
        /// <param name="bApplyVolumeEnvelope"></param>
        /// <param name="bForceExport"></param>
        public void Export(string pDestFile, FileType format, bool bApplyVolumeEnvelope, bool bForceExport)
        {
            // Nothing happens when there is no service or no destination. When either bForceExport
            // or bApplyVolumeEnvelope is set, the reuse lookup is skipped and the mix is always
            // rendered.
            if (m_pAudioService != null && pDestFile != null)
            {
                string pExportedFilePath = null;

                if (bForceExport == false && bApplyVolumeEnvelope == false)
                {
                    // Returns the path of a file already in the requested format, or null when a
                    // fresh render is needed.
                    pExportedFilePath = ConversionRequired(format);
                }

                if (pExportedFilePath == null)
                {
                    DoExport(pDestFile, bApplyVolumeEnvelope, format);
                }
                else
                {
                    try
                    {
                        // The copy overwrites any existing destination. If the copy throws for any
                        // reason, Export renders the mix instead and the exception is not passed
                        // on.
                        File.Copy(pExportedFilePath, pDestFile, true);
                    }
                    catch (Exception)
                    {
                        DoExport(pDestFile, bApplyVolumeEnvelope, format);
                    }
                }
            }
        }

        /// <summary>
        /// Renders the whole composition at 100 percent of its own master volume, with stop
        /// starting at 0 as the playlist offset. The destination is then stored in
        /// m_pExportedFilePath. A later Export to the same format, with both flags false, can then
        /// copy this file instead of rendering again.
        /// </summary>
        private void DoExport(string pDestFile, bool bApplyVolumeEnvelope, FileType format)
        {
            long stop = 0;

            List<AudioTrackData> pAudioTrackDataList = CreatePlayList(m_pData, ref stop, bApplyVolumeEnvelope, 100);

            // Only Mp3 output goes through MP3Hack before rendering; other formats pass the
            // playlist straight to ExportComposition.
            if (format == FileType.Mp3)
            {
                MP3Hack(pAudioTrackDataList);
            }

            m_pAudioService.ExportComposition(pAudioTrackDataList, pDestFile, format);
            m_pExportedFilePath = pDestFile;
        }

        /// <summary>
        /// Renders a single timeline with a new AudioService built on the caller's handle, so no
        /// Composition instance is needed. The timeline becomes one AudioTrackData running from
        /// TimeOffset to TrackList.Duration. When bApplyVolumeEnvelope is false, its volume list
        /// stays null.
        /// </summary>
        private static void DoExport(TimelineData pTimelineData, string pDestFile, FileType format, IntPtr handle, bool bApplyVolumeEnvelope)
        {
            AudioService pAudioService = new AudioService(handle);

            List<AudioTrackData> pAudioTrackDataList = new List<AudioTrackData>();

            List<VolumeTime> pVolumeList = null;

            if (bApplyVolumeEnvelope == true)
            {
                // The envelope is requested over the timeline's full TrackList.Duration.
                pVolumeList = pTimelineData.VolumeList.GetVolumeListForDES(pTimelineData.TrackList.Duration);
            }

            AudioTrackData pAudioTrackData = new AudioTrackData(pTimelineData.Tracks, pVolumeList);

            pAudioTrackData.StartTime = pTimelineData.TimeOffset;
            pAudioTrackData.StopTime = pTimelineData.TrackList.Duration;

            pAudioTrackDataList.Add(pAudioTrackData);

            if (format == FileType.Mp3)
            {
                MP3Hack(pAudioTrackDataList);
            }

            pAudioService.ExportComposition(pAudioTrackDataList, pDestFile, format);
        }

        /// <summary>
        /// Method for exporting a .des files without causing a composition to open
        /// </summary>
        /// <param name="pDestFile"></param>
        /// <param name="format"></param>
        public void Export(string pDestFile, FileType format)
        {
            // bApplyVolumeEnvelope is true here, so Export never calls ConversionRequired on this
            // path and this overload always renders a fresh file.
            Export(pDestFile, format, true, false);
        }

        /// <summary>
        /// Export using a static timeline's data
        /// </summary>
        /// <param name="pTimelineData"></param>
        /// <param name="pDestFile"></param>
        /// <param name="format"></param>
        /// <param name="handle"></param>
        /// <param name="bApplyVolumeEnvelope"></param>
        public static void Export(TimelineData pTimelineData, string pDestFile, FileType format, IntPtr handle, bool bApplyVolumeEnvelope)
        {
            // A null timeline exports nothing. Without an envelope, Timeline.ConversionRequired
            // may return a file already in the target format, and that file is copied. Otherwise,
            // or when the copy throws, the timeline is rendered through the static DoExport.
            if(pTimelineData != null)
            {
                string pExportedFilePath = null;

                if (bApplyVolumeEnvelope == false)
                {
                    pExportedFilePath = Timeline.ConversionRequired(pTimelineData, format);
                }

                if (pExportedFilePath == null)
                {
                    DoExport(pTimelineData, pDestFile, format, handle, bApplyVolumeEnvelope);
                }
                else
                {
                    try
                    {
                        File.Copy(pExportedFilePath, pDestFile, true);
                    }
                    catch (Exception)
                    {
                        DoExport(pTimelineData, pDestFile, format, handle, bApplyVolumeEnvelope);
                    }
                }
            }
        }

        /// <summary>
        /// Export an AudioTrackData object
        /// </summary>
        /// <param name="pAudioTrackData"></param>
        /// <param name="pDestFile"></param>
        /// <param name="format"></param>
        public static void Export(AudioTrackData pAudioTrackData, string pDestFile, FileType format)
        {
            // This overload has no envelope or force flag, so it always tries the reuse lookup
            // first. A null path from TrackCollection.ConversionRequired means the sources must be
            // rendered, using a temporary AudioService on a zero window handle.
            if (pAudioTrackData != null)
            {
                string pExportedFilePath = TrackCollection.ConversionRequired(pAudioTrackData.SourceList, format);

                if (pExportedFilePath == null)
                {
                    IntPtr hWnd = new IntPtr(0);

                    AudioService pAudioService = new AudioService(hWnd);

                    List<AudioTrackData> pAudioTrackDataList = new List<AudioTrackData>();

                    pAudioTrackDataList.Add(pAudioTrackData);

                    if (format == FileType.Mp3)
                    {
                        MP3Hack(pAudioTrackDataList);
                    }

                    pAudioService.ExportComposition(pAudioTrackDataList, pDestFile, format);
                }
                else
                {
                    try
                    {
                        File.Copy(pExportedFilePath, pDestFile, true);
                    }
                    catch (Exception)
                    {
                        // The copy failed, so the track data is rendered directly with a new
                        // AudioService.
                        IntPtr hWnd = new IntPtr(0);

                        AudioService pAudioService = new AudioService(hWnd);

                        List<AudioTrackData> pAudioTrackDataList = new List<AudioTrackData>();

                        pAudioTrackDataList.Add(pAudioTrackData);

                        if (format == FileType.Mp3)
                        {
                            MP3Hack(pAudioTrackDataList);
                        }

                        pAudioService.ExportComposition(pAudioTrackDataList, pDestFile, format);
                    }
                }
            }
        }

        /// <summary>
        /// combines multiple composition datas in to one by adjusting duration and timeline start times appropriately.
        /// </summary>
        /// <param name="pCompositionDataList"></param>
        /// <param name="pStop"></param>
        /// <param name="pBackingCompositionData"></param>
        /// <param name="backingTrackOffset"></param>
        /// <returns></returns>
        public static CompositionData CombineCompositions(List<CompositionData> pCompositionDataList, ref long pStop, CompositionData pBackingCompositionData, long backingTrackOffset)
        {
            // Lays compositions end to end after a backing composition. Backing tracks are copied
            // at offset 0. The listed compositions start at backingTrackOffset, and each one
            // begins where the previous one's duration ends. pStop returns the larger of that end
            // point and the backing duration. Example: backing duration 600, offset 100, and
            // compositions of 200 and 150 put the tracks at 100 and 300, give an end point of 450,
            // and set pStop to 600. With no compositions and no backing data, the result is null
            // and pStop is not changed.
            CompositionData pCombinedCompositionData = null;

            if((pCompositionDataList != null && pCompositionDataList.Count > 0) || pBackingCompositionData != null)
            {
                pCombinedCompositionData = new CompositionData();

                long pBackingTrackDuration = 0;

                // add the backing composition data
                if(pBackingCompositionData != null)
                {
                    // copy in the backing track first
                    foreach(TrackData pBackingTrackData in pBackingCompositionData.TrackDataList)
                    {
                        if(pBackingTrackData != null)
                        {
                            // TrackData.Copy gets 0 here, the same argument position that carries
                            // the running start time for the listed compositions below.
                            TrackData pTrackDataCopy = TrackData.Copy(pBackingTrackData, 0);

                            if (pTrackDataCopy != null)
                            {
                                pCombinedCompositionData.TrackDataList.Add(pTrackDataCopy);
                            }
                        }
                    }

                    pBackingTrackDuration = pBackingCompositionData.duration;
                }

                pStop = backingTrackOffset;

                // add the mix down track list
                if(pCompositionDataList != null && pCompositionDataList.Count > 0)
                {
                    foreach(CompositionData pCompositionData in pCompositionDataList)
                    {
                        // A null composition, or one without a track list, adds neither tracks nor
                        // duration, so the next composition starts where the last valid one ended.
                        if(pCompositionData != null && pCompositionData.TrackDataList != null)
                        {
                            // iterate through the TrackData objects in a CompositionData object
                            foreach(TrackData pTrackData in pCompositionData.TrackDataList)
                            {
                                if(pTrackData != null)
                                {
                                    TrackData pTrackDataCopy = TrackData.Copy(pTrackData, pStop);

                                    if (pTrackDataCopy != null)
                                    {
                                        pCombinedCompositionData.TrackDataList.Add(pTrackDataCopy);
                                    }
                                }
                            }

                            // The running start grows by the composition's declared duration, not
                            // by the length of the tracks actually copied.
                            pStop += pCompositionData.duration;
                        }
                    }
                }

                long compositionDuration = pStop;

                pStop = ((compositionDuration > pBackingTrackDuration) ? compositionDuration : pBackingTrackDuration);
            }

            return pCombinedCompositionData;
        }

        /// <summary>
        /// Lays compositions end to end like the public overload, but without a backing
        /// composition. The first composition starts at 0, and pStop returns the total of the valid
        /// durations, with a negative total clamped to 0. Example: durations 200, 0 and 150 put the
        /// tracks at 0, 200 and 200, and pStop becomes 350. An empty or null list returns null and
        /// leaves pStop unchanged.
        /// </summary>
        private static CompositionData CombineCompositions(List<CompositionData> pCompositionDataList, ref long pStop)
        {
            CompositionData pCombinedCompositionData = null;

            if(pCompositionDataList != null && pCompositionDataList.Count > 0)
            {
                pCombinedCompositionData = new CompositionData();

                pStop = 0;

                if(pCompositionDataList.Count > 0)
                {
                    foreach (CompositionData pCompositionData in pCompositionDataList)
                    {
                        if (pCompositionData != null && pCompositionData.TrackDataList != null)
                        {
                            // iterate through the TrackData objects in the CompositionData object
                            foreach (TrackData pTrackData in pCompositionData.TrackDataList)
                            {
                                if (pTrackData != null)
                                {
                                    TrackData pTrackDataCopy = TrackData.Copy(pTrackData, pStop);

                                    if (pTrackDataCopy != null)
                                    {
                                        pCombinedCompositionData.TrackDataList.Add(pTrackDataCopy);
                                    }
                                }
                            }

                            pStop += pCompositionData.duration;
                        }
                    }
                }

                long compositionDuration = pStop;

                if (compositionDuration > 0)
                {
                    pStop = compositionDuration;
                }
                else
                {
                    pStop = 0;
                }
            }

            return pCombinedCompositionData;
        }

        /// <summary>
        /// Builds a new CompositionData with MasterVolume, ZoomLevel and a copy of each non-null
        /// TrackData made by its copy constructor. Null entries are dropped, so tracks after a null
        /// move down one position. Any other field keeps the value that new CompositionData() gives
        /// it. Returns null for null input. Undo snapshots are taken through this method, and
        /// DoUndoRedo copies them again when restoring.
        /// </summary>
        public static CompositionData CopyCompositionData(CompositionData pCompositionData)
        {
            CompositionData pCompositionDataCopy = null;

            if(pCompositionData != null)
            {
                pCompositionDataCopy = new CompositionData();

                if(pCompositionDataCopy != null)
                {
                    // copy the composition data fields
                    pCompositionDataCopy.MasterVolume = pCompositionData.MasterVolume;
                    pCompositionDataCopy.ZoomLevel = pCompositionData.ZoomLevel;

                    // copy the track data
                    foreach(TrackData pTrackData in pCompositionData.TrackDataList)
                    {
                        if(pTrackData != null)
                        {
                            TrackData pTrackDataCopy = new TrackData(pTrackData);

                            if(pTrackDataCopy != null)
                            {
                                pCompositionDataCopy.TrackDataList.Add(pTrackDataCopy);
                            }
                        }
                    }
                }
            }

            return pCompositionDataCopy;
        }

        /// <summary>
        /// Flattens every track into AudioTrackData entries, passing the incoming pStop to each
        /// TrackData.CreatePlayList as its start. Afterwards pStop is overwritten with the
        /// composition's duration, which the caller uses as the stop time. Returns null when there
        /// is no data or no track list.
        /// </summary>
        private static List<AudioTrackData> CreatePlayList(CompositionData pCompositionData, ref long pStop, bool bApplyVolumeEnvelope, int masterVolume)
        {
            if (pCompositionData != null && pCompositionData.TrackDataList != null)
            {
                List<AudioTrackData> pAudioTrackDataList = new List<AudioTrackData>();

                foreach (TrackData pTrackData in pCompositionData.TrackDataList)
                {
                    if (pTrackData != null)
                    {
                        // The composition's master volume is already in each track's envelope
                        // (AudioTrack.ApplyVolume), as playback hears it; only the caller's
                        // percentage is added here. DoExport passes 100.
                        List<AudioTrackData> pAudioTrackDataSubList = pTrackData.CreatePlayList(pStop, masterVolume, bApplyVolumeEnvelope);

                        if (pAudioTrackDataSubList != null)
                        {
                            pAudioTrackDataList.AddRange(pAudioTrackDataSubList);
                        }
                    }
                }

                pStop = pCompositionData.duration;

                return pAudioTrackDataList;
            }

            return null;
        }

        /// <summary>
        /// Returns a path whose file can be copied instead of rendering, or null when a render is
        /// needed.
        /// </summary>
        public string ConversionRequired(FileType saveFormat)
        {
            // in order to test if a conversion is required after doing a single track insert, we keep track of the path
            // of the source file. If it exists here, we can just use that instead of mixing down again.
            string pExportFilePath = m_pExportedFilePath;

            if (pExportFilePath != null)
            {
                // The format is read from the stored path's file name only; this method does not
                // check that the file exists. A missing file shows up as a failed File.Copy, and
                // Export then renders instead.
                FileType format = ConvertedFileManager.FileTypeFromFileName(pExportFilePath);

                // its a match, return the path
                if (format == saveFormat)
                {
                    return m_pExportedFilePath;
                }
            }

            if (m_pData.TrackDataList.Count == 1) // used to insert a single track into this track
            {
                // Determine if a conversion is required...if the data was not changed, return the original source file converted if necessary
                // we know to use these routines because it was called from a tool: the number of tracks in the timeline will be one.
                foreach (TrackData pTrackData in m_pData.TrackDataList)
                {
                    // Only the first track that has timelines is checked, and only its first
                    // timeline. A sole track with no timelines falls through to null.
                    if (pTrackData != null && pTrackData.TimelineDataList.Count > 0)
                    {
                        return Timeline.ConversionRequired(pTrackData.TimelineDataList[0], saveFormat);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true when TrackCollection.ConversionRequired finds no file in the requested
        /// format for these sources, so a render is needed, and false when it finds one.
        /// pAudioTrackData must not be null, because its SourceList is read without a check.
        /// </summary>
        public static bool ConversionRequired(AudioTrackData pAudioTrackData, FileType format)
        {
            string pExportedFilePath = TrackCollection.ConversionRequired(pAudioTrackData.SourceList, format);

            if (pExportedFilePath == null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Forwards to the service and returns 0 when there is no service.
        /// </summary>
        public long GetMediaSeekingDuration()
        {
            AudioService pAudioService = this.m_pAudioService;

            if (pAudioService != null)
            {
                return pAudioService.GetMediaSeekingDuration();
            }

            return 0;
        }

        /// <summary>
        /// Returns PlayState.Error when there is no service.
        /// </summary>
        public PlayState GetPlayState()
        {
            AudioService pAudioService = this.m_pAudioService;

            if (pAudioService != null)
            {
                return pAudioService.GetPlayState();
            }

            return PlayState.Error;
        }

        /// <summary>
        /// Fills the caller's PlaybackProgress. CurrentTime always gets the raw position; Hour,
        /// Minute and Second are filled only when DetailedInformation is set. Nothing is written
        /// when there is no service or pTimeInfo is null.
        /// </summary>
        public void GetPlaybackTimeInfo(PlaybackProgress pTimeInfo)
        {
            AudioService pAudioService = this.m_pAudioService;

            if (pAudioService != null && pTimeInfo != null)
            {
                int totalTenthsOfSeconds, nHours, nMinutes, nSeconds;

                long currentPosition = pAudioService.GetCurrentPosition();

                pTimeInfo.CurrentTime = currentPosition;

                if (pTimeInfo.DetailedInformation == true)
                {
                    // Positions are in DirectShow's 100-nanosecond units, so dividing by
                    // 10,000,000 gives seconds. Adding .5 before truncating rounds to the nearest
                    // whole second. Example: 1,234,567,890 becomes 123.46, then 123.96, then 123
                    // seconds, which gives 0 hours, 2 minutes and 3 seconds.
                    totalTenthsOfSeconds = (int)((currentPosition / 10000000.0) + .5);

                    nHours = totalTenthsOfSeconds / 3600;
                    nMinutes = (totalTenthsOfSeconds / 60) % 60;
                    nSeconds = totalTenthsOfSeconds % 60;
                    if (nMinutes == 60) nMinutes = 0;
                    if (nSeconds == 60) nSeconds = 0;

                    pTimeInfo.Hour = nHours;
                    pTimeInfo.Minute = nMinutes;
                    pTimeInfo.Second = nSeconds;
                }
            }
        }

        /// <summary>
        /// Dividing the 100-nanosecond duration by 1,000,000 gives tenths of a second, rounded,
        /// with a minimum of 1 whenever data exists. Example: 25,000,000 gives 25 tenths; 400,000
        /// gives 0.4, which rounds to 0 and is raised to 1. Without data the result is 0.
        /// </summary>
        public int GetPlaybackDurationInTenths()
        {
            double totalTenths = 0;

            CompositionData pCompositionData = this.m_pData;

            if (pCompositionData != null)
            {
                totalTenths = Math.Round((double)pCompositionData.duration / 1000000);

                if (totalTenths < 1)
                {
                    totalTenths = 1;
                }
            }

            return (int)(totalTenths);
        }

        /// <summary>
        /// Forwards to the service without building a playlist; does nothing when there is no
        /// service.
        /// </summary>
        public void PlayResume()
        {
            AudioService pAudioService = this.m_pAudioService;

            if (pAudioService != null)
            {
                pAudioService.PlayResume();
            }
        }

        /// <summary>
        /// A stop of -1 tells the four-argument Play to play to the end of the composition's
        /// duration.
        /// </summary>
        public void Play(long start, int masterVolume)
        {
            Play(m_pData, start, -1, masterVolume);
        }

        public void Play(long start, long stop, int masterVolume)
        {
            Play(m_pData, start, stop, masterVolume);
        }

        /// <summary>
        /// Use a provided composition data object
        /// </summary>
        public void Play(CompositionData pData, long start, long stop, int masterVolume)
        {
            // Nothing plays unless the data reports HasTracks. Every track starts at offset 0 with
            // its volume envelope applied. masterVolume goes straight to each track's
            // CreatePlayList, as it does in CreatePlayList in this class.
            if (pData != null && pData.TrackDataList != null && pData.HasTracks == true)
            {
                List<AudioTrackData> pAudioTrackDataList = new List<AudioTrackData>();

                foreach (TrackData pTrackData in pData.TrackDataList)
                {
                    if (pTrackData != null)
                    {
                        List<AudioTrackData> pAudioTrackDataSubList = pTrackData.CreatePlayList(0, masterVolume, true);

                        if (pAudioTrackDataSubList != null)
                        {
                            pAudioTrackDataList.AddRange(pAudioTrackDataSubList);
                        }
                    }
                }

                // -1 is the value the shorter overloads use to mean "play to the end". Any other
                // value, including 0, is passed on unchanged.
                if (stop == -1)
                {
                    stop = pData.duration;
                }

                m_pAudioService.PlayComposition(pAudioTrackDataList, start, stop);
            }
        }

        // Render TimelineData
        public void Play(TimelineData pTimelineData, int masterVolume)
        {
            // Plays one timeline from its start, with its volume envelope built over 0 to
            // TrackList.Duration and scaled by masterVolume. A null timeline still calls
            // PlayComposition, with an empty list and a stop of 0.
            long stop;

            List<AudioTrackData> pAudioTrackDataList = new List<AudioTrackData>();

            stop = 0;
            if (pTimelineData != null)
            {
                AudioTrackData pAudioTrackData = new AudioTrackData(pTimelineData.Tracks, pTimelineData.VolumeList.GetVolumeListForDES(0, pTimelineData.TrackList.Duration, masterVolume));
                pAudioTrackDataList.Add(pAudioTrackData);
                stop = pTimelineData.TrackList.Duration;
            }
            m_pAudioService.PlayComposition(pAudioTrackDataList, 0, stop);            
        }

        /// <summary>
        /// Plays several timelines together, all starting at 0, with stop set to the longest
        /// TrackList.Duration. Example: durations 300, 500 and 200 give a stop of 500. Neither the
        /// list nor its entries are checked for null.
        /// </summary>
        public void Play(List<TimelineData> pTimelines, int masterVolume)
        {
            List<AudioTrackData> pAudioTrackDataList = new List<AudioTrackData>();

            long stop = 0;
            foreach (TimelineData pTimelineData in pTimelines)
            {
                AudioTrackData pAudioTrackData = new AudioTrackData(pTimelineData.Tracks, pTimelineData.VolumeList.GetVolumeListForDES(0, pTimelineData.TrackList.Duration, masterVolume));
    
                pAudioTrackDataList.Add(pAudioTrackData);
                if (stop > pTimelineData.TrackList.Duration)
                    stop = stop;
                else
                    stop = pTimelineData.TrackList.Duration;
                
            }
            m_pAudioService.PlayComposition(pAudioTrackDataList, 0, stop);
        }

        /// <summary>
        /// Use the provided composition data property
        /// </summary>
        public void Play(CompositionData pData, int masterVolume)
        {
            // Plays pData from 0 to its end, using the -1 stop value.
            Play(pData, 0, -1, masterVolume);
        }

        /// <summary>
        /// Use the member composition data property
        /// </summary>
        public void Play(int masterVolume)
        {
            // Plays the composition's own data from 0 to its end.
            Play(m_pData, 0, -1, masterVolume);
        }

        /// <summary>
        /// Forwards to the service's HandleEvents; does nothing when there is no service.
        /// </summary>
        public void HandleEvents()
        {
            AudioService pAudioService = this.m_pAudioService;

            if (pAudioService != null)
            {
                pAudioService.HandleEvents();
            }
        }

        public void Stop()
        {
            m_pAudioService.Stop();
        }

        /// <summary>
        /// Pauses only from the Playing state. Calling it while paused, stopped or in error leaves
        /// the service unchanged.
        /// </summary>
        public void Pause()
        {
            AudioService pAudioService = this.m_pAudioService;

            if (pAudioService != null)
            {
                if (pAudioService.GetPlayState() == PlayState.Playing)
                {
                    m_pAudioService.Pause();
                }
            }
        }

        /// <summary>
        /// Create a new track. Tracks are currently maintained in two lists: one managed by this
        /// class that maintains tracks that can be played, another that is maintained by the external client
        /// code and stored in a form that is restorable. In future, this should all be Composition.
        /// </summary>
        /// <param name="pTrackData"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public AudioTrack CreateNewTrack(TrackData pTrackData, int position)
        {
            // Wraps existing track data in a new AudioTrack, applies the master volume (100 when
            // there is no data) and inserts it at position in m_pTrackList. The data's
            // TrackDataList is not changed and no undo record is made, so keeping the two lists
            // aligned is left to the caller. List.Insert throws when position is negative or
            // greater than the count.
            AudioTrack pAudioTrack = new AudioTrack(pTrackData);

            int masterVolume;

            CompositionData pCompositionData = this.m_pData;

            if (pCompositionData != null)
            {
                masterVolume = pCompositionData.MasterVolume;
            }
            else
            {
                masterVolume = 100;
            }

            pAudioTrack.ApplyVolume(masterVolume);

            m_pTrackList.Insert(position, pAudioTrack);

            return pAudioTrack;
        }

        /// <summary>
        /// Same as the positional overload, but appends the AudioTrack to the end of m_pTrackList.
        /// The data's track list is again not changed.
        /// </summary>
        public AudioTrack CreateNewTrack(TrackData pTrackData)
        {
            AudioTrack pAudioTrack = new AudioTrack(pTrackData);

            int masterVolume;

            CompositionData pCompositionData = this.m_pData;

            if (pCompositionData != null)
            {
                masterVolume = pCompositionData.MasterVolume;
            }
            else
            {
                masterVolume = 100;
            }

            pAudioTrack.ApplyVolume(masterVolume);

            m_pTrackList.Add(pAudioTrack);

            return pAudioTrack;
        }

        /// <summary>
        /// This overload builds the TrackData itself, with one empty TimelineData and the
        /// composition's ShowHighlights setting. It appends that data to m_pData, so the data and
        /// the wrappers grow together. totalDuration goes only to the AudioTrack constructor.
        /// </summary>
        public AudioTrack CreateNewTrack(long totalDuration)
        {
            TrackData pTrackData = new TrackData();

            // initialize this track data with one timeline data object
            TimelineData pTimelineData = new TimelineData();

            pTrackData.TimelineDataList.Add(pTimelineData);
            pTrackData.ShowHighlights(this.m_pData.ShowHighlights);

            this.m_pData.TrackDataList.Add(pTrackData);

            AudioTrack pAudioTrack = new AudioTrack(pTrackData, totalDuration);

            int masterVolume;

            CompositionData pCompositionData = this.m_pData;

            if (pCompositionData != null)
            {
                masterVolume = pCompositionData.MasterVolume;
            }
            else
            {
                masterVolume = 100;
            }

            pAudioTrack.ApplyVolume(masterVolume);

            // undo code
            int index = m_pTrackList.Count;
            // index is read before the Add below, so it equals the position the new AudioTrack is
            // about to take; with 2 tracks, for example, the record holds 2. This path pushes the
            // record itself rather than through RecordAddTrackUndo, and it does not call
            // MarkForRebuild.
            if (m_undoEnabled && m_pUndoStack != null)
            {
                AddTrackUndoRecord record = new AddTrackUndoRecord(index);
                m_pUndoStack.Add(record);
            }
            m_pTrackList.Add(pAudioTrack);

            return pAudioTrack;
        }

        /// <summary>
        /// The undo record is taken before RemoveAt because it copies the track data found at
        /// index. After removal, reassigning Data realigns m_pTrackList with the shorter list and
        /// raises the changed event. Example: with 3 tracks, deleting index 1 rebinds wrapper 0 to
        /// data 0 and wrapper 1 to the former data 2, then drops wrapper 2.
        /// </summary>
        public void DeleteTrack(int index)
        {
            // undo code
            RecordDeleteTrackUndo(index); 
            // undo code
            m_pData.TrackDataList.RemoveAt(index);

            Data = m_pData;
        }

        public void AddTrack(string pFilepath, int trackIndex, long selectionStart, long selectionEnd, List<Highlight> pHighlights)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            // The track's first timeline is copied for undo before the file is added over
            // selectionStart to selectionEnd with the given highlights. An out-of-range trackIndex
            // returns no AudioTrack, so nothing is recorded or changed.
            if (pAudioTrack != null)
            {
                // undo code
                RecordTrackUndo(trackIndex);
                // undo code
                pAudioTrack.AddTrackToTimeline(pFilepath, 0, selectionStart, selectionEnd, pHighlights);
            }
        }

        /// <summary>
        /// Same as the overload above, but passes no highlights.
        /// </summary>
        public void AddTrack(string pFilepath, int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                // undo code
                RecordTrackUndo(trackIndex);
                // undo code

                pAudioTrack.AddTrackToTimeline(pFilepath, 0, selectionStart, selectionEnd, null);
            }
        }

        /// <summary>
        /// Takes one snapshot of the whole composition, then deletes the same range from every
        /// track, so a single Undo restores all tracks together.
        /// </summary>
        public void DeleteSelection(long selectionStart, long selectionEnd)
        {
            if (m_pTrackList != null)
            {
                // undo code
                RecordUndo();
                // undo code

                foreach (AudioTrack pAudioTrack in m_pTrackList)
                {
                    if (pAudioTrack != null)
                    {
                        pAudioTrack.DeleteSelection(0, selectionStart, selectionEnd);
                    }
                }
            }
        }

        /// <summary>
        /// Copies only this track's first timeline for undo, then deletes the range on that track.
        /// An invalid index changes nothing.
        /// </summary>
        public void DeleteSelection(int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                // undo code
                RecordTrackUndo(trackIndex);
                // undo code

                pAudioTrack.DeleteSelection(0, selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Works like DeleteSelection over all tracks: one whole-composition snapshot, then the
        /// trim applied to each track in list order.
        /// </summary>
        public void TrimSelection(long selectionStart, long selectionEnd)
        {
            if (m_pTrackList != null)
            {
                // undo code
                RecordUndo();
                // undo code

                foreach (AudioTrack pAudioTrack in m_pTrackList)
                {
                    if (pAudioTrack != null)
                    {
                        pAudioTrack.TrimSelection(0, selectionStart, selectionEnd);
                    }
                }
            }
        }

        /// <summary>
        /// Trims one track after recording that track's first timeline for undo. An out-of-range
        /// index does nothing.
        /// </summary>
        public void TrimSelection(int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                // undo code
                RecordTrackUndo(trackIndex);
                // undo code

                pAudioTrack.TrimSelection(0, selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Mutes the range by calling AlterSelectionVolume with a change of 0 and the mute flag
        /// set, after recording the track's first timeline for undo.
        /// </summary>
        public void MuteSelectionVolume(int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                RecordTrackUndo(trackIndex);
                pAudioTrack.AlterSelectionVolume(0, selectionStart, selectionEnd, 0, true);
            }
        }

        /// <summary>
        /// Passes the volume change over a range to the track. Like the mute helper, it first
        /// records the track's first timeline for undo.
        /// </summary>
        public void AlterSelectionVolume(int trackIndex, long selectionStart, long selectionEnd, int change, bool bMute)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                RecordTrackUndo(trackIndex);
                pAudioTrack.AlterSelectionVolume(0, selectionStart, selectionEnd, change, bMute);
            }
        }

        /// <summary>
        /// Same as the overload above with bMute false.
        /// </summary>
        public void AlterSelectionVolume(int trackIndex, long selectionStart, long selectionEnd, int change)
        {

            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                RecordTrackUndo(trackIndex);
                pAudioTrack.AlterSelectionVolume(0, selectionStart, selectionEnd, change, false);
            }
        }

        /// <summary>
        /// RecordTrackUndo copies the track's first timeline before the volume points of timeline
        /// nTimelineIndex are replaced.
        /// </summary>
        public void SetWaveformVolume(int nTrackIndex, int nTimelineIndex, List<VolumeTime> pVolumeTime)
        {
            AudioTrack pAudioTrack = GetAudioTrack(nTrackIndex);

            if (pAudioTrack != null)
            {
                // undo code
                RecordTrackUndo(nTrackIndex);
                // undo code

                pAudioTrack.SetVolumeData(nTimelineIndex, pVolumeTime);
            }
        }

        // Waveform volumes are handled differently to avoid excess processing
        public void SetTrackVolume(int trackIndex, int volume)
        {
            // Sets the track's own volume, then calls ApplyVolume with the composition master
            // volume (100 without data), as every new AudioTrack does. No undo record is made
            // here. Volume undo goes through SetLastVolume and RecordVolumeChangeUndo instead.
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                pAudioTrack.SetVolume(volume);

                int masterVolume;

                CompositionData pCompositionData = this.m_pData;

                if (pCompositionData != null)
                {
                    masterVolume = pCompositionData.MasterVolume;
                }
                else
                {
                    masterVolume = 100;
                }

                pAudioTrack.ApplyVolume(masterVolume);
            }
        }

        /// <summary>
        /// Reads TrackVolume from the track's data; returns 0 for an out-of-range index.
        /// </summary>
        public int GetTrackVolume(int trackIndex)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                return pAudioTrack.TrackData.TrackVolume;
            }

            return 0;
        }

        /// <summary>
        /// Sets the starting volume that RecordVolumeChangeUndo compares against. Set it before a
        /// series of SetTrackVolume calls so that the whole series becomes one undo step.
        /// </summary>
        public void SetLastVolume(int trackIndex, int volume)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                pAudioTrack.LastVolume = volume;
            }            
        }

        /// <summary>
        /// When the current volume differs from LastVolume, pushes one TrackChangeVolumeUndoRecord
        /// holding LastVolume, then sets LastVolume to the current volume, so an immediate second
        /// call records nothing. Example: LastVolume 70 and GetVolume 40 push a record with 70, set
        /// LastVolume to 40 and return true; a repeat call returns false. MarkForRebuild runs in
        /// both cases.
        /// </summary>
        public bool RecordVolumeChangeUndo(int trackIndex)
        {
            bool bRecorded = false;

            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            int lastVolume = pAudioTrack.LastVolume;
            int volume = pAudioTrack.GetVolume();

            if (volume != lastVolume)
            {
                // undo code

                TrackChangeVolumeUndoRecord pTrackChangeVolumeRecord = new TrackChangeVolumeUndoRecord(trackIndex, lastVolume);
                m_pUndoStack.Add(pTrackChangeVolumeRecord);
                pAudioTrack.LastVolume = volume;

                bRecorded = true;
                // undo code
            }

            m_pAudioService.MarkForRebuild();

            return bRecorded;
        }

        // Master Volume
        public void SetVolume(int volume)
        {
            // RecordUndo runs before MasterVolume changes, so the snapshot holds the old master
            // volume, which CopyCompositionData copies. Each AudioTrack then gets the new value
            // through ApplyVolume. GetVolume is read inside the loop and returns the value just
            // set.
            if (m_pData != null)
            {
                RecordUndo();

                m_pData.MasterVolume = volume;

                foreach (AudioTrack pAudioTrack in m_pTrackList)
                {
                    pAudioTrack.ApplyVolume(GetVolume());
                }
            }
        }

        /// <summary>
        /// Returns the composition's master volume, or 100 when there is no data; every method here
        /// that applies volume uses the same default.
        /// </summary>
        public int GetVolume()
        {
            CompositionData pCompositionData = this.m_pData;

            if (pCompositionData != null)
            {
                return pCompositionData.MasterVolume;
            }

            return 100;
        }

        /// <summary>
        /// Takes one whole-composition snapshot, then cuts the range from every track. The pieces
        /// go into a new CompositionData, one TrackData holding one TimelineData per track. A track
        /// whose cut returns null adds nothing, so the result can hold fewer tracks than the
        /// composition and later entries move up.
        /// </summary>
        public CompositionData CutSelection(long selectionStart, long selectionEnd)
        {
            if (m_pTrackList != null)
            {
                // undo code
                RecordUndo();
                // undo code

                // for 2-4 or more, lets reconsider doing a cut all tracks
                CompositionData pCompositionData = new CompositionData();

                if (pCompositionData != null)
                {
                    foreach (AudioTrack pAudioTrack in m_pTrackList)
                    {
                        if (pAudioTrack != null)
                        {
                            TrackData pTrackData = new TrackData();

                            TimelineData pTimelineData = pAudioTrack.CutSelection(0, selectionStart, selectionEnd);

                            if (pTimelineData != null && pTrackData != null)
                            {
                                pTrackData.TimelineDataList.Add(pTimelineData);
                                pCompositionData.TrackDataList.Add(pTrackData);
                            }
                        }
                    }

                    return pCompositionData;
                }
            }

            return null;
        }

        /// <summary>
        /// Cuts the range from one track after copying that track's first timeline for undo.
        /// Returns null for an out-of-range index.
        /// </summary>
        public TimelineData CutSelection(int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                // undo code
                RecordTrackUndo(trackIndex);
                // undo code

                return pAudioTrack.CutSelection(0, selectionStart, selectionEnd);
            }

            return null;
        }

        /// <summary>
        /// Gathers the range from every track the same way as CutSelection, but pushes no undo
        /// record and does not call MarkForRebuild.
        /// </summary>
        public CompositionData CopySelection(long selectionStart, long selectionEnd)
        {
            if (m_pTrackList != null)
            {
                // for 2-4 or more, lets reconsider doing a cut all tracks
                CompositionData pCompositionData = new CompositionData();

                if (pCompositionData != null)
                {
                    foreach (AudioTrack pAudioTrack in m_pTrackList)
                    {
                        if (pAudioTrack != null)
                        {
                            TrackData pTrackData = new TrackData();

                            TimelineData pTimelineData = pAudioTrack.CopySelection(0, selectionStart, selectionEnd);

                            if (pTimelineData != null && pTrackData != null)
                            {
                                pTrackData.TimelineDataList.Add(pTimelineData);
                                pCompositionData.TrackDataList.Add(pTrackData);
                            }
                        }
                    }

                    return pCompositionData;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the copied range of one track, or null for an out-of-range index. Nothing is
        /// recorded.
        /// </summary>
        public TimelineData CopySelection(int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                return pAudioTrack.CopySelection(0, selectionStart, selectionEnd);
            }

            return null;
        }

        public void PasteSelection(CompositionData pCompositionData, long durationAfter, long selectionStart, long selectionEnd, bool bPasteTrackVolumes)
        {
            // Pastes a multi-track clip after one whole-composition snapshot. Clipboard tracks are
            // paired with existing tracks in order. Once the existing tracks run out, each
            // remaining clipboard track gets a new track from CreateNewTrack(0), which also adds
            // to m_pData and pushes its own add-track undo record. Clipboard entries that are null
            // or have no timelines are skipped and use up no existing track.
            if (m_pTrackList != null && pCompositionData != null)
            {
                // undo code
                RecordUndo();
                // undo code

                // for 2-4+, update this method, update the timeline to immediately follow, track #'s will need adjusted.
                // Take care of tracks whose data exists but CompositionData that doesnt.....
                long paste_total = pCompositionData.duration + durationAfter;

                IEnumerator<TrackData> pCopiedTracks = pCompositionData.TrackDataList.GetEnumerator();
                IEnumerator<AudioTrack> pExistingTracks = m_pTrackList.GetEnumerator();

                // Once set, this stays true, so the existing-track enumerator is not advanced
                // again and every later clipboard track gets a new track.
                bool bCreatedNewTrack = false;

                AudioTrack pAudioTrack;

                while (pCopiedTracks.MoveNext() == true)
                {
                    TrackData pTrackData = pCopiedTracks.Current;

                    if (pTrackData != null && pTrackData.TimelineDataList != null && pTrackData.TimelineDataList.Count > 0)
                    {
                        if (bCreatedNewTrack == false && pExistingTracks.MoveNext() == true)
                        {
                            pAudioTrack = pExistingTracks.Current;
                        }
                        else
                        {
                            pAudioTrack = CreateNewTrack(0);

                            bCreatedNewTrack = true;
                        }

                        if (pAudioTrack != null)
                        {
                            //note: the new pasted composition data should be exactly ONE timeline data
                            TimelineData pTimelineData = pTrackData.TimelineDataList[0];

                            // Each piece's offset is the paste total minus its own length.
                            // Example: a clip of duration 500 with durationAfter 200 gives a
                            // paste_total of 700, and a timeline of length 300 is pasted at offset
                            // 400.
                            long paste_start = paste_total - pTimelineData.Duration;

                            // The track volume is copied from the clipboard only when
                            // bPasteTrackVolumes is set, and only onto tracks that have data.
                            if (bPasteTrackVolumes == true && pAudioTrack.TrackData != null)
                            {
                                pAudioTrack.TrackData.TrackVolume = pTrackData.TrackVolume;
                            }

                            pAudioTrack.PasteSelection(pTimelineData, paste_start, 0, selectionStart, selectionEnd);
                        }
                    }
                }

                // When every clipboard track found an existing partner, each remaining existing
                // track gets an empty TimelineData pasted with paste_total as its offset, so every
                // track in the composition goes through PasteSelection. If new tracks were
                // created, no existing tracks remain to visit.
                if (bCreatedNewTrack == false)
                {
                    while (pExistingTracks.MoveNext() == true)
                    {
                        pAudioTrack = pExistingTracks.Current;

                        if (pAudioTrack != null)
                        {
                            TimelineData pEmptyTrackData = new TimelineData();

                            pAudioTrack.PasteSelection(pEmptyTrackData, paste_total, 0, selectionStart, selectionEnd);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Pastes into one track, passing durationAfter as the offset without the paste_total
        /// calculation of the multi-track version.
        /// </summary>
        public void PasteSelection(TimelineData pTimelineData, long durationAfter, int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                // undo code
                RecordTrackUndo(trackIndex);
                // undo code

                pAudioTrack.PasteSelection(pTimelineData, durationAfter, 0, selectionStart, selectionEnd);
            }
        }

        /// <summary>
        /// Returns false for an out-of-range index; otherwise the track's own CanDelete decides.
        /// </summary>
        public bool CanDelete(int trackIndex, long selectionStart, long selectionEnd)
        {
            AudioTrack pAudioTrack = GetAudioTrack(trackIndex);

            if (pAudioTrack != null)
            {
                return pAudioTrack.CanDelete(0, selectionStart, selectionEnd);
            }

            return false;
        }

        /// <summary>
        /// Releases the service's interfaces first, then calls Clear(false) on every AudioTrack.
        /// The data's track list is cut back to its first entry, while m_pTrackList keeps all its
        /// wrappers. Example: 4 data tracks become 1; with exactly 1, RemoveRange(1, 0) removes
        /// nothing. If m_pTrackList is null, the data is not changed.
        /// </summary>
        public void Clear()
        {
            AudioService pAudioService = m_pAudioService;

            if (pAudioService != null)
            {
                pAudioService.ReleaseInterfaces();
            }

            List<AudioTrack> pTrackList = m_pTrackList;

            if (pTrackList != null)
            {
                foreach (AudioTrack pAudioTrack in pTrackList)
                {
                    pAudioTrack.Clear(false);
                }

                CompositionData pData = this.m_pData;

                if (pData != null && pData.TrackDataList.Count > 0)
                {
                    CompositionData pCompositionData = this.m_pData;
                    CompositionData pValidationData = pCompositionData;
                    // pValidationData is the same object as pCompositionData, so the count used
                    // here is the current count.
                    pCompositionData.TrackDataList.RemoveRange(1, pValidationData.TrackDataList.Count - 1);
                }
            }
        }

        /// <summary>
        /// Forwards MarkForRebuild to the service when one exists. The recorders, Undo and Redo
        /// call the service directly instead.
        /// </summary>
        public void MarkForRebuild()
        {
            AudioService pAudioService = this.m_pAudioService;

            if (pAudioService != null)
            {
                pAudioService.MarkForRebuild();
            }
        }

        /// <summary>
        /// Pops the newest undo record and calls Perform on it. The record that Perform returns is
        /// pushed onto the redo stack for Redo to use. A null entry is removed without adding
        /// anything to redo. Nothing happens when undo is disabled or the stack is empty.
        /// </summary>
        public void Undo()
        {
            if (m_undoEnabled == true)
            {
                List<DirectShowUndoRecord> pUndoStack = m_pUndoStack;

                if (pUndoStack != null && m_pRedoStack != null)
                {
                    int index = (pUndoStack.Count - 1);

                    if (index >= 0)
                    {
                        if (m_pUndoStack[index] != null)
                        {
                            DirectShowUndoRecord record = m_pUndoStack[index].Perform(this);
                            m_pRedoStack.Add(record);
                        }

                        m_pUndoStack.RemoveAt(index);
                        m_pAudioService.MarkForRebuild();
                    }
                }
            }
        }

        /// <summary>
        /// Works like Undo in reverse: pops the newest redo record, performs it, and pushes the
        /// returned record onto the undo stack.
        /// </summary>
        public void Redo()
        {
            if (m_undoEnabled == true && m_pUndoStack != null)
            {
                List<DirectShowUndoRecord> pRedoStack = m_pRedoStack;

                if (pRedoStack != null)
                {
                    int index = (pRedoStack.Count - 1);

                    if (index >= 0)
                    {
                        if (m_pRedoStack[index] != null)
                        {
                            DirectShowUndoRecord record = m_pRedoStack[index].Perform(this);
                            m_pUndoStack.Add(record);
                        }

                        m_pRedoStack.RemoveAt(index);
                        m_pAudioService.MarkForRebuild();
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when the undo stack exists and holds at least one record, which is when
        /// Undo will act, provided undo is enabled.
        /// </summary>
        public bool IsUndoRecord()
        {
            List<DirectShowUndoRecord> pUndoStack = m_pUndoStack;

            if (pUndoStack != null)
            {
                if (pUndoStack.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the redo stack exists and holds at least one record.
        /// </summary>
        public bool IsRedoRecord()
        {
            List<DirectShowUndoRecord> pRedoStack = m_pRedoStack;

            if (pRedoStack != null)
            {
                if (pRedoStack.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Clean the undo stack
        /// </summary>
        public void CleanUndoStack()
        {
            // Empties the undo stack only while undo is enabled; when undo is disabled, existing
            // records are kept.
            if (m_undoEnabled == true)
            {
                List<DirectShowUndoRecord> pUndoStack = m_pUndoStack;

                if (pUndoStack != null)
                {
                    pUndoStack.Clear();
                }
            }
        }

        /// <summary>
        /// Empties the redo stack under the same rule.
        /// </summary>
        public void CleanRedoStack()
        {
            if (m_undoEnabled == true)
            {
                List<DirectShowUndoRecord> pRedoStack = m_pRedoStack;

                if (pRedoStack != null)
                {
                    pRedoStack.Clear();
                }
            }
        }

        public CompositionData Data
        {
            get
            {
                // Returns the live object, not a copy, so changes made through it push no undo
                // record and call no MarkForRebuild.
                return m_pData;
            }
            set
            {
                // m_pData is replaced before the loop, so the volume applied to newly created
                // wrappers comes from the new MasterVolume. value must not be null, because its
                // TrackDataList is read without a check.
                m_pData = value;

                bool bUsedOldTracks = false;

                IEnumerator<AudioTrack> pExtantTracks = m_pTrackList.GetEnumerator();
                IEnumerator<TrackData> pTracks = value.TrackDataList.GetEnumerator();

                while (pTracks.MoveNext() == true)
                {
                    TrackData pTrack = pTracks.Current;

                    if (pTrack != null)
                    {
                        // Existing wrappers are rebound to the new track data in order; only their
                        // TrackData changes, and ApplyVolume is not called for them. Once the old
                        // wrappers run out, bUsedOldTracks is set and every later track gets a new
                        // AudioTrack. Null entries are skipped and use up no wrapper.
                        if (bUsedOldTracks == false && pExtantTracks.MoveNext() == true)
                        {
                            pExtantTracks.Current.TrackData = pTrack;
                        }
                        else
                        {
                            bUsedOldTracks = true;

                            // create a dummy audio track to attach this track data to
                            AudioTrack pAudioTrack = new AudioTrack(pTrack);

                            // apply the volume
                            CompositionData pCompositionData = this.m_pData;

                            int masterVolume;

                            if (pCompositionData != null)
                            {
                                masterVolume = pCompositionData.MasterVolume;
                            }
                            else
                            {
                                masterVolume = 100;
                            }

                            pAudioTrack.ApplyVolume(masterVolume);

                            // add it to the list
                            m_pTrackList.Add(pAudioTrack);
                        }
                    }
                }

                // When no wrappers were created, surplus wrappers at the end are removed so that
                // m_pTrackList is no longer than the data's list. Example: 4 wrappers and 2 track
                // data entries remove wrappers 2 and 3.
                if (bUsedOldTracks == false)
                {
                    if (m_pTrackList.Count > value.TrackDataList.Count)
                    {
                        List<AudioTrack> pTrackList = m_pTrackList;
                        pTrackList.RemoveRange(value.TrackDataList.Count, pTrackList.Count - value.TrackDataList.Count);
                    }
                }

                // The event fires after the wrapper list has been updated.
                if (m_pCompositionDataChanged != null)
                {
                    CompositionDataChangedEventArgs pArgs = new CompositionDataChangedEventArgs();

                    // invoke the delegate
                    m_pCompositionDataChanged(this, pArgs);
                }
            }
        }

        /// <summary>
        /// Returns the live wrapper list; its indexes are the trackIndex values that every
        /// per-track method uses.
        /// </summary>
        public List<AudioTrack> TrackList
        {
            get { return m_pTrackList; }
        }

        /// <summary>
        /// Reads track data from m_pData, not from the wrappers; returns null when there is no
        /// data.
        /// </summary>
        public TrackData GetTrackData(int nTrackNumber)
        {
            CompositionData pCompositionData = this.m_pData;

            if (pCompositionData != null)
            {
                return pCompositionData.GetTrackData(nTrackNumber);
            }

            return null;
        }

        /// <summary>
        /// Checks the wrapper list, not the data's track list, using GetAudioTrack's bounds rule.
        /// </summary>
        public bool TrackExists(int nTrackNumber)
        {
            return !(GetAudioTrack(nTrackNumber) == null);
        }

        /// <summary>
        /// Points the existing wrapper at new track data and returns it, or returns null for an
        /// out-of-range index. m_pData.TrackDataList is not updated and no undo record is made.
        /// </summary>
        public AudioTrack ReplaceTrack(int nTrackNumber, TrackData pTrackData)
        {
            AudioTrack pAudioTrack = GetAudioTrack(nTrackNumber);

            if (pAudioTrack != null)
            {
                pAudioTrack.TrackData = pTrackData;
            }

            return pAudioTrack;
        }

        protected AudioService AudioService
        {
            get { return m_pAudioService; }
        }

        /// <summary>
        /// Restores a whole-composition record by assigning a new copy of its data through the Data
        /// setter. The record's stored objects are therefore never the ones the composition goes on
        /// to edit. The setter then rebinds the wrappers and raises the changed event.
        /// </summary>
        private void DoUndoRedo(CompositionDataUndoRecord pRecord)
        {
            if (pRecord != null)
            {
                CompositionData pCompositionData = pRecord.Data;

                if (pCompositionData != null)
                {
                    CompositionData pData = CopyCompositionData(pCompositionData);

                    if (pData != null)
                    {
                        Data = pData;
                    }
                }
            }
        }

        /// <summary>
        /// Pushes a full copy of the composition onto the undo stack. MarkForRebuild runs even when
        /// undo is disabled, and every caller changes the tracks or master volume right after this
        /// call.
        /// </summary>
        private void RecordUndo()
        {
            if (m_undoEnabled == true && m_pUndoStack != null)
            {
                CompositionData pCompositionData = CopyCompositionData(m_pData);

                if (pCompositionData != null)
                {
                    CompositionDataUndoRecord pRecord = new CompositionDataUndoRecord(pCompositionData);

                    m_pUndoStack.Add(pRecord);
                }
            }

            m_pAudioService.MarkForRebuild();
        }

        // undo
        private void RecordTrackUndo(int trackIndex)
        {
            // Copies only the first timeline of the track, using Timeline.CopyTimelineData, into a
            // TimelineDataUndoRecord keyed by trackIndex. A track with no data or no timelines
            // records nothing, but MarkForRebuild still runs.
            if (m_undoEnabled == true && m_pUndoStack != null)
            {
                TrackData pTrackData;

                CompositionData pCompositionData = this.m_pData;

                if (pCompositionData != null)
                {
                    pTrackData = pCompositionData.GetTrackData(trackIndex);
                }
                else
                {
                    pTrackData = null;
                }

                if (pTrackData != null && pTrackData.TimelineDataList != null && pTrackData.TimelineDataList.Count > 0)
                {
                    TimelineData pTimelineData = pTrackData.TimelineDataList[0];

                    if (pTimelineData != null)
                    {
                        TimelineData pTimelineDataCopy = Timeline.CopyTimelineData(pTimelineData);

                        TimelineDataUndoRecord pRecord = new TimelineDataUndoRecord(trackIndex, pTimelineDataCopy);

                        m_pUndoStack.Add(pRecord);
                    }
                }
            }

            m_pAudioService.MarkForRebuild();
        }

        // undo
        private void RecordAddTrackUndo(int trackIndex)
        {
            // Pushes a marker holding the index of a newly added track. CreateNewTrack(long)
            // builds the same record itself.
            if (m_undoEnabled == true && m_pUndoStack != null)
            {
                AddTrackUndoRecord pRecord = new AddTrackUndoRecord(trackIndex);

                m_pUndoStack.Add(pRecord);
            }
        }

        // undo
        private void RecordDeleteTrackUndo(int trackIndex)
        {
            // Copies the whole TrackData with AudioTrack.CopyTrackData, not just its first
            // timeline, and keys the record by trackIndex. It must run while the track is still in
            // the data's list.
            if (m_undoEnabled == true && m_pUndoStack != null)
            {
                TrackData pTrackData;

                CompositionData pCompositionData = this.m_pData;

                if (pCompositionData != null)
                {
                    pTrackData = pCompositionData.GetTrackData(trackIndex);
                }
                else
                {
                    pTrackData = null;
                }

                if (pTrackData != null)
                {
                    TrackData pTrackDataCopy = AudioTrack.CopyTrackData(pTrackData);

                    if (pTrackDataCopy != null)
                    {
                        DeleteTrackUndoRecord pRecord = new DeleteTrackUndoRecord(trackIndex, pTrackDataCopy);

                        m_pUndoStack.Add(pRecord);
                    }
                }
            }

            m_pAudioService.MarkForRebuild();
        }

        /// <summary>
        /// Pushes a full snapshot onto the redo stack through RecordUndoRedo.
        /// </summary>
        private void RecordRedo()
        {
            RecordUndoRedo(UndoRedoType.Redo);
        }

        /// <summary>
        /// Takes a full copy of the composition and pushes it onto the stack chosen by type, then
        /// calls MarkForRebuild whether or not anything was recorded.
        /// </summary>
        private void RecordUndoRedo(UndoRedoType type)
        {
            if (m_undoEnabled == true && m_pUndoStack != null)
            {
                CompositionDataUndoRecord pRecord = new CompositionDataUndoRecord(CopyCompositionData(m_pData));

                if (type == UndoRedoType.Redo)
                {
                    m_pRedoStack.Add(pRecord);
                }
                else
                {
                    m_pUndoStack.Add(pRecord);
                }
            }

            m_pAudioService.MarkForRebuild();
        }

        /// <summary>
        /// Private switch read by every recorder and by Undo, Redo and the Clean methods; the
        /// constructor sets it to true.
        /// </summary>
        private bool UndoEnabled
        {
            get
            {
                return m_undoEnabled;
            }
            set
            {
                m_undoEnabled = value;
            }
        }

        /// <summary>
        /// Returns the cached TrackSource for a path, creating and caching one on first use.
        /// Hashtable's indexer returns null for a missing key, and that null triggers creation with
        /// a zero window handle. The table is static, so a source opened by one Composition is
        /// reused by all others. If construction throws an InvalidBitRateException, it is rethrown
        /// and nothing is cached. A null path returns null.
        /// </summary>
        private TrackSource TrackSourceFromFilePath(string pFilePath)
        {
            TrackSource pTrackSource = null;
            InvalidBitRateException pInvalidBitRateException = null;

            if (pFilePath != null && m_TrackSourceTable != null)
            {
                // first see if we have one already in the table
                pTrackSource = (TrackSource)m_TrackSourceTable[pFilePath];

                if (pTrackSource == null)
                {
                    // if we could not find it in the table, instantiate a new one and add it
                    try
                    {
                        IntPtr hWnd = new IntPtr(0);

                        pTrackSource = new TrackSource(pFilePath, hWnd, true);

                        m_TrackSourceTable.Add(pFilePath, pTrackSource);
                    }
                    catch (InvalidBitRateException e)
                    {
                        pInvalidBitRateException = e;

                        throw pInvalidBitRateException;
                    }
                }

                return pTrackSource;
            }

            return null;
        }

        /// <summary>
        /// Plays a ready-made playlist between start and stop, with no volume or layout work.
        /// </summary>
        private void PlayAudioTrackData(List<AudioTrackData> pAudioTrackDataList, long start, long stop)
        {
            m_pAudioService.PlayComposition(pAudioTrackDataList, start, stop);
        }

        /// <summary>
        /// Describes a whole media file placed on the timeline. The timeline span starts at
        /// timelineStartTime and lasts the file's MediaDuration, and the media span runs from 0 to
        /// that same duration. Example: start 1,000 and duration 5,000 give a timeline span of
        /// 1,000 to 6,000 and a media span of 0 to 5,000.
        /// </summary>
        private AudioInformation CreateAudioInformation(string pFileName, long timelineStartTime)
        {
            AudioInformation pAudioInformation = new AudioInformation();

            TrackSource pTrackSource = TrackSourceFromFilePath(pFileName);

            if (pTrackSource != null)
            {
                pAudioInformation.TrackSource = pTrackSource;
            }
            else
            {
                pAudioInformation.TrackSource = TrackSourceFromFilePath(pFileName);
            }

            long mediaStopTime = pTrackSource.MediaDuration;

            // timeline time depends on how many tracks there are, so this needs to be passed in for now.
            pAudioInformation.TimelineStart = timelineStartTime;
            pAudioInformation.TimelineStop = pAudioInformation.TimelineStart + mediaStopTime;

            // Media Dimensions
            pAudioInformation.MediaStart = 0;
            pAudioInformation.MediaStop = mediaStopTime;

            return pAudioInformation;
        }

        /// <summary>
        /// Returns the wrapper at trackIndex, or null when the index is negative or not below the
        /// count. Every index-based public method relies on this, so a bad index there changes
        /// nothing and raises no error.
        /// </summary>
        private AudioTrack GetAudioTrack(int trackIndex)
        {
            AudioTrack pAudioTrack = null;

            List<AudioTrack> pTrackList = m_pTrackList;

            if (pTrackList != null && pTrackList.Count > trackIndex && trackIndex >= 0)
            {
                pAudioTrack = m_pTrackList[trackIndex];
            }

            return pAudioTrack;
        }

        /// <summary>
        /// The one service this composition plays and exports through, created once in the
        /// constructor.
        /// </summary>
        private AudioService m_pAudioService;
        // tracks that are actually sent to the AudioService for play
        private List<AudioTrack> m_pTrackList;
        /// <summary>
        /// Path of the last file rendered by the instance DoExport. ConversionRequired returns it
        /// for copying when its file name gives the requested format.
        /// </summary>
        private string m_pExportedFilePath;
        /// <summary>
        /// The composition's track data; m_pTrackList holds its wrappers in the same order as its
        /// TrackDataList.
        /// </summary>
        private CompositionData m_pData;
        /// <summary>
        /// Undo records, newest last; Undo pops from the end.
        /// </summary>
        private List<DirectShowUndoRecord> m_pUndoStack;
        /// <summary>
        /// Records returned by Perform during Undo, newest last; Redo pops from the end.
        /// </summary>
        private List<DirectShowUndoRecord> m_pRedoStack;
        private bool m_undoEnabled;

        /// <summary>
        /// Static cache from file path to TrackSource, shared by every Composition in the process;
        /// both FileInUse and TrackSourceFromFilePath read it.
        /// </summary>
        private static Hashtable m_TrackSourceTable = new Hashtable();
    }
}
