/*
 * Turns a timeline's raw 16-bit sample blocks into per-pixel peak, minimum and RMS values, then
 * into one pair of graphics paths per highlight, built on a large base canvas and scaled to the
 * control's size. Control runs SetTimeline or a setter, then WaveformInvalidate,
 * RebuildWaveformPath and RebuildHighlightGraphicsPaths; the last calls RebuildWaveform only when
 * the timeline asks for new samples. Mouse moves and releases pass through OutsideDragStarted and
 * HandleMouseUp into SetSelectionMouse, which converts pixels into timeline time. Build progress
 * goes to an external progress bar through SendMessage. Playback updates repaint only narrow
 * strips around the old and new positions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

using Evdador.Drawing;
using Evdador.Diagnostics;

namespace Evdador.DirectShow
{
	/// <summary>
	/// Each control keeps its own selection, zoom and path state. The converted-file manager and
	/// the lock object are static, so every instance shares them.
	/// </summary>
	public partial class Waveform : System.Windows.Forms.UserControl
	{
        /// <summary>
        /// This is a plain delegate field rather than an event, so assigning to it replaces any
        /// earlier handler. HandleMouseUp raises it on every release, and OutsideDragStarted raises
        /// it when a drag begins.
        /// </summary>
        public WaveformSelectionChangedEventHandler WaveformSelectionChanged = null;

		/// <summary>
		/// These styles make all painting happen in the paint message, through the control itself
		/// and into an off-screen buffer. UpdateStyles applies them to a handle that already
		/// exists.
		/// </summary>
		private void InitializeComponent()
		{
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.UpdateStyles();
		}

        #region Members

        /// <summary>
        /// The virtual pixel width the current sample lists were built for. RebuildWaveform
        /// compares it with a freshly computed width to decide whether the lists must be rebuilt.
        /// </summary>
        private int m_WaveWidth = 0;
        /// <summary>
        /// Built once at type initialisation and kept for the life of the process. FileManager,
        /// FindOriginalFile and PerfomConvertToInternalFormat all read or add to this one instance.
        /// </summary>
        private static ConvertedFileManager			m_pFileManager			= new ConvertedFileManager();	// First one created will be shared between other WaveForm instances
        /// <summary>
        /// Created lazily by the Lock property.
        /// </summary>
        private static object m_lock = null;

        // Workspace timeline object (do not manipulate directly)
        private Timeline m_pWaveTimeline = null;

        // Workspace panel pixel size.
        // Used to calculate zooming
        private int m_BaseWidth = 1280;
        /// <summary>
        /// These defaults are replaced by the first screen's size in the constructor. Paths are
        /// built on a canvas this high, and BaseWidth*100/ZoomScale wide, before being scaled to
        /// the control.
        /// </summary>
        private int m_BaseHeight = 1024;

        /// <summary>
        /// The size the stored highlight paths currently have. ScaleWaveformPaths divides the new
        /// size by these values, so they must describe the paths and not the control.
        /// </summary>
        private uint m_previousHeight = 0;
        private uint m_previousWidth = 0;

        // Used to re-scale the waveform when changing the size of the control
        private float m_originalSelectionStart = 0;
        private float m_originalSelectionEnd = 0;

        // -------------------------------------------
        // Workspace members

        private int m_zoomScale = 100;

        // The duration of the combined tracks
        private long m_TotalDuration = 0;
        /// <summary>
        /// Start of the selection, in the same units as TotalDuration.
        /// </summary>
        private long m_selectionStart = 0;

        // 0 if not set to end and start (start only)
        private long m_selectionEnd = 0;

        /// <summary>
        /// Read and written only through the Selected property.
        /// </summary>
        private bool m_selected;

        // Paths used for display
        [NonSerialized()]
        private List<HighlightPath> m_pHighlightPaths = null;
        /// <summary>
        /// Parallel to m_pHighlightPaths: item n holds the RMS path for the same highlight and
        /// sample block as item n there. ScaleHighlightPaths walks both lists in step.
        /// </summary>
        [NonSerialized()]
        private List<HighlightPath> m_pRMSHighlightPaths = null;

        private System.ComponentModel.Container m_components;

		/// <summary>
		/// Black with alpha 150 of 255, so the colour is semi-transparent.
		/// </summary>
		private Color m_SelectionColour = Color.FromArgb(150, Color.Black);
		
        // Marker lines
		private Color m_CuePointColour = Color.Black;
		
		// Waveform
		private Color m_WaveformColour = Color.Green;
		private Color m_RMSWaveformColour = Color.LightGreen;
		private Color m_DatumLineColour = Color.Silver;

        // Player timeline
        private Timeline m_pTempTimeline = null;

        /// <summary>
        /// m_dragging becomes true only after the pointer moves more than 2 pixels with the left
        /// button held. m_dragStartPos is the anchor the drag selection extends from.
        /// </summary>
        private bool m_dragging = false;
        private int m_dragStartPos = 0;

        /// <summary>
        /// -1 means no press has been recorded yet. Otherwise it holds the X of the first
        /// left-button move, which is compared with later moves to detect a drag.
        /// </summary>
        private int m_dragMouseDown = -1;

        /// <summary>
        /// When true, Progress maps work into the 90 to 100 range instead of 0 to 100.
        /// RebuildWaveform sets it back to false after it builds the sample lists.
        /// </summary>
        private bool m_loadedFile = false;
        /// <summary>
        /// The last value sent to the progress bar, kept so that an unchanged value is not sent
        /// again.
        /// </summary>
        private int m_progress = 0;

        private bool m_calculateScale = false;

        // -------------------------------------------
        // Rendering members

        // Waveform
        private bool m_bRebuildWaveformPath = true;
        /// <summary>
        /// Only Solid produces sample segments in RebuildHighlightGraphicsPaths. With any other
        /// style, each highlight path gets only its closing line.
        /// </summary>
        private WaveformStyle m_WaveformStyle = WaveformStyle.Solid;
        private bool m_PaintDatumLine = false;

        // Highlights
	    private bool m_showingHighlights = false;

        // Progress
 		private IntPtr m_ProgressbarHandle;

        // Playback timer
        private double m_PlaybackTimerInterval = 50;
        private System.Timers.Timer m_pPlaybackTimer = new System.Timers.Timer(50);
        private PlaybackProgress m_pPlaybackTimeInfo = null;
        private bool m_bPaintPlaybackIndicator = true;
		private Color m_PlaybackIndicatorColour = Color.DarkBlue;
        /// <summary>
        /// Half-width in pixels of the strip OnProgressUpdate invalidates around a playback
        /// position, giving a 20-pixel strip.
        /// </summary>
        private const int m_PlaybackIndicatorWidth = 10;

        #endregion

        #region Methods

        /// <summary>
        /// Uses the first entry of Screen.AllScreens as the base canvas, so waveform paths are
        /// first built at that resolution. The style flags add ResizeRedraw to those set in
        /// InitializeComponent, so any resize repaints the whole control.
        /// </summary>
        public Waveform()
		{
            //
            // Get Primary Monitor screen size
            //
            System.Windows.Forms.Screen[] screens = Screen.AllScreens;
            
            if (screens != null)
            {
                m_BaseWidth = screens[0].Bounds.Width;
                m_BaseHeight = screens[0].Bounds.Height;
            }

            InitializeComponent();
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            Timeline pTimeline = GetCurrentTimeline();
            if (pTimeline != null)
            {
                pTimeline.HighlightDefaultColourIndex = 0;
            }
        }

        /// <summary>
        /// Only stores the progress object; nothing is repainted until the caller invalidates the
        /// control.
        /// </summary>
        public void UpdatePlaybackProgress(PlaybackProgress pPlaybackProgress)
        {
            m_pPlaybackTimeInfo = pPlaybackProgress;
        }

	    /// <summary>
	    /// Returns a cached conversion if the shared manager has one. Otherwise it builds a
	    /// throwaway timeline holding just this file, exports it in the internal format to a new
	    /// unique temporary file, and records the source-to-converted pair. The export must finish
	    /// before Clear releases the timeline. Because the entry is added last, an export that
	    /// throws leaves no cache entry behind.
	    /// </summary>
	    private static string PerfomConvertToInternalFormat(string pFilePath, IntPtr progressHandle, FileType internalType)
        {
            string pNewFilepath = FileManager.FindConvertedFile(pFilePath, internalType);

            if (pNewFilepath == null)
            {
                pNewFilepath = ConvertedFileManager.GetUniqueTempSoundFilename(internalType);

                //
                // Set up the timeline and create a new file
                //
                TimelineData pTimelineData = new TimelineData();
                Timeline pTimeline = new Timeline(progressHandle, pTimelineData);

                pTimeline.GetSamples = false;
                pTimeline.AddTrack(pFilePath, 0, 0);

                IntPtr noUserForm = new IntPtr(0);

                try
                {
                    Composition.Export(pTimeline.GetTimelineData(), pNewFilepath, internalType, noUserForm, false);
                }
                finally
                {
                    // Release objects
                    pTimeline.Clear(true);
                }

                // Store results for future use
                FileManager.Add(new ConvertedFiles(pFilePath, pNewFilepath));
            }

            return pNewFilepath;
        }


        /// <summary>
        /// SendMessage, used only by Progress to push values to the progress bar window: hands the
        /// message to the WndProc of the control that owns the handle (there is no user32 here).
        /// </summary>
        private static int SendMessage(IntPtr hWnd, uint Msg, int wParam, int lParam)
        {
            Control control = Control.FromHandle(hWnd);
            if (control == null)
                return 0;
            object[] args = new object[] { Message.Create(hWnd, (int)Msg, (IntPtr)wParam, (IntPtr)lParam) };
            typeof(Control).GetMethod("WndProc", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(control, args);
            return (int)((Message)args[0]).Result;
        }


        #endregion
        #region Properties

 		public static TimelineData CopyTimelineData(TimelineData original)
        {
            //
            // Copy a source object to a new one with original unchanged
            //
            return Timeline.CopyTimelineData(original);
        }

        /// <summary>
        /// Maps a converted file path back to its source through the shared manager. It returns
        /// null only when no manager is present.
        /// </summary>
        public static string FindOriginalFile(string pFileName)
        {
            if (FileManager != null)
            {
                return FileManager.FindOriginalFile(pFileName);
            }

            return null;
        }

        public static ConvertedFileManager FileManager
        {
            get
            {
               return m_pFileManager;
			}
        }

        /// <summary>
        /// The backing field is static, so every instance gets the same object, even though this is
        /// an instance property. When two threads race, CompareExchange stores only the first
        /// object; the loser's object is dropped, and both callers return whichever one won.
        /// </summary>
        public System.Object Lock
        {
            get
            {
                if (m_lock == null)
                {
                    // Use an interlocked compare so only one mutex is created
                    object mutex = new object();
                    Interlocked.CompareExchange(ref m_lock, mutex, null);
                }
                return m_lock;
            }
        }


        #endregion

        #region Private Methods

        /// <summary>
        /// Uses one flag for both refetching samples and rebuilding the paths.
        /// </summary>
        private void WaveformInvalidate(bool bGetNewSamples)
        {
            WaveformInvalidate(bGetNewSamples, bGetNewSamples);
        }	// WaveformInvalidate

        /// <summary>
        /// Only queues a repaint and leaves the timeline's rebuild flags as they are. The
        /// TotalDuration setter uses this form.
        /// </summary>
        private void WaveformInvalidate()
        {
            this.Invalidate();
        }	// WaveformInvalidate

        /// <summary>
        /// The timeline flags must be set before RebuildWaveformPath runs.
        /// RebuildHighlightGraphicsPaths works only while RebuildWaveformPath is set, and calls
        /// RebuildWaveform only while GetNewSamples is set. So (true, true) refetches and rebuilds
        /// everything, and (false, true) rebuilds paths from the existing sample lists. Both flags
        /// are overwritten, so (false, false) also clears any pending requests. With no timeline,
        /// it only invalidates.
        /// </summary>
        public void WaveformInvalidate(bool bGetNewSamples, bool bRebuildGraphicsPaths)
        {
            Timeline pTimeline = GetCurrentTimeline();

            // Check if we need to re-fetch sample information
            // Set the timeline flags
            if (pTimeline != null)
            {
                pTimeline.GetNewSamples = bGetNewSamples;
                pTimeline.RebuildWaveformPath = bRebuildGraphicsPaths;
                // Cleared again only by RebuildWaveformPath, and only when a timeline exists and
                // TotalDuration is positive.
                m_bRebuildWaveformPath = true;

                if (bRebuildGraphicsPaths)
                {
                    // Rebuild the waveform path related to the timeline
                    // the highlights may be on a different timeline then
                    // the playback highlights if they have been removed
                    RebuildWaveformPath();
                }
            }
            this.Invalidate();
        }	// WaveformInvalidate

        /// <summary>
        /// The component container is released only on an explicit Dispose, not during
        /// finalisation.
        /// </summary>
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				if (m_components != null) 
				{
					m_components.Dispose();
					m_components = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The selection is updated, and WaveformSelectionChanged raised, before the base class
		/// raises MouseUp to other subscribers.
		/// </summary>
		protected override void OnMouseUp(MouseEventArgs e)
		{
            HandleMouseUp (e);
			base.OnMouseUp (e);
		}
        /// <summary>
        /// The base MouseMove handlers run first; then the move feeds the drag tracking.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e){
            base.OnMouseMove(e);
            OutsideDragStarted(e);
        }
        /// <summary>
        /// Draws the waveform from the highlight paths (in their own colours while highlights
        /// show), then the selection or the cue point, then the playback position.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Timeline pTimeline = GetCurrentTimeline();
            if (pTimeline == null || !pTimeline.HasTracks || TotalDuration <= 0)
                return;

            if (m_bRebuildWaveformPath || pTimeline.RebuildWaveformPath)
            {
                pTimeline.RebuildWaveformPath = true;
                RebuildWaveformPath();
            }

            bool highlights = pTimeline.PaintHighlights;
            PaintPaths(e.Graphics, RMSHighlightPaths, highlights ? Color.Empty : m_RMSWaveformColour);
            PaintPaths(e.Graphics, HighlightPaths, highlights ? Color.Empty : m_WaveformColour);

            if (m_PaintDatumLine)
            {
                using (Pen datumPen = new Pen(m_DatumLineColour, 1.0f))
                    e.Graphics.DrawLine(datumPen, 0, Height / 2, Width, Height / 2);
            }

            long start = 0, end = 0;
            GetSelection(ref start, ref end);
            float startPixel = (float)((double)Width * start / TotalDuration);
            if (end > start)
            {
                using (SolidBrush brush = new SolidBrush(m_SelectionColour))
                    e.Graphics.FillRectangle(brush, startPixel, 0, (float)((double)Width * end / TotalDuration) - startPixel, Height);
            }
            else
            {
                using (Pen cuePen = new Pen(m_CuePointColour, 2.0f))
                    e.Graphics.DrawLine(cuePen, startPixel, 0, startPixel, Height);
            }

            PlaybackProgress pTimeInfo = m_pPlaybackTimeInfo;
            if (m_bPaintPlaybackIndicator && pTimeInfo != null)
            {
                float playPixel = (float)((double)Width * pTimeInfo.CurrentTime / TotalDuration);
                using (Pen playPen = new Pen(m_PlaybackIndicatorColour, 2.0f))
                    e.Graphics.DrawLine(playPen, playPixel, 0, playPixel, Height);
            }
        }

        private static void PaintPaths(Graphics graphics, List<HighlightPath> paths, Color colour)
        {
            if (paths == null)
                return;
            foreach (HighlightPath path in paths)
            {
                using (Pen pen = new Pen(colour.IsEmpty ? path.Color : colour, 1.0f))
                    graphics.DrawPath(pen, path.Path);
            }
        }
        /// <summary>
        /// Rescales the existing paths from their stored size to the new size without rebuilding
        /// them. Passing false twice also clears the timeline's GetNewSamples and
        /// RebuildWaveformPath flags.
        /// </summary>
        protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);

            ScaleHighlightPaths((uint)this.Width, (uint)this.Height);
            WaveformInvalidate(false, false);
        }


        /// <summary>
        /// A release that ends a drag keeps the selection the drag built. A release without a drag
        /// is a click: SetSelectionMouse with -1 turns the click position into a start-only marker
        /// whose end is 0. In both cases the pending press is forgotten and the selection event
        /// fires.
        /// </summary>
        private void HandleMouseUp(MouseEventArgs e)
		{
			if (m_dragging)
			{
                m_dragging = false;
                m_dragStartPos = 0;
            }
            else
                SetSelectionMouse(e.X, -1);
			
            m_dragMouseDown = -1;

            if (this.WaveformSelectionChanged != null)
            		WaveformSelectionChanged(this, new System.EventArgs());

        }


        /// <summary>
        /// Builds one SampleData per WaveformData block, holding max, min and RMS lists sampled for
        /// a virtual width of BaseWidth*100/ZoomScale pixels. WaveformSampleData is cleared first.
        /// It therefore stays null if TotalDuration is not positive, or if nothing forces a
        /// rebuild: no new samples requested, same width and same timeline.
        /// </summary>
        private void RebuildWaveform()
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
            {
                SampleData   pSampleData;
                int          calWidth;
                double       SmoothMax         = 0;      

                double       SmoothMin         = 0;
                double       SmoothRMS         = 0;

                long totalTimelineDuration = this.TotalDuration;

                pTimeline.WaveformSampleData = null;

                if (totalTimelineDuration > 0)
                {
                    double ScaleRatio = (double)ZoomScale / (double)(100);
                    // Example: BaseWidth 1280 and ZoomScale 50 give ScaleRatio 0.5 and NewWidth
                    // 2560; ZoomScale 200 gives 640.
                    int NewWidth = (int)Math.Round(BaseWidth * (1 / ScaleRatio));

                    // Rebuilds when samples were requested, the zoom changed the width, or a
                    // different timeline is now current.
                    if (pTimeline.GetNewSamples || m_WaveWidth != NewWidth || m_pWaveTimeline != pTimeline)
                    {
                        m_pWaveTimeline = pTimeline;
                        if (pTimeline.GetNewSamples)
                            pTimeline.GetWaveformValues();

                        pTimeline.WaveformSampleData = new List<SampleData>();

                        if (pTimeline.WaveformBuffer != null && pTimeline.WaveformBuffer.Count > 0)
                        {
                            // m_WaveWidth is updated only when there is sample data. An empty
                            // buffer leaves the old width, so the next call tries again.
                            calWidth = m_WaveWidth = NewWidth;

                            // Calculate zoom level
                            double WidthToBuffer = 0;

                            // These accumulators are declared outside the block loop. A partly
                            // filled pixel bucket therefore carries over into the next block, and
                            // its values are emitted as that block's first point.
                            double MinSoFar = 0;
                            double MaxSoFar = 0;

                            double ZeroCounter = 0;
                            int GraphicalPixelsRemaining = 0;
                            long TimelinePosition = 0;
                            double SquareSoFar = 0;
                            foreach (WaveformData wavData in pTimeline.WaveformBuffer)
                            {
                                double TimelineInPixels = 0;

                                // A block's share of the virtual width. Example: a block lasting
                                // 5000 of a 10000 total at calWidth 2560 gets 1280 pixels.
                                wavData.Pixels = (int)Math.Round(wavData.TimelineTime * calWidth / (double)totalTimelineDuration, 0);

                                pSampleData = new SampleData();

                                if (pSampleData != null)
                                {
                                    // TimelinePosition is the end of the previous block, so Offset
                                    // is the silent gap before this block. Example: the previous
                                    // block ends at 4000 and this one starts at 4500, giving
                                    // Offset 500.
                                    TimelineInPixels = (wavData.TimelineStart - TimelinePosition) * calWidth / (double)totalTimelineDuration;

                                    pSampleData.Offset = wavData.TimelineStart - TimelinePosition;

                                    // Counts the gap pixels plus the emitted points. The count is
                                    // used only to drive the progress bar.
                                    GraphicalPixelsRemaining += (int)Math.Round(TimelineInPixels);
                                    pSampleData.Duration = wavData.TimelineTime;

                                    TimelinePosition = wavData.TimelineStart + wavData.TimelineTime;

                                    //
                                    // Populate the sample data
                                    //
                                    if (wavData.Pixels > 0)
                                    {
                                        // The number of samples folded into each pixel. Example:
                                        // 44100 samples over 1280 pixels gives about 34.45.
                                        WidthToBuffer = (double)wavData.NumSamples / (double)wavData.Pixels;

                                        unsafe
                                        {
                                            // Walks raw 16-bit samples from SamplesStart up to,
                                            // but not including, SamplesEnd.
                                            short* begin = wavData.SamplesStart;
                                            short* end = ((short*)wavData.SamplesEnd);

                                            // A one-sample block first gets an entry from the
                                            // running max and min with RMS 0, so it still has at
                                            // least one point.
                                            if (wavData.NumSamples == 1)
                                            {
                                                pSampleData.WaveformMaxValues.Add((short)MaxSoFar);

                                                pSampleData.WaveformMinValues.Add((short)MinSoFar);
                                                
                                                pSampleData.WaveformRMSValues.Add(0);
                                            }
                                            
                                            while (begin < end)
                                            {
                                                // The bucket is full once ZeroCounter reaches
                                                // WidthToBuffer. The current sample is not counted
                                                // in the emitted values; it seeds the next bucket's
                                                // max, min and, when there are more samples than
                                                // pixels, its square sum. RMS values are added only
                                                // when each pixel covers more than one sample.
                                                if (ZeroCounter >= WidthToBuffer)
                                                {
                                                    pSampleData.WaveformMaxValues.Add((short)MaxSoFar);

                                                    pSampleData.WaveformMinValues.Add((short)MinSoFar);

                                                    if (WidthToBuffer > 1)
                                                    {
                                                        // Example with WidthToBuffer 2 and samples 3, 4, 5:
                                                        // sample 3 and sample 4 bring the square sum to 25.
                                                        // At sample 5 the code emits max 4, min 0 (the
                                                        // running min starts at 0) and RMS (int)sqrt(25/2) =
                                                        // 3. Then 5 seeds the next bucket.
                                                        pSampleData.WaveformRMSValues.Add((int)Math.Sqrt(SquareSoFar / WidthToBuffer));

                                                        SquareSoFar = Math.Pow((double)(*begin), 2);
                                                    }

                                                    SmoothMax = MaxSoFar = *begin;
                                                    SmoothMin = MinSoFar = *begin;

                                                    // Remove the counted items
                                                    ZeroCounter = (ZeroCounter - WidthToBuffer) + 1;

                                                    // Increase the count of the graphic width covered
                                                    GraphicalPixelsRemaining = GraphicalPixelsRemaining + 1;

                                                    // Don't exceed the bounds of the graphical width
                                                    Progress(Math.Min(GraphicalPixelsRemaining, calWidth), calWidth);
                                                }
                                                else
                                                {
                                                    SmoothRMS = *begin;

                                                    // Keep track of the highest values
                                                    SmoothMax = Math.Max(MaxSoFar, (double)(*begin));
                                                    MaxSoFar = SmoothMax;


                                                    // Keep track of the lowest values
                                                    SmoothMin = Math.Min(MinSoFar, (double)(*begin));
                                                    MinSoFar = SmoothMin;

                                                    SquareSoFar = Math.Pow(SmoothRMS, 2) + SquareSoFar;
                                                    
                                                    // Increase the count
                                                    ZeroCounter = ZeroCounter + 1;
                                                }

                                                // increment the pointer
                                                begin++;

                                            }
                                        }
                                    }

                                    pTimeline.WaveformSampleData.Add(pSampleData);
                                }
                            }
                            // Samples are now built. Later Progress calls fall back to the plain 0
                            // to 100 scale.
                            pTimeline.GetNewSamples = false;
                            this.LoadedFile = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the wait cursor while the highlight paths are rebuilt. Both dirty flags are
        /// cleared afterwards, even if RebuildHighlightGraphicsPaths found nothing to do.
        /// </summary>
        private void RebuildWaveformPath()
        {
            Timeline pTimeline = this.GetCurrentTimeline();

            if (pTimeline != null && TotalDuration > 0)
            {
                // Get the current cursor shape
                // Will be restored afterwards.
                Cursor oldCursor = Cursor.Current;

                // Set the cursor to waiting
                Cursor.Current = Cursors.WaitCursor;

                // Build the highlight paths
                RebuildHighlightGraphicsPaths();

                // Set the flags
                pTimeline.RebuildWaveformPath = false;
                m_bRebuildWaveformPath = false;

                // Restore the cursor
                Cursor.Current = oldCursor;
            }
        }

        private int BaseWidth
        {
            get
            {
                return m_BaseWidth;
            }
        }

        private int BaseHeight
        {
            get
            {
                return m_BaseHeight;
            }
        }

        /// <summary>
        /// Scales both paths by new size over stored size. Example: paths built at 2560 by 1024,
        /// with a control 640 by 200, are scaled by 0.25 and about 0.195. The new size is recorded
        /// whenever both dimensions are positive, even when the paths are empty and nothing was
        /// transformed.
        /// </summary>
        private void ScaleWaveformPaths(System.Drawing.Drawing2D.GraphicsPath pMainPath, System.Drawing.Drawing2D.GraphicsPath pRmsPath, uint width, uint height)
        {
            //
            // Move all the pixels across to accomodate the change in the control size
            //

            if (height > 0 && width > 0)
            {
                if (pMainPath != null && pMainPath.PointCount > 0 && pRmsPath != null && pRmsPath.PointCount > 0)
                {
                    // Create a matrix to transform the waveform paths
                    System.Drawing.Drawing2D.Matrix transform = new System.Drawing.Drawing2D.Matrix();
                    transform.Scale((float)(((double)width) / ((double)PreviousWidth)), (float)(((double)height) / ((double)PreviousHeight)));
                    pMainPath.Transform(transform);
                    pRmsPath.Transform(transform);
                }

                this.SetPreviousSize(width, height);
            }
        }

        /// <summary>
        /// ScaleWaveformPaths overwrites the stored size with the new one after each pair. The
        /// saved size is put back before every pair so that each path is scaled by the same ratio
        /// and not by 1 after the first. Iteration stops at the end of the shorter list. With no
        /// paths, the stored size is left unchanged.
        /// </summary>
        private void ScaleHighlightPaths(uint width, uint height)
        {
            //
            // Move all the pixels across to accomodate the change in the control size
            //

            if (HighlightPaths != null && RMSHighlightPaths != null)
            {

                System.Collections.IEnumerator ie = HighlightPaths.GetEnumerator();
                System.Collections.IEnumerator RMSie = this.RMSHighlightPaths.GetEnumerator();

                uint localWidth = this.PreviousWidth;
                uint localHeight = this.PreviousHeight;

                while (ie.MoveNext() && RMSie.MoveNext())
                {
                    this.SetPreviousSize(localWidth, localHeight);
                    ScaleWaveformPaths(((HighlightPath)(ie.Current)).Path, ((HighlightPath)(RMSie.Current)).Path, width, height);
                }
            }
        }

        /// <summary>
        /// A zero width or height is ignored, so once a size is set, the divisor in
        /// ScaleWaveformPaths stays non-zero.
        /// </summary>
        private void SetPreviousSize(uint width, uint height)
        {
            if (width != 0 && height != 0)
            {
                m_previousHeight = height;
                m_previousWidth = width;
            }
        }

        private uint PreviousHeight
        {
            get
            {
                return m_previousHeight;
            }
        }

        private uint PreviousWidth
        {
            get
            {
                return m_previousWidth;
            }
        }

        private List<HighlightPath> HighlightPaths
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

        private static void DisposeHighlightPaths(List<HighlightPath> paths)
        {
            if (paths != null)
            {
                foreach (HighlightPath pPath in paths)
                {
                    if (pPath != null && pPath.Path != null)
                        pPath.Path.Dispose();
                }
            }
        }

        private List<HighlightPath> RMSHighlightPaths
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

        /// <summary>
        /// Builds, for every sample block, one peak path and one RMS path per highlight on a canvas
        /// BaseWidth*100/ZoomScale wide and BaseHeight high. It then records that canvas as the
        /// paths' size and scales them to the control. It reads the current timeline without a null
        /// check; its only caller, RebuildWaveformPath, has already confirmed one exists.
        /// </summary>
        private void RebuildHighlightGraphicsPaths()
        {
            // Get a handle to the player
            Timeline pTimeline = GetCurrentTimeline();

            // Upper limit for highlight end times, so a highlight running past the tracks stops at
            // their end.
            long tracksDuration = pTimeline.GetTracksDuration();

            long totalTimelineDuration = this.TotalDuration;

            int canvasSize = ZoomScale;

            if (pTimeline.RebuildWaveformPath && totalTimelineDuration > 0 && canvasSize > 0)
            {
                //
                // Destroy the current paths
                //
                DisposeHighlightPaths(HighlightPaths);
                DisposeHighlightPaths(this.RMSHighlightPaths);
                HighlightPaths = null;
                this.RMSHighlightPaths = null;

                //
                // Check if we need to build the waveform base
                //
                if (pTimeline.GetNewSamples)
                {
                    this.RebuildWaveform();
                }

                if (pTimeline.WaveformSampleData != null && pTimeline.WaveformSampleData.Count > 0)
                {
                    int height = BaseHeight;

                    // Vertical mid point
                    int vertMidPoint = (height + 1) / 2;

                    // Volume
                    int volumeWidth = GetCurrentTimeline().MasterVolume * height;

                    // Graphical Progress
                    double xpos = 0;

                    // Timeline offset
                    long timelinePosition = 0;

                    //
                    // Create the main path
                    //
                    Point topPoint = new Point(0, vertMidPoint);
                    Point topPointSmooth = new Point(0, vertMidPoint);

                    Point botPoint = new Point(0, vertMidPoint);
                    Point botPointSmooth = new Point(0, vertMidPoint);

                    List<Highlight> highlights = pTimeline.HighlightList.Highlights;

                    // Get number of highlights so we have the right number of Paths
                    int numHighlights = highlights.Count;

                    // Initialise list of highlight paths 
                    List<HighlightPath> pHighlightGraphicsPaths = new List<HighlightPath>(numHighlights);
                    List<HighlightPath> pRMSHighlightGraphicsPaths = new List<HighlightPath>(numHighlights);

                    foreach (SampleData pSampleData in pTimeline.WaveformSampleData)
                    {
                        long offset = pSampleData.Offset;

                        if (offset > 0)
                        {
                            // Advances the pen across a silent gap. Example: BaseWidth 1280, zoom
                            // 100 and an offset of 500 in a 10000 total move xpos by 64 pixels.
                            // After a gap, the min and RMS ends restart at the centre line.
                            xpos = (((BaseWidth * 100d) / canvasSize) * (offset * 100 / (float)totalTimelineDuration)) / 100 + xpos;
                            topPoint.Y = vertMidPoint;
                            botPointSmooth.Y = vertMidPoint;
                            timelinePosition += offset;
                        }

                        int sampleIndexSize = pSampleData.WaveformMaxValues.Count;
                        long sampleDuration = pSampleData.Duration;

                        // Blocks with no points or no duration add no paths, but still advance
                        // timelinePosition below.
                        if (sampleIndexSize > 0 && sampleDuration > 0)
                        {
                            short SmoothMin = 0;

                            int SmoothRMS = 0;

                            // Store a shortcut to the highlight enumerator
                            System.Collections.Generic.List<Highlight>.Enumerator pHLightEnum = highlights.GetEnumerator();

                            int lastIndex = 0;
                            int index;

                            // Calculate step relative to highlight
                            double tempWidth = pSampleData.Duration;

                            // Width in pixels
                            double sampleWidth = (((BaseWidth * 100d) / canvasSize) * (tempWidth / totalTimelineDuration));

                            float pixelStep = (float)Math.Max(sampleWidth/sampleIndexSize, 1);

                            if (pHLightEnum.MoveNext())
                            {
                                do
                                {
                                    Highlight pHighlight = pHLightEnum.Current;

                                    System.Drawing.Drawing2D.GraphicsPath pGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();

                                    System.Drawing.Drawing2D.GraphicsPath pRMSGraphicsPath = new System.Drawing.Drawing2D.GraphicsPath();

                                    if (pHighlight != null)
                                    {
                                        //Highlight all the data relevant up to the HighlighEnd
                                        long LocalEnd = pHighlight.EndTime - timelinePosition;

                                        if (LocalEnd > tracksDuration)
                                            LocalEnd = tracksDuration;

                                        // Example: 1281 points, LocalEnd 2500 and block duration
                                        // 5000 give index round(1280*0.5) = 640.
                                        index = (int)Math.Round((double)(sampleIndexSize - 1) * LocalEnd / tempWidth);

                                        if (index >= lastIndex)
                                        {
                                            // An end past the last point is clamped to the last
                                            // point. The exception is when the previous highlight
                                            // already reached it; then index stays out of range,
                                            // and this highlight gets no path in the block.
                                            if (index >= sampleIndexSize && !(lastIndex == sampleIndexSize - 1))
                                            {
                                                index = sampleIndexSize - 1;
                                            }

                                            if (index >= lastIndex && index < sampleIndexSize)
                                            {
                                                bool hasRMS = pSampleData.WaveformRMSValues.Count > 0;


                                                // Get the sample range from the last index to current index
                                                int range = index - lastIndex;

                                                // GetRange takes the points from lastIndex up to,
                                                // but not including, index, so each highlight's last
                                                // point becomes the next highlight's first. The
                                                // empty default RMS enumerator is never advanced,
                                                // because hasRMS guards every use of it.
                                                System.Collections.Generic.List<short>.Enumerator maxEnum = pSampleData.WaveformMaxValues.GetRange(lastIndex, range).GetEnumerator();
                                                System.Collections.Generic.List<short>.Enumerator minEnum = pSampleData.WaveformMinValues.GetRange(lastIndex, range).GetEnumerator();
                                                System.Collections.Generic.List<int>.Enumerator RMSEnum = pSampleData.WaveformRMSValues.Count > 0 ?
                                                    pSampleData.WaveformRMSValues.GetRange(lastIndex, range).GetEnumerator() : new System.Collections.Generic.List<int>.Enumerator();

                                                //
                                                // Scrub the sample points
                                                // returning the highest and lowest values
                                                //
                                                if (maxEnum.MoveNext())
                                                {
                                                    do
                                                    {

                                                        if (m_WaveformStyle == WaveformStyle.Solid)
                                                        {
                                                            /* This is the spike code */
                                                            int MaxHeight = (int)((long)(maxEnum.Current) * volumeWidth / 2000000);

                                                            int MaxGraphicalProgress = (int)xpos;

                                                            // Set the upper waveform point
                                                            topPointSmooth.X = MaxGraphicalProgress;
                                                            topPointSmooth.Y = vertMidPoint - MaxHeight;

                                                            // Next value in enum
                                                            if (minEnum.MoveNext())
                                                            {
                                                                SmoothMin = minEnum.Current;
                                                            }

                                                            // Set the upper waveformpoint
                                                            topPoint.X = MaxGraphicalProgress;
                                                            // Minimum values are negative, so subtracting them
                                                            // moves this point below the centre line.
                                                            topPoint.Y = vertMidPoint - (int)((long)(SmoothMin) * volumeWidth / 2000000);

                                                            if (hasRMS)
                                                            {
                                                                // Next value in enum
                                                                if (RMSEnum.MoveNext())
                                                                {
                                                                    SmoothRMS = RMSEnum.Current;
                                                                }

                                                                int RMSheight = (int)((long)SmoothRMS * volumeWidth / 2000000);

                                                                // Populate the RMS Points
                                                                botPointSmooth.X = MaxGraphicalProgress;

                                                                botPoint.X = MaxGraphicalProgress;

                                                                // The RMS bar spans the centre line by RMSheight in
                                                                // both directions. The two clamps keep it inside the
                                                                // peak envelope. Example: centre 512, RMS height 100
                                                                // and peak height 60 give an upper end of max(412,
                                                                // 452) = 452.
                                                                botPointSmooth.Y = RMSheight + vertMidPoint;
                                                                botPoint.Y = vertMidPoint - RMSheight;

                                                                //
                                                                // Smooth the values
                                                                //
                                                                botPointSmooth.Y = Math.Min(botPointSmooth.Y, topPoint.Y);
                                                                botPoint.Y = Math.Max(botPoint.Y, topPointSmooth.Y);

                                                                // Create the RMS line segment
                                                                pRMSGraphicsPath.AddLine(botPointSmooth, botPoint);
                                                            }

                                                            // Create the Peak line segment
                                                            pGraphicsPath.AddLine(topPoint, topPointSmooth);

                                                            // One point per step. xpos carries on across
                                                            // highlights and blocks, so the highlights line up
                                                            // end to end.
                                                            xpos = pixelStep + xpos;

                                                            /* End of spike code */
                                                        }

                                                    } while (maxEnum.MoveNext());
                                                }
                                            }
                                        }

                                        // Each figure closes by dropping back to the centre line,
                                        // so every highlight's outline ends on the datum. The
                                        // highlight's paths and colours are appended only when
                                        // index is a valid point; this also happens when index
                                        // fell below lastIndex and no segments were added.
                                        if (index >= 0 && index < sampleIndexSize)
                                        {
                                            topPoint = new Point(topPointSmooth.X, vertMidPoint);
                                            pGraphicsPath.AddLine(topPointSmooth, topPoint);

                                            // Same as above but RMS instead
                                            pRMSGraphicsPath.AddLine(botPoint, new Point(botPoint.X, vertMidPoint));

                                            topPointSmooth.Y = vertMidPoint;

                                            botPoint.Y = vertMidPoint;

                                            // The peak colour comes from the active palette at the
                                            // highlight's index. The RMS colour is taken
                                            // HighlightShift entries further on.
                                            System.Drawing.Color WaveColor = Evdador.Drawing.ColourPalette.ActivePalette[pHighlight.ColorIndex];


                                            System.Drawing.Color WaveColor2 = Evdador.Drawing.ColourPalette.ActivePalette[ColourPalette.ActivePalette.HighlightShift + pHighlight.ColorIndex];

                                            /** Append the path to current list **/

                                            // Create path Highlight Path item and add it to the list for paths
                                            // Also create a corresponding path for RMS and add it to a parallel list
                                            // List items are added in order, and the enumerator for the lists 
                                            // iterates along their items in the same order, so pRMSGraphicsPath items
                                            // correspond to pGraphicsPath items.
                                            HighlightPath pHighlightPath = new HighlightPath(pGraphicsPath, WaveColor);
                                            pHighlightGraphicsPaths.Add(pHighlightPath);

                                            HighlightPath pRMSHighlightPath = new HighlightPath(pRMSGraphicsPath, WaveColor2);

                                            pRMSHighlightGraphicsPaths.Add(pRMSHighlightPath);

                                            /** End of Append the path to current list **/

                                            // Store the reference to show it has been completed
                                            lastIndex = index;
                                        }
                                        else
                                        {
                                            pGraphicsPath.Dispose();
                                            pRMSGraphicsPath.Dispose();
                                        }
                                    }
                                    else
                                    {
                                        pGraphicsPath.Dispose();
                                        pRMSGraphicsPath.Dispose();
                                    }
                                } while (pHLightEnum.MoveNext());
                            }
                        }

                        // Moves the block origin past this block. The next block's Offset is added
                        // on top of it, so LocalEnd stays relative to the right block.
                        timelinePosition += sampleDuration;
                    }

                    HighlightPaths = pHighlightGraphicsPaths;
                    this.RMSHighlightPaths = pRMSHighlightGraphicsPaths;
                }

                // Records the build canvas as the paths' current size, then scales them to the
                // control. Example: BaseWidth 1280 at zoom 50 gives a 2560-wide canvas, which a
                // 640-wide control shrinks by 0.25.
                this.SetPreviousSize((uint)(((double)BaseWidth * 100) / ((int)ZoomScale)), (uint)BaseHeight);
                this.ScaleHighlightPaths ((uint)this.Width, (uint)this.Height);
            }
        }

        #endregion

        #region Public Methods to be exposed

        /// <summary>
        /// Update paints any invalidated regions at once, instead of waiting for the message queue.
        /// </summary>
        public void ForceRepaint()
        {
            this.Update();
        } // ForceRepaint

        #endregion

        #region Public Methods

        /// <summary>
        /// The local flag always takes the new value. The timeline copy is updated, and a repaint
        /// queued, only when the timeline's value differs; the paths are not rebuilt.
        /// </summary>
        public bool ShowHighlights
        {
            get
            {
                return this.m_showingHighlights;
            }
            set
            {
                Timeline pTimeline = GetCurrentTimeline();

                this.m_showingHighlights = value;

                // If there is any chage we need to repaint
                if (pTimeline != null && value != pTimeline.ShowHighlights)
                {
                    pTimeline.ShowHighlights = value;
                    this.Invalidate();
                }
            }
        } // SetShowHighlights

        /// <summary>
        /// A zero handle turns off progress reporting, because Progress checks it before sending.
        /// </summary>
        public void SetProgressBarHandle( System.IntPtr handle )
		{
            m_ProgressbarHandle = handle;
		}

		public IntPtr GetProgressBarHandle(){
			return m_ProgressbarHandle;
		}

		/// <summary>
		/// Maps a pixel count onto the progress bar. Example: 640 of 2560 reports 25. With
		/// LoadedFile set, the same work reports (int)2.5 + 90 = 92. A value is sent only when it
		/// differs from the last one sent.
		/// </summary>
		public unsafe void Progress(int pixelIndex, int pixel)
		{
			int	iprogress;
            float maxProgress;

			if (LoadedFile)
				maxProgress = 10;
			else
				maxProgress = 100;

			iprogress = (int)((double)pixelIndex * maxProgress / pixel);

			if ( LoadedFile )
				iprogress = iprogress + 90;

			if (m_progress != iprogress) 
			{
				IntPtr progressHandle = GetProgressBarHandle();

				if (progressHandle != IntPtr.Zero)
					SendMessage(progressHandle, 0x8000 + 1, iprogress, 0);

				m_progress = iprogress;
			}
		}

		public void GetSelection(ref long start, ref long end)
		{
			start  = m_selectionStart;
			end = m_selectionEnd;
		}
		/// <summary>
		/// An end is kept only if it is strictly after the start; otherwise it becomes 0, which
		/// means start only. Example: SetSelection(500, 500) stores start 500 and end 0.
		/// </summary>
		public void SetSelection(long start, long end)
		{
			m_selectionStart = start;
				
			if (end > start)
    			m_selectionEnd = end;
    		else
                m_selectionEnd = 0;
		}

        /// <summary>
        /// A start-only marker, whose end is 0, does not count as a selection here, although
        /// CanClearSelection treats it as clearable.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSelection()
        {
		    if (GetCurrentTimeline() != null) 
		    {
			    long start = 0;
			    long end = 0;

			    GetSelection(ref start, ref end);

			    if (start >= 0 && end > 0)
			        return true;
		    }

		    return false;
	    }

		/// <summary>
		/// Turns mouse pixels into timeline positions and stores them as the selection. Passing -1
		/// for the end stores a start-only marker. It then invalidates one rectangle covering both
		/// the old and the new marker positions, so each is erased and redrawn.
		/// </summary>
		public void SetSelectionMouse(int mouseStartX, int mouseEndX)
		{
		    if (GetCurrentTimeline() != null) 
		    {
			    double mouseEndPercent = 0.0;
                double mouseStartPercent = 0.0;
			    double durationDouble = 0.0;

                // Drags to the left are swapped so that start is before end. A -1 end is left as
                // it is.
                if(mouseEndX != -1)
                    if (mouseEndX < mouseStartX)
                    {
                        int temp = mouseEndX;
                        mouseEndX = mouseStartX;
                        mouseStartX = temp;
                    }
                if (mouseStartX < 0) mouseStartX = 0;
                if (mouseEndX > this.Width) mouseEndX = this.Width;

			    // Map the pixel onscreen
			    if ( mouseStartX  != 0 )
					    mouseStartPercent=(double)mouseStartX/(double)this.Width;
						
			    if ( mouseEndX    != 0 )
					    mouseEndPercent=(double)mouseEndX/(double)this.Width;

			    // An end at or past the right edge maps to exactly the full duration, free of
			    // rounding.
			    if ( mouseEndX >= this.Width )
					    mouseEndPercent = 1.0;

			    long tempStart	= 0;
			    long tempEnd	= 0;
			    long tempEndPix	= 0;

                GetSelection(ref tempStart, ref tempEnd);

			    // A start-only selection is treated as zero-length, so its end pixel equals its
			    // start pixel.
			    if (tempEnd == 0)
			        tempEnd = tempStart;

                // Gets the total duration in seconds
                durationDouble  = this.TotalDuration;

                // tempEndPix receives the old start's pixel and tempStart the old end's pixel; the
                // two names are used the other way round.
                tempEndPix = (int)Math.Round((double)this.Width * ((double)tempStart / durationDouble));
                tempStart  = (int)Math.Round((double)this.Width * ((double)tempEnd / durationDouble));

                int mouseStartMin;
                if (tempEndPix < mouseStartX)
                    mouseStartMin = (int)tempEndPix;
                else
                    mouseStartMin = mouseStartX;
                    
                // The left edge of the repaint area is the leftmost of the old start and the new
                // start, minus 4 pixels.
                long rectangleStart = mouseStartMin - 4;

                int mouseStartMax;

                // The right edge is the rightmost of the old end and the new end (or the click
                // point when the end is -1), plus 4 pixels.
                if (mouseEndX == -1)
                {
                    if (tempStart > mouseStartX)
                        mouseStartMax = (int)tempStart;
                    else
                        mouseStartMax = mouseStartX;

                    mouseStartMax = mouseStartMax + 4;
                }   
                else
                {
                    if (tempStart > mouseEndX)
                        mouseStartMax = (int)tempStart;
                    else
                        mouseStartMax = mouseEndX;

                    mouseStartMax = mouseStartMax + 4;
                }    
                // When the user has the mouse to the far left of the track
                // and clicks the MousX value is 0, therefore the mouseStartPercentage would also be 0.
                if (mouseEndPercent < 0.0)
                    mouseEndPercent = 0.0;

                // Find the start and end times in milliseconds
                // multiply by the total duration given by the player.
                long newSelectionStart = (long)Math.Round((durationDouble*mouseStartPercent));
                // Example: width 800, duration 60000 and a drag from 200 to 400 give 15000 to
                // 30000.
                long newSelectionEnd = (long)Math.Round((durationDouble*mouseEndPercent));

                // Set the selection for the WaveForm component.
                // in millisecond start and end times.
                SetSelection(newSelectionStart, newSelectionEnd);

              	// Get the rectangle to repaint in the correct way
                // For Invalidating we must dynamically find the start
                // i.e. if comstartPixel is greater than mouseX then mouseX, else comstartpixel.
                // invalidate minimum 5 pixels, as it is is little shaky from the center of the line.

                // The visual rectangle position and sixe will be chosen by what the mouse current x value
                // and what the stored start and end values are.
                Rectangle rect = new Rectangle((int)rectangleStart-2, 0, mouseStartMax-((int)rectangleStart)+4, this.Height+2);
                    // Example: old 100..300 and new 200..400 give rectangleStart 96 and right edge
                    // 404, so the rectangle runs from x 94, 312 pixels wide.
                    this.Invalidate(rect, false);
            }
		} // SetSelectionMouse

        /// <summary>
        /// True when either the start or the end is non-zero, so a lone start marker can be
        /// cleared.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CanClearSelection()
		{
			if (GetCurrentTimeline() != null) 
			{
				long start = 0;
				long end = 0;
				GetSelection(ref start, ref end);

				if (start > 0 || end > 0)
					return true;
			}

		    return false;
		}

        /// <summary>
        /// Returns 100 when there is no timeline.
        /// </summary>
        public int GetVolume()
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
            {
                return pTimeline.MasterVolume;
            }

            return 100;
        }

        /// <summary>
        /// Volume only scales heights in RebuildHighlightGraphicsPaths, so the paths are rebuilt
        /// from the existing samples without refetching them.
        /// </summary>
        public void SetVolume( int volume )
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null && volume != pTimeline.MasterVolume)
            {
                pTimeline.MasterVolume = volume;
                pTimeline.RebuildWaveformPath = true;
                this.WaveformInvalidate(false, true);
            }
        }

        /// <summary>
        /// Stores the list reference as given, without repainting.
        /// </summary>
        public void SetVolumeTimes(List<VolumeTime> pVolumeList)
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
            {
                pTimeline.VolumeTimes = pVolumeList;                
            }
        }

        public List<VolumeTime> GetVolumeTimes()
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
            {
                return pTimeline.VolumeTimes;
            }

            return null;
        }

        public void VolumePointsEdited([MarshalAs(UnmanagedType.U1)] bool bEdited)
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
            {
                pTimeline.VolumePointsEdited(bEdited);
            }
        }

        public void VolumeIgnoreEditedFlag()
        {
            VolumePointsEdited(true);
        }

        /// <summary>
        /// The setter neither rebuilds nor repaints; the new zoom takes effect on the next
        /// WaveformInvalidate with a path rebuild. A value of 0 or below makes
        /// RebuildHighlightGraphicsPaths skip its work.
        /// </summary>
        public int ZoomScale
        {
            get
            {
                return m_zoomScale;
            }
            set
            {
                m_zoomScale = value;
            }
        }

        /// <summary>
        /// A change only queues a repaint. The sample lists and paths are rebuilt only by a later
        /// WaveformInvalidate that asks for it.
        /// </summary>
        public long TotalDuration
        {
            get
            {
                return m_TotalDuration;
            }
            set
            {
                if (m_TotalDuration != value)
                {
                    m_TotalDuration = value;
                    WaveformInvalidate();
                }
            }
        }
        #endregion

        #region Public Properties

        public Color SelectionColour
        {
            get
            {
                return m_SelectionColour;
            }
            set
            {
                m_SelectionColour = value;
            }
        }
        public Color CuePointColour
        {
            get
            {
                return m_CuePointColour;
            }
            set
            {
                m_CuePointColour = value;
            }
        }
        
        public Color WaveformColour
        {
            get
            {
                return m_WaveformColour;
            }
            set
            {
                m_WaveformColour = value;
            }
        }
        public Color RMSWaveformColour
        {
            get
            {
                return m_RMSWaveformColour;
            }
            set
            {
                m_RMSWaveformColour = value;
            }
        }
        public Color DatumLineColour
        {
            get
            {
                return m_DatumLineColour;
            }
            set
            {
                m_DatumLineColour = value;
            }
        }

        public bool DontCalculateScale
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_calculateScale;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_calculateScale = value;
            }
        }

        public WaveformStyle WaveformStyle
        {
            set
            {
                m_WaveformStyle = value;
            }
        }
        public bool PaintDatumLine
        {
            set
            {
                m_PaintDatumLine = value;
            }
        }

        public Color PlaybackIndicatorColour
        {
            get
            {
                return m_PlaybackIndicatorColour;
            }
            set
            {
                m_PlaybackIndicatorColour = value;
            }
        }

        public double PlaybackTimerInterval
        {
            get
            {
                return m_PlaybackTimerInterval;
            }
            set
            {
                m_PlaybackTimerInterval = value;
            }
        }

        /// <summary>
        /// When true, Progress reports in the 90 to 100 band. RebuildWaveform sets it to false once
        /// it has built samples.
        /// </summary>
        public bool LoadedFile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_loadedFile;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_loadedFile = value;
            }
        }

        /// <summary>
        /// Passes the stored selection to the static Timeline.CanCopy.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CanCopy()
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
            {

                long start = 0;
                long end = 0;

                // Get the selected states
                this.GetSelection(ref start, ref end);


                return Timeline.CanCopy(start, end);
            }

            return false;
        } // CanCopy

        public bool Selected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_selected;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_selected = value;
            }
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool TimelineHasTrack()
        {
            Timeline pTimeline = this.GetCurrentTimeline();

            return (pTimeline != null && pTimeline.TrackCount > 0);
        }

        /// <summary>
        /// Clears the timeline first, then the selection. Paths are not rebuilt here.
        /// </summary>
        public void Clear()
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
            {
                pTimeline.Clear();
            }

            SetSelection(0, 0);
        }

        public TimelineData GetTimelineData()
        {
            Timeline pTimeline = GetCurrentTimeline();

            if (pTimeline != null)
                return pTimeline.GetTimelineData();

            return null;
        }

        public string ConversionToMP3Needed()
        {
            return this.ConversionToMP3Needed(false);
        }

        public string ConversionToMP3Needed([MarshalAs(UnmanagedType.U1)] bool bIgnoreVolumes)
        {
            return null;
        }

        #endregion

        #region IWaveformWindow implementation
        /// <summary>
        /// The new timeline must be stored before invalidating, because WaveformInvalidate reads
        /// GetCurrentTimeline. Switching between two timelines with different IDs clears the
        /// selection and rebuilds paths from the new timeline's existing sample lists. The first
        /// timeline, a timeline with the same ID, or null causes a full refetch instead; with null,
        /// this only repaints.
        /// </summary>
        public void SetTimeline(Timeline pTimeline)
        {
            //
            // Get the current timeline
            //
            Timeline pCurrentTimeline = GetCurrentTimeline();

            m_pTempTimeline = pTimeline;

            //
            // If we are changing timeline rebuild the waveform
            //
            if (pCurrentTimeline != null && pTimeline != null && pCurrentTimeline.ID != pTimeline.ID)
            {
                SetSelection(0, 0);
                WaveformInvalidate(false, true);
            }
            else
            {
                WaveformInvalidate(true);
            }
        }

        /// <summary>
        /// Called from OnMouseMove, and public so that other controls can forward their moves. The
        /// first left-button move records the press X. Once the pointer moves more than 2 pixels
        /// from it, a drag starts: a press within 5 pixels of the left edge snaps the anchor to 0,
        /// a start-only marker is placed, and the event fires. Later moves stretch the selection
        /// from the anchor. Any other button state cancels the tracking.
        /// </summary>
        public void OutsideDragStarted(MouseEventArgs e)
        {
    	    if (e.Button == MouseButtons.Left)
		    {
			    if (!m_dragging)
			    {
			        if (m_dragMouseDown == -1)
			        {
			            m_dragMouseDown = e.X;
			        }
			        else
                    {
							
					    int dragCompare = e.X - m_dragMouseDown;
				    
					    if (dragCompare > 2 || dragCompare < -2)
					    {
					        m_dragging = true;

						    if (m_dragMouseDown < 5)
							    m_dragStartPos = 0;
						    else
							    m_dragStartPos = m_dragMouseDown;
						    SetSelectionMouse(m_dragStartPos, -1);
						    if (this.WaveformSelectionChanged != null)
					    	    WaveformSelectionChanged(this, new System.EventArgs());
					    }
		            }
			    }
			    else
			    {
				    SetSelectionMouse(m_dragStartPos, e.X);
			    }
		        // Focus follows every left-button move, so keyboard input goes to this control
		        // during a selection.
		        this.Focus();
		    }
		    else
		    {
			// Selection made
			    m_dragging = false;
			    m_dragMouseDown = -1;
		    }
		}

        /// <summary>
        /// Lets another control forward its mouse release so that drags started there finish here.
        /// </summary>
        public void OutsideMouseUp(MouseEventArgs e)
        {
            HandleMouseUp(e);
        }

        public Timeline GetCurrentTimeline()
        {
            return m_pTempTimeline;
        }


		/// <summary>
		/// Shifts the start and/or end marker by a pixel delta, working in percentages of the
		/// duration. Example: width 800, duration 60000, start 15000 is 25%, or pixel 200; moving
		/// +40 gives 240, 30%, 18000. If the start moves alone with no end set, the old start
		/// becomes the end. Moving left to 12000 then selects 12000..15000, while moving right
		/// leaves an end before the start, which SetSelection turns into 0.
		/// </summary>
		public void MoveCuePoint(int movePixels, CuePoint cuePoint)
		{
			float newStartMarkerPercent = 0.0f;
			float newEndMarkerPercent = 0.0f;
			long newStartMarkerPos = 0;
			long newEndMarkerPos = 0;
			float totalDuration = TotalDuration;
			
			// StartOnly is matched by equality, and it also forces the end to 0 below.
			bool moveStartMarker = (cuePoint & CuePoint.Start) == CuePoint.Start || cuePoint == CuePoint.StartOnly;
			
			bool moveEndMarker = (cuePoint & CuePoint.End) == CuePoint.End;
			
			GetSelection (ref newStartMarkerPos, ref newEndMarkerPos);
			
			// Work out start percentage
			float oldStart = newStartMarkerPos/totalDuration*100;
			float oldEnd=newEndMarkerPos/totalDuration*100;
			newStartMarkerPercent = oldStart;
			if (moveStartMarker)
			{
				if (oldEnd == 0 && !moveEndMarker)
					oldEnd = oldStart;
			    
			    float newPosPixel = (((float)this.Width / 100) * oldStart) + (float)movePixels;;
			    
			    newStartMarkerPercent = (float)(newPosPixel / (float)this.Width) * 100;
			    if (newStartMarkerPercent <= 0)
			        newStartMarkerPercent = 0;
			    else if (newStartMarkerPercent >= 100)
			        newStartMarkerPercent = 100;
			    
			}
			if (moveEndMarker)
			{
				if (oldEnd == 0)
					oldEnd = oldStart;
				float newPosPixel = (((float)this.Width / 100) * oldEnd) + (float)movePixels;;
				newEndMarkerPercent = (float)(newPosPixel / (float)this.Width) * 100;
				if (newEndMarkerPercent <= 0)
				    newEndMarkerPercent = 0;
				else if (newEndMarkerPercent >= 100)
				    newEndMarkerPercent = 100;
				oldEnd = newEndMarkerPercent;
			}
			// Converts percentages back to timeline units. Example: 30% of 60000 gives 18000.
			double scale = totalDuration / 100;
			newStartMarkerPos = (long)Math.Round(newStartMarkerPercent * (double)scale, 0);
			newEndMarkerPos = (long)Math.Round(oldEnd * (double)scale, 0);
            
            if (cuePoint == CuePoint.StartOnly) 
            {
                newEndMarkerPos = 0;
            }
			SetSelection(newStartMarkerPos, newEndMarkerPos);
			Invalidate();
		}

        /// <summary>
        /// Invalidates a 20-pixel strip around the last position and another around the current
        /// one. Example: width 800, duration 60000 and position 30000 give x 400 and a strip from
        /// 390 to 410. Without time info, the whole control is invalidated. Invoke runs
        /// ForceRepaint on the control's thread and blocks the caller until the paint finishes.
        /// </summary>
        public void OnProgressUpdate(System.Object pSender, PlaybackProgressUpdatedEventArgs pE)
        {
            if (pE != null)
            {
                PlaybackProgress pTimeInfo = pE.TimeInfo;

                this.m_pPlaybackTimeInfo = pTimeInfo;

                Rectangle lastIndicatorRect, currentIndicatorRect;
                
                lastIndicatorRect = new Rectangle();
                currentIndicatorRect = new Rectangle();
		
                if (pTimeInfo != null)
                {
                    double totalDuration = this.TotalDuration;

                    double lastX = (double)pE.LastPosition / totalDuration;
                    double xWidth = (double)this.Width * lastX;
                    lastIndicatorRect = new Rectangle((int)xWidth - m_PlaybackIndicatorWidth, 0, m_PlaybackIndicatorWidth * 2, this.Height);

                    double currentX = (double)pTimeInfo.CurrentTime / totalDuration;
                    double currXWidth = (double)this.Width * currentX;
                    currentIndicatorRect = new Rectangle((int)currXWidth - m_PlaybackIndicatorWidth, 0, m_PlaybackIndicatorWidth * 2, this.Height);
                    
                    this.Invalidate(lastIndicatorRect, false);
                    this.Invalidate(currentIndicatorRect, false);
                }
                else
                {
                    this.Invalidate(false);
                }
                RepaintWaveform RepaintWaveformDelegate = new RepaintWaveform(ForceRepaint);
                this.Invoke(RepaintWaveformDelegate);
            }
        }
        #endregion
    }
}
