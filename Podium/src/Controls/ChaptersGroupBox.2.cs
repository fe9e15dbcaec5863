using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Evdador.Diagnostics;
using Evdador.Forms;
using Evdador.Xml.Podcasting;
using Evdador.Podium.Options;
using Evdador.Podium.Controller;
using Evdador.Podium.Controls.Script;

using ClipboardFormat = Evdador.Podium.Controller.ClipboardManager.ChapterClipboardObject;
using TraceLevel = System.Diagnostics.TraceLevel;

namespace Evdador.Podium.Controls
{
    #region ChaptersGroupBox

    /// <summary>
    /// Implements IUndoRedo in two ways: with useEvent true, Undo and Redo only raise events that
    /// reach the application's UndoRedoManager, and with useEvent false they pop records from the
    /// two private lists below.
    /// </summary>
    internal class ChaptersGroupBox : GroupBox, IUndoRedo
    {
        #region Fields

        /// <summary>
        /// Undo records, with the newest at the end; Undo takes the last one, and the record its
        /// Perform returns goes onto m_redoStack. Records are added by popupMenu_ItemClicked and by
        /// Redo.
        /// </summary>
        private List<IUndoRecord> m_undoStack;
        /// <summary>
        /// Redo records produced by Undo, with the newest at the end; Redo moves the inverse of the
        /// last one back onto m_undoStack.
        /// </summary>
        private List<IUndoRecord> m_redoStack;

        private IContainer components;
        /// <summary>
        /// The chapter list control; its positions must match ChapterController indexes, because
        /// insert, delete and selection pass the same index to both.
        /// </summary>
        private ChapterContainer chaptersPanel;
        private GroupBoxToolStrip titleToolStrip;
        private ToolStripPlayButton playButton;
        private ToolStripStopButton stopButton;
        private ToolStripAddButton addButton;
        private ToolStripDeleteButton deleteButton;
        private GradientTextButton minimiseButton;

        #endregion

        #region Constructor

        /// <summary>
        /// Both lists are created before anything else, and InitializeComponent must run before the
        /// drag and undo events of chaptersPanel are wired, since it is what creates chaptersPanel.
        /// </summary>
        public ChaptersGroupBox()
        {
            m_undoStack = new List<IUndoRecord>();
            m_redoStack = new List<IUndoRecord>();

            InitializeComponent();

            // In WinForms, DragEnter and DragDrop are raised only on controls with AllowDrop set,
            // so both the group box and the panel opt in and drops on either are handled the same
            // way.
            this.AllowDrop = true;
            chaptersPanel.AllowDrop = true;

            this.DragEnter += new DragEventHandler(Control_DragEnter);
            this.DragDrop += new DragEventHandler(Control_DragDrop);
            this.DragLeave += new EventHandler(Control_DragLeave);
            
            chaptersPanel.DragEnter += new DragEventHandler(Control_DragEnter);
            chaptersPanel.DragDrop += new DragEventHandler(Control_DragDrop);
            chaptersPanel.DragLeave += new EventHandler(Control_DragLeave);

            InitialiseToolStripButtons();

            // Undo and redo events of this box and of the chapter panel go to the same
            // UndoRedoManager handlers, so the manager receives records from both sources.
            this.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
            this.PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

            chaptersPanel.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            chaptersPanel.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            chaptersPanel.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            chaptersPanel.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            chaptersPanel.PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
            chaptersPanel.PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

            // These ChapterController events are how the rest of the application asks this box to
            // redraw, to save or load the panel, and to disable or enable its controls.
            ApplicationController.Instance.ChapterController.RefreshUserInterface += new EventHandler(ChapterController_RefreshUserInterface);
            ApplicationController.Instance.ChapterController.SynchroniseData += new EventHandler(ChapterController_SynchroniseData);
            ApplicationController.Instance.ChapterController.SynchroniseUserInterface += new EventHandler(ChapterController_SynchroniseUserInterface);
            ApplicationController.Instance.ChapterController.DisableUserInterface += new DisableUserInterfaceEventHandler(ChapterController_DisableUserInterface);
            ApplicationController.Instance.ChapterController.EnableUserInterface += new EnableUserInterfaceEventHandler(ChapterController_EnableUserInterface);

            // On a culture change, the localised texts of the tool strip and its buttons are
            // applied again from resources.
            ApplicationController.Instance.CultureChanged += new EventHandler(ApplicationController_CultureChanged);
        }

        #endregion

        #region Methods

        #region Protected

        protected override void OnApplicationFontChanged(EventArgs e)
        {
            base.OnApplicationFontChanged(e);
        }

        #region Event Handlers

        /// <summary>
        /// Drag entry is handed to the application controller, so the rules for accepting a drop
        /// live there rather than in this box.
        /// </summary>
        private void Control_DragEnter(object sender, DragEventArgs e)
        {
            ApplicationController.Instance.DoDragEnter(e);
        }

