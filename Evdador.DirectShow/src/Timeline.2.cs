/*
 * Keeps one timeline's editing state in a TimelineData object and forwards most properties to it,
 * returning fixed defaults when that object is null. Track sources are cached in a static table
 * keyed by file path, so every Timeline in the process shares them. Edits that call RecordUndo
 * push a copy of the current TimelineData onto the undo list. Undo and Redo swap such copies
 * between the undo and redo lists and install them through DoUndoRedo. Playback calls go to an
 * AudioService when one is present. Highlight drawing paths are cut from the waveform and RMS
 * paths and rescaled when the waveform size changes.
 */
using System;
using System.Collections;
using System.Drawing.Drawing2D;
using Evdador.Exceptions;
namespace Evdador.DirectShow
{

	/// <exclude />	
	[Serializable()]
	public partial class Timeline
	{
		/// <summary>
		/// Passed to each TrackSource when it is first created. It is written through GetSamples
		/// and read back through the bool indexer.
		/// </summary>
		private bool m_bGetSamples;
		/// <summary>
		/// Nearly every property and method below forwards to this object. When it is null, getters
		/// return defaults such as null, 0, false, -1 or 100, and setters do nothing.
		/// </summary>
		private TimelineData m_pTimelineData;
		private ArrayList m_pTrackSelectionList;
		/// <summary>
		/// Static and keyed by file path, so a source opened by one Timeline is reused by all
		/// others. Clear(false) on any instance destroys every entry.
		/// </summary>
		private static Hashtable m_TrackSourceTable;
		private AudioService m_pAudioService;
		/// <summary>
		/// Excluded from serialization, so a deserialized Timeline has a null Waveform until it is
		/// assigned again.
		/// </summary>
		[NonSerialized()]
		private Waveform m_Waveform;
		/// <summary>
		/// Reset to null each time an undo or redo snapshot is recorded.
		/// </summary>
		private string m_pExportedFilePath;
		/// <summary>
		/// Created on the first CreateWatch call. Recording any snapshot marks every watch in it as
		/// edited.
		/// </summary>
		private ArrayList m_pWatchList;
		/// <summary>
		/// Gates Undo, Redo, CleanUndoStack, CleanRedoStack and RecordUndoRedo.
		/// </summary>
		private bool m_UndoEnabled;
		/// <summary>
		/// Both lists are used as stacks: the last element is the most recent snapshot.
		/// </summary>
		private ArrayList m_pUndoStack;
		private ArrayList m_pRedoStack;

		/// <summary>
		/// Runs once per process, so the shared table exists before any instance can read or clear
		/// it.
		/// </summary>
		static Timeline()
		{
			m_TrackSourceTable = new Hashtable();
		}

		/// <summary>
		/// Undo is on by default. The three-argument overload lets callers switch it off, as Copy
		/// does for its temporary timeline.
		/// </summary>
		public Timeline(Waveform waveform, bool exportTimeline)
		{
			m_UndoEnabled = true;
			Waveform = waveform;
			Init(exportTimeline);
		}

		public Timeline(Waveform waveform, bool undoOff, bool exportTimeline)
		{
			// The flag is inverted: passing true disables undo for this instance.
			m_UndoEnabled = !undoOff;
			Waveform = waveform;
			Init(exportTimeline);
		}

		/// <summary>
		/// Empties the track list and the volume envelope, then drops undo and redo history. When
		/// bKeepSamples is false, it also destroys every cached track source and empties the shared
		/// table.
		/// </summary>
		public void Clear(bool bKeepSamples)
		{
			VolumeEnvelope myVolume;
			TrackCollection myTracks = TrackList;

			if (myTracks != null) 
			{
				myTracks.Clear();
			}

			myVolume = VolumeList;

			if (myVolume != null) 
			{
				myVolume.Clear();
			}

			// Both calls do nothing when undo is disabled, so a timeline built with undoOff keeps
			// any records it holds.
			CleanUndoStack();
			CleanRedoStack();

		   	// Clean out the track source table.
			if(!bKeepSamples && m_TrackSourceTable != null) 
			{
				// The table is static, so this destroys sources that other Timeline instances may
				// still reference through their tracks.
				IDictionaryEnumerator myTrackSourceEnumerator = m_TrackSourceTable.GetEnumerator();
				TrackSource myTrackSource;

				while(myTrackSourceEnumerator.MoveNext())
				{
					myTrackSource = (TrackSource)myTrackSourceEnumerator.Value;
					if(myTrackSource != null)
						myTrackSource.__dtor();
				}
				// After this, FileInUse returns false for every path until a track source is
				// opened again.
				m_TrackSourceTable.Clear();
			}
		}

		public void Clear()
		{ 
			// The parameterless form also discards cached sources.
			Clear(false); 
		}

		public void Pause() 
		{
			// Pause is only sent while playing. In any other state, or with no audio service,
			// nothing happens.
			if(m_pAudioService != null && m_pAudioService.GetPlayState() == PlayState.Playing) 
			{
				m_pAudioService.Pause();
			}
		}

		public void Stop() 
		{
			if(m_pAudioService != null)
				m_pAudioService.Stop();
		}

		public PlayState GetPlayState() 
		{
			if(m_pAudioService != null)
				return m_pAudioService.GetPlayState();

			// With no audio service there is nothing to query, so Error is reported instead of a
			// real state.
			return PlayState.Error;
		}

