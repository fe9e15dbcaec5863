/*
 * Shows one TrackControl per track of the composition data, stacked vertically under an optional
 * chapter strip, with a horizontal scroll bar that moves all tracks through time together and a
 * vertical one that moves between tracks. Data changes come in through Composition_DataChanged
 * into UpdateTrackControls, which reuses, creates or removes track controls in list order and then
 * calls ArrangeTracks to size and place them. User actions on child controls (volume sliders,
 * volume points, waveform selections) are wired up in the ControlAdded handlers and sent back into
 * the inherited Composition, then RegisterUndoRecord raises the undo events and SyncData tells
 * other views to refresh. The position of a control in SoundPanelList is the track number given to
 * every Composition call, and SelectedTrack indexes that list. SuspendArrange blocks layout while
 * a bulk update runs, so the tracks are placed once at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.DirectShow;
using Evdador.Configuration;
using Evdador.Diagnostics;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Owns the track controls, both scroll bars and the chapter viewer, and turns user edits into
	/// calls on the inherited Composition. Undo history is kept by Composition; this class only
	/// starts Undo and Redo there and raises the notification events around each edit.
	/// </summary>
	public class MixingDeskControl: MixingDesk, Evdador.Forms.IUndoRedo
	{
		#region Private Constants
		/// <summary>
		/// Used by the scroll calculations as the number of tracks a full container height should
		/// hold before vertical scrolling starts.
		/// </summary>
		private const int NumberOfVisibleTracks = 3; // The number of tracks to display in group box
		private const int MinTrackHeight = 100;		 // Minimum height allowable for a track control
		private const int ChapterTrackSizeFactor = 5; // Relative hieght of chapter track to display in group box
		/// <summary>
		/// The vertical scroll bar counts in these units, so a Value of 12 moves the tracks up by
		/// exactly one track height.
		/// </summary>
		private const int ScrollSegmentsPerTrack = 12; // Number of scrollable segments per track
        /// <summary>
        /// Width in pixels kept free at the left of the bottom strip for m_trackPanel; the
        /// horizontal scroll bar starts here and UpdateZoom takes it off the width available for
        /// waveforms.
        /// </summary>
        public const int TitleRight = 50;
		#endregion

		#region Public Static Properties
		/// <summary>
		/// Static, so one value is shared by every instance; it is written only through the
		/// instance setter SetBorderColor.
		/// </summary>
		private static Color m_borderColor;
		public static Color BorderColor {
            get {
				return m_borderColor;
			}
		}
		/// <summary>
		/// Write-only instance property that changes the shared static colour, so setting it on one
		/// desk changes BorderColor for all desks.
		/// </summary>
		public Color SetBorderColor {
			set {
				if ( value != m_borderColor )
				{
					m_borderColor = value;
				}
			}
		}
		
		#endregion
		#region Public Static Events
		/// <summary>
		/// A public static delegate field rather than an event, so any code can replace or invoke
		/// it; nothing in this class raises it.
		/// </summary>
		public static MixingDeskColoursChangedEventHandler MixingDeskColoursChanged;		
        #endregion
		#region UndoRedo related stuff
        /// <summary>
        /// Invoked by Undo and Redo after Composition has finished, and only when a Composition
        /// exists.
        /// </summary>
        private UndoRedoCompletedHandler UndoRedoCompletedHandler = null;
        public event UndoRedoCompletedHandler UndoRedoCompleteEvent
        {
            add { UndoRedoCompletedHandler += value; }
            remove { UndoRedoCompletedHandler -= value; }
        }
        private Stack<IUndoRecord> m_undoStack = new Stack<IUndoRecord>();
        private Stack<IUndoRecord> m_redoStack = new Stack<IUndoRecord>();

        private bool m_createUndoRecords = true;
        
        /// <summary>
        /// Pre-record events let a subscriber set Cancel on the arguments; RegisterUndoRecord then
        /// skips the matching UndoRecordCreated event.
        /// </summary>
        private PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreatedHandler = null;
        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
        {
            add { PreUndoRecordCreatedHandler += value; }
            remove { PreUndoRecordCreatedHandler -= value; }
        }
        private PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreatedHandler = null;
        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
        {
            add { PreRedoRecordCreatedHandler += value; }
            remove { PreRedoRecordCreatedHandler -= value; }
        }

        private UndoRedoRecordCreatedEventHandler UndoRecordCreatedHandler = null;
        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
        {
            add { UndoRecordCreatedHandler += value; }
            remove { UndoRecordCreatedHandler -= value; }
        }
        private UndoRedoRecordCreatedEventHandler RedoRecordCreatedHandler = null;
        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
        {
            add { RedoRecordCreatedHandler += value; }
            remove { RedoRecordCreatedHandler -= value; }
        }


        private EventHandler PerformUndoHandler = null;
        public event EventHandler PerformUndo
        {
            add { PerformUndoHandler += value; }
            remove { PerformUndoHandler -= value; }
        }
        private EventHandler PerformRedoHandler = null;
        public event EventHandler PerformRedo
        {
            add { PerformRedoHandler += value; }
            remove { PerformRedoHandler -= value; }
        }
        
        /// <summary>
        /// Undo is done by Composition itself; when there is no Composition nothing happens and no
        /// completion event is raised.
        /// </summary>
        public void Undo()
        {
            if ( Composition != null )
            {
                Composition.Undo();
                if ( UndoRedoCompletedHandler != null )
                {
                    UndoRedoCompletedHandler.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public void Redo()
        {
            if ( Composition != null )
            {
                Composition.Redo();
                if ( UndoRedoCompletedHandler != null )
                {
                    UndoRedoCompletedHandler.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public void CleanUndoStack()
        {
            m_undoStack.Clear();
        }
        public void CleanRedoStack()
        {
            m_redoStack.Clear();
        }
        /// <summary>
        /// Explicit interface member, so callers through IUndoRedo get the same behaviour as the
        /// public Undo.
        /// </summary>
        void Evdador.Forms.IUndoRedo.Undo()
        {
            Undo();
        }
        protected void OnPreUndoRecordCreated(Evdador.Forms.PreUndoRedoRecordCreatedEventArgs e)
        {
            if ( PreUndoRecordCreatedHandler != null )
            {
                PreUndoRecordCreatedHandler.Invoke(this, e);
            }
        }
        protected void OnPreRedoRecordCreated(Evdador.Forms.PreUndoRedoRecordCreatedEventArgs e)
        {
            if ( PreRedoRecordCreatedHandler != null )
            {
                PreRedoRecordCreatedHandler.Invoke(this, e);
            }
        }

        protected void OnUndoRecordCreated(Evdador.Forms.UndoRedoRecordCreatedEventArgs e)
        {
            if ( UndoRecordCreatedHandler != null )
            {
                UndoRecordCreatedHandler.Invoke(this, e);
            }
        }
        protected void OnRedoRecordCreated(Evdador.Forms.UndoRedoRecordCreatedEventArgs e)
        {
            if ( RedoRecordCreatedHandler != null )
            {
                RedoRecordCreatedHandler.Invoke(this, e);
            }
        }
        protected void OnPerformUndo(EventArgs e)
        {
            if ( PerformUndoHandler != null )
            {
                PerformUndoHandler.Invoke(this, e);
            }
        }
        protected void OnPerformRedo(EventArgs e)
        {
            if ( PerformRedoHandler != null )
            {
                PerformRedoHandler.Invoke(this, e);
            }
        }

        public void Undo(bool useEvent)
        {
        }
        public void Redo(bool useEvent)
        {
        }

        /// <summary>
        /// Only raises events and stores no state itself: first PreUndoRecordCreated, and
        /// UndoRecordCreated only if no handler cancelled. Most edits call it before changing
        /// Composition (delete, cut, paste, mute); the volume slider and AddTrack call it after the
        /// change has been made.
        /// </summary>
        public void RegisterUndoRecord()
        {
            PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs(true);
            OnPreUndoRecordCreated(e);
            if (!e.Cancel)
            {
                OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
            }
        }
        /// <summary>
        /// Both constructors set this to false.
        /// </summary>
        public bool CreateUndoRecords
        {
            get { return m_createUndoRecords; }
            set { m_createUndoRecords = value; }
        }
        #endregion
        #region Delegates
		/// <summary>
		/// Raised with the chosen TrackControl as sender, not this desk.
		/// </summary>
		public delegate void MixingDeskSelectionChangedEventHandler(object sender, EventArgs e);
		public delegate void MixingDeskControlSyncDataEventHandler(object sender, MixingDeskControlSyncDataEventArgs e);
		#endregion 
		#region Private Windows.Forms Events
		/// <summary>
		/// A plain delegate exposed through a property and raised with empty arguments after volume
		/// changes, track deletion and master volume changes so that other views can refresh.
		/// </summary>
		private MixingDeskControlSyncDataEventHandler m_syncData;

		#endregion
		#region Private Controls and Fields
		private MixingDeskSelectionChangedEventHandler m_selectionChanged;
        /// <summary>
        /// Order matters: the position of a control in this list is the track number passed to
        /// Composition and shown as its display name.
        /// </summary>
        private List<TrackControl> m_soundPanelList;
		/// <summary>
		/// Index into SoundPanelList and the track number used for selection, play and edit calls;
		/// starts at 0.
		/// </summary>
		private int m_nSelectedTrack;
        
		/// <summary>
		/// While true, ArrangeTracks returns without moving anything; set during construction and
		/// UpdateTrackControls so layout happens once at the end.
		/// </summary>
		private bool m_suspendArrange;
		
		/// <summary>
		/// Set by ShowChapterTrack when a chapter list is given; it controls the chapter strip
		/// height, the top of the track area and whether chapter length counts in TotalDuration.
		/// </summary>
		private bool m_showChapterTrack;
        private ChapterViewer m_chapterTrack;
        
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.VScrollBar m_vScrollBar;
		private System.Windows.Forms.HScrollBar m_hScrollBar;
		/// <summary>
		/// Small panel in the bottom strip to the left of the horizontal scroll bar, sized in
		/// ResetHScrollArea.
		/// </summary>
		private Evdador.Forms.UserControl m_trackPanel;
        
		#endregion
		#region Public Events
		/// <summary>
		/// A property over a delegate rather than an event, so assigning it replaces every earlier
		/// handler.
		/// </summary>
		public MixingDeskSelectionChangedEventHandler SelectionChanged
		{
			get {return m_selectionChanged;}
			set {m_selectionChanged = value;}
		}
		public MixingDeskControlSyncDataEventHandler SyncData
		{
			get {return m_syncData;}
			set {m_syncData = value;}
		}
		#endregion		
		#region Private Properties
		private List<TrackControl> SoundPanelList {
			get{return m_soundPanelList;}
			set{m_soundPanelList = value;}
		}
		/// <summary>
		/// Only this class can change the selection index; outside code goes through
		/// SetSelectedTrack.
		/// </summary>
		public int SelectedTrack
		{
			get{return m_nSelectedTrack;}
			private set{m_nSelectedTrack = value;}
		}
        
		private bool SuspendArrange
		{
			get{return m_suspendArrange;}
			set{m_suspendArrange = value;}
		}

        private ChapterViewer ChapterTrack
        {
            get { return m_chapterTrack; }
            set { m_chapterTrack = value; }
        }
		#endregion

		#region Public Properties and Event Handlers
        /// <summary>
        /// Returns null when there is no Composition; TotalDuration checks for this before reading
        /// the duration.
        /// </summary>
        public Evdador.DirectShow.CompositionData CompositionData
        {
			get {
                CompositionData data = null;
                if ( Composition != null )
                {
                    data = Composition.Data;
                }
                return data;
            }
        }
		private VScrollBar VScrollBar
        {
			get{return m_vScrollBar;}
		}
		private HScrollBar HScrollBar
        {
			get{return m_hScrollBar;}
		}
		#endregion

		#region Public Constructors
		/// <summary>
		/// InitializeComponent must run first: it creates the scroll bars and hooks ControlAdded,
		/// so adding the chapter viewer below subscribes it to horizontal scrolling. Arrange stays
		/// suspended while the viewer is added so no layout runs until ResumeArrangeTracks.
		/// </summary>
		public MixingDeskControl()
		{
			// This call is required by the Windows.Forms Component Designer.
			InitializeComponent();
			
			// Initialise attributes.
			SoundPanelList = new List<TrackControl>();
			
			SelectedTrack = 0;

			CreateUndoRecords = false;
			
			SuspendArrange = true;
			
			// Set up the Chapters Track
            m_chapterTrack = new ChapterViewer();
            this.Controls.Add(m_chapterTrack);
			ResumeArrangeTracks();
			
			VScrollBar.Visible = true;
			
			// Let our comp mixer know when our editing points are changed
			if ( Composition != null )
            {
				// Assigned to the field rather than added, so this replaces any handler already
				// held by the Composition.
				Composition.m_pCompositionDataChanged = new Evdador.DirectShow.CompositionDataChangedEventHandler(Composition_DataChanged);
			}
			
			// Register any tool tips
			if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                ApplicationController.Instance.EnabledToolTip.SetToolTip(HScrollBar, Sr.GetString("ScrollBarHorizontal_ToolTip"));
                ApplicationController.Instance.EnabledToolTip.SetToolTip(VScrollBar, Sr.GetString("ScrollBarVertical_ToolTip"));
			}
			
			// Gaining keyboard focus shows the scroll bar tooltip at once, through
			// ScrollBar_Enter.
			VScrollBar.Enter += new EventHandler(ScrollBar_Enter);
			HScrollBar.Enter += new EventHandler(ScrollBar_Enter);
        }
		/// <summary>
		/// Same start-up steps as the parameterless constructor, plus placing and sizing the
		/// control; anchoring on all four sides makes it resize with its parent, which fires
		/// SizeChanged and a full relayout.
		/// </summary>
		public MixingDeskControl(int x, int y, int width, int height)
		{
			// This call is required by the Windows.Forms Component Designer.
			InitializeComponent();
			
			// Initialise attributes.
			SoundPanelList = new List<TrackControl>();
			
			SelectedTrack = 0;
			
			AllowDrop = true;
            Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			BackColor = SystemColors.Window;
			Location = new Point(x, y);
			Margin = new System.Windows.Forms.Padding(0);
			Name = "soundContainer";
			Padding = new System.Windows.Forms.Padding(0);
			Size = new Size(width, height);
			TabIndex = 2;

			CreateUndoRecords = false;
			
			SuspendArrange = true;
			
			// Set up the Chapters Track
            m_chapterTrack = new ChapterViewer();
            this.Controls.Add(m_chapterTrack);
			ResumeArrangeTracks();
			
			VScrollBar.Visible = true;
			
			// Let our comp mixer know when our editing points are changed
			if ( Composition != null )
            {
				Composition.m_pCompositionDataChanged = new Evdador.DirectShow.CompositionDataChangedEventHandler(Composition_DataChanged);
			}
			
			// Register any tool tips
			if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
				ApplicationController.Instance.EnabledToolTip.SetToolTip(HScrollBar, Sr.GetString("ScrollBarHorizontal_ToolTip"));
				ApplicationController.Instance.EnabledToolTip.SetToolTip(VScrollBar, Sr.GetString("ScrollBarVertical_ToolTip"));
			}
			
			VScrollBar.Enter += new EventHandler(ScrollBar_Enter);
			HScrollBar.Enter += new EventHandler(ScrollBar_Enter);
			
		}
		#endregion
		#region Control Event Handlers
        /// <summary>
        /// Forces the tooltip only for an enabled scroll bar, so a disabled one shows nothing on
        /// focus.
        /// </summary>
        private void ScrollBar_Enter(object sender, System.EventArgs e)
		{
			ScrollBar scrollBar = sender as ScrollBar;
			if (scrollBar != null) {
				if (scrollBar.Enabled)
                {
                    ApplicationController.Instance.EnabledToolTip.ForceShow(scrollBar);
				}
			}
		}
		/// <summary>
		/// Hooked to each TrackControl's ControlAdded, so it runs when a TrackSegment becomes a
		/// direct child of a track. Volume point add, move and delete all go to one handler;
		/// waveform mouse-up and key-down are passed on to this desk's own events; a waveform
		/// selection change selects the owning track.
		/// </summary>
		private void Track_OnControlAdded(object sender, ControlEventArgs e)
		{
            if ( e.Control is TrackSegment )
			{
				TrackSegment track = e.Control as TrackSegment;
				track.VolumeControl.VolumeControlPointDeleted += new VolumeControlPointDeletedEventHandler(volumeControl_PointsChanged);
				track.VolumeControl.VolumeControlPointMoved += new VolumeControlPointMovedEventHandler(volumeControl_PointsChanged);
				track.VolumeControl.VolumeControlPointAdded += new VolumeControlPointAddedEventHandler(volumeControl_PointsChanged);
				track.WaveformControl.MouseUp += new MouseEventHandler(Track_OnMouseUp);
				track.WaveformControl.KeyDown += new KeyEventHandler(Waveform_OnKeyDown);
                track.WaveformControl.WaveformSelectionChanged += new WaveformSelectionChangedEventHandler(trackControl_Selected);
				track.VolumeControl.Enter += new EventHandler(VolumeControl_Enter);
				track.WaveformControl.Enter += new EventHandler(WaveformControl_Enter);
			}
		}
		/// <summary>
		/// Focus moving into a track scrolls it into view if it is partly hidden.
		/// </summary>
		private void Track_OnEnter(object sender, EventArgs e)
		{
			ScrollToTrack(sender as TrackControl);
		}
		/// <summary>
		/// Runs for any change to a segment's volume points. If the segment is found in a track, an
		/// undo record is raised first, then every control point is turned into a millisecond time
		/// and the segment's whole volume list in Composition is replaced. GetIndexes returns -1
		/// for a null or unknown segment, so such changes are ignored.
		/// </summary>
		private void volumeControl_PointsChanged(object sender, System.EventArgs e)
		{
			VolumeControl volumeControl = sender as VolumeControl;
			
			// The VolumeControl is a child of the trackSegment so...
			TrackSegment trackSegment = volumeControl.Parent as TrackSegment;
		
			// the track segment is a child of the track so...
			int nTrackNumber = 0, nSegmentNumber = 0;
			GetIndexes(trackSegment, out nTrackNumber, out nSegmentNumber);
			if ((nTrackNumber != -1) && (nSegmentNumber != -1))
			{
				RegisterUndoRecord();
				
				// create a list of volume control points
				List<VolumeTime> volumeTimeList = new List<VolumeTime>();

                // get factor from track time to millisecond time
                float factor = ((float)TotalDuration)/100.0f;
                long msTimePosition;
                foreach (VolumeControl.VolumeControlPointData volumeControlPointData in volumeControl.ControlPointsData)
                {
                    msTimePosition = (long)Math.Round(factor * volumeControlPointData.Time);
                    volumeTimeList.Add(new VolumeTime(volumeControlPointData.Volume, 
                    								  msTimePosition));
                }
                Composition.SetWaveformVolume(nTrackNumber,nSegmentNumber,volumeTimeList);
				
				ApplicationController.Instance.SoundController.MarkSoundAsEdited();
				ApplicationController.Instance.ChapterController.SyncData();
			}
		}
		/// <summary>
		/// Passes a mouse-up from inside a track on as this desk's own MouseUp; the coordinates
		/// stay relative to the child control that was clicked.
		/// </summary>
		private void Track_OnMouseUp(object sender, MouseEventArgs e)
		{
			this.OnMouseUp(e);
		}
        private void Waveform_OnKeyDown(object sender, KeyEventArgs e)
        {
            this.OnKeyDown(e);
        }
		/// <summary>
		/// The sender is expected to be a WaveformForm. With content, the waveform hint is added to
		/// its tooltip text unless already at the end, and the text is shown at once; an empty
		/// tooltip is shown without the hint. With zero duration the disabled tooltip is shown
		/// instead.
		/// </summary>
		private void WaveformControl_Enter(object sender, EventArgs e)
		{
			WaveformForm waveform = sender as WaveformForm;
			if (waveform != null) {
				if (waveform.TotalDuration > 0)
                {
                    string toolTip = ApplicationController.Instance.EnabledToolTip.GetToolTip(waveform);
					if (!string.IsNullOrEmpty(toolTip))
                    {
                        if (!toolTip.EndsWith(Sr.GetString("TrackControl_waveformControl_Tip")))
						{
							toolTip += ". " + Sr.GetString("TrackControl_waveformControl_Tip");
						}
					}
                    ApplicationController.Instance.EnabledToolTip.ForceShow(toolTip, waveform);
				}
				else
                {
                    ApplicationController.Instance.DisabledToolTip.ForceShow(waveform);
				}
			}
		}
		private void VolumeControl_Enter(object sender, EventArgs e)
		{
			VolumeControl volumeControl = sender as VolumeControl;
			if (volumeControl != null) {
				ApplicationController.Instance.EnabledToolTip.ForceShow(volumeControl);
			}
		}
		/// <summary>
		/// Also fires for the scroll bars and panel added in InitializeComponent, which the early
		/// return ignores. Every TrackControl is subscribed to the shared horizontal Scroll event
		/// so all tracks scroll in time together, and a newly added track is brought into view.
		/// </summary>
		private void MixingDeskControl_ControlAdded(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            if(!(e.Control is TrackControl) && !(e.Control is ChapterViewer))
            {
                return;
            }
            if( e.Control is TrackControl )
            {
                TrackControl track = e.Control as TrackControl;
            
                track.TrackControlSelected += new TrackControlSelectedEventHandler(trackControl_Selected);
                track.VolumeTrackBar.MouseUp += new MouseEventHandler(VolumeTrackBar_MouseUp);
                track.VolumeTrackBar.KeyUp += new KeyEventHandler(VolumeTrackBar_KeyUp);
                track.VolumeTrackBar.ValueChanged += new EventHandler(VolumeTrackBar_ValueChanged);
                track.ControlAdded += new ControlEventHandler(Track_OnControlAdded);
                track.MouseUp += new MouseEventHandler(Track_OnMouseUp);
				track.Enter += new EventHandler(Track_OnEnter);
				track.BorderStyle = BorderStyle.FixedSingle;
				track.BorderColor = ApplicationColours.Instance.BorderNormal;
                HScrollBar.Scroll += new ScrollEventHandler(track.On_ScrollSegments);

                EnsureVisible(track);
            }
            else if( e.Control is ChapterViewer )
            {
                ChapterViewer chapterViewer = e.Control as ChapterViewer;

                HScrollBar.Scroll += new ScrollEventHandler(chapterViewer.OnScroll);
            }
        }
        /// <summary>
        /// After a track is removed, the selected track is brought into view; GetTrackControl
        /// returns null for an index that is now out of range, and EnsureVisible then does nothing.
        /// </summary>
        private void MixingDeskControl_ControlRemoved(object sender, System.Windows.Forms.ControlEventArgs e)
        {
            if ( e.Control is TrackControl)
            {
				EnsureVisible(GetTrackControl(SelectedTrack));
			}
		}
        /// <summary>
        /// Updates the composition volume live as the slider moves; no undo record is made here,
        /// only when the mouse or key is released.
        /// </summary>
        private void VolumeTrackBar_ValueChanged(object sender, EventArgs e)
        {
            TrackBar trackBar = sender as TrackBar;
			ChangeTrackVolume(trackBar, trackBar.Value);
		}
		/// <summary>
		/// Finds the track number by matching the slider against each control in list order. An
		/// undo record is raised and the sound marked edited only if Composition reports that it
		/// added an undo action; SyncData is raised in every case, even when no track matched.
		/// </summary>
		private void VolumeTrackBar_MouseUp(object sender, MouseEventArgs e)
		{
			TrackBar trackBar = sender as TrackBar;
			
			int nTrackNumber = 0;
			foreach (TrackControl trackcontrol in GetTrackControls())
			{
				if (trackcontrol.VolumeTrackBar == trackBar)
				{
					bool bActionAdded = Composition.RecordVolumeChangeUndo(nTrackNumber);
					if (bActionAdded)
					{
						RegisterUndoRecord();
						ApplicationController.Instance.SoundController.MarkSoundAsEdited();
						ApplicationController.Instance.ChapterController.SyncData();
					}
					break;
				}
				nTrackNumber++;
			}
			if (SyncData != null)
			{
				SyncData.Invoke(this, new MixingDeskControlSyncDataEventArgs());
			}
		}
		/// <summary>
		/// Same as the mouse-up handler for keyboard changes; Tab is left out so moving focus off
		/// the slider does not try to record an undo.
		/// </summary>
		private void VolumeTrackBar_KeyUp(object sender, KeyEventArgs e)
		{
            if (e.KeyCode != Keys.Tab)
			{
				TrackBar trackBar = sender as TrackBar;
				
				int nTrackNumber = 0;
                foreach (TrackControl trackcontrol in GetTrackControls())
                {
					if (trackcontrol.VolumeTrackBar == trackBar)
					{
						bool bActionAdded = Composition.RecordVolumeChangeUndo(nTrackNumber);
						if (bActionAdded)
						{
							RegisterUndoRecord();
							ApplicationController.Instance.SoundController.MarkSoundAsEdited();
							ApplicationController.Instance.ChapterController.SyncData();
						}
						break;
					}
					nTrackNumber++;
				}
				if (SyncData != null)
				{
					SyncData.Invoke(this, new MixingDeskControlSyncDataEventArgs());
				}
			}
		}
		/// <summary>
		/// Order matters: the scroll bars are placed from the new container rectangle first, then
		/// the vertical maximum is set, and only then are the tracks laid out against those values.
		/// </summary>
		private void MixingDeskControl_SizeChanged(object sender, EventArgs e)
        {
			ResetHScrollArea();
			ResetVScrollArea();
            SetScrollLimits();
            ArrangeTracks();
        }
		/// <summary>
		/// Every vertical scroll value change lays the tracks out again, so setting Value elsewhere
		/// is enough to move them.
		/// </summary>
		private void VScrollBar_ValueChanged(object sender, EventArgs e)
        {
			ArrangeTracks(false);
		}
        /// <summary>
        /// Serves two kinds of sender: a TrackControl itself, and a waveform inside a track, whose
        /// owning track is found by searching the descendants of each track.
        /// </summary>
        private void trackControl_Selected(object sender, System.EventArgs e)
        {
            TrackControl trackControl = sender as TrackControl;
            if ( trackControl == null )
            {
                trackControl = FindParentTrack(sender as Control);
            }
            if ( trackControl != null )
            {
                SelectTrack(trackControl);
            }
        }

        /// <summary>
        /// Control.Contains matches any descendant, not only direct children; returns the first
        /// matching track or null.
        /// </summary>
        private TrackControl FindParentTrack(Control child)
        {
            foreach (TrackControl parent in GetTrackControls())
            {
                if ( parent.Contains(child))
                {
                    return parent;
                }
            }
            return null;
        }

        #endregion
        #region Event Handlers

        /// <summary>
        /// Any change to the composition data rebuilds every track control from Composition.Data.
        /// </summary>
        private void Composition_DataChanged(object sender, CompositionDataChangedEventArgs e)
        {
            UpdateTrackControls(Composition.Data);
        }

        #endregion
		#region Control Display management
		/// <summary>
		/// A font change can change the size of child controls, so the tracks are laid out again.
		/// </summary>
		private void MixingDeskControl_FontChanged(object sender, EventArgs e)
		{
			ArrangeTracks();
		}
        #endregion
		#region Public Methods
        /// <summary>
        /// Show or hide the Chapters Track
        /// </summary>
        /// <param name="chapterDataList">List of Chapter Data.<br/>Null = no chapters</param>
        public void ShowChapterTrack(List<ChapterData> chapterDataList)
        {
            // Does nothing if the chapter viewer was never created. Only the vertical scroll bar
            // is repositioned here, because the chapter strip height moves the top of the track
            // area; the tracks move on the next ArrangeTracks.
            if (ChapterTrack != null)
            {
                m_showChapterTrack = chapterDataList != null;
                ChapterTrack.Visible = m_showChapterTrack;
                ChapterTrack.ChapterDataList = chapterDataList;
                ChapterTrack.ZoomScale = ZoomScale;
                ResetVScrollArea();
            }
        }
		
		/// <summary>
		/// The currently selected track.
		/// </summary>
		/// <param name="track"></param>
		public void SetSelectedTrack(TrackControl track)
		{
			// Ignores null and tracks not in the list. The chosen track's selection range is
			// copied to every other track, so all tracks share one time range, but only the chosen
			// waveform is flagged Selected; every waveform is repainted.
			if ( track != null )
			{
				List<TrackControl> trackControlList = GetTrackControls();
				int index = trackControlList.IndexOf(track);
				if ( index >= 0 )
				{
					SelectedTrack = index;
					track.WaveformControl.Selected = true;
					track.WaveformControl.Invalidate();
					long selectionStart = 0;
					long selectionEnd = 0;
					track.GetSelection(ref selectionStart, ref selectionEnd);
					
					foreach (TrackControl control in trackControlList)
					{
						if (control != track)
						{
							control.SetSelection(selectionStart, selectionEnd);
							control.WaveformControl.Selected = false;
							control.WaveformControl.Invalidate();
						}
					}
					
					if (SelectionChanged != null)
					{
						// Allow the client to act on a change of track
						SelectionChanged.Invoke(track, new EventArgs());
					}
				}
				
			}
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Inserts a soundPalel at the specified position.
		/// </summary>
		/// <param name="pos">index</param>
		/// <param name="soundPanel">SoundPanel to be inserted</param>
		private void Insert(int pos, TrackControl soundPanel)
		{
			// The list is updated before Controls.Add because Add fires ControlAdded, whose
			// EnsureVisible looks the new control up in this list.
			SoundPanelList.Insert(pos, soundPanel);
			Controls.Add(soundPanel);
		}
		/// <summary>
		/// Delete a track from the DataComposition
		/// </summary>
		/// <param name="trackIndex">track to be deleted.</param>
		private void DeleteTrack(int trackIndex)
		{
			// Keeps at least one track: with a single track nothing is deleted. If the selected
			// track is being removed, the selection moves one track up (index 2 becomes 1, index 0
			// stays 0).
			if (SoundPanelList.Count > 1)
			{    
				// get the current track
				int nCurrentTrack = SelectedTrack;
				
				// if the current track is to be deleted then select another track
				if (trackIndex == nCurrentTrack)
				{
					if (nCurrentTrack >= 1)
					{
						SelectedTrack = nCurrentTrack - 1;
					}
					else
					{	
						SelectedTrack = 0;
					}
				}

				// delete the track
				Composition.DeleteTrack(nCurrentTrack);
			}
		}
		/// <summary>
		/// Delete current track control.
		/// </summary>
		public void DeleteCurrentTrack()
		{
			// Raises the undo record before deleting, then selects the track above the removed
			// one, or the first track when track 0 was removed, and tells listeners to sync.
			if (SoundPanelList.Count > 1)
			{    
				int nCurrentTrack = SelectedTrack;
				RegisterUndoRecord();
				DeleteTrack(nCurrentTrack);
				TrackControl trackControl = GetTrackControl(Math.Max(0, nCurrentTrack - 1));
				if ( trackControl != null )
				{
					SelectTrack(trackControl);
				}
				if ( SyncData != null )
				{
					SyncData.Invoke(this, new MixingDeskControlSyncDataEventArgs());
				}
			}
		}
		/// <returns>newly created trackcontrol</returns>
		public TrackControl AddTrack()
		{
			// A new track is made as long as TotalDuration, which includes the chapter length when
			// the chapter track is shown. The undo record is raised only if the control really
			// ended up in the list; a null track gives a null control and IndexOf returns -1.
			long totalDuration = this.TotalDuration;
			AudioTrack audioTrack = Composition.CreateNewTrack(totalDuration);
            TrackControl trackControl = AddTrack(audioTrack, totalDuration);
			int index = GetTrackControls().IndexOf(trackControl);
			if ( index >= 0 )
			{
				RegisterUndoRecord();
			}
			return trackControl;
		}

        /// <summary>
        /// Convert TrackSegment to indexes
        /// </summary>
        /// <param name="trackSegment">TrackSegment</param>
        /// <param name="track">Track index (-1=none found)</param>
        /// <param name="segment">Segment index (-1=none found)</param>
        private void GetIndexes(TrackSegment trackSegment, out int track, out int segment)
        {
            // Both outputs stay -1 when the segment is null or belongs to no track.
            track = -1;
            segment = -1;
            if ( trackSegment != null )
            {
                int i = 0;
                List<TrackControl> trackControlList = GetTrackControls();
                foreach (TrackControl trackControl in trackControlList)
                {
                    if ( trackControl.Contains(trackSegment) )
                    {
                        track = i;
                        segment = trackControl.GetSegmentIndex(trackSegment);
                        return;
                    }
                    ++i;
                }
            }
        }
        /// <param name="track">the actual track itself</param>
		public TrackControl AddTrack(AudioTrack track, long totalDuration)
		{
			// Adds at the end of the list, so the new track takes the next track number.
			int pos = 0;
			if ( GetTrackControls() != null )
			{
				pos = GetTrackControls().Count;
			}
			return InsertTrack(pos, track, totalDuration);
		}
		
		/// <summary>
		/// The control is added to the desk before its AudioTrack is set, so its event wiring is
		/// already in place. Zoom and horizontal offset are copied from the desk so the new
		/// waveform lines up with the others. A null track creates nothing and returns null.
		/// </summary>
		private TrackControl InsertTrack(int pos, AudioTrack track, long totalDuration)
		{
			int zoomScale = ZoomScale;
			
			TrackControl trackControl = null;
			
			if( track != null )
			{
				trackControl = new TrackControl();
				Insert(pos, trackControl);
				
				trackControl.AudioTrack = track;
				if ( trackControl.WaveformControl != null )
				{
					trackControl.WaveformControl.TotalDuration = totalDuration;
					trackControl.WaveformControl.ZoomScale = zoomScale;
				}
				trackControl.ScaleTrackSegments(HScrollBar.Value);
			}
			
			return trackControl;
		}
		#endregion
		#region Public Query Methods
		/// <summary>
		/// Get the TrackControl for the current Track.
		/// </summary>
		/// <returns>current TrackControl; 
		/// <br>will never be null because the MixingDeskControl will always have at least one TrackControl.</br>
		/// </returns>
		public TrackControl GetCurrent()
		{
			// Indexes the list directly, so an empty list or an out-of-range SelectedTrack throws
			// ArgumentOutOfRangeException rather than returning null.
			TrackControl currentTrack = SoundPanelList[SelectedTrack];
			return currentTrack;
		}
		/// <summary>
		/// Returns null for an index at or past the end; a negative index is not checked.
		/// </summary>
		public TrackControl GetTrackControl(int index)
		{
			// While removal opertaions are in effect the list may not be up to date.
			if (index < SoundPanelList.Count)
			{
				return SoundPanelList[index];
			}
			return null;
		}
		public List<TrackControl> GetTrackControls()
		{
			// Returns the live list, not a copy; UpdateTrackControls removes controls through it.
			return SoundPanelList;
		}
        #endregion
    	#region Public Track Manipulation Methods
		/// <summary>
		/// A paused playback always resumes, whatever the current selection. Otherwise an empty
		/// selection (end 0, or start equal to end) plays from the start point, and a real range
		/// plays only that range. The composition that started is stored as PlaybackComposition,
		/// and the progress indicator is started over the whole composition duration.
		/// </summary>
		public void Play()
		{
			if( Composition != null)
            {
				long selectionStart = 0, selectionEnd = 0;
				GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
                if ( PlaybackComposition != null )
                {
                    if ( PlaybackComposition.GetPlayState() == PlayState.Paused )
                    {
                        PlaybackComposition.PlayResume();
                        return;
                    }
                }
				if ( selectionEnd == 0 || ( selectionStart == selectionEnd) )
				{
					Composition.Play(selectionStart, ApplicationVolumes.Instance.MasterVolume);
				}
				else
				{
					Composition.Play(selectionStart, selectionEnd, ApplicationVolumes.Instance.MasterVolume);
				}
                PlaybackComposition = Composition;
                StartPlaybackIndicator(CompositionData.duration, 50.0);
			}
		}
		/// <summary>
		/// Pauses both the composition that is playing and the current one, since they can be
		/// different objects.
		/// </summary>
		public void Pause()
		{
			if (PlaybackComposition != null)
			{
				PlaybackComposition.Pause();
			}
			if (Composition != null)
			{
				Composition.Pause();
			}
		}
		/// <summary>
		/// Needs a non-empty range on the selected track, and then leaves the decision to
		/// Composition.CanDelete for that range.
		/// </summary>
		public bool CanEdit()
		{
			if (Composition != null)
			{
				long selectionStart = 0, selectionEnd = 0;
				GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
				if (selectionEnd > selectionStart )
                {
					return Composition.CanDelete(SelectedTrack, selectionStart, selectionEnd);
				}
			}
			return false;
		}
		/// <summary>
		/// Uses SelectedTrack as an index into Composition.TrackList as well, so it relies on that
		/// list having the same order as the controls. The track must have content and a non-empty
		/// selection.
		/// </summary>
		public bool CanCrop()
		{
			if (Composition != null && Composition.TrackList.Count > 0)
            {
				AudioTrack currentAudioTrack = Composition.TrackList[SelectedTrack];
                if ( currentAudioTrack != null && ( currentAudioTrack.TrackData.GetDuration() > 0 ) )
				{
					long selectionStart = 0, selectionEnd = 0;
					GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
					if ( selectionEnd > selectionStart)
					{
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// The undo record is raised before the change; afterwards the selection becomes a caret at
		/// the old start (end 0), so the next Play starts from where the cut was.
		/// </summary>
		public void DeleteSelection(bool bRepaint)
		{
			if (Composition != null)
			{	
				RegisterUndoRecord();
                long selectionStart = 0, selectionEnd = 0;
                GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
                Composition.DeleteSelection(SelectedTrack, selectionStart, selectionEnd);
                SetSelection(SelectedTrack, selectionStart, 0);
			}
		}
		/// <summary>
		/// The undo record is raised first; afterwards the selection is cleared to 0, 0.
		/// </summary>
		public void TrimSelection(bool bRepaint)
		{
			if (Composition != null)
			{
				RegisterUndoRecord();
                long selectionStart = 0, selectionEnd = 0;
                GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
                Composition.TrimSelection(SelectedTrack, selectionStart, selectionEnd);
                SetSelection(SelectedTrack, 0, 0);
			}
		}
		/// <summary>
		/// Leaves the ref values untouched for an invalid index, so callers that start them at 0
		/// get an empty selection.
		/// </summary>
		private void GetSelection(int nTrackNumber, ref long selectionStart, ref long selectionEnd)
		{
			List<TrackControl> tracks = GetTrackControls();
			if (tracks != null && nTrackNumber >= 0 && nTrackNumber < tracks.Count)
			{
				if (tracks[nTrackNumber] != null)
				{
					tracks[nTrackNumber].GetSelection(ref selectionStart, ref selectionEnd);
				}
			}
		}
		/// <param name="nTrackNumber">The position of the Track in the m_TrackList</param>
		/// <param name="selectionStart">Selection start in time</param>
		/// <param name="selectionEnd">Selection end in time</param>
		private void SetSelection(int nTrackNumber, long selectionStart, long selectionEnd)
		{
			List<TrackControl> tracks = GetTrackControls();
			if (tracks != null && nTrackNumber >= 0 && nTrackNumber < tracks.Count)
			{
				if (tracks[nTrackNumber] != null)
				{
					tracks[nTrackNumber].SetSelection(selectionStart, selectionEnd);
					if (SelectionChanged != null)
					{
						// Allow the client to act on a change of track
						SelectionChanged.Invoke(tracks[nTrackNumber], new EventArgs());
					}
				}
			}
		}
		/// <summary>
		/// Clears the composition and then the selection on every track.
		/// </summary>
		public void Clear()
		{
			if (Composition != null)
			{
				Composition.Clear();
				ClearSelection();
			}
		}
		/// <summary>
		/// Changes the volume of a non-empty range by +1, then redraws the track's volume points
		/// from the new waveform volume so the envelope matches, and marks the composition to be
		/// rebuilt.
		/// </summary>
		public void IncreaseSelectionVolume()
		{
			if (Composition != null)
			{	
				const int bVolumeIncrease = 1;
				long selectionStart = 0, selectionEnd = 0;
				GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
				if (selectionEnd>selectionStart )
                {
					RegisterUndoRecord();
					Composition.AlterSelectionVolume(SelectedTrack, selectionStart, selectionEnd, bVolumeIncrease);
					GetCurrent().SetVolumeControlPointsFromWaveformVolume();
					Composition.MarkForRebuild();
				}
			}
		}
		/// <summary>
		/// Same as IncreaseSelectionVolume with a step of -1.
		/// </summary>
		public void DecreaseSelectionVolume()
		{
			if (Composition != null)
			{
				const int bVolumeIncrease = -1;
				long selectionStart = 0, selectionEnd = 0;
				GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
				if (selectionEnd>selectionStart )
                {
					RegisterUndoRecord();
					Composition.AlterSelectionVolume(SelectedTrack, selectionStart, selectionEnd, bVolumeIncrease);
					GetCurrent().SetVolumeControlPointsFromWaveformVolume();
				}
			}
		}
		/// <summary>
		/// The undo record is raised only when the range is not empty, just before the mute is
		/// applied.
		/// </summary>
		public void MuteSelection()
		{
			if (Composition != null)
			{	
				long selectionStart = 0, selectionEnd = 0;
				GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
				if (selectionEnd > selectionStart )
                {
					RegisterUndoRecord();
					Composition.MuteSelectionVolume(SelectedTrack, selectionStart, selectionEnd);
					GetCurrent().SetVolumeControlPointsFromWaveformVolume();
				}
			}
		}
		/// <summary>
		/// Sets the master volume in Composition, redraws every waveform and tells listeners to
		/// sync.
		/// </summary>
		public void SetVolume(int masterVolume)
		{
			Composition.SetVolume(masterVolume);
			foreach (TrackControl trackcontrol in GetTrackControls())
			{
				if (trackcontrol.WaveformControl != null)
				{
					trackcontrol.WaveformControl.WaveformInvalidate(false, true);
				}
			}
			if (SyncData != null)
			{
				SyncData.Invoke(this, new MixingDeskControlSyncDataEventArgs());
			}
		}
		/// <summary>
		/// Replaces the existing CompositionData held in MixingMixerDeskj.CompositionData and assocaited data composition to reflect the new data.
		/// Existing values MixingDeskj.CompositionData are discared.
		/// </summary>
        /// <param name="data">CompositionData object containing data for populating the mixing desk</param>
		public void SetCompositionData(CompositionData data)
        {
			// Playback is stopped before the data is swapped. Setting ZoomScale writes the zoom
			// level back into the new data and runs UpdateZoom, so the scroll range matches the
			// loaded composition.
			if (Composition != null)
			{
				Composition.Stop();
	            Composition.Data = data;
	            if ( data != null )
	            {
	                ZoomScale = data.ZoomLevel;
	            }
			}
		}

        /// <summary>
        /// The longer of the composition and, when shown, the chapter track; 0 with no data. For
        /// example 90000 ms of audio and 120000 ms of chapters gives 120000.
        /// </summary>
        private long TotalDuration
        {
            get
            {
                long totalDuration = 0;
                if ( CompositionData != null )
                {
                    totalDuration = CompositionData.duration;
                }
                if ( ChapterTrack != null && m_showChapterTrack )
                {
                    totalDuration = Math.Max(totalDuration, ChapterTrack.ChaptersDuration);
                }
                return totalDuration;
            }
        }

        /// <summary>
        /// The control is hidden and layout is suspended so the rebuild is drawn once. Each
        /// TrackData reuses the control at the same position or appends a new one; controls left
        /// over afterwards are removed, and then the tracks are laid out and shown again.
        /// </summary>
        public void UpdateTrackControls(CompositionData compositionData)
        {
			Visible = false;
			// Stop the labelling flicker.
			int i = 0;
			SuspendArrangeTracks();
			
			long totalDuration = compositionData.duration;
            if ( ChapterTrack != null && m_showChapterTrack )
            {
                totalDuration = Math.Max(totalDuration, ChapterTrack.ChaptersDuration);
                // The chapter viewer is stretched to the same total length so its time scale
                // matches the tracks.
                ChapterTrack.Duration = totalDuration;
            }
            
			// Create tracks for all the TrackData in compositionData, or update existing ones.
			foreach (TrackData trackData in compositionData.TrackDataList)
			{
				TrackControl trackControl = null;
				AudioTrack track = null;
				if (i < GetTrackControls().Count)
				{
					trackControl = GetTrackControl(i);
					// An existing control gets a new AudioTrack built straight from the track data
					// rather than one taken from Composition.
					track = new AudioTrack(trackData, totalDuration);
					trackControl.WaveformControl.TotalDuration = totalDuration;
					trackControl.AudioTrack = track;
				}
				else	// track doesn't already exist
				{
					// A new control takes the composition's existing track at this index if there
					// is one, otherwise a new one made from the data.
					if (Composition.TrackExists(i))
					{
						track = Composition.ReplaceTrack(i, trackData);
					}
					else
					{
						track = Composition.CreateNewTrack(trackData);
					}
					trackControl = AddTrack(track, totalDuration);
				}
				if ( track != null )
				{
					trackControl.SetVolumeControlPointsFromWaveformVolume();
					trackControl.Visible = true;
					// Setting the slider fires ValueChanged; ChangeTrackVolume then returns early
					// because Composition already holds this volume.
					trackControl.VolumeTrackBar.Value = trackControl.AudioTrack.GetVolume();
					// i moves on only when a track was made, so i ends as the number of filled
					// controls and marks where the extra controls begin.
					i++;	//move to the next track
				}
            }
			int count = GetTrackControls().Count;
			
			// Delete any extra tracks that exist
			{
				// Find extraTracks in a list
				ArrayList extraTracks = new ArrayList();
				{
					// for all tracks after the ith track.
					for (int j = i; j < count ; j = j + 1)
					{
						TrackControl trackControl = GetTrackControl(j);
						if (trackControl != null)
						{
							extraTracks.Add(trackControl);
						}
					}
					
					// only change the current selected or first track if its selected track is going to be deleted.
					bool bSelectTrack = false;
					// Worked case: 5 controls, 3 TrackData, SelectedTrack 4 gives 2 extras,
					// firstAfterIndex 5 - 2 = 3 and 4 > 2, so after removal the control at index 2
					// is selected. A SelectedTrack of 0 is never moved.
					int firstAfterIndex = SelectedTrack;
					{
						// if tracks are going to deleted 
						int extraTrackCount = extraTracks.Count;
						if (extraTrackCount > 0)
						{
							// Normally this shouldn't be 0, ie the selected track
							if (SelectedTrack != 0 )
							{
								firstAfterIndex = GetTrackControls().Count-extraTrackCount;
								bSelectTrack = (SelectedTrack > (firstAfterIndex-1));
							}
						}
						
						// delete all the remaining track controls
						foreach (TrackControl trackControl in extraTracks)
                        {
							// if there are at least two tracks
							if ( count > 1 )
							{
								// delete its trackcontrol
								GetTrackControls().Remove(trackControl);
								if (trackControl.WaveformControl != null)
								{
									// Stops playback progress going to a waveform that is leaving
									// the desk.
									UpdatePlaybackProgress -= trackControl.WaveformControl.OnProgressUpdate;
								}
								Controls.Remove(trackControl);
								HScrollBar.Scroll -= new ScrollEventHandler(trackControl.On_ScrollSegments);
								trackControl.Dispose();
								count=count-1;
							}
						}
                        if (bSelectTrack)
						{
							// at least one of these track should now exist inde  that position
							TrackControl trackControl = GetTrackControl(Math.Max(0, firstAfterIndex - 1));
							if ( trackControl != null )
							{
								SelectTrack(trackControl);
							}
						}
					}
				}
			}
			
			// Layout is allowed again and run once for the rebuilt list.
			ResumeArrangeTracks();
			ArrangeTracks(true);
			if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
			{
                ApplicationController.Instance.EnabledToolTip.SetToolTip(HScrollBar, Sr.GetString("ScrollBarHorizontal_ToolTip"));
                ApplicationController.Instance.EnabledToolTip.SetToolTip(VScrollBar, Sr.GetString("ScrollBarVertical_ToolTip"));
			}
			Visible = true;
		}

        /// <summary>
        /// True if any track's volume slider has keyboard focus.
        /// </summary>
        public bool VolumeTrackbarFocused()
        {
            foreach (TrackControl trackControl in GetTrackControls())
            {
                if ( trackControl.VolumeTrackBar != null && trackControl.VolumeTrackBar.Focused )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True if any track has a selected volume control point.
        /// </summary>
        public bool VolumePointSelected()
        {
            foreach (TrackControl trackControl in GetTrackControls())
            {
                if ( trackControl.VolumeControl != null && trackControl.VolumeControl.HasSelectedControlPoint() )
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True if any track that has audio has a non-empty selection.
        /// </summary>
        public bool HasSelection()
        {
			foreach (TrackControl trackControl in GetTrackControls())
			{
				if ( trackControl.AudioTrack != null )
                {
                    long selectionStart = 0, selectionEnd = 0;
					trackControl.GetSelection(ref selectionStart, ref selectionEnd);
					if ( selectionEnd > selectionStart )
                    {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// True if any track control's AudioTrack reports content.
		/// </summary>
		public bool HasTrack()
		{
			foreach (TrackControl trackControl in GetTrackControls())
			{
				if ( trackControl.AudioTrack != null && trackControl.AudioTrack.HasTracks() )
                {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True if any track's waveform has keyboard focus.
		/// </summary>
		public bool HasFocusedWaveform()
		{
			foreach (TrackControl trackControl in GetTrackControls())
			{
				if ( trackControl.WaveformControl != null && trackControl.WaveformControl.Focused )
                {
					return true;
				}
			}
			return false;
		}
        /// <summary>
        /// The file is first converted to the internal file type; a null result stops the add. The
        /// new audio goes into the selected track at the current selection, and the selection then
        /// becomes a caret at the old start.
        /// </summary>
        public void AddTrackToCurrent(string filepath)
        {
			if( Composition != null)
            {
                filepath = Waveform.ConvertUnsupported(filepath, System.IntPtr.Zero, ApplicationOptions.Instance.InternalFileType);
                if ( filepath != null )
                {
                    long selectionStart = 0, selectionEnd = 0;
				    GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
				    Composition.AddTrack(filepath, SelectedTrack, selectionStart, selectionEnd);
				    SetSelection(SelectedTrack, selectionStart, 0);
                }
			}
        }
        public void ExportComposition(string filePath, bool bApplyVolumeEnvelope, FileType format)
        {
			// Hands the export straight to the inherited Export.
			Export(filePath, bApplyVolumeEnvelope, format);
		}
		/// <summary>
		/// Sends the handle to the selected track's waveform only.
		/// </summary>
		public void SetProgressBarHandle(IntPtr handle)
        {
			TrackControl trackControl = GetCurrent();
			trackControl.WaveformControl.SetProgressBarHandle(handle);
		}
		/// <summary>
		/// Prefers the composition that is playing and falls back to the current one; 0 when
		/// neither exists.
		/// </summary>
		public int GetPlaybackDurationInTenths()
        {
            int data = 0;
            var playbackComposition = PlaybackComposition ?? Composition;
            if (playbackComposition != null)
            {
                data = playbackComposition.GetPlaybackDurationInTenths();
			}
			return data;
		}
        /// <summary>
        /// Passes the edited flag to the selected track's waveform only.
        /// </summary>
        public void VolumePointsEdited(bool bEdited)
        {
			TrackControl trackControl = GetCurrent();
			trackControl.WaveformControl.VolumePointsEdited(bEdited);
		}
		public void ShowHighlights(bool bShow)
		{
			// Display highlights on Mixing Desk, for parts with duration 0
			foreach (TrackControl trackPanel in GetTrackControls())
			{
				trackPanel.WaveformControl.ShowHighlights = bShow;
			}
		}
        #endregion 
        #region Edit methods
        /// <summary>
        /// Copy is allowed under the same rule as cut and delete.
        /// </summary>
        public bool CanCopy()
        {
            return CanEdit();
        }
        /// <summary>
        /// Returns null unless the selection can be edited and starts at 0 or later. durationAfter
        /// is the selection length minus the length of the cut data: a cut from 1000 to 4000 that
        /// returns 2500 ms of data gives 500. The caller passes it back into Paste.
        /// </summary>
        public TimelineData Cut(bool bRepaint, ref long durationAfter)
        {
            durationAfter = 0;
            if (CanEdit())
            {
                long selectionStart = 0, selectionEnd = 0;
                GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
                if ( (selectionEnd > selectionStart) && (selectionStart >= 0) )
                {
                    RegisterUndoRecord();
                    TimelineData data = Composition.CutSelection(SelectedTrack, selectionStart, selectionEnd);
                    durationAfter = selectionEnd - selectionStart - data.Duration;
                    SetSelection(SelectedTrack, selectionStart, 0);
                    return data;
                }
            }
            return null;
        }
        /// <summary>
        /// Does not check CanEdit, so an empty or uneditable selection is still handed to
        /// Composition.CopySelection; durationAfter is worked out as in Cut.
        /// </summary>
        public TimelineData Copy(ref long durationAfter)
        {
            durationAfter = 0;
            if (Composition != null)
            {
                long selectionStart = 0, selectionEnd = 0;
				GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
                TimelineData data = Composition.CopySelection(SelectedTrack, selectionStart, selectionEnd);
                durationAfter = selectionEnd - selectionStart - data.Duration;
                return data;
            }
            return null;
        }
        /// <summary>
        /// The undo record is raised first; the data goes into the selected track over the current
        /// selection, which then becomes a caret at its old start.
        /// </summary>
        public void Paste(TimelineData data, long durationAfter, bool bRepaint)
        {
            if (Composition != null)
            {
                RegisterUndoRecord();
                long selectionStart = 0, selectionEnd = 0;
                GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
                Composition.PasteSelection(data, durationAfter, SelectedTrack, selectionStart, selectionEnd);
                SetSelection(SelectedTrack, selectionStart, 0);
            }
        }
        /// <summary>
        /// Pastes a whole composition with zero track and range arguments; no undo record is raised
        /// here.
        /// </summary>
        public void Paste(CompositionData data, bool bRepaint)
        {
			if (Composition != null)
			{
				Composition.PasteSelection(data, 0, 0, 0, true);
			}
		}
        /// <summary>
        /// The undo record is raised only when the inherited RecordStop reports success for the
        /// selected track and range.
        /// </summary>
        public void RecordStop(List<Highlight> highlightList)
        {
            long selectionStart = 0, selectionEnd = 0;
            GetSelection(SelectedTrack, ref selectionStart, ref selectionEnd);
			if (base.RecordStop(highlightList, SelectedTrack, selectionStart, selectionEnd))
			{
				RegisterUndoRecord();
			}
        }
        public void HideTracks()
        {
            foreach (TrackControl trackControl in GetTrackControls())
            {
                trackControl.Visible = false;
            }
        }
        public void ShowTracks()
        {
            foreach (TrackControl trackControl in GetTrackControls())
            {
                trackControl.Visible = true;
            }
        }
		/// <summary>
		/// Tooltips are switched Off while focus moves and Enabled changes, then set back to their
		/// old value. When disabling while a child has focus, focus goes to the first control of
		/// the enclosing SoundGroupBox (two parents up) so it does not stay inside a disabled
		/// control. Every track then redraws itself.
		/// </summary>
		public void RefreshTracks(bool disabled)
		{
			ApplicationOptions.ToolTipsStatus toolTipsSetting = ApplicationOptions.Instance.ToolTips;
            if (toolTipsSetting != ApplicationOptions.ToolTipsStatus.Off)
            {
                ApplicationOptions.Instance.ToolTips = ApplicationOptions.ToolTipsStatus.Off;
            }
			if ( ContainsFocus )
			{
				if ( disabled && ( Parent != null ) && (Parent.Parent != null) )
				{
					SoundGroupBox soundGroupBox = Parent.Parent as SoundGroupBox;
					if ( soundGroupBox != null )
					{
						   soundGroupBox.SelectFirstControl();
					}
				}
			}
			Enabled = !disabled;
            ApplicationOptions.Instance.ToolTips = toolTipsSetting;
			foreach (TrackControl trackControl in GetTrackControls())
            {
                trackControl.RefreshControl();
			}
		}
		/// <summary>
		/// Enables every track control; the desk's own Enabled is left as it is.
		/// </summary>
		public void EnableTracks()
		{
			foreach (TrackControl trackControl in GetTrackControls())
			{
				trackControl.Enabled = true;
			}
		}
		/// <summary>
		/// Disables every track control; the desk's own Enabled is left as it is.
		/// </summary>
		public void DisableTracks()
		{
			foreach (TrackControl trackControl in GetTrackControls())
			{
				trackControl.Enabled = false;
			}
		}
        /// <summary>
        /// Clears the selection on every track.
        /// </summary>
        public void ClearSelection()
        {
            foreach (TrackControl trackControl in GetTrackControls())
            {
                trackControl.ClearSelection();
            }
        }
        /// <summary>
        /// Runs SelectEnd on every track.
        /// </summary>
        public void SelectEnd()
        {
            foreach (TrackControl trackControl in GetTrackControls())
            {
                trackControl.SelectEnd();
            }
        }
        /// <summary>
        /// Acts on the selected track only; GetCurrent throws rather than returning null, so the
        /// null check never fails.
        /// </summary>
        public void SelectAll()
        {
            TrackControl trackControl = GetCurrent();
            if ( trackControl != null )
            {
                trackControl.SelectAll();
            }
        }
        /// <summary>
        /// Moves the cue point on the selected track, then copies that track's new selection to
        /// every other waveform. Update forces each one to paint at once so all tracks stay in step
        /// while dragging.
        /// </summary>
        public void MoveCuePoint(int movePixels, CuePoint cuePoint)
        {
            TrackControl trackControlCurrent = GetCurrent();
            if ( trackControlCurrent != null )
            {
                trackControlCurrent.MoveCuePoint(movePixels, cuePoint);
                if ( SoundPanelList.Count > 1 )
                {
                    trackControlCurrent.WaveformControl.Update();
                    long selectionStart = 0, selectionEnd = 0;
                    trackControlCurrent.GetSelection(ref selectionStart, ref selectionEnd);
                    foreach (TrackControl trackControl in GetTrackControls())
                    {
                        if ( (trackControlCurrent != trackControl) && ( trackControl.WaveformControl != null ) )
                        {
                            trackControl.WaveformControl.SetSelection(selectionStart, selectionEnd);
                            trackControl.WaveformControl.Invalidate();
                            trackControl.WaveformControl.Update();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True if any track can clear its selection.
        /// </summary>
        public bool CanClearSelection()
        {
            foreach (TrackControl trackControl in GetTrackControls())
            {
                if ( trackControl.CanClearSelection() )
                {
                    return true;
                }
            }
            return false;
        }
		#endregion 
		#region ScaleMixingDesk
		/// <summary>
		/// Stored in the composition data so it travels with it; setting it also recalculates the
		/// horizontal scroll range and redraws the tracks.
		/// </summary>
		public int ZoomScale
        {
			get {
				return CompositionData.ZoomLevel;
			}
			set {
				CompositionData.ZoomLevel = value;
				UpdateZoom();
			}
		}
		/// <summary>
		/// Does nothing to the tracks when TotalDuration is 0. For example, zoomScale 50 gives a
		/// factor of 2; with Width 800 and a 17 px scroll bar the display width is 733, the zoomed
		/// width 1466 and the extra 733. LargeChange becomes 73 and Maximum 806, and the old
		/// Value/Maximum fraction is applied to the new Maximum and capped at 733, so the view
		/// stays near the same place in time.
		/// </summary>
		private void UpdateZoom()
        {
			int zoomScale = CompositionData.ZoomLevel;
            long totalDuration = TotalDuration;
			if (totalDuration > 0)
            {
				// Calculate display width in pixels of the entire length of the
				// clip at the current zoom level.  
				double zoomFactor = 100.0 / zoomScale;
				int displayWidth = this.Width - (TitleRight + m_vScrollBar.Width);
                int zoomedWidth = (int)Math.Round(zoomFactor * displayWidth);
                // The zoomed width is capped at 32767, which also caps the scroll range.
                if (zoomedWidth > 32767)
                {
                    zoomedWidth = 32767;
                }

                double widthDifference = Math.Max((double)zoomedWidth - (double)displayWidth, 0);
                if (widthDifference > 0)
                {
                    int scrollMax = this.HScrollBar.Maximum;
                    double previousFraction = 0.0;
                    if (scrollMax > 0)
                    {
                        previousFraction = (double)this.HScrollBar.Value/(double)scrollMax;
                    }
                    int largeChange = Math.Max(1, (int)Math.Round(displayWidth / 10.0));
                    int newMaximum = (int)Math.Round(widthDifference) + largeChange;
                    this.HScrollBar.Maximum = newMaximum;
                    this.HScrollBar.LargeChange = largeChange;
                    this.HScrollBar.Value = (int)Math.Round(Math.Min(widthDifference,previousFraction * newMaximum));
                    this.HScrollBar.Enabled = true;
                }
				else
                {
					this.HScrollBar.Enabled = false;
					this.HScrollBar.Value = 0;
					this.HScrollBar.Maximum = 0;
					this.HScrollBar.LargeChange = 10;
				}
				// Each waveform gets the new zoom, is realigned to the current scroll offset and
				// fully redrawn; the chapter display is then rebuilt at the same offset.
				List<TrackControl> tracks = GetTrackControls();
				if (tracks != null)
                {
					foreach (TrackControl track in tracks)
                    {
						if (track.WaveformControl != null)
						{
							track.WaveformControl.ZoomScale = zoomScale;
                            track.ScaleTrackSegments(this.HScrollBar.Value);
							track.WaveformControl.WaveformInvalidate(true, true);
						}
					}
                    // now do the chapter track
                    ChapterTrack.ZoomScale = zoomScale;
                    ChapterTrack.CreateChapterDisplay(HScrollBar.Value);
				}
				else
                {
					return;
				}
			}
			else
            {
				this.HScrollBar.Enabled = false;
			}
		}
		#endregion
        #region Private Methods Mixingdesk tracks display

		/// <summary>
		/// Scroll so that the track is visible on screen.
		/// </summary>
		/// <param name="trackControl"></param>
		private void ScrollToTrack(TrackControl trackControl)
        {
			// Scrolls only when the track is partly outside the track area. For example, a 450 px
			// area gives 151 px per track and a ratio of min(3, 450/151) = 2.98; track index 4
			// then gives (5 - 2.98) * 12 = 24, which scrolls two tracks up.
			if (trackControl != null)
			{
				Rectangle displayArea = GetTracksContainerRect();
				int index = GetTrackControls().IndexOf(trackControl);
				double areaHeight = Math.Max(1, displayArea.Height);
				double minHeight = Math.Max((int)Math.Round(areaHeight / NumberOfVisibleTracks), MinTrackHeight) + 1;
				double ratio = Math.Min(NumberOfVisibleTracks, areaHeight / minHeight);
				if (trackControl.Top < displayArea.Top || trackControl.Bottom > displayArea.Bottom)
				{
					int scrollToValue = Math.Max(0, (int)((index + 1 - ratio) * ScrollSegmentsPerTrack));
					this.VScrollBar.Value = Math.Min(VScrollBar.Maximum, scrollToValue);
				}
			}
		}
		/// <summary>
		/// Scrolls only forward: a track already above the current view is not moved to. Setting
		/// Value fires ValueChanged, which already lays the tracks out, so the direct ArrangeTracks
		/// call is skipped in that case. The maximum is recalculated the same way as in
		/// SetScrollLimits.
		/// </summary>
		private void EnsureVisible(TrackControl trackControl)
		{
			if (trackControl != null)
			{
				int index = SoundPanelList.IndexOf(trackControl);
				bool ensureVisible = true;
				if (index >= 0) {
                    int numberOfTracks = SoundPanelList.Count;
					Rectangle tracksContainerRect = GetTracksContainerRect();
                    int availableHeight = Math.Max(1, tracksContainerRect.Height);
                    int trackHeight = Math.Max((int)Math.Round(availableHeight / (double)NumberOfVisibleTracks), MinTrackHeight) + 1;
                    int totalHeight = trackHeight * numberOfTracks;
                    if (availableHeight < totalHeight)
                    {
                        double ratio = Math.Min(NumberOfVisibleTracks, (double)availableHeight / (double)trackHeight);
						int scrollToValue = Math.Max(0, (int)((index + 1 - ratio) * ScrollSegmentsPerTrack));
						int maximumValue = (int)((numberOfTracks - ratio) * ScrollSegmentsPerTrack);
						VScrollBar.Maximum = Math.Max(1, maximumValue);
						if (VScrollBar.Value < scrollToValue)
                        {
							VScrollBar.Enabled = true;
							VScrollBar.LargeChange = 1;
							VScrollBar.SmallChange = 1;
							VScrollBar.Value = Math.Min(VScrollBar.Maximum, scrollToValue);
							ensureVisible = false;
						}
					}
				}
				if (ensureVisible)
                {
					ArrangeTracks();
				}
			}
		}
		
		/// <summary>
		/// With 5 tracks and a ratio of 2.98, Maximum becomes (5 - 2.98) * 12 = 24. When all tracks
		/// fit, Maximum is left as it was.
		/// </summary>
		private void SetScrollLimits()
        {
			int count = SoundPanelList.Count;
			int availableHeight = Math.Max(1, GetTracksContainerRect().Height);
            int trackHeight = Math.Max((int)Math.Round(availableHeight / (double)NumberOfVisibleTracks), MinTrackHeight) + 1;
            int totalHeight = trackHeight * count;
            if (availableHeight < totalHeight)
            {
                double ratio = Math.Min(NumberOfVisibleTracks, (double)availableHeight / (double)trackHeight);
				int maximumValue = (int)((count - ratio) * ScrollSegmentsPerTrack);
				VScrollBar.Maximum = Math.Max(1, maximumValue);
			}
		}
		#endregion
		#region Private Methods Position Tracks
		private void ArrangeTracks()
        {
			ArrangeTracks(false);
		}

        /// <summary>
        /// Returns an empty rectangle at 0,0 when the chapter track is hidden, so the tracks start
        /// at the top. When shown it is a fifth of the height above the horizontal scroll bar: 518
        /// - 18 = 500 gives 100 px.
        /// </summary>
        private Rectangle GetChapterTackContainerRect()
        {   // the Chapter Track appears at the top of the display
            Rectangle rectangle = new Rectangle(0,0,0,0); // initialised to 0 by default
            int chapterTrackHeight = 0;
            int displayHeight = this.Height - HScrollBar.Height;
            int displayWidth = this.Width - VScrollBar.Width;
            // if Chapter Track enabled...
            if (m_chapterTrack != null && m_showChapterTrack)
            {
                chapterTrackHeight = displayHeight/ChapterTrackSizeFactor;
            }
			
            // if Chapter Track enabled...
            if (m_chapterTrack != null && m_showChapterTrack)
            {   // set the rectangle size; left top right bottom
                rectangle.Size = new Size(displayWidth, chapterTrackHeight);
            }
            return rectangle;
        }
		
        /// <summary>
        /// Position children controls that do not scroll; to the right of track panel are aligned on the DisplayArea.Top
        /// </summary>
		private void ResetHScrollArea()
        {
			Rectangle area = GetTracksContainerRect();
			this.HScrollBar.Location = new Point(TitleRight, area.Bottom);
			this.HScrollBar.Size = new Size(area.Width-TitleRight, this.HScrollBar.Height);
			m_trackPanel.Location = new Point(1, area.Bottom);
			m_trackPanel.Size = new Size(TitleRight-m_trackPanel.Left, this.HScrollBar.Height);
		}
		
		/// <summary>
		/// Placed at the right edge and only as tall as the track area, so it starts below the
		/// chapter strip.
		/// </summary>
		private void ResetVScrollArea()
        {  // all three that scroll; to the left of scroll bar are aligned on the DisplayArea.Left
			Rectangle area = GetTracksContainerRect();
			this.VScrollBar.Location = new Point(this.Width - this.VScrollBar.Width, area.Top);
			this.VScrollBar.Size = new Size(this.VScrollBar.Width, area.Height);
		}
        /// <summary>
        /// Container holds the Hscroll bar, Vertical Scroll Bar, Title Panel and Track Container,<br/>
        /// </summary>
		private Rectangle GetTracksContainerRect()
        {
			Rectangle tracksContainerRect = new Rectangle();
			Rectangle chapterTackContainerRect = GetChapterTackContainerRect();
            int displayWidth = this.Width - VScrollBar.Width;
			
            tracksContainerRect.X = 0;
            tracksContainerRect.Y = chapterTackContainerRect.Bottom;
            tracksContainerRect.Width = displayWidth;
            tracksContainerRect.Height = this.Height - this.HScrollBar.Height - chapterTackContainerRect.Bottom;
			return tracksContainerRect;
		}
		
		/// <summary>
		/// Tracks share the height evenly unless that would make them smaller than a third of the
		/// area (at least 100 px); then they take that size and vertical scrolling is turned on.
		/// For a 400 px area, 2 tracks get 201 px each with no scrolling, and 5 tracks get 134 px
		/// each with scrolling.
		/// </summary>
		private void ArrangeTracks(bool recalculateWidths)
        {
			if (SuspendArrange == false)
			{
				int trackCount = SoundPanelList.Count;
				if (trackCount > 0)
                {
					Rectangle containerBounds = GetTracksContainerRect();
					int totalHeight = containerBounds.Height;
                    int trackHeight = (int)Math.Round((double)totalHeight / trackCount) + 1;
					int height = (int)Math.Round(totalHeight/3.0) + 1; // 3 is the initial number of tracks to be displayed
					if (height < MinTrackHeight)
					{
						height = MinTrackHeight;
					}
					
                    if (trackHeight < height)
                    {
                        trackHeight = height;
						VScrollBar.Enabled = true;
					}
				    else
					{
						VScrollBar.Enabled = false;
						VScrollBar.Value = 0;
					}
					
					// Each 12 units of scroll value move the tracks up one track height; the value
					// is multiplied before it is divided so whole-pixel rounding happens once.
					int top = containerBounds.Top - (this.VScrollBar.Value * height/ScrollSegmentsPerTrack);
					
                    // if enabled
					if (m_chapterTrack != null && m_showChapterTrack)
					{   // Chapter panel is positioned in middle top of scroller bound
						Rectangle chapterTrackBounds = GetChapterTackContainerRect();
						m_chapterTrack.Size = new Size(chapterTrackBounds.Width, chapterTrackBounds.Height); 
						m_chapterTrack.Location = new Point(chapterTrackBounds.Left, chapterTrackBounds.Top); 
                        ChapterTrack.CreateChapterDisplay(HScrollBar.Value);
					}
					
					int trackCounter = 1;
					foreach(TrackControl trackControl in SoundPanelList)
                    {
						if (trackControl.WaveformControl != null)
                        {
							// Removing the handler first means a track never gets it twice; only
							// tracks that are at least partly inside the desk get playback
							// progress updates.
							UpdatePlaybackProgress -= trackControl.WaveformControl.OnProgressUpdate;
							if ((top+trackHeight>0) && (top<(Height)))
							{
								UpdatePlaybackProgress += trackControl.WaveformControl.OnProgressUpdate;
							}
						}

                        // Names follow list position, so they are renumbered after any insert or
                        // delete.
                        trackControl.DisplayName = "Track "+trackCounter;
						trackControl.Size = new Size(containerBounds.Width, trackHeight);
						trackControl.Location = new Point(containerBounds.Left, top);
						trackControl.ScaleTrackSegments(HScrollBar.Value);
                        // Next track
						top = top + trackHeight - 1;
						trackCounter++;
					}
                    
				}
			}
        }
        #endregion
		#region Private Methods Control State management
		private void SuspendArrangeTracks()
		{
			SuspendArrange = true; // Stops other MixingDeskControl methods resizing the controls.
		}
		private void ResumeArrangeTracks()
		{
			SuspendArrange = false;
		}
		#endregion
		#region Private Methods Command Interface to Docked Controls
		private void SelectTrack(TrackControl trackControl)
		{
			SetSelectedTrack(trackControl);
		}
		/// <summary>
		/// Finds the track by its slider in list order. When Composition already holds the value
		/// nothing is set or redrawn, which keeps slider updates made from composition data from
		/// causing redundant work.
		/// </summary>
		private void ChangeTrackVolume(TrackBar trackBar, int volume)
		{
			if (trackBar != null && Composition != null && GetTrackControls() != null)
			{
				int trackCount = 0;
				foreach (TrackControl trackcontrol in GetTrackControls())
				{
					if (trackcontrol.VolumeTrackBar == trackBar)
					{
						int compTrackVolume = Composition.GetTrackVolume(trackCount);
						if (compTrackVolume == volume)
						{
							break;
						}
						Composition.SetTrackVolume(trackCount, volume);
						trackcontrol.WaveformControl.WaveformInvalidate(false, true);
						break;
					}
					trackCount++;
				}
			}
		}
		#endregion
		#region Implimentation of IDisposable
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// DeleteTempFiles is inherited and runs on both the disposing and the finalizer path,
			// before the base class cleans up.
			if( disposing && components != null )
				components.Dispose();
			
			DeleteTempFiles();
			
			base.Dispose(disposing);
		}
		#endregion
        #region Windows.Forms.Designer Code
		/// <summary> 
		/// Required method for Designer.
		/// </summary>
		private void InitializeComponent() {
			this.m_vScrollBar = new System.Windows.Forms.VScrollBar();
			this.m_hScrollBar = new System.Windows.Forms.HScrollBar();
			this.m_trackPanel = new Evdador.Forms.UserControl();
			
            this.SuspendLayout();
			
			this.m_vScrollBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_vScrollBar.LargeChange = 1;
			this.m_vScrollBar.Location = new System.Drawing.Point(133, 0);
			this.m_vScrollBar.Name = "m_vScrollBar";
			this.m_vScrollBar.Size = new System.Drawing.Size(17, 153);
			this.m_vScrollBar.TabIndex = 1;
			this.m_vScrollBar.TabStop = true;
			this.m_vScrollBar.ValueChanged += new System.EventHandler(this.VScrollBar_ValueChanged);
            
			this.m_hScrollBar.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.m_hScrollBar.Location = new System.Drawing.Point(0, 135);
			this.m_hScrollBar.Name = "m_hScrollBar";
			this.m_hScrollBar.Size = new System.Drawing.Size(133, 18);
			this.m_hScrollBar.TabIndex = 2;
			this.m_hScrollBar.TabStop = true;

			this.m_trackPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.m_trackPanel.Location = new System.Drawing.Point(0, 43);
			this.m_trackPanel.Name = "m_trackPanel";
			this.m_trackPanel.Size = new System.Drawing.Size(133, 89);
			this.m_trackPanel.TabIndex = 0;
			this.m_trackPanel.TabStop = false;
            
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.m_trackPanel);
			this.Controls.Add(this.m_hScrollBar);
			this.Controls.Add(this.m_vScrollBar);
			this.Name = "MixingDeskControl";
			this.Size = new System.Drawing.Size(150, 153);
			this.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.MixingDeskControl_ControlAdded);
			this.FontChanged += new System.EventHandler(this.MixingDeskControl_FontChanged);
			this.SizeChanged += new System.EventHandler(this.MixingDeskControl_SizeChanged);
			this.ControlRemoved += new System.Windows.Forms.ControlEventHandler(this.MixingDeskControl_ControlRemoved);
			this.ResumeLayout(false);

		}
        #endregion

        /// <summary>
        /// Carries no data; raising it only tells listeners that the mixing desk has changed.
        /// </summary>
        public class MixingDeskControlSyncDataEventArgs : EventArgs
        {
            public MixingDeskControlSyncDataEventArgs()
            {
            }
        }
    }    
}