        /// <summary>
        /// Passes Parent along with the drop arguments, so the application controller receives the
        /// containing control rather than this box.
        /// </summary>
        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            ApplicationController.Instance.DoDragDrop(e, Parent);
        }

        private void Control_DragLeave(object sender, EventArgs e)
        {
            ApplicationController.Instance.DoDragLeave();

        }

        #endregion

        /// <summary>
        /// Cut and copy availability come only from the chapter panel, although Cut and Copy below
        /// can also fall back to copying a whole chapter.
        /// </summary>
        public override bool CanCut
        {
            get
            {
                return chaptersPanel.CanCut;
            }
        }
        public override bool CanCopy
        {
            get
            {
                return chaptersPanel.CanCopy;
            }
        }
        /// <summary>
        /// Paste is offered when the panel itself can paste, or when the chapter title is not being
        /// edited, the clipboard holds a chapter and SelectedControl is a ChapterContainer, so a
        /// whole chapter is never pasted into a title edit.
        /// </summary>
        public override bool CanPaste
        {
            get
            {
                if (chaptersPanel.CanPaste) return true;
                if (!chaptersPanel.SelectedChapterTitleTextBoxIsVisible() && ClipboardManager.ContainsChapter && SelectedControl is ChapterContainer) return true;
                return false;
            }
        }
        /// <summary>
        /// The panel gets the first chance to cut; only when its Cut returns false is the whole
        /// current chapter copied and then deleted, and with a single chapter nothing happens, so
        /// the last chapter can never be cut away.
        /// </summary>
        public override void Cut()
        {
            base.Cut();

            if (!chaptersPanel.Cut())
            {
                if (ApplicationController.Instance.ChapterController.Count > 1)
                {
                    CopyChapterToClipboard();
                    DeleteCurrentChapter();
                }
            }
        }
        /// <summary>
        /// Same fallback as Cut but without a chapter count check, because copying removes nothing.
        /// </summary>
        public override void Copy()
        {
            base.Copy();
            if (!chaptersPanel.Copy()) CopyChapterToClipboard();
        }
        /// <summary>
        /// SyncData runs first so the chapter name and content include any unsaved edits; the
        /// script data comes from ScriptController and the timeline from SoundController, and the
        /// object is stored under the name of ClipboardFormat.Format.
        /// </summary>
        public void CopyChapterToClipboard()
        {
            ApplicationController.Instance.ChapterController.SyncData();

            ClipboardFormat item = new ClipboardFormat();
            item.Name = ApplicationController.Instance.ChapterController.Name;
            item.Actors = ApplicationController.Instance.ScriptController.GetActors();
            item.Lines = ApplicationController.Instance.ScriptController.GetLines();
            item.FontSize = ApplicationController.Instance.ScriptController.FontSize;

            item.TimelineData = Evdador.DirectShow.Waveform.CopyTimelineData(ApplicationController.Instance.SoundController.TimelineData);

            System.Windows.Forms.DataFormats.Format format = ClipboardFormat.Format;
           
            ClipboardManager.AddObject(item, format.Name);
        }
        /// <summary>
        /// A null result from GetObject means the clipboard holds no chapter object, and the paste
        /// then goes to the chapter panel instead.
        /// </summary>
        public override void Paste()
        {
            base.Paste();

            System.Windows.Forms.DataFormats.Format format = ClipboardFormat.Format;
            ClipboardFormat item = ClipboardManager.GetObject<ClipboardFormat>(format);
            if (item != null)
            {
                // Saves the chapter being left before InsertNewChapter moves the position, so its
                // edits are not lost.
                ApplicationController.Instance.SyncData();

                // InsertNewChapter has already made the new chapter current, so the script and
                // sound values set below are applied while the new chapter is current.
                int index = InsertNewChapter(item.Name);
                chaptersPanel.ScrollToCentre(index);

                ApplicationController.Instance.ScriptController.SetActors(item.Actors);
                ApplicationController.Instance.ScriptController.SetLines(item.Lines);
                ApplicationController.Instance.ScriptController.FontSize = item.FontSize;

                DirectShow.TimelineData timelineData = item.TimelineData;
                if (timelineData != null)
                {
                    // ForceAddVolumes is set on the pasted timeline's VolumeList before it is
                    // handed to Waveform.Paste; the master volume is applied separately
                    // afterwards.
                    timelineData.VolumeList.ForceAddVolumes = true;

                    ApplicationController.Instance.SoundController.Waveform.Paste(timelineData, true);

                    ApplicationController.Instance.SoundController.Waveform.SetVolume(timelineData.MasterVolume);
                }

                // The episode is marked Edited only when the pasted timeline has tracks, while the
                // sound is marked as edited on every chapter paste.
                if (timelineData != null && timelineData.HasTracks)
                {
                    ApplicationController.Instance.EpisodeController.EpisodeStatus = EpisodeStatus.Edited;
                }
                ApplicationController.Instance.SoundController.MarkSoundAsEdited();

                // Redraws first, then pushes the controller data back into the user interface so
                // the new chapter shows its pasted content.
                ApplicationController.Instance.RefreshUI();
                ApplicationController.Instance.SyncUserInterface();
            }
            else
            {
                chaptersPanel.Paste();
            }
        }
        /// <summary>
        /// No checks are made here; a fresh ValidationResult is returned on every call.
        /// </summary>
        public override ValidationResult Validate()
        {
            return new ValidationResult();
        }

