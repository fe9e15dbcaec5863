/*
 * The two steps of TrackCollection's Add and Delete that shape the tracks at the edges of a
 * range: new tracks are laid end to end from the range start, and the tracks at either end of a
 * deleted range are cut back to what lies outside it.
 */
using System;
using System.Collections.Generic;

namespace Evdador.DirectShow
{
    public partial class TrackCollection
    {
        /// <summary>
        /// Lays the new tracks of pInfo one after another from the start of its range, each as
        /// long as its media, and sets the range end to the end of the last one.
        /// </summary>
        private void AdjustTrackTimesForTimeline(TrackInformation pInfo)
        {
            if (pInfo.Tracks == null)
                pInfo.Tracks = new List<Track>();
            if (pInfo.TimelineTimes == null)
                pInfo.TimelineTimes = new TimelineTimes(0, 0);

            long time = pInfo.TimelineTimes.Start;
            foreach (Track pTrack in pInfo.Tracks)
            {
                if (pTrack == null)
                    continue;
                pTrack.TimelineStartTime = time;
                pTrack.TimelineStopTime = time + pTrack.MediaDuration;
                time = pTrack.TimelineStopTime;
            }
        }

        /// <summary>
        /// pInfo.Tracks holds the track at the start of the range and the one at its end (a clone
        /// of the first when one track spans the whole range). The first keeps what lies before
        /// the range and the last what lies after it; a piece with nothing left gets no length.
        /// The last track stays at the range end, as Delete moves it and the tracks after it back
        /// by the range length, except a clone, which is not yet in the list and is moved to the
        /// range start here.
        /// </summary>
        private void CutTracks(TrackInformation pInfo)
        {
            if (pInfo == null || pInfo.Tracks == null || pInfo.Tracks.Count < 2 || pInfo.TimelineTimes == null)
                return;

            long rangeStart = pInfo.TimelineTimes.Start;
            long rangeEnd = pInfo.TimelineTimes.End;
            Track pFirst = pInfo.Tracks[0];
            Track pLast = pInfo.Tracks[pInfo.Tracks.Count - 1];

            if (pFirst != null)
            {
                long keep = Math.Max(0, Math.Min(rangeStart, pFirst.TimelineStopTime) - pFirst.TimelineStartTime);
                pFirst.SetMediaTimes(pFirst.MediaStartTime, pFirst.MediaStartTime + keep);
                pFirst.TimelineStopTime = pFirst.TimelineStartTime + keep;
            }

            if (pLast != null && pLast != pFirst)
            {
                long skip = Math.Max(0, Math.Min(rangeEnd, pLast.TimelineStopTime) - pLast.TimelineStartTime);
                long start = pLast.TimelineStartTime + skip;
                pLast.SetMediaTimes(pLast.MediaStartTime + skip, pLast.MediaStopTime);
                if (!m_pTrackList.Contains(pLast))
                {
                    start = rangeStart;
                }
                pLast.TimelineStartTime = start;
                pLast.TimelineStopTime = start + pLast.MediaDuration;
            }
        }
    }
}
