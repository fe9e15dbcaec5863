/*
 * Holds the state of one timeline between edits: its track collection, volume envelope, highlight
 * collection and selection. It also holds drawing caches, namely waveform and highlight paths and
 * native buffers of waveform bytes, min, max and RMS values. Init sets the defaults and allocates
 * the four native buffers, and both constructors call it after setting the tracks and paths. The
 * new-samples and rebuild-path flags are only stored here, for other code to set and read. The
 * type is serializable, but the drawing paths are marked non-serialized.
 */
namespace Evdador.DirectShow;
using System.Reflection;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.Runtime.InteropServices;
using std;

[Serializable]
public class TimelineData
{
    /// <summary>
    /// The list of tracks.
    /// </summary>
    private TrackCollection m_pTrackCollection;

    /// <summary>
    /// GraphicsPath is not serializable, hence NonSerialized. After binary deserialization these
    /// fields are null, because no constructor runs.
    /// </summary>
    [NonSerialized]
    private GraphicsPath m_pWaveformPath;

    [NonSerialized]
    private GraphicsPath m_pRMSWaveformPath;

    private float m_SelectionStart;

    private float m_SelectionEnd;

    private int m_PreviousHeight;

    private int m_PreviousWidth;

    /// <summary>
    /// When a Timeline has new samples (from a new track add or an undo or sample edit) this will be set.
    /// </summary>
    private bool m_bNewSamples;

    /// <summary>
    /// This is set when a track is added or an edited track set is undone or something else that would change the shape of the displayed waveform.
    /// </summary>
    private bool m_bRebuildWaveformPath;

    /// <summary>
    /// Read through VolumeList, which creates a new envelope whenever this field is null.
    /// </summary>
    private VolumeEnvelope m_pVolumeEnvelope;

    /// <summary>
    /// The highlight list.
    /// </summary>
    private HighlightCollection m_pHighlighCollection;

    /// <summary>
    /// The highlight paths.
    /// </summary>
    [NonSerialized]
    private ArrayList m_pHighlightPaths;

    /// <summary>
    /// The highlight paths.
    /// </summary>
    [NonSerialized]
    private ArrayList m_pRMSHighlightPaths;

    /// <summary>
    /// Only records whether highlights should be shown; PaintHighlights also requires built paths.
    /// </summary>
    private bool m_ShowHighlights;

    /// <summary>
    /// We initially set the volume enveloe to a flatline. After a few clicks with the mouse
    /// we end up with more than 2 poinst which we then snap to an S shape. This member defines
    /// how many points to use in the S.
    /// </summary>
    private static int m_NumberDefaultVolumePoints;

    /// <summary>
    /// our unique id
    /// </summary>
    private int id;

    /// <summary>
    /// Unique id that will be assigned to new timelines
    /// </summary>
    private static int nextId;

    /// <summary>
    /// Native buffers allocated by Init. They are raw pointers, not managed objects, so the garbage
    /// collector does not track them.
    /// </summary>
    private unsafe ByteVector* m_pWaveformBuffer;

    private unsafe DoubleVector* m_pWaveformMaxValues;

    private unsafe DoubleVector* m_pWaveformMinValues;

    private unsafe RmsVector* m_pWaveformRMSValues;

    public TimelineData()
    {
        // The tracks are set before Init, which does not touch them.
        TrackList = new TrackCollection();
        m_pWaveformPath = new GraphicsPath();
        m_pRMSWaveformPath = new GraphicsPath();
        Init();
    }

    public TimelineData(TrackCollection pTrackList, GraphicsPath pWaveformPath, GraphicsPath pRMSWaveformPath)
    {
        TrackList = pTrackList;
        m_pWaveformPath = pWaveformPath;
        m_pRMSWaveformPath = pRMSWaveformPath;
        Init();
    }