        /// <summary>
        /// Run once from the constructor, after InitializeComponent has created the four tool strip
        /// buttons.
        /// </summary>
        private void InitialiseToolStripButtons()
        {
            playButton.SetEnabledImage();
            stopButton.SetEnabledImage();
            addButton.SetEnabledImage();
            deleteButton.SetEnabledImage();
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
        /// Gives the minimise button the tool strip's gradient and text shadow colours from the
        /// current ApplicationColours palette.
        /// </summary>
        protected override void OnUpdateToolStripColours()
        {
            base.OnUpdateToolStripColours();

            minimiseButton.BackColor = ApplicationColours.Instance.ToolStripLight;
            minimiseButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
            minimiseButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            minimiseButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
            minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

        }

        /// <summary>
        /// Border and text colours follow the palette; the borders use an alpha of 128, so they are
        /// drawn half-transparent over the background, and the chapter panel uses the same border.
        /// </summary>
        protected override void OnUpdateBorderColours()
        {
            base.OnUpdateBorderColours();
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

            chaptersPanel.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
        }

        /// <summary>
        /// Like the other button handlers, a disabled click does nothing except show the
        /// DisabledToolTip on the button, which presents the DisabledText set in
        /// RefreshUserInterface.
        /// </summary>
        private void minimiseButton_Click(object sender, EventArgs e)
        {
            if (minimiseButton.Enabled)
            {
                Trace.WriteLine(" -- Chapters Minimise -- ", TraceLevel.Info);
                OnMinimiseClick(e);
                Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Chapters Minimise (Disabled) -- ", TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(minimiseButton);
            }
        }

        /// <summary>
        /// Plays through ChapterController.playSelected; whether playing is possible is judged in
        /// RefreshUserInterface by CanPlaySpecifiedChapters.
        /// </summary>
        private void playButton_Click(object sender, EventArgs e)
        {
            if (playButton.Enabled)
            {
                Trace.WriteLine(" -- Chapter Play -- ", TraceLevel.Info);

                ApplicationController.Instance.ChapterController.playSelected();
            }
            else
            {
                Trace.WriteLine(" -- Chapter Play (Disabled) -- ", TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(playButton);
            }
        }

        /// <summary>
        /// Stops through ChapterController.stopSelected; a disabled stop shows its tooltip the same
        /// way as the other buttons.
        /// </summary>
        private void stopButton_Click(object sender, EventArgs e)
        {
            if (stopButton.Enabled)
            {
                ApplicationController.Instance.ChapterController.stopSelected();
            }
            else
            {
                Trace.WriteLine(" -- Chapter Stop (Disabled) -- ", TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(stopButton);
            }
        }

        /// <summary>
        /// The new chapter takes the string from Sr.GetString("DefaultChapterName") as its name and
        /// goes directly after the current chapter, which is then scrolled to the centre of the
        /// panel.
        /// </summary>
        private void addButton_Click(object sender, EventArgs e)
        {
            if (addButton.Enabled)
            {
                Trace.WriteLine(" -- Chapter Add -- ", TraceLevel.Info);

                string text = Sr.GetString("DefaultChapterName");

                int index = InsertNewChapter(text);
                chaptersPanel.ScrollToCentre(index);

                Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Chapter Add (Disabled) -- ", TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(addButton);
            }
        }

        /// <summary>
        /// Arranging of the panel is suspended for the whole insert and resumed at the end, so the
        /// panel is laid out once after all the changes. The new chapter goes right after the
        /// current one: with CurrentIndex 2 the chapter is inserted and selected at position 3, and
        /// 3 is returned for scrolling.
        /// </summary>
        private int InsertNewChapter(string text)
        {
            chaptersPanel.SuspendArrangeChapters();

            //  First save the input data for the current chapter we are moving from first.
            ApplicationController.Instance.ChapterController.SyncData();

            int index = ApplicationController.Instance.ChapterController.CurrentIndex;
            int position = index + 1;
                        
            // The panel and the episode both insert at the same position, which keeps panel
            // positions and controller indexes aligned.
            chaptersPanel.InsertChapter(text, position);
            ApplicationController.Instance.EpisodeController.InsertNewChapter(position);
            ApplicationController.Instance.ChapterController.MovePosition(position);

            // Name is set only after MovePosition, so it names the new chapter and not the one
            // just left.
            ApplicationController.Instance.ChapterController.Name = text;
            ApplicationController.Instance.ChapterController.SyncUserInterface();

            ApplicationController.Instance.RefreshUI();
            chaptersPanel.ResumeArrangeChapters(true);

            return position;
        }

        /// <summary>
        /// Deletion of the current chapter; DeleteCurrentChapter itself refuses when only one
        /// chapter is left.
        /// </summary>
        private void deleteButton_Click(object sender, EventArgs e)
        {
            if (deleteButton.Enabled)
            {
                Trace.WriteLine(" -- Chapter Delete -- ", TraceLevel.Info);

                DeleteCurrentChapter();

                Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Chapter Delete (Disabled) -- ", TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(deleteButton);
            }
        }

        /// <summary>
        /// With one chapter or fewer nothing happens. Otherwise the current index is removed from
        /// both the panel and the controller, MovePrevious is called, and the UI is reloaded; for
        /// example, with 4 chapters and current index 2, index 2 is removed from both and 3
        /// chapters remain.
        /// </summary>
        private void DeleteCurrentChapter()
        {
            int chapterCount = ApplicationController.Instance.ChapterController.Count;
            if (chapterCount > 1)
            {
                chaptersPanel.SuspendArrangeChapters();

                //  First save the input data for the current chapter we are moving from first.
                ApplicationController.Instance.ChapterController.SyncData();

                int index = ApplicationController.Instance.ChapterController.CurrentIndex;
                
                // The panel and the controller delete the same index, keeping their positions
                // aligned.
                chaptersPanel.DeleteChapterAtPosition(index);
                ApplicationController.Instance.ChapterController.Delete(index);
                ApplicationController.Instance.ChapterController.MovePrevious();

                ApplicationController.Instance.ChapterController.SyncUserInterface();

                ApplicationController.Instance.RefreshUI();
                chaptersPanel.ResumeArrangeChapters(true);
            }
        }

        /// <summary>
        /// Raised when a chapter is dragged to a new place in the panel; only NewPosition reaches
        /// the controller, through SwapPosition, and OldPosition is only written to the trace.
        /// </summary>
        private void chaptersPanel_ChapterMoved(object sender, ChapterContainer.ChapterMovedEventArgs e)
        {
            Trace.WriteLine("Chapter Moved From " + e.OldPosition + " To " + e.NewPosition, TraceLevel.Info);

            ApplicationController.Instance.ChapterController.SwapPosition(e.NewPosition);
        }

        /// <summary>
        /// Handles selection in the panel by moving the controller to the selected position,
        /// wrapped in the save-then-load order the comments inside describe.
        /// </summary>
        private void chaptersPanel_SelectedChanged(object sender, EventArgs e)
        {
            int position = chaptersPanel.SelectedChapter;

            Trace.WriteLine("Chapter Selection Changed To " + position, TraceLevel.Info);

            // Sync any input data on the script tab and the music tab in the current chapter
            // before changing the chapter controllers position.
            ApplicationController.Instance.ScriptController.SyncData();            
            ApplicationController.Instance.SoundController.SyncData();

            ApplicationController.Instance.ChapterController.MovePosition(position);
            
            //  Then sync back to the current chapter data on the script tab and the music tab after
            //  changing the chapter controllers position.
            ApplicationController.Instance.ScriptController.SyncUserInterface();            
            ApplicationController.Instance.SoundController.SyncUserInterface();

            // Centres the newly selected chapter and then asks the chapter controller to redraw.
            chaptersPanel.ScrollSelectedChapterToCentre();

            ApplicationController.Instance.ChapterController.RefreshUI();
        }

        #region Title ToolStrip

        /// <summary>
        /// Builds a new ChapterPopupMenu on every click, placed in screen coordinates at the
        /// bottom-left corner of the title strip, with items as tall as the strip; SyncData first
        /// saves the current chapter's edits before the menu is shown.
        /// </summary>
        private void titleToolStrip_TitleClick(object sender, EventArgs e)
        {
            if (titleToolStrip.TitleEnabled)
            {
                Trace.WriteLine(" -- Chapters Button -- ", TraceLevel.Info);
                ApplicationController.Instance.ChapterController.SyncData();
                
                Point point = PointToScreen(new Point(titleToolStrip.Left, titleToolStrip.Bottom));

                ChapterPopupMenu popupMenu = new ChapterPopupMenu();

                popupMenu.Location = point;
                popupMenu.Size = new Size(100, 100);
                popupMenu.ItemHeight = titleToolStrip.Height;
                popupMenu.Deactivate += new EventHandler(popupMenu_Deactivate);
                popupMenu.ItemClicked += new PopupMenuItemClickedEventHandler(popupMenu_ItemClicked);
                popupMenu.Show(this);
                Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- " + titleToolStrip.Title + " Chapters Button (Disabled) -- ", TraceLevel.Verbose);
                titleToolStrip.ShowDisabledTextToolTip(ApplicationController.Instance.DisabledToolTip);
            }
        }

        /// <summary>
        /// Closing on Deactivate makes the popup go away as soon as it loses focus.
        /// </summary>
        private void popupMenu_Deactivate(object sender, EventArgs e)
        {
            PopupMenu popupMenu = (PopupMenu)sender;
            popupMenu.Close();
        }
        /// <summary>
        /// The item's Object must hold a boxed int chapter index, otherwise the cast throws.
        /// Choosing the current chapter does nothing; otherwise listeners of PreUndoRecordCreated
        /// may cancel, and only when they do not is an undo record pushed before the move.
        /// </summary>
        private void popupMenu_ItemClicked(object sender, PopupMenuItemClickedEventArgs e)
        {
            PopupMenu popupMenu = (PopupMenu)sender;
            
            int index = (int)e.MenuItem.Object;
            popupMenu.Close();
            if (index != ApplicationController.Instance.ChapterController.CurrentIndex)
            {
                PreUndoRedoRecordCreatedEventArgs preArgs = new PreUndoRedoRecordCreatedEventArgs(true);
                OnPreUndoRecordCreated(preArgs);
                if (!preArgs.Cancel)
                {
                    // The record keeps the index being left, so undoing returns to it; for
                    // example, jumping from chapter 1 to 3 stores Index 1.
                    ChangeChapterUndoRecord record = new ChangeChapterUndoRecord();
                    record.Index = ApplicationController.Instance.ChapterController.CurrentIndex;
                    m_undoStack.Add(record);
                    OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));

                    ApplicationController.Instance.ChapterController.MovePosition(index);
                    chaptersPanel.ScrollToCentre(index);
                    ApplicationController.Instance.ChapterController.SyncUserInterface();
                    ApplicationController.Instance.ChapterController.RefreshUI();
                }
            }
        }

        #endregion

        #region Command Keys

        /// <summary>
        /// Only key-down messages are handled: F3 or the media play/pause key plays, and F4 or the
        /// media stop key stops. Both return true even when the action is disabled, so the key is
        /// consumed and a message box shows the reason instead; every other key goes to the base
        /// class.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (msg.Msg == (int)WindowsMessage.WM_KEYDOWN)
            {
                switch (keyData)
                {
                    case Keys.F3:
                    case Keys.MediaPlayPause:
                        if (playButton.Enabled)
                        {
                            ApplicationController.Instance.ChapterController.playSelected();
                        }
                        else
                        {
                            MessageBox.Show(playButton.DisabledText, "play chapter", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        return true;
                    case Keys.F4:
                    case Keys.MediaStop:
                        if (stopButton.Enabled)
                        {
                            ApplicationController.Instance.ChapterController.stopSelected();
                        }
                        else
                        {
                            MessageBox.Show(stopButton.DisabledText, "Stop chapter", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                        return true;
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        #endregion

        #region EnableDisable Interface

       /// <summary>
       /// Each control is disabled with the shared Reason while the user interface is disabled,
       /// unless its "ChaptersGroupBox.&lt;field name&gt;" key is in the Ignore list; otherwise a
       /// control-specific rule decides, and an empty DisabledText is what this method writes for
       /// an available button.
       /// </summary>
       private void RefreshUserInterface()
        {
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.minimiseButton"))
                minimiseButton.DisabledText = EnableDisableUserInterface.Reason;
            else
                minimiseButton.DisabledText = "";
            
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.titleToolStrip"))
                titleToolStrip.DisabledText = EnableDisableUserInterface.Reason;
            else
                titleToolStrip.DisabledText = "";
            
            // Play is available only when ChapterController.CanPlaySpecifiedChapters returns true;
            // otherwise the disabled text comes from Sr.GetString.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.playButton"))
                playButton.DisabledText = EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ChapterController.CanPlaySpecifiedChapters())
                playButton.DisabledText = "";
            else
                playButton.DisabledText = Sr.GetString("chapterPlayButtonDisabled");

            // Stop is available only while sound is playing or paused or the script is recording,
            // since only then is there something to stop.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.stopButton"))
                stopButton.DisabledText = EnableDisableUserInterface.Reason;
            else if(ApplicationController.Instance.SoundController.IsPlaying()
                || ApplicationController.Instance.SoundController.IsPaused()
                || ApplicationController.Instance.ScriptController.IsRecording)
                stopButton.DisabledText = "";
            else
                stopButton.DisabledText = Sr.GetString("chapterStopDisabled");

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.addButton"))
                addButton.DisabledText = EnableDisableUserInterface.Reason;
            else
                addButton.DisabledText = "";
            
            // The count is read once for the delete rule: with 1 chapter delete is disabled, and
            // with 2 or more it is available.
            int chapterCount = ApplicationController.Instance.ChapterController.Count;
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.deleteButton"))
                deleteButton.DisabledText = EnableDisableUserInterface.Reason;
            else if (chapterCount == 1)
                deleteButton.DisabledText = Sr.GetString("chapterDeleteDisabled");
            else
                deleteButton.DisabledText = "";

            // Unlike the buttons, the panel is switched with Enabled directly rather than through
            // a disabled text.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.chaptersPanel"))
                chaptersPanel.Enabled = false;
            else
                chaptersPanel.Enabled = true;

            // Tooltips are set only when the ToolTips option is not Off; the title strip sets its
            // own tooltip, and the buttons go through SetToolTipIfEnabled.
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                string minimiseButtonToolTip = Sr.GetString("ChaptersGroupBox_minimiseButton_ToolTip");
                string titleToolStripToolTip = Sr.GetString("ChaptersGroupBox_titleToolStrip_ToolTip");

                string playButtonToolTip = Sr.GetString("ChaptersGroupBox_playButton_ToolTip");
                string stopButtonToolTip = Sr.GetString("ChaptersGroupBox_stopButton_ToolTip");
                string addButtonToolTip = Sr.GetString("ChaptersGroupBox_addButton_ToolTip");
                string deleteButtonToolTip = Sr.GetString("ChaptersGroupBox_deleteButton_ToolTip");

                titleToolStrip.SetToolTip(ApplicationController.Instance.EnabledToolTip, titleToolStripToolTip);


                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(minimiseButton, minimiseButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(playButton, playButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(stopButton, stopButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(addButton, addButtonToolTip);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(deleteButton, deleteButtonToolTip);
            }
        }

        #region ChapterController Events

        private void ChapterController_RefreshUserInterface(object sender, EventArgs e)
        {
            RefreshUserInterface();
        }
        /// <summary>
        /// The controller reads the current chapter's data from the panel; this is the handler that
        /// ChapterController.SyncData depends on.
        /// </summary>
        private void ChapterController_SynchroniseData(object sender, EventArgs e)
        {
            ApplicationController.Instance.ChapterController.SaveDataFromUserInterface(chaptersPanel);
        }
        /// <summary>
        /// The reverse direction: the controller writes its current chapter data into the panel.
        /// </summary>
        private void ChapterController_SynchroniseUserInterface(object sender, EventArgs e)
        {
            ApplicationController.Instance.ChapterController.LoadUserInterfaceFromData(chaptersPanel);
        }
        /// <summary>
        /// Takes a new list copied from e.Ignore, so later changes to the event arguments do not
        /// change which controls are exempt; a null Ignore would make the List constructor throw.
        /// </summary>
        private void ChapterController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
        {
            EnableDisableUserInterface.Reason = e.Reason;
            EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
            EnableDisableUserInterface.EnableUserInterface = false;
            RefreshUserInterface();
        }
        /// <summary>
        /// Clears the reason and the exemptions so that RefreshUserInterface falls through to each
        /// control's own rule.
        /// </summary>
        private void ChapterController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
        {
            EnableDisableUserInterface.Reason = "";
            EnableDisableUserInterface.Ignore = new List<string>();
            EnableDisableUserInterface.EnableUserInterface = true;
            RefreshUserInterface();
        }
        #endregion

        #endregion

        /// <summary>
        /// Texts are applied again from this type's resources for the title strip and the four
        /// buttons; the minimise button and the panel are not part of this refresh.
        /// </summary>
        private void ApplicationController_CultureChanged(object sender, EventArgs e)
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChaptersGroupBox));

            resources.ApplyResources(titleToolStrip, "titleToolStrip");
            resources.ApplyResources(addButton, "addButton");
            resources.ApplyResources(playButton, "playButton");
            resources.ApplyResources(stopButton, "stopButton");
            resources.ApplyResources(deleteButton, "deleteButton");
        }

        /// <summary>
        /// After the base restore, focus goes to the chapter panel, so keyboard input reaches the
        /// chapter list.
        /// </summary>
        public override void Restore()
        {
            base.Restore();
            chaptersPanel.Focus();
        }

        #endregion


        #endregion

        #region Events

        #region IUndoRedo

        public event EventHandler PerformRedo;
        public event EventHandler PerformUndo;
        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;
        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

        #endregion

        /// <summary>
        /// Each raiser checks for null first, so raising with no subscribers does nothing; the
        /// constructor subscribes the UndoRedoManager to all six events.
        /// </summary>
        protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreUndoRecordCreated != null) PreUndoRecordCreated(this, e);
        }
        protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            if (PreRedoRecordCreated != null) PreRedoRecordCreated(this, e);
        }
        protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
        {
            if (UndoRecordCreated != null) UndoRecordCreated(this, e);
        }
        protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
        {
            if (RedoRecordCreated != null) RedoRecordCreated(this, e);
        }
        protected virtual void OnPerformUndo(EventArgs e)
        {
            if (PerformUndo != null) PerformUndo(this, e);
        }
        protected virtual void OnPerformRedo(EventArgs e)
        {
            if (PerformRedo != null) PerformRedo(this, e);
        }

        #endregion

        #region IUndoRedo Methods

        /// <summary>
        /// Clears only this box's redo records; the UndoRedoManager's own state is not touched
        /// here.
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
        /// With useEvent true the UndoRedoManager is told through PerformRedo and decides what
        /// happens. With false, an empty list returns silently; otherwise the last record is
        /// performed, its returned inverse is pushed onto the undo list, the record is removed, and
        /// UndoRecordCreated reports the new undo entry.
        /// </summary>
        public void Redo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformRedo(EventArgs.Empty);
            }
            else
            {
                int count = m_redoStack.Count;
                if (count < 1) return;
                IUndoRecord record = m_redoStack[count - 1];
                IUndoRecord undo = record.Perform(this);
                m_undoStack.Add(undo);
                m_redoStack.RemoveAt(count - 1);
                OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
            }
        }
        /// <summary>
        /// The parameterless form always works on this box's own lists.
        /// </summary>
        public void Redo()
        {
            Redo(false);
        }

