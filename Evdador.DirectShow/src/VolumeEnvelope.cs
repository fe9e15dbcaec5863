/*
 * Holds a track's volume envelope as a list of VolumeTime points in rising time order and edits it
 * in place: flat default curves, pastes of other envelopes into a selection, trims, and end-to-end
 * joins. Volumes are percentages where 100 is the unchanged level, and GetVolumeAtTime
 * interpolates linearly between points. Two flags steer pasting: Add only merges once the envelope
 * is marked edited with its first add done, or when ForceAddVolumes asks for a one-shot
 * replacement. GetVolumeListForDES turns the points into renderer keyframes shifted by a timeline
 * start, scaled by the master volume and padded back to full level when the curve ends early.
 */
using System;
using System.Collections.Generic;

namespace Evdador.DirectShow
{
    [Serializable]
    public partial class VolumeEnvelope
    {
        #region Member Variables
        /// <summary>
        /// The live point list; GetVolumeTimeList, GetVolumeTimes and SetVolumeTimes hand out or
        /// adopt this very list, so edits made outside change the envelope.
        /// </summary>
        private List<VolumeTime> m_pVolumeTimeList;
        /// <summary>
        /// Filled by BuildVolumeSelectionList and read by Trim to decide which points survive;
        /// Clear empties it.
        /// </summary>
        private List<VolumeTime> m_pVolumeTimeSelectionList;
        /// <summary>
        /// With m_bFirstVolumesAdd this gates pasting: Add merges only when this is true and the
        /// first add is done, unless a forced paste is pending.
        /// </summary>
        private bool m_bEdited;
        /// <summary>
        /// True until the envelope first gets points; CreateDefaultVolumePoints, Add,
        /// CombineEnvelopes and the VolumeEdited setter clear it, and Clear sets it again.
        /// </summary>
        private bool m_bFirstVolumesAdd;
        /// <summary>
        /// One-shot request making the next Add replace all points with the pasted ones; Add resets
        /// it after use.
        /// </summary>
        private bool m_bForceVolumePaste;
        /// <summary>
        /// Percentage applied by GetVolumeListForDES, where 100 leaves volumes unchanged.
        /// </summary>
        private int m_MasterVolume;
        int m_NumberDefaultVolumePoints;
        #endregion
        #region Constructor and Destructor
        /// <summary>
        /// Starts empty, unedited, with the first add pending and master volume at 100.
        /// </summary>
        public VolumeEnvelope()
        {
            m_pVolumeTimeList = new List<VolumeTime>();
            m_pVolumeTimeSelectionList = new List<VolumeTime>();
            m_bEdited = false;
            m_bFirstVolumesAdd = true;
            m_bForceVolumePaste = false;
            m_MasterVolume = 100;
            m_NumberDefaultVolumePoints = 0;
        }