    /// <summary>
    /// Resets selection, volume and highlights to defaults and allocates fresh native buffers.
    /// Calling it again replaces the buffer pointers and takes a new id.
    /// </summary>
    public unsafe void Init()
    {
        m_SelectionStart = 0f;
        m_SelectionEnd = 0f;
        m_pVolumeEnvelope = new VolumeEnvelope();
        // Goes through VolumeList to the envelope created just above, so it must follow that line.
        MasterVolume = 100;
        // The count is static, so this resets it to 8 for every timeline.
        NumberDefaultVolumePoints = 8;
        m_pHighlighCollection = new HighlightCollection();
        ShowHighlights = false;

        // Each buffer is a 16-byte native block. When allocation returns a non-null pointer, the
        // three 4-byte words at offsets 4, 8 and 12 are zeroed and the first word is left as
        // allocated. A null result is stored as null.
        ByteVector* pWaveformBuffer = (ByteVector*)Module.@new(16u);
        if (pWaveformBuffer != null)
        {
            *(int*)((byte*)pWaveformBuffer + 4) = 0;
            *(int*)((byte*)pWaveformBuffer + 8) = 0;
            *(int*)((byte*)pWaveformBuffer + 12) = 0;
        }

        m_pWaveformBuffer = pWaveformBuffer;

        DoubleVector* pWaveformMinValues = (DoubleVector*)Module.@new(16u);
        if (pWaveformMinValues != null)
        {
            *(int*)((byte*)pWaveformMinValues + 4) = 0;
            *(int*)((byte*)pWaveformMinValues + 8) = 0;
            *(int*)((byte*)pWaveformMinValues + 12) = 0;
        }

        m_pWaveformMinValues = pWaveformMinValues;

        DoubleVector* pWaveformMaxValues = (DoubleVector*)Module.@new(16u);
        if (pWaveformMaxValues != null)
        {
            *(int*)((byte*)pWaveformMaxValues + 4) = 0;
            *(int*)((byte*)pWaveformMaxValues + 8) = 0;
            *(int*)((byte*)pWaveformMaxValues + 12) = 0;
        }

        m_pWaveformMaxValues = pWaveformMaxValues;

        RmsVector* pWaveformRMSValues = (RmsVector*)Module.@new(16u);
        if (pWaveformRMSValues != null)
        {
            *(int*)((byte*)pWaveformRMSValues + 4) = 0;
            *(int*)((byte*)pWaveformRMSValues + 8) = 0;
            *(int*)((byte*)pWaveformRMSValues + 12) = 0;
        }

        m_pWaveformRMSValues = pWaveformRMSValues;
        // Ids come from a static counter shared by all instances, so each Init call takes the next
        // one: the first timeline gets 0, the next 1.
        id = nextId;
        nextId++;
    }

    public int ID
    {
        get
        {
            return id;
        }
        set
        {
            id = value;
        }
    }

    public int NumberDefaultVolumePoints
    {
        get
        {
            return m_NumberDefaultVolumePoints;
        }
        set
        {
            // Values below 2 are raised to 2, so 0 or -5 stores 2. Being static, the value applies
            // to all timelines.
            if (value < 2)
            {
                value = 2;
            }

            m_NumberDefaultVolumePoints = value;
        }
    }

    public unsafe ByteVector* WaveformBuffer
    {
        get
        {
            return m_pWaveformBuffer;
        }
        set
        {
            m_pWaveformBuffer = value;
        }
    }

    public unsafe DoubleVector* WaveformMaxValues
    {
        get
        {
            return m_pWaveformMaxValues;
        }
        set
        {
            m_pWaveformMaxValues = value;
        }
    }

    public unsafe DoubleVector* WaveformMinValues
    {
        get
        {
            return m_pWaveformMinValues;
        }
        set
        {
            m_pWaveformMinValues = value;
        }
    }

    public unsafe RmsVector* WaveformRMSValues
    {
        get
        {
            return m_pWaveformRMSValues;
        }
        set
        {
            m_pWaveformRMSValues = value;
        }
    }

    public TrackCollection TrackList
    {
        get
        {
            return m_pTrackCollection;
        }
        set
        {
            m_pTrackCollection = value;
        }
    }

    /// <summary>
    /// Null when there is no track collection.
    /// </summary>
    public ArrayList Tracks
    {
        get
        {
            TrackCollection trackList = TrackList;
            if (trackList is object)
            {
                return trackList.Tracks;
            }

            return null;
        }
    }

    public bool HasTracks
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            TrackCollection trackList = TrackList;
            if (trackList is object)
            {
                return trackList.HasTracks();
            }