        /// <summary>
        /// The mirror of Redo: the last undo record is performed, its inverse goes onto the redo
        /// list and RedoRecordCreated is raised. For example, after a popup jump from 1 to 3, Undo
        /// moves back to 1 and leaves a redo record with Index 3.
        /// </summary>
        public void Undo(bool useEvent)
        {
            if (useEvent)
            {
                OnPerformUndo(EventArgs.Empty);
            }
            else
            {
                int count = m_undoStack.Count;
                if (count < 1) return;
                IUndoRecord record = m_undoStack[count - 1];
                IUndoRecord redo = record.Perform(this);
                m_redoStack.Add(redo);
                m_undoStack.RemoveAt(count - 1);
                OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
            }
        }
        /// <summary>
        /// The parameterless form always works on this box's own lists.
        /// </summary>
        public void Undo()
        {
            Undo(false);
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the components container only when disposing from code and the container
        /// exists, then lets the base class release the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls and lays them out in a 550 by 250 box: the 32-pixel minimise
        /// button at the top left, the title strip beside it holding the four 20-pixel buttons, and
        /// the chapter panel anchored on all four sides below them. Titles and button texts come
        /// from the localised resources.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ChaptersGroupBox));
            this.chaptersPanel = new ChapterContainer();
            this.titleToolStrip = new GroupBoxToolStrip();
            this.playButton = new ToolStripPlayButton();
            this.stopButton = new ToolStripStopButton();
            this.addButton = new ToolStripAddButton();
            this.deleteButton = new ToolStripDeleteButton();
            this.minimiseButton = new GradientTextButton();
            this.SuspendLayout();
            // 
            // minimiseButton
            // 
            this.minimiseButton.AutoSize = false;
            this.minimiseButton.BackColor = Color.FromArgb(235, 255, 170);
            this.minimiseButton.BackColor2 = Color.FromArgb(153, 204, 0);
            this.minimiseButton.BorderColor = Color.FromArgb(89, 121, 217);
            this.minimiseButton.BorderStyle = BorderStyle.FixedSingle;
            this.minimiseButton.HoverFont = new Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.minimiseButton.HoverForeColor = Color.FromArgb(89, 121, 217);
            this.minimiseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.minimiseButton.Location = new Point(0, 0);
            this.minimiseButton.Margin = new Padding(0);
            this.minimiseButton.Name = "minimiseButton";
            this.minimiseButton.PressedFont = new Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.minimiseButton.PressedForeColor = Color.FromArgb(89, 121, 217);
            this.minimiseButton.Shadow = true;
            this.minimiseButton.ShadowColor = Color.White;
            this.minimiseButton.Size = new Size(32, 32);
            this.minimiseButton.TabIndex = 0;
            this.minimiseButton.Text = "-";
            this.minimiseButton.Click += new EventHandler(this.minimiseButton_Click);
            // 
            // chaptersPanel
            // 
            this.chaptersPanel.AllowDrop = true;
            this.chaptersPanel.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.chaptersPanel.BackColor = Color.White;
            this.chaptersPanel.BorderColor = Color.FromArgb(89, 121, 217);
            this.chaptersPanel.ForeColor = Color.Black;
            this.chaptersPanel.Location = new Point(0, 31);
            this.chaptersPanel.Margin = new Padding(0);
            this.chaptersPanel.Name = "chaptersPanel";
            this.chaptersPanel.Size = new Size(550, 219);
            this.chaptersPanel.TabIndex = 2;
            this.chaptersPanel.ChapterMoved += new ChapterContainer.ChapterMovedEventHandler(this.chaptersPanel_ChapterMoved);
            this.chaptersPanel.SelectedChapterChanged += new EventHandler(this.chaptersPanel_SelectedChanged);
            // 
            // titleToolStrip
            // 
            this.titleToolStrip.Anchor = ((AnchorStyles)((AnchorStyles.Top | AnchorStyles.Left)));
            this.titleToolStrip.AutoSize = true;
            this.titleToolStrip.Controls.AddRange(new Control[] {
            this.playButton,
            this.stopButton,
            this.addButton,
            this.deleteButton});
            this.titleToolStrip.Font = new Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.titleToolStrip.ForeColor = Color.FromArgb(89, 121, 217);
            this.titleToolStrip.Location = new Point(31, 0);
            this.titleToolStrip.Margin = new Padding(0);
            this.titleToolStrip.Name = "titleToolStrip";
            this.titleToolStrip.Padding = new Padding(0, 0, 6, 0);
            this.titleToolStrip.Size = new Size(519, 32);
            this.titleToolStrip.TabIndex = 3;
            resources.ApplyResources(this.titleToolStrip, "titleToolStrip");
            this.titleToolStrip.TitleClick += new EventHandler(this.titleToolStrip_TitleClick);
            // 
            // playButton
            // 
            this.playButton.AutoSize = false;
            this.playButton.Location = new Point(84, 6);
            this.playButton.Margin = new Padding(3, 6, 3, 6);
            this.playButton.Name = "playButton";
            this.playButton.Size = new Size(20, 20);
            resources.ApplyResources(this.playButton, "playButton");
            this.playButton.Click += new EventHandler(this.playButton_Click);
            // 
            // stopButton
            // 
            this.stopButton.AutoSize = false;
            this.stopButton.Location = new Point(110, 6);
            this.stopButton.Margin = new Padding(3, 6, 3, 6);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new Size(20, 20);
            resources.ApplyResources(this.stopButton, "stopButton");
            this.stopButton.Click += new EventHandler(this.stopButton_Click);
            // 
            // addButton
            // 
            this.addButton.AutoSize = false;
            this.addButton.Location = new Point(188, 6);
            this.addButton.Margin = new Padding(3, 6, 3, 6);
            this.addButton.Name = "addButton";
            this.addButton.Size = new Size(20, 20);
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Click += new EventHandler(this.addButton_Click);
            // 
            // deleteButton
            // 
            this.deleteButton.AutoSize = false;
            this.deleteButton.Location = new Point(214, 6);
            this.deleteButton.Margin = new Padding(3, 6, 3, 6);
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Size = new Size(20, 20);
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
            // 
            // ChaptersGroupBox
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.Transparent;
            this.Controls.Add(this.minimiseButton);
            this.Controls.Add(this.titleToolStrip);
            this.Controls.Add(this.chaptersPanel);
            this.Font = new Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = Color.FromArgb(89, 121, 217);
            this.Name = "ChaptersGroupBox";
            this.Size = new Size(550, 250);
            this.ResumeLayout(false);
        }

