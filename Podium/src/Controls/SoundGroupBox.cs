/*
 * Hosts the sound panel: a group box that wraps one MixingDeskControl of tracks, a toolbar of
 * transport and edit buttons, a master volume slider, a countdown and a floating pause/stop
 * window. Button clicks and shortcut keys go to private action methods such as Play, Stop, Record,
 * Delete, Crop, Import and Export. Each checks its button's Enabled flag, acts through the mixing
 * desk or the application's sound controller, then marks the sound edited, resyncs chapters and
 * refreshes the UI. Recording runs Record, then StartCountdown, then Countdown_Finished, which
 * starts capture; Stop ends it. Master volume and zoom keep their own undo and redo stacks here,
 * while track edits are recorded by the desk and routed to the shared undo manager.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Threading;
using Evdador.Forms;
using Evdador.DirectShow;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;
using Evdador.Podium.Forms.ProgressBar;
using ProgressBar = Evdador.Podium.Forms.ProgressBar.ProgressBar;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Implements IUndoRedo so the application's undo manager can ask this panel to undo or redo
    /// master volume and zoom changes. Those changes live in m_undoStack and m_redoStack as small
    /// records. Controller events flow the other way: they push composition data into the desk and
    /// switch buttons between enabled and disabled texts.
    /// </summary>
    internal class SoundGroupBox : GroupBox, IUndoRedo
    {
        #region Delegates
        
        /// <summary>
        /// These delegates are passed to Control.Invoke so that work raised on another thread
        /// (exports, imports, sound creation, selection changes) runs on the thread that owns this
        /// control.
        /// </summary>
        private delegate void SetProgressHandleDelegate();
        private delegate void CreateNewTimelineDelegate(SoundCreatedEventArgs e);
        private delegate void RefreshUIDelegate();
        private delegate void MessageBoxShowDelegate(string message);
        #endregion

        #region Undo records

        /// <summary>
        /// Stores a master volume to restore. Perform swaps the stored value with the current
        /// slider value and returns a record holding the value it replaced, so the same type serves
        /// on both the undo and the redo stack.
        /// </summary>
        private class VolumeUndoRecord : IUndoRecord
		{
			#region Private fields
			
			private int m_volume;

			#endregion

			#region Properties

			public int Volume
			{
				set { this.m_volume = value; }
				get { return this.m_volume; }
			}

			#endregion

			#region IUndleRecord Members

			/// <summary>
			/// Example of the swap: the slider reads 40 and this record holds 80. After Perform the
			/// slider reads 80 and the returned record holds 40, ready for the opposite stack. Undo
			/// and Redo push that returned record; they never reuse this one.
			/// </summary>
			public IUndoRecord Perform(IUndoRedo control)
			{
				SoundGroupBox soundGroupBox = (SoundGroupBox)control;
				VolumeUndoRecord record = new VolumeUndoRecord();

				if(soundGroupBox.volumeTrackBar != null)
				{
					record.m_volume = soundGroupBox.volumeTrackBar.Value;
					// Setting Value raises ValueChanged, which passes the restored volume to the
					// mixing desk through volumeTrackBar_ValueChanged, so the mix follows the undo
					// as well as the slider.
					soundGroupBox.volumeTrackBar.Value = this.m_volume;
                    // LastVolume must follow the slider here, or the next MouseUp or KeyUp on the
                    // slider would see a difference and push an undo record for a change the user
                    // did not make.
                    soundGroupBox.LastVolume = soundGroupBox.volumeTrackBar.Value;
				}
			
				return record;
			}

			#endregion
		}

        /// <summary>
        /// Same swap scheme as VolumeUndoRecord, applied to the mixing desk's ZoomScale instead of
        /// the slider value.
        /// </summary>
        public class ZoomUndoRecord : IUndoRecord
        {
            #region Private fields

            private int m_zoomLevel;

            #endregion

            #region Properties

            public int ZoomLevel
            {
                set { this.m_zoomLevel = value; }
                get { return this.m_zoomLevel; }
            }

            #endregion

            #region IUndleRecord Members

            public IUndoRecord Perform(IUndoRedo control)
            {
                SoundGroupBox soundGroupBox = (SoundGroupBox) control;
                ZoomUndoRecord record = new ZoomUndoRecord();

                if (soundGroupBox.volumeTrackBar != null)
                {
                    // The current scale is captured before it is overwritten, so the returned
                    // record undoes exactly this Perform. Example: scale 95, record holds 100;
                    // afterwards the scale is 100 and the returned record holds 95.
                    record.m_zoomLevel = soundGroupBox.SoundContainer.ZoomScale;
                    soundGroupBox.SoundContainer.ZoomScale = this.m_zoomLevel;
                    // Keeps LastZoomLevel in step, so ZoomLevelChangeValueUndo does not treat the
                    // restored scale as a fresh change on the next zoom click.
                    soundGroupBox.LastZoomLevel = soundGroupBox.SoundContainer.ZoomScale;
                }

                return record;
            }

            #endregion
        }
		
		#endregion

        #region Public properties

        /// <summary>
        /// Master volume at the moment of the last undo record. volumeTrackBarChangeValueUndo
        /// compares the slider with it to decide whether a drag or key press actually moved the
        /// volume.
        /// </summary>
        public int LastVolume { get; set; }

        /// <summary>
        /// Zoom scale at the last undo point, compared by ZoomLevelChangeValueUndo after each zoom
        /// button click.
        /// </summary>
        public int LastZoomLevel { get; set; }

        #endregion

        #region Private properties

        /// <summary>
        /// The mixing desk that owns the tracks. Playback, recording, selection editing, zoom and
        /// volume all go through it, and it is created inside InitializeComponent.
        /// </summary>
        private MixingDeskControl SoundContainer
        {
            get { return this.m_soundContainer; }
            set { this.m_soundContainer = value; }
        }

        /// <summary>
        /// Always false. As a result CanEncodeMp3 checks the installed compressor list rather than
        /// the alternative encoder, and Countdown_Finished sets AudioCapture.UseLameForMP3 to false
        /// before MP3 recording.
        /// </summary>
        private static bool UsingLameAudioEncoder
        {
            get { return false; }
        }

        #endregion

        #region Private members

        private MixingDeskControl m_soundContainer = null;
        /// <summary>
        /// Compressor names used by CanEncodeMp3. MpegLayer3AudioEncoderName must equal an entry
        /// from Library.GetAudioCompressorNames exactly, and Mp3CompressorName is the name passed
        /// to the output format check.
        /// </summary>
        private const string LameAudioEncoderName = "LAME Audio Encoder";
        private const string MpegLayer3AudioEncoderName = "MPEG Layer-3";
        private const string Mp3CompressorName = "MPEG Layer-3";

        /// <summary>
        /// Hold only volume and zoom records. volumeTrackBarChangeValueUndo,
        /// ZoomLevelChangeValueUndo and Redo push onto the undo stack; Undo pushes onto the redo
        /// stack. CleanUndoStack and CleanRedoStack empty them.
        /// </summary>
        private Stack<IUndoRecord> m_undoStack = new Stack<IUndoRecord>();
        private Stack<IUndoRecord> m_redoStack = new Stack<IUndoRecord>();
        /// <summary>
        /// Set when a left drag over the panel hits a track's waveform, just before the loop
        /// breaks. The loop clears it on every pass that does not break, so a value left true is
        /// seen by the next move event.
        /// </summary>
        private bool m_insideWaveform = false;

        /// <summary>
        /// True between the countdown's Started event and its Finished or Aborted event.
        /// RefreshUserInterface reads it so the stop button stays usable while the countdown runs
        /// and nothing is yet recording.
        /// </summary>
        private bool m_countingDown = false;

        /// <summary>
        /// Provides for the event handler of the redo performer.
        /// </summary>
		private event EventHandler performRedo;

		/// <summary>
		/// Provides for the event handler of the undo performer.
		/// </summary>
		private event EventHandler performUndo;
		
		/// <summary>
		/// Provides the event handler for the PreRedoRecordCreated event.
		/// </summary>
		private event PreUndoRedoRecordCreatedEventHandler preRedoRecordCreated;
		
		/// <summary>
		/// Provides the event handler for the PreUndoRecord event.
		/// </summary>
		private event PreUndoRedoRecordCreatedEventHandler preUndoRecordCreated;
		
		/// <summary>
		/// Provides the event handler for the redo record created event.
		/// </summary>
		private event UndoRedoRecordCreatedEventHandler redoRecordCreated;
		
		/// <summary>
		/// Provides the event handler for the undo record crated event.
		/// </summary>
		private event UndoRedoRecordCreatedEventHandler undoRecordCreated;

		#endregion

		#region Constructor and destructor

		/// <summary>
		/// Builds the controls, creates the first track and wires the desk, this panel and the
		/// application controllers together. InitializeComponent must run first because the desk
		/// and every button are created there. LastVolume and LastZoomLevel are read at the end so
		/// the first undo comparisons start from the values in place after all wiring is done.
		/// </summary>
		public SoundGroupBox()
		{
			InitializeComponent();

            titleToolStrip.Title = Sr.GetString("SoundToolbarTitle");

            addTrackButton.AccessibleName           = Sr.GetString("SoundGroup_AddTrackAccessibleName");
            playButton.AccessibleName               = Sr.GetString("SoundGroup_PlayAccessibleName");
            stopButton.AccessibleName               = Sr.GetString("SoundGroup_StopAccessibleName");
            deleteButton.AccessibleName             = Sr.GetString("SoundGroup_DeleteAccessibleName");
            recordButton.AccessibleName             = Sr.GetString("SoundGroup_RecordAccessibleName");
            deleteTrackButton.AccessibleName        = Sr.GetString("SoundGroup_DeleteTrackAccessibleName");
            clearSelectionButton.AccessibleName     = Sr.GetString("SoundGroup_ClearSelectionAccessibleName");
            cropButton.AccessibleName               = Sr.GetString("SoundGroup_CropAccessibleName");
            importButton.AccessibleName             = Sr.GetString("SoundGroup_ImportAccessibleName");
            exportButton.AccessibleName             = Sr.GetString("SoundGroup_ExportAccessibleName");
            zoomInButton.AccessibleName             = Sr.GetString("SoundGroup_ZoomInAccessibleName");
            zoomOutButton.AccessibleName            = Sr.GetString("SoundGroup_ZoomOutAccessibleName");
            
            // The title is set before this line because the minimise button's accessible name is
            // built from it.
            minimiseButton.AccessibleName           = Sr.GetString("MinimiseGroup_AccessibleName", titleToolStrip.Title);
			
			// The panel starts with one selected track. With a single track, RefreshUserInterface
			// gives the delete track button its disabled text, since it checks for a count of one
			// or less.
			TrackControl firstTrack = this.SoundContainer.AddTrack();
			this.SoundContainer.SetSelectedTrack(firstTrack);

            // Sync the data for the mixer each time something happens within
            this.SoundContainer.SyncData += new MixingDeskControl.MixingDeskControlSyncDataEventHandler(mixingDesk_OnSyncData);

            // Every visible surface forwards drag events to the application controller, so a file
            // can be dropped anywhere on the panel and not only on a waveform.
            this.AllowDrop = true;
            this.titleToolStrip.AllowDrop = true;

            // Only the tracks that exist at this point get AllowDrop here. CreateDefaultSoundPanel
            // is the method that wires a track's own waveform and volume controls.
            foreach (TrackControl item in SoundContainer.GetTrackControls())
            {
                item.AllowDrop = true;
            }
            volumeTrackBar.AllowDrop = true;

            this.DragEnter += new DragEventHandler(Control_DragEnter);
            this.DragDrop += new DragEventHandler(Control_DragDrop);
            this.DragLeave += new EventHandler(Control_DragLeave);

            this.titleToolStrip.DragEnter += new DragEventHandler(Control_DragEnter);
            this.titleToolStrip.DragDrop += new DragEventHandler(Control_DragDrop);
            this.titleToolStrip.DragLeave += new EventHandler(Control_DragLeave);

            volumeTrackBar.DragEnter += new DragEventHandler(Control_DragEnter);
            volumeTrackBar.DragDrop += new DragEventHandler(Control_DragDrop);
            volumeTrackBar.DragLeave += new EventHandler(Control_DragLeave);
            
            // The desk creates its own undo records for track edits, and these lines send them
            // straight to the shared undo manager. CreateUndoRecords is switched on only after the
            // handlers are attached, since InitializeComponent leaves it false.
            this.SoundContainer.PreUndoRecordCreated +=
                new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.SoundContainer.PreRedoRecordCreated +=
                new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.SoundContainer.UndoRecordCreated +=
                new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.SoundContainer.RedoRecordCreated +=
                new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.SoundContainer.PerformUndo +=
                new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
            this.SoundContainer.PerformRedo +=
                new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);
            this.SoundContainer.CreateUndoRecords = true;
            
			this.SoundContainer.DragEnter += new DragEventHandler(Control_DragEnter);
			this.SoundContainer.DragDrop += new DragEventHandler(Control_DragDrop);
			this.SoundContainer.DragLeave += new EventHandler(Control_DragLeave);
			this.SoundContainer.KeyDown += new KeyEventHandler(waveform_KeyDown);
			this.SoundContainer.SelectionChanged += new MixingDeskControl.MixingDeskSelectionChangedEventHandler(soundContainer_SelectionChanged);
            this.SoundContainer.UndoRedoCompleteEvent += new UndoRedoCompletedHandler(waveform_UndoRedoCompleteEvent);
            
            // The private events get the undo manager's handlers only when nothing is attached
            // yet. Volume and zoom records from this panel then reach the same manager as the
            // desk's records, through OnPreUndoRecordCreated and the related raisers below.
            if (this.preUndoRecordCreated == null)		// RECORD EVENTS
                this.preUndoRecordCreated = new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);

            if (this.preRedoRecordCreated == null)
                this.preRedoRecordCreated = new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);

            if (this.undoRecordCreated == null)
                this.undoRecordCreated = new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);

            if (this.redoRecordCreated == null)
                this.redoRecordCreated = new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            
            if (this.performUndo == null)
				this.performUndo = new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
			
			if (this.performRedo == null)
				this.performRedo = new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

            // Master volume undo records are taken when the mouse button or key is released, not
            // on every ValueChanged, so one drag of the slider produces a single record.
            this.volumeTrackBar.MouseUp += new MouseEventHandler(volumeTrackBar_MouseUp);
            this.volumeTrackBar.KeyUp += new KeyEventHandler(volumeTrackBar_KeyUp);

            // Controller events are the reverse channel into this panel. Several of them may
            // arrive on a worker thread, which is why their handlers below marshal with Invoke
            // before touching controls.
            ApplicationController.Instance.SoundController.RefreshUserInterface +=
                new EventHandler(SoundController_RefreshUserInterface);
            ApplicationController.Instance.SoundController.SynchroniseData +=
                new EventHandler(SoundController_SynchroniseData);
            ApplicationController.Instance.SoundController.SynchroniseUserInterface +=
                new EventHandler(SoundController_SynchroniseUserInterface);
            ApplicationController.Instance.SoundController.SoundCreated +=
                new SoundCreatedEventHandler(SoundController_SoundCreated);
            ApplicationController.Instance.SoundController.SoundCreatedThread +=
                new SoundCreatedEventHandler(SoundController_ThreadSoundCreated);

            ApplicationController.Instance.SoundController.ProgressMessageEvent +=
                new ProgressMessageEventHandler(SetProgressBarMessage);

            ApplicationController.Instance.SoundController.DisableUserInterface +=
                new DisableUserInterfaceEventHandler(SoundController_DisableUserInterface);
            ApplicationController.Instance.SoundController.EnableUserInterface +=
                new EnableUserInterfaceEventHandler(SoundController_EnableUserInterface);

            ApplicationController.Instance.SoundController.ExportError += new SoundController.ExportErrorEventHandler(SoundController_ExportError);
            // The controller works on this desk from the start, before any chapter sync.
            ApplicationController.Instance.SoundController.MixingDesk = this.SoundContainer;

            // Runs after the controls exist, giving each toolbar button its enabled image.
            InitialiseToolStripButtons();

            ApplicationController.Instance.CultureChanged += new EventHandler(ApplicationController_CultureChanged);
            ApplicationController.Instance.NewCompleted += new EventHandler(ApplicationController_NewOrOpenCompleted);
            ApplicationController.Instance.OpenCompleted += new EventHandler(ApplicationController_NewOrOpenCompleted);

            // A change to the application volumes only flags the desk for rebuilding; see
            // OnApplicationVolumesChanged.
            ApplicationVolumes.Instance.VolumeChanged += new EventHandler(OnApplicationVolumesChanged);

            // if we don't set these variables the undo/redo will be off
            this.LastVolume = this.volumeTrackBar.Value;
            this.LastZoomLevel = this.SoundContainer.ZoomScale;

            // Shows the tooltip when the minimise button receives focus, for example from the
            // keyboard.
            minimiseButton.Enter += new EventHandler(minimiseButton_Enter);

        }

        /// <summary>
        /// Forces the enabled or the disabled tooltip for the focused button, depending on its
        /// state. A sender that is not a TextButton is ignored.
        /// </summary>
        private void minimiseButton_Enter(object sender, EventArgs e)
        {
            TextButton control = sender as TextButton;
            if (control != null)
            {
                if (control.Enabled)
                    ApplicationController.Instance.EnabledToolTip.ForceShow(control);
                else if (control.Enabled == false)
                    ApplicationController.Instance.DisabledToolTip.ForceShow(control);
            }
        }

        /// <summary>
        /// Wires one track's waveform and volume controls to this panel's drag, key and mouse
        /// handlers and hides both child controls. Volume point undo records from the track go
        /// straight to the application undo manager, not to this panel's stacks.
        /// </summary>
        private void CreateDefaultSoundPanel(TrackControl soundPanelControl)
		{
			soundPanelControl.WaveformControl.DragEnter += new DragEventHandler(Control_DragEnter);
			soundPanelControl.WaveformControl.DragDrop += new DragEventHandler(Control_DragDrop);
			soundPanelControl.WaveformControl.DragLeave += new EventHandler(Control_DragLeave);
			soundPanelControl.WaveformControl.Visible = false;
			soundPanelControl.WaveformControl.KeyDown += new KeyEventHandler(waveform_KeyDown);

            soundPanelControl.VolumeControl.PreUndoRecordCreated +=
                new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            soundPanelControl.VolumeControl.PreRedoRecordCreated +=
                new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            soundPanelControl.VolumeControl.UndoRecordCreated +=
                new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            soundPanelControl.VolumeControl.RedoRecordCreated +=
                new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            soundPanelControl.VolumeControl.PerformUndo +=
                new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
            soundPanelControl.VolumeControl.PerformRedo +=
                new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

			soundPanelControl.VolumeControl.Visible = false;
			
			soundPanelControl.VolumeControl.DragEnter += new DragEventHandler(Control_DragEnter);
			soundPanelControl.VolumeControl.DragDrop += new DragEventHandler(Control_DragDrop);
			soundPanelControl.VolumeControl.DragLeave += new EventHandler(Control_DragLeave);

			soundPanelControl.DragEnter += new DragEventHandler(Control_DragEnter);
			soundPanelControl.DragDrop += new DragEventHandler(Control_DragDrop);
			soundPanelControl.DragLeave += new EventHandler(Control_DragLeave);
			soundPanelControl.MouseMove += new MouseEventHandler(soundPanel_MouseMove);
			soundPanelControl.MouseDown += new MouseEventHandler(soundPanel_MouseDown);
			soundPanelControl.MouseUp += new MouseEventHandler(soundPanel_MouseUp);
		}

        /// <summary>
        /// After a project is created or opened, the undo baselines are reset to the loaded values,
        /// so the first slider or zoom change is compared with them rather than with the previous
        /// project's. Reading the slider is marshalled when called off its thread; the zoom read is
        /// not.
        /// </summary>
        private void ApplicationController_NewOrOpenCompleted(object sender, EventArgs e)
        {
            if (this.volumeTrackBar.InvokeRequired)
                this.volumeTrackBar.Invoke((EventHandler)((invokeSender, invokeE) => this.LastVolume = this.volumeTrackBar.Value));
            else
                this.LastVolume = this.volumeTrackBar.Value;

            this.LastZoomLevel = this.SoundContainer.ZoomScale;
        }

        /// <summary>
        /// Export errors come from the sound controller, so the message box is shown through Invoke
        /// on the thread that owns this control, with this panel as owner.
        /// </summary>
        void SoundController_ExportError(object sender, SoundController.ExportErrorEventArgs e)
        {
            MessageBoxShowDelegate theDelegate = new MessageBoxShowDelegate(MessageBoxShow);
            this.Invoke(theDelegate, new object[] { e.Message });
        }

        void MessageBoxShow(string message)
        {
            string caption = ApplicationController.Instance.ProductApplicationName;
            MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        protected override void OnApplicationFontChanged(EventArgs e)
        {
            base.OnApplicationFontChanged(e);
        }

        /// <summary>
        /// All three drag handlers hand the event to the application controller. The drop passes
        /// this panel's Parent rather than the panel itself.
        /// </summary>
        private void Control_DragEnter(object sender, DragEventArgs e)
        {
            ApplicationController.Instance.DoDragEnter(e);
        }

        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            ApplicationController.Instance.DoDragDrop(e, this.Parent);
        }

        private void Control_DragLeave(object sender, EventArgs e)
        {
            ApplicationController.Instance.DoDragLeave();
        }

        /// <summary>
        /// After the desk finishes an undo or redo of a track edit, the sound is marked edited and
        /// the chapters are resynced, the same steps that follow a direct edit.
        /// </summary>
        private void waveform_UndoRedoCompleteEvent(object sender, EventArgs e)
        {
            ApplicationController.Instance.SoundController.MarkSoundAsEdited();
            ApplicationController.Instance.ChapterController.SyncData();
            ApplicationController.Instance.ChapterController.SyncUserInterface();
        }

        /// <summary>
        /// A left click in the strip to the left of a track's waveform, within its vertical band,
        /// clears that track's selection by setting it to 0 to 0. Example: waveform Left 40, Top
        /// 10, Bottom 60; a click at (12, 30) clears it, while a click at (50, 30) or (12, 70)
        /// leaves it alone.
        /// </summary>
        private void soundPanel_MouseDown(object sender, MouseEventArgs e)
		{
			if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
			{
				if(SoundContainer != null)
				{
                    foreach (TrackControl trackControl in SoundContainer.GetTrackControls())
                    {
                        if (trackControl.WaveformControl != null &&
                            e.X < trackControl.WaveformControl.Left &&
                            e.Y > trackControl.WaveformControl.Top &&
                            e.Y < trackControl.WaveformControl.Bottom)
                        {
                            trackControl.WaveformControl.SetSelection(0L, 0L);
                        }
                    }
				}
			}
		}

		/// <summary>
		/// While the left button is down over the panel, finds the first track whose waveform band
		/// holds the pointer vertically and hands the point to its OutsideDragStarted, so a drag
		/// begun outside the waveform still drives its selection.
		/// </summary>
		private void soundPanel_MouseMove(object sender, MouseEventArgs e)
		{
			bool leftButtonDown = (e.Button & MouseButtons.Left) == MouseButtons.Left;
			if(leftButtonDown)
			{
				if(SoundContainer != null)
				{
                    foreach (TrackControl trackControl in SoundContainer.GetTrackControls())
                    {
                        if (trackControl.WaveformControl != null)
                        {
                            if ((e.X <= trackControl.WaveformControl.Left || e.X > trackControl.WaveformControl.Left) &&
                                (e.X >= trackControl.WaveformControl.Right || e.X < trackControl.WaveformControl.Right) &&
                                e.Y > trackControl.WaveformControl.Top &&
                                e.Y < trackControl.WaveformControl.Bottom)
                            {
                                m_insideWaveform = true;
                                // The event point is relative to the track control; going through
                                // screen coordinates gives the same point relative to the
                                // waveform. Example: track at screen (100, 200), waveform at
                                // screen (140, 210), pointer at (12, 30): the screen point is
                                // (112, 230) and the waveform point is (-28, 20).
                                Point p = trackControl.PointToScreen(e.Location);
                                Point p2 = trackControl.WaveformControl.PointToClient(p);
                                MouseEventArgs m = new MouseEventArgs(e.Button, e.Clicks, p2.X, p2.Y, e.Delta);
                                trackControl.WaveformControl.OutsideDragStarted(m);
                                break;
                            }
                        }

                        // Not reached for the matching track, since the match breaks out first.
                        // The flag can still be true here when the previous move event broke out
                        // on a match, in which case the UI is refreshed once before the flag is
                        // cleared.
                        if (m_insideWaveform)
                        {
                            ApplicationController.Instance.RefreshUI();
                            Console.WriteLine("Refresh " + e.Location.ToString());
                        }
                        m_insideWaveform = false;
                    }
				}
			}
		}
		/// <summary>
		/// Release counterpart of soundPanel_MouseMove. The first track whose waveform band holds
		/// the pointer vertically receives the left button release in waveform coordinates through
		/// OutsideMouseUp, and the UI is refreshed once. Other buttons' releases do nothing.
		/// </summary>
		private void soundPanel_MouseUp(object sender, MouseEventArgs e)
		{
			if(SoundContainer != null)
			{
                foreach (TrackControl trackControl in SoundContainer.GetTrackControls())
                {
                    if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                    {
                        if (trackControl.WaveformControl != null)
                        {
                            if ((e.X <= trackControl.WaveformControl.Left || e.X > trackControl.WaveformControl.Left) &&
                                (e.X >= trackControl.WaveformControl.Right || e.X < trackControl.WaveformControl.Right) &&
                                e.Y > trackControl.WaveformControl.Top &&
                                e.Y < trackControl.WaveformControl.Bottom)
                            {
                                Point p = trackControl.PointToScreen(e.Location);
                                Point p2 = trackControl.WaveformControl.PointToClient(p);
                                MouseEventArgs m = new MouseEventArgs(e.Button, e.Clicks, p2.X, p2.Y, e.Delta);
                                trackControl.WaveformControl.OutsideMouseUp(m);
                                ApplicationController.Instance.RefreshUI();
                                break;
                            }
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Compares the desk's play state with one value only, so a paused or recording desk does
		/// not count as playing; IsPaused below works the same way for the paused state.
		/// </summary>
		private bool IsPlaying()
		{
			if(SoundContainer.GetPlayState() == PlayState.Playing)
				return true;
			else
				return false;	
		}

		private bool IsPaused()
		{
			if(SoundContainer.GetPlayState() == PlayState.Pause)
				return true;
			else
				return false;
		}

        /// <summary>
        /// Turns a finished slider change into one undo record holding the previous volume.
        /// Listeners on PreUndoRecordCreated may cancel the record, but LastVolume moves to the new
        /// value either way, so a cancelled change is not offered again. Example: LastVolume 100,
        /// slider released at 60; a record with Volume 100 is pushed and LastVolume becomes 60.
        /// </summary>
        private void volumeTrackBarChangeValueUndo()
        {
            if (this.volumeTrackBar != null && LastVolume != this.volumeTrackBar.Value)
            {
                PreUndoRedoRecordCreatedEventArgs args = new PreUndoRedoRecordCreatedEventArgs(true);
                this.OnPreUndoRecordCreated(args);
                if (!args.Cancel)
                {
                    VolumeUndoRecord record = new VolumeUndoRecord();
                    record.Volume = this.LastVolume;
                    this.m_undoStack.Push(record);

                    this.OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }

                LastVolume = volumeTrackBar.Value;
            }
        }

        /// <summary>
        /// Same pattern for zoom, called after each zoom button click. Example: LastZoomLevel 100,
        /// zoom in to 95; a record holding 100 is pushed and LastZoomLevel becomes 95. An unchanged
        /// scale, such as a click already at the limit, pushes nothing.
        /// </summary>
        private void ZoomLevelChangeValueUndo()
        {
            if (LastZoomLevel != SoundContainer.ZoomScale)
            {
                PreUndoRedoRecordCreatedEventArgs args = new PreUndoRedoRecordCreatedEventArgs(true);
                OnPreUndoRecordCreated(args);
                if (!args.Cancel)
                {
                    ZoomUndoRecord record = new ZoomUndoRecord();
                    record.ZoomLevel = LastZoomLevel;
                    m_undoStack.Push(record);
                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
                }
                LastZoomLevel = this.SoundContainer.ZoomScale;
            }
        }

		#endregion

        #region Standard Editing Methods

        /// <summary>
        /// Cut is offered exactly when copy is, since both ask the desk whether its current
        /// selection can be copied.
        /// </summary>
        public override bool CanCut
        {
            get
            {
                return this.SoundContainer.CanCopy();
            }
        }

        public override bool CanCopy
        {
            get
            {
                return this.SoundContainer.CanCopy();
            }
        }

        /// <summary>
        /// Depends only on whether the clipboard holds sound data, not on the current selection or
        /// track.
        /// </summary>
        public override bool CanPaste
        {
            get
            {
                return ClipboardManager.ContainsSound;
            }
        }


        /// <summary>
        /// Cuts the selection from the desk. The desk also reports a duration through the ref
        /// argument, which is stored with the timeline data so Paste can give both back to the
        /// desk. The sound is marked edited before the clipboard write, and chapters are resynced
        /// afterwards.
        /// </summary>
        public override void Cut()
        {
            DataFormats.Format format = ClipboardManager.SoundClipboardObject.Format;

            ClipboardManager.SoundClipboardObject data = new ClipboardManager.SoundClipboardObject();
            long after = 0;
            data.TimelineData = this.SoundContainer.Cut(false, ref after);
            data.DurationAfter = after;

            ApplicationController.Instance.SoundController.MarkSoundAsEdited();

            ClipboardManager.AddObject(data, format.Name);

            ApplicationController.Instance.ChapterController.SyncData();
            ApplicationController.Instance.ChapterController.SyncUserInterface();

        }
        /// <summary>
        /// Builds the same clipboard object as Cut but leaves the sound unchanged, so the sound is
        /// not marked edited.
        /// </summary>
        public override void Copy()
        {
            DataFormats.Format format = ClipboardManager.SoundClipboardObject.Format;

            ClipboardManager.SoundClipboardObject data = new ClipboardManager.SoundClipboardObject();
            long after = 0;
            data.TimelineData = this.SoundContainer.Copy(ref after);
            data.DurationAfter = after;

            ClipboardManager.AddObject(data, format.Name);
            
            ApplicationController.Instance.ChapterController.SyncData();
            ApplicationController.Instance.ChapterController.SyncUserInterface();
        }
        /// <summary>
        /// Reads the sound object back by its clipboard format. If the clipboard holds none,
        /// nothing changes. A successful paste marks the sound edited, sets the episode status to
        /// Recorded, resyncs chapters and refreshes the UI.
        /// </summary>
        public override void Paste()
        {
            DataFormats.Format format = ClipboardManager.SoundClipboardObject.Format;

            ClipboardManager.SoundClipboardObject data = ClipboardManager.GetObject<ClipboardManager.SoundClipboardObject>(format);

            if (data != null)
            {
                this.SoundContainer.Paste(data.TimelineData, data.DurationAfter, false);
            
                ApplicationController.Instance.SoundController.MarkSoundAsEdited();
                ApplicationController.Instance.EpisodeController.EpisodeStatus = Evdador.Xml.Podcasting.EpisodeStatus.Recorded;

                ApplicationController.Instance.ChapterController.SyncData();
                ApplicationController.Instance.ChapterController.SyncUserInterface();
		
                ApplicationController.Instance.RefreshUI();
            }
        }

        /// <summary>
        /// Validation fails when the chapter controller reports that chapter 0 cannot be played.
        /// The message is filled with the one-based episode number and the title; for example
        /// CurrentIndex 2 gives episode number 3. Otherwise a result without a failure reason is
        /// returned.
        /// </summary>
        public override ValidationResult Validate()
        {
            ValidationResult result = new ValidationResult();
            if (!ApplicationController.Instance.ChapterController.CanPlaySpecifiedChapters(0))
            {
                string message = Sr.GetString("Sound_Validate_NoSounds");
                string formattedMessage = String.Format(message,
                    ApplicationController.Instance.EpisodeController.CurrentIndex + 1,
                    ApplicationController.Instance.EpisodeController.Title);
                result.ValidationFailedReason = formattedMessage;
            }
            return result;
        }
        #endregion

        #region Private methods



        private void InitialiseToolStripButtons()
        {
            playButton.SetEnabledImage();
            stopButton.SetEnabledImage();
            deleteButton.SetEnabledImage();
            exportButton.SetEnabledImage();
            importButton.SetEnabledImage();
            cropButton.SetEnabledImage();
            recordButton.SetEnabledImage();
            clearSelectionButton.SetEnabledImage();

            addTrackButton.SetEnabledImage();
            deleteTrackButton.SetEnabledImage();

            zoomInButton.SetEnabledImage();
            zoomOutButton.SetEnabledImage();
        }

        /// <summary>
        /// The desk is only flagged here; the mix is rebuilt by the desk itself later.
        /// </summary>
        protected void OnApplicationVolumesChanged(object sender, System.EventArgs e)
		{
			this.SoundContainer.MarkForRebuild();
		}

        protected override void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            base.OnApplicationColoursChanged(sender, e);
        }

        protected override void OnUpdateApplicationColours()
        {
            base.OnUpdateApplicationColours();
        }
        /// <summary>
        /// Called when the tool strip colours change.
        /// </summary>
        protected override void OnUpdateToolStripColours()
        {
            base.OnUpdateToolStripColours();

            // The minimise button sits outside the tool strip, so its gradient and shadow colours
            // are copied from the application palette here by hand whenever the tool strip colours
            // change.
            minimiseButton.BackColor = ApplicationColours.Instance.ToolStripLight;
            minimiseButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
            minimiseButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            minimiseButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
            minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }

        protected override void OnUpdateBorderColours()
        {
            base.OnUpdateBorderColours();

            // Border colour updates also restyle the minimise button's text and pressed colours.
            // The three border colours use alpha 128, so they are drawn half transparent over the
            // background.
            minimiseButton.ForeColor = ApplicationColours.Instance.TextColour;
            minimiseButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            minimiseButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
            minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

            minimiseButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
            minimiseButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            
            minimiseButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            minimiseButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            minimiseButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);

            // The desk and the sound panel get the normal border colour, the panel at half
            // transparency like the minimise button.
            SoundContainer.SetBorderColor = ApplicationColours.Instance.BorderNormal;
            soundPanel.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
        }

		private void minimiseButton_Click(object sender, System.EventArgs e)
		{
            // A disabled minimise click only writes a verbose trace line; an enabled one raises
            // the minimise click.
            if (minimiseButton.Enabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Minimise -- ", System.Diagnostics.TraceLevel.Info);

                OnMinimiseClick(e);

                Evdador.Diagnostics.Trace.WriteLine(" -- Done: sound minimised -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Minimise (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
            }
		}

		private void playButton_Click(object sender, System.EventArgs e)
		{
			this.Play();
		}

		/// <summary>
		/// Hides the desk and sizes the countdown as a square from the desk's inner height, centred
		/// in the desk. Example: desk 548 by 217 with no padding on either control gives a 217 by
		/// 217 square at x 274 - 108 = 166 and y 1 + 108 - 108 = 1.
		/// </summary>
		private void StartCountdown()
		{
			this.SoundContainer.Visible = false;
			this.countDown.Size = new System.Drawing.Size(this.SoundContainer.Height - this.SoundContainer.Padding.Vertical - this.countDown.Padding.Horizontal, this.SoundContainer.Height - this.SoundContainer.Padding.Vertical - this.countDown.Padding.Vertical);
			this.countDown.Location = new System.Drawing.Point(this.SoundContainer.Width / 2 - this.countDown.Width / 2, 1 + this.SoundContainer.Height / 2 - this.countDown.Height / 2);
			this.countDown.Start();
		}

        /// <summary>
        /// Restores the desk, hides and resets the floating pause/stop window and stops the
        /// countdown. Stop calls it whether or not a countdown is running.
        /// </summary>
        private void StopCountdown()
		{
            this.SoundContainer.Visible = true;
            this.pauseStopButtons.Visible = false;
            this.pauseStopButtons.ResetPause();
            this.countDown.Stop();
		}

        private void Countdown_Started(object sender, System.EventArgs e)
		{
            m_countingDown = true;
		}

        private void countDown_Aborted(object sender, EventArgs e)
        {
            m_countingDown = false;
        }

        /// <summary>
        /// Runs when the countdown reaches its end. It shows the pause/stop window over the centre
        /// of the desk, starts capture in the configured file type and then starts script
        /// recording. Any failure stops, resyncs chapters and shows an error; a WavDestException
        /// whose inner exception is FileNotFoundException gets its own message.
        /// </summary>
        private void Countdown_Finished(object sender, System.EventArgs e)
		{
            m_countingDown = false;
            Point p = new Point(SoundContainer.Width / 2 - pauseStopButtons.Width / 2, SoundContainer.Height / 2 - pauseStopButtons.Height / 2);
            // pauseStopButtons is a separate window, so its location must be in screen
            // coordinates, converted from a point relative to this panel. Example: desk 548 by 217
            // and window 142 by 134 give the point (203, 41).
            pauseStopButtons.Location = this.PointToScreen(p);
			pauseStopButtons.Show(this);
			
			try
			{
                if (ApplicationOptions.Instance.RecordFileType == FileType.MP3)
                {
                    AudioCapture.UseLameForMP3 = UsingLameAudioEncoder;
                }
				// Script recording starts only after RecordStart returns, so a failing capture
				// start never leaves the script recording on its own.
				this.SoundContainer.RecordStart(ApplicationOptions.Instance.RecordFileType);
				ApplicationController.Instance.ScriptController.RecordScript();
			}
			catch (WavDestException wavException)
			{
                Evdador.Diagnostics.Trace.WriteLine(wavException, System.Diagnostics.TraceLevel.Error);
                this.Stop();
				ApplicationController.Instance.ChapterController.SyncData();
				ApplicationController.Instance.ChapterController.SyncUserInterface();
				string message = Sr.GetString("UnknownError");
				if(wavException.InnerException != null && wavException.InnerException is System.IO.FileNotFoundException)
					message = Sr.GetString("WaveformWavdestNotFound");
				else
					message = Sr.GetString("WaveformWavdestError");
				string caption = ApplicationController.Instance.ProductApplicationName;
				MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			catch(Exception ex)
			{
                Evdador.Diagnostics.Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);
                this.Stop();
				ApplicationController.Instance.ChapterController.SyncData();
				ApplicationController.Instance.ChapterController.SyncUserInterface();
				string caption = ApplicationController.Instance.ProductApplicationName;
				MessageBox.Show(this, Sr.GetString("UnknownError"), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);			
			}
		}

		private void recordButton_Click(object sender, System.EventArgs e)
		{
			this.Record();
		}

		private void pauseStopButtons_StopClicked(object sender, EventArgs e)
		{
			this.Stop();
		}

		private void pauseStopButtons_RecordClicked(object sender, EventArgs e)
		{
            Evdador.Diagnostics.Trace.WriteLine(" -- Sound Resume Record -- ", System.Diagnostics.TraceLevel.Info);

			this.SoundContainer.RecordPause();
			ApplicationController.Instance.ScriptController.ResumeScriptRecording();

            Evdador.Diagnostics.Trace.WriteLine(" -- Done: sound recording resumed -- ", System.Diagnostics.TraceLevel.Info);
		}

		private void pauseStopButtons_PauseClicked(object sender, EventArgs e)
		{
            Evdador.Diagnostics.Trace.WriteLine(" -- Sound Pause -- ", System.Diagnostics.TraceLevel.Info);

			this.SoundContainer.RecordPause();
            ApplicationController.Instance.ScriptController.PauseScriptRecording();

            Evdador.Diagnostics.Trace.WriteLine(" -- Done: recording paused -- ", System.Diagnostics.TraceLevel.Info);
		}

        
		private void stopButton_Click(object sender, System.EventArgs e)
		{
			this.Stop();
		}

		/// <summary>
		/// Only the two message ids tested here go to ProcessKeyDown. Returning true marks the key
		/// as handled, so it goes no further; anything else falls to the base processing.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			int message = msg.Msg;
			if(message == 0x0100 || message == 0x0104)
			{
				if(ProcessKeyDown(keyData))
					return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

        /// <summary>
        /// Keys that reach the desk or a waveform directly go through the same shortcut table; the
        /// returned value is ignored here.
        /// </summary>
        private void waveform_KeyDown(object sender, KeyEventArgs e)
        {
            ProcessKeyDown(e.KeyCode);
        }

		/// <summary>
		/// Shortcut table, switched off entirely while the script controller is recording or
		/// rehearsing. Holding Control multiplies the cue point step from 1 to 10. Transport and
		/// clipboard keys always apply; cue, selection and volume keys apply only when no volume
		/// point is selected. Returns true when the key was consumed.
		/// </summary>
		private bool ProcessKeyDown(Keys keys)
		{
            const int NORMAL_EDIT_INCREMENT = 1;

            int increment = NORMAL_EDIT_INCREMENT;

            bool isRecordingOrRehearsing = ApplicationController.Instance.ScriptController.IsRehearsing || 
                                           ApplicationController.Instance.ScriptController.IsRecording;

            if (!isRecordingOrRehearsing)
            {
                // Ctrl held? Then change by ten times.
                if ((keys & Keys.Control) == Keys.Control)
                {
                    increment *= 10;
                }

                // keys carries modifier flags in its value, so each combination needs its own
                // case. Plain F3 matches the first case; Ctrl+F3 matches none.
                switch (keys)
                {
                    case Keys.F3:
                    case Keys.MediaPlayPause:
                        this.Play();
                        return true;

                    case Keys.F4:
                    case Keys.MediaStop:
                        this.Stop();
                        return true;

                    case Keys.F5:
                        this.Record();
                        return true;

                    case Keys.X | Keys.Control:
                        CutIfPossible();
                        return true;

                    case Keys.C | Keys.Control:
                        CopyIfPossible();
                        return true;

                    case Keys.V | Keys.Control:
                        PasteIfPossible();
                        return true;

                    case Keys.A | Keys.Control:
                        SoundContainer.SelectAll();
                        ApplicationController.Instance.RefreshUI();
                        return true;

                    // Returning false lets a focused volume slider handle Up and Down itself.
                    // Otherwise the break leads to the Up and Down cue point cases further down.
                    case Keys.Up:
                    case Keys.Down:
                        if (SoundContainer.VolumeTrackbarFocused())
                            return false;
                        break;
                }

                if (!SoundContainer.VolumePointSelected())
                {
                    switch (keys)
                    {
                        case Keys.MediaPreviousTrack:
                            this.ClearSelection();
                            return true;

                        case Keys.MediaNextTrack:
                            this.SkipTimeOrChapter();
                            return true;

                        case Keys.Home:
                            SoundContainer.ClearSelection();
                            return true;

                        case Keys.End:
                            SoundContainer.SelectEnd();
                            return true;

                        // Example: Ctrl+Left moves the end cue point by -10 and plain Left by -1,
                        // since increment is 10 only when Control is in keys.
                        case Keys.Left:
                        case Keys.Control | Keys.Left:
                            SoundContainer.MoveCuePoint(-increment, CuePoint.End);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        case Keys.Right:
                        case Keys.Control | Keys.Right:
                            SoundContainer.MoveCuePoint(increment, CuePoint.End);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        // Shift variants move the beginning cue point, Down and Up move the middle
                        // one and Alt variants move both, each by the same signed increment.
                        case Keys.Shift | Keys.Left:
                        case Keys.Shift | Keys.Control | Keys.Left:
                            SoundContainer.MoveCuePoint(-increment, CuePoint.Begin);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        case Keys.Shift | Keys.Right:
                        case Keys.Shift | Keys.Control | Keys.Right:
                            SoundContainer.MoveCuePoint(increment, CuePoint.Begin);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        case Keys.Down:
                        case Keys.Control | Keys.Down:
                            SoundContainer.MoveCuePoint(-increment, CuePoint.Middle);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        case Keys.Up:
                        case Keys.Control | Keys.Up:
                            SoundContainer.MoveCuePoint(increment, CuePoint.Middle);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        case Keys.Alt | Keys.Left:
                        case Keys.Control | Keys.Alt | Keys.Left:
                            SoundContainer.MoveCuePoint(-increment, CuePoint.Both);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        case Keys.Alt | Keys.Right:
                        case Keys.Control | Keys.Alt | Keys.Right:
                            SoundContainer.MoveCuePoint(increment, CuePoint.Both);
                            ApplicationController.Instance.RefreshUI();
                            return true;

                        // Space selects the track whose waveform has focus. If no waveform has
                        // focus the key is still consumed.
                        case Keys.Space:
                            foreach (TrackControl trackControl in SoundContainer.GetTrackControls())
                            {
                                if (trackControl.WaveformControl.Focused)
                                {
                                    SoundContainer.SetSelectedTrack(trackControl);
                                    ApplicationController.Instance.RefreshUI();
                                    break;
                                }
                            }
                            return true;

                        case Keys.Delete:
                            this.Delete();
                            return true;

                        // Shift+V lowers and plain V raises the selection's volume; they need
                        // separate cases because the modifier is part of the value.
                        case Keys.V | Keys.Shift:
                            SoundContainer.DecreaseSelectionVolume();
                            return true;

                        case Keys.V:
                            SoundContainer.IncreaseSelectionVolume();
                            return true;

                        case Keys.M:
                            SoundContainer.MuteSelection();
                            return true;
                    }
                }

                // When a volume point is selected, plain Left and Right skip the table above but
                // are still consumed here, so they do not reach base key handling.
                if (keys == Keys.Left || keys == Keys.Right)
                {
                    return true;
                }
            }

			return false;
		}

        /// <summary>
        /// The clipboard shortcuts call these guards, so a key press without a selection or
        /// clipboard content does nothing instead of acting on an empty desk.
        /// </summary>
        private void CutIfPossible()
        {
            if (this.CanCut)
                this.Cut();
        }

        private void CopyIfPossible()
        {
            if (this.CanCopy)
                this.Copy();
        }

        private void PasteIfPossible()
        {
            if (this.CanPaste)
                this.Paste();
        }

        /// <summary>
        /// Toggles playback: playing pauses, and paused or stopped plays; nothing happens while
        /// recording. After the toggle the rest of the application is disabled except play and
        /// stop, whose names are in the ignore list. A missing file is reported with its name, and
        /// a NullReferenceException is only traced.
        /// </summary>
        private void Play()
		{
            if (playButton.Enabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Play -- ", System.Diagnostics.TraceLevel.Info);

                if (ApplicationController.Instance.SoundController.Recording)
                    return;

                try
                {
                    if (ApplicationController.Instance.SoundController.Playing)
                    {
                        ApplicationController.Instance.SoundController.Pause();
                    }
                    else if (ApplicationController.Instance.SoundController.Paused ||
                             ApplicationController.Instance.SoundController.Stopped)
                    {
                        ApplicationController.Instance.SoundController.Play();
                    }
                    List<string> ignore = new List<string>();
                    ignore.Add("SoundGroupBox.playButton");
                    ignore.Add("SoundGroupBox.stopButton");
                    ApplicationController.Instance.DisableUI(
                        Sr.GetString("SoundGroupBox_playButton_DisableUI"), ignore);

                    ApplicationController.Instance.RefreshUI();

                    Evdador.Diagnostics.Trace.WriteLine(" -- Done: playback started -- ", System.Diagnostics.TraceLevel.Info);
                }
                catch (NullReferenceException ex)
                {
                    Evdador.Diagnostics.Trace.WriteLine(ex);
                }
                catch (System.IO.FileNotFoundException ex)
                {
                    Evdador.Diagnostics.Trace.WriteLine(ex);
                    string message = String.Format(Sr.GetString("PlayFileNotFound"), ex.FileName);
                    string caption = Sr.GetString("PlayError");
                    MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Play (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(playButton);
            }
		}

		/// <summary>
		/// Ends whatever is running. The play state is read first because it decides the branch.
		/// Recording, paused recording or rehearsing ends capture with the highlights returned by StopScript, marks
		/// the episode Recorded and resyncs chapters. Any other state stops playback through the
		/// sound controller. The UI is enabled and refreshed in every case.
		/// </summary>
		private void Stop()
		{
            if (stopButton.Enabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Stop -- ", System.Diagnostics.TraceLevel.Info);
                if (SoundContainer != null)
                {
                    PlayState currentPlayState = SoundContainer.GetPlayState();
                    List<Highlight> highlights = ApplicationController.Instance.ScriptController.StopScript();
                    this.StopCountdown();
                    this.SoundContainer.ShowTracks();

                    if (currentPlayState == PlayState.Recording ||
                        currentPlayState == PlayState.RecordingPaused ||
                        currentPlayState == PlayState.Rehearsing)
                    {
                        try
                        {
                            // RecordStop is given the highlights collected by the script
                            // controller during the take, so StopScript must run before it.
                            this.SoundContainer.RecordStop(highlights);

                            ApplicationController.Instance.EpisodeController.EpisodeStatus = Evdador.Xml.Podcasting.EpisodeStatus.Recorded;
                            ApplicationController.Instance.SoundController.MarkSoundAsEdited();

                            ApplicationController.Instance.ChapterController.SyncData();
                            ApplicationController.Instance.ChapterController.SyncUserInterface();
                        }
                        catch (Exception ex)
                        {
                            Evdador.Diagnostics.Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);
                            string caption = ApplicationController.Instance.ProductApplicationName;
                            MessageBox.Show(this, Sr.GetString("UnknownError"), caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    else
                    {
                        ApplicationController.Instance.SoundController.Stop();
                        ApplicationController.Instance.EnableUI();
                    }
                }
                ApplicationController.Instance.EnableUI();
                Evdador.Diagnostics.Trace.WriteLine(" -- Done: playback/recording stopped -- ", System.Diagnostics.TraceLevel.Info);

                ApplicationController.Instance.RefreshUI();
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Stop (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(stopButton);
            }

		}

		/// <summary>
		/// Checks prerequisites before any countdown. For MP3 it needs a valid codec registry entry
		/// and a working compressor; for other types both flags are set true. It then needs at
		/// least one audio input device. Otherwise a message names the first failing check. Returns
		/// whether the record button was enabled, not whether recording started.
		/// </summary>
		public bool Record()
		{
            if (recordButton.Enabled)
            {
                bool codecValid = false;
                bool mp3CodecInstalled = false;
                string[] devices = new string[0];
                
                if (ApplicationOptions.Instance.RecordFileType == FileType.MP3)
                {
                    mp3CodecInstalled = CanEncodeMp3(ref codecValid);
                }
                else
                {
                    codecValid = true;
                    mp3CodecInstalled = true;
                }

                if (mp3CodecInstalled)
                {
                    Evdador.Diagnostics.Trace.WriteLine(" -- Testing audio input devices -- ", System.Diagnostics.TraceLevel.Verbose);
                    // Devices are listed only once the codec checks pass. When a codec check
                    // fails, devices stays empty and one of the codec messages below is shown
                    // instead of the device message.
                    devices = Library.GetAudioInputDeviceNames();

                    if (Evdador.Diagnostics.Trace.Switch.Level == System.Diagnostics.TraceLevel.Verbose)
                    {
                        if (devices.Length == 0)
                        {
                            Evdador.Diagnostics.Trace.WriteLine("No devices found!",
                                                                 System.Diagnostics.TraceLevel.Verbose);
                        }
                        else
                        {
                            Evdador.Diagnostics.Trace.WriteLine("Found the following devices:",
                                                                 System.Diagnostics.TraceLevel.Verbose);
                            foreach (string device in devices)
                            {
                                Evdador.Diagnostics.Trace.WriteLine(device, System.Diagnostics.TraceLevel.Verbose);
                            }
                        }
                    }

                        Evdador.Diagnostics.Trace.WriteLine(" -- Completed testing audio input devices -- ", System.Diagnostics.TraceLevel.Verbose);
                }
                
                Evdador.Diagnostics.Trace.WriteLine(" -- Start sound recording -- ", System.Diagnostics.TraceLevel.Info);

                // Example: MP3 with a valid registry entry but no compressor gives codecValid true
                // and mp3CodecInstalled false, and devices stays empty, so the second else branch
                // shows the compressor message.
                if(devices.Length > 0 && mp3CodecInstalled != false && codecValid != false)
                {
                    if (SoundContainer != null)
                    {
                        // On success the tracks are hidden and the countdown starts; capture
                        // itself begins later in Countdown_Finished. Everything except the stop
                        // button is disabled so the countdown can be cancelled.
                        SoundContainer.HideTracks();
                        StartCountdown();

                        List<string> ignore = new List<string>();
                        ignore.Add("SoundGroupBox.stopButton");
                        ApplicationController.Instance.DisableUI(Sr.GetString("SoundGroupBox_recordButton_DisableUI"), ignore);
                    }
                }
                else if(codecValid == false)
                {
                    Evdador.Diagnostics.Trace.WriteLine("The msacm.l3acm registry key is invalid", System.Diagnostics.TraceLevel.Info);
                    MessageBox.Show(this, Sr.GetString("RecordingInvalidCodecRegistryKey"), Sr.GetString("RecordingErrorTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else if(mp3CodecInstalled == false)
                {
                    Evdador.Diagnostics.Trace.WriteLine("No suitable audio compressor could be detected", System.Diagnostics.TraceLevel.Info);
                    MessageBox.Show(this, Sr.GetString("noAudioCompressor"), Sr.GetString("RecordingErrorTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                else
                {
                    Evdador.Diagnostics.Trace.WriteLine("No audio input devices were detected", System.Diagnostics.TraceLevel.Info);
                    MessageBox.Show(this, Sr.GetString("noAudioInputDevices"), Sr.GetString("RecordingErrorTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                Evdador.Diagnostics.Trace.WriteLine(" -- Sound recording started! -- ", System.Diagnostics.TraceLevel.Info);
                
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Record (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(recordButton);
            }
            return recordButton.Enabled;
		}

		/// <summary>
		/// Clears the selection through the desk and refreshes. When disabled it shows the disabled
		/// tooltip instead, the same pattern the other button actions follow.
		/// </summary>
		private void ClearSelection()
		{
            if (clearSelectionButton.Enabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Clear sound selection -- ", System.Diagnostics.TraceLevel.Info);
                SoundContainer.ClearSelection();
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound selection cleared -- ", System.Diagnostics.TraceLevel.Info);

                ApplicationController.Instance.RefreshUI();
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Clear Sound Selection (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(clearSelectionButton);
            }
		}

		private void SkipTimeOrChapter()
		{
            Evdador.Diagnostics.Trace.WriteLine(" -- Sound Advance Selection -- ", System.Diagnostics.TraceLevel.Info);
            Evdador.Diagnostics.Trace.WriteLine(" -- Done: advanced sound selection -- ", System.Diagnostics.TraceLevel.Info);
		}

		/// <summary>
		/// Deletes the current selection through the desk, then marks the sound edited, resyncs
		/// chapters and refreshes the UI. A disabled button shows its disabled tooltip.
		/// </summary>
		private void Delete()
		{
            if (deleteButton.Enabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Delete -- ", System.Diagnostics.TraceLevel.Info);

                if (SoundContainer != null)
                {
                    SoundContainer.DeleteSelection(false);
                    ApplicationController.Instance.SoundController.MarkSoundAsEdited();
                    ApplicationController.Instance.ChapterController.SyncData();
                    ApplicationController.Instance.ChapterController.SyncUserInterface();
                    ApplicationController.Instance.RefreshUI();
                }
                Evdador.Diagnostics.Trace.WriteLine(" -- Done: sound deleted -- ", System.Diagnostics.TraceLevel.Info);
                ApplicationController.Instance.SoundController.MarkSoundAsEdited();
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Delete (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(deleteButton);
            }
		}

		/// <summary>
		/// Keeps only the selection through TrimSelection, then marks the sound edited and resyncs
		/// chapters as Delete does.
		/// </summary>
		private void Crop()
		{
            if (cropButton.Enabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Crop -- ", System.Diagnostics.TraceLevel.Info);
                if (SoundContainer != null)
                {
                    SoundContainer.TrimSelection(false);
                    ApplicationController.Instance.SoundController.MarkSoundAsEdited();
                    ApplicationController.Instance.ChapterController.SyncData();
                    ApplicationController.Instance.ChapterController.SyncUserInterface();
                }
                Evdador.Diagnostics.Trace.WriteLine(" -- Done: sound cropped -- ", System.Diagnostics.TraceLevel.Info);
            
                ApplicationController.Instance.RefreshUI();
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Crop (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(cropButton);
            }		    
		}

		/// <summary>
		/// Chapters are synced before the dialog opens. The chosen file is imported on a worker
		/// thread by AddTrack, and the dialog is shown only when the desk exists.
		/// </summary>
		private void Import()
		{
            if (importButton.Enabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Import -- ", System.Diagnostics.TraceLevel.Info);
                // Make sure we log where we are
                ApplicationController.Instance.ChapterController.SyncData();

                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.AddExtension = true;
                openFileDialog.CheckFileExists = true;
                openFileDialog.CheckPathExists = true;
                openFileDialog.DefaultExt = "mp3";
                openFileDialog.Filter = Sr.GetString("soundImportFiles");
                openFileDialog.RestoreDirectory = true;

                if (SoundContainer != null)
                {
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        this.AddTrack(openFileDialog.FileName);
                        ApplicationController.Instance.RefreshUI();
                    }
                }
                Evdador.Diagnostics.Trace.WriteLine(" -- Done: sound imported -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Import (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(importButton);
            }
		}

        /// <summary>
        /// Checks if the current system is able to encode using MP3Dest.
        /// </summary>
        /// <param name="validCodec">Detects if the codec is set correctly</param>
        /// <returns>Returns a bool to show if the codec exists</returns>
        public static bool CanEncodeMp3(ref bool validCodec)
        {
            // Two-stage check. First the Drivers32 registry value msacm.l3acm must name
            // l3codeca.acm or l3codecp.acm, compared by lower-cased file name, and that file must
            // exist; this sets validCodec. Only then are compressors tested: the list must contain
            // MpegLayer3AudioEncoderName and that compressor must support output formats. The
            // result is false whenever validCodec is false.
            bool compressor = false;
            validCodec = false;

            Evdador.Diagnostics.Trace.WriteLine(" -- Testing msacm.l3acm codec -- ", System.Diagnostics.TraceLevel.Verbose);

            Microsoft.Win32.RegistryKey startKey = Microsoft.Win32.Registry.LocalMachine;
            Microsoft.Win32.RegistryKey key = startKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Drivers32", false);

            // A missing value returns the empty default, which leaves validCodec false and skips
            // the compressor stage.
            string data = null;
            if (key != null)
            {
                data = key.GetValue("msacm.l3acm", "") as string;
                key.Close();
            }

            if (!String.IsNullOrEmpty(data))
            {
                // dataLowerCase keeps the path as read for File.Exists, resolved against the
                // system directory when only a file name is stored, while data is cut
                // down to the lower-cased file name for the comparison. Example: a value ending in
                // L3CODECA.ACM compares as l3codeca.acm.
                string dataLowerCase = data;
                if (!Path.IsPathRooted(dataLowerCase))
                    dataLowerCase = Path.Combine(Environment.SystemDirectory, dataLowerCase);
                data = Path.GetFileName(data).ToLower();

                if (data == "l3codeca.acm" || data == "l3codecp.acm")
                {
                    if (File.Exists(dataLowerCase))
                    {
                        Evdador.Diagnostics.Trace.WriteLine(String.Format("A valid codec registry key was found ({0})!", data), System.Diagnostics.TraceLevel.Info);
                        validCodec = true;
                    }
                }
            }

            Evdador.Diagnostics.Trace.WriteLine(" -- Done: Finished testing msacm.l3acm codec -- ", System.Diagnostics.TraceLevel.Verbose);

            if (validCodec == true)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Testing audio compressors -- ", System.Diagnostics.TraceLevel.Verbose);

                bool useLame = UsingLameAudioEncoder;

                if (!useLame)
                {
                    string[] devices = Library.GetAudioCompressorNames();

                    if (devices.Length == 0)
                    {
                        Evdador.Diagnostics.Trace.WriteLine("No compressors found!",
                                                             System.Diagnostics.TraceLevel.Verbose);
                    }
                    else
                    {
                        Evdador.Diagnostics.Trace.WriteLine("Found the following compressors:",
                                                             System.Diagnostics.TraceLevel.Verbose);
                        // The loop keeps going after a match so every compressor name is written
                        // to the trace.
                        foreach (string device in devices)
                        {
                            if (device == MpegLayer3AudioEncoderName)
                            {
                                compressor = true;
                            }
                            Evdador.Diagnostics.Trace.WriteLine(device,
                                                                 System.Diagnostics.TraceLevel.Verbose);
                        }
                    }
                }
                else
                {
                    Evdador.Diagnostics.Trace.WriteLine("LAME Audio Encoder has been specified, make sure it exists.",
                                                         System.Diagnostics.TraceLevel.Verbose);
                    compressor = Library.LameAudioEncoderExists();
                    if (compressor)
                    {
                        Evdador.Diagnostics.Trace.WriteLine("LAME Audio Encoder does exist.",
                                                             System.Diagnostics.TraceLevel.Verbose);
                    }
                    else
                    {
                        Evdador.Diagnostics.Trace.WriteLine("LAME Audio Encoder does NOT exist!",
                                                             System.Diagnostics.TraceLevel.Verbose);
                    }
                }

                // Finding the compressor's name is not enough; it must also report output formats,
                // and that answer replaces the result of the name search.
                if (compressor && !useLame)
                {
                    Evdador.Diagnostics.Trace.WriteLine(" - Found an MP3 compressor, now determine if it can actually output. - ", System.Diagnostics.TraceLevel.Info);
                    compressor = Library.AudioCompressorSupportsOutputFormats(Mp3CompressorName);
                    if (compressor)
                    {
                        Evdador.Diagnostics.Trace.WriteLine("The MP3 compressor does support output formats.", System.Diagnostics.TraceLevel.Info);
                    }
                    else
                    {
                        Evdador.Diagnostics.Trace.WriteLine("The MP3 compressor does NOT support output formats.", System.Diagnostics.TraceLevel.Info);
                    }
                }

                Evdador.Diagnostics.Trace.WriteLine(" -- Done: Finished testing audio compressors -- ", System.Diagnostics.TraceLevel.Verbose);
            }
            return compressor;
        }

		/// <summary>
		/// Asks for a target file with MP3 and WAV filters. A file in use by a timeline offers a
		/// retry that calls Export again; an existing read-only file is refused; a .mp3 name
		/// repeats the MP3 checks from CanEncodeMp3. Only when every check passes does the sound
		/// controller export.
		/// </summary>
		private void Export()
		{
            if (exportButton.Enabled)
            {
                SaveFileDialog saveFileDialog = new SaveFileDialog();
                saveFileDialog.AddExtension = true;
                saveFileDialog.Filter = Sr.GetString("soundExportFilesMP3");
                saveFileDialog.DefaultExt = ".mp3";
                saveFileDialog.Filter += "|" + Sr.GetString("soundExportFilesWAV");
                saveFileDialog.OverwritePrompt = true;
                saveFileDialog.RestoreDirectory = true;

                if (SoundContainer != null)
                {
                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        string fileName = ApplicationController.GetFileNameFromSaveFileDialog(saveFileDialog);
                        if(!Timeline.FileInUse(fileName))
                        {
                            bool proceed = true;
                            FileInfo saveFile = new FileInfo(fileName);
                            // The read-only test is made only when the file already exists, so a
                            // new file name goes straight on to the extension check.
                            if (saveFile.Exists && (saveFile.Attributes & System.IO.FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                            {
                                Evdador.Diagnostics.Trace.WriteLine("User chose a readonly file.", System.Diagnostics.TraceLevel.Info);
                                string message = Sr.GetString("SaveFileDialog_ReadOnly_Text");
                                string caption = Sr.GetString("SaveFileDialog_ReadOnly_Title");
                                MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                proceed = false;
                            }
                            else if(saveFile.Extension.Equals(".mp3", StringComparison.OrdinalIgnoreCase))
                            {
                                // Check that the codec is available on this system and that the msacm.l3acm key is set
                                bool codecValid = false;
                                bool canEncodeMp3 = CanEncodeMp3(ref codecValid);
                                if(codecValid == false)
                                {
                                    Evdador.Diagnostics.Trace.WriteLine("The msacm.l3acm registry key is invalid", System.Diagnostics.TraceLevel.Info);
                                    MessageBox.Show(this, Sr.GetString("RecordingInvalidCodecRegistryKey"), Sr.GetString("Export_WriteFile_Failed_Title"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    proceed = false;
                                }
                                else if(canEncodeMp3 == false)
                                {
                                    Evdador.Diagnostics.Trace.WriteLine("No suitable audio compressor could be detected", System.Diagnostics.TraceLevel.Info);
                                    MessageBox.Show(this, Sr.GetString("noAudioCompressor"), Sr.GetString("Export_WriteFile_Failed_Title"),
                                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    proceed = false;
                                }
                            }
                            
                            if(proceed)
                            {
                                Evdador.Diagnostics.Trace.WriteLine("Exporting sound to file \"" + fileName + "\".", System.Diagnostics.TraceLevel.Info);
                                ApplicationController.Instance.SoundController.Export(fileName);
                            }
                        }
                        else
                        {
                            Evdador.Diagnostics.Trace.WriteLine("User chose a file that is currently in use.", System.Diagnostics.TraceLevel.Info);
                            string caption = Sr.GetString("FileInUseTitle");
                            string message = Sr.GetString("FileInUse");
                            DialogResult result = MessageBox.Show(
                                this, message, caption, MessageBoxButtons.OKCancel,
                                MessageBoxIcon.Warning);
                            if (result == DialogResult.OK)
                            {
                                // OK reopens the whole dialog through a fresh Export call; Cancel
                                // leaves without exporting.
                                Export();
                            }
                        }
                    }
                }
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Export (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(exportButton);
            }
		}

        /// <summary>
        /// Selection changes are refreshed through Invoke on the thread that owns this control,
        /// which also works when the desk raises the event from another thread.
        /// </summary>
        private void soundContainer_SelectionChanged(object sender, System.EventArgs e)
        {
            RefreshUIDelegate call = new RefreshUIDelegate(ApplicationController.Instance.RefreshUI);
            this.Invoke(call);
        }

        private void deleteButton_Click(object sender, System.EventArgs e)
        {
            this.Delete();
        }

        private void cropButton_Click(object sender, System.EventArgs e)
        {
            this.Crop();
        }

        private void importButton_Click(object sender, System.EventArgs e)
        {
            this.Import();
        }

		/// <summary>
		/// Starts the import on a background thread and then shows the progress bar on the UI
		/// thread. The worker waits 250 ms before it begins, and it hides the bar when it finishes.
		/// </summary>
		private void AddTrack(string fileName)
		{
            Thread worker = new Thread(new ParameterizedThreadStart(AddTrackThread));
            worker.IsBackground = true;
			worker.Start(fileName);
			string message = Sr.GetString("ImportingSoundFile");
			ShowProgressBar(message);
		}
		
        


        private void exportButton_Click(object sender, System.EventArgs e)
        {
            this.Export();	
        }

        private void clearSelectionButton_Click(object sender, System.EventArgs e)
        {
            this.ClearSelection();
        }

        private void titleToolStrip_TitleClick(object sender, System.EventArgs e)
        {
            this.OnEnter(EventArgs.Empty);
            if (titleToolStrip.TitleEnabled)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Sound Button -- ", System.Diagnostics.TraceLevel.Info);

                // The popup opens just below the title strip, converted to screen coordinates; its
                // rows take the strip's height.
                Point pTitleToolStrip = PointToScreen(new Point(titleToolStrip.Left, titleToolStrip.Bottom));
                SoundPopupMenu popupMenu = new SoundPopupMenu();
                popupMenu.Location = pTitleToolStrip;
                popupMenu.Size = new Size(100, 100);
                popupMenu.ItemHeight = titleToolStrip.Height;
                popupMenu.Deactivate += new EventHandler(popupMenu_Deactivate);
                popupMenu.ItemClicked += new PopupMenuItemClickedEventHandler(popupMenu_ItemClicked);
                popupMenu.Show(this);

                Evdador.Diagnostics.Trace.WriteLine(" -- Done (Sound Button) -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- " + titleToolStrip.Title + " Sound Button (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                titleToolStrip.ShowDisabledTextToolTip(ApplicationController.Instance.DisabledToolTip);
            }
        }

        /// <summary>
        /// Closing on deactivate makes the menu disappear as soon as focus leaves it; any open
        /// tooltips are cleared first.
        /// </summary>
        private void popupMenu_Deactivate(object sender, EventArgs e)
        {
            ApplicationController.Instance.EnabledToolTip.KillToolTip();
            ApplicationController.Instance.DisabledToolTip.KillToolTip();

            PopupMenu popupMenu = (PopupMenu)sender;
            popupMenu.Close();
        }

        /// <summary>
        /// Closes the menu and imports the file carried by the clicked item, but only if that file
        /// still exists; a missing file is skipped without a message.
        /// </summary>
        private void popupMenu_ItemClicked(object sender, PopupMenuItemClickedEventArgs e)
        {
            ApplicationController.Instance.ChapterController.SyncData();

            PopupMenu popupMenu = (PopupMenu)sender;
            string soundFileName = (string)e.MenuItem.Object;
            popupMenu.Close();
            if (System.IO.File.Exists(soundFileName))
            {
                this.AddTrack(soundFileName);
                ApplicationController.Instance.RefreshUI();
            }
        }

        /// <summary>
        /// Each time the desk reports a change, the sound controller syncs its data from it.
        /// </summary>
        private void mixingDesk_OnSyncData(object sender, MixingDeskControl.MixingDeskControlSyncDataEventArgs e)
        {
            ApplicationController.Instance.SoundController.SyncData();
        }

        /// <summary>
        /// Applies the master volume to the desk on every change while dragging. The undo record is
        /// taken later, on release.
        /// </summary>
        private void volumeTrackBar_ValueChanged(object sender, System.EventArgs e)
        {
            System.Windows.Forms.TrackBar statusControl = sender as System.Windows.Forms.TrackBar;

            if (statusControl != null)
            {
                this.SoundContainer.SetVolume(statusControl.Value);
            }
        }

        /// <summary>
        /// Release ends a slider change: at most one undo record if the value moved, then chapters
        /// are synced.
        /// </summary>
        private void volumeTrackBar_MouseUp(object sender, MouseEventArgs e)
        {
            this.volumeTrackBarChangeValueUndo();
            ApplicationController.Instance.ChapterController.SyncData();
        }

        /// <summary>
        /// Keyboard counterpart of the MouseUp handler; it runs for any key released on the slider,
        /// and an unchanged value pushes nothing.
        /// </summary>
        private void volumeTrackBar_KeyUp(object sender, KeyEventArgs e)
        {
            this.volumeTrackBarChangeValueUndo();
            ApplicationController.Instance.ChapterController.SyncData();
        }


        private void SetProgressHandle()
        {
            ProgressBar progressBar = ProgressBar.GetInstance();
            this.SoundContainer.SetProgressBarHandle(progressBar.Handle);
        }

        /// <summary>
        /// Progress messages are passed to the progress bar through Invoke, so the update runs on
        /// the thread that owns this control.
        /// </summary>
        private void SetProgressBarMessage(object sender, ProgressMessageEventArgs e)
        {
            ProgressBar progressBar = ProgressBar.GetInstance();
            UpdateMessageDelegate del = new UpdateMessageDelegate(progressBar.UpdateProgress);
            this.Invoke(del, e.Message);
        }

		/// <summary>
		/// The desk receives the progress bar's handle before the bar is shown at progress 0.
		/// AddTrackThread clears the handle with IntPtr.Zero once the import ends.
		/// </summary>
		private void ShowProgressBar(string message)
		{
			ProgressBar progressBar = ProgressBar.GetInstance();
			this.SoundContainer.SetProgressBarHandle(progressBar.Handle);
			progressBar.UpdateProgress(0, message);
			ProgressBar.ShowProgress(message, false);
		}

        /// <summary>
        /// Worker body for imports. After a 250 ms wait it adds the file to the current track and
        /// marks the sound edited and the episode Recorded. Bit rate, codec and other failures each
        /// show their own message. The finally block always hides the progress bar and clears the
        /// desk's progress handle, success or not.
        /// </summary>
        private void AddTrackThread(object threadParameter)
        {
            string fileName = (string)threadParameter;
			bool bSuccess = false;
			System.Threading.Thread.Sleep(250);
            try
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Add Track (Threaded) -- ", System.Diagnostics.TraceLevel.Info);
                Evdador.Diagnostics.Trace.WriteLine("Importing file \"" + fileName + "\".", System.Diagnostics.TraceLevel.Info);
                SoundContainer.AddTrackToCurrent(fileName);
                ApplicationController.Instance.SoundController.MarkSoundAsEdited();
                ApplicationController.Instance.EpisodeController.EpisodeStatus = Evdador.Xml.Podcasting.EpisodeStatus.Recorded;                
				bSuccess = true;
				Evdador.Diagnostics.Trace.WriteLine(" -- Done: added track -- ", System.Diagnostics.TraceLevel.Info);
            }
			catch(InvalidBitRateException ex)
			{
                Evdador.Diagnostics.Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);
				string caption = ApplicationController.Instance.ProductApplicationName;
				MessageBox.Show(Sr.GetString("InvalidWavBitRate", caption), Sr.GetString("ImportAudio"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
            catch(CodecException ex)
            {
                Evdador.Diagnostics.Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);
                string caption = ApplicationController.Instance.ProductApplicationName;
                MessageBox.Show(Sr.GetString("CodecMissingError", ex.Message), Sr.GetString("ImportAudio"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch(Exception ex)
            {
                Evdador.Diagnostics.Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);
                MessageBox.Show(Sr.GetString("InvalidImportAudio",fileName), Sr.GetString("ImportAudio"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
			finally
			{
				ProgressBar progressBar = ProgressBar.GetInstance();
				HideProgressBarDelegate hideDelegate = new HideProgressBarDelegate(progressBar.HideProgress);
				// Undo registration and chapter sync touch the UI, so they run through Invoke. The
				// undo record is registered only after a successful import, and chapter sync
				// errors are traced rather than thrown so the progress bar still gets hidden.
				this.Invoke((EventHandler)delegate(object sender, EventArgs e)
				{
					if (bSuccess)
						this.SoundContainer.RegisterUndoRecord();
                    try
                    {
                        ApplicationController.Instance.ChapterController.SyncData();
                        ApplicationController.Instance.ChapterController.SyncUserInterface();
                    }
                    catch (Exception exception)
                    {
                        Evdador.Diagnostics.Trace.WriteLine(exception, System.Diagnostics.TraceLevel.Error);
                    }
				}, this, EventArgs.Empty);
				this.Invoke(hideDelegate);
				this.SoundContainer.SetProgressBarHandle(IntPtr.Zero);
			}
        }

        /// <summary>
        /// Recomputes each button's DisabledText. When the UI is globally disabled and a button's
        /// name is not in the ignore list, it gets the shared reason; otherwise it gets a reason
        /// from the desk state, or an empty string. Tracks and the slider then follow the global
        /// flag, and tooltips are rebuilt when enabled.
        /// </summary>
        private void RefreshUserInterface()
        {
            // We have a common method of disabling/enabling the user interface through either the EnableUI or DisableUI method
            // Here I intercept the value, and set this windows to use it for refreshing.
            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.minimiseButton"))
            {
                minimiseButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                minimiseButton.DisabledText = "";
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.titleToolStrip"))
            {
                titleToolStrip.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                titleToolStrip.DisabledText = "";
            }


            // Example: during playback DisableUI ignores SoundGroupBox.playButton and
            // SoundGroupBox.stopButton, so these two fall back to their normal rules while the
            // other buttons show the playback reason.
            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.playButton"))
            {
                playButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                // Normal disabled behaviour
                if (SoundContainer.HasTrack())
                {
                    playButton.DisabledText = "";
                }
                else
                {
                    playButton.DisabledText = Sr.GetString("soundPlayButtonDisabled");
                }
            }

            // The stop button stays usable during the countdown, playback, pause or script
            // recording. m_countingDown covers the seconds before capture starts, when none of the
            // controller states is set yet.
            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.stopButton"))
            {
                stopButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                // Normal disabled behaviour
                if (m_countingDown || ApplicationController.Instance.SoundController.IsPlaying() ||
                    ApplicationController.Instance.SoundController.IsPaused() || ApplicationController.Instance.ScriptController.IsRecording)
                {
                    stopButton.DisabledText = "";
                }
                else
                {
                    stopButton.DisabledText = Sr.GetString("soundStopButtonDisabled");
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.recordButton"))
            {
                recordButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                // Normal Condition
                if (ApplicationController.Instance.ScriptController.IsRecording)
                {
                    recordButton.DisabledText = Sr.GetString("soundRecordButtonDisabled");
                }
                else
                {
                    recordButton.DisabledText = "";
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.addTrackButton"))
            {
                addTrackButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                addTrackButton.DisabledText = "";
            }
            
            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.deleteTrackButton"))
            {
                deleteTrackButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                // Example: with one track the delete track button gets its disabled text; with two
                // or more the text is empty.
                if (this.SoundContainer.GetTrackControls().Count <= 1)
                {
                    deleteTrackButton.DisabledText = Sr.GetString("soundDeleteTrackButtonDisabled");
                }
                else
                {
                    deleteTrackButton.DisabledText = "";
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.clearSelectionButton"))
            {
                clearSelectionButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                if (this.SoundContainer.CanClearSelection())
                {
                    clearSelectionButton.DisabledText = "";
                }
                else
                {
                    clearSelectionButton.DisabledText = Sr.GetString("soundClearSelectionButtonDisabled");
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.deleteButton"))
            {
                deleteButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                if (this.SoundContainer.CanEdit())
                {
                    deleteButton.DisabledText = "";
                }
                else
                {
                    deleteButton.DisabledText = Sr.GetString("soundDeleteButtonDisabled");
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.cropButton"))
            {
                cropButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                if (SoundContainer.CanCrop())
                {
                    cropButton.DisabledText = "";
                }
                else
                {
                    cropButton.DisabledText = Sr.GetString("soundCropButtonDisabled");
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.importButton"))
            {
                importButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                importButton.DisabledText = "";
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.exportButton"))
            {
                exportButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                if (SoundContainer.HasTrack())
                {
                    exportButton.DisabledText = "";
                }
                else
                {
                    exportButton.DisabledText = Sr.GetString("soundExportButtonDisabled");
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.zoomInButton"))
            {
                zoomInButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                // Zoom in lowers ZoomScale towards 1 and zoom out raises it towards 100, matching
                // the clamps in the zoom click handlers, so each button gets its disabled text at
                // its own end of that range.
                if (this.SoundContainer.ZoomScale <= 1)
                {
                    zoomInButton.DisabledText = Sr.GetString("SoundGroupBox_zoomInButton_Disabled");
                }
                else
                {
                    zoomInButton.DisabledText = "";
                }
            }

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.zoomOutButton"))
            {
                zoomOutButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                if (this.SoundContainer.ZoomScale >= 100)
                {
                    zoomOutButton.DisabledText = Sr.GetString("SoundGroupBox_zoomOutButton_Disabled");
                }
                else
                {
                    zoomOutButton.DisabledText = "";
                }
            }

            // Tracks are enabled first and then refreshed with the disabled flag, so the desk
            // settles each track's final state.
            this.SoundContainer.EnableTracks();
            this.SoundContainer.RefreshTracks(!this.EnableDisableUserInterface.EnableUserInterface);

            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.volumeTrackBar"))
            {
                volumeTrackBar.Enabled = false;
            }
            else
            {
                volumeTrackBar.Enabled = true;
            }
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                // SelectedTrack is zero based and the tooltips show it one based, so track 0
                // appears as 1.
                int soundTrackNumber = this.SoundContainer.SelectedTrack + 1;

                string minimiseButtonEnabledToolTip = Sr.GetString("SoundGroupBox_minimiseButton_ToolTip");
                string titleToolStripToolTip = Sr.GetString("SoundGroupBox_titleToolStrip_ToolTip", soundTrackNumber);
                string playButtonToolTip = Sr.GetString("SoundGroupBox_playButton_ToolTip");
                string recordButtonToolTip = Sr.GetString("SoundGroupBox_recordButton_ToolTip", soundTrackNumber);
                string clearSelectionButtonToolTip = Sr.GetString("SoundGroupBox_clearSelectionButton_ToolTip");
                string deleteButtonToolTip = Sr.GetString("SoundGroupBox_deleteButton_ToolTip");
                string cropButtonToolTip = Sr.GetString("SoundGroupBox_cropButton_ToolTip");
                string importButtonToolTip = Sr.GetString("SoundGroupBox_importButton_ToolTip", soundTrackNumber);
                string exportButtonToolTip = Sr.GetString("SoundGroupBox_exportButton_ToolTip");
                string addTrackButtonToolTip = Sr.GetString("SoundGroupBox_addTrackButton_ToolTip");
                string deleteTrackButtonToolTip = Sr.GetString("SoundGroupBox_deleteTrackButton_ToolTip", soundTrackNumber);
                string zoomInButtonToolTip = Sr.GetString("SoundGroupBox_zoomInButton_ToolTip");
                string zoomOutButtonToolTip = Sr.GetString("SoundGroupBox_zoomOutButton_ToolTip");
                string zoomTrackbarToolTip = Sr.GetString("SoundGroupBox_zoomTrackbar_ToolTip");

                titleToolStrip.SetToolTip(ApplicationController.Instance.EnabledToolTip, titleToolStripToolTip);

                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(minimiseButton, minimiseButtonEnabledToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(playButton, playButtonToolTip);
                // The stop button tooltip depends on the play state, so it is read from the desk
                // on every refresh rather than set once.
                if (this.SoundContainer.GetPlayState() == PlayState.Recording
                    || this.SoundContainer.GetPlayState() == PlayState.Rehearsing)
                {
                    string stopButtonRecordingToolTip = Sr.GetString("SoundGroupBox_stopButton_Recording_ToolTip");
                    ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(stopButton,
                                                                                        stopButtonRecordingToolTip);
                }
                else
                {
                    string stopButtonPlaybackToolTip = Sr.GetString("SoundGroupBox_stopButton_Playback_ToolTip");
                    ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(stopButton,
                                                                                        stopButtonPlaybackToolTip);
                }
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(recordButton, recordButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(clearSelectionButton, clearSelectionButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(deleteButton, deleteButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(cropButton, cropButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(importButton, importButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(exportButton, exportButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(addTrackButton, addTrackButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(deleteTrackButton, deleteTrackButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(zoomInButton, zoomInButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(zoomOutButton, zoomOutButtonToolTip);
            }
        }

        private void SoundController_RefreshUserInterface(object sender, EventArgs e)
        {
            RefreshUserInterface();
        }

        /// <summary>
        /// Hands the desk's composition data and the desk itself to the sound controller, so the
        /// controller works on the live desk.
        /// </summary>
        private void SoundController_SynchroniseData(object sender, System.EventArgs e)
        {
            if(this.SoundContainer != null)
            {
                ApplicationController.Instance.SoundController.CompositionData = this.SoundContainer.CompositionData;
                ApplicationController.Instance.SoundController.MixingDesk = this.SoundContainer;
            }
        }

        /// <summary>
        /// Pushes controller data into the desk. During undo it peeks the redo stack, during redo
        /// the undo stack; composition data is reloaded only when that stack has a top object that
        /// is not a WaveformForm. Outside undo and redo it is always reloaded. Chapters, the master
        /// volume slider and track visibility are refreshed every time.
        /// </summary>
        private void SoundController_SynchroniseUserInterface(object sender, System.EventArgs e)
        {
            if (this.SoundContainer != null)
            {
                bool setCompositionData = true;
                if (ApplicationController.Instance.Undoing || ApplicationController.Instance.Redoing)
                {
                    Stack<IUndoRedo> stackToLookAt = new Stack<IUndoRedo>();
                    if (ApplicationController.Instance.Undoing)
                    {
                        stackToLookAt = ApplicationController.Instance.UndoRedoManager.RedoObjects;
                    }
                    else if (ApplicationController.Instance.Redoing)
                    {
                        stackToLookAt = ApplicationController.Instance.UndoRedoManager.UndoObjects;
                    }

                    setCompositionData = false;

                    if (stackToLookAt.Count > 0)
                    {
                        IUndoRedo undoRedo = stackToLookAt.Peek();
                        setCompositionData = !(undoRedo is WaveformForm);
                    }
                }

                List<ChapterData> chapterData = ApplicationController.Instance.SoundController.GetChapterData();
                this.SoundContainer.ShowChapterTrack(chapterData);
                if (setCompositionData)
                {
                    CompositionData compositionData = ApplicationController.Instance.SoundController.CompositionData;
                    // The highlight setting is copied onto the data before it is applied, and the
                    // desk is flagged for rebuild so the new data is mixed afresh.
                    compositionData.ShowHighlights = ApplicationController.Instance.SoundController.ShowHighlights;
                    this.SoundContainer.MarkForRebuild();
                    this.SoundContainer.SetCompositionData(compositionData);
                }
                // Setting the slider raises ValueChanged, which sends the same master volume back
                // to the desk, but no undo record is taken because records are made only on
                // release.
                this.volumeTrackBar.Value = this.SoundContainer.CompositionData.MasterVolume;
                this.SoundContainer.ShowTracks();
            }
        }

        /// <summary>
        /// Stores the reason and a copy of the ignore list, then clears the enabled flag and
        /// redraws every button state.
        /// </summary>
        private void SoundController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
        {
            EnableDisableUserInterface.Reason = e.Reason;
            EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
            EnableDisableUserInterface.EnableUserInterface = false;
            RefreshUserInterface();
        }

        /// <summary>
        /// Clears the reason and the ignore list so every button falls back to its normal rule.
        /// </summary>
        private void SoundController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
        {
            EnableDisableUserInterface.Reason = "";
            EnableDisableUserInterface.Ignore = new List<string>();
            EnableDisableUserInterface.EnableUserInterface = true;
            RefreshUserInterface();
        }

        /// <summary>
        /// Answers the controller's request for the desk: GetCurrent is called and the desk is
        /// written into the event args, where the raiser reads it after the event returns.
        /// </summary>
        private void WaveformCreated(SoundCreatedEventArgs e)
        {
            SoundContainer.GetCurrent();
            e.MixingDesk = SoundContainer;
        }

        private void SoundController_SoundCreated(object sender, SoundCreatedEventArgs e)
        {
            WaveformCreated(e);
        }

        /// <summary>
        /// Thread variant of the same request. Control.Invoke blocks until WaveformCreated has run
        /// on the UI thread, so e.MixingDesk is set when the handler returns.
        /// </summary>
        private void SoundController_ThreadSoundCreated(object sender, SoundCreatedEventArgs e)
        {
            CreateNewTimelineDelegate createNewTimelineDelegate = new CreateNewTimelineDelegate(WaveformCreated);
            this.Invoke(createNewTimelineDelegate, new object[] { e });
        }

		/// <summary>
		/// Reapplies localized resources to the toolbar controls when the culture changes; the
		/// clear selection button takes the resource named clearSelectionButton.
		/// </summary>
		private void ApplicationController_CultureChanged(object sender, EventArgs e)
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundGroupBox));

			resources.ApplyResources(this.titleToolStrip, "titleToolStrip");
			resources.ApplyResources(this.importButton, "importButton");
			resources.ApplyResources(this.exportButton, "exportButton");
			resources.ApplyResources(this.recordButton, "recordButton");
			resources.ApplyResources(this.playButton, "playButton");
			resources.ApplyResources(this.stopButton, "stopButton");
			resources.ApplyResources(this.clearSelectionButton, "clearSelectionButton");
			resources.ApplyResources(this.deleteButton, "deleteButton");
			resources.ApplyResources(this.cropButton, "cropButton");
		}

		#endregion

		#region IUndoRedo Members

		/// <summary>
		/// Peeks the top value of the undo stack.
		/// </summary>
		public IUndoRecord PeekUndo()
		{
			// Stack.Peek throws InvalidOperationException when the stack is empty, so callers
			// should check before peeking; the same holds for PeekRedo.
			return this.m_undoStack.Peek();
		}

		/// <summary>
		/// Peeks the top value of the redo stack.
		/// </summary>
		public IUndoRecord PeekRedo()
		{
			return this.m_redoStack.Peek();
		}
		
		/// <summary>
		/// performRedo event.
		/// </summary>
		public event EventHandler PerformRedo
		{
			// Each public event forwards to its private event field, which the constructor has
			// already given the undo manager's handler.
			add
			{
				this.performRedo += value;
			}
			remove
			{
				this.performRedo -= value;
			}
		}

		/// <summary>
		/// PerformUndo event.
		/// </summary>
		public event EventHandler PerformUndo
		{
			add
			{
				this.performUndo += value;
			}
			remove
			{
				this.performUndo -= value;
			}
		}

		/// <summary>
		/// preRedRecordCreated event.
		/// </summary>
		public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
		{
			add
			{
				this.preRedoRecordCreated += value;
			}
			remove
			{
				this.preRedoRecordCreated -= value;
			}
		}

		/// <summary>
		/// PreUndoRecordCreated event.
		/// </summary>
		public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
		{
			add
			{
				this.preUndoRecordCreated += value;
			}
			remove
			{
				this.preUndoRecordCreated -= value;
			}
		}

		/// <summary>
		/// RedoRecordCreated event.
		/// </summary>
		public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
		{
			add
			{
				this.redoRecordCreated += value;
			}
			remove
			{
				this.redoRecordCreated -= value;
			}
		}

		/// <summary>
		/// UndoRecordCreated event
		/// </summary>
		public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
		{
			add
			{
				this.undoRecordCreated += value;
			}
			remove
			{
				this.undoRecordCreated -= value;
			}
		}


		/// <summary>
		/// Provides a virtual method for OnPreUndoRecordCreated event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			// Listeners can set Cancel on the args. Undo, Redo and the two change-recording
			// methods skip pushing their record when a listener does.
			if(this.preUndoRecordCreated != null)
				this.preUndoRecordCreated(this, e);
		}

		/// <summary>
		/// Provides a virtual method for OnPreRedoRecordCreated event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if(this.preRedoRecordCreated != null)
				this.preRedoRecordCreated(this, e);
		}

		/// <summary>
		/// Provides a virtual method for OnUndoRecordCreated event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if(this.undoRecordCreated != null)
				this.undoRecordCreated(this, e);
		}

		/// <summary>
		/// Provides a virtual method for OnRedoRecordCreated event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if(this.redoRecordCreated != null)
				this.redoRecordCreated(this, e);
		}

		/// <summary>
		/// Provides a virtual method for OnPeformUndo event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnPerformUndo(EventArgs e)
		{
			// With useEvent true, Undo and Redo only raise these events and leave the stack work
			// to whoever handles them.
			if(this.performUndo != null)
				this.performUndo(this, e);
		}

		/// <summary>
		/// Provides a virtual method for OnPerformRedo event.
		/// </summary>
		/// <param name="e">The event arguments.</param>
		protected virtual void OnPerformRedo(EventArgs e)
		{
			if(this.performRedo != null)
				this.performRedo(this, e);
		}

		/// <summary>
		/// Cleans the redo stack.
		/// </summary>
		public void CleanRedoStack()
		{
			this.m_redoStack.Clear();
		}

		/// <summary>
		/// Cleans the undo stack.
		/// </summary>
		public void CleanUndoStack()
		{
			this.m_undoStack.Clear();
		}

		/// <summary>
		/// Performs a redo on the next item on the undo stack.
		/// </summary>
		/// <param name="useEvent">True to generate a call to the redo events or simply access the object directly.</param>
		public void Redo(bool useEvent)
		{
			// With useEvent the handler decides. Otherwise the newest redo record is popped and
			// applied, and the inverse record it returns is pushed onto the undo stack unless a
			// listener cancels. An empty redo stack returns without doing anything.
			if(useEvent)
			{
				this.OnPerformRedo(System.EventArgs.Empty);
				return;
			}
			
			int numRecords = this.m_redoStack.Count;
			if(numRecords < 1)
				return;
			
			IUndoRecord redoRecord = this.m_redoStack.Pop();
			IUndoRecord undoRecord = redoRecord.Perform(this);
			
			// The record has already been applied before listeners are asked, so a cancel drops
			// only the inverse record, not the change.
			PreUndoRedoRecordCreatedEventArgs preUndo = new PreUndoRedoRecordCreatedEventArgs(false);
			this.OnPreUndoRecordCreated(preUndo);
			if(!preUndo.Cancel)
			{
				this.m_undoStack.Push(undoRecord);
				this.OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
			}
		}

		/// <summary>
		/// Redoes manually.
		/// </summary>
		public void Redo()
		{
			this.Redo(false);
		}

		/// <summary>
		/// Performs an undo on the next item on the undo stack.
		/// </summary>
		/// <param name="useEvent">True to generate a call to the undo events or simply access the object directly.</param>
		public void Undo(bool useEvent)
		{
			// Mirror of Redo with the stacks swapped. Example: the undo stack holds Volume 100 and
			// the slider reads 60; Perform sets the slider to 100 and returns Volume 60, which
			// lands on the redo stack.
			if(useEvent)
			{
				this.OnPerformUndo(System.EventArgs.Empty);
				return;
			}
			
			int numRecords = this.m_undoStack.Count;
			if(numRecords < 1)
				return;
			
			IUndoRecord undoRecord = this.m_undoStack.Pop();
			IUndoRecord redoRecord = undoRecord.Perform(this);
			
			PreUndoRedoRecordCreatedEventArgs preRedo = new PreUndoRedoRecordCreatedEventArgs(false);
			this.OnPreRedoRecordCreated(preRedo);
			if(!preRedo.Cancel)
			{
				this.m_redoStack.Push(redoRecord);
				this.OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
			}
		}

		/// <summary>
		/// Undoes manually.
		/// </summary>
		public void Undo()
		{
			this.Undo(false);	
		}

        private void deleteTrackButton_Click(object sender, EventArgs e)
        {
            DeleteCurrentTrack();
        }

        private void addTrackButton_Click(object sender, EventArgs e)
        {
            AddTrack();
        }

        /// <summary>
        /// Chapters are synced before the track is removed and again afterwards, then the sound is
        /// marked edited and the UI refreshed.
        /// </summary>
        private void DeleteCurrentTrack()
        {
            if (deleteTrackButton.Enabled)
            {
                ApplicationController.Instance.ChapterController.SyncData();
                SoundContainer.DeleteCurrentTrack();
                ApplicationController.Instance.SoundController.MarkSoundAsEdited();
                ApplicationController.Instance.ChapterController.SyncData();
                ApplicationController.Instance.ChapterController.SyncUserInterface();
                ApplicationController.Instance.RefreshUI();
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Track Delete (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(deleteTrackButton);
            }
        }

        /// <summary>
        /// Adds an empty track and selects it. Unlike an import it does not mark the sound edited
        /// or register an undo record here.
        /// </summary>
        private void AddTrack()
        {
            if (addTrackButton.Enabled)
            {
                ApplicationController.Instance.ChapterController.SyncData();
                TrackControl newTrack = SoundContainer.AddTrack();
                SoundContainer.SetSelectedTrack(newTrack);
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Track Add (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(addTrackButton);
            }
        }

        /// <summary>
        /// Zoom in steps ZoomScale down by 5 with a floor of 1: 100 becomes 95 and 3 becomes 1, not
        /// -2. The undo record is taken after the change by comparing with LastZoomLevel.
        /// </summary>
        private void zoomInButton_Click(object sender, EventArgs e)
        {
            if (zoomInButton.Enabled)
            {
                this.SoundContainer.ZoomScale = Math.Max(this.SoundContainer.ZoomScale - 5, 1);
                this.ZoomLevelChangeValueUndo();
                ApplicationController.Instance.RefreshUI();
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Zoom In (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(zoomInButton);
            }
        }

        /// <summary>
        /// Zoom out steps up by 5 with a ceiling of 100: 50 becomes 55 and 98 becomes 100.
        /// </summary>
        private void zoomOutButton_Click(object sender, EventArgs e)
        {
            if (zoomOutButton.Enabled)
            {
                this.SoundContainer.ZoomScale = Math.Min(this.SoundContainer.ZoomScale + 5, 100);
                this.ZoomLevelChangeValueUndo();
                ApplicationController.Instance.RefreshUI();
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- Zoom Out (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(zoomOutButton);
            }
        }

        private void zoomTrackbar_ValueChanged(object sender, EventArgs e)
        {
            System.Windows.Forms.TrackBar statusControl = sender as System.Windows.Forms.TrackBar;
            // Maps the trackbar inversely onto ZoomScale: value 1 gives 100 and value 100 gives 1.
            // No undo record is taken for this path.
            this.SoundContainer.ZoomScale = 100 - statusControl.Value + 1;
        }
		#endregion

		/// <summary>
		/// This method is called when the GroupBox is being disposed
		/// or finalised, to ensure all resources are freed up.
		/// </summary>
		/// <param name="disposing">
		/// <b>True</b> if managed objects should also be Disposed.
		/// False if unmanaged objects only should be Disposed.
		/// </param>
		protected override void Dispose( bool disposing )
		{
			// Only the components container is disposed here when disposing is true; the base
			// class then releases the control itself.
			if( disposing )
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Forms Designer generated code

		/// <summary>
		/// This method is required to support Forms Designer functionality.
		/// Do not attempt to modify it or use code editor to maintain it.
		/// </summary>
		private void InitializeComponent()
		{
            System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
            System.Drawing.Drawing2D.ColorBlend colorBlend2 = new System.Drawing.Drawing2D.ColorBlend();
            System.Drawing.Drawing2D.ColorBlend colorBlend3 = new System.Drawing.Drawing2D.ColorBlend();
            this.pauseStopButtons = new Evdador.Podium.Controls.PauseStopButtons();
            this.titleToolStrip = new Evdador.Podium.Controls.GroupBoxToolStrip();
            this.playButton = new Evdador.Podium.Controls.ToolStripPlayButton();
            this.stopButton = new Evdador.Podium.Controls.ToolStripStopButton();
            this.recordButton = new Evdador.Podium.Controls.ToolStripRecordButton();
            this.addTrackButton = new Evdador.Podium.Controls.ToolStripAddTrackButton();
            this.deleteTrackButton = new Evdador.Podium.Controls.ToolStripDeleteTrackButton();
            this.clearSelectionButton = new Evdador.Podium.Controls.ToolStripClearSelectionButton();
            this.deleteButton = new Evdador.Podium.Controls.ToolStripDeleteButton();
            this.cropButton = new Evdador.Podium.Controls.ToolStripCropButton();
            this.importButton = new Evdador.Podium.Controls.ToolStripImportButton();
            this.exportButton = new Evdador.Podium.Controls.ToolStripExportButton();
            this.zoomInButton = new Evdador.Podium.Controls.ToolStripZoomInButton();
            this.zoomOutButton = new Evdador.Podium.Controls.ToolStripZoomOutButton();
            this.volumeTrackBar = new System.Windows.Forms.TrackBar();
            this.countDown = new Evdador.Forms.CountDown();
            this.minimiseButton = new Evdador.Forms.GradientTextButton();
            this.soundPanel = new Evdador.Forms.UserControl();
            this.m_soundContainer = new Evdador.Podium.Controls.MixingDeskControl();
            this.titleToolStrip.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).BeginInit();
            this.soundPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pauseStopButtons
            // 
            this.pauseStopButtons.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152)))));
            this.pauseStopButtons.CanSize = false;
            this.pauseStopButtons.ClientSize = new System.Drawing.Size(142, 134);
            this.pauseStopButtons.ControlBox = false;
            this.pauseStopButtons.CornerRadius = 30;
            this.pauseStopButtons.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            colorBlend1.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(235)))), ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))))};
            colorBlend1.Positions = new float[] {
        0F,
        0.2985075F,
        0.8507463F,
        1F};
            this.pauseStopButtons.GradientInterpolation = colorBlend1;
            this.pauseStopButtons.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pauseStopButtons.Location = new System.Drawing.Point(0, 0);
            this.pauseStopButtons.Name = "pauseStopButtons";
            this.pauseStopButtons.Padding = new System.Windows.Forms.Padding(5);
            this.pauseStopButtons.ShowInTaskbar = false;
            this.pauseStopButtons.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.pauseStopButtons.Text = "BaseForm";
            this.pauseStopButtons.TitleVisible = false;
            this.pauseStopButtons.Visible = false;
            this.pauseStopButtons.PauseClicked += new System.EventHandler(this.pauseStopButtons_PauseClicked);
            this.pauseStopButtons.RecordClicked += new System.EventHandler(this.pauseStopButtons_RecordClicked);
            this.pauseStopButtons.StopClicked += new System.EventHandler(this.pauseStopButtons_StopClicked);
            // 
            // titleToolStrip
            // 
            this.titleToolStrip.AllowDrop = true;
            this.titleToolStrip.AutoSize = true;
            this.titleToolStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.titleToolStrip.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
            this.titleToolStrip.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.titleToolStrip.Controls.Add(this.playButton);
            this.titleToolStrip.Controls.Add(this.stopButton);
            this.titleToolStrip.Controls.Add(this.recordButton);
            this.titleToolStrip.Controls.Add(this.addTrackButton);
            this.titleToolStrip.Controls.Add(this.deleteTrackButton);
            this.titleToolStrip.Controls.Add(this.clearSelectionButton);
            this.titleToolStrip.Controls.Add(this.deleteButton);
            this.titleToolStrip.Controls.Add(this.cropButton);
            this.titleToolStrip.Controls.Add(this.importButton);
            this.titleToolStrip.Controls.Add(this.exportButton);
            this.titleToolStrip.Controls.Add(this.zoomInButton);
            this.titleToolStrip.Controls.Add(this.zoomOutButton);
            this.titleToolStrip.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleToolStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            colorBlend2.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))))};
            colorBlend2.Positions = new float[] {
        0F,
        0.5F,
        1F};
            this.titleToolStrip.GradientInterpolation = colorBlend2;
            this.titleToolStrip.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.titleToolStrip.Location = new System.Drawing.Point(31, 0);
            this.titleToolStrip.Margin = new System.Windows.Forms.Padding(0);
            this.titleToolStrip.Name = "titleToolStrip";
            this.titleToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.titleToolStrip.Size = new System.Drawing.Size(381, 32);
            this.titleToolStrip.TabIndex = 1;
            this.titleToolStrip.Title = "sound";
            this.titleToolStrip.TitleClick += new System.EventHandler(this.titleToolStrip_TitleClick);
            // 
            // playButton
            // 
            this.playButton.BackColor = System.Drawing.Color.Transparent;
            this.playButton.BorderColor = System.Drawing.Color.Transparent;
            this.playButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.playButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.playButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.playButton.DisabledImage = null;
            this.playButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.playButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.playButton.HoverImage = null;
            this.playButton.Location = new System.Drawing.Point(66, 6);
            this.playButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.playButton.Mnemonic = '\0';
            this.playButton.Name = "playButton";
            this.playButton.NormalImage = null;
            this.playButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.playButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.playButton.PressedImage = null;
            this.playButton.Size = new System.Drawing.Size(20, 20);
            this.playButton.TabIndex = 3;
            this.playButton.Click += new System.EventHandler(this.playButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.BackColor = System.Drawing.Color.Transparent;
            this.stopButton.BorderColor = System.Drawing.Color.Transparent;
            this.stopButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.stopButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.stopButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.stopButton.DisabledImage = null;
            this.stopButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.stopButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.stopButton.HoverImage = null;
            this.stopButton.Location = new System.Drawing.Point(92, 6);
            this.stopButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.stopButton.Mnemonic = '\0';
            this.stopButton.Name = "stopButton";
            this.stopButton.NormalImage = null;
            this.stopButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.stopButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.stopButton.PressedImage = null;
            this.stopButton.Size = new System.Drawing.Size(20, 20);
            this.stopButton.TabIndex = 4;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // recordButton
            // 
            this.recordButton.BackColor = System.Drawing.Color.Transparent;
            this.recordButton.BorderColor = System.Drawing.Color.Transparent;
            this.recordButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.recordButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.recordButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.recordButton.DisabledImage = null;
            this.recordButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.recordButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.recordButton.HoverImage = null;
            this.recordButton.Location = new System.Drawing.Point(118, 6);
            this.recordButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.recordButton.Mnemonic = '\0';
            this.recordButton.Name = "recordButton";
            this.recordButton.NormalImage = null;
            this.recordButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.recordButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.recordButton.PressedImage = null;
            this.recordButton.Size = new System.Drawing.Size(20, 20);
            this.recordButton.TabIndex = 2;
            this.recordButton.Click += new System.EventHandler(this.recordButton_Click);
            // 
            // addTrackButton
            // 
            this.addTrackButton.BackColor = System.Drawing.Color.Transparent;
            this.addTrackButton.BorderColor = System.Drawing.Color.Transparent;
            this.addTrackButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.addTrackButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.addTrackButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.addTrackButton.DisabledImage = null;
            this.addTrackButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.addTrackButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.addTrackButton.HoverImage = null;
            this.addTrackButton.Location = new System.Drawing.Point(144, 6);
            this.addTrackButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.addTrackButton.Mnemonic = '\0';
            this.addTrackButton.Name = "addTrackButton";
            this.addTrackButton.NormalImage = null;
            this.addTrackButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.addTrackButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.addTrackButton.PressedImage = null;
            this.addTrackButton.Size = new System.Drawing.Size(20, 20);
            this.addTrackButton.TabIndex = 5;
            this.addTrackButton.Click += new System.EventHandler(this.addTrackButton_Click);
            // 
            // deleteTrackButton
            // 
            this.deleteTrackButton.BackColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.BorderColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.deleteTrackButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.DisabledImage = null;
            this.deleteTrackButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.HoverImage = null;
            this.deleteTrackButton.Location = new System.Drawing.Point(170, 6);
            this.deleteTrackButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.deleteTrackButton.Mnemonic = '\0';
            this.deleteTrackButton.Name = "deleteTrackButton";
            this.deleteTrackButton.NormalImage = null;
            this.deleteTrackButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.deleteTrackButton.PressedImage = null;
            this.deleteTrackButton.Size = new System.Drawing.Size(20, 20);
            this.deleteTrackButton.TabIndex = 6;
            this.deleteTrackButton.Click += new System.EventHandler(this.deleteTrackButton_Click);
            // 
            // clearSelectionButton
            // 
            this.clearSelectionButton.BackColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.BorderColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.clearSelectionButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.DisabledImage = null;
            this.clearSelectionButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.HoverImage = null;
            this.clearSelectionButton.Location = new System.Drawing.Point(196, 6);
            this.clearSelectionButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.clearSelectionButton.Mnemonic = '\0';
            this.clearSelectionButton.Name = "clearSelectionButton";
            this.clearSelectionButton.NormalImage = null;
            this.clearSelectionButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.clearSelectionButton.PressedImage = null;
            this.clearSelectionButton.Size = new System.Drawing.Size(20, 20);
            this.clearSelectionButton.TabIndex = 7;
            this.clearSelectionButton.Click += new System.EventHandler(this.clearSelectionButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.BackColor = System.Drawing.Color.Transparent;
            this.deleteButton.BorderColor = System.Drawing.Color.Transparent;
            this.deleteButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.deleteButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.deleteButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.deleteButton.DisabledImage = null;
            this.deleteButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.deleteButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.deleteButton.HoverImage = null;
            this.deleteButton.Location = new System.Drawing.Point(222, 6);
            this.deleteButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.deleteButton.Mnemonic = '\0';
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.NormalImage = null;
            this.deleteButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.deleteButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.deleteButton.PressedImage = null;
            this.deleteButton.Size = new System.Drawing.Size(20, 20);
            this.deleteButton.TabIndex = 8;
            this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
            // 
            // cropButton
            // 
            this.cropButton.BackColor = System.Drawing.Color.Transparent;
            this.cropButton.BorderColor = System.Drawing.Color.Transparent;
            this.cropButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.cropButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.cropButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.cropButton.DisabledImage = null;
            this.cropButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.cropButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.cropButton.HoverImage = null;
            this.cropButton.Location = new System.Drawing.Point(248, 6);
            this.cropButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.cropButton.Mnemonic = '\0';
            this.cropButton.Name = "cropButton";
            this.cropButton.NormalImage = null;
            this.cropButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.cropButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.cropButton.PressedImage = null;
            this.cropButton.Size = new System.Drawing.Size(20, 20);
            this.cropButton.TabIndex = 9;
            this.cropButton.Click += new System.EventHandler(this.cropButton_Click);
            // 
            // importButton
            // 
            this.importButton.BackColor = System.Drawing.Color.Transparent;
            this.importButton.BorderColor = System.Drawing.Color.Transparent;
            this.importButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.importButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.importButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.importButton.DisabledImage = null;
            this.importButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.importButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.importButton.HoverImage = null;
            this.importButton.Location = new System.Drawing.Point(274, 6);
            this.importButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.importButton.Mnemonic = '\0';
            this.importButton.Name = "importButton";
            this.importButton.NormalImage = null;
            this.importButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.importButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.importButton.PressedImage = null;
            this.importButton.Size = new System.Drawing.Size(20, 20);
            this.importButton.TabIndex = 10;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // exportButton
            // 
            this.exportButton.BackColor = System.Drawing.Color.Transparent;
            this.exportButton.BorderColor = System.Drawing.Color.Transparent;
            this.exportButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.exportButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.exportButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.exportButton.DisabledImage = null;
            this.exportButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.exportButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.exportButton.HoverImage = null;
            this.exportButton.Location = new System.Drawing.Point(300, 6);
            this.exportButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.exportButton.Mnemonic = '\0';
            this.exportButton.Name = "exportButton";
            this.exportButton.NormalImage = null;
            this.exportButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.exportButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.exportButton.PressedImage = null;
            this.exportButton.Size = new System.Drawing.Size(20, 20);
            this.exportButton.TabIndex = 11;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // zoomInButton
            // 
            this.zoomInButton.BackColor = System.Drawing.Color.Transparent;
            this.zoomInButton.BorderColor = System.Drawing.Color.Transparent;
            this.zoomInButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.zoomInButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.zoomInButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.zoomInButton.DisabledImage = null;
            this.zoomInButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.zoomInButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.zoomInButton.HoverImage = null;
            this.zoomInButton.Location = new System.Drawing.Point(326, 6);
            this.zoomInButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.zoomInButton.Mnemonic = '\0';
            this.zoomInButton.Name = "zoomInButton";
            this.zoomInButton.NormalImage = null;
            this.zoomInButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.zoomInButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.zoomInButton.PressedImage = null;
            this.zoomInButton.Size = new System.Drawing.Size(20, 20);
            this.zoomInButton.TabIndex = 12;
            this.zoomInButton.Click += new System.EventHandler(this.zoomInButton_Click);
            // 
            // zoomOutButton
            // 
            this.zoomOutButton.BackColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.BorderColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.zoomOutButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.DisabledImage = null;
            this.zoomOutButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.HoverBorderColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.HoverImage = null;
            this.zoomOutButton.Location = new System.Drawing.Point(352, 6);
            this.zoomOutButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.zoomOutButton.Mnemonic = '\0';
            this.zoomOutButton.Name = "zoomOutButton";
            this.zoomOutButton.NormalImage = null;
            this.zoomOutButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.PressedBorderColor = System.Drawing.Color.Transparent;
            this.zoomOutButton.PressedImage = null;
            this.zoomOutButton.Size = new System.Drawing.Size(20, 20);
            this.zoomOutButton.TabIndex = 13;
            this.zoomOutButton.Click += new System.EventHandler(this.zoomOutButton_Click);
            // 
            // volumeTrackBar
            // 
            this.volumeTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.volumeTrackBar.BackColor = System.Drawing.SystemColors.Window;
            this.volumeTrackBar.Location = new System.Drawing.Point(505, 32);
            this.volumeTrackBar.Margin = new System.Windows.Forms.Padding(0);
            this.volumeTrackBar.Maximum = 100;
            this.volumeTrackBar.Name = "volumeTrackBar";
            this.volumeTrackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
            this.volumeTrackBar.Size = new System.Drawing.Size(45, 218);
            this.volumeTrackBar.TabIndex = 14;
            this.volumeTrackBar.TickFrequency = 10;
            this.volumeTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
            this.volumeTrackBar.Value = 100;
            this.volumeTrackBar.Visible = false;
            this.volumeTrackBar.ValueChanged += new System.EventHandler(this.volumeTrackBar_ValueChanged);
            // 
            // countDown
            // 
            this.countDown.Location = new System.Drawing.Point(1, 0);
            this.countDown.Name = "countDown";
            this.countDown.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(99)))), ((int)(((byte)(0)))));
            this.countDown.Size = new System.Drawing.Size(150, 150);
            this.countDown.StartCount = 3;
            this.countDown.StopCount = 1;
            this.countDown.TabIndex = 0;
            this.countDown.TabStop = false;
            this.countDown.Visible = false;
            this.countDown.Started += new System.EventHandler(this.Countdown_Started);
            this.countDown.Aborted += new System.EventHandler(this.countDown_Aborted);
            this.countDown.Finished += new System.EventHandler(this.Countdown_Finished);
            // 
            // minimiseButton
            // 
            this.minimiseButton.AutoSize = false;
            this.minimiseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.minimiseButton.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
            this.minimiseButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.minimiseButton.DisabledBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.minimiseButton.DisabledBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            colorBlend3.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))))};
            colorBlend3.Positions = new float[] {
        0F,
        0.5F,
        1F};
            this.minimiseButton.GradientInterpolation = colorBlend3;
            this.minimiseButton.HoverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.minimiseButton.HoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.minimiseButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.minimiseButton.Location = new System.Drawing.Point(0, 0);
            this.minimiseButton.Margin = new System.Windows.Forms.Padding(0);
            this.minimiseButton.Name = "minimiseButton";
            this.minimiseButton.PressedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.minimiseButton.PressedBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.minimiseButton.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.Shadow = true;
            this.minimiseButton.ShadowColor = System.Drawing.Color.White;
            this.minimiseButton.Size = new System.Drawing.Size(32, 32);
            this.minimiseButton.TabIndex = 0;
            this.minimiseButton.Text = "-";
            this.minimiseButton.Click += new System.EventHandler(this.minimiseButton_Click);
            // 
            // soundPanel
            // 
            this.soundPanel.AllowDrop = true;
            this.soundPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.soundPanel.BackColor = System.Drawing.SystemColors.Window;
            this.soundPanel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.soundPanel.Controls.Add(this.m_soundContainer);
            this.soundPanel.Controls.Add(this.countDown);
            this.soundPanel.Location = new System.Drawing.Point(0, 31);
            this.soundPanel.Margin = new System.Windows.Forms.Padding(0);
            this.soundPanel.Name = "soundPanel";
            this.soundPanel.Padding = new System.Windows.Forms.Padding(3, 8, 3, 8);
            this.soundPanel.Size = new System.Drawing.Size(550, 219);
            this.soundPanel.TabIndex = 16;
            // 
            // m_soundContainer
            // 
            this.m_soundContainer.AllowDrop = true;
            this.m_soundContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_soundContainer.BackColor = System.Drawing.SystemColors.Window;
            this.m_soundContainer.CreateUndoRecords = false;
            this.m_soundContainer.Location = new System.Drawing.Point(1, 1);
            this.m_soundContainer.Margin = new System.Windows.Forms.Padding(0);
            this.m_soundContainer.Name = "m_soundContainer";
            this.m_soundContainer.SelectionChanged = null;
            this.m_soundContainer.Size = new System.Drawing.Size(548, 217);
            this.m_soundContainer.SyncData = null;
            this.m_soundContainer.TabIndex = 17;
            this.m_soundContainer.ZoomScale = 100;
            // 
            // SoundGroupBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.minimiseButton);
            this.Controls.Add(this.titleToolStrip);
            this.Controls.Add(this.soundPanel);
            this.Controls.Add(this.volumeTrackBar);
            this.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.Name = "SoundGroupBox";
            this.Size = new System.Drawing.Size(550, 250);
            this.titleToolStrip.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).EndInit();
            this.soundPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        /// <summary>
        /// Container for designer components, disposed in Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Evdador.Podium.Controls.GroupBoxToolStrip titleToolStrip;
        private Evdador.Podium.Controls.ToolStripImportButton importButton;
        private Evdador.Podium.Controls.ToolStripExportButton exportButton;
        private Evdador.Podium.Controls.ToolStripRecordButton recordButton;
        private Evdador.Podium.Controls.ToolStripPlayButton playButton;
        private Evdador.Podium.Controls.ToolStripStopButton stopButton;
        private Evdador.Podium.Controls.ToolStripClearSelectionButton clearSelectionButton;
        private Evdador.Podium.Controls.ToolStripDeleteButton deleteButton;
        private Evdador.Podium.Controls.ToolStripCropButton cropButton;
        /// <summary>
        /// Master volume slider, range 0 to 100 and starting at 100. It is created hidden, and its
        /// value is mirrored into the desk on every change.
        /// </summary>
        private System.Windows.Forms.TrackBar volumeTrackBar;
        /// <summary>
        /// Counts from 3 down to 1 before recording. Its Started, Aborted and Finished events set
        /// m_countingDown and start capture.
        /// </summary>
        private Evdador.Forms.CountDown countDown;
        private Evdador.Forms.GradientTextButton minimiseButton;
        /// <summary>
        /// Holds the desk and the countdown, so the countdown can take the desk's place in the same
        /// area while the desk is hidden.
        /// </summary>
        private Evdador.Forms.UserControl soundPanel;
        /// <summary>
        /// Separate floating window shown over the desk while recording. Its pause, resume and stop
        /// clicks call back into this panel.
        /// </summary>
        private Evdador.Podium.Controls.PauseStopButtons pauseStopButtons;
        private Evdador.Podium.Controls.ToolStripAddTrackButton addTrackButton;
        private Evdador.Podium.Controls.ToolStripDeleteTrackButton deleteTrackButton;
        private Evdador.Podium.Controls.ToolStripZoomInButton zoomInButton;
        private Evdador.Podium.Controls.ToolStripZoomOutButton zoomOutButton;

    }
}