            return false;
        }
    }

    public int GetTrackCount()
    {
        if (TrackList is object)
        {
            return TrackList.Count;
        }

        return 0;
    }

    /// <summary>
    /// We initially set the volume enveloe to a flatline. After a few clicks with the mouse
    /// we end up with more than 2 poinst which we then snap to an S shape. This member defines
    /// how many points to use in the S.
    /// </summary>
    /// <param name="numberPoints"></param>
    public void CreateDefaultVolumePoints(int numberPoints)
    {
        // Delegates to the envelope, creating one first if none is set.
        if (VolumeList is object)
        {
            VolumeList.CreateDefaultVolumePoints(numberPoints);
        }
    }

    public VolumeEnvelope VolumeList
    {
        get
        {
            if (m_pVolumeEnvelope is null)
            {
                m_pVolumeEnvelope = new VolumeEnvelope();
            }

            return m_pVolumeEnvelope;
        }
    }

    /// <summary>
    /// Replaces the envelope by reference. Passing null makes the next VolumeList access create a
    /// fresh default envelope.
    /// </summary>
    public void SetVolumeEnvelope(VolumeEnvelope pEvelope)
    {
        m_pVolumeEnvelope = pEvelope;
    }

    public bool VolumeEdited
    {
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            if (VolumeList is object)
            {
                VolumeList.VolumeEdited = value;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            if (VolumeList is object)
            {
                return VolumeList.VolumeEdited;
            }

            return false;
        }
    }

    public bool VolumeEditedForExport
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            if (VolumeList is object)
            {
                return VolumeList.VolumeEditedForExport;
            }

            return false;
        }
    }

    public int MasterVolume
    {
        get
        {
            if (VolumeList is object)
            {
                return VolumeList.MasterVolume;
            }

            return 100;
        }

        set
        {
            if (VolumeList is object)
            {
                VolumeList.MasterVolume = value;
            }
        }
    }

    public void SetPreviousSize(int width, int height)
    {
        // A zero width or height is ignored and the last non-zero size is kept; for example, (0,
        // 300) after (800, 300) leaves 800 by 300.
        if (width != 0 && height != 0)
        {
            m_PreviousWidth = width;
            m_PreviousHeight = height;
        }
    }

    public int PreviousHeight
    {
        get
        {
            return m_PreviousHeight;
        }
    }

    public int PreviousWidth
    {
        get
        {
            return m_PreviousWidth;
        }
    }

    public GraphicsPath WaveformPath
    {
        get
        {
            return m_pWaveformPath;
        }
        set
        {
            m_pWaveformPath = value;
        }
    }

    public GraphicsPath RMSWaveformPath
    {
        get
        {
            return m_pRMSWaveformPath;
        }
        set
        {
            m_pRMSWaveformPath = value;
        }
    }

    public void SetSelection(float start, float end)
    {
        // Without tracks, the selection is forced to 0..0.
        if (TrackList is object && TrackList.Count > 0)
        {
            m_SelectionStart = start;
            // A reversed range is not swapped: start is kept and end becomes 0, so (5, 3) stores 5
            // and 0.
            if (end < start)
            {
                m_SelectionEnd = 0f;
            }
            else
            {
                m_SelectionEnd = end;
            }
        }
        else
        {
            m_SelectionStart = 0f;
            m_SelectionEnd = 0f;
        }
    }

    public float SelectionStart
    {
        get
        {
            return m_SelectionStart;
        }
        // Protected, so outside callers change the selection only through SetSelection and its
        // checks.
        protected set
        {
            m_SelectionStart = value;
        }
    }

    public float SelectionEnd
    {
        get
        {
            return m_SelectionEnd;
        }
        protected set
        {
            m_SelectionEnd = value;
        }
    }

    /// <summary>
    /// Stored for other code to read; nothing in this class clears it.
    /// </summary>
    public void SetNewSamples([MarshalAs(UnmanagedType.U1)] bool bNewSamples)
    {
        m_bNewSamples = bNewSamples;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetNewSamples()
    {
        return m_bNewSamples;
    }

    public void SetRebuildWaveformPath([MarshalAs(UnmanagedType.U1)] bool bRebuildWaveformPath)
    {
        m_bRebuildWaveformPath = bRebuildWaveformPath;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public bool GetRebuildWaveformPath()
    {
        return m_bRebuildWaveformPath;
    }

    public bool ShowHighlights
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            return m_ShowHighlights;
        }
        [param: MarshalAs(UnmanagedType.U1)]
        set
        {
            m_ShowHighlights = value;
        }
    }

    public bool PaintHighlights
    {
        [return: MarshalAs(UnmanagedType.U1)]
        get
        {
            // True only when highlights are shown and both the normal and the RMS highlight path
            // lists exist and are non-empty.
            bool result = true;
            int num;
            if (m_ShowHighlights == result && m_pRMSHighlightPaths is object && m_pRMSHighlightPaths.Count > 0 && m_pHighlightPaths is object && m_pHighlightPaths.Count > 0)
            {
                num = 1;
            }
            else
            {
                num = 0;
            }

            return num != 0;
        }
    }

    public HighlightCollection HighlightList
    {
        get
        {
            return m_pHighlighCollection;
        }
        set
        {
            m_pHighlighCollection = value;
        }
    }

    public ArrayList RMSHighlightPaths
    {
        get
        {
            return m_pRMSHighlightPaths;
        }
        set
        {
            m_pRMSHighlightPaths = value;
        }
    }

    public ArrayList HighlightPaths
    {
        get
        {
            return m_pHighlightPaths;
        }
        set
        {
            m_pHighlightPaths = value;
        }
    }

    /// <summary>
    /// Reads and writes the highlight collection's DefaultColour, which is static and therefore
    /// shared by all timelines. Without a collection, a set does nothing and a get returns
    /// Color.Empty.
    /// </summary>
    public Color HightlightDefaultColour
    {
        set
        {
            if (m_pHighlighCollection is object)
            {
                Color defaultColour = value;
                m_pHighlighCollection.DefaultColour = defaultColour;
            }
        }
        get
        {
            Color result;
            if (m_pHighlighCollection is object)
            {
                Color defaultColour = m_pHighlighCollection.DefaultColour;
                Color color = defaultColour;
                return color;
            }

            result = Color.Empty;
            return result;
        }
    }
}
