/*
 * Hosts an episode's chapter list in a group box with a title strip and play, stop, add, delete
 * and minimise buttons, and routes each user action to the chapter, script, sound and episode
 * controllers of the application singleton. The panel keeps no chapter data of its own. Before a
 * change it asks the controllers to sync data out of the user interface, then it moves the current
 * position, syncs back and refreshes. The controllers call back through events that save or load
 * the chapter container and rebuild disabled reasons and tooltips. Chapter switches made from the
 * title popup go on a private undo stack of self-inverting records.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Evdador.Forms;
using Evdador.Podium.Controller;
using Evdador.Xml.Podcasting;
using Evdador.Podium.Options;
using Evdador.Podium.Properties;

using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Controls
{
	class ChaptersGroupBox : GroupBox, IUndoRedo
	{
		#region Undo/Redo
		/// <summary>
		/// Both lists act as stacks whose top is the last element. Undo performs the top record
		/// here and pushes its inverse onto the redo list, and Redo does the reverse, so one switch
		/// can bounce between the two lists any number of times.
		/// </summary>
		private List<IUndoRecord> m_undoStack = new List<IUndoRecord>();
		/// <summary>
		/// Receives the inverse records produced by Undo and loses entries only through Redo
		/// consuming them or CleanRedoStack.
		/// </summary>
		private List<IUndoRecord> m_redoStack = new List<IUndoRecord>();
		
		/// <summary>
		/// Fires when a redo has been executed.
		/// </summary>
		public event EventHandler PerformRedo;

		/// <summary>
		/// Fires when an undo has been executed.
		/// </summary>
		public event EventHandler PerformUndo;

		/// <summary>
		/// Event raised before a record is created on the redo stack.
		/// </summary>
		public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;

		/// <summary>
		/// Event raised before a record is created on the undo stack.
		/// </summary>
		public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;

		/// <summary>
		/// Event raised when a record is created on the redo stack.
		/// </summary>
		public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;

		/// <summary>
		/// Event raised when a record is created on the undo stack.
		/// </summary>
		public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

		/// <summary>
		/// Invokes the PreUndoRecordCreated event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			// The null check avoids a NullReferenceException when nothing is attached. The
			// constructor attaches the application's undo/redo manager to all six events, so each
			// has a subscriber once construction finishes.
			if (PreUndoRecordCreated != null)
			{
				PreUndoRecordCreated(this, e);
			}
		}

		/// <summary>
		/// Invokes the PreRedoRecordCreated event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if (PreRedoRecordCreated != null)
			{
				PreRedoRecordCreated(this, e);
			}
		}
		
		/// <summary>
		/// Invokes the UndoRecordCreated event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (UndoRecordCreated != null)
			{
				UndoRecordCreated(this, e);
			}
		}

		/// <summary>
		/// Invokes the RedoRecordCreated event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (RedoRecordCreated != null)
			{
				RedoRecordCreated(this, e);
			}
		}

		/// <summary>
		/// Invokes the PerformUndo event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPerformUndo(EventArgs e)
		{
			if (PerformUndo != null)
			{
				PerformUndo(this, e);
			}
		}

		/// <summary>
		/// Invokes the PerformRedo event.
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnPerformRedo(EventArgs e)
		{
			if (PerformRedo != null)
			{
				PerformRedo(this, e);
			}
		}

		/// <summary>
		/// Cleans the Redo stack.
		/// </summary>
		public void CleanRedoStack()
		{
			m_redoStack.Clear();
		}

		/// <summary>
		/// Cleans the Undo stack.
		/// </summary>
		public void CleanUndoStack()
		{
			m_undoStack.Clear();
		}

		/// <summary>
		/// Redo the last undone item.
		/// </summary>
		public void Redo(bool useEvent)
		{
			// With useEvent set, the request goes to the PerformRedo subscribers, which the
			// constructor wires to the application's undo/redo manager, instead of replaying this
			// control's own stack.
			if (useEvent)
			{
				OnPerformRedo(System.EventArgs.Empty);
			}
			else
			{
				int redoStackSize = m_redoStack.Count;

				// An empty redo stack makes the call a silent no-op.
				if (redoStackSize < 1)
				{
					return;
				}

				IUndoRecord record = m_redoStack[redoStackSize-1];

				// Perform applies the record and returns its inverse, which becomes the new undo
				// entry. Example: a redo record holding 5 while chapter 2 is current moves to 5
				// and returns a record holding 2, which Undo can later use to go back.
				IUndoRecord tempRecord = record.Perform(this);

				m_undoStack.Add(tempRecord);
				m_redoStack.RemoveAt(redoStackSize-1);

				// Passes false, unlike the popup handler, which passes true when it records a
				// brand-new chapter switch.
				OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
			}
		}

		/// <summary>
		/// Redo the last undone item.
		/// </summary>
		public void Redo()
		{
			this.Redo(false);
		}

		/// <summary>
		/// Undo the last action.
		/// </summary>
		public void Undo(bool useEvent)
		{
			// Mirrors Redo(bool). With useEvent set, the PerformUndo subscribers handle it;
			// otherwise the top undo record is performed and its inverse is pushed onto the redo
			// stack.
			if (useEvent)
			{
				OnPerformUndo(System.EventArgs.Empty);
			}
			else
			{
				int undoStackSize = m_undoStack.Count;

				if (undoStackSize < 1)
				{
					return;
				}

				IUndoRecord record = m_undoStack[undoStackSize-1];

				IUndoRecord tempRecord = record.Perform(this);

				m_redoStack.Add(tempRecord);
				m_undoStack.RemoveAt(undoStackSize-1);
				
				// Announced as a redo record because the inverse now sits on the redo stack.
				OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
			}
		}

		/// <summary>
		/// Undo the last action.
		/// </summary>
		public void Undo()
		{
			this.Undo(false);
		}


		/// <summary>
		/// Undo record used for changing the current chapter.
		/// </summary>
		private class ChangeChapterUndoRecord : IUndoRecord
		{
			/// <summary>
			/// Holds whatever CurrentIndex was when the record was made, which includes -1 when no
			/// numbered chapter was current.
			/// </summary>
			private int m_index;

			/// <summary>
			/// Chapter index of the last change.
			/// </summary>
			public int Index
			{
				get { return m_index; }
				set { m_index = value; }
			}

			/// <summary>
			/// Performs an undo/redo
			/// </summary>
			/// <param name="control">The control to perform the change on.</param>
			/// <returns>An IUndoRecord representing the inverse (undo/redo) for future Performing.</returns>
			public IUndoRecord Perform(IUndoRedo control)
			{
				ChaptersGroupBox controller = (ChaptersGroupBox)control;

				ChangeChapterUndoRecord  newUndoRecord = new ChangeChapterUndoRecord();
				// The position is captured before moving, so the returned record is the exact
				// inverse: performing it later moves back to where this call started.
				newUndoRecord.Index = ApplicationController.Instance.ChapterController.CurrentIndex;

				ApplicationController.Instance.ChapterController.MovePosition(this.Index);
				// The sync and refresh follow the move in the same order the popup handler uses
				// when it first switches chapters.
				ApplicationController.Instance.ChapterController.SyncUserInterface();
				ApplicationController.Instance.ChapterController.RefreshUI();

				return newUndoRecord;
			}
		}

		#endregion
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Shows the chapter rows. The chapter controller saves from it and loads into it through
		/// the SynchroniseData and SynchroniseUserInterface handlers, and its undo events are wired
		/// to the same manager as this control's.
		/// </summary>
		private ChapterContainer chaptersPanel;
		private GroupBoxToolStrip titleToolStrip;
		private ToolStripPlayButton playButton;
		private ToolStripStopButton stopButton;
		private ToolStripAddButton addButton;
		private ToolStripDeleteButton deleteButton;
		private GradientTextButton minimiseButton;

		/// <summary>
		/// Constructor
		/// </summary>
		public ChaptersGroupBox()
		{
			// Designer setup has to run first because every statement after it uses the controls
			// it creates.
			InitializeComponent();

			titleToolStrip.Title = Sr.GetString("ChaptersToolbarTitle");
			addButton.AccessibleName = Sr.GetString("ChaptersGroup_AddAccessibleName");
			playButton.AccessibleName = Sr.GetString("ChaptersGroup_PlayAccessibleName");
			stopButton.AccessibleName = Sr.GetString("ChaptersGroup_StopAccessibleName");
			deleteButton.AccessibleName = Sr.GetString("ChaptersGroup_DeleteAccessibleName");
			// The accessible name is formatted with the title assigned just above, so this line
			// has to follow that assignment.
			minimiseButton.AccessibleName = Sr.GetString("MinimiseGroup_AccessibleName", this.titleToolStrip.Title);

			// Drag events from both the group box and the chapter container go to the same
			// handlers, so a drop over either one is forwarded to the application controller.
			this.AllowDrop = true;
			this.chaptersPanel.AllowDrop = true;


			this.DragEnter += new DragEventHandler(Control_DragEnter);
			this.DragDrop += new DragEventHandler(Control_DragDrop);
			this.DragLeave += new EventHandler(Control_DragLeave);

			this.chaptersPanel.DragEnter += new DragEventHandler(Control_DragEnter);
			this.chaptersPanel.DragDrop += new DragEventHandler(Control_DragDrop);
			this.chaptersPanel.DragLeave += new EventHandler(Control_DragLeave);

			InitialiseToolStripButtons();
			
			// This control and its chapter container both report undo activity to the single
			// application undo/redo manager. That wiring is also how Undo(true) and Redo(true)
			// reach the manager through PerformUndo and PerformRedo.
			this.PreUndoRecordCreated +=
				new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			this.PreRedoRecordCreated +=
				new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			this.UndoRecordCreated +=
				new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			this.RedoRecordCreated +=
				new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
			this.PerformUndo +=
				new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
			this.PerformRedo +=
				new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

			this.chaptersPanel.PreUndoRecordCreated +=
				new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			this.chaptersPanel.PreRedoRecordCreated +=
				new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			this.chaptersPanel.UndoRecordCreated +=
				new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			this.chaptersPanel.RedoRecordCreated +=
				new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
			this.chaptersPanel.PerformUndo +=
				new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
			this.chaptersPanel.PerformRedo +=
				new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

			// The chapter controller drives this panel through these events. Refresh, enable and
			// disable rebuild the button state, while the two synchronise events move data between
			// the controller and the chapter container.
			ApplicationController.Instance.ChapterController.RefreshUserInterface +=
				new EventHandler(ChapterController_RefreshUserInterface);
			ApplicationController.Instance.ChapterController.SynchroniseData +=
				new EventHandler(ChapterController_SynchroniseData);
			ApplicationController.Instance.ChapterController.SynchroniseUserInterface +=
				new EventHandler(ChapterController_SynchroniseUserInterface);
			ApplicationController.Instance.ChapterController.DisableUserInterface +=
				new DisableUserInterfaceEventHandler(ChapterController_DisableUserInterface);
			ApplicationController.Instance.ChapterController.EnableUserInterface +=
				new EnableUserInterfaceEventHandler(ChapterController_EnableUserInterface);

			
			ApplicationController.Instance.CultureChanged +=
				new EventHandler(ApplicationController_CultureChanged);


			// Keyboard focus on the minimise button shows its tooltip at once. The disabled
			// tooltip is chosen when the button is not enabled, so the reason is visible without
			// hovering.
			minimiseButton.Enter +=
				new EventHandler(minimiseButton_Enter);
		}

		void minimiseButton_Enter(object sender, EventArgs e)
		{
			GradientTextButton button = sender as GradientTextButton;

			if (button != null)
			{
				if (button.Enabled)
				{
					ApplicationController.Instance.EnabledToolTip.ForceShow(button);
				}
				else
				{
					ApplicationController.Instance.DisabledToolTip.ForceShow(button);
				}
			}
		}

		protected override void OnApplicationFontChanged(EventArgs e)
		{
			base.OnApplicationFontChanged(e);
		}

		private void Control_DragEnter(object sender, DragEventArgs e)
		{
			ApplicationController.Instance.DoDragEnter(e);
		}

		private void Control_DragDrop(object sender, DragEventArgs e)
		{
			// Drops pass the parent control rather than this group box, so the application
			// controller works with the control that hosts the panel.
			ApplicationController.Instance.DoDragDrop(e, this.Parent);
		}

		private void Control_DragLeave(object sender, EventArgs e)
		{
			ApplicationController.Instance.DoDragLeave();
		}

		public override bool CanCut
		{
			get
			{
				// Reports only the container's ability to cut, even though Cut itself can fall
				// back to cutting the whole chapter.
				return this.chaptersPanel.CanCut;
			}
		}

		public override bool CanCopy
		{
			get
			{
				return this.chaptersPanel.CanCopy;
			}
		}

		public override bool CanPaste
		{
			get
			{
				// The container's own paste wins. Otherwise a whole chapter can be pasted when one
				// is on the clipboard, no chapter title box is visible for editing, and the
				// selected control is a chapter container.
				if (this.chaptersPanel.CanPaste)
				{
					return true;
				}

				if (!this.chaptersPanel.SelectedChapterTitleTextBoxIsVisible() &&
					ClipboardManager.ContainsChapter &&
					(this.SelectedControl is ChapterContainer))
				{
					return true;
				}

				return false;
			}
		}

		public override void Cut()
		{
			base.Cut();
			
			// When the container cannot cut its own selection, the whole current chapter is copied
			// and then deleted. With a single chapter nothing happens, not even the copy, which
			// matches the rule that the last chapter cannot be deleted.
			if (!this.chaptersPanel.Cut())
			{
				if (ApplicationController.Instance.ChapterController.Count > 1)
				{
					// The copy has to come before the delete because CopyChapterToClipboard reads
					// the current chapter from the controllers.
					CopyChapterToClipboard();
					
					DeleteCurrentChapter();
				}
			}
		}

		public override void Copy()
		{
			base.Copy();

			// If the container has nothing to copy, the whole current chapter goes to the
			// clipboard with its script and mix.
			if (!this.chaptersPanel.Copy())
			{
				CopyChapterToClipboard();
			}
		}

		public void CopyChapterToClipboard()
		{
			// Pulls the latest edits out of the user interface so the name read next is up to
			// date.
			ApplicationController.Instance.ChapterController.SyncData();

			ClipboardManager.ChapterClipboardObject clipboardObject = new ClipboardManager.ChapterClipboardObject();

			clipboardObject.Name = ApplicationController.Instance.ChapterController.Name;
			// Actors, lines and font size come from the script controller and the mix from the
			// sound controller, all for the chapter that is current at this moment.
			clipboardObject.Actors = ApplicationController.Instance.ScriptController.GetActors();
			clipboardObject.Lines = ApplicationController.Instance.ScriptController.GetLines();
			clipboardObject.FontSize = ApplicationController.Instance.ScriptController.FontSize;
			// The composition data is passed through MixingDesk.CopyCompositionData rather than
			// storing the sound controller's live object.
			clipboardObject.CompositionData = Evdador.DirectShow.MixingDesk.CopyCompositionData(ApplicationController.Instance.SoundController.CompositionData);

			DataFormats.Format format = ClipboardManager.ChapterClipboardObject.Format;
			// Stored under the chapter format's name, the same format Paste looks up.
			ClipboardManager.AddObject(clipboardObject, format.Name);
		}

		public override void Paste()
		{
			base.Paste();

			DataFormats.Format format = ClipboardManager.ChapterClipboardObject.Format;
			
			// A chapter on the clipboard takes priority; only when none is found does the
			// container get its own paste.
			ClipboardManager.ChapterClipboardObject clipboardObject = ClipboardManager.GetObject<ClipboardManager.ChapterClipboardObject>(format);

			if (clipboardObject != null)
			{
				// Edits to the outgoing chapter are synced so they are stored against it before
				// InsertNewChapter moves the current position.
				ApplicationController.Instance.SyncData();

				// The new chapter is inserted after the current one and becomes current, so the
				// script and sound setters below fill the new chapter, not the one that was
				// selected.
				int newIndex = InsertNewChapter(clipboardObject.Name);
				chaptersPanel.ScrollToCentre(newIndex);

				ApplicationController.Instance.ScriptController.SetActors(clipboardObject.Actors);
				ApplicationController.Instance.ScriptController.SetLines(clipboardObject.Lines);
				ApplicationController.Instance.ScriptController.FontSize = clipboardObject.FontSize;

				Evdador.DirectShow.CompositionData compositionData = clipboardObject.CompositionData;

				if (compositionData != null)
				{
					// ForceAddVolumes is applied to the pasted data before it reaches the mixing
					// desk, and the master volume is set separately after the paste.
					compositionData.ForceAddVolumes();

					ApplicationController.Instance.SoundController.MixingDesk.Paste(compositionData, true);
					ApplicationController.Instance.SoundController.MixingDesk.SetVolume(compositionData.MasterVolume);
					ApplicationController.Instance.SoundController.SyncData();
				}

				// Only a pasted composition that has tracks changes the episode status; a missing
				// or empty mix leaves it alone.
				if (compositionData != null && compositionData.HasTracks)
				{
					ApplicationController.Instance.EpisodeController.EpisodeStatus = EpisodeStatus.TO_STANDALONE;
				}

				// The sound is marked as edited even when the clipboard chapter carried no
				// composition data.
				ApplicationController.Instance.SoundController.MarkSoundAsEdited();

				// A full sync and refresh at the end lets every panel show the pasted chapter.
				ApplicationController.Instance.SyncUserInterface();
				ApplicationController.Instance.RefreshUI();
			}
			else
			{
				this.chaptersPanel.Paste();
			}
		}
		
		public override ValidationResult Validate()
		{
			return new ValidationResult();
		}
		
		private void InitialiseToolStripButtons()
		{
			// Each toolbar button starts with its enabled image.
			playButton.SetEnabledImage();
			stopButton.SetEnabledImage();
			addButton.SetEnabledImage();
			deleteButton.SetEnabledImage();
		}

		protected override void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
			base.OnApplicationColoursChanged (sender, e);
		}

		protected override void OnUpdateApplicationColours()
		{
			base.OnUpdateApplicationColours ();
		}

		protected override void OnUpdateToolStripColours()
		{
			base.OnUpdateToolStripColours ();

			// The minimise button's gradient and shadow follow the current tool strip colours
			// whenever they change.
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
			base.OnUpdateBorderColours ();

			minimiseButton.ForeColor = ApplicationColours.Instance.TextColour;
			minimiseButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
			minimiseButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;

			minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
			minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
			minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
			
			minimiseButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
			minimiseButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;

			// Borders use the normal border colour at alpha 128, about half opaque, for every
			// button state and for the chapter container.
			minimiseButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			minimiseButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			minimiseButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);

			chaptersPanel.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
		}

		private void minimiseButton_Click(object sender, EventArgs e)
		{
			// A button that reports not enabled still receives the click here and answers it with
			// the disabled tooltip instead of acting. The play, stop, add and delete handlers
			// follow the same pattern.
			if (minimiseButton.Enabled)
			{
				Trace.WriteLine(" -- Chapters Minimise -- ", TraceLevel.Info);
				OnMinimiseClick(e);	
				Trace.WriteLine(" -- Done: chapters minimised -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Chapters Minimise (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(minimiseButton);
			}
		}

		private void playButton_Click(object sender, EventArgs e)
		{
			if (playButton.Enabled)
			{
				// Playing and stopping are left to the chapter controller; this handler only
				// decides whether to act or to show the reason it cannot.
				ApplicationController.Instance.ChapterController.playSelected();
			}
			else
			{
				Trace.WriteLine(" -- Chapter Play (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(playButton);
			}
		}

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

		private void addButton_Click(object sender, EventArgs e)
		{
			if (addButton.Enabled)
			{
				Trace.WriteLine(" -- Chapter Add -- ", TraceLevel.Info);

				// A new chapter gets the localised default name, and its title box is then focused
				// so the user can type a title straight away.
				string text = Sr.GetString("DefaultChapterName");

				int newChapterIndex = InsertNewChapter(text);

				chaptersPanel.ScrollToCentre(newChapterIndex);

				// The earlier scroll brings the new row into view before its title box takes
				// focus.
				chaptersPanel.FocusChapterTitle(newChapterIndex);				

				Trace.WriteLine(" -- Done: added chapter -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Chapter Add (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(addButton);
			}
		}

		private int InsertNewChapter(string text)
		{
			// Suspending arrangement stops the container from laying out rows repeatedly while the
			// backing and new chapters go in. ResumeArrangeChapters(true) at the end lays them out
			// once.
			bool newBacked = false;
			chaptersPanel.SuspendArrangeChapters();

            // Add backing chapter
            //
			ApplicationController.Instance.ChapterController.SyncData();

			// If the container has no backing chapter yet, one is added to the episode first.
			// newBacked then tells the container to create that row together with the new chapter.
			if (!chaptersPanel.BackingChapterCreated)
			{
				Trace.WriteLine(" -- Backing Chapter Add -- ", TraceLevel.Info);
				
				ApplicationController.Instance.EpisodeController.InsertBackingChapter();
				newBacked = true;
				
				Trace.WriteLine(" -- Done: added backing chapter -- ", TraceLevel.Info);
			}
			
			int currentIndex = ApplicationController.Instance.ChapterController.CurrentIndex;
			int chapterIndex = 0;

			// With no numbered chapter current (index -1) the new chapter is appended; otherwise
			// it goes directly after the current one. Example: current 2 gives index 3, and
			// current -1 with 4 chapters gives index 4.
			if (currentIndex < 0)
			{
				chapterIndex = ApplicationController.Instance.ChapterController.Count;
			}
			else
			{
				chapterIndex = currentIndex + 1;
			}

            // Add specified chapter
            //
			chaptersPanel.InsertChapter(text, chapterIndex, newBacked);
			// The container row goes in before the episode data. The position then moves to the
			// new index, and only after that is the name set, so Name applies to the new chapter.
			ApplicationController.Instance.EpisodeController.InsertNewChapter(chapterIndex);
			ApplicationController.Instance.ChapterController.MovePosition(chapterIndex);
			ApplicationController.Instance.ChapterController.Name = text;
			ApplicationController.Instance.ChapterController.SyncUserInterface();
			ApplicationController.Instance.RefreshUI();

			chaptersPanel.ResumeArrangeChapters(true);

			// Returned so callers can scroll to the new row and focus it.
			return chapterIndex;
		}

		private void deleteButton_Click(object sender, EventArgs e)
		{
			if (deleteButton.Enabled)
			{
				Trace.WriteLine(" -- Chapter Delete -- ", TraceLevel.Info);
			
				DeleteCurrentChapter();

				Trace.WriteLine(" -- Done: chapter deleted -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Chapter Delete (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(deleteButton);
			}
		}

		private void DeleteCurrentChapter()
		{
			// Deletion needs at least two chapters and a current index of 0 or more; otherwise no
			// chapter changes. Arrangement is still suspended and resumed as a pair in either
			// case.
			int count = ApplicationController.Instance.ChapterController.Count;

			if (count > 1)
			{
				chaptersPanel.SuspendArrangeChapters();

				// Pending edits are synced before the index is read and the row is removed.
				ApplicationController.Instance.ChapterController.SyncData();
				int selection = ApplicationController.Instance.ChapterController.CurrentIndex;
				if (selection >= 0)
				{
					// The row leaves the container before the controller deletes the data, and
					// MovePrevious then steps the position back.
					chaptersPanel.DeleteChapterAtPosition(selection);

					ApplicationController.Instance.ChapterController.Delete(selection);
					ApplicationController.Instance.ChapterController.MovePrevious();
					ApplicationController.Instance.ChapterController.SyncUserInterface();

					ApplicationController.Instance.RefreshUI();
				}
				
				chaptersPanel.ResumeArrangeChapters(true);
			}
		}

		private void chaptersPanel_ChapterMoved(object sender, ChapterContainer.ChapterMovedEventArgs e)
		{
			// Only NewPosition is passed on to the controller; OldPosition is used for the trace
			// alone.
			Trace.WriteLine("Chapter Moved From " + e.OldPosition + " To " + e.NewPosition, TraceLevel.Info);
			ApplicationController.Instance.ChapterController.SwapPosition(e.NewPosition);
		}

		private void chaptersPanel_SelectedChanged(object sender, EventArgs e)
		{
			// A selection made through the container is not recorded on the undo stack; only
			// switches from the title popup are.
			int index = chaptersPanel.SelectedChapter;
			Trace.WriteLine("Chapter Selection Changed To " + index, TraceLevel.Info);

			// All three controllers save the outgoing chapter's edits before the position moves.
			// The script and sound controllers then reload their views for the incoming chapter.
			ApplicationController.Instance.ChapterController.SyncData();
			ApplicationController.Instance.ScriptController.SyncData();
			ApplicationController.Instance.SoundController.SyncData();

			ApplicationController.Instance.ChapterController.MovePosition(index);	// move position...

			ApplicationController.Instance.ScriptController.SyncUserInterface();
			ApplicationController.Instance.SoundController.SyncUserInterface();

			chaptersPanel.ScrollSelectedChapterToCentre();

			ApplicationController.Instance.ChapterController.RefreshUI();
		}
		
        private void titleToolStrip_TitleClick(object sender, EventArgs e)
        {
            // OnEnter runs first, so a click on the title activates the group even when the popup
            // is disabled.
            OnEnter(EventArgs.Empty);

            if (titleToolStrip.TitleEnabled)
            {
                Trace.WriteLine(" -- Chapters Button -- ", TraceLevel.Info);

                ApplicationController.Instance.ChapterController.SyncData();

                // Create
                //
                Point location = PointToScreen(new Point(titleToolStrip.Left, titleToolStrip.Bottom));

                ChapterPopupMenu popUp = new ChapterPopupMenu();

                popUp.Location = location;
                // The 100 by 100 size is only the starting size set before Show.
                popUp.Size = new Size(100, 100);
                popUp.ItemHeight = titleToolStrip.Height;
                popUp.Deactivate += new EventHandler(popupMenu_Deactivate);
                popUp.ItemClicked += new PopupMenuItemClickedEventHandler(popupMenu_ItemClicked);
                
                popUp.Show(this);

                Trace.WriteLine(" -- Done (Chapters Button) -- ", TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- " + titleToolStrip.Title + " Chapters Button (Disabled) -- ", TraceLevel.Verbose);
                // A disabled title answers the click with its disabled-reason tooltip.
                titleToolStrip.ShowDisabledTextToolTip(ApplicationController.Instance.DisabledToolTip);
            }
        }
		
        private void popupMenu_Deactivate(object sender, EventArgs e)
		{
			// Losing activation dismisses any open tooltips and closes the popup, so it does not
			// stay open after focus moves elsewhere.
			ApplicationController.Instance.EnabledToolTip.KillToolTip();
			ApplicationController.Instance.DisabledToolTip.KillToolTip();

			PopupMenu popUp = (PopupMenu)sender;
			popUp.Close();
		}
		
        private void popupMenu_ItemClicked(object sender, PopupMenuItemClickedEventArgs e)
        {
			PopupMenu popUp = (PopupMenu)sender;
			// Each menu item carries its chapter index as its object, and the popup is closed
			// before the selection is acted on.
			int selection = (int)e.MenuItem.Object;
			popUp.Close();

			// Choosing the chapter that is already current does nothing and records no undo entry.
			if (selection != ApplicationController.Instance.ChapterController.CurrentIndex)
			{
				// perform undo.
				PreUndoRedoRecordCreatedEventArgs eventArgs = 
					new PreUndoRedoRecordCreatedEventArgs(true);

				// Subscribers may cancel. A cancelled request leaves both the undo stack and the
				// current chapter unchanged.
				OnPreUndoRecordCreated(eventArgs);

				if (!eventArgs.Cancel)
				{
					// The record keeps the index being left, so performing it later returns there.
					// Example: choosing 5 while on chapter 2 pushes a record holding 2.
					ChangeChapterUndoRecord record = new ChangeChapterUndoRecord();
					record.Index = ApplicationController.Instance.ChapterController.CurrentIndex;
					m_undoStack.Add(record);

					OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));

					// The position moves only after the record is stored, which is what lets the
					// record capture the old index.
					ApplicationController.Instance.ChapterController.MovePosition(selection);
					chaptersPanel.ScrollToCentre(selection);

					ApplicationController.Instance.ChapterController.SyncUserInterface();
					ApplicationController.Instance.ChapterController.RefreshUI();
					ApplicationController.Instance.RefreshUI();
				}
			}
        }

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Only key-down messages are handled here. F3 or the media play/pause key plays, and
			// F4 or the media stop key stops.
			if (msg.Msg == NativeMethods.WM_KEYDOWN)
			{
				Keys keys = keyData;

				switch (keys)
				{
					case Keys.F3:					//play...
					case Keys.MediaPlayPause:
                        if (playButton.Enabled)
                        {
						    ApplicationController.Instance.ChapterController.playSelected();
                        }
                        else
                        {
                            MessageBox.Show(playButton.DisabledText, "play chapter", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
						// The key counts as handled even when the action is disabled. The disabled
						// reason is shown in a message box because there is no hovered button to
						// carry a tooltip.
						return true;

					case Keys.F4:					//stop...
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

					default:
						break;
				}
			}

			return base.ProcessCmdKey (ref msg, keyData);
		}
		
		private void RefreshUserInterface()
		{
			// Used for the delete rule and the tooltip positions below; -1 means no numbered
			// chapter is current.
			int index = ApplicationController.Instance.ChapterController.CurrentIndex;

			// minimise button...
			if ((!this.EnableDisableUserInterface.EnableUserInterface &&
				(!this.EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.minimiseButton"))))
			{
				// Each control takes the global disable reason unless its qualified name, like
				// this one, appears in the Ignore list. Otherwise its disabled text is cleared or
				// set by its own rule.
				minimiseButton.DisabledText = this.EnableDisableUserInterface.Reason;
			}
			else
			{
				minimiseButton.DisabledText = "";
			}

			// title strip...
			if ((!this.EnableDisableUserInterface.EnableUserInterface &&
				(!this.EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.titleToolStrip"))))
			{
				titleToolStrip.DisabledText = this.EnableDisableUserInterface.Reason;
			}
			else
			{
				titleToolStrip.DisabledText = "";
			}

			// play button...
			if ((!this.EnableDisableUserInterface.EnableUserInterface &&
				(!this.EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.playButton"))))
			{
				playButton.DisabledText = this.EnableDisableUserInterface.Reason;
			}
			else
			{
                // Even when the panel is not globally disabled, play gets a reason whenever the
                // controller reports that the chosen chapters cannot be played.
                if (ApplicationController.Instance.ChapterController.CanPlaySpecifiedChapters())
                {
				    playButton.DisabledText = "";
                }
                else
                {
                    playButton.DisabledText = Sr.GetString("chapterPlayButtonDisabled");
                }
			}

			// stop button...
			if ((!this.EnableDisableUserInterface.EnableUserInterface &&
				(!this.EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.stopButton"))))
			{
				stopButton.DisabledText = this.EnableDisableUserInterface.Reason;
			}
			else
			{
                // Stop gets no reason only while sound is playing or paused, or while the script
                // is recording.
                if ((ApplicationController.Instance.SoundController.IsPlaying()) ||
					(ApplicationController.Instance.SoundController.IsPaused()) ||
                    (ApplicationController.Instance.ScriptController.IsRecording))
                {
				    stopButton.DisabledText = "";
                }
                else
                {
                    stopButton.DisabledText = Sr.GetString("chapterStopDisabled");
                }
			}

			// add button...
			if ((!this.EnableDisableUserInterface.EnableUserInterface &&
				(!this.EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.addButton"))))
			{
				addButton.DisabledText = this.EnableDisableUserInterface.Reason;
			}
			else
			{
				addButton.DisabledText = "";
			}

			// delete button...
			int count = ApplicationController.Instance.ChapterController.Count;

			if ((!this.EnableDisableUserInterface.EnableUserInterface &&
				(!this.EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.deleteButton"))))
			{
				deleteButton.DisabledText = this.EnableDisableUserInterface.Reason;
			}
			else
			{
				if (count == 1)					// cannot delete last chapter (backing volume, etc...)
				{
					deleteButton.DisabledText = Sr.GetString("chapterDeleteDisabled");
				}
				else
				{
					if (index == -1)				// backing...
					{
						deleteButton.DisabledText = Sr.GetString("backingChapterDeleteDisabled");
					}
					else
					{
						deleteButton.DisabledText = "";
					}
				}
			}

			// the chapters...
			if ((!this.EnableDisableUserInterface.EnableUserInterface &&
				(!this.EnableDisableUserInterface.Ignore.Contains("ChaptersGroupBox.chaptersPanel"))))
			{
				// The user's tooltip setting is saved and, if the container has focus, switched
				// off while Enabled is set to false, then restored straight after.
				Evdador.Podium.Options.ApplicationOptions.ToolTipsStatus toolTipsStatus 
					= Evdador.Podium.Options.ApplicationOptions.Instance.ToolTips;

				if (chaptersPanel.ContainsFocus && (toolTipsStatus != Evdador.Podium.Options.ApplicationOptions.ToolTipsStatus.Off))
				{
					// this is so that the validation doesnt set off a tooltip
					// for the items inside the ChapterContainer.
					Evdador.Podium.Options.ApplicationOptions.Instance.ToolTips = 
						Evdador.Podium.Options.ApplicationOptions.ToolTipsStatus.Off;
				}

				chaptersPanel.Enabled = false;

				// The saved setting is restored whether or not it was switched off.
				Evdador.Podium.Options.ApplicationOptions.Instance.ToolTips = 
					toolTipsStatus;
			}
			else
			{
				chaptersPanel.Enabled = true;
			}


			// Tooltip texts are rebuilt only while tooltips are turned on.
			if (Evdador.Podium.Options.ApplicationOptions.Instance.ToolTips != Evdador.Podium.Options.ApplicationOptions.ToolTipsStatus.Off)
			{
				// common...
				int position = index + 1;
				
				// The name suffix stays empty when the chapter has no name, so the formatted
				// strings leave it out.
				string nameDescription = "";
				string name = ApplicationController.Instance.ChapterController.Name;
				
				if (!String.IsNullOrEmpty(name))
				{
					nameDescription = ", '" + name + "'";
				}
				
				string addToolTip = Sr.GetString("ChaptersGroupBox_addButton_ToolTip");
				
				// Position is the one-based chapter number. Index -1 gives 0, and the last chapter
				// gives Count; both say the add goes at the end, and position is raised to at
				// least 1 for the other tooltips. Example: index 2 of 5 gives position 3 and the
				// "after" text, while index 4 of 5 gives 5, the end.
				if ((position <= 0) ||
					(position == ApplicationController.Instance.ChapterController.Count))
				{
					addToolTip = addToolTip + " " + Sr.GetString("ChaptersGroupBox_AddPositionEnd");

					position = Math.Max(1, position);
				}
				else
				{
					addToolTip = addToolTip + " " + Sr.GetString("ChaptersGroupBox_AddPositionAfter", position, nameDescription);
				}


				string minimiseToolTip = Sr.GetString("ChaptersGroupBox_minimiseButton_ToolTip");
				string toolStripToolTip = Sr.GetString("ChaptersGroupBox_titleToolStrip_ToolTip");
				string playToolTip = Sr.GetString("ChaptersGroupBox_playButton_ToolTip", position, nameDescription);
				string stopToolTip = Sr.GetString("ChaptersGroupBox_stopButton_ToolTip");
				string rawAddToolTip = addToolTip;
				string deleteToolTip = Sr.GetString("ChaptersGroupBox_deleteButton_ToolTip", position, nameDescription);

				// The title strip sets its own tooltip, while the buttons go through
				// SetToolTipIfEnabled on the enabled tooltip.
				titleToolStrip.SetToolTip(ApplicationController.Instance.EnabledToolTip, toolStripToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(minimiseButton, minimiseToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(playButton, playToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(stopButton, stopToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(addButton, rawAddToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(deleteButton, deleteToolTip);
			}
		}
		private void ChapterController_RefreshUserInterface(object sender, EventArgs e)
		{
			RefreshUserInterface();
		}

		private void ChapterController_SynchroniseData(object sender, EventArgs e)
		{
			// Hands the container to the controller so it can read chapter data back from the
			// rows.
			ApplicationController.Instance.ChapterController.SaveDataFromUserInterface(this.chaptersPanel);
		}

		private void ChapterController_SynchroniseUserInterface(object sender, EventArgs e)
		{
			ApplicationController.Instance.ChapterController.LoadUserInterfaceFromData(this.chaptersPanel);
		}

		private void ChapterController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
		{
			this.EnableDisableUserInterface.Reason = e.Reason;
			// The ignore list is copied, so later changes to the event's list do not alter this
			// panel's state.
			this.EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
			this.EnableDisableUserInterface.EnableUserInterface = false;
			RefreshUserInterface();
		}

		private void ChapterController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
		{
			// Enabling clears the reason and the ignore list, so every control falls back to its
			// own rule.
			this.EnableDisableUserInterface.Reason = "";
			this.EnableDisableUserInterface.Ignore = new List<string>();
			this.EnableDisableUserInterface.EnableUserInterface = true;
			RefreshUserInterface();
		}

		private void ApplicationController_CultureChanged(object sender, EventArgs e)
		{
			// The designer's localised resources are reapplied to the title strip and the four
			// toolbar buttons; the minimise button and the chapter container are not included.
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChaptersGroupBox));

			resources.ApplyResources(this.titleToolStrip, "titleToolStrip");
			resources.ApplyResources(this.addButton, "addButton");
			resources.ApplyResources(this.playButton, "playButton");
			resources.ApplyResources(this.stopButton, "stopButton");
			resources.ApplyResources(this.deleteButton, "deleteButton");
		}

		/// <summary>
		/// Called when this control is activated from a click present in the ToolStrip.
		/// </summary>
		public override void Restore()
		{
			base.Restore ();

			// Focus goes to the chapter container after the base restore.
			chaptersPanel.Focus();
		}

		/// <summary>
		/// Focusses on the initial chapter title text box.
		/// </summary>
		public void FocusInitalChapterTitle()
		{
			if (this.chaptersPanel != null)
			{
				chaptersPanel.FocusInitalChapterTitle();
			}
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					// Disposes the components the designer tracks; base.Dispose handles the child
					// controls.
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChaptersGroupBox));
			this.chaptersPanel = new Evdador.Podium.Controls.ChapterContainer();
			this.titleToolStrip = new Evdador.Podium.Controls.GroupBoxToolStrip();
			this.playButton = new Evdador.Podium.Controls.ToolStripPlayButton();
			this.stopButton = new Evdador.Podium.Controls.ToolStripStopButton();
			this.addButton = new Evdador.Podium.Controls.ToolStripAddButton();
			this.deleteButton = new Evdador.Podium.Controls.ToolStripDeleteButton();
			this.minimiseButton = new Evdador.Forms.GradientTextButton();
			this.SuspendLayout();
			// 
			// minimiseButton
			// 
			minimiseButton.AutoSize = false;
			minimiseButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(235)), ((System.Byte)(255)), ((System.Byte)(170)));			
			minimiseButton.BackColor2 = System.Drawing.Color.FromArgb(((System.Byte)(153)), ((System.Byte)(204)), ((System.Byte)(0)));
			minimiseButton.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			minimiseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			minimiseButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			minimiseButton.HoverForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			minimiseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			minimiseButton.Location = new System.Drawing.Point(0, 0);
			minimiseButton.Margin = new System.Windows.Forms.Padding(0);
			minimiseButton.Name = "minimiseButton";
			minimiseButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			minimiseButton.PressedForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			minimiseButton.Shadow = true;
			minimiseButton.ShadowColor = System.Drawing.Color.White;
			minimiseButton.Size = new System.Drawing.Size(32, 32);
			minimiseButton.TabIndex = 0;
			minimiseButton.Text = "-";
			minimiseButton.Click += new System.EventHandler(minimiseButton_Click);
			// 
			// chaptersPanel
			// 
			chaptersPanel.AllowDrop = true;
			chaptersPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			chaptersPanel.BackColor = System.Drawing.SystemColors.Window;
			chaptersPanel.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			chaptersPanel.ForeColor = System.Drawing.Color.Black;
			chaptersPanel.Location = new System.Drawing.Point(0, 31);
			chaptersPanel.Margin = new System.Windows.Forms.Padding(0);
			chaptersPanel.Name = "chaptersPanel";
			chaptersPanel.Size = new System.Drawing.Size(550, 219);
			chaptersPanel.TabIndex = 6;
			chaptersPanel.ChapterMoved +=
				new ChapterContainer.ChapterMovedEventHandler(chaptersPanel_ChapterMoved);
			chaptersPanel.SelectedChapterChanged +=
				new EventHandler(chaptersPanel_SelectedChanged);
			// 
			// titleToolStrip
			// 
			titleToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
			titleToolStrip.AutoSize = true;
			titleToolStrip.Controls.AddRange(new System.Windows.Forms.Control[] {
																				this.playButton,
																				this.stopButton,
																				this.addButton,
																				this.deleteButton});
			titleToolStrip.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			titleToolStrip.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			titleToolStrip.Location = new System.Drawing.Point(31, 0);
			titleToolStrip.Margin = new System.Windows.Forms.Padding(0);
			titleToolStrip.Name = "titleToolStrip";
			titleToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
			titleToolStrip.Size = new System.Drawing.Size(519, 32);
			titleToolStrip.TabIndex = 1;
			resources.ApplyResources(titleToolStrip, "titleToolStrip");
			titleToolStrip.TitleClick +=
				new EventHandler(titleToolStrip_TitleClick);
			// 
			// playButton
			// 
			playButton.AutoSize = false;
			playButton.Location = new System.Drawing.Point(84, 6);
			playButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			playButton.Name = "playButton";
			playButton.TabIndex = 2;
			playButton.Size = new System.Drawing.Size(20, 20);
			resources.ApplyResources(playButton, "playButton");
			playButton.Click += new System.EventHandler(playButton_Click);
			// 
			// stopButton
			// 
			stopButton.AutoSize = false;
			stopButton.Location = new System.Drawing.Point(110, 6);
			stopButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			stopButton.Name = "stopButton";
			stopButton.TabIndex = 3;
			stopButton.Size = new System.Drawing.Size(20, 20);
			resources.ApplyResources(stopButton, "stopButton");
			stopButton.Click += new System.EventHandler(stopButton_Click);
			// 
			// addButton
			// 
			addButton.AutoSize = false;
			addButton.Location = new System.Drawing.Point(188, 6);
			addButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			addButton.Name = "addButton";
			addButton.TabIndex = 4;
			addButton.Size = new System.Drawing.Size(20, 20);
			resources.ApplyResources(addButton, "addButton");
			addButton.Click += new System.EventHandler(addButton_Click);
			// 
			// deleteButton
			// 
			deleteButton.AutoSize = false;
			deleteButton.Location = new System.Drawing.Point(214, 6);
			deleteButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			deleteButton.Name = "deleteButton";
			deleteButton.TabIndex = 5;
			deleteButton.Size = new System.Drawing.Size(20, 20);
			resources.ApplyResources(deleteButton, "deleteButton");
			deleteButton.Click += new System.EventHandler(deleteButton_Click);
			// 
			// ChaptersGroupBox
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(minimiseButton);
			this.Controls.Add(titleToolStrip);
			this.Controls.Add(chaptersPanel);
			this.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(89)), ((System.Byte)(121)), ((System.Byte)(217)));
			this.Name = "ChaptersGroupBox";
			this.Size = new System.Drawing.Size(550, 250);
			this.ResumeLayout(false);
		}
		#endregion
		#endregion
	}
}