        /// <summary>
        /// Turns project volume data, whose Time is a percentage of the timeline, into points at
        /// absolute times: Time / 100 times timelineDuration, rounded. With timelineDuration 1000,
        /// Time 25 gives 250; times are then kept non-decreasing and capped, so a following Time of
        /// 20 (200) is raised to 250 and a Time of 120 (1200) cut to 1000. Null entries are
        /// skipped; a null list returns null.
        /// </summary>
        public static List<VolumeTime> ConvertVolumeDataListToVolumeList(List<VolumeData> volDataList, long timelineDuration)
        {
            if (volDataList != null)
            {
                // get the list of volume data from the project file
                // convert that into a list of VolumeTimes
                List<VolumeTime> packetizedVolumeTimeList = new List<VolumeTime>(volDataList.Count);
                long numPackets = 0;
                decimal decDuration = timelineDuration;
                foreach (VolumeData volData in volDataList)
                {
                    if (volData != null)
                    {
                        // ok, to add this volData we need to convert the percentage
                        // of the timeline to packetized values

                        // compute the time as a fraction of the timeline
                        decimal packetTime = (decimal)(float)(volData.Time / 100.0);
                        decimal packetAdjusted = packetTime * decDuration;
                        long packets = (long)Math.Round(packetAdjusted);

                        // now some jokers may have created bizarre project volume
                        // settings -- make sure that nothing strange has occurred
                        if (packets < numPackets)
                        {
                            packets = numPackets;
                        }
                        if (packets > timelineDuration)
                        {
                            packets = timelineDuration;
                        }
                        numPackets = packets;

                        // now create the volume time with the packetized time value
                        VolumeTime volTime = new VolumeTime(volData.Volume, packets, false);
                        packetizedVolumeTimeList.Add(volTime);
                    }
                }
                return packetizedVolumeTimeList;
            }
            return null;
        }
        #endregion
        #region Volume Envelope Methods
        /// <summary>
        /// Returns points, selection list, edit flags and master volume to their constructed state;
        /// a pending ForceAddVolumes request is left as it is.
        /// </summary>
        public void Clear()
        {
            List<VolumeTime> pTimes = m_pVolumeTimeList;
            if (pTimes != null)
            {
                pTimes.Clear();
            }
            List<VolumeTime> pTimesSelection = m_pVolumeTimeSelectionList;
            if (pTimesSelection != null)
            {
                pTimesSelection.Clear();
            }

            m_bEdited = false;
            m_bFirstVolumesAdd = true;
            m_MasterVolume = 100;
        }
        public List<VolumeTime> GetVolumeTimeList()
        {
            return m_pVolumeTimeList;
        }
        /// <summary>
        /// Interpolated volume on the stored envelope; 100 when there are no points.
        /// </summary>
        public double VolumeAtTime(long time)
        {
            return GetVolumeAtTime(time, m_pVolumeTimeList);
        }
        /// <summary>
        /// Replaces the envelope with numberPoints points at defaultVolume spread evenly from 0 to
        /// duration, raising fewer than 2 points to 2. The spacing is duration over the number of
        /// gaps, rounded, and the last point sits exactly at duration, so rounding error lands in
        /// the final gap: 4 points over 1000 give spacing 333 and times 0, 333, 666, 1000. The
        /// envelope ends unedited with the first add done.
        /// </summary>
        public void CreateDefaultVolumePoints(int numberPoints, long duration, float defaultVolume)
        {
            m_bFirstVolumesAdd = true;
            m_bEdited = false;

            if (numberPoints < 2)
            {
                numberPoints = 2;
            }

            // need at least 2 points
            if (m_pVolumeTimeList == null)
            {
                m_pVolumeTimeList = new List<VolumeTime>();
            }
            else
            {
                m_pVolumeTimeList.Clear();
            }

            m_pVolumeTimeList.Add(new VolumeTime(defaultVolume, 0));

            numberPoints = numberPoints - 1;

            long defaultTime = (long)Math.Round((double)(float)duration / (float)numberPoints);
            long currentTime = defaultTime;
            if (numberPoints > 1)
            {
                for (uint i = (uint)(numberPoints - 1); i > 0; i--)
                {
                    m_pVolumeTimeList.Add(new VolumeTime(defaultVolume, currentTime));
                    currentTime = currentTime + defaultTime;
                }
            }
            m_pVolumeTimeList.Add(new VolumeTime(defaultVolume, duration));

            m_bFirstVolumesAdd = false;
        }
        public void CreateDefaultVolumePoints(int numberPoints, long duration)
        {
            CreateDefaultVolumePoints(numberPoints, duration, 100.00F);
        }
        /// <summary>
        /// Pastes pInfo's points at its selection start and pushes later points down by the pasted
        /// tracks' duration. Nothing happens unless pInfo has points and either ForceAddVolumes is
        /// set, which first empties the envelope, or the envelope is edited with its first add
        /// done.
        /// </summary>
        public void Add(VolumeInformation pInfo)
        {
            if ((m_bForceVolumePaste && pInfo != null && pInfo.Volumes != null && pInfo.Volumes.Count > 0)
                || (!m_bFirstVolumesAdd && m_bEdited && pInfo != null && pInfo.Volumes != null && pInfo.Volumes.Count > 0))
            {
                if (m_bForceVolumePaste)
                {
                    m_pVolumeTimeList.Clear();
                    m_bForceVolumePaste = false;
                }

                // assuming we already have a volume list loaded, then insert a copy of the new volume list
                // at the timeline time specified in the paste command. we'll have to move the existing
                // volume points down in time to accomodate the new ones. Also, we'll have to possibly delete
                // some of the existing volume points if the insert is overlapping a lot of the existing ones

                // ok, time to travel. I mean, adjust the VolumeData times from volumetime-relative time seconds,
                // to timeline-relative time seconds.
                List<VolumeTime> insertVolumeListTimelineRelativeAndExact = AdjustVolumeDataForTimeline(pInfo);

                List<VolumeTime> pList = m_pVolumeTimeList;
                VolumeTime pFirstInsertTime = insertVolumeListTimelineRelativeAndExact[0];
                VolumeTime pLastInsertTime = insertVolumeListTimelineRelativeAndExact[insertVolumeListTimelineRelativeAndExact.Count - 1];
                double startVolume = pFirstInsertTime.Volume;
                double endVolume = pLastInsertTime.Volume;

                // On an empty envelope the edge volumes equal the pasted ends, so no edge points
                // are added below.
                if (pList.Count > 0)
                {
                    // we have volume information, so query existing list boundaries for in and out volume data
                    // for the start/end.
                    startVolume = GetVolumeAtTime(pInfo.TimelineSelectionStart, pList);
                    endVolume = GetVolumeAtTime(pInfo.TimelineSelectionEnd, pList);
                }

                // does inserted volume information start with a volume that is different from the current volume at that timeline time
                if (startVolume != pFirstInsertTime.Volume)
                {
                    // The old volume shares the first pasted point's time, so the change happens
                    // at one instant instead of along a ramp; old 80 and pasted 40 at 2000 give
                    // (80, 2000) then (40, 2000).
                    VolumeTime start = new VolumeTime(startVolume, pFirstInsertTime.Time, false);
                    insertVolumeListTimelineRelativeAndExact.Insert(0, start);
                }
                if (endVolume != pLastInsertTime.Volume)
                {
                    VolumeTime end = new VolumeTime(endVolume, pLastInsertTime.Time, false);
                    // IndexOf finds the last pasted point again because the start insert may have
                    // moved it by one; the old end volume follows it at the same time.
                    insertVolumeListTimelineRelativeAndExact.Insert(insertVolumeListTimelineRelativeAndExact.IndexOf(pLastInsertTime) + 1, end);
                }

                int insertIndex = Delete(pList, pInfo.SelectionTimes, pInfo.TimelineDuration) + 1;

                // now that the times have been adjusted to timline-relative times, adjust all
                // the existing times to move all the volumes down
                int existingVolumes = pList.Count - insertIndex;
                if (existingVolumes > 0)
                {
                    // GetRange copies only references, so changing Time here moves the points in
                    // pList itself. This shift must come before the insert at insertIndex, or the
                    // pasted points would move too; with VolumeTracksDuration 3000 a point at 5000
                    // moves to 8000.
                    List<VolumeTime> shiftVolumeList = pList.GetRange(insertIndex, existingVolumes);
                    long volumeStartTimeAdj = pInfo.VolumeTracksDuration;
                    foreach (VolumeTime volTime in shiftVolumeList)
                    {
                        volTime.Time += volumeStartTimeAdj;
                    }
                }

                // just insert a collection of volume times from one projects so that all their times become
                // absolutely relative to the start of the timeline
                foreach (VolumeTime volTime in insertVolumeListTimelineRelativeAndExact)
                {
                    pList.Insert(insertIndex, volTime);
                    insertIndex = insertIndex + 1;
                }

                // Edited with the first add done, the envelope accepts later pastes without
                // forcing.
                m_bEdited = true;
                m_bFirstVolumesAdd = false;
            }
        }
        public int Delete(TimelineTimes pTimes, long timelineDuration)
        {
            return Delete(null, pTimes, timelineDuration);
        }
        /// <summary>
        /// Cuts the envelope to the span pTimes. An edited envelope with points inside keeps them
        /// shifted left by pTimes.Start, framed by points holding the interpolated volumes at the
        /// old start and end; with none inside it keeps just those two volumes at 0 and the span's
        /// length. An unedited envelope becomes a flat 100 curve as long as the span.
        /// </summary>
        public void Trim(TimelineTimes pTimes, long timelineDuration)
        {
            // an easy method for a trim of the volume data
            if (m_bEdited)
            {
                List<VolumeTime> pList = m_pVolumeTimeList;
                if (pList != null)
                {
                    // get the volumes at the start and end of the trim points
                    double startVol = GetVolumeAtTime(pTimes.Start, pList);
                    double endVol = GetVolumeAtTime(pTimes.End, pList);

                    // remove all but the volumes at the trim times and then overwrite
                    // any time values with the timeline start added to the VolumeTime value
                    m_pVolumeTimeSelectionList.Clear();
                    if (BuildVolumeSelectionList(pTimes, pList))
                    {
                        // Removals are gathered first because a List cannot change while foreach
                        // walks it.
                        List<VolumeTime> removeSet = new List<VolumeTime>();

                        foreach (VolumeTime volTime in pList)
                        {
                            if (!m_pVolumeTimeSelectionList.Contains(volTime))
                            {
                                removeSet.Add(volTime);
                            }
                        }

                        foreach (VolumeTime volTimeRemove in removeSet)
                        {
                            pList.Remove(volTimeRemove);
                        }

                        foreach (VolumeTime volTime in pList)
                        {
                            if (volTime != null)
                            {
                                volTime.Time = volTime.Time - pTimes.Start;
                            }
                        }

                        // A span of 1000 to 3000 with a point at 1800 leaves (startVol, 0), (vol,
                        // 800) and (endVol, 2000).
                        pList.Insert(0, new VolumeTime(startVol, 0));
                        pList.Add(new VolumeTime(endVol, pTimes.End - pTimes.Start));
                    }
                    else
                    {
                        // no volumes inside the trim, so keep only the volumes at the trim times
                        pList.Clear();
                        pList.Add(new VolumeTime(startVol, 0));
                        pList.Add(new VolumeTime(endVol, pTimes.End - pTimes.Start));
                    }
                    // Raises any time below its predecessor, and negatives to 0, so the result
                    // never runs backwards.
                    TidyVolumeList(0, 0, pList);
                }
            }
            else
            {
                CreateDefaultVolumePoints(2, (pTimes.End - pTimes.Start));
            }
        }
        public void SetVolumeTimes(List<VolumeTime> pVolumeTimeList)
        {
            m_pVolumeTimeList = pVolumeTimeList;
        }
        public List<VolumeTime> GetVolumeTimes()
        {
            return m_pVolumeTimeList;
        }
        /// <summary>
        /// New list of each point's Clone(), skipping nulls; null, not an empty list, when there
        /// are no points.
        /// </summary>
        public List<VolumeTime> CloneVolumeTime()
        {
            if (m_pVolumeTimeList != null && m_pVolumeTimeList.Count > 0)
            {
                List<VolumeTime> times = new List<VolumeTime>(m_pVolumeTimeList.Count);
                foreach (VolumeTime volTime in m_pVolumeTimeList)
                {
                    if (volTime != null)
                    {
                        times.Add(volTime.Clone());
                    }
                }
                return times;
            }
            return null;
        }
        public int VolumeCount
        {
            get
            {
                List<VolumeTime> pList = m_pVolumeTimeList;
                if (pList != null)
                {
                    return pList.Count;
                }
                return 0;
            }
        }
        public int MasterVolume
        {
            get
            {
                return m_MasterVolume;
            }
            set
            {
                m_MasterVolume = value;
            }
        }
        /// <summary>
        /// Separate envelope built from each point's Clone(), keeping edit flags and master volume;
        /// the forced-paste flag and selection list start fresh. The point list must not be null.
        /// </summary>
        public VolumeEnvelope Clone()
        {
            List<VolumeTime> envTimes = new List<VolumeTime>(m_pVolumeTimeList.Count);
            foreach (VolumeTime volTime in m_pVolumeTimeList)
            {
                if (volTime != null)
                {
                    envTimes.Add(volTime.Clone());
                }
            }
            VolumeEnvelope env = new VolumeEnvelope();
            env.m_pVolumeTimeList = envTimes;
            env.m_bEdited = m_bEdited;
            env.m_bFirstVolumesAdd = m_bFirstVolumesAdd;
            env.m_MasterVolume = m_MasterVolume;
            return env;
        }
        /// <summary>
        /// Joins envelopes end to end. Each entry with positive TimelineDuration is scaled by its
        /// own MasterVolume, in place on the caller's points, then shifted by the running total of
        /// earlier entries' VolumeTracksDuration. If the first add is pending, the first such
        /// entry's list becomes the envelope; later ones are appended. Durations 1000 and 500 place
        /// a second entry from 1000 and a third from 1500.
        /// </summary>
        public void CombineEnvelopes(List<VolumeInformation> pVolumeInfoList)
        {
            if (pVolumeInfoList != null && pVolumeInfoList.Count > 0)
            {
                long shiftTime = 0;
                foreach (VolumeInformation volInfo in pVolumeInfoList)
                {
                    if (volInfo != null && volInfo.TimelineDuration > 0)
                    {
                        // if necessary, apply a master volume change
                        if (volInfo.MasterVolume != 100)
                        {
                            // MasterVolume 50 gives 0.5, so a point at 80 becomes 40.
                            float MasterVariation = (float)(volInfo.MasterVolume / 100.0);
                            foreach (VolumeTime volTime in volInfo.Volumes)
                            {
                                if (volTime != null)
                                {
                                    volTime.Volume = volTime.Volume * MasterVariation;
                                }
                            }
                        }
                        // the times of each following envelope are shifted down the timeline
                        // by the durations of the previous ones so they do not get overlapped
                        if (m_bFirstVolumesAdd)
                        {
                            // The caller's list is taken over by reference, not copied.
                            m_pVolumeTimeList = volInfo.Volumes;
                            m_bFirstVolumesAdd = false;
                        }
                        else
                        {
                            // move the selection of this volume information to the end
                            // of all the previously-included envelopes
                            volInfo.SelectionTimes.Start = shiftTime;
                            // Both selection ends become shiftTime, which
                            // AdjustVolumeDataForTimeline adds to every point time; this changes
                            // the caller's VolumeInformation.
                            volInfo.SelectionTimes.End = shiftTime;

                            List<VolumeTime> pList = m_pVolumeTimeList;
                            // adjust data for timeline
                            List<VolumeTime> adjusted = AdjustVolumeDataForTimeline(volInfo);
                            if (adjusted != null)
                            {
                                // Tidying from the previous last point raises the first appended
                                // times to at least its time, so the join never runs backwards;
                                // Max covers an empty list.
                                int startIndex = Math.Max(0, pList.Count - 1);
                                foreach (VolumeTime volTime in adjusted)
                                {
                                    pList.Add(volTime);
                                }
                                TidyVolumeList(startIndex, 0, pList);
                                m_pVolumeTimeList = pList;
                            }
                        }
                        shiftTime += volInfo.VolumeTracksDuration;
                    }
                }
            }
        }
        #endregion
        #region Edit State Properties
        /// <summary>
        /// True makes the envelope ready for Add to paste into; false returns it to the state where
        /// Add does nothing unless forced.
        /// </summary>
        public bool VolumeEdited
        {
            get
            {
                return m_bEdited;
            }
            set
            {
                // the first volumes add is pending only while the
                // volumes have not been edited
                m_bEdited = value;
                bool bFirst = value == false;
                m_bFirstVolumesAdd = bFirst;
            }
        }
        /// <summary>
        /// MasterVolume is not considered, and a null or empty list reads as false.
        /// </summary>
        public bool VolumeEditedForExport
        {
            get
            {
                // we may have made changes, but it so happened to return to the
                // 100% default value for each of the VolumeTime values -- then
                // actually we did not make any changes
                List<VolumeTime> volList = m_pVolumeTimeList;
                if (volList != null && volList.Count > 0)
                {
                    foreach (VolumeTime volTime in m_pVolumeTimeList)
                    {
                        if (volTime != null && volTime.Volume != 100.0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Makes the next Add replace all points with the pasted ones whatever the edit state; Add
        /// clears it once used.
        /// </summary>
        public bool ForceAddVolumes
        {
            get
            {
                return m_bForceVolumePaste;
            }
            set
            {
                m_bForceVolumePaste = value;
            }
        }
        #endregion
        #region Extended Interface for DES
        public List<VolumeTime> GetVolumeListForDES(long timelineStart, long timelineDuration)
        {
            return GetVolumeListForDES(timelineStart, timelineDuration, 100);
        }

        public List<VolumeTime> GetVolumeListForDES(long timelineDuration)
        {
            return GetVolumeListForDES(0, timelineDuration, 100);
        }

        /// <summary>
        /// Returns 100 for a null or empty list or when GetAdjacentVolumes reports no pair. Times
        /// at or before 0 and at or past the last point are answered by walking the list ends;
        /// other times interpolate the pair GetAdjacentVolumes fills in.
        /// </summary>
        public double GetVolumeAtTime(long time, List<VolumeTime> pVolumeList)
        {
            if (pVolumeList != null && pVolumeList.Count > 0)
            {
                // minor optimization : find the first non-zero time and return the volume before it
                // if "time" is zero
                VolumeTime pStart = null;
                // Times 0 (vol 50), 0 (vol 70), 200 (vol 90) give 70, the last of the leading
                // points at 0; if every point is at 0 or less the loop falls through.
                if (time <= 0)
                {
                    VolumeTime pTimeHolder;
                    int localEnd = pVolumeList.Count;
                    for (int i = 0; i < localEnd; i++)
                    {
                        pTimeHolder = pVolumeList[i];
                        if (pStart != null && pTimeHolder.Time > 0)
                        {
                            return pStart.Volume;
                        }
                        pStart = pTimeHolder;
                    }
                }

                // optimization: see if this is outside the range of Volume times
                // that we have ready for output on the timeline
                VolumeTime pEnd = pVolumeList[pVolumeList.Count - 1];
                // The backward walk returns the first of the trailing points sitting exactly at
                // time, or the last point when time is beyond it: with 500 (60), 1000 (80), 1000
                // (30), time 1000 gives 80 and 1200 gives 30.
                if (pEnd != null && time >= pEnd.Time)
                {
                    for (int i = pVolumeList.Count - 1; i > 0; i--)
                    {
                        VolumeTime pTimeHolder = pVolumeList[i];
                        if (pEnd != null && pTimeHolder.Time < time)
                        {
                            return pEnd.Volume;
                        }
                        pEnd = pTimeHolder;
                    }
                }

                // optimizing performance: see if the boundaries to the time are identical, in which
                // case no interpolation is needed
                if (GetAdjacentVolumes(time, pVolumeList, ref pStart, ref pEnd))
                {
                    // is the distance straight(zero) 
                    if (pStart.Volume == pEnd.Volume)
                    {
                        // Equal volumes also cover two points at one time, where the ratio below
                        // would divide by zero.
                        return pStart.Volume;
                    }

                    // interpolate the volume at the time
                    double distance = (double)time - pStart.Time;
                    double ratio = distance / (pEnd.Time - pStart.Time);
                    return pStart.Volume - ((pStart.Volume - pEnd.Volume) * ratio);
                }
            }
            return 100.00;
        }
        /// <summary>
        /// Builds renderer keyframes: times shifted by timelineStart, volumes scaled by
        /// MasterVariation, and a keyframe landing on the previous keyframe's time moved one unit
        /// later. A point at or after timelineDuration ends the list, and a curve ending before the
        /// timeline end returns to the scaled 100 level. No points returns null, or a flat pair
        /// when the scaling is not exactly 1.
        /// </summary>
        public List<VolumeTime> GetVolumeListForDES(long timelineStart, long timelineDuration, int masterVolume)
        {
            List<VolumeTime> pVols = m_pVolumeTimeList;
            if (pVols != null)
            {
                // MasterVolume 80 and masterVolume 50 give 0.8 * 0.5 = 0.4, so 100 is output as
                // 40.
                float MasterVariation = (float)(m_MasterVolume * ((float)masterVolume / 100.00) / 100.00);
                int timeCount = pVols.Count;
                if (timeCount > 0)
                {
                    List<VolumeTime> pOutputVol = new List<VolumeTime>(timeCount);
                    VolumeTime pStart = m_pVolumeTimeList[0];
                    VolumeTime projStart = pStart;
                    VolumeTime pEnd = null;
                    int whileIndex = 0;
                    // Leading points at 0 are skipped: times 0, 0, 300 leave projStart at the
                    // second point and whileIndex at 2.
                    if (pStart.Time == 0)
                    {
                        int localEnd = timeCount - 1;
                        while (whileIndex < localEnd)
                        {
                            projStart = pStart;
                            whileIndex++;
                            pStart = m_pVolumeTimeList[whileIndex];
                            if (pStart.Time != 0)
                            {
                                break;
                            }
                        }
                    }
                    // set the first volume -- the checks above to push forward if the first volume time
                    // was zero have already been checked, and this thing will have been correctly
                    // initialized
                    pOutputVol.Add(new VolumeTime(projStart.Volume * MasterVariation, 0, false));

                    // lastTime starts at 0 to match the opening keyframe, placed at 0 rather than
                    // timelineStart.
                    bool bOutsideTimeline = false;
                    long lastTime = 0;
                    bool bFilter;

                    // we have to output some information here, but the main
                    // problem is a conditional structure that can be produced
                    // in the desktop application, namely when there are two 
                    // segments equal to the length of the movie.
                    //
                    int whileMax = timeCount - 1;
                    // Indexes whileIndex to whileMax - 1 are visited; the last point is handled
                    // after the loop unless a point past timelineDuration stops it first.
                    int endIndex = whileIndex;
                    if (whileIndex < whileMax)
                    {
                        do
                        {
                            pEnd = m_pVolumeTimeList[endIndex];

                            // check for special filter handling
                            {
                                // bFilter marks a segment whose time and volume both change from
                                // projStart to pEnd.
                                if (projStart.Time != pEnd.Time && projStart.Volume != pEnd.Volume)
                                {
                                    bFilter = true;
                                }
                                else
                                {
                                    bFilter = false;
                                }
                            }
                            if (pEnd.Time >= timelineDuration)
                            {
                                // this volume lies outside the timeline specified, so it
                                // becomes the final volume added below
                                bOutsideTimeline = true;
                                break;
                            }

                            // by the way -- a little side trip here, sometimes people wish
                            // to have two volume contour points on the same point on the track.
                            // when 2+ volumes are at the same time, just add one (the last one
                            // at that time)
                            VolumeTime pNextEndTime = null;
                            if (endIndex + 1 <= whileMax)
                            {
                                pNextEndTime = m_pVolumeTimeList[endIndex + 1];
                                // if we have a filter AND the times are equal, we need to place
                                // a keyframe at this time!
                                if (bFilter && pEnd.Time == pNextEndTime.Time)
                                {
                                    // One unit before a shared time, pEnd's volume is output:
                                    // timelineStart 1000 and a run at 400 put it at 1399.
                                    long filTime = pEnd.Time + (timelineStart - 1);
                                    pOutputVol.Add(new VolumeTime(pEnd.Volume * MasterVariation, filTime, bFilter));
                                }

                                if (pEnd.Time == pNextEndTime.Time)
                                {
                                    // The walk moves pEnd along the run, advancing endIndex so
                                    // run points are not visited again, and stops before the last
                                    // index: 100 (a), 100 (b), 100 (c), 500 (d) output only c,
                                    // then d as the final keyframe.
                                    int x = endIndex + 1;
                                    while (x < whileMax)
                                    {
                                        // increment the outer loop because we
                                        // want to include this adujsted "pEnd"
                                        // ptr in the next startup and not evaluate
                                        // it against anything
                                        endIndex++;
                                        x++;
                                        {
                                            pEnd = pNextEndTime;
                                            pNextEndTime = m_pVolumeTimeList[x];
                                            if (pEnd.Time != pNextEndTime.Time)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }
                            // Two keyframes at 1500 come out as 1500 and 1501.
                            long pushTime = pEnd.Time + timelineStart;
                            if (pushTime == lastTime)
                            {
                                // further screens of our produced code desires the keyframes
                                // to be in ascending order -- because of this, we need to add
                                // a tiny amount of time to a few keyframes here just so we make
                                // sure we don't have any keyframes at the same time
                                pushTime += 1;
                            }
                            pOutputVol.Add(new VolumeTime(pEnd.Volume * MasterVariation, pushTime, bFilter));
                            lastTime = pushTime;
                            projStart = pEnd;

                            endIndex++;
                        }
                        while (endIndex < whileMax);
                    }
                    // Without a cut the final keyframe is the last point; with one it is the point
                    // that stopped the loop.
                    if (!bOutsideTimeline)
                    {
                        pEnd = m_pVolumeTimeList[timeCount - 1];
                    }

                    {
                        if (projStart.Time != pEnd.Time && projStart.Volume != pEnd.Volume)
                        {
                            bFilter = true;
                        }
                        else
                        {
                            bFilter = false;
                        }
                    }

                    long ptimeOut = pEnd.Time + timelineStart;
                    if (ptimeOut == lastTime)
                    {
                        ptimeOut += 1;
                    }

                    pOutputVol.Add(new VolumeTime(pEnd.Volume * MasterVariation, ptimeOut, bFilter));

                    // A curve ending early gets two scaled 100 keyframes: timelineStart 0,
                    // duration 1000, last point 800 and scaling 1 add 100 at 801 and 1001.
                    long timelineEnd = timelineStart + timelineDuration;
                    if (ptimeOut < timelineEnd)
                    {
                        double zero = MasterVariation * 100.00;
                        pOutputVol.Add(new VolumeTime(zero, ptimeOut + 1, false));
                        pOutputVol.Add(new VolumeTime(zero, timelineEnd + 1, false));
                    }
                    // all done!
                    return pOutputVol;
                }
                else
                {
                    // The flat pair only appears when the scaling changes something; otherwise
                    // null.
                    if (MasterVariation != 1.0f)
                    {
                        List<VolumeTime> volList = new List<VolumeTime>(2);
                        double zero = MasterVariation * 100.00;
                        volList.Add(new VolumeTime(zero, 0, false));
                        volList.Add(new VolumeTime(zero, timelineStart + timelineDuration, false));
                        return volList;
                    }
                }
            }
            return null;
        }
        #endregion
        #region Helper Methods
        /// <summary>
        /// Appends the points from the first at or after pTimes.Start up to the first beyond
        /// pTimes.End, reporting whether any were added. Once the start is reached, later points
        /// are taken even if earlier in time. Times 0, 100, 200, 300 with span 150 to 250 select
        /// only 200.
        /// </summary>
        private bool BuildVolumeSelectionList(TimelineTimes pTimes, List<VolumeTime> pVolumeList)
        {
            bool bSelected = false;
            if (pVolumeList != null && pVolumeList.Count > 0)
            {
                bool bActive = false;

                foreach (VolumeTime volTime in pVolumeList)
                {
                    if (volTime != null)
                    {
                        if (volTime.Time >= pTimes.Start)
                        {
                            bActive = true;
                        }
                        else
                        {
                            if (!bActive)
                            {
                                continue;
                            }
                        }
                        if (volTime.Time > pTimes.End)
                        {
                            break;
                        }
                        m_pVolumeTimeSelectionList.Add(volTime);
                        bSelected = true;
                    }
                }
            }
            return bSelected;
        }
        /// <summary>
        /// From startIndex on, subtracts timeReduction then raises any time below the one before,
        /// starting from 0; GetRange shares references, so pVolumeList's points change. Times 100,
        /// 50, 300 become 100, 100, 300; with reduction 200 they become 0, 0, 100.
        /// </summary>
        private void TidyVolumeList(int startIndex, long timeReduction, List<VolumeTime> pVolumeList)
        {
            if (pVolumeList != null && startIndex < pVolumeList.Count)
            {
                int count = pVolumeList.Count - startIndex;
                List<VolumeTime> appendList = pVolumeList.GetRange(startIndex, count);
                if (appendList != null)
                {
                    long previousTime = 0;
                    foreach (VolumeTime volTime in appendList)
                    {
                        if (volTime != null)
                        {
                            volTime.Time = volTime.Time - timeReduction;
                            if (volTime.Time < previousTime)
                            {
                                volTime.Time = previousTime;
                            }
                            previousTime = volTime.Time;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Appends pVolumeList; if pCombineList has points, the appended point objects are retimed
        /// to begin one unit after its last time with their gaps kept: last time 1000 and times 0,
        /// 200, 500 become 1001, 1201, 1501.
        /// </summary>
        private void AddVolumesToList(List<VolumeTime> pCombineList, List<VolumeTime> pVolumeList)
        {
            if (pCombineList != null && pVolumeList != null)
            {
                if (pCombineList.Count == 0)
                {
                    // this is the first volume data we are placing in the list, so it is very simple
                    pCombineList.AddRange(pVolumeList);
                }
                else
                {
                    // there is existing VolumeTime data in pCombineList, so we have to make the insertion
                    // and creation of unqiue time values by updating previous time values.
                    VolumeTime pLastTime = pCombineList[pCombineList.Count - 1];
                    if (pLastTime != null)
                    {
                        long lastTime = pLastTime.Time;
                        lastTime++;

                        // loop through the volumes, keeping the distances between their times
                        VolumeTime pLast = null;
                        List<VolumeTime>.Enumerator volEnum = pVolumeList.GetEnumerator();
                        if (volEnum.MoveNext())
                        {
                            pLast = volEnum.Current;
                        }
                        while (volEnum.MoveNext())
                        {
                            VolumeTime pTime = volEnum.Current;
                            if (pTime != null)
                            {
                                long diff = pTime.Time - pLast.Time;
                                pLast.Time = lastTime;
                                lastTime += diff;
                                pCombineList.Add(pLast);
                            }
                            pLast = pTime;
                        }
                        pLast.Time = lastTime;
                        pCombineList.Add(pLast);
                    }
                }
            }
        }
        /// <summary>
        /// Fresh points with the same volumes and times moved later by pInfo.SelectionTimes.Start,
        /// skipping nulls; null when pInfo has no points. A start of 2000 turns 0 and 500 into 2000
        /// and 2500.
        /// </summary>
        private List<VolumeTime> AdjustVolumeDataForTimeline(VolumeInformation pInfo)
        {
            List<VolumeTime> projectVolumeData = null;
            // we have volume information to add, and we need to adjust the dimensions of
            // the data from "volume data in relative seconds" to "timeline masterframe relative time"
            if (pInfo != null && pInfo.Volumes != null && pInfo.Volumes.Count > 0)
            {
                // if there is no volume data to add, just leave -- there is nothing to do
                projectVolumeData = new List<VolumeTime>(pInfo.Volumes.Count);

                long timelineStart;
                foreach (VolumeTime volume in pInfo.Volumes)
                {
                    if (volume != null)
                    {
                        timelineStart = pInfo.SelectionTimes.Start + volume.Time;
                        // create a new object, because the existing one will be deleted as a result
                        // of the replacement code.
                        projectVolumeData.Add(new VolumeTime(volume.Volume, timelineStart, false));
                    }
                }
            }
            return projectVolumeData;
        }

        /// <summary>
        /// Stretches times by volumeDuration over the current last time so the last point lands at
        /// volumeDuration; it never shrinks and skips a last time of 0 or less. Last time 1000 and
        /// volumeDuration 1500 give ratio 1.5, moving 400 to 600; results rounding to 0 or below
        /// leave the time unchanged.
        /// </summary>
        private void AdjustVolumeDataForDuration(long volumeDuration)
        {
            List<VolumeTime> pList = m_pVolumeTimeList;
            if (pList != null && pList.Count > 0)
            {
                // the assumption is made that the end time of the volume envelope is
                // the overall correct duration of the envelope from the first to last 
                // volumeTime
                long existDuration = pList[pList.Count - 1].Time;
                if (existDuration > 0)
                {
                    long longerDuration = 0;
                    if (volumeDuration > existDuration)
                    {
                        longerDuration = volumeDuration;
                    }
                    else
                    {
                        return;
                    }
                    // move through the times and make adjustments into the range of
                    // the longestDuration
                    long adjustedTime;
                    float ratio = (float)((double)(float)longerDuration / (float)existDuration);
                    if (ratio > 0)
                    {
                        foreach (VolumeTime volTime in pList)
                        {
                            if (volTime != null)
                            {
                                adjustedTime = (long)Math.Round((double)(float)volTime.Time * ratio);
                                if (adjustedTime > 0)
                                {
                                    volTime.Time = adjustedTime;
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion Helper Methods
    }
}
