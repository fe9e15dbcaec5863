/*
 * Keeps an ordered, back-to-back list of coloured time segments and edits it as selections are
 * deleted, inserted or trimmed. Each edit first calls BuildSelectionList, which gathers the run of
 * segments a time range touches into the shared m_pSelectedHighlights scratch list. The edit then
 * cuts or resizes those segments and calls TidyHighlightList, which re-chains all start times so
 * each segment begins where the previous one ends. Add relies on this order:
 * AdjustHighlightsForTimeline lays out the new segments, Delete removes the selected span and
 * returns an index, and the new segments are spliced in after it. The default colour index is one
 * static value shared by all collections.
 */
namespace Evdador.DirectShow
{
    using Evdador.Drawing;
    using System;
    using System.Collections.Generic;
    using System.Drawing.Drawing2D;
    using System.Runtime.InteropServices;

    [Serializable]
    public class HighlightCollection : ICloneable
    {
        /// <summary>
        /// Segments in timeline order; after TidyHighlightList each StartTime equals the previous
        /// EndTime. The first segment's start is only set to 0 by Add's filler or by Trim.
        /// </summary>
        private List<Highlight> m_pHighlights;
        /// <summary>
        /// Scratch output of BuildSelectionList, overwritten by every call, so it is read only
        /// straight after that call, as Delete and Trim do. Clone does not copy it.
        /// </summary>
        private List<Highlight> m_pSelectedHighlights;
        /// <summary>
        /// True when the last TidyHighlightList pass found a segment whose ColorIndex differs from
        /// the default. Only that method and the protected setter change it.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        private bool m_customColour;
        /// <summary>
        /// Static, so the DefaultColourIndex property reads and writes one value shared by every
        /// HighlightCollection. The filler segments created by Add take this colour.
        /// </summary>
        private static int m_defaultColourIndex = 0;

        /// <summary>
        /// Keeps the caller's list itself rather than a copy, so edits made here are visible to
        /// anyone else holding that list.
        /// </summary>
        public HighlightCollection(List<Highlight> pHighlights)
        {
            this.m_pHighlights = pHighlights;
            this.m_pSelectedHighlights = new List<Highlight>();
        }

        public HighlightCollection()
        {
            this.m_pHighlights = new List<Highlight>();
            this.m_pSelectedHighlights = new List<Highlight>();
        }

        /// <summary>
        /// Empties both lists but keeps the list objects, so a list passed to the constructor or
        /// the Highlights setter is emptied as well.
        /// </summary>
        public void Clear()
        {
            if (this.m_pHighlights != null)
            {
                this.m_pHighlights.Clear();
            }
            if (this.m_pSelectedHighlights != null)
            {
                this.m_pSelectedHighlights.Clear();
            }
        }

