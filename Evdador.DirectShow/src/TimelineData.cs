/*
 * Holds the state of one timeline: its tracks, volume envelope, highlight segments, cached
 * waveform data with the flags that say when to rebuild it, and the last drawn size. Duration and
 * SplitToChunks both read the track list, and SplitToChunks groups back-to-back tracks into
 * AudioTrackData chunks re-based to each chunk's start. The copy constructor deep-clones tracks,
 * highlights and envelope but leaves the waveform lists null and raises the rebuild flags, so the
 * copy recomputes its waveform. The other constructors call Init, which replaces the envelope and
 * highlights and takes a new ID from a static counter.
 */
namespace Evdador.DirectShow
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;

    [Serializable]
    public class TimelineData : ICloneable
    {
        private TrackCollection m_pTrackCollection;
        private int m_PreviousHeight;
        private int m_PreviousWidth;
        [MarshalAs(UnmanagedType.U1)]
        private bool m_bNewSamples;
        [MarshalAs(UnmanagedType.U1)]
        private bool m_bRebuildWaveformPath;
        private VolumeEnvelope m_pVolumeEnvelope;
        private HighlightCollection m_pHighlightCollection;
        [MarshalAs(UnmanagedType.U1)]
        private bool m_ShowHighlights;
        /// <summary>
        /// Static, so it is shared by every timeline. Init sets it to 8 directly, bypassing the
        /// property's lower limit of 2.
        /// </summary>
        private static int m_NumberDefaultVolumePoints = 0;
        /// <summary>
        /// Static counter behind every ID; each copy or Init call takes its current value and then
        /// advances it.
        /// </summary>
        private static int m_nextId = 0;
        private int m_id;
        /// <summary>
        /// Null until SetWaveformBuffer or AddWaveformData assigns it, and GetNewSamples treats
        /// null as needing new samples.
        /// </summary>
        private List<WaveformData> m_pWaveformBuffer;
        private List<SampleData> m_pWaveformSampleData;
        private long m_nTimeOffset;

        /// <summary>
        /// Post-increment returns the counter's value before advancing it, so the first ID handed
        /// out is 0.
        /// </summary>
        private static int GetNewID()
        {
            return m_nextId++;
        }

        /// <summary>
        /// The copy keeps ShowHighlights and TimeOffset but gets a fresh ID. Init is not called, so
        /// a source without an envelope or highlight collection leaves those null here; the
        /// envelope getters create one on demand, but HighlightList stays null.
        /// </summary>
        public TimelineData(TimelineData data)
        {
            this.m_pTrackCollection = null;
            this.m_PreviousHeight = 0;
            this.m_PreviousWidth = 0;
            // Both flags start true and the waveform lists null, so the copy rebuilds its waveform
            // instead of sharing the source's cache.
            this.m_bNewSamples = true;
            this.m_bRebuildWaveformPath = true;
            this.m_pVolumeEnvelope = null;
            this.m_pHighlightCollection = null;
            this.m_ShowHighlights = data.m_ShowHighlights;
            this.m_id = m_nextId++;
            this.m_pWaveformBuffer = null;
            this.m_pWaveformSampleData = null;
            this.m_nTimeOffset = data.m_nTimeOffset;
            TrackCollection trackCollection = data.m_pTrackCollection;
            if (trackCollection != null)
            {
                this.m_pTrackCollection = trackCollection.Clone();
            }
            HighlightCollection highlightCollection = data.m_pHighlightCollection;
            if (highlightCollection != null)
            {
                this.m_pHighlightCollection = highlightCollection.Clone();
            }
            VolumeEnvelope pVolumeEnvelope = data.m_pVolumeEnvelope;
            if (pVolumeEnvelope != null)
            {
                this.m_pVolumeEnvelope = pVolumeEnvelope.Clone();
            }
        }

        /// <summary>
        /// Keeps pTrackList by reference. The ID of 0 set here is replaced by Init, which also
        /// supplies the envelope and highlight collection.
        /// </summary>
        public TimelineData(TrackCollection pTrackList)
        {
            this.m_pTrackCollection = pTrackList;
            this.m_PreviousHeight = 0;
            this.m_PreviousWidth = 0;
            this.m_bNewSamples = false;
            this.m_bRebuildWaveformPath = false;
            this.m_pVolumeEnvelope = null;
            this.m_pHighlightCollection = null;
            this.m_ShowHighlights = false;
            this.m_id = 0;
            this.m_pWaveformBuffer = null;
            this.m_pWaveformSampleData = null;
            this.m_nTimeOffset = 0L;
            this.Init();
        }

        public TimelineData()
        {
            this.m_pTrackCollection = new TrackCollection();
            this.m_PreviousHeight = 0;
            this.m_PreviousWidth = 0;
            this.m_bNewSamples = false;
            this.m_bRebuildWaveformPath = false;
            this.m_pVolumeEnvelope = null;
            this.m_pHighlightCollection = null;
            this.m_ShowHighlights = false;
            this.m_id = 0;
            this.m_pWaveformBuffer = null;
            this.m_pWaveformSampleData = null;
            this.m_nTimeOffset = 0L;
            this.Init();
        }

        public virtual object Clone()
        {
            return new TimelineData(this);
        }

        /// <summary>
        /// Replaces the envelope with a new one at master volume 100 and the highlight collection
        /// with an empty one, discarding earlier contents. It also resets TimeOffset and
        /// ShowHighlights and takes a new ID, so calling it on a timeline in use loses its volume
        /// edits and highlights.
        /// </summary>
        public void Init()
        {
            VolumeEnvelope pVolumeEnvelope = new VolumeEnvelope();
            this.m_pVolumeEnvelope = pVolumeEnvelope;
            if (pVolumeEnvelope == null)
            {
                this.m_pVolumeEnvelope = new VolumeEnvelope();
            }
            if (this.m_pVolumeEnvelope != null)
            {
                this.m_pVolumeEnvelope.MasterVolume = 100;
            }
            // Writes the shared static count for every timeline, not just this one.
            m_NumberDefaultVolumePoints = 8;
            this.m_nTimeOffset = 0L;
            this.m_pHighlightCollection = new HighlightCollection();
            this.m_ShowHighlights = false;
            this.m_id = m_nextId++;
        }

        /// <summary>
        /// Spans from the earliest track start to the latest track stop, with both bounds starting
        /// at 0. Tracks running from 100 to 500 report 500, not 400, because the minimum only drops
        /// below 0 for a negative start. Null tracks are skipped, and no tracks gives 0.
        /// </summary>
        public long Duration
        {
            get
            {
                long earliestStart = 0L;
                long latestStop = 0L;
                List<Track> tracks = this.m_pTrackCollection?.Tracks;
                if (tracks == null)
                {
                    return 0L;
                }
                List<Track>.Enumerator enumerator = tracks.GetEnumerator();
                if (enumerator.MoveNext())
                {
                    do
                    {
                        Track current = enumerator.Current;
                        if (current != null)
                        {
                            earliestStart = Math.Min(earliestStart, current.TimelineStartTime);
                            latestStop = Math.Max(latestStop, current.TimelineStopTime);
                        }
                    }
                    while (enumerator.MoveNext());
                }
                return (latestStop - earliestStart);
            }
        }

        public int ID
        {
            get
            {
                return this.m_id;
            }
            set
            {
                this.m_id = value;
            }
        }

        /// <summary>
        /// Values below 2 are raised to 2, so setting 1 stores 2; the value is static and shared by
        /// all timelines.
        /// </summary>
        public int NumberDefaultVolumePoints
        {
            get
            {
                return m_NumberDefaultVolumePoints;
            }
            set
            {
                if (value < 2)
                {
                    value = 2;
                }
                m_NumberDefaultVolumePoints = value;
            }
        }

        /// <summary>
        /// Stores the caller's list by reference. GetNewSamples then stays false unless
        /// SetNewSamples(true) is called, because the list is no longer null.
        /// </summary>
        public void SetWaveformBuffer(List<WaveformData> value)
        {
            this.m_pWaveformBuffer = value;
        }

        public List<WaveformData> WaveformBuffer
        {
            get
            {
                return this.m_pWaveformBuffer;
            }
        }

        public List<SampleData> WaveformSampleData
        {
            get
            {
                return this.m_pWaveformSampleData;
            }
            set
            {
                this.m_pWaveformSampleData = value;
            }
        }

        public TrackCollection TrackList
        {
            get
            {
                return this.m_pTrackCollection;
            }
            set
            {
                this.m_pTrackCollection = value;
            }
        }

        public List<Track> Tracks
        {
            get
            {
                TrackCollection trackCollection = this.m_pTrackCollection;
                if (trackCollection != null)
                {
                    return trackCollection.Tracks;
                }
                return null;
            }
        }

        public bool HasTracks
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                TrackCollection trackCollection = this.m_pTrackCollection;
                if (trackCollection != null)
                {
                    return trackCollection.HasTracks();
                }
                return false;
            }
        }

        public int GetTrackCount()
        {
            TrackCollection trackCollection = this.m_pTrackCollection;
            if (trackCollection != null)
            {
                return trackCollection.Count;
            }
            return 0;
        }

        /// <summary>
        /// Creates the buffer on first use and stores a new WaveformData built from data rather
        /// than data itself.
        /// </summary>
        public void AddWaveformData(WaveformData data)
        {
            if (this.m_pWaveformBuffer == null)
            {
                this.m_pWaveformBuffer = new List<WaveformData>();
            }
            WaveformData item = new WaveformData(data);
            this.m_pWaveformBuffer.Add(item);
        }

        /// <summary>
        /// Empties the buffer but keeps the list object, so this call alone does not make
        /// GetNewSamples report new samples.
        /// </summary>
        public void ClearWaveformData()
        {
            List<WaveformData> mWaveformBuffer = this.m_pWaveformBuffer;
            if (mWaveformBuffer != null)
            {
                mWaveformBuffer.Clear();
            }
        }

        /// <summary>
        /// Walks the tracks in list order. A track starting exactly where the previous one stopped
        /// joins the current chunk, and a track starting later opens a new chunk. Each track is
        /// copied and its times re-based to its chunk's start, while the chunk records its absolute
        /// start and stop. A track starting before the running stop time matches neither branch and
        /// is left out.
        /// </summary>
        public List<AudioTrackData> SplitToChunks()
        {
            List<Track> tracks = this.m_pTrackCollection?.Tracks;
            List<AudioTrackData> list = new List<AudioTrackData>();
            List<Track> sourceList = new List<Track>();
            long timelineStartTime = 0L;
            long startTime = 0L;
            if (tracks == null)
            {
                return list;
            }
            List<Track>.Enumerator enumerator = tracks.GetEnumerator();
            if (enumerator.MoveNext())
            {
                do
                {
                    Track current = enumerator.Current;
                    if (current.TimelineStartTime == timelineStartTime)
                    {
                        Track item = new Track(current);
                        // timelineStartTime equals current.TimelineStartTime here, so this is the
                        // track's start minus the chunk start.
                        item.TimelineStartTime = timelineStartTime - startTime;
                        item.TimelineStopTime = item.TimelineStopTime - startTime;
                        sourceList.Add(item);
                        timelineStartTime = current.TimelineStopTime;
                        continue;
                    }
                    // Example: tracks 0–100, 100–250 and 400–500 first build a chunk 0–250 holding
                    // tracks 0–100 and 100–250. Reaching 400 emits it and opens a chunk 400–500
                    // holding one track re-based to 0–100.
                    if (current.TimelineStartTime > timelineStartTime)
                    {
                        // The pending chunk is emitted only when it has tracks, so a first track
                        // starting after 0 just opens the first chunk at its own start time.
                        if (sourceList.Count > 0)
                        {
                            AudioTrackData item = new AudioTrackData(sourceList, null);
                            item.StartTime = startTime;
                            item.StopTime = timelineStartTime;
                            list.Add(item);
                            sourceList = new List<Track>();
                        }
                        startTime = current.TimelineStartTime;
                        timelineStartTime = current.TimelineStopTime;
                        Track rebasedTrack = new Track(current);
                        rebasedTrack.TimelineStartTime = 0L;
                        rebasedTrack.TimelineStopTime = rebasedTrack.TimelineStopTime - startTime;
                        sourceList.Add(rebasedTrack);
                    }
                }
                while (enumerator.MoveNext());
            }
            // The last open chunk is emitted here, since no later gap triggers it inside the loop.
            if (sourceList.Count > 0)
            {
                AudioTrackData item = new AudioTrackData(sourceList, null);
                item.StartTime = startTime;
                item.StopTime = timelineStartTime;
                list.Add(item);
            }
            return list;
        }

        /// <summary>
        /// Creates an envelope on demand when none is set, as the other volume members below also
        /// do. Unlike Init, this does not set MasterVolume to 100.
        /// </summary>
        public VolumeEnvelope VolumeList
        {
            get
            {
                if (this.m_pVolumeEnvelope == null)
                {
                    this.m_pVolumeEnvelope = new VolumeEnvelope();
                }
                return this.m_pVolumeEnvelope;
            }
        }

        /// <summary>
        /// Accepts null; the volume getters then create a fresh envelope on their next call.
        /// </summary>
        public void SetVolumeEnvelope(VolumeEnvelope pEnvelope)
        {
            this.m_pVolumeEnvelope = pEnvelope;
        }

        public bool VolumeEdited
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (this.m_pVolumeEnvelope == null)
                {
                    this.m_pVolumeEnvelope = new VolumeEnvelope();
                }
                if (this.m_pVolumeEnvelope != null)
                {
                    return this.m_pVolumeEnvelope.VolumeEdited;
                }
                return false;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                if (this.m_pVolumeEnvelope == null)
                {
                    this.m_pVolumeEnvelope = new VolumeEnvelope();
                }
                if (this.m_pVolumeEnvelope != null)
                {
                    this.m_pVolumeEnvelope.VolumeEdited = value;
                }
            }
        }

        /// <summary>
        /// Reading this also creates the envelope when it is missing.
        /// </summary>
        public bool VolumeEditedForExport
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                if (this.m_pVolumeEnvelope == null)
                {
                    this.m_pVolumeEnvelope = new VolumeEnvelope();
                }
                if (this.m_pVolumeEnvelope != null)
                {
                    return this.m_pVolumeEnvelope.VolumeEditedForExport;
                }
                return false;
            }
        }

        public int MasterVolume
        {
            get
            {
                if (this.m_pVolumeEnvelope == null)
                {
                    this.m_pVolumeEnvelope = new VolumeEnvelope();
                }
                if (this.m_pVolumeEnvelope != null)
                {
                    return this.m_pVolumeEnvelope.MasterVolume;
                }
                return 100;
            }
            set
            {
                if (this.m_pVolumeEnvelope == null)
                {
                    this.m_pVolumeEnvelope = new VolumeEnvelope();
                }
                if (this.m_pVolumeEnvelope != null)
                {
                    this.m_pVolumeEnvelope.MasterVolume = value;
                }
            }
        }

        /// <summary>
        /// A call with a zero width or height leaves both stored values unchanged, so the last
        /// non-zero size is kept.
        /// </summary>
        public void SetPreviousSize(int width, int height)
        {
            if ((width != 0) && (height != 0))
            {
                this.m_PreviousWidth = width;
                this.m_PreviousHeight = height;
            }
        }

        public int PreviousHeight
        {
            get
            {
                return this.m_PreviousHeight;
            }
        }

        public int PreviousWidth
        {
            get
            {
                return this.m_PreviousWidth;
            }
        }

        public void SetNewSamples([MarshalAs(UnmanagedType.U1)] bool bNewSamples)
        {
            this.m_bNewSamples = bNewSamples;
        }

        /// <summary>
        /// True when new samples were flagged or no waveform buffer has been assigned yet.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetNewSamples()
        {
            return this.m_bNewSamples || (this.m_pWaveformBuffer == null);
        }

        public bool RebuildWaveformPath
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_bRebuildWaveformPath;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.m_bRebuildWaveformPath = value;
            }
        }

        public bool ShowHighlights
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_ShowHighlights;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                this.m_ShowHighlights = value;
            }
        }

        /// <summary>
        /// Returns the same flag as ShowHighlights.
        /// </summary>
        public bool PaintHighlights
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return this.m_ShowHighlights;
            }
        }

        public HighlightCollection HighlightList
        {
            get
            {
                return this.m_pHighlightCollection;
            }
            set
            {
                this.m_pHighlightCollection = value;
            }
        }

        /// <summary>
        /// Reads -1 when there is no highlight collection, and a write is then ignored. Otherwise
        /// it reaches the static colour index shared by every highlight collection.
        /// </summary>
        public int HighlightDefaultColourIndex
        {
            get
            {
                HighlightCollection mHighlightCollection = this.m_pHighlightCollection;
                if (mHighlightCollection != null)
                {
                    return mHighlightCollection.DefaultColourIndex;
                }
                return -1;
            }
            set
            {
                HighlightCollection mHighlightCollection = this.m_pHighlightCollection;
                if (mHighlightCollection != null)
                {
                    mHighlightCollection.DefaultColourIndex = value;
                }
            }
        }

        public long TimeOffset
        {
            get
            {
                return this.m_nTimeOffset;
            }
            set
            {
                this.m_nTimeOffset = value;
            }
        }

        /// <summary>
        /// Tells the garbage collector not to run this object's finalizer.
        /// </summary>
        public void pn()
        {
            GC.SuppressFinalize(this);
        }
    }
}
