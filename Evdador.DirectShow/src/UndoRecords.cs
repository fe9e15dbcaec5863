/*
 * The undo records a Composition keeps. Perform puts the composition back to the state the record
 * holds and returns the record that undoes that step again, so Undo and Redo can hand records
 * between their two stacks: a whole-composition copy returns a copy of the composition as it was;
 * a timeline copy returns a copy of the timeline it replaced; an added track is removed and
 * returns a deleted-track record holding it; a deleted track is put back and returns an
 * added-track record; a track volume is set back and returns the volume it replaced.
 */
using System;

namespace Evdador.DirectShow
{
    [Serializable]
    public abstract class DirectShowUndoRecord
    {
        public abstract DirectShowUndoRecord Perform(Composition pComposition);
    }

    [Serializable]
    public class CompositionDataUndoRecord : DirectShowUndoRecord
    {
        private CompositionData m_pData;

        public CompositionDataUndoRecord(CompositionData pData)
        {
            m_pData = pData;
        }

        public CompositionData Data
        {
            get { return m_pData; }
        }

        public override DirectShowUndoRecord Perform(Composition pComposition)
        {
            CompositionDataUndoRecord pInverse = new CompositionDataUndoRecord(Composition.CopyCompositionData(pComposition.Data));
            pComposition.Restore(this);
            return pInverse;
        }
    }

    [Serializable]
    public class TimelineDataUndoRecord : DirectShowUndoRecord
    {
        private int m_trackIndex;
        private TimelineData m_pTimelineData;

        public TimelineDataUndoRecord(int trackIndex, TimelineData pTimelineData)
        {
            m_trackIndex = trackIndex;
            m_pTimelineData = pTimelineData;
        }

        /// <summary>
        /// Replaces the first timeline of the track with a copy of the stored one.
        /// </summary>
        public override DirectShowUndoRecord Perform(Composition pComposition)
        {
            TrackData pTrackData = pComposition.GetTrackData(m_trackIndex);
            if (pTrackData == null || pTrackData.TimelineDataList == null || pTrackData.TimelineDataList.Count == 0)
                return null;

            TimelineDataUndoRecord pInverse = new TimelineDataUndoRecord(m_trackIndex, Timeline.CopyTimelineData(pTrackData.TimelineDataList[0]));
            pTrackData.TimelineDataList[0] = Timeline.CopyTimelineData(m_pTimelineData);
            pComposition.ReplaceTrack(m_trackIndex, pTrackData);
            return pInverse;
        }
    }

    [Serializable]
    public class AddTrackUndoRecord : DirectShowUndoRecord
    {
        private int m_trackIndex;

        public AddTrackUndoRecord(int trackIndex)
        {
            m_trackIndex = trackIndex;
        }

        /// <summary>
        /// Removes the added track.
        /// </summary>
        public override DirectShowUndoRecord Perform(Composition pComposition)
        {
            TrackData pTrackData = pComposition.GetTrackData(m_trackIndex);
            if (pTrackData == null)
                return null;

            DeleteTrackUndoRecord pInverse = new DeleteTrackUndoRecord(m_trackIndex, AudioTrack.CopyTrackData(pTrackData));
            CompositionData pData = pComposition.Data;
            pData.TrackDataList.RemoveAt(m_trackIndex);
            pComposition.Data = pData;
            return pInverse;
        }
    }

    [Serializable]
    public class DeleteTrackUndoRecord : DirectShowUndoRecord
    {
        private int m_trackIndex;
        private TrackData m_pTrackData;

        public DeleteTrackUndoRecord(int trackIndex, TrackData pTrackData)
        {
            m_trackIndex = trackIndex;
            m_pTrackData = pTrackData;
        }

        /// <summary>
        /// Puts a copy of the deleted track back at its place.
        /// </summary>
        public override DirectShowUndoRecord Perform(Composition pComposition)
        {
            CompositionData pData = pComposition.Data;
            int index = Math.Min(Math.Max(0, m_trackIndex), pData.TrackDataList.Count);
            pData.TrackDataList.Insert(index, AudioTrack.CopyTrackData(m_pTrackData));
            pComposition.Data = pData;
            return new AddTrackUndoRecord(index);
        }
    }

    [Serializable]
    public class TrackChangeVolumeUndoRecord : DirectShowUndoRecord
    {
        private int m_trackIndex;
        private int m_volume;

        public TrackChangeVolumeUndoRecord(int trackIndex, int volume)
        {
            m_trackIndex = trackIndex;
            m_volume = volume;
        }

        /// <summary>
        /// Sets the track volume back, also as the last volume, so the restored level is not
        /// recorded again as a change.
        /// </summary>
        public override DirectShowUndoRecord Perform(Composition pComposition)
        {
            if (!pComposition.TrackExists(m_trackIndex))
                return null;

            TrackChangeVolumeUndoRecord pInverse = new TrackChangeVolumeUndoRecord(m_trackIndex, pComposition.GetTrackVolume(m_trackIndex));
            pComposition.SetTrackVolume(m_trackIndex, m_volume);
            pComposition.SetLastVolume(m_trackIndex, m_volume);
            return pInverse;
        }
    }
}
