/*
 * Keeps an ordered list of coloured highlights that tile a timeline end to end, and reshapes that
 * list as the timeline is cut, trimmed or pasted into. BuildSelectionList fills a shared selection
 * list with the highlights that touch a time range. Delete and Trim call it directly, and Add
 * calls it through Delete, before they reshape the affected highlights. After most edits,
 * TidyHighlightList walks the list and moves every highlight after the first so it starts at its
 * predecessor's end while keeping its length. It can also merge same-colour neighbours, and it
 * recomputes whether any highlight differs from the default colour. The default colour is static,
 * so every collection shares it.
 */
namespace Evdador.DirectShow;
using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;

[Serializable]
public class HighlightCollection
{
    /// <summary>
    /// Highlights in timeline order. This may be the very ArrayList passed to the constructor, Add
    /// or the Highlights setter, because those store the reference rather than a copy.
    /// </summary>
    private ArrayList m_pHighlights;

    /// <summary>
    /// Scratch list rebuilt by each BuildSelectionList call. Delete and Trim read it straight after
    /// that call, and its contents are stale once another call runs.
    /// </summary>
    private ArrayList m_pSelectedHighlights;

    /// <summary>
    /// True when at least one highlight's colour differs from DefaultColour. Only TidyHighlightList
    /// (on lists of two or more) and Add (when it adopts a new list) recompute it.
    /// </summary>
    private bool m_bNoneDefaultColour;

    /// <summary>
    /// Static, so one default colour is shared by all collections; the static constructor sets it
    /// to black. Being static, it is also left out of serialization.
    /// </summary>
    private static Color m_DefaultColour;

    /// <summary>
    /// Re-chains the highlights without merging colours.
    /// </summary>
    private void TidyHighlightList()
    {
        TidyHighlightList(false);
    }