		/// <summary>
		/// Always stores the raw position when the service and pTimeInfo are present. Minutes and
		/// seconds are also filled in only when detailed info is requested.
		/// </summary>
		public void GetPlaybackTimeInfo(PlaybackTime pTimeInfo)
		{
			bool fVal = true;

			if(m_pAudioService != null && pTimeInfo != null) 
			{
				// time is in 100-nanosecond units (KSTIME_UNIT)
				long time = m_pAudioService.GetCurrentPosition();
				pTimeInfo.SetCurrentTime(time);

				if(pTimeInfo.GetDetailedInfo() == fVal) 
				{
					// Convert to milliseconds
					time = time/10000L;
					double sec;
					double min = time * 0.001 * (1.0/60.0);
					sec = (time / 1000L) % 60L;

					if(sec == 60) 
					{
						sec = 0;
						min += 1;
					}
					// Hour is always 0, so minutes are not wrapped: a position of 90 minutes
					// reports minute 90.
					pTimeInfo.SetHour((int)0);
					pTimeInfo.SetMinute((int)min);
					pTimeInfo.SetSecond((int)sec);
				}
			}
		}

		// Get the length of media that the media seeking port has seen.
		public long GetMediaSeekingDuration()
		{
			long seeking;

			// With a service, the value comes from the playback graph's seeking port. Without one,
			// it is the track list duration, or 0 when there are no tracks.
			if(m_pAudioService != null)
			{
				seeking = m_pAudioService.GetMediaSeekingDuration();
			}
			else
			{
				// No audio service. Just take the timeline duration.
				seeking = GetDuration();
			}
			return seeking;
		}

		/// <summary>
		/// Both short AddTrack forms forward to the three-argument overload and pass null for the
		/// arguments they omit.
		/// </summary>
		public float AddTrack(string pFilePath, ArrayList pHighlights)
		{
			return AddTrack(pFilePath, pHighlights, null);
		}

		public float AddTrack(string pFilePath)
		{
			return AddTrack(pFilePath, null, null);
		}

        /// <summary>
        /// Inserts another timeline's tracks, highlights and volumes, all tied to one TimelineTimes
        /// built from the selection bounds. Returns selectionStart as a percentage of the duration
        /// after insertion.
        /// </summary>
        public float AddTracks(TimelineData pTimelineData, long selectionStart,long selectionEnd )
        {
            VolumeInfo myVolumeInfo;
            HighlightInfo myHighlightInfo;
            TrackInfo myTrackInfo;
            TimelineTimes myTimes;
            long durationOfTracklist = 0;
            // Read before anything is added, so it holds the pre-insert length. This value decides
            // the volume branch and becomes VolumeInfo.TimelineDuration.
            long currentLength = GetDuration();

            if(pTimelineData != null)
            {
                // PUSH!!
                RecordUndo();

                // Create our timings
                myTimes = new TimelineTimes(selectionStart, selectionEnd);

                // Add our tracks and timings to our timeline tracklist
                if(pTimelineData.TrackList != null)
                {
                    // Resolves each track's source through the shared table and points the track
                    // back at this timeline. An exception from opening a source leaves the method
                    // after the undo snapshot is pushed but before anything is added.
                    MatchTracksToTrackSourceAndTimeline(pTimelineData.Tracks);
                    myTrackInfo = new TrackInfo();
                    myTrackInfo.m_pTrackList = pTimelineData.Tracks;
                    myTrackInfo.m_pTimings = myTimes;
                    TrackList.Add(myTrackInfo);
                    // durationOfTracklist stays 0 when the incoming data has no track list, and
                    // that 0 is passed on to the highlight and volume infos.
                    durationOfTracklist = pTimelineData.TrackList.Duration;
                }

                // Create our highlight info
                if(pTimelineData.HighlightList != null)
                {
                    myHighlightInfo = new HighlightInfo();
                    myHighlightInfo.Highlights = pTimelineData.HighlightList.Highlights;
                    myHighlightInfo.TimelineSelectionTimes = myTimes;
                    myHighlightInfo.HighlightTracksDuration = durationOfTracklist;
                    HighlightList.Add(myHighlightInfo);

                }

                // Create our volume 
                if(pTimelineData.VolumeList != null)
                {
                    // If the timeline was empty before the insert and the envelope lacks the
                    // default point count, the incoming volume data is not merged. The envelope is
                    // reset to default points instead.
                    if(currentLength == 0 && VolumeList.VolumeCount != NumberDefaultVolumePoints)
                    {
                        VolumeList.CreateDefaultVolumePoints(NumberDefaultVolumePoints);
                    }
                    else
                    {
                        myVolumeInfo = new VolumeInfo();
                        myVolumeInfo.SelectionTimes = myTimes;
                        myVolumeInfo.TimelineDuration = currentLength;
                        myVolumeInfo.Volumes = pTimelineData.VolumeList.GetVolumeData();
                        myVolumeInfo.VolumeTracksDuration = durationOfTracklist;
                        VolumeList.ForceAddVolumes = pTimelineData.VolumeList.ForceAddVolumes;
                        VolumeList.Add(myVolumeInfo);
                    }
                    
                }
        
                // Example: inserting at selectionStart 2000 into a timeline that is 8000 long
                // afterwards returns 25.
                return ActualToSelection(selectionStart);
            }
            return 0;
        }

