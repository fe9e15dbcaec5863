/*
 * Keeps an ordered list of audio tracks placed on a timeline and edits that list by time range.
 * Add either splices a track list in at a point or places a single converted file at an offset.
 * When splicing, it uses the private Delete to find the insertion index and then pushes later
 * tracks along. Delete and Trim both start from BuildTrackSelectionList, which fills a scratch
 * list with the tracks overlapping the range; they then cut, remove and shift tracks. Both finish
 * with TidyTrackList, which packs tracks so that none overlaps its predecessor. Duration, Count
 * and the combine, clone and source-check helpers all read the same list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.InteropServices;
using Evdador.Diagnostics;
using Evdador.Drawing;

namespace Evdador.DirectShow
{
	/// <summary>
	/// Holds a collection of tracks and is responsible for building trackslists, selecting trackslists
	/// and common functionality for performing actions on the selected trackslist.
	/// </summary>
    [Serializable]
	public partial class TrackCollection : ICloneable
	{
        #region Private Member Variables

		// List used to hold the tracks that fall within the
		// most recently built selection range.

		private List<Track>				m_pTrackList;
		/// <summary>
		/// Scratch list owned by this instance. BuildTrackSelectionList clears and refills it,
		/// Delete and Trim clear it again after use, and CanDelete leaves it filled. Its entries
		/// are the same Track objects held in m_pTrackList, so removing an entry from it never
		/// removes a track.
		/// </summary>
		private List<Track>				m_pTrackSelectionList;

		#endregion
		#region Constructors

		public TrackCollection()
		{
			m_pTrackList = new List<Track>();
			m_pTrackSelectionList = new List<Track>();
		}

		#endregion
		#region Public Methods

        /// <summary>
        /// Empties the track list only; the selection scratch list and the list reference itself
        /// are kept.
        /// </summary>
        public void Clear()
        {
            List<Track> pTracks = m_pTrackList;
            if (pTracks != null)
            {
                pTracks.Clear();
            }
        }

		/// <summary>
		/// Adds a trackslist to the existing media. The track list can be added based
		/// on times in the infomation structure (contains start and end offsets) where
		/// the tracks are to be added, if these are zero the tracks are added on to the 
		/// end of the media.
		/// </summary>
		/// <param name="pInfo">Tracklist infomation, containing the tracks to be added and other information concerning these tracks.</param>
		/// <param name="durationAfterTracks">Duration to be added after the added tracks.</param>
		/// <returns>void</returns>
		/// 
        public void Add(TrackInformation pInfo, long durationAfterTracks)
		{
			// A null pInfo leaves the collection unchanged.
			if (pInfo != null)
			{
				//since its a new track thus far its not initialised therefore the
				// times may be 0 this would lead to problems with the routines we use
				// to working out what gets deleted. Just adjust them by using the 
				// AdjustTrackTimesForTimeline function.

				AdjustTrackTimesForTimeline(pInfo);
				if (m_pTrackList == null)
					m_pTrackList = new List<Track>();
				// On an empty collection the caller's Tracks list object itself becomes the
				// collection's list, so later edits here also change pInfo.Tracks.
				if (m_pTrackList.Count == 0) 
                {
                    m_pTrackList = pInfo.Tracks;
				} 
                else
				{
					// Find the position in the track list to insert the new tracks at,.
					int nInsertIndex = Delete(pInfo.TimelineTimes, false) + 1;
                    // The insert index above comes from Delete, which first removes the given
                    // range and returns the index of the track before the insertion point. It
                    // returns -1 when the whole timeline was cleared or the range is a point at 0,
                    // so the insert goes to the front. It returns Count-1 when Start is past the
                    // end, so the tracks are appended. Delete runs without tidying so that
                    // TidyTrackList runs once, at the end of Add.
                    long originalEnd = pInfo.TimelineTimes.Start;
                    long newEnd = originalEnd;
					// Set the start and stop times of the new tracks to place them after 
					// the tracks that are being deleted.
                    foreach (Track pNewTrack in pInfo.Tracks)
					{
						// New tracks go in order after the track that precedes the insertion
						// point; nInsertIndex ends just past the last new track, where the shifted
						// tracks begin.
						m_pTrackList.Insert(nInsertIndex++, pNewTrack);
                        // newEnd ends as the latest stop among the new tracks, and never earlier
                        // than the insertion point.
                        newEnd = Math.Max(newEnd, pNewTrack.TimelineStopTime);
					}

                    // Offset tracks after the added tracks to accomodate for the new tracks.

                    // Add on the duration that is to be added after the tracks.
                    long tracksDurationAdded = (newEnd - originalEnd) + durationAfterTracks;

					// We allow for the added tracks to be placed in the middle
					// of a number of tracks, therefore just for safety ensure that
					// the insert index is still within the track List.
                    if (nInsertIndex < m_pTrackList.Count && tracksDurationAdded > 0)
                    {
                        // Example: inserting at Start 1000 tracks that stop at 1500, with
                        // durationAfterTracks 200, moves every later track by (1500-1000)+200 =
                        // 700. GetRange copies the references, and the loop only changes their
                        // times.
                        foreach (Track pTrack in m_pTrackList.GetRange(nInsertIndex, m_pTrackList.Count - nInsertIndex))
                        {
                            pTrack.TimelineStartTime = pTrack.TimelineStartTime + tracksDurationAdded;
                            pTrack.TimelineStopTime = pTrack.TimelineStopTime + tracksDurationAdded;
						}
					}
				}
				// Tidying pushes forward any track that still overlaps its predecessor and resets
				// every stop time to start plus media duration.
				TidyTrackList();
			}
		}

		/// <summary>
		/// Converts the file through Waveform.ConvertToInternalFormat to the required type. When
		/// that returns a path, one Track for it is appended, starting at offset; a null result
		/// adds nothing. Other tracks are not shifted and the list is not tidied.
		/// </summary>
		public void Add(string pFilename, long offset, FileType requiredFileType)
		{
			IntPtr pAudioFormat = new IntPtr(0);

            pFilename = Waveform.ConvertToInternalFormat(pFilename, pAudioFormat, requiredFileType);
			
            if (pFilename != null)
			{
				IntPtr pLengthOfData = new IntPtr(0);
				IntPtr pBytesPerSecond = new IntPtr(0);
								
                // Get the audio information of the file, including duration and 
				// other information.
                Track pTrack = new Track(Timeline.CreateAudioInformation(pFilename, 0, pLengthOfData), pBytesPerSecond);
				
                // Place the track on the timeline at the given offset.
				long timelineDuration = pTrack.TimelineDuration;
                pTrack.TimelineStartTime = offset;
                // Stop is derived from the track's own TimelineDuration, so the track keeps its
                // length when moved to offset.
                pTrack.TimelineStopTime = pTrack.TimelineStartTime + timelineDuration;
                m_pTrackList.Add(pTrack);
			}
		}

		/// <summary>
		/// Deletes a section of the trackslist as dictated by the values given in the
		/// TimelineTimes structure.
		/// </summary>
		/// <param name="pTimings">Timings information for the range to be deleted.</param>
		/// <param name="bTidyTrackList">Optimise the trackslist.</param>
        /// <returns>int->The index in the TrackList that the tracks were deleted after, if any deleted, otherwise -1.</returns>
        /// <remarks>
        /// The first and last selected tracks are cut to the range, tracks wholly inside the
        /// range are removed and the tracks after the range are offset by the length of the range.
        /// </remarks>
        /// 
        private int Delete(TimelineTimes pTimings, [MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]bool bTidyTrackList)
		{
            Track pTrack;
			// Stays -1 unless the selection or gap branch below sets it; Add relies on -1 meaning
			// insert at the front.
			int nReturnIndex = -1;

			if (pTimings != null)
			{
				// Nothing to delete if there are no tracks
                List<Track> pTracks = m_pTrackList;
                if (pTracks != null && pTracks.Count > 0)
				{
					// Clear everything
					if (pTimings.Duration == Duration)
					{
						// A range as long as the whole timeline empties the list, whatever its
						// Start.
						m_pTrackList.Clear();
						return -1;
					}

					// Nothing to delete
					if (pTimings.Start == pTimings.End && pTimings.Start == 0)
						return -1;

					// If its past the end, just return the last track index
					if (pTimings.Start > Duration)
						return Count - 1;

					// The earlier exits leave the tracks as they are. A zero-length range at time
					// 0 returns -1 so an insert lands first, and a Start past Duration returns the
					// last index so an insert lands at the end. BuildTrackSelectionList returns
					// false when no track touches the range, which sends the work to the gap
					// branch below.
					if (BuildTrackSelectionList(pTimings))
					{
                        //
                        // We now have a list of tracks that are selected, as its a complicated
                        // operation and to prevent time contraints we build the list once
                        // as a temporary list and all operations are built on that list. 
                        // Once the new list has been built we call tidytracklist this then
                        // sorts out what is required for the new list.
                        //
                        Track pFirstTrack = m_pTrackSelectionList[0];
						// The selection keeps list order, so its first and last entries are the
						// tracks at the two ends of the range, and any entries between them lie
						// inside it.
						Track pLastTrack = m_pTrackSelectionList[m_pTrackSelectionList.Count - 1];
                        int nTrackIndex = m_pTrackList.IndexOf(pFirstTrack);

                        TrackInformation pNewTrack = new TrackInformation();

                        pNewTrack.Tracks = new List<Track>();
                        pNewTrack.Tracks.Add(pFirstTrack);
                        pNewTrack.TimelineTimes = pTimings;

                        // If the first and last track are are the same, split the track
                        // in two and record the tracklist index to remove from 'to here'.
                        Track pTrackSecondhalf = null;
                        // When one track covers the whole range it is cloned, so that CutTracks
                        // receives two separate Track objects for the two ends of the range.
                        if (pFirstTrack == pLastTrack)
                        {
                            pTrackSecondhalf = pFirstTrack.Clone();

                            pNewTrack.Tracks.Add(pTrackSecondhalf);
                        }
                        else
                        {
                            pNewTrack.Tracks.Add(pLastTrack);
                        }

                        //
                        // Cut the start and end parts now and than deal with the middle section.
                        CutTracks(pNewTrack);
							
						// Find the start index to recommence tracklist after cleanup
                        nReturnIndex = m_pTrackList.IndexOf(pFirstTrack);
                        // nTrackMin is the first list index of the tracks after the range, which
                        // must be moved back. It grows past the inserted clone and shrinks if the
                        // last piece is removed.
                        int nTrackMin = nReturnIndex + 1;

                        // Add the new split tracks
                        if (pTrackSecondhalf != null && pTrackSecondhalf.MediaDuration > 0)
                        {
                            // The clone is only put in the list when some media is left in it; a
                            // zero-length clone is dropped.
                            m_pTrackList.Insert(nReturnIndex + 1, pTrackSecondhalf);
                            nTrackMin++;
                        }
						
                        // Finally remove the middle section of tracks
                        if (m_pTrackSelectionList.Count > 2)
                        {
                            // Only tracks strictly between the first and last selected ones are
                            // removed outright; the two end tracks were cut instead.
                            foreach (Track pRemoveTrack in m_pTrackSelectionList.GetRange(1, m_pTrackSelectionList.Count - 2))
                            {
                                m_pTrackList.Remove(pRemoveTrack);
                            }
                        }
						
                        // Do some optimising of the tracklist
                        if (pFirstTrack.TimelineDuration == 0 && pFirstTrack != pLastTrack)
                        {
                            // End pieces cut down to nothing are removed. The first piece is kept
                            // here when it is also the last, because that case is handled just
                            // below.
                            m_pTrackList.Remove(pFirstTrack);

                            // The tracks after it move down one place, so both indices follow.
                            nReturnIndex--;
                            nTrackMin--;
                        }
                        if (pLastTrack.TimelineDuration == 0)
                        {
                            m_pTrackList.Remove(pLastTrack);

                            // Added above.
                            if (pFirstTrack == pLastTrack)
                            {
                                // Removing the single straddling track moves everything after it
                                // down one place, so both indices move back to match.
                                nReturnIndex--;
                                nTrackMin--;
                            }
                        }

						// Apply the new offsets to the start and end id's
                        long deltaTrackTimes = pTimings.End - pTimings.Start;
						int nTrackCount = m_pTrackList.Count;
                        // Example: deleting 2000–3000 moves every track from nTrackMin on 1000
                        // earlier, so a track at [5000,6000] becomes [4000,5000].
                        if (nTrackCount > nTrackMin && deltaTrackTimes > 0)
                        {
                            foreach (Track pOffsetTrack in m_pTrackList.GetRange(nTrackMin, nTrackCount - nTrackMin))
                            {
                                if (pOffsetTrack != null)
                                {
                                    pOffsetTrack.TimelineStartTime -= deltaTrackTimes;
                                    pOffsetTrack.TimelineStopTime -= deltaTrackTimes;
                                }
                            }
						}
						
                        // Add passes false so it can insert before tidying; the public Delete
                        // passes true.
                        if (bTidyTrackList)
                        {
                            TidyTrackList();
                        }
                    }
					else
					{
						// May not have any tracks in range, in which case we
						// have to adjust the timings even if there is nothing to
						// remove, for instance, the TimelineTimes might be between two
						// tracks, therefore we then have to adjust the TimelineTimes
						// of the track(s) that occur after the point.

						nReturnIndex = -1;
                        // Walks until the first track starting after pTimings.Start. nReturnIndex
                        // ends as the index of the last track starting at or before that point (-1
                        // if none). lastTrackOriginalEnd ends as that track's stop, or 0.
                        IEnumerator<Track> iterator = m_pTrackList.GetEnumerator();
                        long lastTrackOriginalEnd = 0;
                        bool bFoundTrack = false;
						while (iterator.MoveNext() == true)
						{
							if (iterator.Current.TimelineStartTime > pTimings.Start)
							{
								bFoundTrack = true;
								break;
							}
							
                            lastTrackOriginalEnd = iterator.Current.TimelineStopTime;
							nReturnIndex++;
						}

						if (bFoundTrack)
						{
                            long deltaTrackTimes = pTimings.End - pTimings.Start;
                            // When the range is longer than the gap between that stop and the next
                            // track's start, the shift is recomputed from the gap and the range
                            // length instead of the range length alone.
                            if (deltaTrackTimes > iterator.Current.TimelineStartTime - lastTrackOriginalEnd)
                            {
                                deltaTrackTimes = (iterator.Current.TimelineStartTime - deltaTrackTimes) - lastTrackOriginalEnd;
						    }
						
                            // The same shift goes to the first track after the gap and every track
                            // after it, so their spacing is kept. Example: with tracks at [0,100]
                            // and [300,400], deleting 150–200 moves the second track to [250,350].
                            pTrack = iterator.Current;
                            pTrack.TimelineStartTime -= deltaTrackTimes;
                            pTrack.TimelineStopTime -= deltaTrackTimes;

                            while (iterator.MoveNext() == true)
						    {	
                                pTrack = iterator.Current;
                                pTrack.TimelineStartTime -= deltaTrackTimes;
                                pTrack.TimelineStopTime -= deltaTrackTimes;
						    }
						}
					}

					// Cleared after both branches, so no selection is left over after a delete.
					m_pTrackSelectionList.Clear();
				}
			}

			return nReturnIndex;
		}

		/// <summary>
		/// Convenience call to Delete.
		/// </summary>
		/// <param name="pTimings">Mediatimes information relating to the range where the trackslist must be deleted.</param>
		/// <remarks>See Delete method, above, for more information.</remarks>
		/// <returns>void</returns>
		public void Delete(TimelineTimes pTimings)
		{
			// Public entry point; always tidies the list afterwards.
			Delete(pTimings, true);
		}

		/// <summary>
		/// Trims a given set of tracks to the times given passed in the mediatimes
		/// structure.
		/// </summary>
		/// <param name="pTimings"></param>
		/// <returns></returns>
		public void Trim(TimelineTimes pTimings)
		{
			if (pTimings != null)
            {
                List<Track> pTrackList = m_pTrackList;
                if (pTrackList != null && pTrackList.Count > 0)
				{
					// Build the list of tracks reuired for the trimming
					if (BuildTrackSelectionList(pTimings))
					{
                        Track pTrack;
                        // Trim keeps only what lies between pTimings.Start and End and moves it
                        // towards time 0. The first selected track loses media at its start, the
                        // last loses media at its end, and the other kept tracks move Start
                        // earlier.
                        Track pFirstTrack = m_pTrackSelectionList[0];
                        Track pLastTrack = m_pTrackSelectionList[m_pTrackSelectionList.Count - 1];

                        long length;
                        if (pFirstTrack != null)
						{
                            long originalMediaStart = pFirstTrack.MediaStartTime;
                            long originalMediaEnd = pFirstTrack.MediaStopTime;
                            long originalTimelineEnd;
                            long originalTimelineStart;

                            originalTimelineStart = pFirstTrack.TimelineStartTime;
                            originalTimelineEnd = pFirstTrack.TimelineStopTime;

                            // length is how far the first track began after the range start,
                            // floored at 0; it becomes the track's new timeline start.
                            length = originalTimelineStart - pTimings.Start;

                            if (length < 0)
							{
                                length = 0;
							}

							// Start of 1st track
                            pFirstTrack.TimelineStartTime = length;
                            // Example: a first track at timeline [100,600] with media [0,500],
                            // trimmed to 300–450. length is 100-300 = -200, floored to 0, and
                            // media start becomes 0 + 300 + (0-100) = 200. Since 600 > 450, media
                            // end becomes 500 + (450-600) = 350, and the track ends at timeline
                            // [0,150].
                            originalMediaStart += pTimings.Start + (length - originalTimelineStart);

							// End of 1st track
                            if (pFirstTrack.TimelineStopTime > pTimings.End)
							{
                                originalMediaEnd = originalMediaEnd + (pTimings.End - originalTimelineEnd);
							}

                            pFirstTrack.SetMediaTimes(originalMediaStart, originalMediaEnd);
                            // Stop is rebuilt from MediaDuration after SetMediaTimes, so the
                            // timeline length follows the trimmed media.
                            pFirstTrack.TimelineStopTime = pFirstTrack.TimelineStartTime + pFirstTrack.MediaDuration;							
						}
						
                        // Middle tracks keep their media and only move Start earlier.
                        if (m_pTrackSelectionList.Count > 2)
                        {
                            List<Track> pOffsetTracks;
                            pOffsetTracks = m_pTrackSelectionList.GetRange(1, m_pTrackSelectionList.Count - 2);
							if (pOffsetTracks != null)
							{
                                foreach (Track offsetTrack in pOffsetTracks)
                                {
                                    if (offsetTrack != null)
                                    {
                                        offsetTrack.TimelineStartTime = offsetTrack.TimelineStartTime - pTimings.Start;
                                        offsetTrack.TimelineStopTime = offsetTrack.TimelineStopTime - pTimings.Start;
                                    }
                                }
							}
						}
						
                        // Skipped when one track covers the whole range, because the first-track
                        // step already cut both ends of it.
                        if (pLastTrack != null && pLastTrack != pFirstTrack)
						{
                            long originalMediaEnd = pLastTrack.MediaStopTime;
                            long originalTimelineStop = pLastTrack.TimelineStopTime;

							// Only a track running past the range end loses media, and only from
							// its end; its start is not cut here.
							if (pTimings.End < originalTimelineStop)
							{
                                originalMediaEnd = originalMediaEnd + (pTimings.End - originalTimelineStop);
                            }

                            pLastTrack.SetMediaTimes(pLastTrack.MediaStartTime, originalMediaEnd);

                            pLastTrack.TimelineStartTime = pLastTrack.TimelineStartTime - pTimings.Start;
                            pLastTrack.TimelineStopTime = pLastTrack.TimelineStopTime - pTimings.Start;
						}

						// Remove the tracks not required
						List<Track> pRemovals = new List<Track>(m_pTrackList.Count);
                        IEnumerator<Track> iterator = m_pTrackList.GetEnumerator();
                        // bTrim is true outside the kept run. It turns off at the first selected
                        // track and back on after the last, so tracks before and after the run are
                        // collected. Removals are gathered first because the list cannot change
                        // while its enumerator is in use.
                        bool bTrim = true;

                        while (iterator.MoveNext() == true)
						{
                            pTrack = iterator.Current;
                            if (bTrim)
							{
                                if (iterator.Current == pFirstTrack)
								{
                                    bTrim = false;
								}
								else
								{
                                    pRemovals.Add(iterator.Current);
								}
							}
                            if (iterator.Current == pLastTrack)
							{
                                bTrim = true;
							}
						}

                        foreach (Track removeTrack in pRemovals)
                        {
                            m_pTrackList.Remove(removeTrack);
                        }

						m_pTrackSelectionList.Clear();
					}
					else
					{
						// No track touches the range, so nothing is kept.
						m_pTrackList.Clear();
					}

					// Tidying closes overlaps and resets stop times for the surviving tracks.
					TidyTrackList();
				}
			}
		}


		/// <summary>
		/// Determines whether the track can be delete, this call is for
		/// checking whether the Delete key press, for instance, can do any
		/// action in a ranged selection.
		/// </summary>
		/// <param name="pTimings">Mediatimes structure containing the range in question.</param>
		/// <returns>BOOL, TRUE if there may be a deletion, FALSE if nothing will be deleted.</returns>
		/// 
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        public bool CanDelete(TimelineTimes pTimings)
		{
			bool bReturn = false;
			
            if (pTimings != null)
			{
				// Refills m_pTrackSelectionList and leaves it filled. Returns true when any track
				// touches the range or the range ends within Duration, so an empty gap inside the
				// timeline still counts as deletable. A range ending past Duration with no track
				// in it gives false.
				BuildTrackSelectionList(pTimings);

				// We must return true to delete the silent space 
				// than a region between tracks
                if (m_pTrackSelectionList.Count >= 1 || pTimings.End <= Duration)
				{
					bReturn = true;
				}
			}

			return bReturn;
		}

		/// <summary>
		/// Zero when the list has been set to null through Tracks.
		/// </summary>
		public int Count
        {
            get
            {
                List<Track> pTrackList = m_pTrackList;
                if (pTrackList != null)
                {
                    return pTrackList.Count;
                }
                return 0;
            }
        }


        #region CheckTrackSourceExists

		/// <summary>
		/// Examine the contents of the timeline to make sure that all the sources exist in the
		/// correct place.
		/// </summary>
		/// <returns>Returns the full path to the first missing source.
		/// 
		/// Null if all sources exist.
		/// </returns>
		public string CheckTrackSourceExists()
		{
            // Returns the path of the first track, in list order, whose file does not exist on
            // disk. Null means every track's file exists, or that there are no tracks.
            foreach (Track track in m_pTrackList)
            {
                if (!File.Exists(track.GetFilePath()))
				{
                    return track.GetFilePath();
                }
            }
            return null;
        }

		#endregion


		#endregion

		#region Operators & Properties

        /// <summary>
        /// Exposes the live list, not a copy, and the setter may replace it with null. Count,
        /// HasTracks, TrackAt and Duration treat a null list as empty.
        /// </summary>
        public List<Track> Tracks
		{
            get { return m_pTrackList; }
            set { m_pTrackList = value; }
		}

		public long Duration
		{
			get
			{
                // Measured from the earliest start, but never later than 0, to the latest stop, so
                // it equals the last stop time when no start is negative. Example: tracks at
                // [100,300] and [300,500] give 500 - 0 = 500, not 400.
                long originalStart = 0;
                long originalEnd = 0;

				if (m_pTrackList != null)
                {
                    foreach (Track track in m_pTrackList)
                    {
                        if (track != null)
                        {
                            long timelineStartTime = 0;
                            long timelineStopTime = 0;

                            track.GetTimelineTimes(ref timelineStartTime, ref timelineStopTime);

                            originalStart = Math.Min(originalStart, timelineStartTime);
                            originalEnd = Math.Max(originalEnd, timelineStopTime);
                        }
                    }
				}

                return originalEnd - originalStart;				
			}
		}

		public Track TrackAt(int index)
		{
            Track pTrack = null;
            List<Track> pTracks = m_pTrackList;
            // Returns null for an index outside 0..Count-1 instead of throwing.
            if (pTracks != null && index >= 0 && index <= pTracks.Count - 1)
			{
				pTrack = m_pTrackList[index];
			}
			return pTrack;
		}

        public void GetWaveformValues(List<WaveformData> pSamplesBuffer)
        {
            if (pSamplesBuffer != null)
            {
                List<Track> pTrackList = m_pTrackList;
                if (pTrackList != null && pTrackList.Count > 0)
                {
                    // Hands the same buffer to each non-null track in list order.
                    foreach (Track pTrack in m_pTrackList)
                    {
                        if (pTrack != null)
                        {
                            pTrack.GetWaveformValues(pSamplesBuffer);
                        }
                    }
                }
            }
        }

        public TrackCollection Clone()
        {
            // The new collection holds Track.Clone of each track, in the same order; its selection
            // scratch list starts empty.
            TrackCollection pTrackCollection = new TrackCollection();
            List<Track> pCopy = pTrackCollection.m_pTrackList;

            foreach (Track pTrack in m_pTrackList)
            {
                pCopy.Add(pTrack.Clone());
            }
            return pTrackCollection;
        }

        /// <summary>
        /// Determines whether a WAV 44K transform is required before updating the sound file
        /// and returns the name of the original file that will undergo the transform.
        /// </summary>
        /// <param name="pTrackList"></param>
        /// <param name="requiredFormat"></param>
        /// <returns></returns>
        public static string ConversionRequired(List<Track> pTrackList, FileType requiredFormat)
        {
            // Returns a path only for a single, untrimmed track. It returns null for no tracks,
            // for more than one, for a media start other than 0, or for a media length that
            // differs from OriginalMediaDuration.
            if (pTrackList != null)
            {
                // We cant deal with inserting track which means we would have more than
                // one track therefore just return null and let below code deal with it.
                if (pTrackList.Count > 1)
                {
                    return null;
                }

                if (pTrackList.Count > 0)
                {
                    Track pTrack = pTrackList[0];
                    if (pTrack != null)
                    {
                        string originalFilename = null;
                        long mediaStart = 0;
                        long mediaEnd = 0;
                        long mediaDuration = pTrack.GetMediaTimes(ref mediaStart, ref mediaEnd);
                        if (mediaStart != 0)
                        {
                            return null;
                        }

                        if (pTrack.OriginalMediaDuration != mediaDuration)
                        {
                            return null;
                        }

                        // When the track's own type differs, the result is the file
                        // Waveform.FindOriginalFile finds for it, but only when that file is of
                        // the required type; otherwise the result is null.
                        if (pTrack.FileType != requiredFormat)
                        {
                            originalFilename = Waveform.FindOriginalFile(pTrack.GetFilePath());
                            if (originalFilename != null)
                            {
                                if (ConvertedFileManager.FileTypeFromFileName(originalFilename) == requiredFormat)
                                {
                                    return originalFilename;
                                }
                            }
                            return null;
                        }

                        // The track already has the required type, so its own file path is
                        // returned.
                        return pTrack.GetFilePath();
                    }
                }
            }
            return null;
        }

		
		/// <summary>
		/// Combines a list of trackslists, sequentially, on to the end of this trackslist.
		/// </summary>
		/// <param name="pTrackLists">List of trackslists to be combined, sequentially.</param>
		/// <returns>void</returns>
        public void CombineTrackLists(List<TrackCollection> pTrackLists)
		{
            if (pTrackLists != null && pTrackLists.Count > 0)
			{
				Track pSegment;
                // Count the offset of all the added segments
                long addOffset = 0;
                foreach (TrackCollection pTrackCollection in pTrackLists)
                {
                    if (pTrackCollection != null)
                    {
                        List<Track> pList = pTrackCollection.m_pTrackList;

                        if (pList != null && pList.Count > 0)
                        {
                            foreach (Track track in pTrackCollection.m_pTrackList)
                            {
                                pSegment = track;
                                if (pSegment != null)
                                {
                                    // Get the mediatimes of the track as a whole
                                    long timelineDuration = pSegment.TimelineDuration;

                                    pSegment.TimelineStartTime = addOffset;
                                    pSegment.TimelineStopTime = pSegment.TimelineStartTime + timelineDuration;
                                    // The same Track objects are added, not clones, so the source
                                    // collections' tracks carry these new times too; null
                                    // collections and tracks are skipped.
                                    m_pTrackList.Add(pSegment);
                                    addOffset = pSegment.TimelineStopTime;
                                }
                            }
                        }
                    }
                }
            }
		}

        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public bool HasTracks()
		{
            List<Track> pTrackList = m_pTrackList;
            if (pTrackList != null && pTrackList.Count > 0)
			{
				return true;
			}
			return false;
		}

        object ICloneable.Clone()
        {
            return this.Clone();
        }

		#endregion

		#region Private Methods

		/// <summary>
		/// This method takes a given selection range and makes a list of time corresponding
		/// tracks within the request timings.
		/// </summary>
		/// <param name="pTimings">Mediatimes structure containing the range in question.</param>
		/// <returns></returns>
        [return: MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
        private bool BuildTrackSelectionList(TimelineTimes pTimings)
        {
            Track pTrack;
            long timelineStart;
            long timelineEnd;
            bool bAddedTracks = false;

            // Returns false for null timings, a null list, or when no track qualifies. The scratch
            // list is cleared only when the track list exists.
            if (pTimings != null)
            {
                List<Track> pTrackList = m_pTrackList;
                if (pTrackList != null)
                {
                    timelineStart = pTimings.Start;
                    timelineEnd = pTimings.End;

                    long originalStart;
                    long originalEnd;

                    // Trying to construct a range of tracks
                    // by using a user selection of 
                    // timelineStart -> timelineEnd
                    if (timelineEnd != 0 && timelineEnd > timelineStart)
                    {
                        // A range with length (End above Start and End not 0) selects every track
                        // that overlaps it, in list order.
                        IEnumerator<Track> iterator = pTrackList.GetEnumerator();

                        // Reset the list - as it is a temporary list
                        // do not delete the actual tracks.
                        m_pTrackSelectionList.Clear();

                        originalEnd = 0;
                        originalStart = 0;

                        while (iterator.MoveNext() == true)
                        {
                            pTrack = iterator.Current;
                            if (pTrack != null)
                            {
                                pTrack.GetTimelineTimes(ref originalStart, ref originalEnd);

                                // This is a complicated if statement but its quite important
                                // that we do this thus:
                                //
                                // Does the track start before the selection range end
                                //				AND
                                // does the track end after the selection range start
                                //
                                if (timelineStart <= originalEnd && timelineEnd >= originalStart)
                                {
                                    // Both bounds are inclusive, so a track that stops exactly at
                                    // Start or begins exactly at End is selected too. Example: the
                                    // selection 200–400 picks a track at [0,200].
                                    m_pTrackSelectionList.Add(pTrack);
                                    bAddedTracks = true;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Selection range has no length, thus, build a new
                        // list containing the track at the selection start.
                        IEnumerator<Track> iterator = pTrackList.GetEnumerator();

                        // Reset the list - as it is a temporary list
                        // do not delete the actual tracks.
                        m_pTrackSelectionList.Clear();

                        originalEnd = 0;
                        originalStart = 0;

                        // For a point, only the first track whose span includes Start is taken,
                        // again with inclusive ends. Where one track stops and the next begins,
                        // the earlier track is chosen.
                        while (iterator.MoveNext() == true)
                        {
                            pTrack = iterator.Current;
                            if (pTrack != null)
                            {
                                pTrack.GetTimelineTimes(ref originalStart, ref originalEnd);

                                if (originalStart <= timelineStart && originalEnd >= timelineStart)
                                {
                                    m_pTrackSelectionList.Add(pTrack);
                                    bAddedTracks = true;
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            return bAddedTracks;
        }
        
		/// <summary>
		/// Optimises a given track list.
		/// </summary>
		private void TidyTrackList()
		{
			Track pCurrentTrack;

			// Tidy up via a workspace pointer as we need to keep the track list intact
            List<Track> pTrackList = m_pTrackList;
            if (pTrackList != null)
            {
                long mediaDuration;
                IEnumerator<Track> iterator = pTrackList.GetEnumerator();
                // Walks in list order, setting each start to the later of its own start and the
                // previous stop, and each stop to start plus MediaDuration. Gaps are kept and
                // overlaps are pushed forward. Example: [0,300] followed by [250,400] with media
                // duration 150 becomes [300,450].
                long lastEndTime = 0;

                // Do the necessary movement of the offsets
                while (iterator.MoveNext() == true)
                {
                    pCurrentTrack = iterator.Current;
                    if (pCurrentTrack != null)
                    {
                        mediaDuration = pCurrentTrack.MediaDuration;
                        pCurrentTrack.TimelineStartTime = Math.Max(lastEndTime, pCurrentTrack.TimelineStartTime);
                        pCurrentTrack.TimelineStopTime = pCurrentTrack.TimelineStartTime + mediaDuration;

                        lastEndTime = pCurrentTrack.TimelineStopTime;
                    }
                }
            }
        }

        #endregion
    }
}