    /// <param name="bCompact">When true any highlights with the same colour will be merged together</param>
    private void TidyHighlightList([MarshalAs(UnmanagedType.U1)] bool bCompact)
    {
        // With fewer than two highlights there is nothing to re-chain, and the colour flag keeps
        // its previous value.
        if (m_pHighlights is object && m_pHighlights.Count > 1)
        {
            Highlight highlight;
            IEnumerator enumerator = m_pHighlights.GetEnumerator();
            if (enumerator.MoveNext())
            {
                highlight = (Highlight)enumerator.Current;
                Highlight previous;
                Color previousColour;
                ArrayList merged;
                previous = highlight;
                // Set here from the first highlight's colour and updated below from the rest.
                m_bNoneDefaultColour = highlight.Colour != DefaultColour;
                merged = null;
                // Highlights folded into a neighbour are collected here and removed after the
                // loop, because removing from an ArrayList while enumerating it makes the
                // enumerator throw.
                if (bCompact)
                {
                    merged = new ArrayList(m_pHighlights.Count);
                }

                previousColour = highlight.Colour;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        highlight = (Highlight)enumerator.Current;
                        // Duration is read before StartTime moves, so each highlight keeps its
                        // length while sliding to abut the previous one. For example, a 15-long
                        // highlight after one ending at 40 becomes 40..55. The first highlight's
                        // times are left as they are.
                        long duration = highlight.Duration;
                        highlight.StartTime = previous.EndTime;
                        highlight.EndTime = highlight.StartTime + duration;
                        if (bCompact)
                        {
                            // A highlight with the same colour as the last kept one is absorbed:
                            // the kept highlight grows to cover it and stays as previous, so a run
                            // of any length collapses into one. For example, red 0..10, red
                            // 10..25, blue 25..30 compacts to red 0..25, blue 25..30.
                            if (highlight.Colour == previousColour)
                            {
                                merged.Add(highlight);
                                previous.EndTime = highlight.EndTime;
                                highlight = previous;
                            }
                        }

                        // Once one non-default colour has been seen, the check is skipped for the
                        // remaining highlights.
                        if (!m_bNoneDefaultColour)
                        {
                            if (highlight.Colour != DefaultColour)
                            {
                                m_bNoneDefaultColour = true;
                            }
                        }

                        previousColour = highlight.Colour;
                        previous = highlight;
                    }
                    while (enumerator.MoveNext());
                }

                if (bCompact && merged.Count > 0)
                {
                    IEnumerator enumerator2 = merged.GetEnumerator();
                    if (enumerator2.MoveNext())
                    {
                        do
                        {
                            m_pHighlights.Remove(enumerator2.Current);
                        }
                        while (enumerator2.MoveNext());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the end time of the last highlight, which is the total length covered because the
    /// list is chained end to end. It returns 0 when the list or its last entry is null.
    /// </summary>
    private long GetDuration(ArrayList pHighlights)
    {
        if (pHighlights is object)
        {
            Highlight highlight = (Highlight)pHighlights[pHighlights.Count - 1];
            if (highlight is object)
            {
                return highlight.EndTime;
            }
        }

        return 0L;
    }

    /// <summary>
    /// Adopts the given list as is. The list is not re-chained, and the colour flag stays false
    /// until a tidy or an Add runs.
    /// </summary>
    public HighlightCollection(ArrayList pHighlights)
    {
        m_pHighlights = pHighlights;
        m_pSelectedHighlights = new ArrayList();
    }

    public HighlightCollection()
    {
        m_pHighlights = new ArrayList();
        m_pSelectedHighlights = new ArrayList();
    }

    /// <summary>
    /// Empties both lists in place, so any caller holding the same ArrayList sees it emptied too.
    /// The colour flag is not reset.
    /// </summary>
    public void Clear()
    {
        if (m_pHighlights is object)
        {
            m_pHighlights.Clear();
        }

        if (m_pSelectedHighlights is object)
        {
            m_pSelectedHighlights.Clear();
        }
    }

    /// <summary>
    /// Adds the highlights to the list, will stretch the highlights to fit in with the highlightInfo.TimelineSelectionStart
    /// </summary>
    /// <param name="pInfo">The encapsulated highlight data to adda</param>
    public void Add(HighlightInfo pInfo)
    {
        // Null or empty input leaves the collection unchanged.
        if (pInfo is object && pInfo.Highlights is object && pInfo.Highlights.Count > 0)
        {
            // First lays the incoming highlights end to end from the selection start, so their
            // times match the place they are pasted into.
            AdjustHighlighsForTimeline(pInfo);
            if (m_pHighlights is object && m_pHighlights.Count > 0)
            {
                IEnumerator enumerator;
                // Delete clears the selected span and returns the index of the highlight just
                // before the gap, so insertion starts right after it, between the two pieces
                // Delete leaves around the gap. When Delete cleared everything it returns -1 and
                // insertion starts at 0; when nothing was selected it returns 0 and insertion
                // starts at 1.
                int insertIndex = Delete(pInfo) + 1;
                enumerator = pInfo.Highlights.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        m_pHighlights.Insert(insertIndex, enumerator.Current);
                        insertIndex++;
                    }
                    while (enumerator.MoveNext());
                }

                // Re-chaining moves every highlight after the inserted ones to follow them,
                // pushing the rest of the timeline later by the pasted length.
                TidyHighlightList();
            }
            else
            {
                // An empty collection simply adopts the caller's list object, so later edits here
                // change that list too.
                m_pHighlights = pInfo.Highlights;
                m_bNoneDefaultColour = false;
                foreach (object item in m_pHighlights)
                {
                    Highlight added = (Highlight)item;
                    if (added is object && added.Colour != DefaultColour)
                    {
                        m_bNoneDefaultColour = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Deletes the highlights in the indicated area
    /// </summary>
    /// <param name="pInfo">The encapsulated highlight data to delete</param>
    /// <returns>Will return the index of the sample before the first highlight deleted, or 0 if it was the first highlight in the list, or -1 if the entire list was deleted</returns>
    public int Delete(HighlightInfo pInfo)
    {
        // Stays 0 when a precondition fails or no highlight falls in the selection.
        int result = 0;
        if (m_pHighlights is object && pInfo is object && pInfo.TimelineSelectionTimes is object)
        {
            TimelineTimes timelineSelectionTimes = pInfo.TimelineSelectionTimes;
            // A selection running from 0 to the full, non-zero timeline duration deletes
            // everything and reports -1.
            if (timelineSelectionTimes.Start == 0L && timelineSelectionTimes.End > 0 && timelineSelectionTimes.End == pInfo.TimelineDuration)
            {
                m_pHighlights.Clear();
                return -1;
            }

            if (BuildSelectionList(timelineSelectionTimes.Start, timelineSelectionTimes.End))
            {
                int index;
                long lastLengthPastEnd;
                Highlight lastSelected;
                // One highlight spans the whole selection, so it is split around the cut.
                if (m_pSelectedHighlights.Count == 1)
                {
                    Highlight selected = (Highlight)m_pSelectedHighlights[0];
                    index = m_pHighlights.IndexOf(selected);
                    long endTime = selected.EndTime;
                    selected.EndTime = timelineSelectionTimes.Start;
                    // The first half now ends at the selection start. The new second half gets the
                    // same colour, and its end is the old end minus the selection length. For
                    // example, a highlight 0..100 with selection 30..50 gives halves 0..30 and
                    // 30..80.
                    m_pHighlights.Insert(index + 1, new Highlight(timelineSelectionTimes.Start, endTime - timelineSelectionTimes.End + timelineSelectionTimes.Start, selected.Colour));
                    // Re-chaining then pulls every later highlight back by the removed length.
                    TidyHighlightList();
                    result = index;
                }
                else
                {
                    index = m_pSelectedHighlights.Count - 1;
                    Highlight firstSelected = (Highlight)m_pSelectedHighlights[0];
                    lastSelected = (Highlight)m_pSelectedHighlights[index];
                    result = m_pHighlights.IndexOf(firstSelected);
                    // The part of the last selected highlight that lies beyond the selection end.
                    // For example, with the last highlight at 40..70 (Duration 30) and selection
                    // end 50, this is 30 - 50 + 40 = 20.
                    lastLengthPastEnd = lastSelected.Duration - timelineSelectionTimes.End + lastSelected.StartTime;
                    // The first selected highlight is cut at the selection start, and the last one
                    // is moved to start there, keeping only its remainder. With selection start
                    // 30, the example above becomes 30..50.
                    firstSelected.EndTime = timelineSelectionTimes.Start;
                    lastSelected.StartTime = firstSelected.EndTime;
                    lastSelected.EndTime = lastSelected.StartTime + lastLengthPastEnd;
                    // Enumerates only the selected highlights between the first and the last
                    // (starting at index 1, length Count - 2). With exactly two selected, the
                    // range is empty.
                    IEnumerator enumerator = m_pSelectedHighlights.GetEnumerator(1, index - 1);
                    if (enumerator.MoveNext())
                    {
                        do
                        {
                            m_pHighlights.Remove(enumerator.Current);
                        }
                        while (enumerator.MoveNext());
                    }

                    TidyHighlightList();
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Cuts the highlights to fit in the indicated selection.
    /// </summary>
    /// <param name="pSelectionTimes">The encapsulated times</param>
    public void Trim(TimelineTimes pSelectionTimes)
    {
        // Keeps only what lies inside the selection and rebases it to start at 0. Does nothing
        // when there is no list or nothing is selected.
        if (m_pHighlights is object && BuildSelectionList(pSelectionTimes.Start, pSelectionTimes.End))
        {
            Highlight firstSelected = (Highlight)m_pSelectedHighlights[0];
            Highlight lastSelected = (Highlight)m_pSelectedHighlights[m_pSelectedHighlights.Count - 1];
            // BuildSelectionList also picks up a highlight that merely ends at the selection
            // start. It is dropped here so the kept range begins with a highlight that actually
            // overlaps.
            if (m_pSelectedHighlights.Count > 1 && firstSelected.EndTime == pSelectionTimes.Start)
            {
                m_pSelectedHighlights.RemoveAt(0);
                firstSelected = (Highlight)m_pSelectedHighlights[0];
            }
            // Removes everything before the first selected highlight and after the last one.
            m_pHighlights.RemoveRange(0, m_pHighlights.IndexOf(firstSelected));
            int afterLastIndex = m_pHighlights.IndexOf(lastSelected) + 1;
            m_pHighlights.RemoveRange(afterLastIndex, m_pHighlights.Count - afterLastIndex);
            firstSelected.StartTime = 0L;
            if (m_pSelectedHighlights.Count == 1)
            {
                // A single highlight becomes exactly the selection length; for example, selection
                // 35..50 gives 0..15.
                firstSelected.EndTime = pSelectionTimes.End - pSelectionTimes.Start;
            }
            else
            {
                firstSelected.EndTime -= pSelectionTimes.Start;
                // Measured before TidyHighlightList moves the last highlight's start. Example: A
                // 0..30, B 30..60, C 60..90 with selection 40..70. B becomes 0..20, the remainder
                // of C is 70 - 60 = 10, tidying moves C to 20..50, and the next line makes it
                // 20..30, for a total of 30 = 70 - 40.
                long lastLengthInSelection = pSelectionTimes.End - lastSelected.StartTime;
                TidyHighlightList();
                lastSelected.EndTime = lastSelected.StartTime + lastLengthInSelection;
            }
        }
    }

    /// <summary>
    /// Will stretch the highlights to fit in the selection.
    /// </summary>
    /// <param name="pInfo">The encapsulated highlight data.</param>
    public static void AdjustHighlighsForTimeline(HighlightInfo pInfo)
    {
        // Re-chains the caller's highlights in place from TimelineSelectionStart, keeping each
        // one's length. It then forces the last highlight to end at TimelineSelectionStart +
        // HighlightTracksDuration, stretching or shrinking it. For example, start 100, lengths 10
        // and 20, and HighlightTracksDuration 40 give 100..110 and 110..140.
        if (pInfo is object && pInfo.Highlights is object && pInfo.Highlights.Count > 0)
        {
            Highlight highlight = null;
            long nextStart = pInfo.TimelineSelectionStart;
            long tracksEnd = pInfo.HighlightTracksDuration + nextStart;
            IEnumerator enumerator = pInfo.Highlights.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    highlight = (Highlight)enumerator.Current;
                    long duration = highlight.EndTime - highlight.StartTime;
                    highlight.StartTime = nextStart;
                    highlight.EndTime = highlight.StartTime + duration;
                    nextStart = highlight.EndTime;
                }
                while (enumerator.MoveNext());
            }

            highlight.EndTime = tracksEnd;
        }
    }

    /// <summary>
    /// Fills the selection list and returns whether anything was added. For a range (end &gt;
    /// start), it takes the highlights whose times touch [start, end], ends included, and stops at
    /// the first one starting at or after end. With selection 30..50, a highlight 0..30 is taken
    /// but one starting at 50 is not. For a point (end &lt;= start), it takes only the first
    /// highlight whose start and end enclose start.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool BuildSelectionList(long startTime, long endTime)
    {
        IEnumerator enumerator = default(IEnumerator);
        Highlight highlight = default(Highlight);
        Highlight candidate = default(Highlight);
        bool inSelection;
        bool found = false;
        if (m_pHighlights is object && m_pHighlights.Count > 0)
        {
            enumerator = m_pHighlights.GetEnumerator();
            // The selection list is reused: it is created if null, otherwise cleared and sized to
            // the highlight count.
            if (m_pSelectedHighlights is null)
            {
                m_pSelectedHighlights = new ArrayList(m_pHighlights.Count);
            }
            else
            {
                m_pSelectedHighlights.Clear();
                m_pSelectedHighlights.Capacity = m_pHighlights.Count;
            }

            if (endTime > startTime)
            {
                inSelection = false;
                if (enumerator.MoveNext())
                {
                    do
                    {
                        highlight = (Highlight)enumerator.Current;
                        if (highlight is object)
                        {
                            if (startTime <= highlight.EndTime && endTime >= highlight.StartTime)
                            {
                                inSelection = true;
                            }
                            else if (!inSelection)
                            {
                                // Skips highlights before the range; once the range has been
                                // reached, later highlights are no longer skipped by this test.
                                continue;
                            }

                            if (highlight.StartTime >= endTime)
                            {
                                break;
                            }

                            m_pSelectedHighlights.Add(highlight);
                            found = true;
                        }
                    }
                    while (enumerator.MoveNext());
                }
            }
            else if (enumerator.MoveNext())
            {
                do
                {
                    candidate = (Highlight)enumerator.Current;
                    if (candidate.StartTime <= startTime && candidate.EndTime >= startTime)
                    {
                        m_pSelectedHighlights.Add(candidate);
                        return true;
                    }
                }
                while (enumerator.MoveNext());
            }
        }

        return found;
    }

    /// <summary>
    /// Returns null when there is no list, so callers must check before calling MoveNext.
    /// </summary>
    public IEnumerator GetEnumerator()
    {
        if (m_pHighlights is object)
        {
            return m_pHighlights.GetEnumerator();
        }

        return null;
    }

    public int Count
    {
        get
        {
            if (m_pHighlights is object)
            {
                return m_pHighlights.Count;
            }

            return 0;
        }
    }

    /// <summary>
    /// Reflects the last tidy or Add. Neither the Highlights setter nor a change of DefaultColour
    /// updates it.
    /// </summary>
    public bool HasNoneDefaultColour
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return m_bNoneDefaultColour;
        }
    }

    public Color DefaultColour
    {
        get
        {
            return m_DefaultColour;
        }
        set
        {
            m_DefaultColour = value;
        }
    }

    /// <summary>
    /// Copies each non-null highlight with its own Clone into a new list. The selection list starts
    /// empty in the copy.
    /// </summary>
    public HighlightCollection Clone()
    {
        HighlightCollection highlightCollection = new HighlightCollection();
        IEnumerator enumerator = GetEnumerator();
        Highlight highlight;
        ArrayList arrayList = new ArrayList(m_pHighlights.Count);
        if (enumerator.MoveNext())
        {
            do
            {
                highlight = (Highlight)enumerator.Current;
                if (highlight is object)
                {
                    arrayList.Add(highlight.Clone());
                }
            }
            while (enumerator.MoveNext());
        }

        highlightCollection.m_pHighlights = arrayList;
        // DefaultColour is static, so this assignment rewrites the shared value unchanged.
        highlightCollection.DefaultColour = DefaultColour;
        highlightCollection.m_bNoneDefaultColour = HasNoneDefaultColour;
        return highlightCollection;
    }

    /// <summary>
    /// The setter swaps the list without re-chaining it or updating the colour flag.
    /// </summary>
    public ArrayList Highlights
    {
        get
        {
            return m_pHighlights;
        }
        set
        {
            m_pHighlights = value;
        }
    }

    /// <summary>
    /// Checks the highlight end times all lie within the timeline duration.
    /// If any are over, they will be truncated.
    /// It also won't allow abutting highlights.
    /// </summary>
    /// <param name="timelineDuration">The current timeline duration</param>
    public void CheckAdjustHighlightTimings(long timelineDuration)
    {
        // Only the first highlight ending past timelineDuration is cut back to it; every later one
        // past it is collected and removed after the enumeration. With duration 50, for example,
        // 0..40, 40..60, 60..80 becomes 0..40, 40..50.
        if (Count > 0)
        {
            IEnumerator enumerator = GetEnumerator();
            Highlight highlight;
            ArrayList beyondEnd;
            bool firstCutDone = false;
            beyondEnd = new ArrayList();
            if (enumerator.MoveNext())
            {
                do
                {
                    highlight = (Highlight)enumerator.Current;
                    if (highlight is object && highlight.EndTime > timelineDuration)
                    {
                        if (firstCutDone)
                        {
                            beyondEnd.Add(enumerator.Current);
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
                enumerator = beyondEnd.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        m_pHighlights.Remove(enumerator.Current);
                    }
                    while (enumerator.MoveNext());
                }
            }

            // Compacting merges neighbours of equal colour so no two adjacent highlights share a
            // colour. The last highlight is then stretched or cut to end exactly at
            // timelineDuration.
            TidyHighlightList(true);
            Highlight last = (Highlight)m_pHighlights[m_pHighlights.Count - 1];
            if (last is object)
            {
                last.EndTime = timelineDuration;
            }
        }
    }

    static HighlightCollection()
    {
        m_DefaultColour = Color.Black;
    }
}