		/// <summary>
		/// Clones the track list and volume data of each entry that has tracks, then merges them in
		/// one CombineTrackLists call and one CombineEnvelopes call.
		/// </summary>
		public void CombineTimelines(ArrayList pTimelineDataList)
		{
			if(pTimelineDataList != null && pTimelineDataList.Count > 0)
			{
				System.Collections.IEnumerator iEnumerate = pTimelineDataList.GetEnumerator();
				TimelineData myTimelineData;
				VolumeInfo myVolumeInfo;
				long durationOfTracklist;
                ArrayList tracksList = new ArrayList(pTimelineDataList.Count);
                ArrayList volumeInfosList = new ArrayList(pTimelineDataList.Count);
                ArrayList highlightsList = new ArrayList(pTimelineDataList.Count);

                while(iEnumerate.MoveNext())
                {
                    myTimelineData = (TimelineData)iEnumerate.Current;
                    // Null entries and entries without tracks are skipped entirely, so their
                    // volume data is not merged either.
                    if(myTimelineData != null && myTimelineData.TrackList != null && myTimelineData.HasTracks)
                    {
						tracksList.Add(myTimelineData.TrackList.Clone());
						durationOfTracklist = myTimelineData.TrackList.Duration;
						if (myTimelineData.VolumeList != null)
						{
							myVolumeInfo = new VolumeInfo();
							myVolumeInfo.Volumes = myTimelineData.VolumeList.CloneVolumeData();
							// Each volume info describes its source alone: zero selection, and a
							// timeline duration equal to that source's own track duration.
							myVolumeInfo.SelectionTimes = new TimelineTimes(0, 0);
							myVolumeInfo.VolumeTracksDuration = durationOfTracklist;
							myVolumeInfo.TimelineDuration = durationOfTracklist;
							myVolumeInfo.MasterVolume = myTimelineData.MasterVolume;
							// The flag is only ever set here, never cleared. If any source
							// envelope was edited, the combined envelope is marked edited.
							if (myTimelineData.VolumeList.VolumeEdited)
							{
								VolumeList.VolumeEdited = true;
							}
							volumeInfosList.Add(myVolumeInfo);
						}
						if (myTimelineData.HighlightList != null)
						{
							highlightsList.Add(myTimelineData.HighlightList);
						}
					}
                }
                // Both merges run even when every entry was skipped; they then receive empty
                // lists.
                TrackList.CombineTrackLists(tracksList);
                VolumeList.CombineEnvelopes(volumeInfosList);
			}
		}

		public float Delete()
		{
			// Delete and Trim without arguments forward to their overloads with true.
			return Delete(true);
		}

		public void Trim()
		{ 
			Trim(true); 
		}

		// CopyTimelineData
		public TimelineData Copy()
		{
			bool fVal = true;

			// Works on a temporary timeline with undo off, so Trim cuts down a copy and this
			// timeline's data is left unchanged. Returns null when CanCopy reports false.
			if (CanCopy() == fVal) 
			{
				// Create a new timeline and get its timeline data
				Timeline myNewTimeline= new Timeline(this.Waveform,true, false);
				myNewTimeline.SetTimelineData(this.CopyTimelineData());

                // If there is a selection, then trim the tracks
                myNewTimeline.Trim();

				// Get the new TimelineData
				return myNewTimeline.GetTimelineData();
			}
			return null;
		}

		public long GetDuration()
		{
			// Returns 0 when there is no timeline data or no track list.
			TrackCollection myTracks = TrackList;

			if (myTracks != null) 
			{
				return myTracks.Duration;
			}
			return (long)0;
		}

		// Export
		public void Export(string pDestFile, FileType format)
		{
			Export(pDestFile, format, true, false);
		}

		public string ConversionRequired(FileType saveFormat)
		{
			return ConversionRequired(saveFormat, false);

		}

		public bool FileInUse(string pFilePath)
		{
			// Looks in the shared static table, so this is true if any Timeline has opened the
			// path, not only this one.
			return m_TrackSourceTable != null && m_TrackSourceTable.Contains(pFilePath);
		}

		public bool GetSamples
		{
			// Write-only. The value is read back through the bool indexer and affects only sources
			// created afterwards.
			set { m_bGetSamples = value;}
		}

		public bool this[bool value]
		{
			// The indexer argument is ignored; every call returns the GetSamples flag.
			get { return m_bGetSamples; }
		}

		/// <summary>
		/// Pushes the current state onto the redo list first, then installs the top undo record and
		/// pops it. Example: with undo list [A, B] and current state C, afterwards the redo list
		/// ends with C, the state is a copy of B, and the undo list is [A].
		/// </summary>
		public void Undo()
		{
			bool fVal = true;

			if(m_UndoEnabled == fVal && m_pUndoStack != null && m_pRedoStack != null) 
			{
				// Index of the top record, or -1 when the list is empty.
				int count = m_pUndoStack.Count - 1;

				if(count >= 0) 
				{
					RecordRedo();
					DoUndoRedo((UndoRecord)m_pUndoStack[count]);
					m_pUndoStack.RemoveAt(count);
				}
			}
		}

