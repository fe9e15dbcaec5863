/*
 * The envelope edits behind deleting a range and changing the volume of a selection, and the
 * search for the two points around a time that interpolation works between.
 */
using System;
using System.Collections.Generic;

namespace Evdador.DirectShow
{
    public partial class VolumeEnvelope
    {
        /// <summary>
        /// Percentage points one step of AlterVolumeSelection moves the volume by.
        /// </summary>
        public const int VolumeStep = 10;

        /// <summary>
        /// Removes the range pTimes from pList (the envelope's own points when null): points
        /// inside it go, the points after it move back by its length, and two points at its start
        /// keep the volumes the envelope had at the start and at the end of the range. A range
        /// covering the whole timeline empties the list. Returns the index of the last point before
        /// the cut (the start point), or -1 when there is none; a range of no length removes
        /// nothing and returns the last point at or before its start.
        /// </summary>
        private int Delete(List<VolumeTime> pList, TimelineTimes pTimes, long timelineDuration)
        {
            if (pList == null)
                pList = m_pVolumeTimeList;
            if (pList == null || pList.Count == 0 || pTimes == null)
                return -1;

            long start = pTimes.Start;
            long end = Math.Max(pTimes.End, start);
            long length = end - start;

            if (length == 0)
            {
                int index = -1;
                for (int i = 0; i < pList.Count; i++)
                {
                    if (pList[i] != null && pList[i].Time <= start)
                        index = i;
                }
                return index;
            }

            if (start <= 0 && timelineDuration > 0 && end >= timelineDuration)
            {
                pList.Clear();
                return -1;
            }

            double startVolume = VolumeBefore(start, pList);
            double endVolume = VolumeAfter(end, pList);

            List<VolumeTime> result = new List<VolumeTime>(pList.Count + 2);
            bool pointAtEnd = false;
            foreach (VolumeTime volTime in pList)
            {
                if (volTime != null && volTime.Time < start)
                    result.Add(volTime);
            }
            int startIndex = result.Count;
            result.Add(new VolumeTime(startVolume, start));
            foreach (VolumeTime volTime in pList)
            {
                if (volTime != null && volTime.Time == end)
                    pointAtEnd = true;
            }
            if (!pointAtEnd)
                result.Add(new VolumeTime(endVolume, start));
            foreach (VolumeTime volTime in pList)
            {
                if (volTime != null && volTime.Time >= end)
                {
                    volTime.Time -= length;
                    result.Add(volTime);
                }
            }

            pList.Clear();
            pList.AddRange(result);
            return startIndex;
        }

        /// <summary>
        /// Finds the last point at or before time and the first point after it. Returns false when
        /// time is not between two points.
        /// </summary>
        private bool GetAdjacentVolumes(long time, List<VolumeTime> pVolumeList, ref VolumeTime pStart, ref VolumeTime pEnd)
        {
            if (pVolumeList == null)
                return false;

            for (int i = 0; i + 1 < pVolumeList.Count; i++)
            {
                VolumeTime pBefore = pVolumeList[i];
                VolumeTime pAfter = pVolumeList[i + 1];
                if (pBefore != null && pAfter != null && pBefore.Time <= time && time < pAfter.Time)
                {
                    pStart = pBefore;
                    pEnd = pAfter;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Moves the volume between pTimes.Start and pTimes.End by change steps of VolumeStep
        /// (kept within 0 to 100), or to 0 when bMute is set. The envelope keeps its volumes
        /// outside the selection: at each edge a point with the old volume and one with the new
        /// volume share the edge's time, so the level changes there at once.
        /// </summary>
        public void AlterVolumeSelection(TimelineTimes pTimes, int change, bool bMute)
        {
            if (pTimes == null || pTimes.End <= pTimes.Start)
                return;

            if (m_pVolumeTimeList == null)
                m_pVolumeTimeList = new List<VolumeTime>();
            List<VolumeTime> pList = m_pVolumeTimeList;

            long start = pTimes.Start;
            long end = pTimes.End;
            double startVolume = VolumeBefore(start, pList);
            double endVolume = VolumeAfter(end, pList);

            List<VolumeTime> result = new List<VolumeTime>(pList.Count + 4);
            if (pList.Count == 0 && start > 0)
                result.Add(new VolumeTime(startVolume, 0));
            foreach (VolumeTime volTime in pList)
            {
                if (volTime != null && volTime.Time < start)
                    result.Add(volTime);
            }
            result.Add(new VolumeTime(startVolume, start));
            result.Add(new VolumeTime(Alter(VolumeAfter(start, pList), change, bMute), start));
            foreach (VolumeTime volTime in pList)
            {
                if (volTime != null && volTime.Time > start && volTime.Time < end)
                {
                    volTime.Volume = Alter(volTime.Volume, change, bMute);
                    result.Add(volTime);
                }
            }
            result.Add(new VolumeTime(Alter(VolumeBefore(end, pList), change, bMute), end));
            result.Add(new VolumeTime(endVolume, end));
            foreach (VolumeTime volTime in pList)
            {
                if (volTime != null && volTime.Time > end)
                    result.Add(volTime);
            }

            pList.Clear();
            pList.AddRange(result);
            m_bEdited = true;
            m_bFirstVolumesAdd = false;
        }

        /// <summary>
        /// The volume just before time: where points change the volume at that very time, the
        /// volume before the change. 100 without points.
        /// </summary>
        private static double VolumeBefore(long time, List<VolumeTime> pList)
        {
            VolumeTime pBefore = null, pAfter = null;
            foreach (VolumeTime volTime in pList)
            {
                if (volTime == null)
                    continue;
                if (volTime.Time < time)
                    pBefore = volTime;
                else if (pAfter == null)
                    pAfter = volTime;
            }
            return Between(time, pBefore, pAfter);
        }

        /// <summary>
        /// The volume just after time: where points change the volume at that very time, the
        /// volume after the change. 100 without points.
        /// </summary>
        private static double VolumeAfter(long time, List<VolumeTime> pList)
        {
            VolumeTime pBefore = null, pAfter = null;
            foreach (VolumeTime volTime in pList)
            {
                if (volTime == null)
                    continue;
                if (volTime.Time <= time)
                    pBefore = volTime;
                else if (pAfter == null)
                    pAfter = volTime;
            }
            return Between(time, pBefore, pAfter);
        }

        private static double Between(long time, VolumeTime pBefore, VolumeTime pAfter)
        {
            if (pBefore == null && pAfter == null)
                return 100.0;
            if (pBefore == null)
                return pAfter.Volume;
            if (pAfter == null || pAfter.Time == pBefore.Time)
                return pAfter == null ? pBefore.Volume : pAfter.Volume;
            double ratio = (double)(time - pBefore.Time) / (pAfter.Time - pBefore.Time);
            return pBefore.Volume + (pAfter.Volume - pBefore.Volume) * ratio;
        }

        private static double Alter(double volume, int change, bool bMute)
        {
            if (bMute)
                return 0;
            return Math.Max(0, Math.Min(100, volume + change * VolumeStep));
        }
    }
}
