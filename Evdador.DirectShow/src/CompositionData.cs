/*
 * The saved, editable data of one composition: its tracks (TrackData, each a list of timelines),
 * the master volume, the zoom level and whether highlights show. The duration is that of the
 * longest track. Settings that belong to the timelines (highlights, previous size, number of
 * default volume points) are passed on to every timeline.
 */
using System;
using System.Collections.Generic;

namespace Evdador.DirectShow
{
    [Serializable]
    public class CompositionData
    {
        private List<TrackData> m_pTrackDataList;
        private int m_MasterVolume;
        private int m_ZoomLevel;
        private bool m_bShowHighlights;
        private int m_NumberDefaultVolumePoints = 8;

        public CompositionData()
        {
            m_pTrackDataList = new List<TrackData>();
            m_MasterVolume = 100;
            m_ZoomLevel = 100;
            m_bShowHighlights = true;
        }

        public List<TrackData> TrackDataList
        {
            get { return m_pTrackDataList; }
            set { m_pTrackDataList = value; }
        }

        /// <summary>
        /// Percentage, 100 leaving the tracks unchanged.
        /// </summary>
        public int MasterVolume
        {
            get { return m_MasterVolume; }
            set { m_MasterVolume = value; }
        }

        public int ZoomLevel
        {
            get { return m_ZoomLevel; }
            set { m_ZoomLevel = value; }
        }

        /// <summary>
        /// Length of the longest track in 100 ns units.
        /// </summary>
        public long duration
        {
            get
            {
                long longest = 0;
                if (m_pTrackDataList != null)
                {
                    foreach (TrackData pTrackData in m_pTrackDataList)
                    {
                        if (pTrackData != null)
                            longest = Math.Max(longest, pTrackData.GetDuration());
                    }
                }
                return longest;
            }
        }

        /// <summary>
        /// True when any track has a timeline with tracks on it.
        /// </summary>
        public bool HasTracks
        {
            get
            {
                if (m_pTrackDataList != null)
                {
                    foreach (TrackData pTrackData in m_pTrackDataList)
                    {
                        if (pTrackData != null && pTrackData.HasTracks())
                            return true;
                    }
                }
                return false;
            }
        }

        public bool HasTrackWithSource()
        {
            if (m_pTrackDataList != null)
            {
                foreach (TrackData pTrackData in m_pTrackDataList)
                {
                    if (pTrackData != null && pTrackData.HasTrackWithSource())
                        return true;
                }
            }
            return false;
        }

        public bool ShowHighlights
        {
            get { return m_bShowHighlights; }
            set
            {
                m_bShowHighlights = value;
                foreach (TrackData pTrackData in m_pTrackDataList)
                {
                    if (pTrackData != null)
                        pTrackData.ShowHighlights(value);
                }
            }
        }

        /// <summary>
        /// The number of points a new volume envelope gets; shared by every timeline.
        /// </summary>
        public int NumberDefaultVolumePoints
        {
            get { return m_NumberDefaultVolumePoints; }
            set
            {
                TimelineData pTimelineData = new TimelineData();
                pTimelineData.NumberDefaultVolumePoints = value;
                m_NumberDefaultVolumePoints = pTimelineData.NumberDefaultVolumePoints;
            }
        }

        /// <summary>
        /// Returns the track at index, or null outside the list.
        /// </summary>
        public TrackData GetTrackData(int index)
        {
            if (m_pTrackDataList != null && index >= 0 && index < m_pTrackDataList.Count)
                return m_pTrackDataList[index];
            return null;
        }

        public void SetPreviousSize(int width, int height)
        {
            foreach (TrackData pTrackData in m_pTrackDataList)
            {
                if (pTrackData == null)
                    continue;
                foreach (TimelineData pTimelineData in pTrackData.TimelineDataList)
                {
                    if (pTimelineData != null)
                        pTimelineData.SetPreviousSize(width, height);
                }
            }
        }

        /// <summary>
        /// Makes the next volume paste on every timeline replace its envelope.
        /// </summary>
        public void ForceAddVolumes()
        {
            foreach (TrackData pTrackData in m_pTrackDataList)
            {
                if (pTrackData != null)
                    pTrackData.ForceAddVolumes();
            }
        }
    }
}