        #endregion

        #region Undo Classes

        /// <summary>
        /// An undo record that holds only the chapter index to return to; the same class serves as
        /// both the undo and the redo record.
        /// </summary>
        private class ChangeChapterUndoRecord : IUndoRecord
        {
            private int m_index;
            public int Index
            {
                get
                {
                    return m_index;
                }
                set
                {
                    m_index = value;
                }
            }

            #region IUndoRecord Members

            /// <summary>
            /// Stores the current index in a new record before moving, and returns that record as
            /// the inverse, so undo and redo swap two records back and forth; for example, a record
            /// with Index 1 taken while at chapter 3 moves to 1 and returns a record with Index 3.
            /// The cast throws if the control is not a ChaptersGroupBox.
            /// </summary>
            public IUndoRecord Perform(IUndoRedo control)
            {
                ChaptersGroupBox groupBox = (ChaptersGroupBox)control;

                ChangeChapterUndoRecord record = new ChangeChapterUndoRecord();
                record.Index = ApplicationController.Instance.ChapterController.CurrentIndex;

                ApplicationController.Instance.ChapterController.MovePosition(Index);
                ApplicationController.Instance.ChapterController.SyncUserInterface();
                ApplicationController.Instance.ChapterController.RefreshUI();

                return record;
            }

            #endregion
        }

        #endregion
    }
    #endregion
}