		/// <summary>
		/// Mirrors Undo: the current state goes onto the undo list before the top redo record is
		/// installed and popped.
		/// </summary>
		public void Redo()
		{
			bool fVal = true;
			if(m_UndoEnabled == fVal && m_pUndoStack != null && m_pRedoStack != null) 
			{
				int count = m_pRedoStack.Count - 1;

				if(count >= 0) 
				{
					RecordUndo();
					DoUndoRedo((UndoRecord)m_pRedoStack[count]);
					m_pRedoStack.RemoveAt(count);
				}
			}
		}

		// Is there an undo record?
		public bool IsUndoRecord()
		{
			// Reports records regardless of whether undo is enabled.
			if(m_pUndoStack != null && m_pUndoStack.Count > 0)
			{
				return true;
			}
			return false;
		}

		// Is there a redo record?
		public bool IsRedoRecord()
		{
			if(m_pRedoStack != null && m_pRedoStack.Count > 0)
			{
				return true;
			}
			return false;
		}

		
		public void CleanUndoStack()
		{
			bool fVal = true;

			// With undo disabled, existing records are left in place.
			if(m_UndoEnabled == fVal && m_pUndoStack != null)
			{
				m_pUndoStack.Clear();
			}
		}

		public void CleanRedoStack()
		{
			bool fVal = true;

			if(m_UndoEnabled == fVal && m_pRedoStack != null)
			{
				m_pRedoStack.Clear();
			}
		}

		// GetWaveformValues
		public unsafe void GetWaveformValues(float* pSamplesBuffer)
		{
			TrackCollection myTracks = TrackList;
			if (myTracks != null) 
			{
				myTracks.GetWaveformValues(pSamplesBuffer);
			}
		}

		public Waveform Waveform
		{
			get { return m_Waveform; }
			set { m_Waveform = value; }
		}
		
		public void CreateWatch(long userSetID, bool bInitialState)
		{
			// The list is created on first use. Duplicate IDs are not rejected here.
			if (m_pWatchList == null) 
			{
				m_pWatchList = new ArrayList();
			}
			m_pWatchList.Add(new Watch(userSetID, bInitialState));
		}

