/*
 * Implements the sound panel: a group box holding a waveform view, a volume-envelope control, a
 * master-volume track bar and a tool strip of play, stop, record, edit, import and export buttons.
 * Each user action goes through a private method such as Play, Stop, Record, Delete, Crop, Import
 * or Export. The method checks the matching button's Enabled state, works on the waveform, then
 * marks the sound edited and resyncs chapters through the application controller singleton.
 * Recording happens in two stages: Record checks the codec, compressor and input devices and
 * starts a countdown, Countdown_Finished starts capture, and Stop ends it. Two copy methods keep
 * the waveform's volume data and the envelope's points in step, and the sound controller's
 * synchronise events move timeline data between this box and the controller. Master-volume changes
 * have their own local undo and redo stacks, while waveform and envelope undo events go to the
 * shared undo manager.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Evdador.Diagnostics;
using Evdador.Forms;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;
using Evdador.Xml.Podcasting;
using Evdador.DirectShow;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Controls
{
  class SoundGroupBox : GroupBox, IUndoRedo
  {
    #region Class Variables and Constants

    private const string LameAudioEncoderName = "LAME Audio Encoder";
    /// <summary>
    /// Encoder name passed to waveform.RecordStart in Countdown_Finished whenever
    /// UsingLameAudioEncoder is false.
    /// </summary>
    private const string MpegLayer3AudioEncoderName = "MPEG Layer-3";

    /// <summary>Used to store the name of the mp3 compressor that is installed with the "LAME" software.</summary>
    private const string Mp3CompressorName = "MPEG Layer-3";

    /// <summary>
    /// Win32 key-down message codes; ProcessCmdKey routes only these two to ProcessKeyDown, so
    /// key-up and character messages go straight to the base class.
    /// </summary>
    private const int WM_KEYDOWN = 0x0100;
    private const int WM_SYSKEYDOWN = 0x0104;

    /// <summary>
    /// Track bar value as of the last volume undo step; on mouse or key up it is compared with the
    /// current value to decide whether a new undo record is needed.
    /// </summary>
    private int m_lastVolume = 0;

    /// <summary>
    /// Local stacks for master-volume undo records only; waveform and envelope edits reach the
    /// shared undo manager through the forwarded events instead.
    /// </summary>
    private Stack<IUndoRecord> m_undoStack;
    private Stack<IUndoRecord> m_redoStack;

    /// <summary>
    /// True while a left-button drag on the panel is inside the waveform's vertical band, so
    /// soundPanel_MouseMove can refresh the UI once when the drag leaves that band.
    /// </summary>
    private bool m_insideWaveform = false;
    /// <summary>
    /// Set and cleared by the countdown's Started, Finished and Aborted events;
    /// RefreshUserInterface reads it to keep the stop button usable during the countdown.
    /// </summary>
    private bool m_countingDown = false;

    #endregion // Class Variables and Constants

    #region Properties

    /// <summary>
    /// Returns false, so Record looks for the compressor named Mp3CompressorName and
    /// Countdown_Finished records with MpegLayer3AudioEncoderName rather than
    /// Clsid.LameAudioEncoder.
    /// </summary>
    static bool UsingLameAudioEncoder
    {
      get
      {
        return false;
      }
    }

    /// <summary>
    /// Public so VolumeUndoRecord.Perform can set it after restoring a volume; the next undo
    /// comparison then does not see the restored value as a user change.
    /// </summary>
    public int LastVolume
    {
      get { return m_lastVolume; }
      set { m_lastVolume = value; }
    }

    #endregion // Properties

    #region Constructor / Destructor / Dispose

    /// <summary>
    /// Constructor
    /// </summary>
    public SoundGroupBox()
    {
      m_undoStack = new Stack<IUndoRecord>();
      m_redoStack = new Stack<IUndoRecord>();

      // Required for Windows Form Designer support
      InitializeComponent();

      // The box and every visible child accept drops and route DragEnter, DragDrop and DragLeave
      // to the same three handlers, so a file dropped anywhere on the box is passed to the
      // application controller in the same way.
      this.AllowDrop = true;
      titleToolStrip.AllowDrop = true;
      soundPanel.AllowDrop = true;
      volumeControl.AllowDrop = true;
      waveform.AllowDrop = true;
      volumeTrackBar.AllowDrop = true;

      this.DragEnter += new DragEventHandler(Control_DragEnter);
      this.DragDrop += new DragEventHandler(Control_DragDrop);
      this.DragLeave += new EventHandler(Control_DragLeave);
      titleToolStrip.DragEnter += new DragEventHandler(Control_DragEnter);
      titleToolStrip.DragDrop += new DragEventHandler(Control_DragDrop);
      titleToolStrip.DragLeave += new EventHandler(Control_DragLeave);
      soundPanel.DragEnter += new DragEventHandler(Control_DragEnter);
      soundPanel.DragDrop += new DragEventHandler(Control_DragDrop);
      soundPanel.DragLeave += new EventHandler(Control_DragLeave);
      volumeControl.DragEnter += new DragEventHandler(Control_DragEnter);
      volumeControl.DragDrop += new DragEventHandler(Control_DragDrop);
      volumeControl.DragLeave += new EventHandler(Control_DragLeave);
      waveform.DragEnter += new DragEventHandler(Control_DragEnter);
      waveform.DragDrop += new DragEventHandler(Control_DragDrop);
      waveform.DragLeave += new EventHandler(Control_DragLeave);
      volumeTrackBar.DragEnter += new DragEventHandler(Control_DragEnter);
      volumeTrackBar.DragDrop += new DragEventHandler(Control_DragDrop);
      volumeTrackBar.DragLeave += new EventHandler(Control_DragLeave);

      // The waveform stays hidden until a track exists; AddTrackThread and
      // SoundController_SynchroniseUserInterface make it visible.
      waveform.Visible = false;

      #region UndoRedo Events

      // Waveform undo events go straight to the shared undo manager; this box only hears back
      // through UndoRedoCompleteEvent, where it refreshes the envelope points and chapters.
      waveform.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
      waveform.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
      waveform.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
      waveform.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
      waveform.PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
      waveform.PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

      waveform.UndoRedoCompleteEvent += new UndoRedoCompleteHandler(this.waveform_UndoRedoCompleteEvent) ;

      // The envelope control reports its undo records to the same manager.
      volumeControl.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
      volumeControl.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
      volumeControl.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
      volumeControl.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
      volumeControl.PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
      volumeControl.PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

      // This box's own undo events are wired to the manager too. volumeTrackBarChangeValueUndo,
      // Undo and Redo raise them for master-volume changes, so the track bar joins the shared
      // history.
      PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
      PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
      UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
      RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
      PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
      PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);
      #endregion // UndoRedo Events

      // Track bar undo records are created only when the user releases the mouse or a key, not on
      // every ValueChanged, so one drag becomes one undo step.
      volumeTrackBar.MouseUp += new MouseEventHandler(volumeTrackBar_MouseUp);
      volumeTrackBar.KeyUp += new KeyEventHandler(volumeTrackBar_KeyUp);

      #region Event Handlers

      // The sound controller drives this box through these events: UI refresh, data sync in both
      // directions, waveform creation on the UI thread or a worker thread, progress text, UI
      // enable and disable, and export errors.
      ApplicationController.Instance.SoundController.RefreshUserInterface += new EventHandler(this.SoundController_RefreshUserInterface);
      ApplicationController.Instance.SoundController.SynchroniseData += new EventHandler(this.SoundController_SynchroniseData);
      ApplicationController.Instance.SoundController.SynchroniseUserInterface += new EventHandler(this.SoundController_SynchroniseUserInterface);
      ApplicationController.Instance.SoundController.SoundCreated += new SoundCreatedEventHandler(this.SoundController_SoundCreated);
      ApplicationController.Instance.SoundController.SoundCreatedThread += new SoundCreatedEventHandler(this.SoundController_ThreadSoundCreated);
      ApplicationController.Instance.SoundController.ProgressMessageEvent += new ProgressMessageEventHandler(SetProgressBarMessage);
      ApplicationController.Instance.SoundController.DisableUserInterface += new DisableUserInterfaceEventHandler(SoundController_DisableUserInterface);
      ApplicationController.Instance.SoundController.EnableUserInterface += new EnableUserInterfaceEventHandler(SoundController_EnableUserInterface);
      ApplicationController.Instance.SoundController.ExportError += new SoundController.ExportErrorEventHandler(SoundController_ExportError);

      #endregion // Event Handlers

      // Runs after InitializeComponent because the buttons are created there.
      this.InitialiseToolStripButtons();

      ApplicationController.Instance.CultureChanged += new EventHandler(ApplicationController_CultureChanged);
      
      // To make the waveform selectable if a mouse down is below
      // it and we select it if the mouse has been dragged over it.
      this.soundPanel.MouseMove += new MouseEventHandler(soundPanel_MouseMove);
      this.soundPanel.MouseDown += new MouseEventHandler(soundPanel_MouseDown);
      this.soundPanel.MouseUp += new MouseEventHandler(soundPanel_MouseUp);

      // New and open share one handler, which resets LastVolume so loading a document creates no
      // volume undo record.
      ApplicationController.Instance.NewCompleted += new EventHandler(this.ApplicationController_NewOrOpenCompleted);
      ApplicationController.Instance.OpenCompleted += new EventHandler(this.ApplicationController_NewOrOpenCompleted);
      // Seeds LastVolume with the designer value of 100, so the first user change produces an undo
      // record holding 100.
      this.LastVolume = volumeTrackBar.Value;

      // Hidden until there is sound; Paste, Stop, AddTrackThread and the synchronise handlers set
      // its visibility later.
      this.volumeControl.Visible = false;
      // Moving or deleting an envelope point pushes the points to the waveform at once.
      this.volumeControl.VolumeControlPointMoved += new VolumeControlPointMovedEventHandler(this.volumeControl_VolumeControlPointMoved);
      this.volumeControl.VolumeControlPointDeleted += new VolumeControlPointDeletedEventHandler(this.volumeControl_VolumeControlPointDeleted);
    }
    #endregion // Constructor / Destructor / Dispose

    #region Event Handlers

    private void ApplicationController_NewOrOpenCompleted(object sender, EventArgs e)
    {
      // Takes care of what happens after new or open.
      // The current volume becomes the last volume so that
      // no volume undo record is created by new or open.

      if (volumeTrackBar.InvokeRequired)
      {
        // Invoke blocks until the UI thread has run the delegate, so LastVolume is updated before
        // the completion event returns to whoever raised it.
        volumeTrackBar.Invoke(new EventHandler(delegate(object invokeSender, EventArgs invokeE)
        {
          LastVolume = volumeTrackBar.Value;
        }
        ));
      }
      else
      {
        LastVolume = volumeTrackBar.Value;
      }
    }

    /// <summary>
    /// Shows the message from the event args modally, with the product name as title; this box
    /// raises no export error itself.
    /// </summary>
    private void SoundController_ExportError(object sender, SoundController.ExportErrorEventArgs e)
    {
      string title = ApplicationController.Instance.ProductApplicationName;

      MessageBox.Show(this, e.Message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
    }
    #region OnApplicationFontChanged
    protected override void OnApplicationFontChanged(EventArgs e)
    {
      base.OnApplicationFontChanged(e);
    }
    #endregion // OnApplicationFontChanged

    #region Control_DragEnter
    /// <summary>
    /// Handles the <see cref="Control.DragEnter"/> event for all <see cref="Control"/>
    /// children.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="DragEventArgs"/> object that contains the event data.
    /// </param>
    private void Control_DragEnter(object sender, DragEventArgs e)
    {
      ApplicationController.Instance.DoDragEnter(e);
    } // Control_DragEnter
    #endregion // Control_DragEnter

    #region Control_DragDrop
    /// <summary>
    /// Handles the <see cref="Control.DragDrop"/> event for all <see cref="Control"/>
    /// children.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="DragEventArgs"/> object that contains the event data.
    /// </param>
    private void Control_DragDrop(object sender, DragEventArgs e)
    {
      // Passes this box's parent rather than the sender, so it makes no difference which child
      // received the drop.
      ApplicationController.Instance.DoDragDrop(e, this.Parent);
    } // Control_DragDrop
    #endregion // Control_DragDrop

    #region Control_DragLeave
    /// <summary>
    /// Handles the <see cref="Control.DragLeave"/> event for all <see cref="Control"/>
    /// children.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="EventArgs"/> object that contains the event data.
    /// </param>
    private void Control_DragLeave(object sender, EventArgs e)
    {
      ApplicationController.Instance.DoDragLeave();
    } // Control_DragLeave
    #endregion // Control_DragLeave

    #region waveform_UndoRedoCompleteEvent
    /// <summary>
    /// Runs after the waveform applies an undo or redo. The waveform's volume data may have
    /// changed, so the envelope points are rebuilt from it before the sound is marked edited and
    /// chapters are resynced.
    /// </summary>
    private void waveform_UndoRedoCompleteEvent(object sender, EventArgs e)
    {
      this.SetVolumeControlPointsFromWaveformVolume() ;

      ApplicationController.Instance.SoundController.MarkSoundAsEdited();
      ApplicationController.Instance.ChapterController.SyncData();
      ApplicationController.Instance.ChapterController.SyncUserInterface();
    }
    #endregion // waveform_UndoRedoCompleteEvent

    #region volumeControl_VolumeControlPointMoved
    /// <summary>
    /// Points flow from the envelope control into the waveform here;
    /// SetVolumeControlPointsFromWaveformVolume copies the other way.
    /// </summary>
    private void volumeControl_VolumeControlPointMoved(object sender, VolumeControlPointMovedEventArgs e)
    {
      this.SetWaveformVolumeFromVolumeControlPoints() ;
      ApplicationController.Instance.SoundController.MarkSoundAsEdited();
      ApplicationController.Instance.SoundController.MarkVolumeControlAsEdited(true);
    } // volumeControl_VolumeControlPointMoved
    #endregion // volumeControl_VolumeControlPointMoved

    #region volumeControl_VolumeControlPointDeleted
    /// <summary>
    /// Same path as a move: the remaining points replace the waveform's volume data, and both the
    /// sound and the volume control are marked edited.
    /// </summary>
    private void volumeControl_VolumeControlPointDeleted(object sender, VolumeControlPointDeletedEventArgs e)
    {
      this.SetWaveformVolumeFromVolumeControlPoints() ;
      ApplicationController.Instance.SoundController.MarkSoundAsEdited();
      ApplicationController.Instance.SoundController.MarkVolumeControlAsEdited(true);
    } // volumeControl_VolumeControlPointDeleted
    #endregion // volumeControl_VolumeControlPointDeleted

    #region soundPanel_MouseDown
    private void soundPanel_MouseDown(object sender, MouseEventArgs e)
    {
      // Only the left button is handled; the mask test means a press with other buttons also held
      // still counts.
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
      {
        if (waveform != null)
        {
          // A press left of the waveform and within its vertical span clears the selection.
          // Coordinates are in soundPanel space, which matches the waveform's Left, Top and Bottom
          // because it is a direct child of the panel.
          if (e.X < waveform.Left && e.Y > waveform.Top && e.Y < waveform.Bottom)
          {
            waveform.SetSelection(0, 0);
          }
        }
      }
    }
    #endregion // soundPanel_MouseDown

    #region soundPanel_MouseMove
    private void soundPanel_MouseMove(object sender, MouseEventArgs e)
    {
      bool bLeftMouseDown = (e.Button & MouseButtons.Left) == MouseButtons.Left;
      if (bLeftMouseDown)
      {
        // Only Y is tested, so a drag to the left or right of the waveform still reaches it. For
        // example, with the waveform at (10,116), panel point (5,150) becomes client point (-5,34)
        // after the screen conversion.
        if (waveform != null &&
            (e.Y > waveform.Top) &&
            (e.Y < waveform.Bottom))
        {
          m_insideWaveform = true;
          Point ptScreen = soundPanel.PointToScreen(e.Location);
          Point ptClient = waveform.PointToClient(ptScreen);
          MouseEventArgs fakeE = new MouseEventArgs(e.Button, e.Clicks, ptClient.X, ptClient.Y, e.Delta);
          // The waveform gets a copy of the event in its own client coordinates, so its selection
          // code can treat the drag as if it had started inside it.
          waveform.OutsideDragStarted(fakeE);
        }
        else
        {
          // Leaving the band after being inside triggers one RefreshUI; further moves outside do
          // nothing because the flag is then false.
          if (m_insideWaveform)
          {
            ApplicationController.Instance.RefreshUI();
            Console.WriteLine("Refresh " + e.Location.ToString());
          }
          m_insideWaveform = false;
        }
      }
    }
    #endregion // soundPanel_MouseMove

    #region soundPanel_MouseUp
    /// <summary>
    /// Ends an outside drag the same way: a left-button release within the waveform's vertical band
    /// is converted to waveform coordinates and forwarded, then the UI refreshes.
    /// </summary>
    private void soundPanel_MouseUp(object sender, MouseEventArgs e)
    {
      if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
      {
        if (waveform != null)
        {
          if (e.Y > waveform.Top && e.Y < waveform.Bottom)
          {
            Point ptScreen = soundPanel.PointToScreen(e.Location);
            Point ptClient = waveform.PointToClient(ptScreen);
            MouseEventArgs fakeE = new MouseEventArgs(e.Button, e.Clicks, ptClient.X, ptClient.Y, e.Delta);
            waveform.OutsideMouseUp(fakeE);
            ApplicationController.Instance.RefreshUI();
          }
        }
      }
    }
    #endregion // soundPanel_MouseUp
    /// <summary>
    /// Determine if the sound is playing.
    /// </summary>
    /// <returns>True when playing.</returns>
    private bool IsPlaying()
    {
      // Checks both the normal play state and the temporary timeline's state, so the result is
      // also true while that timeline runs.
      if (waveform != null)
      {
        PlayState ps = waveform.GetPlayState();
        if (ps == PlayState.Running || waveform.GetPlayStateTempTimeline() == PlayState.Running)
        {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Determine if the sound is paused.
    /// </summary>
    /// <returns>True when paused.</returns>
    private bool IsPaused()
    {
      if (waveform != null)
      {
        PlayState ps = waveform.GetPlayState();
        if (ps == PlayState.Paused || waveform.GetPlayStateTempTimeline() == PlayState.Paused)
        {
          return true;
        }
      }
      return false;
    }
    #endregion //Event Handlers

    #region Methods

    #region Undo/Redo

    #region volumeTrackBarChangeValueUndo
    /// <summary>
    /// Creates at most one undo record per gesture. Example: LastVolume is 100 and the user drags
    /// to 60 and releases; a record holding 100 is pushed, the manager is told, and LastVolume
    /// becomes 60. A release with no net change, such as dragging back to 100, creates nothing.
    /// </summary>
    private void volumeTrackBarChangeValueUndo()
    {
      if ((volumeTrackBar != null) && (LastVolume != volumeTrackBar.Value))
      {
        // Listeners may set Cancel; the constructor flag is true here and false in Undo and Redo.
        PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs(true);
        this.OnPreUndoRecordCreated(e);
        if (!e.Cancel)
        {
          VolumeUndoRecord record = new VolumeUndoRecord();
          record.Volume = this.LastVolume;
          m_undoStack.Push(record);

          this.OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
        }
        // Updated even when the record was cancelled, so the skipped change is not folded into the
        // next record.
        this.LastVolume = volumeTrackBar.Value;
      }
    }
    #endregion // volumeTrackBarChangeValueUndo
    #endregion // Undo/Redo

    #region Accessor Methods

    /// <summary>
    /// Cut is offered exactly when copy is, because both read waveform.CanCopy.
    /// </summary>
    public override bool CanCut
    {
      get
      {
        return (waveform.CanCopy());
      }
    }

    public override bool CanCopy
    {
      get
      {
         return (waveform.CanCopy());
      }
    }

    /// <summary>
    /// Depends only on the clipboard holding the sound format, not on the waveform's state.
    /// </summary>
    public override bool CanPaste
    {
      get
      {
        return ClipboardManager.ContainsSound;
      }
    }

    /// <summary>
    /// The cut region's timeline data goes to the clipboard under the sound format name. The undo
    /// record is registered after the cut, and chapters are resynced because the timeline changed.
    /// </summary>
    public override void Cut()
    {
      //Perform cut.
      string nameFormat = ClipboardManager.SoundClipboardObject.Format.Name;

      // Create clipboard object.
      ClipboardManager.SoundClipboardObject clipboardObject = new ClipboardManager.SoundClipboardObject();
      clipboardObject.TimelineData = waveform.Cut(false);

      //Register undo data.
      waveform.RegisterUndoRecord();

      ApplicationController.Instance.SoundController.MarkSoundAsEdited();

      //Store copied data to clipboard.
      ClipboardManager.AddObject(clipboardObject, nameFormat);

      ApplicationController.Instance.ChapterController.SyncData();
      ApplicationController.Instance.ChapterController.SyncUserInterface();
    } // Cut

    /// <summary>
    /// Unlike Cut, copying leaves the waveform unchanged, so no undo record is registered and the
    /// sound is not marked edited.
    /// </summary>
    public override void Copy()
    {
      //Perform Copy.
      string nameFormat = ClipboardManager.SoundClipboardObject.Format.Name;

      // Create clipboard object.
      ClipboardManager.SoundClipboardObject clipboardObject = new ClipboardManager.SoundClipboardObject();
      clipboardObject.TimelineData = waveform.Copy();
      //Store copied data to clipboard.
      ClipboardManager.AddObject(clipboardObject, nameFormat);

      ApplicationController.Instance.ChapterController.SyncData();
      ApplicationController.Instance.ChapterController.SyncUserInterface();
    } // Copy

    /// <summary>
    /// Reads the sound-format object back from the clipboard; a null result leaves the waveform and
    /// everything else unchanged.
    /// </summary>
    public override void Paste()
    {
      DataFormats.Format format = ClipboardManager.SoundClipboardObject.Format;
      ClipboardManager.SoundClipboardObject clipboardObject = ClipboardManager.GetObject<ClipboardManager.SoundClipboardObject>(format);
      if (clipboardObject != null)
      {
        // Register undo data.
        waveform.RegisterUndoRecord() ;
        waveform.Paste(clipboardObject.TimelineData, false);
        //Show volume control
        volumeControl.Visible = true;

        ApplicationController.Instance.SoundController.MarkSoundAsEdited();
        // Envelope points are rebuilt from the waveform after the paste, and the episode status
        // goes back to Draft.
        SetVolumeControlPointsFromWaveformVolume();
        ApplicationController.Instance.EpisodeController.EpisodeStatus = EpisodeStatus.Draft;

        ApplicationController.Instance.ChapterController.SyncData();
        ApplicationController.Instance.ChapterController.SyncUserInterface();
        ApplicationController.Instance.RefreshUI() ;
      }
    } // Paste

    /// <summary>
    /// Fails only when CanPlaySpecifiedChapters(0) is false. The message takes the episode number
    /// as CurrentIndex plus one, so index 2 shows as 3, followed by the episode title.
    /// </summary>
    public override ValidationResult Validate()
    {
      // check that there is sound to play
      ValidationResult result = default(ValidationResult);

      if (!ApplicationController.Instance.ChapterController.CanPlaySpecifiedChapters(0))
      {
        string sFormat = Sr.GetString("Sound_Validate_NoSounds");
        string sMessage = string.Format(sFormat, ApplicationController.Instance.EpisodeController.CurrentIndex + 1, ApplicationController.Instance.EpisodeController.Title);
        result.ValidationFailedReason = sMessage;
      }

      return result;
    } // Validate
    #endregion // Accessor Methods

    #region Helper Methods

    /// <summary>
    /// Sets the enabled image on the eight tool strip buttons; it is called after
    /// InitializeComponent has created them.
    /// </summary>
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
    }

    protected override void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
    {
      base.OnApplicationColoursChanged(sender, e);
    }

    protected override void OnUpdateApplicationColours()
    {
      base.OnUpdateApplicationColours();
    } // OnUpdateApplicationColours

    /// <summary>
    /// Performs all duties required by <see cref="OnApplicationColoursChanged"/>
    /// for <see cref="ToolStrip"/> controls.
    /// </summary>
    protected override void OnUpdateToolStripColours()
    {
      // Call the base class method to update all colours.
      base.OnUpdateToolStripColours();

      // Update our special colours.
      minimiseButton.BackColor = ApplicationColours.Instance.ToolStripLight;
      minimiseButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
      minimiseButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
      minimiseButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
      minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
      minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
      minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
    } // OnUpdateToolStripColours

    /// <summary>
    /// Performs all duties required by <see cref="OnApplicationColoursChanged"/>
    /// for <see cref="Border"/> controls.
    /// </summary>
    protected override void OnUpdateBorderColours()
    {
      // Call the base class method to update all colours.
      base.OnUpdateBorderColours();

      // Update our special colours.
      minimiseButton.ForeColor = ApplicationColours.Instance.TextColour;
      minimiseButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
      minimiseButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
      minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
      minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
      minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
      minimiseButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
      minimiseButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
      // An alpha of 128 out of 255 draws these borders at about half opacity over the normal
      // border colour.
      minimiseButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
      minimiseButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
      minimiseButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
      soundPanel.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
    } // OnUpdateBorderColours

    #region ToolStrip Buttons
    /// <summary>
    /// The Enabled check keeps a disabled button from raising the minimise event; the verbose trace
    /// records the ignored click.
    /// </summary>
    private void minimiseButton_Click(object sender, EventArgs e)
    {
      if (minimiseButton.Enabled)
      {
        Trace.WriteLine(" -- Sound Minimise -- ", System.Diagnostics.TraceLevel.Info);
        OnMinimiseClick(e);
        Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
      }
      else
      {
        Trace.WriteLine(" -- Sound Minimise (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
      }
    }

    private void playButton_Click(object sender, EventArgs e)
    {
      Play();
    }

    private void StartCountdown()
    {
      // Sizes the countdown from the panel height and centres it. Example: a 505 by 219 panel with
      // padding 10 on every side and no countdown padding gives a 199 by 199 countdown at
      // (153,10), since 505/2 - 199/2 = 252 - 99 and 219/2 - 199/2 = 109 - 99.
      countDown.Size = new Size(soundPanel.Height - soundPanel.Padding.Vertical - countDown.Padding.Horizontal,
                                     soundPanel.Height - soundPanel.Padding.Vertical - countDown.Padding.Vertical);
                         countDown.Location = new Point(soundPanel.Width / 2 - countDown.Width / 2,
                                                  soundPanel.Height / 2 - countDown.Height / 2);

      // Starting raises Started, which sets m_countingDown; recording begins only when Finished
      // fires.
      countDown.Start();
    }

    /// <summary>
    /// Called from Stop, so stopping also ends a countdown still in progress and hides the pause
    /// and stop buttons.
    /// </summary>
    private void StopCountdown()
    {
      pauseStopButtons.Visible = false;
      countDown.Stop();
    }

    private void Countdown_Started(object sender, EventArgs e)
    {
      m_countingDown = true;
    }

    private void countDown_Aborted(object sender, EventArgs e)
    {
      m_countingDown = false;
    }

    /// <summary>
    /// Runs when the countdown completes. It centres the pause and stop buttons over the panel in
    /// screen coordinates, starts script recording, focuses the script box and then starts capture
    /// on the waveform.
    /// </summary>
    private void Countdown_Finished(object sender, EventArgs e)
    {
      m_countingDown = false;
      Point location = new Point(soundPanel.Width / 2 - pauseStopButtons.Width / 2,
                                 soundPanel.Height / 2 - pauseStopButtons.Height / 2);
      pauseStopButtons.Location = this.PointToScreen(location);

      pauseStopButtons.Show(this);

      ApplicationController.Instance.ScriptController.RecordScript();
      ApplicationController.Instance.ScriptController.ScriptBox.Focus();
      try
      {
        // UsingLameAudioEncoder returns false, so the encoder-name branch is the one taken.
        if (UsingLameAudioEncoder)
        {
          waveform.RecordStart(Clsid.LameAudioEncoder);
        }
        else
        {
          waveform.RecordStart(MpegLayer3AudioEncoderName);
        }
      }
      catch (WavDestException e1)
      {
        // If capture cannot start, Stop clears the countdown and script state, chapters resync,
        // and the user gets a message. A FileNotFoundException inside the WavDestException selects
        // a different message from other causes.
        Trace.WriteLine(e1, TraceLevel.Error);
        Stop();
        ApplicationController.Instance.ChapterController.SyncData();
        ApplicationController.Instance.ChapterController.SyncUserInterface();
        string message = Sr.GetString("UnknownError");
        if (e1.InnerException != null && e1.InnerException is FileNotFoundException)
        {
          message = Sr.GetString("WaveformWavdestNotFound");
        }
        else
        {
          message = Sr.GetString("WaveformWavdestError");
        }
        string title = ApplicationController.Instance.ProductApplicationName;
        MessageBox.Show(this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
      catch (Exception ee)
      {
        // Any other failure gets the same cleanup and a generic error message.
        Trace.WriteLine(ee, TraceLevel.Error);
        Stop();
        ApplicationController.Instance.ChapterController.SyncData();
        ApplicationController.Instance.ChapterController.SyncUserInterface();
        string title = ApplicationController.Instance.ProductApplicationName;
        MessageBox.Show(this, Sr.GetString("UnknownError"), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    private void recordButton_Click(object sender, EventArgs e)
    {
      Record();
    }

    /// <summary>
    /// Stop handles both recording and playback, so the floating stop button and the toolbar stop
    /// button share it.
    /// </summary>
    private void pauseStopButtons_StopClicked(object sender, EventArgs e)
    {
      Stop();
    }

    /// <summary>
    /// This and the pause handler both call waveform.RecordPause; they differ only in whether
    /// script recording is resumed or paused.
    /// </summary>
    private void pauseStopButtons_RecordClicked(object sender, EventArgs e)
    {
      Trace.WriteLine(" -- Sound Pause -- ", System.Diagnostics.TraceLevel.Info);
      waveform.RecordPause();
      ApplicationController.Instance.ScriptController.ResumeScriptRecording();
      Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
    }

    private void pauseStopButtons_PauseClicked(object sender, EventArgs e)
    {
      Trace.WriteLine(" -- Sound Pause -- ", System.Diagnostics.TraceLevel.Info);
      waveform.RecordPause();
      ApplicationController.Instance.ScriptController.PauseScriptRecording();
      Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
    }

    private void stopButton_Click(object sender, EventArgs e)
    {
      Stop();
    }

    /// <summary>
    /// Override to handle audio/video player shortcut keys.
    /// </summary>
    /// <param name="msg">
    /// The Message to process.
    /// </param>
    /// <param name="keyData">
    /// A <see cref="Keys"/> value representing the key to process.
    /// </param>
    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
      // Only key-down messages are offered to ProcessKeyDown; returning true consumes the key so
      // it does not reach the focused control as a normal KeyDown.
      if (msg.Msg == WM_KEYDOWN || msg.Msg == WM_SYSKEYDOWN)
      {
        if (ProcessKeyDown(keyData))
          return true;
      }

      return base.ProcessCmdKey(ref msg, keyData);
    } // ProcessCmdKey

    /// <summary>
    /// KeyEventArgs.KeyCode carries no modifier bits, so on this path delta stays 1 and only the
    /// unmodified cases can match. Ctrl and Shift combinations are handled through ProcessCmdKey,
    /// whose keyData includes modifiers.
    /// </summary>
    void waveform_KeyDown(object sender, KeyEventArgs e)
    {
      this.ProcessKeyDown(e.KeyCode);
    }

    /// <summary>
    /// Acts only while the waveform has keyboard focus, and returns whether the key was handled.
    /// </summary>
    private bool ProcessKeyDown(Keys keys)
    {
      int delta = 1;

      if (waveform.Focused) // we check if Waveform has keyboard focus.
      {
        // Holding Control makes the cue step ten times larger. Example: Ctrl+Left gives
        // MoveCuePoint(-10, CuePoint.Start), while plain Left gives -1.
        if ((keys & Keys.Control) == Keys.Control)
          delta = 10;

        // The switch compares the whole value including modifiers, so each accepted combination is
        // listed as its own case. Unlisted combinations such as Alt+Left fall through and return
        // false.
        switch (keys)
        {
          // time shifted audio player controls.
          case Keys.F3:
          case Keys.MediaPlayPause:
            Play();
            return true;

          case Keys.F4:
          case Keys.MediaStop:
            Stop();
            return true;

          case Keys.F5:
            this.Record();
            return true;

          case Keys.MediaPreviousTrack:
            ClearSelection();
            return true;

          case Keys.Delete:
            Delete();
            return true;

          case Keys.MediaNextTrack:
            SkipTimeOrChapter();
            return true;

          // Left and Right move the start cue, Shift with them moves the selection cue, and Down
          // and Up move the end cue; Right and Up use a positive step, Left and Down a negative
          // one.
          case Keys.Left:
          case Keys.Left | Keys.Control:
            waveform.MoveCuePoint(-delta, CuePoint.Start);
            ApplicationController.Instance.RefreshUI();
            return true;

          case Keys.Right:
          case Keys.Right | Keys.Control:
            waveform.MoveCuePoint(delta, CuePoint.Start);
            ApplicationController.Instance.RefreshUI();
            return true;

          case Keys.Left | Keys.Shift:
          case Keys.Left | Keys.Shift | Keys.Control:
            waveform.MoveCuePoint(-delta, CuePoint.Selection);
            ApplicationController.Instance.RefreshUI();
            return true;

          case Keys.Right | Keys.Shift:
          case Keys.Right | Keys.Shift | Keys.Control:
            waveform.MoveCuePoint(delta, CuePoint.Selection);
            ApplicationController.Instance.RefreshUI();
            return true;

          case Keys.Down:
          case Keys.Down | Keys.Control:
            waveform.MoveCuePoint(-delta, CuePoint.End);
            ApplicationController.Instance.RefreshUI();
            return true;

          case Keys.Up:
          case Keys.Up | Keys.Control:
            waveform.MoveCuePoint(delta, CuePoint.End);
            ApplicationController.Instance.RefreshUI();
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

          // Selects from 0 to waveform.Width, the control's width.
          case Keys.A | Keys.Control:
            waveform.SetSelection(0, waveform.Width);
            ApplicationController.Instance.RefreshUI();
            return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Each IfPossible wrapper checks the matching Can property first, so a keyboard shortcut does
    /// nothing when its operation is unavailable.
    /// </summary>
    private void CutIfPossible()
    {
      if (this.CanCut)
        Cut();
    } // CutIfPossible

    private void CopyIfPossible()
    {
      if (this.CanCopy)
        Copy();
    } // CopyIfPossible

    private void PasteIfPossible()
    {
      if (this.CanPaste)
        Paste();
    } // PasteIfPossible

    /// <summary>
    /// Play toggles: a playing sound is paused, and a paused or stopped one plays. While recording,
    /// it returns right after the trace without touching the UI.
    /// </summary>
    private void Play()
    {
      if (playButton.Enabled)
      {
        Trace.WriteLine(" -- Sound Play -- ", System.Diagnostics.TraceLevel.Info);
        if (ApplicationController.Instance.SoundController.Recording)
        {
          return;
        }
        try
        {
          if (ApplicationController.Instance.SoundController.Playing)
          {
            ApplicationController.Instance.SoundController.Pause();
          }
          else if (ApplicationController.Instance.SoundController.Paused || ApplicationController.Instance.SoundController.Stopped)
          {
            ApplicationController.Instance.SoundController.Play();
          }

          // Disables the rest of the UI but keeps play and stop working, using the
          // SoundGroupBox-qualified names that RefreshUserInterface checks against Ignore. This
          // also runs after a pause, not only after play.
          List<string> Ignore = new List<string>();
          Ignore.Add("SoundGroupBox.playButton");
          Ignore.Add("SoundGroupBox.stopButton");
          ApplicationController.Instance.DisableUI(Sr.GetString("SoundGroupBox_playButton_DisableUI"), Ignore);
          ApplicationController.Instance.RefreshUI();
          Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
        }
        // this can happen if you try to playback a sound immediately after stopping,
        // while it is still waiting to finish responding to the stopping action.
        catch (NullReferenceException e1)
        {
          Trace.WriteLine(e1);
        }
        catch (FileNotFoundException e1)
        {
          Trace.WriteLine(e1);
          string sMessage = string.Format(Sr.GetString("PlayFileNotFound"), e1.FileName);
          string sTitle = Sr.GetString("PlayError");
          MessageBox.Show(sMessage, sTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
      }
      else
      {
        // A click on a disabled button shows the disabled tooltip on it instead of acting; Stop,
        // Record, ClearSelection, Delete, Crop, Import and Export follow the same pattern.
        Trace.WriteLine(" -- Sound Play (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(playButton);
      }
    }

    /// <summary>
    /// Ends recording, playback or a pending countdown. The play state is read before the script
    /// and countdown are stopped, and that state decides which branch below runs.
    /// </summary>
    private void Stop()
    {
      if (stopButton.Enabled)
      {
        Trace.WriteLine(" -- Sound Stop -- ", System.Diagnostics.TraceLevel.Info);

        if (waveform != null)
        {
          PlayState ps = waveform.GetPlayState();
          // The script controller returns an ArrayList when the script stops; RecordStop receives
          // it when a recording ends.
          ArrayList list = ApplicationController.Instance.ScriptController.StopScript();
          this.StopCountdown();

          // Record hides the waveform during the countdown and capture; every stop path shows it
          // again here.
          waveform.Show();

          // A running or paused temporary timeline means a recording is ending. It is finalised
          // with the script list, registered for undo, the episode is set to Draft, and the
          // envelope and chapters are refreshed.
          if (ps == PlayState.TempTimelineRunning || ps == PlayState.TempTimelinePaused)
          {
            try
            {
              waveform.RecordStop(list) ;
              waveform.RegisterUndoRecord();

              ApplicationController.Instance.EpisodeController.EpisodeStatus = EpisodeStatus.Draft;
              ApplicationController.Instance.SoundController.MarkSoundAsEdited();
              SetVolumeControlPointsFromWaveformVolume();
              ApplicationController.Instance.ChapterController.SyncData();
              ApplicationController.Instance.ChapterController.SyncUserInterface();
            }
            catch (Exception ee)
            {
              // On failure the volume control is shown only if sounds remain, and a generic error
              // appears; the UI is still re-enabled below.
              Trace.WriteLine(ee, TraceLevel.Error);
              this.volumeControl.Visible = ApplicationController.Instance.SoundController.HasSounds();
              string title = ApplicationController.Instance.ProductApplicationName;
              MessageBox.Show(this, Sr.GetString("UnknownError"), title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
          }
          else
          {
            // Plain playback just stops through the sound controller, and the volume control's
            // visibility follows whether sounds exist.
            ApplicationController.Instance.SoundController.Stop();
            this.volumeControl.Visible = ApplicationController.Instance.SoundController.HasSounds();
          }
        }

        // Runs whether or not the waveform exists, and reverses the DisableUI from Play or Record.
        ApplicationController.Instance.EnableUI();

        Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
        ApplicationController.Instance.RefreshUI();
      }
      else
      {
        Trace.WriteLine(" -- Sound Stop (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(stopButton);
      }
    }

    /// <summary>
    /// Recording needs three checks to pass in order. The Drivers32 "msacm.l3acm" value must name
    /// l3codeca.acm or l3codecp.acm, compared case-insensitively, and that path must exist (a bare
    /// file name is looked for in the system directory). A compressor named exactly
    /// Mp3CompressorName must be listed and support output formats. At least one audio input
    /// device must be found. Each later check runs only if the earlier ones passed.
    /// </summary>
    private void Record()
    {
      if (recordButton.Enabled)
      {
        #region Check codec exists
        // Used to determine if the mp3 codec registry key is valid.
        bool bMsacmL3AcmValid = false;

        // Used to determine if any mp3 compressor was detected.
        bool bCompressorValid = false;

        // Contains the names of any detected audio input devices.
        string[] audioInputDeviceNames = new string[0];


        #region Determine if Msacm.l3acm is valid
        Trace.WriteLine(" -- Testing msacm.l3acm Codec -- ", System.Diagnostics.TraceLevel.Verbose);

        // Determine if the codec is properly registered.
        RegistryKey rootKey = Registry.LocalMachine;
        // Opened read-only; the value is read and the key is closed straight away.
        RegistryKey drivers32Key = rootKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Drivers32", false);
        // A missing value returns the empty default, and the as cast turns a non-string value into
        // null; both leave bMsacmL3AcmValid false.
        string Msacm = (drivers32Key.GetValue("msacm.l3acm", "") as string);
        drivers32Key.Close();
        if (!String.IsNullOrEmpty(Msacm))
        {
          string file = Msacm;
          // A bare file name is resolved against the system directory, so l3codecp.acm becomes the
          // system directory joined with that name; a rooted path is checked as it stands.
          if (!Path.IsPathRooted(file))
          {
            file = Path.Combine(Environment.SystemDirectory, file);
          }
          // Only the lowercased file-name part is compared, while File.Exists uses the full
          // resolved path kept in file.
          Msacm = Path.GetFileName(Msacm).ToLower();
          if (Msacm == "l3codeca.acm" || Msacm == "l3codecp.acm")
          {
            if (File.Exists(file))
            {
              Trace.WriteLine(String.Format("A valid codec registry key was found ({0})!", Msacm), System.Diagnostics.TraceLevel.Info);
              bMsacmL3AcmValid = true;
            }
          }
        }
        Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Verbose);
        #endregion // Determine if Msacm.l3acm is valid

        #region Determine if compressor exists
        if (bMsacmL3AcmValid)
        {
          Trace.WriteLine(" -- Testing Audio Compressors -- ", System.Diagnostics.TraceLevel.Verbose);
          // Read once into a local, so the branch choice and the later output-format test agree.
          bool usingLameAudioEncoder = UsingLameAudioEncoder;
          if (!usingLameAudioEncoder)
          {
            string[] compressorNames = Library.GetAudioCompressorNames();
            if (compressorNames.Length == 0)
            {
              Trace.WriteLine("No compressors found!", System.Diagnostics.TraceLevel.Verbose);
            }
            else
            {
              Trace.WriteLine("Found the following compressors:", System.Diagnostics.TraceLevel.Verbose);
              foreach (string s in compressorNames)
              {
                // An exact, case-sensitive match on the name; every name found is still traced.
                if (s == Mp3CompressorName)
                {
                  bCompressorValid = true;
                }
                Trace.WriteLine(s, System.Diagnostics.TraceLevel.Verbose);
              }
            }
          }
          else
          {
            Trace.WriteLine("LAME Audio Encoder has been specified, make sure it exists.", System.Diagnostics.TraceLevel.Verbose);
            bCompressorValid = Library.LameAudioEncoderExists();
            if (bCompressorValid)
            {
              Trace.WriteLine("LAME Audio Encoder does exist.", System.Diagnostics.TraceLevel.Verbose);
            }
            else
            {
              Trace.WriteLine("LAME Audio Encoder DOES NOT exist!", System.Diagnostics.TraceLevel.Verbose);
            }
          }
          // Output formats are tested only on the named-compressor path; on the other path
          // Library.LameAudioEncoderExists alone decides.
          if (bCompressorValid && !usingLameAudioEncoder)
          {
            Trace.WriteLine(" - Found an mp3 compressor, now determine if it can actually output. - ", System.Diagnostics.TraceLevel.Info);
            bCompressorValid = Library.AudioCompressorSupportsOutputFormats(Mp3CompressorName);
            if (bCompressorValid)
            {
              Trace.WriteLine("The mp3 compressor does support output formats.", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
              Trace.WriteLine("The mp3 compressor DOES NOT support output formats.", System.Diagnostics.TraceLevel.Info);
            }
          }
          Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Verbose);
        }
        #endregion // Determine if compressor exists

        #region Determine if audio input device exists
        if (bCompressorValid)
        {
          Trace.WriteLine(" -- Testing Audio Input Devices -- ", System.Diagnostics.TraceLevel.Verbose);
          audioInputDeviceNames = Library.GetAudioInputDeviceNames();
          // Device names are traced only when the trace switch is at Verbose; the list itself is
          // always kept for the final check.
          if (Trace.Switch.Level == System.Diagnostics.TraceLevel.Verbose)
          {
            if (audioInputDeviceNames.Length == 0)
            {
              Trace.WriteLine("No devices found!", System.Diagnostics.TraceLevel.Verbose);
            }
            else
            {
              Trace.WriteLine("Found the following devices:", System.Diagnostics.TraceLevel.Verbose);
              foreach (String s in audioInputDeviceNames)
              {
                Trace.WriteLine(s, System.Diagnostics.TraceLevel.Verbose);
              }
            }
          }
          Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Verbose);
        }
        #endregion // Determine if audio input device exists
        #endregion // Check codec exists

        Trace.WriteLine(" -- Sound Record -- ", System.Diagnostics.TraceLevel.Info);

        // All three checks passed, but capture does not start here. The waveform and volume
        // control are hidden and the countdown starts; Countdown_Finished begins recording when it
        // ends.
        if (audioInputDeviceNames.Length > 0 && bCompressorValid != false && bMsacmL3AcmValid != false)
        {
          if (waveform != null)
          {
            waveform.Hide();
            volumeControl.Visible = false;

            StartCountdown();

            List<string> Ignore = new List<string>();
            Ignore.Add("SoundGroupBox.stopButton");
            // Only the stop button stays usable during the countdown and recording.
            ApplicationController.Instance.DisableUI(Sr.GetString("SoundGroupBox_recordButton_DisableUI"), Ignore);
          }
        }
        else if (bMsacmL3AcmValid == false)
        {
          // Messages report the first check that failed. Later checks are skipped after a failure,
          // so an invalid codec also leaves bCompressorValid false; the order of these branches
          // puts the codec message first.
          Trace.WriteLine("The msacm.l3acm registry key is invalid", System.Diagnostics.TraceLevel.Info);
          MessageBox.Show(this, Sr.GetString("RecordingInvalidCodecRegistryKey"), Sr.GetString("RecordingErrorTitle"),
                          MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else if (bCompressorValid == false)
        {
          Trace.WriteLine("No suitable audio compressor could be detected", System.Diagnostics.TraceLevel.Info);
          MessageBox.Show(this, Sr.GetString("noAudioCompressor"), Sr.GetString("RecordingErrorTitle"),
                          MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        else
        {
          Trace.WriteLine("No audio input devices were detected", System.Diagnostics.TraceLevel.Info);
          MessageBox.Show(this, Sr.GetString("noAudioInputDevices"), Sr.GetString("RecordingErrorTitle"),
                          MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
      }
      else
      {
        Trace.WriteLine(" -- Sound Record (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(recordButton);
      }
    }

    /// <summary>
    /// Clears the selection by setting an empty 0-to-0 range, the same call soundPanel_MouseDown
    /// uses.
    /// </summary>
    private void ClearSelection()
    {
      if (clearSelectionButton.Enabled)
      {
        Trace.WriteLine(" -- Sound Clear Selection -- ", System.Diagnostics.TraceLevel.Info);
        if (waveform != null)
        {
          waveform.SetSelection(0, 0);
        }

        Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
        ApplicationController.Instance.RefreshUI();
      }
      else
      {
        Trace.WriteLine(" -- Sound Clear Selection (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(clearSelectionButton);
      }
    }

    /// <summary>
    /// Bound to the next-track media key; it writes its start and done trace lines and changes no
    /// state.
    /// </summary>
    private void SkipTimeOrChapter()
    {
      Trace.WriteLine(" -- Sound Advance Selection -- ", System.Diagnostics.TraceLevel.Info);

      Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
    }

    /// <summary>
    /// Stops the waveform, deletes, then registers the undo record and refreshes the envelope and
    /// chapters. The sound is marked edited inside the waveform check and again after it, so it is
    /// marked even when the waveform is null.
    /// </summary>
    private void Delete()
    {
      if (deleteButton.Enabled)
      {
        Trace.WriteLine(" -- Sound Delete -- ", System.Diagnostics.TraceLevel.Info);

        if (waveform != null)
        {
          waveform.Stop();

          // Register undo data.
          waveform.Delete(false);
          waveform.RegisterUndoRecord();

          ApplicationController.Instance.SoundController.MarkSoundAsEdited();
          ApplicationController.Instance.RefreshUI();

          SetVolumeControlPointsFromWaveformVolume() ;
          ApplicationController.Instance.ChapterController.SyncData();
          ApplicationController.Instance.ChapterController.SyncUserInterface();
        }

        Trace.WriteLine(" -- Sound Delete Done -- ", System.Diagnostics.TraceLevel.Info);
        ApplicationController.Instance.SoundController.MarkSoundAsEdited();
      }
      else
      {
        Trace.WriteLine(" -- Sound Delete (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(deleteButton);
      }
    }

    /// <summary>
    /// Stops playback, registers the undo record before trimming, then rebuilds the envelope
    /// points, marks the sound edited and resyncs chapters.
    /// </summary>
    private void Crop()
    {
      if (cropButton.Enabled)
      {
        Trace.WriteLine(" -- Sound Crop -- ", System.Diagnostics.TraceLevel.Info);

        if (waveform != null)
        {
          waveform.Stop();

          // Register undo data.
          waveform.RegisterUndoRecord();

          waveform.Trim(false);
          SetVolumeControlPointsFromWaveformVolume();
          ApplicationController.Instance.SoundController.MarkSoundAsEdited();
          ApplicationController.Instance.ChapterController.SyncData();
          ApplicationController.Instance.ChapterController.SyncUserInterface();
        }

        Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
        ApplicationController.Instance.RefreshUI();
      }
      else
      {
        Trace.WriteLine(" -- Sound Crop (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(cropButton);
      }
    }

    /// <summary>
    /// Chapter data is synced before the dialog opens. The dialog requires an existing file, and
    /// RestoreDirectory puts the process working directory back after it closes.
    /// </summary>
    private void Import()
    {
      if (importButton.Enabled)
      {
        Trace.WriteLine(" -- Sound Import -- ", System.Diagnostics.TraceLevel.Info);
        ApplicationController.Instance.ChapterController.SyncData();

        OpenFileDialog openFileDialog = new OpenFileDialog();
        openFileDialog.AddExtension = true;
        openFileDialog.CheckFileExists = true;
        openFileDialog.CheckPathExists = true;
        openFileDialog.DefaultExt = "mp3"; ;
        openFileDialog.Filter = Sr.GetString("soundImportFiles");
        openFileDialog.RestoreDirectory = true;

        // The condition is evaluated left to right, so with a null waveform the dialog is never
        // shown.
        if (waveform != null && openFileDialog.ShowDialog() == DialogResult.OK)
        {
          // AddTrack hands the file to a worker thread; AddTrackThread does the import and its own
          // UI updates.
          this.AddTrack(openFileDialog.FileName);
          ApplicationController.Instance.RefreshUI();
        }
      }
      else
      {
        Trace.WriteLine(" -- Sound Import (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(importButton);
      }
    }

    /// <summary>
    /// Asks for a target file, refuses files the waveform is using and existing read-only files,
    /// then passes the path to SoundController.Export. The controller's ExportError event, handled
    /// above, shows any error message it raises.
    /// </summary>
    private void Export()
    {
      if (exportButton.Enabled)
      {
        SaveFileDialog saveFileDialog = new SaveFileDialog();
        saveFileDialog.AddExtension = true;
        saveFileDialog.DefaultExt = ".mp3";
        saveFileDialog.Filter = Sr.GetString("soundExportFiles");
        saveFileDialog.OverwritePrompt = true;
        saveFileDialog.RestoreDirectory = true;

        if (waveform != null && saveFileDialog.ShowDialog() == DialogResult.OK)
        {
          // The file name comes from a helper on the application controller rather than directly
          // from FileName.
          string selectedFile = ApplicationController.GetFileNameFromSaveFileDialog(saveFileDialog);

          if (!waveform.FileInUse(selectedFile))
          {
            FileInfo fileInfo = new FileInfo(selectedFile);
            // Only an existing file with the ReadOnly attribute is refused; the user is warned and
            // the export ends without reopening the dialog.
            if (fileInfo.Exists && (fileInfo.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
              Trace.WriteLine("User chose a readonly file.", System.Diagnostics.TraceLevel.Info);
              string Prompt = Sr.GetString("SaveFileDialog_ReadOnly_Text");
              string Title = Sr.GetString("SaveFileDialog_ReadOnly_Title");
              MessageBox.Show(this, Prompt, Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);

              return;
            }
            Trace.WriteLine("Exporting sound to file \"" + selectedFile + "\".", System.Diagnostics.TraceLevel.Info);
            ApplicationController.Instance.SoundController.Export(selectedFile);

          }
          else
          {
            Trace.WriteLine("User chose a file that is currently in use.", System.Diagnostics.TraceLevel.Info);
            string Title = Sr.GetString("FileInUseTitle");
            string Prompt = Sr.GetString("FileInUse");
            DialogResult Result = MessageBox.Show(this, Prompt, Title, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);

            // Choosing OK calls Export again, which reopens the dialog so another file can be
            // chosen; Cancel ends the export.
            if (Result == DialogResult.OK)
            {
              Export();
            }
          }
        }
      }
      else
      {
        Trace.WriteLine(" -- Sound Export (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        ApplicationController.Instance.DisabledToolTip.Show(exportButton);
      }
    }

    /// <summary>
    /// Refreshes button states after a click or selection drag ends inside the waveform.
    /// </summary>
    private void waveform_MouseUp(object sender, MouseEventArgs e)
    {
       ApplicationController.Instance.RefreshUI();
    }

    private void deleteButton_Click(object sender, EventArgs e)
    {
      Delete();
    }

    private void cropButton_Click(object sender, EventArgs e)
    {
      Crop();
    }

    private void importButton_Click(object sender, EventArgs e)
    {
      Import();
    }

    // call this to import a file on a background thread
    // and show the progress bar.
    private void AddTrack(string fileName)
    {
      // A background thread, so it does not keep the process alive at exit; the file name is
      // passed as the thread parameter.
      Thread t = new Thread(AddTrackThread);
      t.IsBackground = true;
      t.Start(fileName);

      string Message = Sr.GetString("ImportingSoundFile");

      // Runs on the calling thread after the worker has been started.
      ShowProgressBar(Message);
    }

    private void exportButton_Click(object sender, EventArgs e)
    {
      Export();
    }

    private void clearSelectionButton_Click(object sender, EventArgs e)
    {
      ClearSelection();
    }

    private void titleToolStrip_TitleClick(object sender, EventArgs e)
    {
      if (titleToolStrip.TitleEnabled)
      {
        Trace.WriteLine(" -- Sound Button -- ", System.Diagnostics.TraceLevel.Info);

        // Places the popup at the title strip's bottom-left corner in screen coordinates, with
        // rows as tall as the strip; 100 by 100 is the starting size given to the menu.
        Point point = PointToScreen(new Point(titleToolStrip.Left, titleToolStrip.Bottom));
        SoundPopupMenu popupMenu = new SoundPopupMenu();
        popupMenu.Location = point;
        popupMenu.Size = new Size(100, 100);
        popupMenu.ItemHeight = titleToolStrip.Height;
        popupMenu.Deactivate += new EventHandler(popupMenu_Deactivate);
        popupMenu.ItemClicked += new PopupMenuItemClickedEventHandler(popupMenu_ItemClicked);
        popupMenu.Show(this);
        Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
      }
      else
      {
        Trace.WriteLine(" -- " + titleToolStrip.Title + " Sound Button (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
        titleToolStrip.ShowDisabledTextToolTip(ApplicationController.Instance.DisabledToolTip);
      }
    }

    /// <summary>
    /// Handles the <see cref="Form.Deactivate"/> event for PopupMenu (used to handle
    /// clicking outside the popup window).
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="EventArgs"/> object that contains the event data.
    /// </param>
    private void popupMenu_Deactivate(object sender, EventArgs e)
    {
      // Get the referenced object.
      PopupMenu popupMenu = (PopupMenu)sender;

      // Close the popup.
      popupMenu.Close();
    } // popupMenu_Deactivate

    /// <summary>
    /// Handles the ItemClicked event for the
    /// SoundPopupMenu.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="PopupMenuItemClickedEventArgs"/> object that contains the event data.
    /// </param>
    private void popupMenu_ItemClicked(object sender, PopupMenuItemClickedEventArgs e)
    {
      // Sync up data first.
      ApplicationController.Instance.ChapterController.SyncData();

      // Get the referenced object.
      PopupMenu popupMenu = (PopupMenu)sender;

      // Get the associated filename.
      string soundFile = (string)e.MenuItem.Object;

      // Close the popup.
      popupMenu.Close();

      // Import the selected sound file.
      if (File.Exists(soundFile))
      {
        // Only an existing file is imported; the menu item's Object holds its path.
        this.AddTrack(soundFile);
        ApplicationController.Instance.RefreshUI();
        SetVolumeControlPointsFromWaveformVolume();
      }
    } // popupMenu_ItemClicked

    /// <summary>
    /// Every value change is applied to the waveform and marks the sound edited, including changes
    /// made by VolumeUndoRecord.Perform and the synchronise handler setting Value. TrackBar raises
    /// ValueChanged only when the value really changes.
    /// </summary>
    private void volumeTrackBar_ValueChanged(object sender, EventArgs e)
    {
      TrackBar parent = sender as TrackBar;
      if (parent != null)
      {
        waveform.SetVolume(parent.Value);
        ApplicationController.Instance.SoundController.MarkSoundAsEdited();
      }
    }

    private void volumeTrackBar_MouseUp(object sender, MouseEventArgs e)
    {
      volumeTrackBarChangeValueUndo();
    }

    private void volumeTrackBar_KeyUp(object sender, KeyEventArgs e)
    {
      volumeTrackBarChangeValueUndo();
    }

    private void SetProgressHandle()
    {
      Evdador.Podium.Forms.ProgressBar.ProgressBar progress = Evdador.Podium.Forms.ProgressBar.ProgressBar.GetInstance();
      this.waveform.SetProgressBarHandle(progress.Handle);
    }

    private delegate void SetProgressHandleDelegate();

    /// <summary>
    /// Invoke runs UpdateProgress on this control's thread with the message as its only argument,
    /// and blocks the raising thread until it has run.
    /// </summary>
    private void SetProgressBarMessage(object sender, ProgressMessageEventArgs e)
    {
      Evdador.Podium.Forms.ProgressBar.ProgressBar progress = Evdador.Podium.Forms.ProgressBar.ProgressBar.GetInstance();
      Evdador.Podium.Forms.ProgressBar.UpdateMessageDelegate updateProgressMessage =
        new Evdador.Podium.Forms.ProgressBar.UpdateMessageDelegate(progress.UpdateProgress);
      this.Invoke(updateProgressMessage, new object[] { e.Message });
    }

    /// <summary>
    /// Points the waveform at the shared progress bar's window handle, resets the bar to 0 with the
    /// message, then shows it; AddTrackThread later clears the handle with IntPtr.Zero.
    /// </summary>
    private void ShowProgressBar(string message)
    {
      Evdador.Podium.Forms.ProgressBar.ProgressBar progress = Evdador.Podium.Forms.ProgressBar.ProgressBar.GetInstance();
      this.waveform.SetProgressBarHandle(progress.Handle);
      progress.UpdateProgress(0, message);
      Evdador.Podium.Forms.ProgressBar.ProgressBar.ShowProgress(message, false);
    }

    /// <summary>
    /// Runs on the worker thread started by AddTrack. Control work is marshalled with Invoke, while
    /// the import itself, the edited mark and the Draft status run on the worker.
    /// </summary>
    private void AddTrackThread(object threadParameter)
    {
      string fileName = (string)threadParameter;
      { // braces to limit the scope of bSuccess
        bool bSuccess = false;

        // Waits 250 ms before importing; AddTrack shows the progress bar on the UI thread after
        // starting this thread.
        Thread.Sleep(250);

        try
        {
          Trace.WriteLine("Importing file \"" + fileName + "\".", TraceLevel.Info);
          waveform.AddTrack(fileName, false);
          ApplicationController.Instance.SoundController.MarkSoundAsEdited();
          // Perform register undo record last.
          ApplicationController.Instance.EpisodeController.EpisodeStatus = EpisodeStatus.Draft;
          // Rebuilds the envelope points on the UI thread once the track is in.
          this.Invoke(new MethodInvoker(this.SetVolumeControlPointsFromWaveformVolume));
          // Set last, so a failure anywhere above leaves it false and the finally block skips the
          // undo record.
          bSuccess = true;
          Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
        }
        catch (InvalidBitRateException e)
        {
          // A bit rate error and any other failure each get their own message box, shown from this
          // worker thread with no owner window.
          Trace.WriteLine(e, TraceLevel.Error);
          string appName = ApplicationController.Instance.ProductApplicationName;
          MessageBox.Show(Sr.GetString("InvalidWavBitRate", appName), Sr.GetString("ImportAudio"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        catch (Exception e)
        {
          Trace.WriteLine(e, TraceLevel.Error);
          MessageBox.Show(Sr.GetString("InvalidImportAudio", fileName), Sr.GetString("ImportAudio"), MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        finally
        {
          Evdador.Podium.Forms.ProgressBar.ProgressBar progress = Evdador.Podium.Forms.ProgressBar.ProgressBar.GetInstance();
          Evdador.Podium.Forms.ProgressBar.HideProgressBarDelegate hideProgressBar = new Evdador.Podium.Forms.ProgressBar.HideProgressBarDelegate(progress.HideProgress);

          // Invoke is synchronous, so bSuccess is read after the try block has finished. Chapter
          // sync errors are only traced, so the progress bar is still hidden afterwards.
          this.Invoke(new EventHandler(delegate(object sender, EventArgs e)
          {
            if (bSuccess)
            {
              waveform.RegisterUndoRecord();
            }
            try
            {
              ApplicationController.Instance.ChapterController.SyncData();
              ApplicationController.Instance.ChapterController.SyncUserInterface();
            }
            catch (Exception e2)
            {
              Trace.WriteLine(e2, TraceLevel.Error);
            }
          }
          ), this, EventArgs.Empty);

          this.Invoke(hideProgressBar);
          // Cleared after the progress bar is hidden, so the waveform no longer holds the bar's
          // handle.
          waveform.SetProgressBarHandle(IntPtr.Zero);
          // The volume control and the waveform are shown only if the timeline now has a track, so
          // a failed first import leaves both hidden.
          bool showControl = waveform.TimelineHasTrack();
          this.Invoke(new ShowHideVolumeControl(ShowVolumeControl), showControl);
          this.Invoke(new ShowHideWaveformControl(ShowWaveformControl), showControl);
        }
      }
    } // AddTrackThread

    private delegate void ShowHideVolumeControl(bool show);

    private void ShowVolumeControl(bool show)
    {
      this.volumeControl.Visible = show;
    }

    private delegate void ShowHideWaveformControl(bool show);

    private void ShowWaveformControl(bool show)
    {
      waveform.Visible = show;
    }
    #endregion // ToolStrip Buttons

    #region RefreshUserInterface
    /// <summary>
    /// Sets each button's DisabledText. While the UI is disabled and the button's
    /// SoundGroupBox-qualified name is not in Ignore, the text is the disable reason. Otherwise it
    /// is empty when the action is available, or a per-button resource message when it is not.
    /// Example: after Play, Ignore holds SoundGroupBox.playButton and SoundGroupBox.stopButton, so
    /// those two get state-based text and the rest show the reason.
    /// </summary>
    private void RefreshUserInterface()
    {
      // Update tool tip text.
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

      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.playButton"))
      {
        playButton.DisabledText = this.EnableDisableUserInterface.Reason;
      }
      else if (waveform.TimelineHasTrack())
      {
        playButton.DisabledText = "";
      }
      else
      {
        playButton.DisabledText = Sr.GetString("soundPlayButtonDisabled");
      }

      // Stop is available during the countdown, playback, pause or script recording;
      // m_countingDown covers the time before recording starts.
      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.stopButton"))
      {
        stopButton.DisabledText = this.EnableDisableUserInterface.Reason;
      }
      else if (m_countingDown || ApplicationController.Instance.SoundController.IsPlaying() || ApplicationController.Instance.SoundController.IsPaused() || ApplicationController.Instance.ScriptController.IsRecording)
      {
        stopButton.DisabledText = "";
      }
      else
      {
        stopButton.DisabledText = Sr.GetString("soundStopButtonDisabled");
      }

      // Record is unavailable while the script controller is recording.
      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.recordButton"))
      {
        recordButton.DisabledText = this.EnableDisableUserInterface.Reason;
      }
      else if (ApplicationController.Instance.ScriptController.IsRecording)
      {
        recordButton.DisabledText = Sr.GetString("soundRecordButtonDisabled");
      }
      else
      {
        recordButton.DisabledText = "";
      }

      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.clearSelectionButton"))
      {
        clearSelectionButton.DisabledText = this.EnableDisableUserInterface.Reason;
      }
      else if (waveform.CanClearSelection())
      {
        clearSelectionButton.DisabledText = "";
      }
      else
      {
        clearSelectionButton.DisabledText = Sr.GetString("soundClearSelectionButtonDisabled");
      }

      // Delete and crop both need a selection in the waveform.
      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.deleteButton"))
      {
        deleteButton.DisabledText = this.EnableDisableUserInterface.Reason;
      }
      else if (waveform.IsSelection())
      {
        deleteButton.DisabledText = "";
      }
      else
      {
        deleteButton.DisabledText = Sr.GetString("soundDeleteButtonDisabled");
      }

      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.cropButton"))
      {
        cropButton.DisabledText = this.EnableDisableUserInterface.Reason;
      }
      else if (waveform.IsSelection())
      {
        cropButton.DisabledText = "";
      }
      else
      {
        cropButton.DisabledText = Sr.GetString("soundCropButtonDisabled");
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
      else if (waveform.TimelineHasTrack())
      {
        exportButton.DisabledText = "";
      }
      else
      {
        exportButton.DisabledText = Sr.GetString("soundExportButtonDisabled");
      }

      // These three controls have no disabled text; the same Ignore test sets their Enabled
      // property directly.
      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.volumeControl"))
      {
        volumeControl.Enabled = false;
      }
      else
      {
        volumeControl.Enabled = true;
      }

      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.waveform"))
      {
        waveform.Enabled = false;
      }
      else
      {
        waveform.Enabled = true;
      }

      if (!this.EnableDisableUserInterface.EnableUserInterface &&
          !this.EnableDisableUserInterface.Ignore.Contains("SoundGroupBox.volumeTrackBar"))
      {
        volumeTrackBar.Enabled = false;
      }
      else
      {
        volumeTrackBar.Enabled = true;
      }

      // Tooltip texts are set only when tooltips are not switched off; when they are off, tooltips
      // already set are left untouched.
      if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
      {
        string Info_minimiseButton = Sr.GetString("SoundGroupBox_minimiseButton_ToolTip");
        string Info_titleToolStrip = Sr.GetString("SoundGroupBox_titleToolStrip_ToolTip");
        string Info_playButton = Sr.GetString("SoundGroupBox_playButton_ToolTip");
        string Info_stopButton = Sr.GetString("SoundGroupBox_stopButton_ToolTip");
        string Info_recordButton = Sr.GetString("SoundGroupBox_recordButton_ToolTip");
        string Info_clearSelectionButton = Sr.GetString("SoundGroupBox_clearSelectionButton_ToolTip");
        string Info_deleteButton = Sr.GetString("SoundGroupBox_deleteButton_ToolTip");
        string Info_cropButton = Sr.GetString("SoundGroupBox_cropButton_ToolTip");
        string Info_importButton = Sr.GetString("SoundGroupBox_importButton_ToolTip");
        string Info_exportButton = Sr.GetString("SoundGroupBox_exportButton_ToolTip");

        titleToolStrip.SetToolTip(ApplicationController.Instance.EnabledToolTip, Info_titleToolStrip);
        // The title strip sets its own tooltip, and every button goes through SetToolTipIfEnabled.
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(minimiseButton, Info_minimiseButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(playButton, Info_playButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(stopButton, Info_stopButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(recordButton, Info_recordButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(clearSelectionButton, Info_clearSelectionButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(deleteButton, Info_deleteButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(cropButton, Info_cropButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(importButton, Info_importButton);
        ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(exportButton, Info_exportButton);
      }
    }
    #endregion // RefreshUserInterface
    #region SoundController_RefreshUserInterface
    /// <summary>
    /// Handles the <see cref="SoundController.RefreshUserInterface"/> event.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="EventArgs"/> object that contains the event data.
    /// </param>
    private void SoundController_RefreshUserInterface(object sender, EventArgs e)
    {
      this.RefreshUserInterface();
    } // SoundController_RefreshUserInterface
    #endregion // SoundController_RefreshUserInterface

    #region SoundController_SynchroniseData
    /// <summary>
    /// Handles the <see cref="SoundController.SynchroniseData"/> event.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="EventArgs"/> object that contains the event data.
    /// </param>
    private void SoundController_SynchroniseData(object sender, EventArgs e)
    {
      // Copies the envelope points into the waveform, then gives the waveform's timeline data to
      // the sound controller, and shows the volume control only when the controller has sounds.
      if (waveform != null)
      {
        this.SetWaveformVolumeFromVolumeControlPoints();
        ApplicationController.Instance.SoundController.TimelineData = waveform.GetTimelineData();
        this.volumeControl.Visible = ApplicationController.Instance.SoundController.HasSounds();
      }
    } // SoundController_SynchroniseData
    #endregion // SoundController_SynchroniseData

    #region SoundController_SynchroniseUserInterface
    /// <summary>
    /// Handles the <see cref="SoundController.SynchroniseUserInterface"/> event.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="EventArgs"/> object that contains the event data.
    /// </param>
    private void SoundController_SynchroniseUserInterface(object sender, EventArgs e)
    {
      // Moves data the other way: from the sound controller into the waveform, then into the track
      // bar and envelope from the waveform.
      if (waveform != null)
      {
        if (!waveform.Visible)
        {
          waveform.Visible = true;
        }
        bool Update = true; // We make this switch here so that we
        // are able to handle undo and redo for episodes and sound.
        if (ApplicationController.Instance.Undoing || ApplicationController.Instance.Redoing)
        {
          // During an undo the redo stack is inspected, and during a redo the undo stack. If its
          // top entry is the waveform, the timeline data is not reloaded from the controller; an
          // empty stack also leaves Update false.
          Stack<IUndoRedo> _sourceStack = new Stack<IUndoRedo>();

          if (ApplicationController.Instance.Undoing)
          {
            _sourceStack = ApplicationController.Instance.UndoRedoManager.RedoObjects;
          }
          else if (ApplicationController.Instance.Redoing)
          {
            _sourceStack = ApplicationController.Instance.UndoRedoManager.UndoObjects;
          }
          Update = false;
          if (_sourceStack.Count > 0)
          {
            IUndoRedo first = _sourceStack.Peek();
            Update = !(first is Evdador.Forms.WaveformForm);
          }
        }
        if (Update)
        {
          waveform.SetTimelineData(ApplicationController.Instance.SoundController.TimelineData);
        }

        // The track bar follows the waveform's volume; LastVolume is not changed here.
        volumeTrackBar.Value = waveform.GetVolume();
        this.SetVolumeControlPointsFromWaveformVolume();
        this.volumeControl.Visible = ApplicationController.Instance.SoundController.HasSounds();
      }
    } // SoundController_SynchroniseUserInterface
    #endregion // SoundController_SynchroniseUserInterface

    #region SoundController_DisableUserInterface
    /// <summary>
    /// Handles the <see cref="SoundController.DisableUserInterface"/> event.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="DisableUserInterfaceEventArgs"/> object that contains the event data.
    /// </param>
    private void SoundController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
    {
      // The Ignore names are copied into a new list, so later changes to the event's collection do
      // not affect this box.
      this.EnableDisableUserInterface.Reason = e.Reason;
      this.EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
      this.EnableDisableUserInterface.EnableUserInterface = false;
      this.RefreshUserInterface();
    } // SoundController_DisableUserInterface
    #endregion // SoundController_DisableUserInterface

    #region SoundController_EnableUserInterface
    /// <summary>
    /// Handles the <see cref="SoundController.EnableUserInterface"/> event.
    /// </summary>
    /// <param name="sender">
    /// Sender object.
    /// </param>
    /// <param name="e">
    /// <see cref="EnableUserInterfaceEventArgs"/> object that contains the event data.
    /// </param>
    private void SoundController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
    {
      // Clears the reason and the ignore list before refreshing, so every button falls back to its
      // state-based text.
      this.EnableDisableUserInterface.Reason = "";
      this.EnableDisableUserInterface.Ignore = new List<string>();
      this.EnableDisableUserInterface.EnableUserInterface = true;
      this.RefreshUserInterface();
    } // SoundController_EnableUserInterface

    #endregion // SoundController_EnableUserInterface

    #region SoundController_SoundCreated

    /// <summary>
    /// Hands this box's waveform to the sound controller through the event args and aligns the
    /// track bar with the waveform's volume.
    /// </summary>
    private void WaveformCreated(SoundCreatedEventArgs e)
    {
      e.Waveform = waveform;

      // Set the volume trackBar's value
      volumeTrackBar.Value = waveform.GetVolume();
    }

    private void SoundController_SoundCreated(object sender, SoundCreatedEventArgs e)
    {
      this.WaveformCreated(e);
    }

    private delegate void CreateNewTimelineDelegate(SoundCreatedEventArgs e);

    /// <summary>
    /// Raised from a worker thread. Invoke runs WaveformCreated on the UI thread and blocks, so
    /// e.Waveform is set by the time the raising code continues.
    /// </summary>
    private void SoundController_ThreadSoundCreated(object sender, SoundCreatedEventArgs e)
    {
      CreateNewTimelineDelegate creatednew = new CreateNewTimelineDelegate(this.WaveformCreated);
      this.Invoke(creatednew, new object[] { e });
    }
    #endregion // SoundController_SoundCreated

    #region ApplicationController_CultureChanged

    /// <summary>
    /// Reapplies localised resources to the title strip and the eight tool strip buttons when the
    /// culture changes; the minimise button is not included.
    /// </summary>
    private void ApplicationController_CultureChanged(object sender, EventArgs e)
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(SoundGroupBox));
      resources.ApplyResources(this.titleToolStrip, "titleToolStrip");
      resources.ApplyResources(importButton, "importButton");
      resources.ApplyResources(exportButton, "exportButton");
      resources.ApplyResources(recordButton, "recordButton");
      resources.ApplyResources(playButton, "playButton");
      resources.ApplyResources(stopButton, "stopButton");
      resources.ApplyResources(clearSelectionButton, "clearSelectionButton");
      resources.ApplyResources(deleteButton, "deleteButton");
      resources.ApplyResources(cropButton, "cropButton");
    }
    #endregion // ApplicationController_CultureChanged
    #endregion // Helper Methods

    #region Waveform Volume Handling

    #region SetWaveformVolumeFromVolumeControlPoints
    /// <summary>
    /// Gets the volume control point data from the volume control and
    /// applies the data to the waveform object.
    /// </summary>
    private void SetWaveformVolumeFromVolumeControlPoints()
    {
      // Null ControlPointsData gives null volume data, which is still passed to SetVolumeData.
      // Otherwise each point becomes a VolumeData with the same time and volume, in list order.
      if (waveform != null && volumeControl != null)
      {
        VolumeControl.VolumeControlPointDataList controlPoints = this.volumeControl.ControlPointsData;
        ArrayList volumeData = null;
        if (controlPoints != null)
        {
          volumeData = new ArrayList(controlPoints.Count);
          foreach (VolumeControl.VolumeControlPointData cpData in controlPoints)
          {
            // convert to required type.
            volumeData.Add(new VolumeData(cpData.Time, cpData.Volume));
          }
        }
        // Apply volume data to waveform object.
        waveform.SetVolumeData(volumeData);
      }
    } // SetWaveformVolumeFromVolumeControlPoints
    #endregion // SetWaveformVolumeFromVolumeControlPoints

    #region SetVolumeControlPointsFromWaveformVolume
    /// <summary>
    /// Gets the volume data from the waveform object and
    /// applies the data to the volume control.
    /// </summary>
    private void SetVolumeControlPointsFromWaveformVolume()
    {
      // A null or empty volume list leaves the control's current points untouched.
      if (waveform != null && volumeControl != null)
      {
        ArrayList volumeData = waveform.GetVolumeData();
        if (volumeData != null)
        {
          if (volumeData.Count > 0)
          {
            VolumeControl.VolumeControlPointDataList controlPoints = this.volumeControl.ControlPointsData;
            // The control's own list is cleared and refilled, then assigned back through the
            // ControlPointsData property so its setter runs.
            controlPoints.Clear();
            foreach (VolumeData cpData in volumeData)
            {
              controlPoints.Add(new VolumeControl.VolumeControlPointData(cpData.Time, cpData.Volume));
            }

            int count = controlPoints.Count;

            // Make the first and last points draggable horizontally but not deletable
            controlPoints[0].CanDelete = false;
            controlPoints[0].Direction = VolumeControl.VolumeControlPointDirection.Horizontal;
            // With a single point, index 0 and count - 1 are the same point.
            controlPoints[count - 1].CanDelete = false;
            controlPoints[count - 1].Direction = VolumeControl.VolumeControlPointDirection.Horizontal;

            this.volumeControl.ControlPointsData = controlPoints;
          }
        }
      }
    } // SetVolumeControlPointsFromWaveformVolume
    #endregion // SetVolumeControlPointsFromWaveformVolume

    #endregion // Waveform Volume Handling
    #region IUndoRedo Members

    public event EventHandler PerformRedo;
    public event EventHandler PerformUndo;
    public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
    public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
    public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;
    public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

    /// <summary>
    /// Each On method raises its event only when there are subscribers; the constructor subscribes
    /// the shared undo manager to all six events.
    /// </summary>
    protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
    {
      if (this.PreUndoRecordCreated != null)
      {
        this.PreUndoRecordCreated(this, e);
      }
    }

    protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
    {
      if (this.PreRedoRecordCreated != null)
      {
        this.PreRedoRecordCreated(this, e);
      }
    }

    protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
    {
      if (this.UndoRecordCreated != null)
      {
        this.UndoRecordCreated(this, e);
      }
    }

    protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
    {
      if (this.RedoRecordCreated != null)
      {
        this.RedoRecordCreated(this, e);
      }
    }

    protected virtual void OnPerformUndo(EventArgs e)
    {
      if (this.PerformUndo != null)
      {
        this.PerformUndo(this, e);
      }
    }

    protected virtual void OnPerformRedo(EventArgs e)
    {
      if (this.PerformRedo != null)
      {
        this.PerformRedo(this, e);
      }
    }

    /// <summary>
    /// Holds a track bar value to restore. Perform swaps values: it returns a new record holding
    /// the current value and then applies the stored one.
    /// </summary>
    private class VolumeUndoRecord : IUndoRecord
    {
      private int m_volume;
      public int Volume
      {
        get
        {
          return m_volume;
        }
        set
        {
          m_volume = value;
        }
      }
      #region IUndoRecord Members

      /// <summary>
      /// Example: the undo stack holds 100 and the bar is at 60. Perform returns a record of 60,
      /// sets the bar and LastVolume to 100, and Undo pushes the 60 record onto the redo stack. If
      /// the bar is null, the returned record holds 0.
      /// </summary>
      public IUndoRecord Perform(IUndoRedo control)
      {
        SoundGroupBox ptc = (SoundGroupBox)control;
        VolumeUndoRecord undoRecord = new VolumeUndoRecord();
        if (ptc.volumeTrackBar != null)
        {
          undoRecord.m_volume = ptc.volumeTrackBar.Value;
          ptc.volumeTrackBar.Value = this.m_volume;
          ptc.LastVolume = ptc.volumeTrackBar.Value;
        }

        return undoRecord;
      }

      #endregion
    }

    /// <summary>
    /// Clears only this box's volume stacks.
    /// </summary>
    public void CleanRedoStack()
    {
      m_redoStack.Clear();
    }

    public void CleanUndoStack()
    {
      m_undoStack.Clear();
    }

    /// <summary>
    /// With useEvent true, the request goes to the PerformRedo subscribers and the local stack is
    /// not touched. Otherwise an empty stack makes the call do nothing. A popped record is always
    /// performed, and its inverse is pushed onto the undo stack unless a PreUndoRecordCreated
    /// listener cancels.
    /// </summary>
    public void Redo(bool useEvent)
    {
      if (useEvent)
      {
        this.OnPerformRedo(EventArgs.Empty);
        return;
      }
      int countUndo = m_redoStack.Count;
      #region counter < 1
      if (countUndo < 1)
      {
        return;
      }
      #endregion // counter < 1
      IUndoRecord record = m_redoStack.Pop();
      IUndoRecord returnedRecord = record.Perform(this);
      PreUndoRedoRecordCreatedEventArgs eRec = new PreUndoRedoRecordCreatedEventArgs(false);
      this.OnPreUndoRecordCreated(eRec);
      if (!eRec.Cancel)
      {
        m_undoStack.Push(returnedRecord);
        this.OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
      }
    }

    // Assume internal undo stack.
    public void Redo()
    {
      this.Redo(false);
    }

    /// <summary>
    /// Mirror of Redo: pops from the undo stack, performs the record, and pushes the inverse onto
    /// the redo stack unless the pre-redo event cancels that push.
    /// </summary>
    public void Undo(bool useEvent)
    {
      if (useEvent)
      {
        this.OnPerformUndo(EventArgs.Empty);
        return;
      }
      int countUndo = m_undoStack.Count;
      #region counter < 1
      if (countUndo < 1)
      {
        return;
      }
      #endregion // counter < 1
      IUndoRecord record = m_undoStack.Pop();
      IUndoRecord returnedRecord = record.Perform(this);
      PreUndoRedoRecordCreatedEventArgs eRec = new PreUndoRedoRecordCreatedEventArgs(false);
      this.OnPreRedoRecordCreated(eRec);
      if (!eRec.Cancel)
      {
        m_redoStack.Push(returnedRecord);
        this.OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
      }
    }

    // Assume internal undo stack.
    public void Undo()
    {
      this.Undo(false);
    }

    #endregion

    #region Dispose Method

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // Disposes only the components container here; base.Dispose disposes the child controls.
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #endregion // Dispose Method

    #region Component Designer generated code

    /// <summary>
    /// Designer-created parts. soundPanel holds the waveform, volume control and countdown, and the
    /// track bar sits beside it with a maximum and starting value of 100.
    /// </summary>
    private System.ComponentModel.IContainer components;
    private GroupBoxToolStrip titleToolStrip;
    private ToolStripImportButton importButton;
    private ToolStripExportButton exportButton;
    private ToolStripRecordButton recordButton;
    private ToolStripPlayButton playButton;
    private ToolStripStopButton stopButton;
    private ToolStripClearSelectionButton clearSelectionButton;
    private ToolStripDeleteButton deleteButton;
    private ToolStripCropButton cropButton;
    private System.Windows.Forms.TrackBar volumeTrackBar;
    /// <summary>
    /// Created visible by the designer but hidden by the constructor until a track exists.
    /// </summary>
    private WaveformForm waveform;
    /// <summary>
    /// Its Started, Finished and Aborted events set m_countingDown, and Finished starts recording.
    /// </summary>
    private CountDown countDown;
    private GradientTextButton minimiseButton;
    private Evdador.Forms.UserControl soundPanel;
    private VolumeControl volumeControl;
    /// <summary>
    /// Not added to any Controls collection; Countdown_Finished shows it at a screen position,
    /// passing this box to Show.
    /// </summary>
    private PauseStopButtons pauseStopButtons;

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SoundGroupBox));
      this.volumeControl = new VolumeControl();
      this.pauseStopButtons = new PauseStopButtons();
      this.waveform = new WaveformForm();
      this.titleToolStrip = new GroupBoxToolStrip();
      this.importButton = new ToolStripImportButton();
      this.exportButton = new ToolStripExportButton();
      this.recordButton = new ToolStripRecordButton();
      this.playButton = new ToolStripPlayButton();
      this.stopButton = new ToolStripStopButton();
      this.clearSelectionButton = new ToolStripClearSelectionButton();
      this.deleteButton = new ToolStripDeleteButton();
      this.cropButton = new ToolStripCropButton();
      this.volumeTrackBar = new System.Windows.Forms.TrackBar();
      this.countDown = new CountDown();
      this.minimiseButton = new GradientTextButton();
      this.soundPanel = new Evdador.Forms.UserControl();
      this.soundPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).BeginInit();
      this.SuspendLayout();
      // 
      // volumeControl
      // 
      this.volumeControl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.volumeControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.volumeControl.UseDefaultControlPoints = false;
      this.volumeControl.Location = new System.Drawing.Point(10, 10);
      this.volumeControl.Size = new System.Drawing.Size(485, 100);
      // 
      // pauseStopButtons
      // 
      this.pauseStopButtons.Name = "pauseStopButtons";
      this.pauseStopButtons.PauseClicked += new System.EventHandler(this.pauseStopButtons_PauseClicked);
      this.pauseStopButtons.RecordClicked += new System.EventHandler(this.pauseStopButtons_RecordClicked);
      this.pauseStopButtons.StopClicked += new System.EventHandler(this.pauseStopButtons_StopClicked);
      this.pauseStopButtons.Visible = false;
      // 
      // minimiseButton
      // 
      this.minimiseButton.AutoSize = false;
      this.minimiseButton.BackColor = System.Drawing.Color.FromArgb(235, 255, 170);
      this.minimiseButton.BackColor2 = System.Drawing.Color.FromArgb(153, 204, 0);
      this.minimiseButton.BorderColor = System.Drawing.Color.FromArgb(89, 121, 217);
      this.minimiseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      this.minimiseButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.minimiseButton.HoverForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
      this.minimiseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
      this.minimiseButton.Location = new System.Drawing.Point(0, 0);
      this.minimiseButton.Margin = new System.Windows.Forms.Padding(0);
      this.minimiseButton.Name = "minimiseButton";
      this.minimiseButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.minimiseButton.PressedForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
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
      this.soundPanel.BackColor = System.Drawing.Color.White;
      this.soundPanel.BorderColor = System.Drawing.Color.FromArgb(89, 121, 217);
      this.soundPanel.Controls.Add(this.waveform);
      this.soundPanel.Controls.Add(this.volumeControl);
      this.soundPanel.Controls.Add(this.countDown);
      this.soundPanel.Location = new System.Drawing.Point(0, 31);
      this.soundPanel.Margin = new System.Windows.Forms.Padding(0);
      this.soundPanel.Name = "soundPanel";
      this.soundPanel.Padding = new System.Windows.Forms.Padding(10);
      this.soundPanel.Size = new System.Drawing.Size(505, 219);
      this.soundPanel.TabIndex = 2;
      // 
      // waveform
      // 
      this.waveform.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.waveform.BackColor = System.Drawing.Color.White;
      this.waveform.CuePointColour = System.Drawing.Color.Black;
      this.waveform.Location = new System.Drawing.Point(10, 116);
      this.waveform.Name = "waveform";
      this.waveform.SelectionColour = System.Drawing.Color.FromArgb(150, System.Drawing.Color.OrangeRed);
      this.waveform.Size = new System.Drawing.Size(485, 98);
      this.waveform.TabIndex = 0;
      this.waveform.WaveformColour = System.Drawing.Color.Green;
      this.waveform.KeyDown += new System.Windows.Forms.KeyEventHandler(this.waveform_KeyDown);
      this.waveform.MouseUp += new System.Windows.Forms.MouseEventHandler(this.waveform_MouseUp);
      // 
      // titleToolStrip
      // 
      this.titleToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
      this.titleToolStrip.AutoSize = true;
      this.titleToolStrip.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.playButton,
            this.stopButton,
            this.recordButton,
            this.clearSelectionButton,
            this.deleteButton,
            this.cropButton,
            this.importButton,
            this.exportButton});
      this.titleToolStrip.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.titleToolStrip.ForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
      this.titleToolStrip.Location = new System.Drawing.Point(31, 0);
      this.titleToolStrip.Margin = new System.Windows.Forms.Padding(0);
      this.titleToolStrip.Name = "titleToolStrip";
      this.titleToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
      this.titleToolStrip.Size = new System.Drawing.Size(519, 32);
      this.titleToolStrip.TabIndex = 4;
      resources.ApplyResources(this.titleToolStrip, "titleToolStrip");
      this.titleToolStrip.TitleClick += new System.EventHandler(this.titleToolStrip_TitleClick);
      // 
      // importButton
      // 
      this.importButton.AutoSize = false;
      this.importButton.Location = new System.Drawing.Point(214, 6);
      this.importButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.importButton.Name = "importButton";
      this.importButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.importButton, "importButton");
      this.importButton.Click += new System.EventHandler(this.importButton_Click);
      // 
      // exportButton
      // 
      this.exportButton.AutoSize = false;
      this.exportButton.Location = new System.Drawing.Point(240, 6);
      this.exportButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.exportButton.Name = "exportButton";
      this.exportButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.exportButton, "exportButton");
      this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
      // 
      // recordButton
      // 
      this.recordButton.AutoSize = false;
      this.recordButton.Location = new System.Drawing.Point(136, 6);
      this.recordButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.recordButton.Name = "recordButton";
      this.recordButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.recordButton, "recordButton");
      this.recordButton.Click += new System.EventHandler(this.recordButton_Click);
      // 
      // playButton
      // 
      this.playButton.AutoSize = false;
      this.playButton.Location = new System.Drawing.Point(84, 6);
      this.playButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.playButton.Name = "playButton";
      this.playButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.playButton, "playButton");
      this.playButton.Click += new System.EventHandler(this.playButton_Click);
      // 
      // stopButton
      // 
      this.stopButton.AutoSize = false;
      this.stopButton.Location = new System.Drawing.Point(110, 6);
      this.stopButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.stopButton.Name = "stopButton";
      this.stopButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.stopButton, "stopButton");
      this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
      // 
      // clearSelectionButton
      // 
      this.clearSelectionButton.AutoSize = false;
      this.clearSelectionButton.Location = new System.Drawing.Point(136, 6);
      this.clearSelectionButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.clearSelectionButton.Name = "clearSelectionButton";
      this.clearSelectionButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.clearSelectionButton, "clearSelectionButton");
      this.clearSelectionButton.Click += new System.EventHandler(this.clearSelectionButton_Click);
      // 
      // deleteButton
      // 
      this.deleteButton.AutoSize = false;
      this.deleteButton.Location = new System.Drawing.Point(162, 6);
      this.deleteButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.deleteButton.Name = "deleteButton";
      this.deleteButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.deleteButton, "deleteButton");
      this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
      // 
      // cropButton
      // 
      this.cropButton.AutoSize = false;
      this.cropButton.Location = new System.Drawing.Point(188, 6);
      this.cropButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
      this.cropButton.Name = "cropButton";
      this.cropButton.Size = new System.Drawing.Size(20, 20);
      resources.ApplyResources(this.cropButton, "cropButton");
      this.cropButton.Click += new System.EventHandler(this.cropButton_Click);
      // 
      // volumeTrackBar
      // 
      this.volumeTrackBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.volumeTrackBar.BackColor = System.Drawing.Color.White;
      this.volumeTrackBar.Location = new System.Drawing.Point(505, 32);
      this.volumeTrackBar.Margin = new System.Windows.Forms.Padding(0);
      this.volumeTrackBar.Maximum = 100;
      this.volumeTrackBar.Name = "volumeTrackBar";
      this.volumeTrackBar.Orientation = System.Windows.Forms.Orientation.Vertical;
      this.volumeTrackBar.Size = new System.Drawing.Size(45, 218);
      this.volumeTrackBar.TabIndex = 5;
      this.volumeTrackBar.TickFrequency = 10;
      this.volumeTrackBar.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      this.volumeTrackBar.Value = 100;
      this.volumeTrackBar.ValueChanged += new System.EventHandler(this.volumeTrackBar_ValueChanged);
      // 
      // countDown
      // 
      this.countDown.Aborted += new System.EventHandler(this.countDown_Aborted);
      this.countDown.Name = "countDown";
      this.countDown.Finished += new System.EventHandler(this.Countdown_Finished);
      this.countDown.Started += new System.EventHandler(this.Countdown_Started);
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
      this.ForeColor = System.Drawing.Color.FromArgb(89, 121, 217);
      this.Name = "SoundGroupBox";
      this.Size = new System.Drawing.Size(550, 250);
      this.soundPanel.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion // Component Designer generated code

    #endregion // Methods
  } // class SoundGroupBox : GroupBox
}