        /// <summary>
        /// Inserts pInfo's segments at the selection position, replacing any segments the selection
        /// covered. AdjustHighlightsForTimeline runs first so the new segments already carry
        /// timeline times before Delete uses TimelineSelectionTimes to cut the old span out.
        /// </summary>
        public void Add(HighlightInformation pInfo)
        {
            if (((pInfo != null) && (pInfo.Highlights != null)) && (pInfo.Highlights.Count > 0))
            {
                AdjustHighlightsForTimeline(pInfo);
                if ((this.m_pHighlights != null) && (this.m_pHighlights.Count > 0))
                {
                    // Delete returns the index of the segment left just before the cut, or the
                    // last index when the selection lies past the end. Adding one turns this into
                    // the insertion position after that segment.
                    int selectionStartIndex = this.Delete(pInfo);
                    selectionStartIndex++;
                    List<Highlight>.Enumerator enumerator = pInfo.Highlights.GetEnumerator();
                    // This is the segment now just before the insertion point; if the new segments
                    // start after it ends, a default-coloured filler closes the gap. Example: the
                    // previous segment ends at 400 and the new first starts at 500, so a 400–500
                    // filler is inserted and the index moves past it.
                    Highlight previousHighlight = (selectionStartIndex > 0) ? this.m_pHighlights[selectionStartIndex - 1] : null;
                    Highlight firstNewHighlight = pInfo.Highlights[0];
                    if ((previousHighlight != null) && (firstNewHighlight.StartTime > previousHighlight.EndTime))
                    {
                        this.m_pHighlights.Insert(selectionStartIndex, new Highlight(previousHighlight.EndTime, firstNewHighlight.StartTime, m_defaultColourIndex));
                        selectionStartIndex++;
                    }
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            // Inserting at a rising index keeps the new segments in their own
                            // order, ahead of whatever followed the cut.
                            this.m_pHighlights.Insert(selectionStartIndex, enumerator.Current);
                            selectionStartIndex++;
                        }
                        while (enumerator.MoveNext());
                    }
                    // Re-chains every segment after the first, so the segments that followed the
                    // insertion point move later by the inserted length and keep their own
                    // durations.
                    this.TidyHighlightList();
                }
                else
                {
                    // With no existing segments the incoming list is adopted by reference, so
                    // pInfo.Highlights and this collection share one list from here on.
                    this.m_pHighlights = pInfo.Highlights;
                    Highlight firstHighlight = pInfo.Highlights[0];
                    // A default-coloured filler from 0 is prepended when the first new segment
                    // starts later, so the list covers the timeline from its start. Example: a
                    // first segment at 300 gets a 0–300 filler in front of it.
                    if (firstHighlight.StartTime > 0L)
                    {
                        this.m_pHighlights.Insert(0, new Highlight(0L, firstHighlight.StartTime, m_defaultColourIndex));
                    }
                }
            }
        }

        /// <summary>
        /// Keeps only the part of the timeline inside the selection and shifts it to start at 0.
        /// Example: segments 0–100, 100–300 and 300–400 with a selection of 50–350 are all
        /// selected. The first becomes 0–50, tidying moves the others to 50–250 and 250–350, and
        /// the last is cut to 250–300, giving 300, the selection length.
        /// </summary>
        public void Trim(TimelineTimes pSelectionTimes)
        {
            if ((this.m_pHighlights != null) && this.BuildSelectionList(pSelectionTimes.Start, pSelectionTimes.End))
            {
                Highlight firstSelected = this.m_pSelectedHighlights[0];
                Highlight lastSelected = this.m_pSelectedHighlights[this.m_pSelectedHighlights.Count - 1];
                // A segment that only touches the selection start holds none of it.
                if (this.m_pSelectedHighlights.Count > 1 && firstSelected.EndTime == pSelectionTimes.Start)
                {
                    this.m_pSelectedHighlights.RemoveAt(0);
                    firstSelected = this.m_pSelectedHighlights[0];
                }
                // Drops every segment before the first selected one and after the last selected
                // one. The second index is looked up only after the first removal, because
                // positions have shifted.
                this.m_pHighlights.RemoveRange(0, this.m_pHighlights.IndexOf(firstSelected));
                int afterLastIndex = this.m_pHighlights.IndexOf(lastSelected) + 1;
                this.m_pHighlights.RemoveRange(afterLastIndex, this.m_pHighlights.Count - afterLastIndex);
                firstSelected.StartTime = 0L;
                if (this.m_pSelectedHighlights.Count == 1)
                {
                    // A single selected segment simply becomes the whole selection length.
                    firstSelected.EndTime = pSelectionTimes.End - pSelectionTimes.Start;
                }
                else
                {
                    // The first segment keeps only its part after the selection start. Its EndTime
                    // still holds the absolute time, because only StartTime was changed above.
                    firstSelected.EndTime -= pSelectionTimes.Start;
                    // The last segment's length inside the selection must be taken before
                    // TidyHighlightList moves its StartTime. It is reapplied from the new start
                    // afterwards, cutting off the part past the selection end.
                    long lastLengthInSelection = pSelectionTimes.End - lastSelected.StartTime;
                    this.TidyHighlightList();
                    lastSelected.EndTime = lastSelected.StartTime + lastLengthInSelection;
                }
            }
        }

        /// <summary>
        /// Removes the span TimelineSelectionTimes from the segments and closes the gap, so
        /// everything after it moves earlier by the span's length. Returns the index of the segment
        /// left just before the cut, -1 when the whole timeline was selected and all segments were
        /// cleared, or 0 when nothing applied.
        /// </summary>
        public int Delete(HighlightInformation pInfo)
        {
            int startIndex = 0;
            if (((this.m_pHighlights != null) && (pInfo != null)) && (pInfo.TimelineSelectionTimes != null))
            {
                TimelineTimes timelineSelectionTimes = pInfo.TimelineSelectionTimes;
                // A selection from 0 to exactly TimelineDuration counts as the whole timeline. A
                // zero End is excluded, so an empty selection does not clear everything.
                if (((timelineSelectionTimes.Start == 0L) && (timelineSelectionTimes.End > 0L)) && (timelineSelectionTimes.End == pInfo.TimelineDuration))
                {
                    this.m_pHighlights.Clear();
                    return -1;
                }
                if (this.BuildSelectionList(timelineSelectionTimes.Start, timelineSelectionTimes.End))
                {
                    Highlight lastSelected;
                    Highlight firstSelected;
                    long lastLengthPastEnd;
                    // When the span falls inside one segment, that segment is split. The first
                    // piece ends at the selection start, and a new piece of the same colour holds
                    // what lay past the selection end. Example: segment 100–300 with selection
                    // 150–250 becomes 100–150 plus a new 150–200, and tidying moves every later
                    // segment back by 100.
                    if (this.m_pSelectedHighlights.Count == 1)
                    {
                        lastSelected = this.m_pSelectedHighlights[0];
                        startIndex = this.m_pHighlights.IndexOf(lastSelected);
                        long endTime = lastSelected.EndTime;
                        lastSelected.EndTime = timelineSelectionTimes.Start;
                        long lengthPastEnd = endTime - timelineSelectionTimes.End;
                        if (lengthPastEnd > 0L)
                        {
                            this.m_pHighlights.Insert(startIndex + 1, new Highlight(timelineSelectionTimes.Start, timelineSelectionTimes.Start + lengthPastEnd, lastSelected.ColorIndex));
                        }
                        this.TidyHighlightList();
                    }
                    else
                    {
                        // When the span crosses several segments, the first is cut at the
                        // selection start and every segment in between is removed. The last keeps
                        // only its part after the selection end and is moved to follow the first.
                        // Example: 0–100, 100–300 and 300–400 with selection 50–350 leave 0–50 and
                        // 50–100.
                        int lastSelectedIndex = this.m_pSelectedHighlights.Count - 1;
                        firstSelected = this.m_pSelectedHighlights[0];
                        lastSelected = this.m_pSelectedHighlights[lastSelectedIndex];
                        startIndex = this.m_pHighlights.IndexOf(firstSelected);
                        // lastLengthPastEnd must be taken before the last segment's times are
                        // rewritten, because it measures how far that segment reached past the
                        // selection end.
                        lastLengthPastEnd = lastSelected.EndTime - timelineSelectionTimes.End;
                        firstSelected.EndTime = timelineSelectionTimes.Start;
                        if (lastLengthPastEnd > 0L)
                        {
                            lastSelected.StartTime = firstSelected.EndTime;
                            lastSelected.EndTime = lastSelected.StartTime + lastLengthPastEnd;
                        }
                        else
                        {
                            // Nothing of the last segment lies past the selection end.
                            this.m_pHighlights.Remove(lastSelected);
                        }
                        // GetRange(1, lastSelectedIndex - 1) covers only the middle segments; with
                        // exactly two selected it is empty and nothing is removed.
                        List<Highlight>.Enumerator enumerator = this.m_pSelectedHighlights.GetRange(1, lastSelectedIndex - 1).GetEnumerator();
                        if (enumerator.MoveNext())
                        {
                            do
                            {
                                this.m_pHighlights.Remove(enumerator.Current);
                            }
                            while (enumerator.MoveNext());
                        }
                        this.TidyHighlightList();
                    }
                }
                else if (this.m_pHighlights.Count > 1)
                {
                    int lastIndex = this.m_pHighlights.Count - 1;
                    // No segment was selected. When the selection ends past the last segment, the
                    // last index is returned so Add appends after it.
                    if (this.m_pHighlights[lastIndex].EndTime < timelineSelectionTimes.End)
                    {
                        startIndex = lastIndex;
                    }
                }
            }
            return startIndex;
        }

        /// <summary>
        /// Fills m_pSelectedHighlights with the segments the range touches and returns true if it
        /// found any. For a real range the bounds are inclusive, so a segment ending exactly at
        /// startTime is included. When endTime is not after startTime, the range is treated as a
        /// single point and only the first segment containing it is taken, so at a boundary the
        /// earlier segment wins.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool BuildSelectionList(long startTime, long endTime)
        {
            bool found = false;
            if ((this.m_pHighlights != null) && (this.m_pHighlights.Count > 0))
            {
                List<Highlight>.Enumerator enumerator = this.m_pHighlights.GetEnumerator();
                if (this.m_pSelectedHighlights == null)
                {
                    this.m_pSelectedHighlights = new List<Highlight>(this.m_pHighlights.Count);
                }
                else
                {
                    this.m_pSelectedHighlights.Clear();
                    // Capacity is set to the segment count, an upper bound on how many can be
                    // selected, so adding never has to grow the list.
                    this.m_pSelectedHighlights.Capacity = this.m_pHighlights.Count;
                }
                if (endTime > startTime)
                {
                    bool inSelection = false;
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            Highlight current = enumerator.Current;
                            if (current != null)
                            {
                                // Once a touching segment is found, inSelection stays true and each
                                // following segment is kept until one starts at or after endTime.
                                // Null entries and segments before the first match are skipped.
                                // Example: with 0–100, 100–300 and 300–400 and range 150–250, the
                                // first is skipped, the second kept, and the third ends the scan
                                // because 300 >= 250.
                                if ((startTime <= current.EndTime) && (endTime >= current.StartTime))
                                {
                                    inSelection = true;
                                }
                                else if (!inSelection)
                                {
                                    continue;
                                }
                                if (current.StartTime >= endTime)
                                {
                                    return found;
                                }
                                this.m_pSelectedHighlights.Add(current);
                                found = true;
                            }
                        }
                        while (enumerator.MoveNext());
                    }
                    return found;
                }
                if (enumerator.MoveNext())
                {
                    do
                    {
                        Highlight item = enumerator.Current;
                        if ((item.StartTime <= startTime) && (item.EndTime >= startTime))
                        {
                            this.m_pSelectedHighlights.Add(item);
                            return true;
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            return found;
        }

        /// <summary>
        /// Rewrites pInfo's segments in place so they lie back to back from TimelineSelectionStart,
        /// each keeping its length. The last one's end is then set to TimelineSelectionStart plus
        /// HighlightTracksDuration, stretching or shortening it. Example: start 500, lengths 100
        /// and 50, and HighlightTracksDuration 200 give 500–600 and 600–700.
        /// </summary>
        public static void AdjustHighlightsForTimeline(HighlightInformation pInfo)
        {
            if (((pInfo != null) && (pInfo.Highlights != null)) && (pInfo.Highlights.Count > 0))
            {
                Highlight highlight;
                long timelineSelectionStart = pInfo.TimelineSelectionStart;
                // Computed from the original start, before the loop advances
                // timelineSelectionStart.
                long tracksEnd = pInfo.HighlightTracksDuration + timelineSelectionStart;
                highlight = null;
                List<Highlight>.Enumerator enumerator = pInfo.Highlights.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        highlight = enumerator.Current;
                        long duration = highlight.EndTime - highlight.StartTime;
                        highlight.StartTime = timelineSelectionStart;
                        highlight.EndTime = highlight.StartTime + duration;
                        timelineSelectionStart = highlight.EndTime;
                    }
                    while (enumerator.MoveNext());
                }
                highlight.EndTime = tracksEnd;
            }
        }

        private void TidyHighlightList()
        {
            this.TidyHighlightList(false);
        }

        /// <summary>
        /// Walks the list from the second segment, moving each to start at the previous segment's
        /// end and ending it by the Duration read before the move. This keeps the list contiguous
        /// without changing lengths, and the first segment is never moved. With bCompact, a segment
        /// whose colour matches the running one is merged into it: the running segment's end is
        /// extended and the merged one is queued for removal. Example: 0–100 colour 1, 100–150
        /// colour 1 and 150–200 colour 2 compact to 0–150 and 150–200.
        /// </summary>
        private void TidyHighlightList([MarshalAs(UnmanagedType.U1)] bool bCompact)
        {
            if ((this.m_pHighlights != null) && (this.m_pHighlights.Count > 1))
            {
                List<Highlight>.Enumerator enumerator = this.m_pHighlights.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    Highlight item = enumerator.Current;
                    Highlight current = item;
                    // m_customColour is recomputed on each pass: it is reset here and set when a
                    // later segment, or a segment that absorbed one, has a colour other than the
                    // default.
                    this.m_customColour = false;
                    List<Highlight> list = null;
                    if (bCompact)
                    {
                        list = new List<Highlight>(this.m_pHighlights.Count);
                    }
                    int colorIndex = item.ColorIndex;
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            item = enumerator.Current;
                            long duration = item.Duration;
                            item.StartTime = current.EndTime;
                            item.EndTime = item.StartTime + duration;
                            if (bCompact && (item.ColorIndex == colorIndex))
                            {
                                list.Add(item);
                                current.EndTime = item.EndTime;
                                // The merged result becomes the running segment, so the next
                                // segment is chained to it and compared with its colour.
                                item = current;
                            }
                            if (!this.m_customColour)
                            {
                                if (item.ColorIndex != m_defaultColourIndex)
                                {
                                    this.m_customColour = true;
                                }
                            }
                            colorIndex = item.ColorIndex;
                            current = item;
                        }
                        while (enumerator.MoveNext());
                    }
                    // Removal waits until the walk ends, because changing a List<T> while its
                    // enumerator is in use makes the next MoveNext throw.
                    if (bCompact && (list.Count > 0))
                    {
                        List<Highlight>.Enumerator enumerator2 = list.GetEnumerator();
                        if (enumerator2.MoveNext())
                        {
                            do
                            {
                                this.m_pHighlights.Remove(enumerator2.Current);
                            }
                            while (enumerator2.MoveNext());
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fits the segments to a new timeline length. The first segment ending past
        /// timelineDuration is cut to end there, and every later one ending past it is removed.
        /// Same-coloured neighbours are then merged, and the last segment is set to end exactly at
        /// timelineDuration, which also stretches it when the timeline grew. Example: duration 250
        /// with 0–100, 100–300 and 300–400 gives 0–100 and 100–250.
        /// </summary>
        public void CheckAdjustHighlightTimings(long timelineDuration)
        {
            if (this.m_pHighlights.Count > 0)
            {
                Highlight highlight;
                List<Highlight>.Enumerator enumerator = this.m_pHighlights.GetEnumerator();
                bool firstCutDone = false;
                List<Highlight> beyondEnd = new List<Highlight>();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        highlight = enumerator.Current;
                        if ((highlight != null) && (highlight.EndTime > timelineDuration))
                        {
                            if (firstCutDone)
                            {
                                beyondEnd.Add(highlight);
                            }
                            else
                            {
                                highlight.EndTime = timelineDuration;
                                firstCutDone = true;
                            }
                        }
                    }
                    while (enumerator.MoveNext());
                }
                if (beyondEnd.Count > 0)
                {
                    List<Highlight>.Enumerator enumerator2 = beyondEnd.GetEnumerator();
                    if (enumerator2.MoveNext())
                    {
                        do
                        {
                            this.m_pHighlights.Remove(enumerator2.Current);
                        }
                        while (enumerator2.MoveNext());
                    }
                }
                // Compacting runs before the final end is set, so the cut or stretch applies to
                // whichever segment is last after merging.
                this.TidyHighlightList(true);
                highlight = this.m_pHighlights[this.m_pHighlights.Count - 1];
                if (highlight != null)
                {
                    highlight.EndTime = timelineDuration;
                }
            }
        }

        /// <summary>
        /// Reads the total length as the last segment's EndTime, which relies on the list being
        /// contiguous from 0. A null list or a null last entry gives 0.
        /// </summary>
        private long GetDuration(List<Highlight> pHighlights)
        {
            if (pHighlights != null)
            {
                Highlight highlight = pHighlights[pHighlights.Count - 1];
                if (highlight != null)
                {
                    return highlight.EndTime;
                }
            }
            return 0L;
        }

        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Clones each non-null segment into a fresh list, so edits to the copy never move the
        /// original's segments, and the selection scratch list starts empty. DefaultColourIndex is
        /// static, so copying it leaves the same shared value in place.
        /// </summary>
        public HighlightCollection Clone()
        {
            HighlightCollection collection = new HighlightCollection();
            List<Highlight>.Enumerator enumerator = this.m_pHighlights.GetEnumerator();
            List<Highlight> list = new List<Highlight>(this.m_pHighlights.Count);
            if (enumerator.MoveNext())
            {
                do
                {
                    Highlight current = enumerator.Current;
                    if (current != null)
                    {
                        list.Add(current.Clone());
                    }
                }
                while (enumerator.MoveNext());
            }
            collection.m_pHighlights = list;
            collection.DefaultColourIndex = this.DefaultColourIndex;
            collection.m_customColour = this.m_customColour;
            return collection;
        }

        /// <summary>
        /// Reflects the last TidyHighlightList pass, so it can be out of date after segments are
        /// edited directly through Highlights.
        /// </summary>
        public bool HasCustomColour
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_customColour;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            protected set
            {
                this.m_customColour = value;
            }
        }

        /// <summary>
        /// Exposes the live list. The setter takes the caller's list by reference and leaves the
        /// selection scratch list as it was.
        /// </summary>
        public List<Highlight> Highlights
        {
            get
            {
                return this.m_pHighlights;
            }
            set
            {
                this.m_pHighlights = value;
            }
        }

        /// <summary>
        /// An instance property over a static field, so setting it on one collection changes the
        /// filler colour and the HasCustomColour test for every collection.
        /// </summary>
        public int DefaultColourIndex
        {
            get
            {
                return m_defaultColourIndex;
            }
            set
            {
                m_defaultColourIndex = value;
            }
        }
    }
}
