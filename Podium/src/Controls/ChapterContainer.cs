/*
 * Implements a horizontally scrolling strip of chapter tiles that the user can select, drag into a
 * new order, rename in place, and add or remove, with undo and redo for each change. Each tile is
 * a ChapterControl child whose creation number and display position live in a shared dictionary.
 * Nearly every operation sorts that dictionary by position, changes positions, then calls
 * ArrangeChapters to lay the tiles out as squares side by side. Adding or removing a child through
 * Controls drives the bookkeeping in OnControlAdded and OnControlRemoved, so the other methods go
 * through Controls rather than writing to the dictionary. Each change pushes an IUndoRecord whose
 * Perform applies the inverse and returns the record that reverses it, and record creation is
 * switched off while a record runs. Adding, deleting and recolouring chapters also call into the
 * application controllers, so sound and script data follow the tiles.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Drawing.Drawing2D;

using Evdador.Forms;
using Evdador.Diagnostics;
using Evdador.DirectShow;
using Evdador.Podium.Controller;

using TraceLevel = System.Diagnostics.TraceLevel;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// At design time only ChapterControl children may be dropped into the container, which matches
	/// the runtime check in OnControlAdded.
	/// </summary>
	[Designer(typeof(ChapterContainerParentControlDesigner))]
	internal class ChapterContainer : Evdador.Forms.UserControl, Evdador.Podium.IPodiumUndoRedo, Evdador.Forms.IUndoRedo
	{
		#region ChapterMovedEvents

		/// <summary>
		/// Raised after MoveChapter changes a chapter's position, except during the internal move
		/// InsertChapter makes, where it is switched off.
		/// </summary>
		public event ChapterMovedEventHandler ChapterMoved;

		/// <summary>
		/// Keeps the selection and the previous-selection marker on the moved chapter by writing
		/// the fields directly. This bypasses the SelectedChapter setter, so no select undo record
		/// is created. Only the moved chapter itself is followed: moving the selected chapter from
		/// 1 to 3 makes SelectedChapter 3.
		/// </summary>
		protected virtual void OnChapterMoved(ChapterMovedEventArgs e)
		{
			if (e.OldPosition == this.SelectedChapter)
				this.m_selectedChapterPositionIndex = e.NewPosition;
			if (e.OldPosition == this.m_previousSelectedChapterPositionIndex)
				this.m_previousSelectedChapterPositionIndex = e.NewPosition;

			if (this.ChapterMoved != null && this.m_enableChapterMovedEvent)
				this.ChapterMoved (this, e);
		}

		/// <summary>
		/// Carries the position the chapter left and the position it now holds, both zero-based
		/// display positions.
		/// </summary>
		public class ChapterMovedEventArgs : EventArgs
		{
			private int m_oldPosition;
			private int m_newPosition;

			public int OldPosition
			{
				get { return this.m_oldPosition; }
			}

			public int NewPosition
			{
				get { return this.m_newPosition; }
			}

			public ChapterMovedEventArgs (int oldPosition, int newPosition)
				: base ()
			{
				this.m_oldPosition = oldPosition;
				this.m_newPosition = newPosition;
			}
		}

		public delegate void ChapterMovedEventHandler (
			object sender,
			ChapterMovedEventArgs e);

		/// <summary>
		/// Cleared by InsertChapter around its internal move, so callers see an insert rather than
		/// a move.
		/// </summary>
		private bool m_enableChapterMovedEvent = true;
		#endregion ChapterMovedEvents

		#region DesignTime

		private class ChapterContainerParentControlDesigner : ParentControlDesigner
		{
			public override bool CanParent (Control control)
			{
				return (control is ChapterContainer.ChapterControl);
			}
		}

		/// <summary>
		/// One chapter tile. It draws its title centred over a vertical gradient and holds a hidden
		/// text box that becomes an in-place title editor. Edits are committed through the parent
		/// ChapterContainer so that they create undo records.
		/// </summary>
		[Designer (typeof(ChapterControlDesigner))]
		protected class ChapterControl : GradientUserControl
		{
			private NoBeepTextBox chapterTitleTextBox;
			private string m_previousTitle;
			/// <summary>
			/// The selection length seen last, compared on each key release and mouse move to
			/// detect a selection change.
			/// </summary>
			private int m_oldSelectionLength;

			/// <summary>
			/// Raised when the editor's selection length changes, after the application UI has been
			/// refreshed.
			/// </summary>
			public event EventHandler TitleTextBoxSelectionChanged;

			public bool TitleTextBoxVisible
			{
				get { return this.chapterTitleTextBox.Visible; }
			}

			/// <summary>
			/// True only while the editor is open with at least one character selected; CanCut,
			/// CanCopy, Cut and Copy all rely on it.
			/// </summary>
			public bool TitleTextBoxHasSelection
			{
				get { return (this.TitleTextBoxVisible && this.chapterTitleTextBox.SelectionLength > 0); }
			}

			/// <summary>
			/// The clipboard actions pass through only while the editor is shown, so on a tile that
			/// is only displaying its title they do nothing.
			/// </summary>
			public void TitleTextBoxCut ()
			{
				if (this.TitleTextBoxVisible)
					this.chapterTitleTextBox.Cut ();
			}

			public void TitleTextBoxCopy ()
			{
				if (this.TitleTextBoxVisible)
					this.chapterTitleTextBox.Copy ();
			}

			public void TitleTextBoxPaste ()
			{
				if (this.TitleTextBoxVisible)
					this.chapterTitleTextBox.Paste ();
			}

			#region Designer
			/// <summary>
			/// Lets the designer place a tile only inside a ChapterContainer.
			/// </summary>
			private class ChapterControlDesigner : ControlDesigner
			{
				public override bool CanBeParentedTo (IDesigner parentDesigner)
				{
					return (parentDesigner.Component is ChapterContainer);
				}
			}
			#endregion Designer

			#region Constructor
			/// <summary>
			/// Builds the hidden title editor and subscribes to the colour, font and
			/// chapter-synchronisation events of shared application singletons. Dispose removes
			/// each subscription, so a disposed tile can no longer be reached through them.
			/// </summary>
			public ChapterControl ()
				: base ()
			{
				this.SuspendLayout();

				// 
				// chapterTitleTextBox
				// 
				this.chapterTitleTextBox = new NoBeepTextBox();
				this.chapterTitleTextBox.Location = new Point(6, 56);
				this.chapterTitleTextBox.Name = "chapterTitleTextBox";
				this.chapterTitleTextBox.Size = new Size(132, 27);
				this.chapterTitleTextBox.TabIndex = 0;
				// The editor stays hidden until ShowTitleTextBox is called; while it is hidden,
				// OnPaint draws the title instead.
				this.chapterTitleTextBox.Visible = false;
				this.chapterTitleTextBox.Leave += new EventHandler(this.chapterTitleTextBox_Leave);
				this.chapterTitleTextBox.KeyDown += new KeyEventHandler(this.chapterTitleTextBox_KeyDown);
				this.chapterTitleTextBox.KeyUp += new KeyEventHandler(this.chapterTitleTextBox_KeyUp);
				this.chapterTitleTextBox.MouseMove += new MouseEventHandler(this.chapterTitleTextBox_MouseMove);
				this.chapterTitleTextBox.VisibleChanged += new EventHandler(this.chapterTitleTextBox_VisibleChanged);
				this.Controls.Add(this.chapterTitleTextBox);

				ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler (this.ApplicationColours_ApplicationColoursChanged);

				ApplicationController.Instance.ChapterController.SynchroniseUserInterface += new EventHandler (this.ChapterController_SynchroniseUserInterface);

				this.InitialiseVisualStyle();

				this.ResumeLayout(false);
				this.PerformLayout();

				ApplicationFonts.Instance.FontChanged += new EventHandler(this.ApplicationFonts_FontChanged);
			}

			/// <summary>
			/// Unsubscribing with a new delegate instance works because two delegates compare equal
			/// when they share the same target and method.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (disposing)
				{
					ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler (this.ApplicationColours_ApplicationColoursChanged);
					ApplicationController.Instance.ChapterController.SynchroniseUserInterface -= new EventHandler (this.ChapterController_SynchroniseUserInterface);
					ApplicationFonts.Instance.FontChanged -= new EventHandler(this.ApplicationFonts_FontChanged);
				}
				base.Dispose (disposing);
			}

			/// <summary>
			/// The text box has no selection-changed event, so key releases and mouse moves are
			/// used as moments to poll the selection.
			/// </summary>
			private void chapterTitleTextBox_KeyUp (object sender, KeyEventArgs e)
			{
				this.CheckSelectionChanged();
			}

			private void chapterTitleTextBox_MouseMove (object sender, MouseEventArgs e)
			{
				this.CheckSelectionChanged();
			}

			/// <summary>
			/// Showing or hiding the editor changes the results of CanCut, CanCopy and CanPaste,
			/// and the application UI is refreshed on each change.
			/// </summary>
			private void chapterTitleTextBox_VisibleChanged (object sender, EventArgs e)
			{
				ApplicationController.Instance.RefreshUI();
			}

			/// <summary>
			/// Only the length is compared, so moving a three-character selection onto other
			/// characters keeps the length at 3 and raises nothing. The stored length is updated
			/// every time, so a single change raises a single event.
			/// </summary>
			private void CheckSelectionChanged ()
			{
				if (this.m_oldSelectionLength != this.chapterTitleTextBox.SelectionLength)
					this.OnTitleTextBoxSelectionChanged (EventArgs.Empty);
				this.m_oldSelectionLength = this.chapterTitleTextBox.SelectionLength;
			}

			protected virtual void OnTitleTextBoxSelectionChanged (EventArgs e)
			{
				ApplicationController.Instance.RefreshUI();
				if (this.TitleTextBoxSelectionChanged != null)
					this.TitleTextBoxSelectionChanged (this, e);
			}

			/// <summary>
			/// Keeps both the tile and its editor on the application font when that font changes at
			/// run time.
			/// </summary>
			private void ApplicationFonts_FontChanged (object sender, EventArgs e)
			{
				this.Font = ApplicationFonts.Instance.Font;
				this.chapterTitleTextBox.Font = this.Font;
			}

			/// <summary>
			/// Double buffering together with ResizeRedraw repaints the whole gradient on resize
			/// without flicker. The tile starts hidden, and ArrangeChapters makes it visible once
			/// it has a size and a location.
			/// </summary>
			protected virtual void InitialiseVisualStyle ()
			{
				// enable double buffering
				this.DoubleBuffered = true;
				this.SetStyle (
					ControlStyles.ResizeRedraw,
					true);

				// The available-for-publishing colours are the default; UpdateChapterColours later
				// switches tiles that have sounds to the completed colours.
				this.BackColor = ApplicationColours.Instance.PublishAvailableLight;
				this.BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
				this.BorderColor = ApplicationColours.Instance.BorderNormal;
				this.BorderWidth = 5f;
				this.Font = ApplicationFonts.Instance.Font;
				this.LinearGradientMode = LinearGradientMode.Vertical;
				this.Visible = false;
			}

			private void ApplicationColours_ApplicationColoursChanged (object sender, ApplicationColoursChangedEventArgs e)
			{
				this.OnApplicationColoursChanged (e);
			}

			/// <summary>
			/// Dispatches only the colour groups flagged as changed. Only the border group does
			/// anything here; the other two hooks are empty virtual methods.
			/// </summary>
			protected virtual void OnApplicationColoursChanged (ApplicationColoursChangedEventArgs e)
			{
				if (e.ApplicationChanged)
					this.OnUpdateApplicationColours ();
				if (e.ToolStripChanged)
					this.OnUpdateToolStripColours ();
				if (e.BorderChanged)
					this.OnUpdateBorderColours ();
			}

			protected virtual void OnUpdateApplicationColours ()
			{
			}

			protected virtual void OnUpdateToolStripColours ()
			{
			}

			protected virtual void OnUpdateBorderColours ()
			{
				this.BorderColor = ApplicationColours.Instance.BorderNormal;
			}
			#endregion Constructor

			#region Paint
			/// <summary>
			/// Stretches the editor across the tile inside the padding and its own margins, and
			/// centres it vertically. Example: a 94 by 94 tile with no padding and a 27-high box
			/// with 3-pixel margins gives Left 3, Width 88 and Top 47 - 13 = 34.
			/// </summary>
			protected override void OnLayout (LayoutEventArgs e)
			{
				base.OnLayout (e);
				// 
				// chapterTitleTextBox
				// 
				this.chapterTitleTextBox.Left = (this.Padding.Left + this.chapterTitleTextBox.Margin.Left);
				this.chapterTitleTextBox.Width = (this.Width - this.Padding.Horizontal - this.chapterTitleTextBox.Margin.Horizontal);
				this.chapterTitleTextBox.Top = (this.Height / 2 - this.chapterTitleTextBox.Height / 2);
			}

			/// <summary>
			/// The blend is rebuilt before each background paint, so it always follows the current
			/// BackColor and BackColor2, including colours set by UpdateChapterColours.
			/// </summary>
			protected override void OnPaintBackground (PaintEventArgs e)
			{
				this.CreateColorBlend();
				base.OnPaintBackground (e);
			}

			protected override void OnPaint (PaintEventArgs e)
			{
				this.CreateColorBlend();
				base.OnPaint (e);

				// While the editor is open it already shows the title, so drawing the title as
				// well would overlap it.
				if (this.chapterTitleTextBox.Visible)
					return;

				// Draw the text, using a SolidBrush of the user control's ForeColor.
				StringFormat myStringFormat = new StringFormat();
				myStringFormat.Alignment = StringAlignment.Center;
				myStringFormat.FormatFlags = StringFormatFlags.NoWrap;
				myStringFormat.LineAlignment = StringAlignment.Center;
				myStringFormat.Trimming = StringTrimming.EllipsisCharacter;
				using (SolidBrush myForeBrush = new SolidBrush (this.ForeColor))
				{
					e.Graphics.DrawString (this.Text, this.Font, myForeBrush, this.ClientRectangle, myStringFormat);
				}
				myStringFormat.Dispose();
			}

			/// <summary>
			/// Repaints so that a title set from code, for example by SetChapterText or an undo,
			/// appears at once.
			/// </summary>
			protected override void OnTextChanged (EventArgs e)
			{
				base.OnTextChanged(e);
				this.Invalidate();
			}

			/// <summary>
			/// Three stops: BackColor at the top edge, BackColor2 by the middle, then BackColor2
			/// unchanged down to the bottom, so the colour change covers only the upper half.
			/// </summary>
			protected void CreateColorBlend ()
			{
				Color[] colours = new Color[3]
				{
					this.BackColor,
					this.BackColor2,
					this.BackColor2,
				};

				// The first position keeps its default value of 0; ColorBlend positions must start
				// at 0 and end at 1.
				float[] positions = new float[3];
				positions[1] = 0.50f;
				positions[2] = 1.00f;

				ColorBlend colorBlend = new ColorBlend();
				colorBlend.Colors = colours;
				colorBlend.Positions = positions;
				this.GradientInterpolation = colorBlend;
			}
			#endregion Paint

			#region ChapterController

			/// <summary>
			/// While the editor is open, a synchronise request replaces its contents with the
			/// stored title, so any unsaved typing is lost.
			/// </summary>
			private void ChapterController_SynchroniseUserInterface (object sender, EventArgs e)
			{
				if (this.chapterTitleTextBox.Visible)
					this.chapterTitleTextBox.Text = this.Text;
			}

			#endregion ChapterController

			#region Title TextBox EventHandlers

			/// <summary>
			/// Leaving the editor commits the title, the same as pressing Return.
			/// </summary>
			private void chapterTitleTextBox_Leave (object sender, EventArgs e)
			{
				this.HideTitleTextBox();
			}

			/// <summary>
			/// Escape discards the edit and Return commits it; setting Handled keeps the key from
			/// further processing by the text box.
			/// </summary>
			private void chapterTitleTextBox_KeyDown (object sender, KeyEventArgs e)
			{
				if (e.KeyCode == Keys.Escape)
				{
					this.CancelTitleTextBox();
					e.Handled = true;
				}
				else if (e.KeyCode == Keys.Return)
				{
					this.HideTitleTextBox();
					e.Handled = true;
				}
			}

			/// <summary>
			/// Copies the title into the editor and selects all of it so that typing replaces it.
			/// Giving the editor focus is what lets a later loss of focus fire Leave and commit the
			/// title.
			/// </summary>
			public  void ShowTitleTextBox ()
			{
				if (!this.TitleTextBoxVisible)
				{
					chapterTitleTextBox.Text = this.Text;
					chapterTitleTextBox.SelectAll();
					this.chapterTitleTextBox.Visible = true;
					this.chapterTitleTextBox.Focus();
				}
			}

			/// <summary>
			/// While the application is performing an undo, the editor is closed without
			/// committing, so no edit record is added during the undo. Otherwise a changed title is
			/// written through the parent's SetChapterText, which creates the edit undo record; an
			/// unchanged title only closes the editor.
			/// </summary>
			public void HideTitleTextBox ()
			{
				if (ApplicationController.Instance.Undoing)
				{
					this.CancelTitleTextBox();
					return;
				}

				if (this.TitleTextBoxVisible)
				{
					if (this.Text != this.chapterTitleTextBox.Text)
					{
						this.m_previousTitle = this.Text;

						// The cast assumes the tile's parent is a ChapterContainer, as the
						// designers and OnControlAdded arrange; a tile with any other parent fails
						// here.
						ChapterContainer chapterBar = (ChapterContainer) this.Parent;
						chapterBar.SetChapterText (this, this.chapterTitleTextBox.Text);

						this.Invalidate();
					}

					this.chapterTitleTextBox.Visible = false;
				}
			}

			/// <summary>
			/// Hides the editor and leaves the title as it was.
			/// </summary>
			public void CancelTitleTextBox ()
			{
				if (this.TitleTextBoxVisible)
					this.chapterTitleTextBox.Visible = false;
			}
			#endregion Title TextBox EventHandlers
		}

		/// <summary>
		/// Pairs a tile's Index, set once when the tile is added to one more than the highest
		/// existing Index, with its PositionIndex, the zero-based slot in display order. Instances
		/// are shared by reference between the dictionary and the sorted lists, so setting
		/// PositionIndex on a list entry also updates the dictionary.
		/// </summary>
		protected class ChapterControlIndexes
		{
			private int m_index;
			private int m_positionIndex;

			public int Index
			{
				get { return this.m_index; }
				set { this.m_index = value; }
			}

			public int PositionIndex
			{
				get { return this.m_positionIndex; }
				set { this.m_positionIndex = value; }
			}

			public ChapterControlIndexes ()
				: this (0, 0)
			{}

			public ChapterControlIndexes (int index, int positionIndex)
			{
				this.Index = index;
				this.PositionIndex = positionIndex;
			}
		}

		/// <summary>
		/// A list of dictionary entries, used to hold the tiles in a chosen sort order.
		/// </summary>
		protected class ChapterControlIndexesList : List<KeyValuePair<ChapterControl, ChapterControlIndexes>>
		{
			public ChapterControlIndexesList ()
				: base ()
			{}

			public ChapterControlIndexesList (IEnumerable<KeyValuePair<ChapterControl, ChapterControlIndexes>> collection)
				: base (collection)
			{}

			public ChapterControlIndexesList (int capacity)
				: base (capacity)
			{}
		}

		/// <summary>
		/// A read-only snapshot of one tile's numbers and title; later changes to the strip do not
		/// update it.
		/// </summary>
		public class Chapter
		{
			private int m_index;
			private int m_positionIndex;
			private string m_text;

			public int Index { get { return this.m_index; } }

			public int PositionIndex { get { return this.m_positionIndex; } }

			public string Text { get { return this.m_text; } }

			public Chapter (int index, int positionIndex, string text)
			{
				this.m_index = index;
				this.m_positionIndex = positionIndex;
				this.m_text = text;
			}
		}

		public class ChapterList : List<ChapterContainer.Chapter>
		{
			public ChapterList ()
				: base ()
			{}

			public ChapterList (IEnumerable<ChapterContainer.Chapter> collection)
				: base(collection)
			{}

			public ChapterList (int capacity)
				: base (capacity)
			{}

		}
		#endregion DesignTime

		#region RunTime

		/// <summary>
		/// Reaches the base Control children, which hold the scroll bar plus one entry per tile;
		/// the arrange methods rely on that count being one higher than the number of tiles.
		/// </summary>
		protected new Control.ControlCollection Controls
		{
			get { return ((Control)this).Controls; }
		}

		/// <summary>
		/// Left packs the tiles from the left edge; any other value uses the centred layout.
		/// </summary>
		public AlignmentStyle Alignment
		{
			get { return this.m_alignment; }
			set { this.m_alignment = value; }
		}
		private AlignmentStyle m_alignment = AlignmentStyle.Centre;

		public enum AlignmentStyle
		{
			Left,
			Centre,
		}

		#region DefaultChapterCount
		[Category ("Appearance")]
		[DefaultValue (1)]
		[Description ("Determines the default number of chapters in the control")]
		[Browsable (true)]
		public int DefaultChapterCount
		{
			get { return this.m_defaultChapterCount; }
			set { this.m_defaultChapterCount = value; }
		}
		private int m_defaultChapterCount;
		#endregion DefaultChapterCount

		/// <summary>
		/// The drop slot found by the drag layout, or -1 when there is none; Chapter_MouseUp moves
		/// the dragged tile there and resets the value.
		/// </summary>
		[Browsable (false)]
		protected int ChapterSpacePositionIndex
		{
			get { return this.m_chapterSpacePositionIndex; }
			set { this.m_chapterSpacePositionIndex = value; }
		}
		private int m_chapterSpacePositionIndex = -1;


		#region ChaptersIndexesList
		/// <summary>
		/// Maps each tile to its indexes. After any removal OrderChapters keeps the PositionIndex
		/// values contiguous from 0, which the position-based lookups into sorted lists rely on.
		/// </summary>
		[Browsable (false)]
		protected Dictionary<ChapterControl, ChapterControlIndexes> ChaptersIndexesDictionary
		{
			get { return this.m_chapterIndexesList; }
			set { this.m_chapterIndexesList = value; }
		}
		private Dictionary<ChapterControl, ChapterControlIndexes> m_chapterIndexesList = 
			new Dictionary<ChapterControl, ChapterControlIndexes>();
		#endregion ChaptersIndexesList

		#region SelectedChapterChanged
		public event EventHandler SelectedChapterChanged;

		/// <summary>
		/// The zero-based display position of the selected tile. The setter runs the change handler
		/// first and only afterwards stores the new value as the previous one, so the handler can
		/// still compare against the old selection and record it.
		/// </summary>
		public int SelectedChapter
		{
			get { return this.m_selectedChapterPositionIndex; }
			set
			{
				this.m_selectedChapterPositionIndex = value;

				this.OnSelectedChapterChanged (EventArgs.Empty);

				this.m_previousSelectedChapterPositionIndex = this.m_selectedChapterPositionIndex;
			}
		}
		private int m_selectedChapterPositionIndex;

		/// <summary>
		/// Selects without raising SelectedChapterChanged. The dashed border and the select undo
		/// record still follow, and the enable flag is restored to its earlier state afterwards.
		/// </summary>
		public int SelectedChapterNoEvent
		{
			set
			{
				bool e = this.m_enableSelectedChapterChangedEvent;
				this.m_enableSelectedChapterChangedEvent = false;
				this.SelectedChapter = value;
				this.m_enableSelectedChapterChangedEvent = e;
			}
		}

		/// <summary>
		/// Gives the selected tile a dashed border and every other tile a solid one; a position
		/// with no tile leaves every border solid. Only a real change of position records the old
		/// selection for undo and raises the event.
		/// </summary>
		protected virtual void OnSelectedChapterChanged (EventArgs e)
		{
			ChapterControl selectedChapter = this.GetChapterControlFromPositionIndex (this.SelectedChapter);

			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in this.ChaptersIndexesDictionary)
			{
				if (pair.Key == selectedChapter)
					selectedChapter.BorderDashStyle = DashStyle.Dash;
				else
					pair.Key.BorderDashStyle = DashStyle.Solid;
			}
			if (this.m_previousSelectedChapterPositionIndex != this.SelectedChapter)
			{
				this.CreateSelectChapterUndoRecord (this.m_previousSelectedChapterPositionIndex);
				if (this.SelectedChapterChanged != null && this.m_enableSelectedChapterChangedEvent)
					this.SelectedChapterChanged (this, e);
			}
		}
		/// <summary>
		/// Starts at -1 so that the first selection, even of position 0, counts as a change.
		/// </summary>
		private int m_previousSelectedChapterPositionIndex = -1;
		private bool m_enableSelectedChapterChangedEvent = true;
		#endregion

		#region CreateUndoRecords
		/// <summary>
		/// When false, none of the Create...UndoRecord methods pushes anything. Undo records switch
		/// it off while they run so that their own actions are not recorded a second time.
		/// </summary>
		public bool CreateUndoRecords
		{
			get { return this.m_createUndoRecords; }
			set { this.m_createUndoRecords = value; }
		}
		private bool m_createUndoRecords = true;
		#endregion CreateUndoRecords


		#region MiscellaneousUndoRecords
		/// <summary>
		/// Undo record for a selection change. Perform reselects the stored position and returns a
		/// record holding the selection it replaced, which the caller pushes onto the opposite
		/// stack.
		/// </summary>
		private class SelectChapterUndoRecord : IUndoRecord
		{
			private int m_positionIndex = -1;

			public int PositionIndex
			{
				get { return this.m_positionIndex; }
				set { this.m_positionIndex = value; }
			}

			public IUndoRecord Perform (IUndoRedo control)
			{
				ChapterContainer chapterContainer = (ChapterContainer)control;
				SelectChapterUndoRecord undoRecord = new SelectChapterUndoRecord ();

				// The current selection goes into the inverse record, so performing that record
				// returns to it.
				undoRecord.PositionIndex = chapterContainer.SelectedChapter;

				// Recording is switched off only if it was on, and switched back on only in that
				// case, so an off state set by an outer caller is kept; every record below follows
				// the same pattern.
				bool createUndoRecords = chapterContainer.CreateUndoRecords;
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = false;
				chapterContainer.SelectedChapter = this.PositionIndex;
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = true;

				return undoRecord;
			}
		}
		#endregion


		#region AddChapterUndoRecord
		/// <summary>
		/// Record for a chapter that was added. Performing it deletes the chapter again and returns
		/// a delete record that can add it back.
		/// </summary>
		private class AddChapterUndoRecord : IUndoRecord
		{
			private int m_index = -1;
			private int m_positionIndex = -1;
			private string m_text;

			public int Index
			{
				get { return this.m_index; }
				set { this.m_index = value; }
			}

			public int PositionIndex
			{
				get { return this.m_positionIndex; }
				set { this.m_positionIndex = value; }
			}

			public string Text
			{
				get { return this.m_text; }
				set { this.m_text = value; }
			}

			public IUndoRecord Perform (IUndoRedo control)
			{
				ChapterContainer chapterContainer = (ChapterContainer)control;
				// The returned record captures the sound timeline data, actors and lines before
				// the deletion, so performing it later can restore them.
				DeleteChapterUndoRecord undoRecord = new DeleteChapterUndoRecord ();

				undoRecord.Index = this.Index;
				undoRecord.PositionIndex = this.PositionIndex;
				undoRecord.Text = this.Text;
				undoRecord.TimelineData = ApplicationController.Instance.SoundController.TimelineData;
				undoRecord.Actors = ApplicationController.Instance.ScriptController.GetActors();
				undoRecord.Lines = ApplicationController.Instance.ScriptController.GetLines();

				ApplicationController.Instance.ChapterController.SyncData();

				bool createUndoRecords = chapterContainer.CreateUndoRecords;
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = false;
				// Removing the tile runs OnControlRemoved, which would push a delete record if
				// recording were still on.
				chapterContainer.DeleteChapterAtPosition (this.PositionIndex);
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = true;

				// The controller's own chapter data is deleted after the tile, and the current
				// chapter moves to the one before the removed position.
				ApplicationController.Instance.ChapterController.Delete (this.PositionIndex);

				ApplicationController.Instance.ChapterController.MovePosition (this.PositionIndex - 1);

				ApplicationController.Instance.ChapterController.SyncUserInterface();
				// When the removed position is 0 this passes -1, which ScrollToCentre treats as
				// the middle of the scroll range.
				chapterContainer.ScrollToCentre (this.PositionIndex - 1);

				return undoRecord;
			}
		}

		/// <summary>
		/// Record for a chapter that was deleted. It also carries the sound timeline data, actors
		/// and lines captured when it was recorded, so performing it restores them together with
		/// the tile.
		/// </summary>
		private class DeleteChapterUndoRecord : IUndoRecord
		{
			private int m_index = -1;
			private int m_positionIndex = -1;
			private string m_text;
			private TimelineData m_timelineData;
			private List<string> m_actors;
			private List<KeyValuePair<int, string>> m_lines;

			public int Index
			{
				get { return this.m_index; }
				set { this.m_index = value; }
			}

			public int PositionIndex
			{
				get { return this.m_positionIndex; }
				set { this.m_positionIndex = value; }
			}

			public string Text
			{
				get { return this.m_text; }
				set { this.m_text = value; }
			}
			
			public TimelineData TimelineData
			{
				get { return this.m_timelineData; }
				set { this.m_timelineData = value; }
			}
			
			public List <string> Actors
			{
				get { return this.m_actors; }
				set { this.m_actors = value; }
			}
			
			public List<KeyValuePair<int, string>> Lines
			{
				get { return this.m_lines; }
				set { this.m_lines = value; }
			}

			public IUndoRecord Perform(IUndoRedo control)
			{
				ChapterContainer chapterContainer = (ChapterContainer) control;
				AddChapterUndoRecord undoRecord = new AddChapterUndoRecord ();

				undoRecord.Index = this.Index;
				undoRecord.PositionIndex = this.PositionIndex;
				undoRecord.Text = this.Text;

				bool createUndoRecords = chapterContainer.CreateUndoRecords;
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = false;

				// InsertChapter would push its own add record, so it runs with recording switched
				// off.
				chapterContainer.InsertChapter (this.Text, this.PositionIndex);

				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = true;

				// Once the tile is back, the episode gets a new chapter at the same position and
				// that chapter becomes current. The saved sound and script data are then set and
				// the UI is synchronised.
				ApplicationController.Instance.EpisodeController.InsertNewChapter (this.PositionIndex);

				ApplicationController.Instance.ChapterController.MovePosition (this.PositionIndex);

				ApplicationController.Instance.ChapterController.SyncData();
				ApplicationController.Instance.ChapterController.SetSoundTimelineData (this.TimelineData);
				ApplicationController.Instance.ScriptController.SetActors (this.Actors);
				ApplicationController.Instance.ScriptController.SetLines (this.Lines);
				ApplicationController.Instance.ChapterController.SyncUserInterface();
				chapterContainer.ScrollToCentre (this.PositionIndex);
				
				return undoRecord;
			}
		}
		#endregion AddChapterUndoRecord


		#region AddChapterUndoRecord
		/// <summary>
		/// Record for a move; its inverse simply swaps the old and new positions.
		/// </summary>
		private class MoveChapterUndoRecord : IUndoRecord
		{
			private int m_oldPositionIndex;
			private int m_newPositionIndex;

			public int OldPositionIndex
			{
				get { return this.m_oldPositionIndex; }
				set { this.m_oldPositionIndex = value; }
			}

			public int NewPositionIndex
			{
				get { return this.m_newPositionIndex; }
				set { this.m_newPositionIndex = value; }
			}

			public IUndoRecord Perform (IUndoRedo control)
			{
				ChapterContainer chapterContainer = (ChapterContainer)control;
				MoveChapterUndoRecord undoRecord = new MoveChapterUndoRecord ();

				undoRecord.OldPositionIndex = this.NewPositionIndex;
				undoRecord.NewPositionIndex = this.OldPositionIndex;

				bool createUndoRecords = chapterContainer.CreateUndoRecords;
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = false;

				// Moves the chapter now at NewPositionIndex back to OldPositionIndex. Example: a
				// move from 1 to 3 is undone by MoveChapter(3, 1).
				chapterContainer.MoveChapter (this.NewPositionIndex, this.OldPositionIndex);

				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = true;

				return undoRecord;
			}
		}
		#endregion AddChapterUndoRecord


		#region EditChapterTextUndoRecord
		/// <summary>
		/// Record for a title edit. It holds the title to put back, and its inverse holds the title
		/// that was in place when it ran.
		/// </summary>
		private class EditChapterTextUndoRecord : IUndoRecord
		{
			private int m_positionIndex;
			private string m_previousText;

			public int PositionIndex
			{
				get { return this.m_positionIndex; }
				set { this.m_positionIndex = value; }
			}

			public string PreviousText
			{
				get { return this.m_previousText; }
				set { this.m_previousText = value; }
			}

			public IUndoRecord Perform (IUndoRedo control)
			{
				ChapterContainer chapterContainer = (ChapterContainer)control;

				// Reads the title through the Chapters snapshot so that the current title can go
				// into the inverse record before it is overwritten.
				ChapterContainer.Chapter chapter = chapterContainer.Chapters [this.PositionIndex];

				EditChapterTextUndoRecord undoRecord = new EditChapterTextUndoRecord ();

				undoRecord.PositionIndex = this.PositionIndex;
				undoRecord.PreviousText = chapter.Text;

				bool createUndoRecords = chapterContainer.CreateUndoRecords;
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = false;
				// Recording is off, so this SetChapterText pushes no new edit record; the inverse
				// is returned instead.
				chapterContainer.SetChapterText (this.PositionIndex, this.PreviousText);
				if (createUndoRecords)
					chapterContainer.CreateUndoRecords = true;

				return undoRecord;
			}
		}
		#endregion 
		#endregion RunTime

		#region RunTime
		
		#region UI
		/// <summary>
		/// With the editor open, cutting needs selected text. Otherwise cutting the whole chapter
		/// is offered only when at least two chapters exist. If no tile sits at the selected
		/// position, the result is false.
		/// </summary>
		public bool CanCut
		{
			get
			{
				bool canCut = false;
				int selectedChapter = this.SelectedChapter;
				ChapterContainer.ChapterControl chapterControl = this.GetChapterControlFromPositionIndex (selectedChapter);
				if (chapterControl != null)
				{
					if (chapterControl.TitleTextBoxVisible)
					{
						if (chapterControl.TitleTextBoxHasSelection)
							canCut = true;
					}
					else
					{
						canCut = (this.ChaptersCount > 1);
					}
				}
				return canCut;
			}
		}

		/// <summary>
		/// While the editor is open, copying needs a selection; for a selected tile that is not
		/// being edited, copy is always offered.
		/// </summary>
		public bool CanCopy
		{
			get
			{
				bool canCopy = false;
				int selectedChapter = this.SelectedChapter;
				ChapterContainer.ChapterControl chapterControl = this.GetChapterControlFromPositionIndex (selectedChapter);
				if (chapterControl != null)
				{
					if (chapterControl.TitleTextBoxVisible)
					{
						if (chapterControl.TitleTextBoxHasSelection)
							canCopy = true;
					}
					else
					{
						canCopy = true;
					}
				}
				return canCopy;
			}
		}

		/// <summary>
		/// Paste is offered only into an open editor, and only when the clipboard holds text.
		/// </summary>
		public bool CanPaste
		{
			get
			{
				bool canPaste = false;
				if (ClipboardManager.ContainsText)
				{
					int selectedChapter = this.SelectedChapter;
					ChapterContainer.ChapterControl chapterControl = this.GetChapterControlFromPositionIndex (selectedChapter);
					if ((chapterControl != null) && chapterControl.TitleTextBoxVisible)
					{
						canPaste = true;
					}
				}
				return canPaste;
			}
		}

		/// <summary>
		/// Acts only on selected text in the editor and reports whether anything was cut.
		/// </summary>
		public bool Cut()
		{
			bool cut = false;
			int selectedChapter = this.SelectedChapter;
			ChapterContainer.ChapterControl chapterControl = this.GetChapterControlFromPositionIndex (selectedChapter);
			if ((chapterControl != null) && chapterControl.TitleTextBoxHasSelection)
			{
				chapterControl.TitleTextBoxCut ();
				cut = true;
			}
			return cut;
		}

		public bool Copy ()
		{
			bool copy = false;
			int selectedChapter = this.SelectedChapter;
			ChapterContainer.ChapterControl chapterControl = this.GetChapterControlFromPositionIndex (selectedChapter);
			if ((chapterControl != null) && chapterControl.TitleTextBoxHasSelection)
			{
				chapterControl.TitleTextBoxCopy ();
				copy = true;
			}
			return copy;
		}

		/// <summary>
		/// Does nothing when the clipboard is empty; the tile's own paste also does nothing unless
		/// its editor is open.
		/// </summary>
		public void Paste ()
		{
			string clipboardText = this.GetClipboardText();
			if (!string.IsNullOrEmpty (clipboardText))
			{
				int selectedChapter = this.SelectedChapter;
				ChapterContainer.ChapterControl chapterControl = this.GetChapterControlFromPositionIndex (selectedChapter);
				if (chapterControl != null)
				{
					chapterControl.TitleTextBoxPaste ();
				}
			}
		}

		/// <summary>
		/// Reads the plain text format. An empty clipboard or a payload that is not text gives an
		/// empty string rather than null.
		/// </summary>
		private string GetClipboardText ()
		{
			string clipboardText = "";
			IDataObject clipboardData = Clipboard.GetDataObject ();
			if (clipboardData != null)
			{
				object data = clipboardData.GetData (DataFormats.Text);
				if (data != null)
					clipboardText = data.ToString ();
			}
			return clipboardText;
		}

		public bool SelectedChapterTitleTextBoxIsVisible ()
		{
			bool visible = false;
			int selectedChapter = this.SelectedChapter;
			ChapterContainer.ChapterControl chapterControl = this.GetChapterControlFromPositionIndex (selectedChapter);
			if ((chapterControl != null) && chapterControl.TitleTextBoxVisible)
			{
				visible = true;
			}
			return visible;
		}

		/// <summary>
		/// Commits every open title editor in dictionary order, or closes each one without saving
		/// while an undo is in progress.
		/// </summary>
		public void HideTitleTextBox ()
		{
			ChapterControlIndexesList sortedList = this.GetChapterIndexesList();
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in sortedList)
			{
				pair.Key.HideTitleTextBox();
			}
		}

		/// <summary>
		/// Update the UI, to reflect whether any sounds are found.
		/// </summary>
		public void UpdateChapterColours()
		{
			// The controller's current chapter is saved because the loop below moves the
			// controller to each chapter in turn to ask whether it has sounds; it is restored at
			// the end.
			int currentIndex = ApplicationController.Instance.ChapterController.CurrentIndex;

			// The list slot and the controller position are treated as the same number, which
			// holds while the PositionIndex values run from 0 without gaps.
			ChapterControlIndexesList chapterIndexList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
			for (int index = 0, count = chapterIndexList.Count; index < count; index++)
			{
				ApplicationController.Instance.ChapterController.MovePosition (index);

				if (ApplicationController.Instance.SoundController.HasSounds())
				{
					chapterIndexList [index].Key.BackColor = ApplicationColours.Instance.PublishCompletedLight;
					chapterIndexList [index].Key.BackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
				}
				else
				{
					chapterIndexList [index].Key.BackColor = ApplicationColours.Instance.PublishAvailableLight;
					chapterIndexList [index].Key.BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
				}
			}
			ApplicationController.Instance.ChapterController.MovePosition (currentIndex);
		}
		#endregion

		#region Arrange
		/// <summary>
		/// Gets whether this control's chapter arrangement performed in response to changes in size and position of items has been suspended.
		/// </summary>
		public bool ArrangeSuspended
		{
			get
			{
				return this.m_arrangeSuspended;
			}
		}
		private bool m_arrangeSuspended;

		/// <summary>
		/// Suspends the arrangement of chapters in response to changes in size and position of items.
		/// ArrangeSuspended is a way to check whether this has been performed.
		/// </summary>
		public void SuspendArrangeChapters()
		{
			this.m_arrangeSuspended = true;
		}

		/// <summary>
		/// Resumes the arrangement of chapters in response to changes in size and position of items
		/// and performs an initial arrangement (when calling with no parameters).
		/// </summary>
		public void ResumeArrangeChapters()
		{
			this.ResumeArrangeChapters (true);
		}

		/// <summary>
		/// Resumes the arrangement of chapters in response to changes in size and position of items
		/// and performs an initial arrangement if true.
		/// </summary>
		public void ResumeArrangeChapters (bool arrange)
		{
			this.m_arrangeSuspended = false;
			if (arrange)
				this.ArrangeChapters();
		}

		/// <summary>
		/// Lays out the tiles at the scroll bar's current value.
		/// </summary>
		public void ArrangeChapters()
		{
			this.ArrangeChapters (this.m_scrollBar.Value);
		}

		#region Arrange
		/// <summary>
		/// Does nothing while arrangement is suspended, so a batch of additions can defer layout to
		/// a single ResumeArrangeChapters.
		/// </summary>
		private void ArrangeChapters (int scrollValue)
		{
			if (this.ArrangeSuspended)
				return;

			switch (this.Alignment)
			{
				case AlignmentStyle.Left :
					this.ArrangeChapters_Left (scrollValue);
					break;
				default :
					this.ArrangeChapters_Centre (scrollValue);
					break;
			}
		}

		private void ArrangeChapters_Left (int scrollValue)
		{
			// Controls also holds the scroll bar, so one is subtracted before checking that every
			// remaining child has dictionary indexes; a mismatch throws.
			int controls = this.Controls.Count;

			if (this.m_scrollBar != null)
				controls--;

			if (this.ChaptersIndexesDictionary.Count != controls)
				throw new InvalidOperationException (Sr.GetString ("ChapterContainer_ArrangeChapters_InvalidIndexesCount"));

			if (controls == 0)
			{
				if (this.m_scrollBar != null)
					this.m_scrollBar.Enabled = false;
				return;
			}
			Rectangle availableArea = this.GetAvailableArea();
			// Each tile is a square as tall as the available area, less its margins.
			Size controlSize = new Size (availableArea.Height, availableArea.Height);

			int scrollBarMaximumValue = 0;

			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);

			// Tiles start at the left edge shifted left by the scroll value, and each is placed
			// after the previous tile's right margin.
			int offset = availableArea.Left - scrollValue;
			ChapterControl lastControl = null;
			int count = 0;
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in sortedList)
			{
				ChapterControl control = pair.Key;
				ChapterControlIndexes indexes = pair.Value;

				control.Size = new Size (controlSize.Width - control.Margin.Horizontal, controlSize.Height - control.Margin.Vertical);
				control.Location = new Point (offset + control.Margin.Left, availableArea.Top + control.Margin.Top);
				control.Visible = true;
				offset += control.Margin.Left + control.Width + control.Margin.Right;
				scrollBarMaximumValue += control.Margin.Left + control.Width + control.Margin.Right;

				lastControl = control;
				count++;
			}
			// The scroll range is the total width of all tiles with their margins, minus the
			// visible width, plus the last right margin and the padding. Example: five tiles 94
			// wide with 3-pixel margins total 500, and with 388 visible and padding 6 the maximum
			// is 500 - 388 + 3 + 6 = 121. A negative result means all tiles fit, and scrolling is
			// turned off.
			int max = scrollBarMaximumValue - availableArea.Width + lastControl.Margin.Right + this.Padding.Right;
			if (max < 0)
			{
				this.m_scrollBar.Enabled = false;
			}
			else
			{
				this.m_scrollBar.Maximum = max;
				this.m_scrollBar.Enabled = true;
			}
		}

		/// <summary>
		/// Uses the same sizing and scroll range as the left layout, but when everything fits the
		/// row is centred instead of scrolled.
		/// </summary>
		private void ArrangeChapters_Centre (int scrollValue)
		{
			int controls = this.Controls.Count;

			if (this.m_scrollBar != null)
				controls--;

			if (this.ChaptersIndexesDictionary.Count != controls)
				throw new InvalidOperationException (Sr.GetString ("ChapterContainer_ArrangeChapters_InvalidIndexesCount"));

			if (controls == 0)
			{
				if (this.m_scrollBar != null)
					this.m_scrollBar.Enabled = false;
				return;
			}
			Rectangle availableArea = this.GetAvailableArea();
			Size controlSize = new Size (availableArea.Height, availableArea.Height);

			int width = 0;

			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);

			int offset = availableArea.Left - scrollValue;
			ChapterControl lastControl = null;
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in sortedList)
			{
				ChapterControl control = pair.Key;
				ChapterControlIndexes indexes = pair.Value;

				control.Size = new Size (controlSize.Width - control.Margin.Horizontal, controlSize.Height - control.Margin.Vertical);
				// The first pass only sizes the tiles and sums their widths; placement waits until
				// it is known whether the row fits.
				width += control.Margin.Horizontal + control.Width;

				lastControl = control;
			}
			int max = width - availableArea.Width + lastControl.Margin.Right + this.Padding.Right;
			if (max < 0)
			{
				// The centred start is the left edge plus half the visible width minus half the
				// row width. Example: left 6, visible width 388 and row width 300 give 6 + 194 -
				// 150 = 50.
				offset = availableArea.Left + (int) Math.Round ((double)(availableArea.Width / 2f));
				offset -= (int) Math.Round ((double)(width / 2f));

				foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in sortedList)
				{
					ChapterControl control = pair.Key;
					control.Location = new Point (offset + control.Margin.Left, availableArea.Top + control.Margin.Top);
					control.Visible = true;
					offset += control.Margin.Left + control.Width + control.Margin.Right;
				}

				this.m_scrollBar.Enabled = false;
			}
			else
			{
				// When the row is wider than the view, it is placed from the left edge and shifted
				// by the scroll value, as in the left layout.
				offset = availableArea.Left - scrollValue;
				int count = 0;
				foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in sortedList)
				{
					ChapterControl control = pair.Key;

					control.Location = new Point (offset + control.Margin.Left, availableArea.Top + control.Margin.Top);
					control.Visible = true;
					offset += control.Margin.Left + control.Width + control.Margin.Right;
					count++;
				}

				this.m_scrollBar.Maximum = max;
				this.m_scrollBar.Enabled = true;
			}
		}
		#endregion ChaptersIndexesList

		#endregion Arrange

		#region DefaultChapters
		/// <summary>
		/// Adds DefaultChapterCount empty tiles with arrangement suspended, so the layout runs once
		/// at the end rather than after each addition; a count below one adds nothing.
		/// </summary>
		private void CreateDefaultChapters()
		{
			if (this.DefaultChapterCount < 1)
				return;

			this.SuspendArrangeChapters();

			for (int index = 0; index < this.DefaultChapterCount; index++)
			{
				ChapterControl chapter = new ChapterControl();
				this.Controls.Add (chapter);
			}

			this.ResumeArrangeChapters();
		}
		#endregion DefaultChapter

		#region Layout
		/// <summary>
		/// The client area inside the padding, less the scroll bar's height and padding at the
		/// bottom. Example: the default 400 by 150 with padding 6 and a 17-high scroll bar without
		/// padding gives a rectangle at (6, 6), 388 wide and 150 - 12 - 17 = 121 high.
		/// </summary>
		private Rectangle GetAvailableArea()
		{
			int scrollBarHeight = 0;
			if (this.m_scrollBar != null)
				scrollBarHeight = this.m_scrollBar.Height + this.m_scrollBar.Padding.Vertical;

			Padding padding = this.Padding;

			return new Rectangle
			(
				padding.Left,
				this.Padding.Top,
				this.Width - this.Padding.Horizontal,
				this.Height - this.Padding.Vertical - scrollBarHeight
			);
		}

		/// <summary>
		/// Both lookups return -1 for a control that is not in the dictionary.
		/// </summary>
		private int GetChapterIndex (ChapterControl chapter)
		{
			ChapterControlIndexes indexes = null;
			if (this.ChaptersIndexesDictionary.TryGetValue (chapter, out indexes))
				return indexes.Index;
			else
				return -1;
		}

		private int GetChapterPositionIndex(ChapterControl chapter)
		{
			ChapterControlIndexes indexes = null;
			if (this.ChaptersIndexesDictionary.TryGetValue (chapter, out indexes))
				return indexes.PositionIndex;
			else
				return -1;
		}

		/// <summary>
		/// A negative target throws; otherwise this is a plain MoveChapter, with its undo record
		/// and ChapterMoved event.
		/// </summary>
		private void SetChapterPositionIndex(ChapterControl chapter, int newPositionIndex)
		{
			if (newPositionIndex < 0)
				throw new ArgumentOutOfRangeException ("positionIndex");

			this.MoveChapter (chapter, newPositionIndex);
		}

		/// <summary>
		/// Both searches scan the dictionary in a straight line and return null when no tile has
		/// the value.
		/// </summary>
		private ChapterControl GetChapterControlFromIndex(int index)
		{
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in this.ChaptersIndexesDictionary)
			{
				if (pair.Value.Index == index)
					return (pair.Key);
			}
			return null;
		}

		private ChapterControl GetChapterControlFromPositionIndex(int positionIndex)
		{
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in this.ChaptersIndexesDictionary)
			{
				if (pair.Value.PositionIndex == positionIndex)
					return (pair.Key);
			}
			return null;
		}

		private int GetChapterChildIndex(ChapterControl chapter)
		{
			return this.Controls.GetChildIndex (chapter, false);
		}

		private ChapterControlIndexes GetChapterIndexes (ChapterControl chapter)
		{
			ChapterControlIndexes indexes = null;
			this.ChaptersIndexesDictionary.TryGetValue (chapter, out indexes);
			return indexes;
		}

		private ChapterControlIndexesList GetChapterIndexesList()
		{
			return this.GetChapterIndexesList (ChapterSortOrder.None);
		}


		private enum ChapterSortOrder
		{
			None,
			Index,
			PositionIndex,
			ChildIndex,
			LeftToRight,
			RightToLeft,
		}

		/// <summary>
		/// Builds a new list and sorts it by insertion: each entry goes before the first entry
		/// already in the list with a larger key, so entries with equal keys keep dictionary order.
		/// Example: positions 2, 0, 1 in dictionary order become [2], then [0, 2], then [0, 1, 2].
		/// None skips sorting. The list holds the dictionary's own ChapterControlIndexes objects,
		/// so changes made through it show in the dictionary.
		/// </summary>
		private ChapterControlIndexesList GetChapterIndexesList (ChapterSortOrder sortOrder)
		{
			ChapterControlIndexesList result = null;

			if (sortOrder == ChapterSortOrder.None)
			{
				result = new ChapterControlIndexesList (this.ChaptersIndexesDictionary.Count);
				foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in this.ChaptersIndexesDictionary)
				{
					result.Add (pair);
				}
				return result;
			}

			result = new ChapterControlIndexesList (this.ChaptersIndexesDictionary.Count);
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pairNew in this.ChaptersIndexesDictionary)
			{
				int index = 0;
				foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pairInList in result)
				{
					if (sortOrder == ChapterSortOrder.Index)
					{
						if (pairNew.Value.Index < pairInList.Value.Index)
							break;
					}
					else if (sortOrder == ChapterSortOrder.PositionIndex)
					{
						if (pairNew.Value.PositionIndex < pairInList.Value.PositionIndex)
							break;
					}
					else if (sortOrder == ChapterSortOrder.ChildIndex)
					{
						int childIndexNew = this.Controls.GetChildIndex (pairNew.Key);
						int childIndexInList = this.Controls.GetChildIndex (pairInList.Key);
						if (childIndexNew < childIndexInList)
							break;
					}
					else if (sortOrder == ChapterSortOrder.LeftToRight)
					{
						if (pairNew.Key.Left < pairInList.Key.Left)
							break;
					}
					else if (sortOrder == ChapterSortOrder.RightToLeft)
					{
						if (pairNew.Key.Right < pairInList.Key.Right)
							break;
					}
					index++;
				}
				result.Insert (index, pairNew);
			}

			return result;
		}

		/// <summary>
		/// The position is used as an index into the position-sorted list, so position 2 means the
		/// third tile from the left.
		/// </summary>
		public string GetChapterText(int positionIndex)
		{
			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
			if ((positionIndex < 0) || (positionIndex >= sortedList.Count))
				throw new ArgumentOutOfRangeException ("positionIndex");

			return sortedList[positionIndex].Key.Text;
		}

		/// <summary>
		/// Records an edit undo record holding the old title. No comparison with the new title is
		/// made here; HideTitleTextBox makes that comparison before calling.
		/// </summary>
		public void SetChapterText(int positionIndex, string text)
		{
			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
			if ((positionIndex < 0) || (positionIndex >= sortedList.Count))
				throw new ArgumentOutOfRangeException ("positionIndex");

			KeyValuePair<ChapterControl, ChapterControlIndexes> pair = sortedList[positionIndex];

			string previousText = pair.Key.Text;

			pair.Key.Text = text;

			this.CreateEditChapterTextUndoRecord (positionIndex, previousText);
		}

		/// <summary>
		/// Used when a tile commits its editor. A tile that is not in the dictionary gives -1,
		/// which the position check rejects.
		/// </summary>
		protected void SetChapterText(ChapterControl chapter, string text)
		{
			int positionIndex = this.GetChapterPositionIndex (chapter);
			this.SetChapterText (positionIndex, text);
		}
		#endregion Layout

		#region Layout EventHandlers
		#region ScrollBar EventHandlers
		/// <summary>
		/// The new value is passed on directly because the bar's Value may not hold it yet while
		/// the event is running.
		/// </summary>
		private void ScrollBar_Scroll (object sender, ScrollEventArgs e)
		{
			this.ArrangeChapters (e.NewValue);
		}
		#endregion ScrollBar EventHandlers
		#endregion Layout EventHandlers

		#region ChaptersList
		/// <summary>
		/// Returns a fresh snapshot in display order on each read; changing the returned list does
		/// not change the strip.
		/// </summary>
		public ChapterList Chapters
		{
			get
			{
				ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
				ChapterList chapters = new ChapterList (sortedList.Count);

				foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in sortedList)
				{
					Chapter chapter = new Chapter 
					(
						pair.Value.Index,
						pair.Value.PositionIndex,
						pair.Key.Text
					);
					chapters.Add (chapter);
				}
				return chapters;
			}
		}

		public int ChaptersCount
		{
			get
			{
				ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
				return sortedList.Count;
			}
		}

		/// <summary>
		/// Indexed by display position, not by Index.
		/// </summary>
		public Chapter this[int index]
		{
			get
			{
				ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
				if ((index < 0) || (index >= sortedList.Count))
					throw new ArgumentOutOfRangeException();

				KeyValuePair<ChapterControl, ChapterControlIndexes> pair =
					sortedList [index];

				Chapter chapter = new Chapter 
				(
					pair.Value.Index,
					pair.Value.PositionIndex,
					pair.Key.Text
				);
				return chapter;
			}
		}

		public void AddChapter(string text)
		{
			int index;
			this.AddChapter (text, out index);
		}
		public void AddChapter(string text, out int index)
		{
			int positionIndex;
			this.AddChapter (text, out index, out positionIndex);
		}
		/// <summary>
		/// Adding the tile to Controls runs OnControlAdded, which assigns its indexes, the next
		/// Index and the last position, and arranges the tiles. The indexes are read back from the
		/// dictionary afterwards.
		/// </summary>
		public void AddChapter(string text, out int index, out int positionIndex)
		{
			ChapterControl control = new ChapterControl();
			control.Text = text;

			this.Controls.Add (control);

			ChapterControlIndexes indexes = this.GetChapterIndexes (control);
			index = indexes.Index;
			positionIndex = indexes.PositionIndex;

			this.CreateAddChapterUndoRecord (positionIndex, text);
		}

		/// <summary>
		/// Finds the tile by its Index. Its editor is committed before removal, and
		/// OnControlRemoved then records the deletion, renumbers positions and disposes the tile.
		/// The loop must stop straight after Remove, because that handler removes the entry from
		/// the dictionary being enumerated.
		/// </summary>
		public void DeleteChapter(int index)
		{
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in this.ChaptersIndexesDictionary)
			{
				if (pair.Value.Index == index)
				{
					pair.Key.HideTitleTextBox();
					this.Controls.Remove (pair.Key);
					break;
				}
			}
		}
		/// <summary>
		/// Works like DeleteChapter but by display position, and without committing the title
		/// editor first; the early break is needed for the same reason.
		/// </summary>
		public void DeleteChapterAtPosition(int positionIndex)
		{
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in this.ChaptersIndexesDictionary)
			{
				if (pair.Value.PositionIndex == positionIndex)
				{
					this.Controls.Remove (pair.Key);
					break;
				}
			}
		}

		public void InsertChapter(string text, int positionIndex)
		{
			int index;
			this.InsertChapter (text, positionIndex, out index);
		}
		/// <summary>
		/// Adds the tile at the end and then moves it to the requested slot. Layout is suspended so
		/// that only one arrangement runs, at resume. Both ChapterMoved and undo recording are off
		/// during the move, so callers see one add record for the requested position rather than a
		/// move.
		/// </summary>
		public void InsertChapter(string text, int positionIndex, out int index)
		{
			ChapterControl control = new ChapterControl();
			control.Text = text;

			bool arrange = !this.ArrangeSuspended;
			if (arrange)
				this.SuspendArrangeChapters();

			this.Controls.Add (control);

			ChapterControlIndexes indexes = this.GetChapterIndexes (control);
			index = indexes.Index;

			bool enable = this.m_enableChapterMovedEvent;
			if (enable)
				this.m_enableChapterMovedEvent = false;
			bool createUndoRecords = CreateUndoRecords;
			if (createUndoRecords)
				CreateUndoRecords = false;

			this.MoveChapter (indexes.PositionIndex, positionIndex);

			if (createUndoRecords)
				CreateUndoRecords = true;
			if (enable)
				this.m_enableChapterMovedEvent = true;

			if (arrange)
				this.ResumeArrangeChapters();

			this.CreateAddChapterUndoRecord (positionIndex, text);
		}

		/// <summary>
		/// Throws ArgumentNullException when no tile holds the current position.
		/// </summary>
		public void MoveChapter(int currentPositionIndex, int newPositionIndex)
		{
			ChapterControl chapter = this.GetChapterControlFromPositionIndex (currentPositionIndex);
			this.MoveChapter (chapter, newPositionIndex);
		}

		/// <summary>
		/// Moves a tile to a new display position by shifting every tile between the old and new
		/// slots one step toward the gap it leaves. Equal positions only rearrange the tiles, with
		/// no undo record and no event.
		/// </summary>
		private void MoveChapter(ChapterControl chapter, int newPositionIndex)
		{
			if (chapter == null)
				throw new ArgumentNullException ("chapter");

			if (newPositionIndex < 0)
				throw new ArgumentOutOfRangeException ("newPositionIndex");

			int oldPositionIndex = this.GetChapterIndexes (chapter).PositionIndex;

			#region Calculate Direction
			ChapterDragDirection direction = ChapterDragDirection.None;
			if (newPositionIndex > oldPositionIndex)
			{
				direction = ChapterDragDirection.LeftToRight;
			}
			else if (newPositionIndex < oldPositionIndex)
			{
				direction = ChapterDragDirection.RightToLeft;
			}
			else
			{
				this.ArrangeChapters();
				return;
			}
			#endregion Calculate Direction

			#region Calculate Position Indexes
			// Moving right walks the positions upward and shifts later tiles down by one; moving
			// left walks downward and shifts earlier tiles up by one.
			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
			int count = sortedList.Count;

			int offset;
			int start;
			int end;

			#region Calculate Start Position and Offset
			if (direction == ChapterDragDirection.LeftToRight)
			{
				offset = 1;
				start = 0;
				end = count;
			}
			else if (direction == ChapterDragDirection.RightToLeft)
			{
				offset = -1;
				start = count - 1;
				end = -1;
			}
			else
			{
				throw new ApplicationException();
			}
			#endregion

			// Tiles are skipped until the moved tile is reached, then shifted until the tile that
			// held the target slot has been shifted. Example: moving position 1 to 3 among five
			// tiles sets 2 to 1 and 3 to 2, then gives the moved tile 3. Moving 3 to 1 sets 2 to 3
			// and 1 to 2, then gives the moved tile 1.
			bool done = false;
			for (int index = start; index != end; index += offset)
			{
				KeyValuePair<ChapterControl, ChapterControlIndexes> pair = sortedList [index];
				if ((!done) && (pair.Value.PositionIndex == oldPositionIndex))
				{
					done = true;
				}
				else if (done)
				{
					int newPos = pair.Value.PositionIndex;
					pair.Key.Invalidate();
					// The shift is written into the shared indexes object, so the dictionary sees
					// it.
					pair.Value.PositionIndex = newPos - offset;
					if (newPos == newPositionIndex)
						break;
				}
			}
			#endregion Calculate Position Indexes

			chapter.Invalidate();
			ChapterControlIndexes valueOfChapter = this.GetChapterIndexes (chapter);
			valueOfChapter.PositionIndex = newPositionIndex;

			// The undo record and the ChapterMoved event both carry the old and new positions
			// captured before the shift.
			this.ArrangeChapters();

			this.CreateMoveChapterUndoRecord (oldPositionIndex, newPositionIndex);

			this.OnChapterMoved (new ChapterMovedEventArgs (oldPositionIndex, newPositionIndex));
		}

		/// <summary>
		/// Renumbers positions to 0..n-1 in their current order, closing the gap a removal leaves.
		/// Example: positions 0, 2, 3 become 0, 1, 2.
		/// </summary>
		private void OrderChapters()
		{
			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);
			int count = sortedList.Count;
			for (int positionIndex = 0; positionIndex < count; positionIndex++)
			{
				ChapterControlIndexes indexes = sortedList[positionIndex].Value;
				indexes.PositionIndex = positionIndex;
			}
		}

		#region UndoRecords
		/// <summary>
		/// Every Create...UndoRecord method follows one pattern: it skips when recording is off,
		/// lets PreUndoRecordCreated subscribers cancel, then pushes the record and raises
		/// UndoRecordCreated with true.
		/// </summary>
		private void CreateAddChapterUndoRecord(int positionIndex, string text)
		{
			if (this.CreateUndoRecords)
			{
				PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs (true);
				this.OnPreUndoRecordCreated (e);

				if (!e.Cancel)
				{
					AddChapterUndoRecord undoRecord = new AddChapterUndoRecord ();
					undoRecord.PositionIndex = positionIndex;
					undoRecord.Text = text;

					this.m_undoStack.Push (undoRecord);
					this.OnUndoRecordCreated (new UndoRedoRecordCreatedEventArgs (true));
				}
			}
		}

		/// <summary>
		/// Called from OnControlRemoved, so the sound timeline data, actors and lines it captures
		/// are the controllers' values at the moment the tile is removed.
		/// </summary>
		private void CreateDeleteChapterUndoRecord(int positionIndex, string text)
		{
			if (this.CreateUndoRecords)
			{
				PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs (true);
				this.OnPreUndoRecordCreated (e);

				if (!e.Cancel)
				{
					DeleteChapterUndoRecord undoRecord = new DeleteChapterUndoRecord ();
					undoRecord.PositionIndex = positionIndex;
					undoRecord.Text = text;
					undoRecord.TimelineData = ApplicationController.Instance.SoundController.TimelineData;
					undoRecord.Actors = ApplicationController.Instance.ScriptController.GetActors();
					undoRecord.Lines = ApplicationController.Instance.ScriptController.GetLines();

					this.m_undoStack.Push (undoRecord);
					this.OnUndoRecordCreated (new UndoRedoRecordCreatedEventArgs (true));
				}
			}
		}

		/// <summary>
		/// Stores the selection being left; undoing reselects it.
		/// </summary>
		private void CreateSelectChapterUndoRecord(int previousPositionIndex)
		{
			if (this.CreateUndoRecords)
			{
				PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs (true);
				this.OnPreUndoRecordCreated (e);

				if (!e.Cancel)
				{
					SelectChapterUndoRecord undoRecord = new SelectChapterUndoRecord ();
					undoRecord.PositionIndex = previousPositionIndex;

					this.m_undoStack.Push (undoRecord);
					this.OnUndoRecordCreated (new UndoRedoRecordCreatedEventArgs (true));
				}
			}
		}

		private void CreateMoveChapterUndoRecord(int oldPositionIndex, int newPositionIndex)
		{
			if (this.CreateUndoRecords)
			{
				PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs (true);
				this.OnPreUndoRecordCreated (e);

				if (!e.Cancel)
				{
					MoveChapterUndoRecord undoRecord = new MoveChapterUndoRecord ();
					undoRecord.OldPositionIndex = oldPositionIndex;
					undoRecord.NewPositionIndex = newPositionIndex;

					this.m_undoStack.Push (undoRecord);
					this.OnUndoRecordCreated (new UndoRedoRecordCreatedEventArgs (true));
				}
			}
		}

		private void CreateEditChapterTextUndoRecord(int positionIndex, string previousText)
		{
			if (this.CreateUndoRecords)
			{
				PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs (true);
				this.OnPreUndoRecordCreated (e);

				if (!e.Cancel)
				{
					EditChapterTextUndoRecord undoRecord = new EditChapterTextUndoRecord ();
					undoRecord.PositionIndex = positionIndex;
					undoRecord.PreviousText = previousText;

					this.m_undoStack.Push (undoRecord);
					this.OnUndoRecordCreated (new UndoRedoRecordCreatedEventArgs (true));
				}
			}
		}
		#endregion UndoRecords
		#endregion ChaptersList


		#region DragAndDrop

		#region DraggingInformation
		protected DraggingInformation Drag
		{
			get { return this.m_drag; }
		}
		private readonly DraggingInformation m_drag = new DraggingInformation();

		/// <summary>
		/// The horizontal direction of the mouse during a drag, also used by MoveChapter as the
		/// direction of a move.
		/// </summary>
		protected enum ChapterDragDirection
		{
			None,
			LeftToRight,
			RightToLeft,
		}

		/// <summary>
		/// Drag state. While dragging, Location holds the negated grab offset inside the tile in X
		/// and the tile's Top in Y, not a cursor position. PreviousLocation holds the last screen
		/// cursor position seen, or (-1, -1) before the first move.
		/// </summary>
		protected class DraggingInformation
		{
			private bool m_dragging;
			private Point m_location;
			private Point m_previousLocation;

			public bool Dragging
			{
				get { return this.m_dragging; }
				set { this.m_dragging = value; }
			}

			public Point Location
			{
				get { return this.m_location; }
				set { this.m_location = value; }
			}

			public Point PreviousLocation
			{
				get { return this.m_previousLocation; }
				set { this.m_previousLocation = value; }
			}

			/// <summary>
			/// Compares the current screen cursor X with the last one recorded. Moving left gives
			/// RightToLeft and moving right gives LeftToRight; no horizontal change, or the first
			/// move after StartDrag, gives None.
			/// </summary>
			public ChapterDragDirection Direction
			{
				get
				{
					ChapterDragDirection direction = ChapterDragDirection.None;

					if (this.Dragging)
					{
						Point newLocation = Cursor.Position;

						if ((this.PreviousLocation.X == -1) && (this.PreviousLocation.Y == -1))
						{
							direction = ChapterDragDirection.None;
						}
						else if (this.PreviousLocation.X > newLocation.X)
						{
							direction = ChapterDragDirection.RightToLeft;
						}
						else if (this.PreviousLocation.X < newLocation.X)
						{
							direction = ChapterDragDirection.LeftToRight;
						}
					}
					return direction;
				}
			}

			public void StartDrag(Point location)
			{
				this.Dragging = true;
				this.Location = location;
				this.PreviousLocation = new Point (-1, -1);
			}

			public void UpdateDrag (Point location)
			{
				this.PreviousLocation = location;
			}

			public void StopDrag()
			{
				this.Dragging = false;
				this.Location = new Point (-1, -1);
				this.PreviousLocation = new Point (-1, -1);
			}

			/// <summary>
			/// StopDrag sets both points to (-1, -1), which the other members treat as the idle
			/// state.
			/// </summary>
			public DraggingInformation()
			{
				this.StopDrag();
			}
		}
		#endregion DraggingInformation

		/// <summary>
		/// A drag needs at least two chapters, since a single tile has nowhere to go.
		/// </summary>
		protected bool CanDragChapter(ChapterControl chapter)
		{
			return (this.ChaptersIndexesDictionary.Count > 1);
		}
		#endregion DragAndDrop

		#region DragAndDrop EventHandlers
		/// <summary>
		/// A left press starts a drag when one is allowed, then always selects the tile. Storing
		/// -e.X lets Chapter_MouseMove keep the grabbed point under the cursor. The tile is brought
		/// to the front so it draws over the others, and the cursor is confined to the tile area in
		/// screen coordinates.
		/// </summary>
		private void Chapter_MouseDown (object sender, MouseEventArgs e)
		{
			ChapterControl chapter = sender as ChapterControl;
			if ((chapter != null) && (e.Button == MouseButtons.Left))
			{
				if (this.CanDragChapter(chapter))
				{
					this.Drag.StartDrag (new Point (-e.X, chapter.Top));
					chapter.BringToFront();
					Cursor.Clip = this.RectangleToScreen(this.GetAvailableArea());

					this.Invalidate (true);
				}

				/* Select the chapter about to be clicked. */
				ChapterControlIndexes indexes = this.GetChapterIndexes (chapter);
				// Selection happens on every left press, so a press that changes the selection
				// also creates a select undo record.
				this.SelectedChapter = indexes.PositionIndex;
			}
		}
		/// <summary>
		/// The tile released on last; releasing on the same tile again counts as a second click and
		/// toggles its title editor.
		/// </summary>
		private ChapterControl m_previousSelectedChapter;

		private void Chapter_MouseMove (object sender, MouseEventArgs e)
		{
			ChapterControl chapter = sender as ChapterControl;
			if ((chapter != null) && this.Drag.Dragging)
			{
				Trace.WriteLine("Chapter{" + chapter.Text + "}_MouseMove", TraceLevel.Verbose);

				#region Set Location
				// The cursor X in client coordinates plus the negated grab offset gives the new
				// Left, while Top stays where the drag began. Example: a tile grabbed 20 pixels
				// in, with the cursor at 150, gets Left 130.
				Point location = new Point();
				Point newLocation = this.PointToClient (Cursor.Position);
				location = new Point (newLocation.X, this.Drag.Location.Y);
				location.Offset (this.Drag.Location.X, 0);
				chapter.Location = location;
				#endregion Set Location

				#region Rearrange other chapters
				// When the mouse has moved horizontally, the other tiles are reflowed around the
				// dragged one, and any open editor on the dragged tile is committed first.
				if (this.Drag.Direction != ChapterDragDirection.None)
				{
					this.SuspendLayout();
					if (chapter.TitleTextBoxVisible)
						chapter.HideTitleTextBox();
					this.ArrangeChaptersDuringDrag (chapter, this.Drag.Direction);
					this.ResumeLayout();
				}
				else
				{
					// With no horizontal movement, holding the tile past either edge scrolls by up
					// to 10 pixels, scaled by how much of the tile overhangs. Example: 47 pixels
					// of a 94-wide tile past the right edge gives round(10 * 0.5) = 5, clamped so
					// the value never passes Maximum.
					if (this.m_scrollBar.Enabled)
					{
						Rectangle availableArea = this.GetAvailableArea();
						if ((chapter.Right > availableArea.Right) && (this.m_scrollBar.Value != this.m_scrollBar.Maximum))
						{
							int right = chapter.Right - availableArea.Right;
							int width = chapter.Right - chapter.Left;
							float factor = ((float)right) / ((float)width);
							int scrollIncrement = (int) Math.Round (10 * factor);
							if (this.m_scrollBar.Value + scrollIncrement > this.m_scrollBar.Maximum)
								scrollIncrement = this.m_scrollBar.Maximum - this.m_scrollBar.Value;

							this.m_scrollBar.Value = this.m_scrollBar.Value + scrollIncrement;
							this.ArrangeChaptersDuringDrag (chapter, ChapterDragDirection.RightToLeft);
						}
						else if ((chapter.Left < availableArea.Left) && (this.m_scrollBar.Value != this.m_scrollBar.Minimum))
						{
							int left = availableArea.Left - chapter.Left;
							int width = chapter.Right - chapter.Left;
							float factor = ((float)left) / ((float)width);
							int scrollDecrement = -(int) Math.Round (10 * factor);
							// With a Minimum of 0 the clamp sets the step to minus the current
							// value, so scrolling stops at 0.
							if (this.m_scrollBar.Value + scrollDecrement < this.m_scrollBar.Minimum)
								scrollDecrement = -(this.m_scrollBar.Minimum + this.m_scrollBar.Value);

							this.m_scrollBar.Value = this.m_scrollBar.Value + scrollDecrement;
							this.ArrangeChaptersDuringDrag (chapter, ChapterDragDirection.LeftToRight);
						}
					}
				}
				#endregion Rearrange other chapters

				// Recorded after the layout, so the next move compares against this position.
				this.Drag.UpdateDrag (Cursor.Position);
			}
		}

		/// <summary>
		/// Ending a drag releases the cursor clip. If the drag found a drop slot, the tile moves
		/// there, which records a move undo record. A drag that found no slot, or a plain click,
		/// counts as a click, and a click on the tile clicked last toggles its title editor.
		/// </summary>
		private void Chapter_MouseUp(object sender, MouseEventArgs e)
		{
			ChapterControl chapter = sender as ChapterControl;
			if (chapter != null)
			{
				bool showHideTextBox = false;
				if (this.Drag.Dragging)
				{
					this.Drag.StopDrag();
					Cursor.Clip = Rectangle.Empty;

					// The slot is read before being reset to -1, so the next drag starts with no
					// drop slot.
					int position = this.ChapterSpacePositionIndex;
					Trace.WriteLine("Chapter{" + chapter.Text + "}_MouseUp, ChapterSpacePositionIndex = " + position, TraceLevel.Verbose);
					if (position != -1)
					{
						this.ChapterSpacePositionIndex = -1;
						this.SetChapterPositionIndex (chapter, position);
					}
					else
					{
						showHideTextBox = true;
					}
				}
				else
				{
					showHideTextBox = true;
				}

				if (showHideTextBox && (this.m_previousSelectedChapter == chapter))
					this.ToggleChapterTitleTextBox (chapter);
				this.m_previousSelectedChapter = chapter;
			}
		}

		private void ToggleChapterTitleTextBox (ChapterControl chapter)
		{
			if (chapter.TitleTextBoxVisible)
			{
				chapter.HideTitleTextBox();
			}
			else
			{
				chapter.ShowTitleTextBox();
			}
		}
		#endregion DragAndDrop EventHandlers

		#region Drag
		/// <summary>
		/// Ends a drag without moving anything. Positions are never changed during a drag, so a
		/// following ArrangeChapters puts every tile back.
		/// </summary>
		private void CancelDrag()
		{
			this.Drag.StopDrag();
			this.ChapterSpacePositionIndex = -1;
			Cursor.Clip = Rectangle.Empty;
		}
		#endregion Drag

		#region Arrange During Drag
		private void ArrangeChaptersDuringDrag (ChapterControl selectedChapter, ChapterDragDirection direction)
		{
			switch (this.Alignment)
			{
				case AlignmentStyle.Left :
					this.ArrangeChaptersDuringDrag_Left (selectedChapter, direction);
					break;
				default :
					this.ArrangeChaptersDuringDrag_Centre (selectedChapter, direction);
					break;
			}
		}

		/// <summary>
		/// Reflows the tiles other than the dragged one from the left, leaving a gap one dragged
		/// tile wide before the first tile whose middle the dragged tile has passed, and records
		/// that slot in ChapterSpacePositionIndex. Only Left changes; sizes and PositionIndex
		/// values are untouched.
		/// </summary>
		private void ArrangeChaptersDuringDrag_Left(ChapterControl selectedChapter, ChapterDragDirection direction)
		{
			int controls = this.Controls.Count;

			if (this.m_scrollBar != null)
				controls--;

			if (this.ChaptersIndexesDictionary.Count != controls)
				throw new InvalidOperationException ("ChapterContainer_Controls_InvalidIndexesCount");

			Rectangle availableArea = this.GetAvailableArea();
			Size controlSize = new Size (availableArea.Height, availableArea.Height);

			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);

			int offset = availableArea.Left - this.m_scrollBar.Value;
			int count = 0;
			int chaptersCount = sortedList.Count;
			bool doneArrangeChapters = false;
			for (int index = 0; index < chaptersCount; index++)
			{
				ChapterControl previousControl = null;
				bool prevIsFirst = false;
				// prevIsFirst is true for the first slot, and for the slot just after the dragged
				// tile, because the dragged tile is skipped in this reflow.
				if (((index - 1) >= 0) && (sortedList[index - 1].Key != selectedChapter))
				{
					previousControl = sortedList[index - 1].Key;
				}
				else
				{
					prevIsFirst = true;
				}

				ChapterControl control = sortedList[index].Key;

				if (control != selectedChapter)
				{
					// When moving left, the test compares the dragged tile's left edge with this
					// tile's middle; when moving right, it uses the dragged tile's right edge.
					if 
					(
						!doneArrangeChapters &&
						(direction == ChapterDragDirection.RightToLeft) &&
						(selectedChapter.Left < control.Left + control.Width / 2.0f)
					)
					{
						offset += control.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
						control.Left = offset;
						offset += control.Width + control.Margin.Right;
						// When moving left, the drop slot is this tile's position, less one when
						// the previous slot is the dragged tile's own. Example: dragging the tile
						// at 3 left past the middle of the tile at 1 gives 1.
						this.ChapterSpacePositionIndex = this.GetChapterIndexes (control).PositionIndex;
						if (prevIsFirst && (this.ChapterSpacePositionIndex != 0))
						{
							this.ChapterSpacePositionIndex -= 1;
						}
						else
						{
							if (previousControl == null)
							{
								this.ChapterSpacePositionIndex = 0;
							}
						}
						doneArrangeChapters = true;
					}
					else if 
					(
						!doneArrangeChapters &&
						(direction == ChapterDragDirection.LeftToRight) &&
						(selectedChapter.Right < control.Left + control.Width / 2.0f)
					)
					{
						offset += control.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
						control.Left = offset;
						offset += control.Width + control.Margin.Right;
						// When moving right, the slot is this tile's position minus one, and 0 at
						// the first slot. Example: dragging the tile at 1 right until its right
						// edge is just short of the middle of the tile at 3 gives 2.
						this.ChapterSpacePositionIndex = this.GetChapterIndexes (control).PositionIndex - 1;
						if ((previousControl == null) && (index == 0))
							this.ChapterSpacePositionIndex = 0;
						doneArrangeChapters = true;
					}
					else
					{
						offset += control.Margin.Left;
						control.Left = offset;
						offset += control.Width + control.Margin.Right;
					}
					count++;
				}
			}
			// If no tile was passed, the drop is at the end.
			if (!doneArrangeChapters)
				this.ChapterSpacePositionIndex = sortedList.Count - 1;
		}

		/// <summary>
		/// Does the same reflow as the left version, but the start is centred when all tiles fit,
		/// matching ArrangeChapters_Centre; the row width is summed first for that test.
		/// </summary>
		private void ArrangeChaptersDuringDrag_Centre(ChapterControl selectedChapter, ChapterDragDirection direction)
		{
			int controls = this.Controls.Count;

			if (this.m_scrollBar != null)
				controls--;

			if (this.ChaptersIndexesDictionary.Count != controls)
				throw new InvalidOperationException ("ChapterContainer_Controls_InvalidIndexesCount");

			Rectangle availableArea = this.GetAvailableArea();
			Size controlSize = new Size (availableArea.Height, availableArea.Height);

			int width = 0;

			ChapterControlIndexesList sortedList = this.GetChapterIndexesList (ChapterSortOrder.PositionIndex);

			int offset = availableArea.Left - this.m_scrollBar.Value;
			int count = 0;
			int chaptersCount = sortedList.Count;
			bool doneArrangeChapters = false;
			ChapterControl lastControl = null;
			int scrollBarValue = this.m_scrollBar.Value;
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in sortedList)
			{
				ChapterControl control = pair.Key;
				width += control.Margin.Horizontal + control.Width;
				lastControl = control;
			}
			int max = width - availableArea.Width + lastControl.Margin.Right + this.Padding.Right;
			if (max < 0)
			{
				offset = availableArea.Left + (int) Math.Round ((double)(availableArea.Width / 2f));
				offset -= (int) Math.Round ((double)(width / 2f));
			}

			// Set once the dragged tile has been passed, so the adjustment to slot 0 applies only
			// before it.
			bool passedSelectedChapter = false;
			for (int index = 0; index < chaptersCount; index++)
			{
				bool isFirst = false;
				KeyValuePair<ChapterControl, ChapterControlIndexes> prevPair;
				if (((index - 1) >= 0) && (sortedList[index - 1].Key != selectedChapter))
				{
					prevPair = sortedList[index - 1];
				}
				else
				{
					isFirst = true;
					prevPair = new KeyValuePair<ChapterControl, ChapterControlIndexes> (null, null);
				}
				ChapterControl prevControl = prevPair.Key;
				ChapterControlIndexes prevIndexes = prevPair.Value;

				KeyValuePair<ChapterControl, ChapterControlIndexes> pair = sortedList[index];
				ChapterControl control = pair.Key;
				ChapterControlIndexes indexes = pair.Value;

				if (control != selectedChapter)
				{
					if 
					(
						!doneArrangeChapters &&
						(direction == ChapterDragDirection.RightToLeft) &&
						(selectedChapter.Left < control.Left + control.Width / 2.0f)
					)
					{
						offset += control.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
						control.Left = offset;
						offset += control.Width + control.Margin.Right;
						this.ChapterSpacePositionIndex = this.GetChapterIndexes (control).PositionIndex;
						if (isFirst && (this.ChapterSpacePositionIndex != 0))
						{
							this.ChapterSpacePositionIndex -= 1;
						}
						else
						{
							if (prevControl == null)
							{
								this.ChapterSpacePositionIndex = 0;
							}
						}
						doneArrangeChapters = true;
					}
					else if 
					(
						!doneArrangeChapters &&
						(direction == ChapterDragDirection.LeftToRight) &&
						(selectedChapter.Right < control.Left + control.Width / 2.0f)
					)
					{
						offset += control.Margin.Left + selectedChapter.Width + selectedChapter.Margin.Horizontal;
						control.Left = offset;
						offset += control.Width + control.Margin.Right;
						// When moving right, the slot is one less than this tile's position if
						// that position is above 0. Before the dragged tile, with no previous
						// tile, it is 0.
						int positionIndex = this.GetChapterIndexes (control).PositionIndex;
						if (positionIndex > 0)
						{
							this.ChapterSpacePositionIndex = positionIndex - 1;
						}
						if ((prevControl == null) && !passedSelectedChapter)
							this.ChapterSpacePositionIndex = 0;

						doneArrangeChapters = true;
					}
					else
					{
						offset += control.Margin.Left;
						control.Left = offset;
						offset += control.Width + control.Margin.Right;
					}
					count++;
				}
				else
				{
					passedSelectedChapter = true;
				}
			} // for
			if (!doneArrangeChapters)
				this.ChapterSpacePositionIndex = sortedList.Count - 1;
			Trace.WriteLine("ArrangeChaptersDuringDrag, ChapterSpacePositionIndex =" + this.ChapterSpacePositionIndex);
		}
		#endregion ArrangeDuringDrag
		#endregion RunTime

		#region Selected Chapter

		public void ScrollSelectedChapterToCentre()
		{
			this.ScrollToCentre (this.SelectedChapter);
		}

		public void ScrollToCentre()
		{
			this.ScrollToCentre (-1);
		}

		/// <summary>
		/// Scrolls so the given position sits at the same fraction of the scroll range as it does
		/// of the chapter list, or to the middle for -1. Nothing happens while the bar is disabled
		/// or during a drag. Example: a range of 0 to 121 and chapter 2 of 5 give round(121 * 0.5)
		/// = round(60.5) = 60, because Math.Round rounds halves to even.
		/// </summary>
		public void ScrollToCentre (int chapter)
		{
			if (this.m_scrollBar.Enabled && !this.Drag.Dragging)
			{
				int chaptersCount = this.ChaptersCount;
				// Any position outside the chapter list throws, except -1.
				if (chapter != -1)
					if ((chapter < 0) || (chapter >= chaptersCount))
						throw new ArgumentOutOfRangeException ("chapter");

				int range = this.m_scrollBar.Maximum - this.m_scrollBar.Minimum;
				float factor = 0;

				if (chapter == -1)
				{
					factor = 0.5f;
				}
				else
				{
					factor = ((float)chapter) / ((float)(chaptersCount - 1));
				}

				int value = (int) Math.Round ((double)(range * factor)) + this.m_scrollBar.Minimum;
				this.m_scrollBar.Value = value;

				this.ArrangeChapters();
			}
		}

		#endregion Selected Chapter
		#region IUndoRedo Members

		/// <summary>
		/// Each stack holds records whose Perform applies the next change. Undo moves the top
		/// record's inverse onto the redo stack, and Redo does the reverse.
		/// </summary>
		private Stack<IUndoRecord> m_undoStack = new Stack<IUndoRecord>();
		private Stack<IUndoRecord> m_redoStack = new Stack<IUndoRecord>();

		/// <summary>
		/// Selection records do not change the project, so only other kinds count; an empty stack
		/// gives false.
		/// </summary>
		public virtual bool UndoRecordsChangeProject()
		{
			bool changesProject = false;

			foreach (IUndoRecord record in this.m_undoStack)
			{
				if (!(record is SelectChapterUndoRecord))
				{
					changesProject = true;
					break;
				}
			}

			return changesProject;
		}

		public virtual bool RedoRecordsChangeProject()
		{
			bool changesProject = false;

			foreach (IUndoRecord record in this.m_redoStack)
			{
				if (!(record is SelectChapterUndoRecord))
				{
					changesProject = true;
					break;
				}
			}

			return changesProject;
		}

		/// <summary>
		/// Only the top record is checked; an empty stack gives false.
		/// </summary>
		public virtual bool LastUndoRecordChangesProject()
		{
			bool changesProject = false;

			if (this.m_undoStack.Count > 0)
				if (!(this.m_undoStack.Peek() is SelectChapterUndoRecord))
					changesProject = true;

			return changesProject;
		}

		public virtual bool LastRedoRecordChangesProject()
		{
			bool changesProject = false;

			if (this.m_redoStack.Count > 0)
				if (!(this.m_redoStack.Peek() is SelectChapterUndoRecord))
					changesProject = true;

			return changesProject;
		}


		#region PerformRedo
		public event EventHandler PerformRedo;
		#endregion PerformRedo

		#region PerformUndo
		public event EventHandler PerformUndo;
		#endregion PerformUndo

		#region PreRedoRecordCreated
		public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
		#endregion PreRedoRecordCreated

		#region PreUndoRecordCreated
		public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
		#endregion PreUndoRecordCreated

		#region RedoRecordCreated
		public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;
		#endregion RedoRecordCreated

		#region UndoRecordCreated
		public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;
		#endregion UndoRecordCreated


		/// <summary>
		/// Subscribers may set Cancel to stop the record from being pushed.
		/// </summary>
		protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if (this.PreUndoRecordCreated != null)
				this.PreUndoRecordCreated(this, e);
		}
		protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if (this.PreRedoRecordCreated != null)
				this.PreRedoRecordCreated(this, e);
		}


		protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (this.UndoRecordCreated != null)
				this.UndoRecordCreated(this, e);
		}
		protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (this.RedoRecordCreated != null)
				this.RedoRecordCreated(this, e);
		}


		protected virtual void OnPerformUndo(EventArgs e)
		{
			if (this.PerformUndo != null)
				this.PerformUndo(this, e);
		}
		protected virtual void OnPerformRedo(EventArgs e)
		{
			if (this.PerformRedo != null)
				this.PerformRedo(this, e);
		}


		#region UndoStack ... operations

		#region CleanStacks
		/// <summary>
		/// Cleans all the steps that a redo action can perform.
		/// </summary>
		public void CleanRedoStack()
		{
			this.m_redoStack.Clear();
		}

		/// <summary>
		/// Cleans all the steps that an undo action can undo.
		/// </summary>
		public void CleanUndoStack()
		{
			this.m_undoStack.Clear();
		}
		#endregion CleanStacks

		#region Redo
		/// <summary>
		/// Executes the current redo operation. Several redo operations
		/// can be executed if Undo was performed several times. Redo and
		/// Undo operations can be alternated.
		/// </summary>
		public void Redo(bool useEvent)
		{
			// With useEvent the stacks are left alone and only PerformRedo is raised, for a
			// subscriber to handle.
			if (useEvent)
			{
				this.OnPerformRedo(EventArgs.Empty);
				return;
			}

			int count = this.m_redoStack.Count;

			// nothing to do
			if (count < 1) return;

			// The record is performed before it is popped, so if Perform throws, it stays on the
			// redo stack.
			IUndoRecord top = this.m_redoStack.Peek();

			// perform redo
			IUndoRecord record = top.Perform(this);

			this.m_undoStack.Push(record);
			this.m_redoStack.Pop();

			// Announced with false, whereas records created by user actions pass true.
			this.OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
		}

		/// <summary>
		/// Executes the current redo operation. Several redo operations
		/// can be executed if Undo was performed several times. Redo and
		/// Undo operations can be alternated.
		/// </summary>
		public void Redo()
		{
			this.Redo(false);
		}
		#endregion Redo

		#region Undo
		/// <summary>
		/// Executes the current undo operation. Several undo operations
		/// can be executed. Undo and Redo operations can be alternated.
		/// </summary>
		public void Undo(bool useEvent)
		{
			if (useEvent)
			{
				this.OnPerformUndo(EventArgs.Empty);
				return;
			}
			int undoCount = this.m_undoStack.Count;

			// nothing to do
			if (undoCount < 1) 
				return;

			// Perform returns the inverse, which goes onto the redo stack before the performed
			// record is popped.
			IUndoRecord top = this.m_undoStack.Peek();

			// perform undo operation
			IUndoRecord record = top.Perform(this);

			// push it into redo stack
			this.m_redoStack.Push(record);
			this.m_undoStack.Pop();

			this.OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
		}

		/// <summary>
		/// Executes the current undo operation. Several undo operations
		/// can be executed. Undo and Redo operations can be alternated.
		/// </summary>
		public void Undo()
		{
			this.Undo(false);
		}
		#endregion Undo
		#endregion UndoStack ... operations

		#endregion IUndoRedo Members

		#region Dispose
		/// <summary>
		/// Only the component container is disposed here. Remaining tiles are disposed by the base
		/// as child controls, and removed tiles were already disposed in OnControlRemoved.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose (disposing);
		}
		#endregion Dispose

		#region Component Designer
		/// <summary>
		/// The bottom-anchored horizontal scroll bar. It is the first child added, which
		/// OnControlAdded relies on.
		/// </summary>
		private HScrollBar m_scrollBar;
		private System.ComponentModel.IContainer components = null;

		private void InitializeComponent()
		{
			this.m_scrollBar = new System.Windows.Forms.HScrollBar();
			this.SuspendLayout();
			// 
			// m_scrollBar
			// 
			this.m_scrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
			this.m_scrollBar.Location = new System.Drawing.Point(1, 132);
			this.m_scrollBar.Name = "m_scrollBar";
			this.m_scrollBar.Size = new System.Drawing.Size(398, 17);
			this.m_scrollBar.TabIndex = 0;
			this.m_scrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ScrollBar_Scroll);
			// 
			// ChapterContainer
			// 
			this.Controls.Add(this.m_scrollBar);
			this.Name = "ChapterContainer";
			this.Padding = new System.Windows.Forms.Padding(6);
			this.Size = new System.Drawing.Size(400, 150);
			this.ResumeLayout(false);
		}
		#endregion Component Designer

		#region Constructor
		/// <summary>
		/// InitializeComponent must run first: it adds the scroll bar, the one child OnControlAdded
		/// accepts without indexes, before any tile is added.
		/// </summary>
		public ChapterContainer ()
			: base()
		{
			this.InitializeComponent();

			this.DoubleBuffered = true;

			this.CreateDefaultChapters();
		}

		protected override Size DefaultSize
		{
			get { return new Size (400, 150); }
		}
		#endregion Constructor

		#region Events
		/// <summary>
		/// A click on the strip outside any tile commits the selected tile's title editor.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);

			if (this.SelectedChapter != -1)
			{
				ChapterControl control = this.GetChapterControlFromPositionIndex(this.SelectedChapter);
				if (control != null)
				{
					control.HideTitleTextBox();
				}
			}
		}


		protected override void OnControlAdded (ControlEventArgs e)
		{
			base.OnControlAdded (e);

			// Only the first HScrollBar is let through; every later child must be a
			// ChapterControl, or an InvalidCastException is thrown.
			if (!this.m_scrollBarCreated && (e.Control is HScrollBar))
			{
				this.m_scrollBarCreated = true;
				return;
			}

			if (!(e.Control is ChapterControl))
				throw new InvalidCastException (Sr.GetString ("ChapterContainer_AddControl_InvalidChapter"));

			// New tiles go to the end: Index and PositionIndex are each one more than the highest
			// present, so the first tile gets 0 and 0. Example: Indexes 0, 2 and 3 at positions 0,
			// 1 and 2 give the new tile Index 4 and position 3.
			int index = 0;
			int positionIndex = 0;
			int maxIndex = -1;
			int maxPosIndex = -1;
			foreach (KeyValuePair<ChapterControl, ChapterControlIndexes> pair in this.ChaptersIndexesDictionary)
			{
				maxIndex = Math.Max (maxIndex, pair.Value.Index);
				maxPosIndex = Math.Max (maxPosIndex, pair.Value.PositionIndex);
			}
			index = maxIndex + 1;
			positionIndex = maxPosIndex + 1;

			// The mouse handlers are attached here, so every tile added through Controls can be
			// selected and dragged.
			e.Control.MouseDown += new MouseEventHandler(this.Chapter_MouseDown);
			e.Control.MouseMove += new MouseEventHandler(this.Chapter_MouseMove);
			e.Control.MouseUp += new MouseEventHandler(this.Chapter_MouseUp);

			this.ChaptersIndexesDictionary.Add (e.Control as ChapterControl, new ChapterControlIndexes (index, positionIndex));
			// Arranges at once unless arrangement is suspended.
			this.ArrangeChapters();
		}
		private bool m_scrollBarCreated;

		/// <summary>
		/// The delete undo record is made before the entry is removed, because it needs the tile's
		/// position and title. Positions are then closed up and the remaining tiles rearranged.
		/// Finally the tile is disposed, which also drops its subscriptions to the application
		/// singletons.
		/// </summary>
		protected override void OnControlRemoved (ControlEventArgs e)
		{
			base.OnControlRemoved (e);

			ChapterControl chapterControl = e.Control as ChapterControl;
			if (chapterControl != null)
			{
				ChapterControlIndexes indexes = this.GetChapterIndexes (chapterControl);
				this.CreateDeleteChapterUndoRecord (indexes.PositionIndex, chapterControl.Text);

				this.ChaptersIndexesDictionary.Remove (chapterControl);
				this.OrderChapters();
				this.ArrangeChapters();
				chapterControl.Dispose();
			}
		}

		protected override void OnSizeChanged (EventArgs e)
		{
			this.ArrangeChapters();

			// bug! first call to ArrangeChapters doesn't set scroll bar maximum
            // second one does
			this.ArrangeChapters();
			base.OnSizeChanged (e);
		}

		/// <summary>
		/// Processes a command key.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			bool processed = false;

			// Only Escape during a drag is handled here: it cancels the drag and puts the tiles
			// back in their stored positions. Every other key, including the listed ones, goes on
			// to the base processing.
			if (msg.Msg == ((int)Win32WindowMessages.WM_KEYDOWN))
			{
				Keys keyCode = keyData;
				switch (keyCode)
				{
					case Keys.Escape:
						if (this.Drag.Dragging)
						{
							this.CancelDrag();
							this.ArrangeChapters();
							processed = true;
						}
						break;
					case Keys.Left:
						break;
					case Keys.F2:
						break;
					case Keys.Up:
						break;
					case Keys.Right:
						break;
				}
			}

			return (processed || base.ProcessCmdKey(ref msg, keyData));
		}
		#endregion Events
	}
}
