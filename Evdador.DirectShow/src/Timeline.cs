/*
 * Holds one project's timeline in a TimelineData object and edits it by time selection. Each
 * operation is passed to the track collection, the highlight collection and the volume envelope in
 * turn, so all three stay aligned. Adding a file builds a one-track TimelineData with a default
 * highlight and default volume points, and AddTracks then merges it into the current data. Paste
 * uses the same merge path, while Copy and Cut trim a separate Timeline built around data made
 * from the current one. Track sources are cached per file path in a static table shared by every
 * instance, so a file opened once is reused. Most properties forward to the current TimelineData
 * and return fixed defaults when none is set.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Evdador.Drawing;
using System.Xml.Serialization;

namespace Evdador.DirectShow
{
    /// <summary>
    /// Serializable, with the handle fields marked NonSerialized. All timeline state lives in the
    /// TimelineData held in m_pTimelineData; this class adds the source cache, the progress handle
    /// and the watch list around it.
    /// </summary>
    [Serializable]   
    public class Timeline
    {
        #region Constructors

        /// <summary>
        /// Takes the progress handle that new track sources are given and the TimelineData that
        /// every edit works on. A null TimelineData is accepted, in which case most properties fall
        /// back to their defaults and most edits do nothing.
        /// </summary>
        public Timeline(IntPtr progressBarHandle, TimelineData pTimelineData)
        {
            m_getSamples = true; // we always need to get samples!!! however we dont have to get then everytime...
            
            m_progressBarHandle = progressBarHandle;
            m_pWatchList = null;
              
            m_pTimelineData = pTimelineData;
        }

        /// <summary>
        /// Resets the same fields as the constructor so an existing instance can be pointed at new
        /// data. Any watches added by CreateWatch are dropped because the list is set back to null.
        /// </summary>
        public void Init(IntPtr progressBarHandle, TimelineData pTimelineData)
        {
            m_getSamples = true; // we always need to get samples!!! however we dont have to get then everytime...
            
            m_progressBarHandle = progressBarHandle;
            m_pWatchList = null;

            m_pTimelineData = pTimelineData;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Empties the tracks and volume points of the current data but leaves the highlight list
        /// as it is. When keepSamples is false, pj is called on every cached TrackSource and the
        /// cache is emptied. Because the table is static, this affects every Timeline instance, and
        /// later lookups for any file create a fresh TrackSource.
        /// </summary>
        public void Clear(bool keepSamples)
        {
            TrackCollection pTracks = null;

            if (m_pTimelineData != null)
                pTracks = m_pTimelineData.TrackList;

            if (pTracks != null)
                pTracks.Clear();


            VolumeEnvelope pVolumes = null;

            if (m_pTimelineData != null)
                pVolumes = m_pTimelineData.VolumeList;

            if (pVolumes != null)
                pVolumes.Clear();

            if (!keepSamples && m_TrackSourceTable != null)
            {
                IDictionaryEnumerator ener =
                        m_TrackSourceTable.GetEnumerator();

                while (ener.MoveNext())
                {
                    TrackSource pSource = (TrackSource)ener.Value;

                    if (pSource != null)
                        pSource.pj();
                }

                // The table is cleared after the loop finishes, because a Hashtable must not be
                // modified while it is being enumerated.
                m_TrackSourceTable.Clear();
            }
        }

        /// <summary>
        /// Same as Clear(false), so cached sources are released as well.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Opens pFilePath as a single-track TimelineData and merges it into this timeline at the
        /// selection, returning selectionStart. A reversed selection is collapsed to its start, so
        /// 3000..1000 becomes 3000..3000. A null path gives a data object with no track list and a
        /// track duration of 0.
        /// </summary>
        public long AddTrack(string pFilePath, List<Highlight> pHighlights,
          List<VolumeTime> pVolumeTime, long selectionStart, long selectionEnd)
        {
            if (selectionEnd < selectionStart)
                selectionEnd = selectionStart;

            TimelineData pTimeline = new TimelineData();

            long trackDuration = 0;

            if (pFilePath != null)
            {
                // The source comes from the shared cache, so adding the same file twice reuses one
                // TrackSource. The track starts at timeline time 0 because AddTracks places it at
                // the selection afterwards.
                Track pTrack = new Track(this.CreateAudioInformation(pFilePath, 0),
                                            m_progressBarHandle);

                List<Track> pTrackList = new List<Track>();
                pTrackList.Add(pTrack);

                trackDuration = pTrack.TimelineDuration;

                TrackCollection pTrackCollection = new TrackCollection();
                pTrackCollection.Tracks = pTrackList;

                pTimeline.TrackList = pTrackCollection;
            }

            // Supplied highlights are copied into a new list, so later changes to the caller's
            // list do not reach this timeline. Otherwise one highlight in the default colour
            // covers the whole track, from 0 to trackDuration.
            if (pHighlights != null)
                pTimeline.HighlightList =
                    new HighlightCollection(new List<Highlight>(pHighlights));
            else
            {
                pTimeline.HighlightList = new HighlightCollection();

                List<Highlight> pHighlight = new List<Highlight>();
                pHighlight.Add(new Highlight(0, trackDuration,
                                pTimeline.HighlightList.DefaultColourIndex));
                pTimeline.HighlightList.Highlights = pHighlight;
            }

            TimelineData pExistingData  = m_pTimelineData;
            TrackCollection pExistingTracks = null;
            int volumeDefaults = 0;


            // Explicit volume points are copied and used as they are. Otherwise the new track's
            // points are derived from the current timeline's envelope, as the branches below
            // choose.
            if (pVolumeTime != null)
                pTimeline.VolumeList.SetVolumeTimes(new List<VolumeTime>(pVolumeTime));
            else
            {
                if (pExistingData != null)
                    pExistingTracks = pExistingData.TrackList;

                // Case for an empty timeline, meaning no track list or a zero duration. When the
                // existing envelope holds a different number of points than its default count, the
                // new track gets newDefaults points at level 100. When the counts match, it gets
                // two points at the existing level at selectionStart. For example, with a default
                // of 2 and an envelope of two points at 80, the new track's two points are set to
                // 80.
                if (pExistingTracks == null || pExistingTracks.Duration == 0)
                {
                    VolumeEnvelope existingVol;

                    if (pExistingData != null)
                        existingVol = pExistingData.VolumeList;
                    else
                        existingVol = null;

                    if (pExistingData != null)
                        volumeDefaults = pExistingData.NumberDefaultVolumePoints;
                    else
                        volumeDefaults = 2;

                    if (existingVol == null || existingVol.VolumeCount != volumeDefaults)
                    {
                        int newDefaults = pTimeline.NumberDefaultVolumePoints;

                        pTimeline.VolumeList.CreateDefaultVolumePoints(newDefaults, trackDuration, 100.0f);
                    }
                    else
                    {
                        VolumeEnvelope pVolEnv;

                        if (pExistingData != null)
                            pVolEnv = pExistingData.VolumeList;
                        else
                            pVolEnv = null;

                        double volumetime = pVolEnv.VolumeAtTime(selectionStart);

                        pTimeline.VolumeList.CreateDefaultVolumePoints(2, trackDuration, (float)volumetime);
                    }
                }
                else
                {
                    // With audio already present, the new track always gets two points at the
                    // envelope's level at selectionStart, so the inserted audio takes the level of
                    // the place it lands on.
                    VolumeEnvelope pVolEnv;

                    if (pExistingData != null)
                        pVolEnv = pExistingData.VolumeList;
                    else
                        pVolEnv = null;

                    double volumetime = pVolEnv.VolumeAtTime(selectionStart);

                    pTimeline.VolumeList.CreateDefaultVolumePoints(2, trackDuration, (float)volumetime);

                }
            }

            // durationAfterTracks is 0 here, so only the track's own length is inserted. AddTracks
            // hands back selectionStart, which is returned unchanged.
            long voltime = AddTracks(pTimeline, 0, selectionStart, selectionEnd);

            return voltime;
        }

        public long AddTrack(string pFilePath, List<Highlight> pHighlights,
          long selectionStart, long selectionEnd)
        {
            return AddTrack(pFilePath, pHighlights, null, selectionStart, selectionEnd);
        }

        public long AddTrack(string pFilePath, long selectionStart, long selectionEnd)
        {
            return AddTrack(pFilePath, null, null, selectionStart, selectionEnd);
        }


        /// <summary>
        /// Merges another TimelineData into this one at the selection: tracks first, then
        /// highlights, then volume points. All three receive the same TimelineTimes, so they shift
        /// together. Returns selectionStart, or 0 when pTimelineData or this timeline's data is null.
        /// </summary>
        public long AddTracks(TimelineData pTimelineData, long durationAfterTracks,
             long selectionStart, long selectionEnd)
        {
            if (pTimelineData != null && m_pTimelineData != null)
            {
                // currentTimelineDuration is read before the track collection changes. The volume
                // envelope is therefore told the timeline length as it was before the insert.
                long currentTimelineDuration = 0;
                long tracksDuration = 0;

                TimelineData pThisTimelineData = m_pTimelineData;
                TrackCollection pThisTrackCollection;

                if (pThisTimelineData != null)
                    pThisTrackCollection = pThisTimelineData.TrackList;
                else
                    pThisTrackCollection = null;

                if (pThisTrackCollection != null)
                {
                    currentTimelineDuration = pThisTrackCollection.Duration;
                }

                TimelineTimes selectionTimes = new TimelineTimes(selectionStart, selectionEnd);

                // Before insertion, incoming tracks are rebound to this timeline's cached sources
                // by file path. Tracks pasted from another timeline then share the TrackSource
                // already used for that file.
                if (pTimelineData.TrackList != null)
                {
                    // perform matches on how the tracksources must match
                    // but also on how the tracksources match, and how the tracks
                    // match to the timeline
                    MatchTracksToTrackSourceAndTimeline(pTimelineData.Tracks);

                    TrackInformation trackInformation = new TrackInformation();

                    // The inserted span includes any trailing gap. A 4000-long track list with
                    // durationAfterTracks 500 gives 4500, and the highlights and volume points are
                    // sized against that figure. It stays 0 when the incoming data has no track
                    // list.
                    tracksDuration = pTimelineData.TrackList.Duration + durationAfterTracks;
                    
                    trackInformation.Tracks = pTimelineData.Tracks;
                    trackInformation.TimelineTimes = selectionTimes;

                    TimelineData pAddTimelineData = m_pTimelineData;
                    TrackCollection pAddTrackCollection;

                    if (pAddTimelineData != null)
                        pAddTrackCollection = pAddTimelineData.TrackList;
                    else
                        pAddTrackCollection = null;

                    if (pAddTrackCollection == null && pAddTimelineData != null)
                    {
                        pAddTrackCollection = new TrackCollection();
                        pAddTrackCollection.Tracks = new List<Track>();
                        pAddTimelineData.TrackList = pAddTrackCollection;
                    }

                    // The gap is passed to the collection as well, so the track positions agree
                    // with the highlight and volume spans worked out from tracksDuration.
                    pAddTrackCollection.Add(trackInformation, durationAfterTracks);
                }

                // Highlights are inserted from the incoming data's own list, with the same
                // selection and inserted span, so each highlight moves with the audio it marks.
                if (pTimelineData.HighlightList != null)
                {
                
                    HighlightInformation pHighlights = new HighlightInformation();
                    pHighlights.Highlights = pTimelineData.HighlightList.Highlights;

                    pHighlights.TimelineSelectionTimes = selectionTimes;
                    pHighlights.HighlightTracksDuration = tracksDuration;

                    TimelineData pAddTimelineData = m_pTimelineData;
                    HighlightCollection pAddHighlightList;

                    if (pAddTimelineData != null)
                        pAddHighlightList = pAddTimelineData.HighlightList;
                    else
                        pAddHighlightList = null;

                    pAddHighlightList.Add(pHighlights);
                }

                // Volume points are merged only when the incoming envelope has at least one point.
                if (pTimelineData.VolumeList != null &&
                   pTimelineData.VolumeList != null &&
                   pTimelineData.VolumeList.VolumeCount > 0)
                {
                    VolumeInformation pVolumeTimeList = new VolumeInformation();

                    pVolumeTimeList.SelectionTimes = selectionTimes;
                    pVolumeTimeList.TimelineDuration = currentTimelineDuration;
                    pVolumeTimeList.Volumes = pTimelineData.VolumeList.GetVolumeTimes();
                    pVolumeTimeList.VolumeTracksDuration = tracksDuration;

                    // ForceAddVolumes is copied from the incoming envelope onto this one before
                    // Add, so the setting is in place when the merge runs.
                    VolumeList.ForceAddVolumes = pTimelineData.VolumeList.ForceAddVolumes;

                    VolumeList.Add(pVolumeTimeList);
                }
            
                return selectionStart;
            }

            return 0;
        }

        /// <summary>
        /// Joins several timelines into this one. Each usable entry's track list and volume points
        /// are cloned and handed, in list order, to CombineTrackLists and CombineEnvelopes. An
        /// entry counts only if it is non-null and has tracks; all others are skipped. A null or
        /// empty list changes nothing.
        /// </summary>
        public void CombineTimelines(List<TimelineData> pTimelineDataList)
        {
            if (pTimelineDataList != null && pTimelineDataList.Count > 0)
            {
                List<TrackCollection> pTrackCollList = new List<TrackCollection>(pTimelineDataList.Count);
                List<VolumeInformation> pVolumeInfoList = new List<VolumeInformation>(pTimelineDataList.Count);
                List<HighlightCollection> pHighlightCollList = new List<HighlightCollection>(pTimelineDataList.Count);
            
                IEnumerator timelineEnum = pTimelineDataList.GetEnumerator();

                while (timelineEnum.MoveNext())
                {
                    TimelineData pData = (TimelineData)timelineEnum.Current;
                    
                    if (pData != null && pData.TrackList != null && pData.HasTracks)
                    {
                        // The track list is cloned, so the combined timeline does not share its
                        // collection with the source entry.
                        pTrackCollList.Add(pData.TrackList.Clone());

                        long duration = pData.TrackList.Duration;

                        if (pData.VolumeList != null)
                        {
                            VolumeInformation pVolInfo = new VolumeInformation();
                            pVolInfo.Volumes = pData.VolumeList.CloneVolumeTime();
                            // Each envelope is described relative to its own timeline: selection
                            // 0..0, both durations equal to that entry's track duration, and its
                            // own master volume carried along.
                            pVolInfo.SelectionTimes = new TimelineTimes(0, 0);
                            pVolInfo.VolumeTracksDuration = duration;
                            pVolInfo.TimelineDuration = duration;
                            pVolInfo.MasterVolume = pData.MasterVolume;

                            // The edited flag is only raised here, never cleared, so a single
                            // edited envelope among the inputs marks the combined envelope as
                            // edited.
                            if (pData.VolumeList.VolumeEdited)
                                VolumeList.VolumeEdited = true;

                            pVolumeInfoList.Add(pVolInfo);
                        }

                        if (pData.HighlightList != null)
                            pHighlightCollList.Add(pData.HighlightList);
                    }
                }

                TimelineData pAddTimelineData = m_pTimelineData;
                TrackCollection pAddTrackCollection;

                if (pAddTimelineData != null)
                    pAddTrackCollection = pAddTimelineData.TrackList;
                else
                    pAddTrackCollection = null;

                pAddTrackCollection.CombineTrackLists(pTrackCollList);                

                TimelineData pAddTimelineData2 = m_pTimelineData;
                VolumeEnvelope pAddVolumeEnvelope;

                if (pAddTimelineData2 != null)
                    pAddVolumeEnvelope = pAddTimelineData2.VolumeList;
                else
                    pAddVolumeEnvelope = null;

                pAddVolumeEnvelope.CombineEnvelopes(pVolumeInfoList);
            }
        }

        /// <summary>
        /// Removes the selection from tracks, then highlights, then volume points, and returns
        /// selectionStart as the new position. Each part is skipped when it is absent.
        /// </summary>
        public long Delete(long selectionStart, long selectionEnd)
        {
            TimelineData pDataTimeline = m_pTimelineData;
            TrackCollection pDataTrackCollection;

            if (pDataTimeline != null)
                pDataTrackCollection = pDataTimeline.TrackList;
            else
                pDataTrackCollection = null;

            // The duration is taken before the tracks are cut, because the highlight and volume
            // deletes need the length the selection was measured against. Read afterwards, it
            // would already be shorter.
            long duration;

            if (pDataTrackCollection != null)
                duration = pDataTrackCollection.Duration;
            else
                duration = 0;

            TimelineTimes selectionTimes = new TimelineTimes(selectionStart,selectionEnd);

            TimelineData pDeleteTimelineData = m_pTimelineData;
            TrackCollection pDeleteTrackCollection;

            if (pDeleteTimelineData != null)
                pDeleteTrackCollection = pDeleteTimelineData.TrackList;
            else
                pDeleteTrackCollection = null;

            if (pDeleteTrackCollection != null)
            {
                TimelineData pDeleteTimelineDataTwo = m_pTimelineData;
               
                TrackCollection pDeleteTrackCollectionTwo;
                if (pDeleteTimelineDataTwo != null)
                    pDeleteTrackCollectionTwo = pDeleteTimelineDataTwo.TrackList;
                else
                    pDeleteTrackCollectionTwo = null;

                pDeleteTrackCollectionTwo.Delete(selectionTimes);
            }


            TimelineData pDeleteTimelineDataTwo2 = m_pTimelineData;
            HighlightCollection pDeleteHighlightCollection;

            if (pDeleteTimelineDataTwo2 != null)
                pDeleteHighlightCollection = pDeleteTimelineDataTwo2.HighlightList;
            else
                pDeleteHighlightCollection = null;
            
            if (pDeleteHighlightCollection != null)
            {
                HighlightInformation pHighLightInformation = new HighlightInformation();
                pHighLightInformation.TimelineDuration = duration;
                pHighLightInformation.TimelineSelectionTimes = selectionTimes;

                TimelineData pDeleteTimelineDataThree = m_pTimelineData;
                HighlightCollection pDeleteHighlightsList;
         
                if (pDeleteTimelineDataThree != null)
                    pDeleteHighlightsList = pDeleteTimelineDataThree.HighlightList;
                else
                    pDeleteHighlightsList = null;

                pDeleteHighlightsList.Delete(pHighLightInformation);
            }

            TimelineData pDeleteTimelineDataFour = m_pTimelineData;
            VolumeEnvelope pVolumeEnvelope;

            if (pDeleteTimelineDataFour != null)
                pVolumeEnvelope = pDeleteTimelineDataFour.VolumeList;
            else
                pVolumeEnvelope = null;
            
            if (pVolumeEnvelope != null)
            {
                TimelineData pDeleteTimelineDataFive = m_pTimelineData;
                VolumeEnvelope pVolumeEnvelopeTwo;

                if (pDeleteTimelineDataFive != null)
                    pVolumeEnvelopeTwo = pDeleteTimelineDataFive.VolumeList;
                else
                    pVolumeEnvelopeTwo = null;

                pVolumeEnvelopeTwo.Delete(selectionTimes, duration);
            }

            return selectionStart;
        }
        
        /// <summary>
        /// Keeps only the selection and discards everything outside it. It works in the same order
        /// as Delete and uses the same pre-edit duration. Copy and Cut rely on this to extract a
        /// range from a separate Timeline.
        /// </summary>
        public void Trim(long selectionStart, long selectionEnd)
        {
            TimelineData pTrimDataOne = m_pTimelineData;
       
            TrackCollection pTrimTrackCollection;
            if (pTrimDataOne != null)
                pTrimTrackCollection = pTrimDataOne.TrackList;
            else
                pTrimTrackCollection = null;

            // Captured before the track trim, for the same reason as in Delete: the volume
            // envelope is trimmed against the original length.
            long duration ;

            if (pTrimTrackCollection != null)
                duration = pTrimTrackCollection.Duration;
            else
                duration = 0;

            TimelineTimes selectionTimes = new TimelineTimes(selectionStart, selectionEnd);

            TimelineData pTrimDataTwo = m_pTimelineData;
            
            TrackCollection pTrimTrackCollectionTwo;
            if (pTrimDataTwo != null)
                pTrimTrackCollectionTwo = pTrimDataTwo.TrackList;
            else
                pTrimTrackCollectionTwo = null;

            if (pTrimTrackCollectionTwo != null)
            {
                TimelineData pTrimDataThree = m_pTimelineData;
                
                TrackCollection pTrimTrackCollectionThree;
                if (pTrimDataThree != null)
                    pTrimTrackCollectionThree = pTrimDataThree.TrackList;
                else
                    pTrimTrackCollectionThree = null;

                pTrimTrackCollectionThree.Trim(selectionTimes);
            }

            TimelineData pTrimDataFour = m_pTimelineData;

            HighlightCollection pTrimHighlightCollection;
            if (pTrimDataFour != null)
                pTrimHighlightCollection = pTrimDataFour.HighlightList;
            else
                pTrimHighlightCollection = null;

            if (pTrimHighlightCollection != null)
            {
                TimelineData pTrimDataFive = m_pTimelineData;
                
                HighlightCollection pTrimHighlightCollectionTwo;
                if (pTrimDataFive != null)
                    pTrimHighlightCollectionTwo = pTrimDataFive.HighlightList;
                else
                    pTrimHighlightCollectionTwo = null;

                pTrimHighlightCollectionTwo.Trim(selectionTimes);
            }


            TimelineData pTrimDataSix = m_pTimelineData;
            VolumeEnvelope pTrimVolumeEnvelope;

            if (pTrimDataSix != null)
                pTrimVolumeEnvelope = pTrimDataSix.VolumeList;
            else
                pTrimVolumeEnvelope = null;
            
            if (pTrimVolumeEnvelope != null)
            {
                TimelineData pTrimDataSeven = m_pTimelineData;
                VolumeEnvelope pTrimVolumeEnvelopeTwo;

                if (pTrimDataSeven != null)
                    pTrimVolumeEnvelopeTwo = pTrimDataSeven.VolumeList;
                else
                    pTrimVolumeEnvelopeTwo = null;

                pTrimVolumeEnvelopeTwo.Trim(selectionTimes, duration);
            }

        }


        /// <summary>
        /// Builds a separate Timeline around a TimelineData made from the current one, trims it to
        /// the selection and returns its data, leaving this timeline's data in place. The selection
        /// must end after it starts and must not end at 0. Copy(1000, 5000) returns the 1000..5000
        /// range, while Copy(5000, 5000) or Copy(0, 0) returns null. CanCopy applies the same test.
        /// </summary>
        public TimelineData Copy(long selectionStart, long selectionEnd)
        {
            if (selectionEnd != 0 && selectionEnd > selectionStart)
            {
                Timeline pCopyTimeline = new Timeline(this.m_progressBarHandle,
                                                new TimelineData(m_pTimelineData));

                pCopyTimeline.Trim(selectionStart, selectionEnd);

                return pCopyTimeline.m_pTimelineData;
            }

            return null;
        }

        /// <summary>
        /// Extracts the selection like Copy, then deletes it from this timeline and writes
        /// selectionStart back through pSelection. The new TimelineData is built before Delete
        /// runs, so it still holds the selected range.
        /// </summary>
        public TimelineData Cut(ref long pSelection, long selectionEnd)
        {
            if (selectionEnd != 0 && selectionEnd > pSelection)
            {
                Timeline pCutTimeline = new Timeline(m_progressBarHandle,
                                                new TimelineData(m_pTimelineData));

                pCutTimeline.Trim(pSelection, selectionEnd);

                pSelection = this.Delete(pSelection, selectionEnd);

                return pCutTimeline.m_pTimelineData;
            }

            return null;
        }

        /// <summary>
        /// Overload for callers that do not need the updated position; the ref write only reaches
        /// the local parameter.
        /// </summary>
        public TimelineData Cut(long selectionStart, long selectionEnd)
        {
            return Cut(ref selectionStart, selectionEnd);
        }

        /// <summary>
        /// Inserts previously copied or cut data at the selection through AddTracks, with
        /// durationAfter added to the inserted span. A reversed selection is collapsed to its start
        /// first. Returns selectionStart, or 0 when there is nothing to paste.
        /// </summary>
        public long Paste(TimelineData pTimelineData, long durationAfter,
                            long selectionStart, long selectionEnd)
        {

            if (pTimelineData != null)
            {
                if (selectionEnd < selectionStart)
                    selectionEnd = selectionStart;

                AddTracks(pTimelineData, durationAfter,
                    selectionStart, selectionEnd);

                return selectionStart;
            }

            return 0;
        }


        /// <summary>
        /// Asks the track collection whether the selection can be removed; highlights and volume
        /// points are not consulted.
        /// </summary>
        public bool CanDelete(long selectionStart, long selectionEnd)
        {
            TimelineTimes stimes = new TimelineTimes(selectionStart,selectionEnd);

            TimelineData pCanDataOne = m_pTimelineData;
            TrackCollection pCanTrackCollection;

            if (pCanDataOne != null)
                pCanTrackCollection = pCanDataOne.TrackList;
            else
                pCanTrackCollection = null;

            return pCanTrackCollection.CanDelete(stimes);
        }

        /// <summary>
        /// Applies change to the volume inside the selection, or mutes it when bMute is set. Only
        /// the envelope is edited; tracks and highlights stay as they are.
        /// </summary>
        public void AlterSelectionVolume(long selectionStart, long selectionEnd,
                                                int change, bool bMute)
        {
            TimelineTimes stimes = new TimelineTimes(selectionStart,selectionEnd);

            TimelineData pAlterDataOne = m_pTimelineData;
            VolumeEnvelope pAlterVolumeEnvelope;

            if (pAlterDataOne != null)
                pAlterVolumeEnvelope = pAlterDataOne.VolumeList;
            else
                pAlterVolumeEnvelope = null;

            pAlterVolumeEnvelope.AlterVolumeSelection(stimes, change, bMute);

        }

        /// <summary>
        /// Total length of the track list, or 0 when there is no data or no track list.
        /// </summary>
        public long GetTracksDuration()
        {
            TimelineData pDurationDataOne = m_pTimelineData;
            TrackCollection pDurationTrackCollection ;

            if (pDurationDataOne != null)
                pDurationTrackCollection = pDurationDataOne.TrackList;
            else
                pDurationTrackCollection = null;

            if (pDurationTrackCollection != null)
                return pDurationTrackCollection.Duration;

            return 0;
        }
        #endregion Methods

        #region Properties

        /// <summary>
        /// Read by the instance TrackSourceFromFilePath when it creates a new source. Changing it
        /// has no effect on sources already in the cache.
        /// </summary>
        public bool GetSamples
        {
            get { return m_getSamples; }
            set { m_getSamples = value; }
        }
        
        /// <summary>
        /// Collects waveform values from every track into a new buffer and stores it on the current
        /// data in place of the previous buffer. Nothing happens when there is no track list.
        /// </summary>
        public void GetWaveformValues()
        {
            TimelineData pWaveFormDataOne = m_pTimelineData;
            TrackCollection pWaveFormTrackCollection;

            if (pWaveFormDataOne != null)
                pWaveFormTrackCollection = pWaveFormDataOne.TrackList;
            else
                pWaveFormTrackCollection = null;

            if ( pWaveFormTrackCollection != null)
            {
                List<WaveformData> pWaveformBuffer = new List<WaveformData>();

                pWaveFormTrackCollection.GetWaveformValues(pWaveformBuffer);

                TimelineData pWaveFormDataTwo = m_pTimelineData;

                if (pWaveFormDataTwo != null)
                    pWaveFormDataTwo.SetWaveformBuffer(pWaveformBuffer);
            
            }
        }

        public IntPtr ProgressBarHandle
        {
            get { return m_progressBarHandle; }
            set { m_progressBarHandle = value; }
        }

        /// <summary>
        /// Creates the watch list on first use. Watches are appended in call order, and duplicate
        /// IDs are not checked.
        /// </summary>
        public void CreateWatch(long userSetID, bool bInitialState)
        {
            if (m_pWatchList == null)
                m_pWatchList = new List<Watch>();

            m_pWatchList.Add(new Watch(userSetID, bInitialState));
        }

      
        /// <summary>
        /// Adopts the given data as the current timeline. If the data has both a non-empty
        /// highlight list and a track list, its highlights are first adjusted against its own track
        /// duration. A null argument is ignored, and the current data stays in place.
        /// </summary>
        public void SetTimelineData(TimelineData pTimelineData)
        {
            if (pTimelineData != null)
            {
                if ((pTimelineData.HighlightList != null) &&
                    (pTimelineData.HighlightList.Highlights.Count>0) &&
                    (pTimelineData.TrackList != null))
                {
                    pTimelineData.HighlightList.CheckAdjustHighlightTimings(pTimelineData.TrackList.Duration);
                }

                m_pTimelineData = pTimelineData;
            }
        }


        /// <summary>
        /// Returns the stored object itself, so changes made through it affect this timeline.
        /// CopyTimelineData builds a new TimelineData from it instead.
        /// </summary>
        public TimelineData GetTimelineData()
        {
            return m_pTimelineData;
        }

        /// <summary>
        /// Returns a clone of the track list, or null when there is none.
        /// </summary>
        public TrackCollection CopyTrackList()
        {
            TimelineData pTrackCollectionTimeline = m_pTimelineData;
            TrackCollection pTrackCollectionTrackList;

            if (pTrackCollectionTimeline != null)
                pTrackCollectionTrackList = pTrackCollectionTimeline.TrackList;
            else
                pTrackCollectionTrackList = null;

            if (pTrackCollectionTrackList != null)
                return pTrackCollectionTrackList.Clone();

            return null;
        }

        /// <summary>
        /// Sets the envelope's edited flag to bEdited; does nothing when there is no data or no
        /// envelope.
        /// </summary>
        public void VolumePointsEdited(bool bEdited)
        {
            TimelineData pVolumePointListOne = m_pTimelineData;
            VolumeEnvelope pVolumePointListVolumeList;

            if (pVolumePointListOne != null)
                pVolumePointListVolumeList = pVolumePointListOne.VolumeList;
            else
                pVolumePointListVolumeList = null;
            
            if (pVolumePointListVolumeList != null)
            {
                TimelineData pVolumePointListOneTwo = m_pTimelineData;

                VolumeEnvelope pVolumePointListVolumeListTwo;
                if (pVolumePointListOneTwo != null)
                    pVolumePointListVolumeListTwo = pVolumePointListOneTwo.VolumeList;
                else
                    pVolumePointListVolumeListTwo = null;

                
                pVolumePointListVolumeListTwo.VolumeEdited = bEdited;
            }
        }

        /// <summary>
        /// Sets the envelope's edited flag to true whatever its current value; does nothing when
        /// there is no data or no envelope.
        /// </summary>
        public void VolumeIgnoreEditedFlag()
        {
            TimelineData pVolumeIgnoreEditedOneFlag = m_pTimelineData;
            VolumeEnvelope pVolumeIgnoreEditedOneList;

            if (pVolumeIgnoreEditedOneFlag != null)
                pVolumeIgnoreEditedOneList = pVolumeIgnoreEditedOneFlag.VolumeList;
            else
                pVolumeIgnoreEditedOneList = null;

            if (pVolumeIgnoreEditedOneList != null)
            {

                TimelineData pVolumeIgnoreEditedFlagTwo = m_pTimelineData;
                VolumeEnvelope pVolumeIgnoreEditedListTwo;

                if (pVolumeIgnoreEditedFlagTwo != null)
                    pVolumeIgnoreEditedListTwo = pVolumeIgnoreEditedFlagTwo.VolumeList;
                else
                    pVolumeIgnoreEditedListTwo = null;

                pVolumeIgnoreEditedListTwo.VolumeEdited = true;
            }
        }


        /// <summary>
        /// The setter replaces the envelope's points with the given list and ignores null. The
        /// getter returns the envelope's points, or null when there is no data or no envelope.
        /// </summary>
        public List<VolumeTime> VolumeTimes
        {
            set
            {
                if (value != null)
                {
                    TimelineData pVolumeIgnoreEditedFlagTwo = m_pTimelineData;
                    VolumeEnvelope pVolumeIgnoreEditedListTwo;

                    if (pVolumeIgnoreEditedFlagTwo != null)
                        pVolumeIgnoreEditedListTwo = pVolumeIgnoreEditedFlagTwo.VolumeList;
                    else
                        pVolumeIgnoreEditedListTwo = null;

                    pVolumeIgnoreEditedListTwo.SetVolumeTimes(value);
                }
            }
            get
            {
                TimelineData pVolumeTimesDataOne = m_pTimelineData;
                VolumeEnvelope pVolumeTimesVolumeList;

                if (pVolumeTimesDataOne != null)
                    pVolumeTimesVolumeList = pVolumeTimesDataOne.VolumeList;
                else
                    pVolumeTimesVolumeList = null;


                if (pVolumeTimesVolumeList != null)
                {

                    TimelineData pVolumeTimesDataTwo = m_pTimelineData;
                    VolumeEnvelope pVolumeTimesList;

                    if (pVolumeTimesDataTwo != null)
                        pVolumeTimesList = pVolumeTimesDataTwo.VolumeList;
                    else
                        pVolumeTimesList = null;

                    return pVolumeTimesList.GetVolumeTimes();
                }

                return null;
            }
        }

        /// <summary>
        /// Asks the envelope for its DES volume list sized to the current track duration, which is
        /// 0 when there is no track list. Returns null when there is no envelope.
        /// </summary>
        public List<VolumeTime> GetVolumeListForDES(bool bForExport)
        {
            TimelineData pVolumeListDataOne = m_pTimelineData;
                 
            VolumeEnvelope pVolumeListVolumeList;
            if (pVolumeListDataOne != null)
                pVolumeListVolumeList = pVolumeListDataOne.VolumeList;
            else
                pVolumeListVolumeList = null;

            if (pVolumeListVolumeList != null)
            {
                TimelineData pVolumeListDataTwo = m_pTimelineData;

                TrackCollection pVolumeListTrackAmount;
                if ( pVolumeListDataTwo != null) 
                    pVolumeListTrackAmount = pVolumeListDataTwo.TrackList;
                else
                    pVolumeListTrackAmount = null;

                long length ;
                if ( pVolumeListTrackAmount != null)
                    length = pVolumeListTrackAmount.Duration;
                else
                    length = 0;
            
                return pVolumeListVolumeList.GetVolumeListForDES(length);
            }

            return null;
        }

        public List<VolumeTime> GetVolumeListForDES()
         {
            return GetVolumeListForDES(false);
         }

        /// <summary>
        /// Clones the given collection and returns null for null; it never reads this timeline's
        /// own highlights.
        /// </summary>
        public HighlightCollection CopyHighlights(HighlightCollection pSource)
        {
            if (pSource != null)
                return pSource.Clone();

            return null;
        }

        /// <summary>
        /// 0 when there is no data or no track list; otherwise the count comes from the data.
        /// </summary>
        public int TrackCount
        {
            get
            {
                TimelineData pTrackCount = m_pTimelineData;

                if ((pTrackCount != null)&&(pTrackCount.TrackList != null))
                    return pTrackCount.GetTrackCount();                
         

                return 0;
            }
        }

        /// <summary>
        /// Exposes the envelope of the current data itself; AddTracks and CombineTimelines write to
        /// it through this property.
        /// </summary>
        public VolumeEnvelope VolumeList
        {
            get 
            {
                TimelineData pVolumeListTimeline = m_pTimelineData;
                if (pVolumeListTimeline != null)
                    return pVolumeListTimeline.VolumeList; 
                else
                    return null;
            }
        }

        public bool VolumeEdited
        {
            get 
            {
                TimelineData pVolumeEditedData = m_pTimelineData;
                if (pVolumeEditedData != null)
                    return pVolumeEditedData.VolumeEdited;
               
                return false;           
            }
            set 
            {
                TimelineData pVolumeEditedDataTwo = m_pTimelineData;
                if (pVolumeEditedDataTwo != null)
                    pVolumeEditedDataTwo.VolumeEdited = value;
 
            }
        }

        public bool VolumeEditedForExport
        {
            get
            {
                TimelineData pVolumeEditedDataOne = m_pTimelineData;

                if (pVolumeEditedDataOne != null)
                    return pVolumeEditedDataOne.VolumeEditedForExport;

                return false;
            }
        }

        /// <summary>
        /// Falls back to 100 when there is no data, and the setter does nothing in that case.
        /// </summary>
        public int MasterVolume
        {
            get 
            {
                TimelineData pMasterVolumeData = m_pTimelineData;
             
                if (pMasterVolumeData != null)
                    return pMasterVolumeData.MasterVolume;
             
                return 100; 
            }
            set 
            {
                TimelineData pMasterVolumeDataTwo = m_pTimelineData;
                if (pMasterVolumeDataTwo != null)
                    pMasterVolumeDataTwo.MasterVolume = value;
             
            }
        }

        /// <summary>
        /// -1 when there is no data, and assignments are ignored in that case.
        /// </summary>
        public int HighlightDefaultColourIndex
        {
            get 
            {
                TimelineData pHighlightDefaultColourData = m_pTimelineData;
                if (pHighlightDefaultColourData != null)
                    return pHighlightDefaultColourData.HighlightDefaultColourIndex;        
           
                return -1;
            }
            set 
            {
                TimelineData pHighlightDefaultColourDataTwo = m_pTimelineData;
                if (pHighlightDefaultColourDataTwo != null)
                    pHighlightDefaultColourDataTwo.HighlightDefaultColourIndex = value;                 
            }
        }

        public List<Track> Tracks
        {
            get 
            {
                TimelineData pTrackTimeline = m_pTimelineData;
                if (pTrackTimeline != null)
                    return pTrackTimeline.Tracks;

                return null;
            }
        }

        public bool HasTracks
        {
            get 
            {
                TimelineData pHasTrackData = m_pTimelineData;
                if (pHasTrackData != null)
            		return pHasTrackData.HasTracks;

                return false;
            }
        }

        public bool PaintHighlights
        {
            get 
            {
                TimelineData pPaintHighlightsData = m_pTimelineData;
                if (pPaintHighlightsData != null)
            		return pPaintHighlightsData.ShowHighlights;
               
                return false;
            }
        }

        /// <summary>
        /// Gets/Sets whether the system should rebuild the waveform path
        /// </summary>
        public bool RebuildWaveformPath
        {
            // Defaults to true when there is no data; the setter does nothing then.
            get
            {
                TimelineData pRebuildTimelineData = m_pTimelineData;

                if (pRebuildTimelineData != null)
                    return pRebuildTimelineData.RebuildWaveformPath;

                return true;
            }
            set
            {
                TimelineData pRebuildTimelineDataTwo = m_pTimelineData;
                if (pRebuildTimelineDataTwo != null)
                    pRebuildTimelineDataTwo.RebuildWaveformPath = value;
            }

        
        }

        /// <summary>
        /// Gets/Sets whether new samples should be retrieved
        /// </summary>
        public bool GetNewSamples
        {
            set
            {
                TimelineData pTimelineSampleData = m_pTimelineData;
                if (pTimelineSampleData != null)
                    pTimelineSampleData.SetNewSamples(value);
            }
            // True when new samples were requested or no sample data exists yet, so a timeline
            // that has never loaded samples always reports that it needs them. Also true when
            // there is no data.
            get
            {
                TimelineData pTimelineSampleData = m_pTimelineData;

                if (pTimelineSampleData != null)
                    return ((pTimelineSampleData.GetNewSamples() == true) || 
                        (pTimelineSampleData.WaveformSampleData == null));

                return true;
            }
        }

        public HighlightCollection HighlightList
        {
			
			get 
            {
                TimelineData pHighlightData = m_pTimelineData;
                if (pHighlightData != null)
                    return pHighlightData.HighlightList;

                return null;
            }
            set 
            {
                TimelineData pHighlightDataTwo = m_pTimelineData;
                if (pHighlightDataTwo != null)
                    pHighlightDataTwo.HighlightList = value;
            }
        }

        public bool ShowHighlights
        {
            get 
            {
                TimelineData pShowHighlightsData = m_pTimelineData;
                if (pShowHighlightsData != null)
                    return pShowHighlightsData.ShowHighlights;

                return false;
            }
            set 
            {
                TimelineData pShowHighlightsDataTwo = m_pTimelineData;
                if (pShowHighlightsDataTwo != null)
                    pShowHighlightsDataTwo.ShowHighlights = value;                     
            }
        }

        public TrackCollection TrackList
        {
            get 
            {
                TimelineData pTrackListData = m_pTimelineData;
                if (pTrackListData != null)
                    return pTrackListData.TrackList;
           
                return null;
            }
            set 
            {
                TimelineData pTrackListDataTwo = m_pTimelineData;
                if (pTrackListDataTwo != null)
                    pTrackListDataTwo.TrackList = value;
                   
            }
        }

        /// <summary>
        /// 2 when there is no data, the same count AddTrack assumes when there is no existing
        /// timeline.
        /// </summary>
        public int NumberDefaultVolumePoints
        {
            get
            {
                TimelineData pNumberVolPointsData = m_pTimelineData;
                if (pNumberVolPointsData != null)
                    return pNumberVolPointsData.NumberDefaultVolumePoints;
            
                return 2;
            }
        }

        /// <summary>
        /// -1 when there is no data, and the setter is ignored in that case.
        /// </summary>
        public int ID
        {
            get 
             {

                TimelineData pDataID = m_pTimelineData;
                if (pDataID != null)
                    return  pDataID.ID;

                return -1;

            }
            set 
            {
                TimelineData pDataIDTwo = m_pTimelineData;
                if (pDataIDTwo != null)
                    pDataIDTwo.ID = (value);                
             
            }
        }

       

        /// <summary>
        /// Forwards to the current data and does nothing when there is none; the waveform members
        /// below work the same way.
        /// </summary>
        public void SetVolumeEnvelope(VolumeEnvelope value)
        {
            TimelineData pSetVolumeEnvelopeData = m_pTimelineData;
            if (pSetVolumeEnvelopeData != null)
                pSetVolumeEnvelopeData.SetVolumeEnvelope(value);
        }

        public void SetWaveformBuffer( List<WaveformData> pBuffer)
        {
            TimelineData pWaveformBufferData = m_pTimelineData;
            if (pWaveformBufferData != null)
                pWaveformBufferData.SetWaveformBuffer(pBuffer);
        }

        public List<WaveformData> WaveformBuffer
        {
            get 
            {
                TimelineData pWaveformBufferDataTwo = m_pTimelineData;
                if (pWaveformBufferDataTwo != null)
                    return pWaveformBufferDataTwo.WaveformBuffer;

                return null;
            }
        }

        public void ClearWaveformData()
        {
            TimelineData pClearWaveFromData = m_pTimelineData;
            if (pClearWaveFromData != null)
                pClearWaveFromData.ClearWaveformData();                          
        }

        public List<SampleData> WaveformSampleData
        {
            get 
            {
                TimelineData pWaveformSampleData = m_pTimelineData;
                if (pWaveformSampleData != null)
                    return pWaveformSampleData.WaveformSampleData;
                
                return null;
            }
            set 
            {
                TimelineData pWaveformSampleDataTwo = m_pTimelineData;
                if (pWaveformSampleDataTwo != null)
                    pWaveformSampleDataTwo.WaveformSampleData = value;
            }
        }

        #endregion Properties

        #region Implementation

        /// <summary>
        /// Walks the given tracks and replaces each track's Source with the cached source for its
        /// file path, creating and caching one when the path is new. Null tracks are skipped, and a
        /// null or empty list does nothing. An InvalidBitRateException while creating a source
        /// stops the walk, and tracks handled before it keep their new sources.
        /// </summary>
        private void MatchTracksToTrackSourceAndTimeline(List<Track> pTracks)
        {
            if (pTracks != null)
            {
                if (pTracks.Count > 0)
                {
                    IEnumerator ePlanes = pTracks.GetEnumerator();

                    while (ePlanes.MoveNext())
                    {
                        Track pPlane = (Track)ePlanes.Current;

                        if (pPlane != null)
                            pPlane.Source = this.TrackSourceFromFilePath(pPlane.GetFilePath());
                    }
                }
            }
        }

         /// <summary>
         /// Describes a whole file placed on the timeline. The media range runs from 0 to the
         /// file's duration, and the timeline range has the same length shifted by
         /// timelineStartTime. For a 9000-long file at start 2000, this gives TimelineStart 2000,
         /// TimelineStop 11000, MediaStart 0 and MediaStop 9000.
         /// </summary>
         private AudioInformation CreateAudioInformation(string pFilePath, 
                                                long timelineStartTime)
         {
             

            AudioInformation pAudioInformation = new AudioInformation();
              
            TrackSource pSource = (TrackSource)TrackSourceFromFilePath(pFilePath);   

            if (pSource != null)
               pAudioInformation.TrackSource = pSource; 
            else
                pAudioInformation.TrackSource = TrackSourceFromFilePath(pFilePath);

                long duration = pSource.MediaDuration;
     
                pAudioInformation.TimelineStart = timelineStartTime;
                pAudioInformation.TimelineStop = duration + timelineStartTime;

                pAudioInformation.MediaStart = 0;
                pAudioInformation.MediaStop = duration;
            

            return pAudioInformation;
        }

        /// <summary>
        /// Static form that fills the same ranges but gets the source through the shared cache with
        /// a zero progress handle and sample retrieval turned on. It needs no Timeline instance,
        /// which lets CreateTimelineData use it.
        /// </summary>
        public static AudioInformation CreateAudioInformation(string pFilePath,
                                                long timelineStartTime, IntPtr progressHandle)
        {
            AudioInformation pAudioInformation = new AudioInformation();

            TrackSource pSource = TrackSourceFromFilePath(pFilePath, IntPtr.Zero, true);

            if (pSource != null)
                pAudioInformation.TrackSource = pSource;
            else
                pAudioInformation.TrackSource = TrackSourceFromFilePath(pFilePath, IntPtr.Zero, true);

            long duration = pSource.MediaDuration;

            pAudioInformation.TimelineStart = timelineStartTime;
            pAudioInformation.TimelineStop = pAudioInformation.TimelineStart + duration;

            pAudioInformation.MediaStart = 0;
            pAudioInformation.MediaStop = duration;

            return pAudioInformation;
        }

        /// <summary>
        /// Converts the file to the internal format first and returns null when the conversion
        /// gives no path. Otherwise it builds a one-track TimelineData with a highlight spanning
        /// the whole track in the default colour. The data is also marked as needing new samples
        /// and a rebuilt waveform path, so the first display loads both.
        /// </summary>
        public static TimelineData CreateTimelineData(string pFilePath, IntPtr progressHandle, FileType internalFileType)
        {
            TimelineData pTimelineData = null; 

            pFilePath = Waveform.ConvertToInternalFormat(pFilePath, progressHandle, internalFileType);

            if (pFilePath != null)
            {
                pTimelineData = new TimelineData();
                
                Track pTrack = new Track(CreateAudioInformation(pFilePath, 0, progressHandle), progressHandle);

                List<Track> pTrackList = new List<Track>();
                pTrackList.Add(pTrack);

                long trackDuration = pTrack.TimelineDuration;

                TrackCollection pTrackCollection = new TrackCollection();
                pTrackCollection.Tracks = pTrackList;

                pTimelineData.TrackList = pTrackCollection;

                if (pTimelineData.HighlightList == null)
                {
                    pTimelineData.HighlightList = new HighlightCollection();

                    List<Highlight> pHighlight = new List<Highlight>();
                    pHighlight.Add(new Highlight(0, trackDuration, pTimelineData.HighlightList.DefaultColourIndex));
                    pTimelineData.HighlightList.Highlights = pHighlight;
                }

                if (pTimelineData.VolumeList != null)
                {
                    long duration = pTimelineData.Duration;
                    pTimelineData.VolumeList.CreateDefaultVolumePoints(2, duration, 100.0f);
                }

                pTimelineData.SetNewSamples(true);

                pTimelineData.RebuildWaveformPath = true;
            }

            return pTimelineData;

        }


        /// <summary>
        /// Returns a new TimelineData constructed from the current data.
        /// </summary>
        public TimelineData CopyTimelineData()
        {
            return new TimelineData(m_pTimelineData);   
        }

        public static TimelineData CopyTimelineData(TimelineData pTimelineData)
        {
            return new TimelineData(pTimelineData);
        }

        /// <summary>
        /// Determines whether a track list can be internally converted to a requested format
        /// </summary>
        /// <param name="requiredFormat"> The requested conversion type</param>
        /// <returns>The format required to meet the request, null otherwise</returns>
        public static string ConversionRequired(TrackCollection pTrackList, FileType requiredFormat)
        {
            // Defers to TrackCollection.ConversionRequired for the list's tracks; a null list
            // gives null.
            if (pTrackList != null)
                return TrackCollection.ConversionRequired(pTrackList.Tracks, requiredFormat);
            
            return null;
        }

        /// <summary>
        /// Same check, starting from a whole TimelineData; null data or a missing track list gives
        /// null.
        /// </summary>
        public static string ConversionRequired(TimelineData pTimelineData, FileType requiredFormat)
        {
            if (pTimelineData != null)
            {
                TrackCollection pTrackList = pTimelineData.TrackList;

                if (pTrackList != null)
                    return TrackCollection.ConversionRequired(pTrackList.Tracks, requiredFormat);
            }

            return null;
        }

        /// <summary>
        /// A selection can be copied only when it ends after it starts and does not end at 0. So
        /// 1000..5000 gives true, while 5000..5000 and 0..0 give false.
        /// </summary>
        public static bool CanCopy(long selectionStart, long selectionEnd)
        {
            if (selectionEnd != 0 && selectionEnd > selectionStart)
                return true;

            return false;
        }

        /// <summary>
        /// Always returns false, whatever the path.
        /// </summary>
        public static bool FileInUse(string pFilePath)
        {
            return false;
        }

            
        /// <summary>
        /// Returns the cached source for pFilePath, creating and caching one on first use with this
        /// timeline's progress handle and GetSamples setting. Keys are compared the way Hashtable
        /// compares strings, case-sensitively, so paths that differ only in case get separate
        /// sources. A null path gives null.
        /// </summary>
        private TrackSource TrackSourceFromFilePath(string pFilePath)
        {
            TrackSource pSource = null;

            InvalidBitRateException exc = null;

            if (pFilePath != null)
            {
                if (m_TrackSourceTable != null)
                {
                    pSource = (TrackSource)m_TrackSourceTable[pFilePath];

                    if (pSource == null)
                    {
                        try
                        {
                            // The source is added only after its constructor succeeds. A file that
                            // throws InvalidBitRateException therefore leaves nothing in the cache
                            // and is tried again on the next lookup, and the exception reaches the
                            // caller.
                            pSource = new TrackSource(pFilePath, m_progressBarHandle, m_getSamples);
                            m_TrackSourceTable.Add(pFilePath, pSource);
                        }
                        catch (InvalidBitRateException e)
                        {
                            exc = e;
                            throw exc;
                        }
                    }


                    return pSource;
                }

            }

            return null;

        }

      
        /// <summary>
        /// Returns a clone of the envelope, or null for null.
        /// </summary>
        public static VolumeEnvelope CopyVolumeEnvelope(VolumeEnvelope source)
        {
            if (source != null)
                return source.Clone();

            return null;
        }

        /// <summary>
        /// Clones each path into a new list sized to the source. A null source gives null, and an
        /// empty source gives an empty list.
        /// </summary>
        public static List<HighlightPath> CopyHighlightPaths(List<HighlightPath> source)
        {
            List<HighlightPath> pClone = null;

            if (source != null)
            {
                pClone = new List<HighlightPath>(source.Count);

                IEnumerator hi = source.GetEnumerator();

                while (hi.MoveNext())
                {
                    HighlightPath pSource = (HighlightPath)hi.Current;
                    pClone.Add(pSource.Clone());
                }
            }

            return pClone;
        }

        /// <summary>
        /// Static twin of the lookup above that takes the progress handle and sample flag as
        /// arguments instead of reading instance fields. It uses the same static table, so a source
        /// created here is returned to instance lookups for the same path, and the other way round.
        /// </summary>
        private static TrackSource TrackSourceFromFilePath(string pFilePath, IntPtr progressHandle, bool getSamples)
        {
            TrackSource pSource = null;

            InvalidBitRateException exc = null;

            if (pFilePath != null)
            {
                if (m_TrackSourceTable != null)
                {
                    pSource = (TrackSource)m_TrackSourceTable[pFilePath];

                    if (pSource == null)
                    {
                        try
                        {
                            pSource = new TrackSource(pFilePath, progressHandle, getSamples);
                            m_TrackSourceTable.Add(pFilePath, pSource);
                        }
                        catch (InvalidBitRateException e)
                        {
                            exc = e;
                            throw exc;
                        }
                    }


                    return pSource;
                }

            }

            return null;

        }

        /// <summary>
        /// Calls GC.SuppressFinalize on this instance, so the runtime does not run a finalizer for
        /// it.
        /// </summary>
        public void ps()
        {
            GC.SuppressFinalize(this);
        }

        #endregion Implementation

        #region Data

        /// <summary>
        /// Static cache of TrackSource keyed by file path, shared by every Timeline in the process;
        /// Clear(false) empties it for all of them.
        /// </summary>
        static private Hashtable m_TrackSourceTable = new Hashtable();

    private long m_timelineDuration;
	
	/// <summary>
	/// The only constructor sets this to true, so the initializer's false is overwritten at
	/// construction; after that it changes only through GetSamples or Init.
	/// </summary>
	private bool m_getSamples = false;
	
    /// <summary>
    /// Holds the tracks, highlights, volume points and waveform state of this timeline. It may be
    /// null, in which case most members return defaults or do nothing.
    /// </summary>
    private TimelineData m_pTimelineData;
    /// <summary>
    /// Not serialized, so after deserialization the handle is IntPtr.Zero until ProgressBarHandle
    /// is set again.
    /// </summary>
    [NonSerialized]
    IntPtr m_progressBarHandle;
                
    [NonSerialized]
   IntPtr m_wndProcHandle;

    /// <summary>
    /// Null until CreateWatch first runs; the constructor and Init reset it to null.
    /// </summary>
    private List<Watch> m_pWatchList;

    #endregion
    }
    
    
}