		// ... true if the watch has been edited
		public bool HasBeenEdited(long watchID)
		{
			if(m_pWatchList != null) 
			{
				Watch watch = WatchFromID(watchID);
				if(watch != null) 
				{
					return watch.HasEdited();
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing for an unknown ID or when no watches exist.
		/// </summary>
		public void ResetWatch(long watchID)
		{
			if(m_pWatchList != null) 
			{
				Watch watch = WatchFromID(watchID);
				if(watch != null) 
				{
					watch.ResetToUnedited();
				}
			}
		}

		// Set the timeline data
		public void SetTimelineData(TimelineData pTimelineData)
		{
			if(pTimelineData != null)
			{
				if(pTimelineData.HighlightList != null && pTimelineData.HighlightList.Count > 0)
				{
					if (pTimelineData.TrackList != null)
					{
						pTimelineData.HighlightList.CheckAdjustHighlightTimings(pTimelineData.TrackList.Duration);
					}
				}
				m_pTimelineData = pTimelineData;
			}
		}

		// Get the timeline data
		public TimelineData GetTimelineData()
		{ 
			return m_pTimelineData; 
		}

		// Copy the timeline data
		public TimelineData CopyTimelineData()
		{ 
			// Copies the current data. RecordUndoRedo uses this to build snapshots, and Copy uses
			// it to seed its temporary timeline.
			return CopyTimelineData(m_pTimelineData); 
		}

		// Copy the track list
		public TrackCollection CopyTrackList()
		{
			TrackCollection myCollection = TrackList;

			// Returns null when there is no track list; otherwise returns a clone.
			if(myCollection != null) 
			{
				return myCollection.Clone();
			}
			return null;
		}


		public void HandleEvents()
		{
			if(m_pAudioService != null)
				m_pAudioService.HandleEvents();
		}


        // VolumePointsEdited
        public void VolumePointsEdited(bool bEdited)
        {
            VolumeEnvelope myVolume = VolumeList;
            if(myVolume != null) 
            {
                myVolume.VolumeEdited = bEdited;
            }
        }

        // VolumeIgnoreEditedFlag()
        public void VolumeIgnoreEditedFlag()
        {
            VolumeEnvelope myVolume = VolumeList;
            if(myVolume != null) 
            {
                myVolume.VolumeEdited = true;
            }
        }

        // SetMasterVolume()
        public int MasterVolume
        {
            // Stores the volume on the data and also pushes it to the audio service, marking the
            // graph for rebuild. The service is updated even when there is no timeline data.
            set 
            {
                if(m_pTimelineData != null) 
                {
                    m_pTimelineData.MasterVolume = value;
                }
			
                if(m_pAudioService != null) 
                {
                    m_pAudioService.SetVolume(value);
                    m_pAudioService.MarkForRebuild();
                }
            }
            get 
            {
                if(m_pTimelineData != null) 
                {
                    return m_pTimelineData.MasterVolume;
                }
                // 100 is reported when there is no timeline data.
                return 100;
            }
        }
		
        // CopyVolumeEnvelope()
        public static VolumeEnvelope CopyVolumeEnvelope(VolumeEnvelope source)
        {
            if(source != null) 
            {
                return source.Clone();
            }
            return null;
        }

		public ArrayList VolumeData
		{
			set
			{
				// A null list is ignored.
				if(value != null)
				{
					VolumeList.SetVolumeData(value);
				}
			}
			get
			{
				VolumeEnvelope myVolumeEnvelope = VolumeList;
				if (myVolumeEnvelope != null) 
				{
					return myVolumeEnvelope.GetVolumeData();
				}
				return null;
			}
		}
		
		// GetVolumeListForDES()
		public ArrayList GetVolumeListForDES(bool bForExport)
		{
			VolumeEnvelope myVolume = VolumeList;
			if (myVolume != null) 
			{
				// The envelope is converted against the current track duration.
				return myVolume.GetVolumeListForDES(GetDuration());
			}
			return null;
		}
		
		// GetVolumeListForDES()
		public ArrayList GetVolumeListForDES()
		{
			return GetVolumeListForDES(false);
		}

		/// <summary>
		/// Scales the waveform, RMS and both highlight path sets in place by current size over
		/// previous size, then records the current size as the new baseline. Example: previous
		/// 400×100, now 800×50 gives scalex 2 and scaley 0.5.
		/// </summary>
		public void ScaleWaveformPaths()
		{
			if(Waveform.Height > 0) 
			{
				float scaley;
				float scalex;
				Matrix myMatrix;
				HighlightPath myPath, myPath1;
				GraphicsPath myTempPath;
				GraphicsPath myTempRMSPath = WaveformPath;
				myTempPath = RMSWaveformPath;

				// Scaling is skipped unless both the RMS and waveform paths hold points.
				if(myTempPath != null && myTempPath.PointCount > 0 && myTempRMSPath != null && myTempRMSPath.PointCount > 0) 
				{
					myMatrix = new Matrix();
                    scaley = (float)Waveform.Height / (float)PreviousHeight;
					scalex = (float)Waveform.Width / (float)PreviousWidth;
					myMatrix.Scale(scalex, scaley);
					myTempPath.Transform(myMatrix);
					myTempRMSPath.Transform(myMatrix);

					// Highlight paths are scaled only when both highlight lists exist.
					if(HighlightPaths != null && RMSHighlightPaths != null)
					{
						System.Collections.IEnumerator myEnumerate = HighlightPaths.GetEnumerator();
						while(myEnumerate.MoveNext()) 
						{
							myPath = (HighlightPath)myEnumerate.Current;
							if(myPath != null && myPath.m_pPath != null) 
							{
								myPath.m_pPath.Transform(myMatrix);
							}
						}

						System.Collections.IEnumerator myEnumerate1 = RMSHighlightPaths.GetEnumerator();
						while(myEnumerate1.MoveNext()) 
						{
							myPath1 = (HighlightPath)myEnumerate1.Current;
							if(myPath1 != null && myPath1.m_pPath != null) 
							{
								myPath1.m_pPath.Transform(myMatrix);
							}
						}
					}
				}
				// Runs even when no path was scaled, so the next call measures from the current
				// size.
				SetPreviousSize(Waveform.Width, Waveform.Height);
			}
		}

		/// <summary>
		/// For each highlight, takes the run of waveform path points from the previous highlight's
		/// end index up to this highlight's end index. Each run becomes two paths, one from the
		/// waveform points and one from the RMS points, and both lists of highlight paths are
		/// rebuilt.
		/// </summary>
		public void CreateHighlightGraphicPaths()
		{
			long waveformTime = GetDuration();
			if(waveformTime > 0 && HighlightList != null && WaveformPath != null && WaveformPath.PathPoints.Length > 0)
			{
				int highlightCount = HighlightList.Count;
				int counter;
				int index;
				int res;
				int diff;
				int counter1;
				int counter2;
				double ratio;
				int endTimeI;
				System.Drawing.PointF [] pointsArray;
				System.Drawing.PointF [] pointsArray1;

				// Recreate all the highlight graphics paths
				ArrayList myArrayList = new ArrayList(highlightCount);
                GraphicsPath myPath1 = WaveformPath;
				System.Drawing.PointF [] path1Points = myPath1.PathPoints;
				byte [] path1Types = myPath1.PathTypes;
				int count1 = myPath1.PointCount;
                counter1 = 0;
				
				ArrayList myArrayList1 = new ArrayList(highlightCount);
                GraphicsPath myPath2 = RMSWaveformPath;

				System.Drawing.PointF [] path2Points = myPath2.PathPoints;
				byte [] path2Types = myPath2.PathTypes;
				int count2 = myPath2.PointCount;
                counter2 = 0;

                counter = 0;

                for (; counter < highlightCount; counter++)
				{
                        Highlight highlight = (Highlight)HighlightList.Highlights[counter];
						if(highlight != null)
						{
							System.Drawing.Drawing2D.GraphicsPath myPath;
							System.Drawing.Drawing2D.GraphicsPath myPath3;

							// Clamping writes back to the highlight itself, so stored end times
							// past the duration are changed permanently.
							if (highlight.EndTime > waveformTime)
								highlight.EndTime = waveformTime;

							// Convert the value to an index
							ratio = (double)(highlight.EndTime) / (double)waveformTime;
							endTimeI = (int)Math.Round(ratio*(count1-1));
							if (endTimeI > count1-1)
								endTimeI = count1-1;

							// Calculate how many referencelines this will contain...
							res = endTimeI - counter1 + 1;

							// Create our array of points we will pass to the graphics path
							pointsArray = new System.Drawing.PointF[res];

							// Create the array of point types we will pass to the graphics path
							System.Byte[] pointTypes2 = new System.Byte[res];

							// Initialize them
							pointTypes2.Initialize();

							// Create our array of points
							index = 0;
							// The slice starts where the previous highlight ended; the first
							// highlight starts at point 0.
							diff = counter1;

							if (counter1 <= endTimeI)
							{
								for(; diff <= endTimeI; diff++, index++)
								{
									pointsArray[index] = path1Points[diff];
									pointTypes2[index] =  path1Types[diff];
								}
							}

							// Now create our GraphicsPath
							myPath = new System.Drawing.Drawing2D.GraphicsPath(pointsArray, pointTypes2);

							// Create our array of points we will pass to the graphics path
							pointsArray1 = new System.Drawing.PointF[res];

							// Create the array of point types we will pass to the graphics path
							System.Byte[] pointTypes3 = new System.Byte[res];

							// Initialize them
							pointTypes3.Initialize();

							// Create our array of points
							index = 0;
							// The RMS path is indexed with endTimeI, which comes from the waveform
							// path's point count. The RMS path therefore needs at least that many
							// points.
							diff = counter2;

							if (counter2 <= endTimeI)
							{
								for(; diff <= endTimeI; diff++, index++)
								{
									pointsArray1[index] = path2Points[diff];
									pointTypes3[index] =  path2Types[diff];
								}
							}

							// Now create our GraphicsPath
							myPath3 = new System.Drawing.Drawing2D.GraphicsPath(pointsArray1, pointTypes3);

							// Create the HighlightPath for our waveform path
							System.Drawing.Color mycolor = highlight.Colour;
							System.Drawing.Color mycolor1 = mycolor;

							HighlightPath myHighlightPath = new HighlightPath(myPath, mycolor1);
							myArrayList.Add(myHighlightPath);

							// Create the HighlightPath for our rms waveform path
							System.Drawing.Color mycolor2 = highlight.SecondColour;
							System.Drawing.Color mycolor3 = mycolor2;

							HighlightPath myHighlightPath1 = new HighlightPath(myPath3, mycolor3);
							myArrayList1.Add(myHighlightPath1);

							// The next slice starts at this end index, so adjacent slices share
							// their boundary point.
							counter2 = counter1 = endTimeI;

						}
				
				}

				// Both lists are replaced as a whole. Null highlights add no entry, so these lists
				// can be shorter than HighlightList.
				HighlightPaths = myArrayList;
				RMSHighlightPaths = myArrayList1;
			}
		}

		public HighlightCollection CopyHighlights(HighlightCollection pSource)
		{
			// Returns a clone of the source, or null when the source is null.
			if(pSource != null) 
			{
				return pSource.Clone();
			}
			return null;
		}

		public static ArrayList CopyHighlightPaths(ArrayList source)
		{
			// Clones each path in order into a new list. A null source gives null, not an empty
			// list.
			ArrayList myPaths = null;
			if(source != null) 
			{
				myPaths = new ArrayList(source.Count);
				System.Collections.IEnumerator myEnumerate = source.GetEnumerator();
				while(myEnumerate.MoveNext()) 
				{
					HighlightPath pPath = (HighlightPath)myEnumerate.Current;
					myPaths.Add(pPath.Clone());
				}
			}
			return myPaths;
		}

		public GraphicsPath WaveformPath
		{
			// Like the other forwarding properties below, the getter returns null and the setter
			// is dropped when there is no timeline data.
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.WaveformPath = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.WaveformPath;
				}
				return null;
			}
		}
			
		public GraphicsPath RMSWaveformPath
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.RMSWaveformPath = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.RMSWaveformPath;
				}
				return null;
			}
		}
			
		public void GetSelection(ref float start, ref float end)
		{
			// start and end are left unchanged when there is no timeline data.
			if(m_pTimelineData != null) 
			{
				m_pTimelineData.GetSelection(ref start, ref end);
			}
		}
		
		/// <summary>
		/// The selection is stored on the timeline data, and the audio graph is marked for rebuild
		/// so playback follows the new range.
		/// </summary>
		public void SetSelection(float start, float end)
		{
			if(m_pTimelineData != null) 
			{
				m_pTimelineData.SetSelection(start, end);
			}

			if(m_pAudioService != null) 
			{
				m_pAudioService.MarkForRebuild();
			}
		}

		public int TrackCount
		{
			get
			{
				// Reports 0 unless both the timeline data and its track list exist.
				if(m_pTimelineData != null && TrackList != null) 
				{
					return m_pTimelineData.GetTrackCount();
				}
				return 0;
			}
		}

		public VolumeEnvelope VolumeList
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.VolumeList;
				}
				return null;
			}
		}
		
		// CreateDefaultVolumePoints()
		public void CreateDefaultVolumePoints( int numberPoints )
		{ 
			// Does nothing when there is no timeline data.
			if(m_pTimelineData != null) 
			{
				m_pTimelineData.CreateDefaultVolumePoints(numberPoints);
			}
		}

		// VolumeEdited
		public bool VolumeEdited
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.VolumeEdited = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.VolumeEdited;
				}
				return false;
			}
		}
			
		// VolumeEditedForExport
		public bool VolumeEditedForExport
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.VolumeEditedForExport;
				}
				return false;
			}
		}

		// SetHighlightDefaultColor()/GetHighlightDefaultColor()
		public System.Drawing.Color HightlightDefaultColour
		{
			set
			{
				if(m_pTimelineData != null)
				{
					System.Drawing.Color mycolor = value;
					m_pTimelineData.HightlightDefaultColour = mycolor;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					System.Drawing.Color mycolor = m_pTimelineData.HightlightDefaultColour;

					System.Drawing.Color mycolor1 = mycolor;

					return mycolor1;
				}
				System.Drawing.Color mycolor2 = System.Drawing.Color.Empty;

				return mycolor2;
			}
		}
			
		// GetTrackList()
		public ArrayList Tracks
		{ 
			get 
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.Tracks;
				}
				return null;
			}
		}

		public bool HasTracks
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.HasTracks;
				}
				return false;
			}
		}

		public bool PaintHighlights
		{
			get
			{
				bool fVal = true;

				if(m_pTimelineData != null) 
				{
					if(m_pTimelineData.ShowHighlights == fVal && m_pTimelineData.RMSHighlightPaths != null &&
						m_pTimelineData.RMSHighlightPaths.Count > 0 && m_pTimelineData.HighlightPaths != null &&
						m_pTimelineData.HighlightPaths.Count > 0)
					{
						return true;
					}
					return false;
				}
				return false;
			}
		}

		//	GetRebuildWaveformPath()
		public bool RebuildWaveformPath
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.SetRebuildWaveformPath(value);
				}
			}
			// Reports true when there is no timeline data, so a rebuild is requested by default.
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.GetRebuildWaveformPath();
				}
				bool fVal = true;
				return fVal;
			}
		}
			
		//	SetNewSamples()
		//	GetNewSamples()
		public bool GetNewSamples
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.SetNewSamples(value);
				}
			}
			// Like RebuildWaveformPath, this reports true when there is no timeline data.
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.GetNewSamples();
				}
				bool fVal = true;
				return fVal;
			}
		}

		public HighlightCollection HighlightList
		{
			get 
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.HighlightList;
				}
				return null;
			}

			set 
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.HighlightList = value;
				}
			}

		}

		public System.Collections.ArrayList RMSHighlightPaths
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.RMSHighlightPaths;
				}
				
				return null;
			}
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.RMSHighlightPaths = value;
				}
			}

		}
		
		public System.Collections.ArrayList HighlightPaths
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.HighlightPaths;
				}
				
				return null;
			}
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.HighlightPaths = value;
				}
			}

		}

		public void SetPreviousSize(int width, int height)
		{
			if(m_pTimelineData != null)
			{
				m_pTimelineData.SetPreviousSize(width, height);
			}
		}

		public int PreviousHeight
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.PreviousHeight;
				}
				return 0;
			}
		}
			

		public int PreviousWidth
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.PreviousWidth;
				}
				return 0;
			}
		}

		public bool ShowHighlights
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.ShowHighlights = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.ShowHighlights;
				}
				return false;
			}

		}

		public TrackCollection TrackList
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.TrackList = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.TrackList;
				}
				return null;
			}
		}

		public float SelectionStart
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.SelectionStart;
				}
				return 0;
			}
		}
			
		public float SelectionEnd
		{
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.SelectionEnd;
				}
				return 0;
			}

		}

		// GetNumberDefaultVolumePoints()
		public int NumberDefaultVolumePoints
		{
			// Falls back to 2 points when there is no timeline data. AddTracks compares the
			// envelope's point count with this value.
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.NumberDefaultVolumePoints;
				}
				return 2;
			}
		}

		// GetID()
		public int ID
		{
			// Reports -1 when there is no timeline data. DoUndoRedo copies this ID onto restored
			// data so it survives undo and redo.
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.ID;
				}
				return -1;
			}
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.ID = value;
				}
			}
		}

		// SetVolumeEnvelope()
		public void SetVolumeEnvelope(VolumeEnvelope value)
		{
			if(m_pTimelineData != null) 
			{
				m_pTimelineData.SetVolumeEnvelope(value);
			}
		}
		
		/// <summary>
		/// The pointer is passed straight to and from the timeline data; this class neither
		/// allocates nor frees it.
		/// </summary>
		public unsafe float* WaveformBuffer
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.WaveformBuffer = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.WaveformBuffer;
				}
				return null;
			}
		}
		
		public unsafe System.Single* WaveformMaxValues
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.WaveformMaxValues = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.WaveformMaxValues;
				}
				return null;
			}
		}
		
		public unsafe System.Single* WaveformMinValues
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.WaveformMinValues = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.WaveformMinValues;
				}
				return null;
			}
		}
		
		public unsafe System.Single* WaveformRMSValues
		{
			set
			{
				if(m_pTimelineData != null) 
				{
					m_pTimelineData.WaveformRMSValues = value;
				}
			}
			get
			{
				if(m_pTimelineData != null) 
				{
					return m_pTimelineData.WaveformRMSValues;
				}
				return null;
			}
		}
		
		/// <summary>
		/// Each non-null track is given its shared source, looked up by file path, and a
		/// back-reference to this timeline.
		/// </summary>
		private void MatchTracksToTrackSourceAndTimeline(ArrayList pTracks)
		{
			if(pTracks != null && pTracks.Count > 0) 
			{
				System.Collections.IEnumerator myEnumerate = pTracks.GetEnumerator();

				Track myTrack;

				while(myEnumerate.MoveNext()) 
				{
					myTrack = (Track)myEnumerate.Current;
					if(myTrack != null) 
					{
						myTrack.Source = TrackSourceFromFilePath(myTrack.GetFilePath());
						myTrack.Timeline = this;
					}
				}
			}
		}

		/// <summary>
		/// Returns the cached source for the path, creating and caching one on a miss. The
		/// GetSamples flag is read only at creation time. If creation throws, no entry is added and
		/// the exception propagates.
		/// </summary>
		private TrackSource TrackSourceFromFilePath(string pFilePath)
		{
			if(pFilePath != null && m_TrackSourceTable != null) 
			{
				TrackSource myTrackSource = (TrackSource)m_TrackSourceTable[pFilePath];
				if (myTrackSource == null) 
				{
					try 
					{
						myTrackSource = new TrackSource(pFilePath, this, m_bGetSamples);
						m_TrackSourceTable.Add(pFilePath, myTrackSource);
					}

					catch(InvalidBitRateException ibre)
					{
						throw ibre;
					}
				}
				return myTrackSource;
			}
			return null;
		}

		/// <summary>
		/// Converts selection percentages into time on the duration. Example: SelectionStart 25
		/// with duration 8000 gives 2000. Null pointers are skipped, and a zero duration writes 0
		/// to both outputs.
		/// </summary>
		unsafe private void SelectionsToActual(long* start, long* end)
		{
			double duration = GetDuration();
			if(duration != 0) 
			{
				if(start != null)
					if(SelectionStart == 0)
						*start = 0;
					else
						*start = (long)(SelectionStart * (0.01) * duration);

				if(end != null)
					if(SelectionEnd == 0)
						*end = 0;
					else
						*end = (long)(SelectionEnd * (0.01) * duration);
			}
			else 
			{
				if(start != null)
					*start = 0;

				if(end != null)
					*end = 0;

			}
		}
			
		/// <summary>
		/// Inverse of SelectionsToActual: time divided by duration, times 100. Example: 2000 out of
		/// 8000 gives 25. The float divisor makes this a floating-point division, and a zero
		/// duration returns 0.
		/// </summary>
		private float ActualToSelection(long time)
		{
			float right = GetDuration();
			if(right != 0) 
			{
				return (float)(time/right*100);
			}
			else 
				return 0;
		}
		
		/// <summary>
		/// Installs a copy of the record's data, so later edits do not alter the record. The
		/// current ID is carried over, and the audio graph is marked for rebuild.
		/// </summary>
		private void DoUndoRedo(UndoRecord pRecord)
		{
			if(pRecord != null) 
			{
				TimelineData pData;
				TimelineData pDestData = pRecord.GetData();

				if(pDestData != null)
				{
					pData = CopyTimelineData(pDestData);
					if(pData != null)
					{
						pData.ID = ID;
						SetTimelineData(pData);
					}

					if(m_pAudioService != null) 
					{
						m_pAudioService.MarkForRebuild();
					}
				}
			}
		}
		
		private void DisableUndo(bool bDisable)
		{
			// Sets the same flag that the constructor's undoOff argument controls.
			m_UndoEnabled = !bDisable;
		}
		
		private void RecordUndo()
		{
			RecordUndoRedo(true);
		}

		private void RecordRedo()
		{
			RecordUndoRedo(false);
		}
		
		/// <summary>
		/// true pushes the snapshot onto the undo list and false onto the redo list. Both cases
		/// first clear the exported path and mark all watches edited. Nothing happens when undo is
		/// disabled or the undo list is null.
		/// </summary>
		private void RecordUndoRedo(bool bType)
		{
			bool fVal = true;

			if(m_UndoEnabled == fVal && m_pUndoStack != null) 
			{	
				if(m_pExportedFilePath != null) 
				{
					m_pExportedFilePath = null;
				}

				if(m_pWatchList != null)
				{
					WatchSetAllToEdited();
				}

				UndoRecord record = new UndoRecord(this.CopyTimelineData());
				
				if(bType == false) 
				{
					m_pRedoStack.Add(record);
				}
				else 
				{
					m_pUndoStack.Add(record);
				}
			}
		}

		/// <summary>
		/// Uses the shared source for the file. The timeline span starts at timelineStartTime and
		/// covers the whole media. Example: start 5,000,000 with media duration 30,000,000 gives
		/// timeline stop 35,000,000 and media range 0–30,000,000.
		/// </summary>
		private AudioInformation CreateAudioInformation(String pFileName, long timelineStartTime)
		{
			AudioInformation pInfo = new AudioInformation();
			TrackSource pTempSource = TrackSourceFromFilePath(pFileName);
			if(pTempSource != null) 
			{
				pInfo.m_pTrackSource = pTempSource;
			}
			else 
			{
				pInfo.m_pTrackSource = TrackSourceFromFilePath(pFileName);
			}
			
			long sourceDuration = pTempSource.MediaDuration;
			pInfo.m_TimelineStart = timelineStartTime;
			pInfo.m_TimelineStop = pInfo.m_TimelineStart + sourceDuration;
			pInfo.m_MediaStart = 0;
			pInfo.m_MediaStop = sourceDuration;
            return pInfo;
		}		

	} // end class Timeline
} // end namespace Evdador.DirectShow
