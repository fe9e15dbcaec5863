/*
 * Edits a script shown as a vertical stack of text boxes, each paired with an actor-name button,
 * all placed by hand on one panel. layoutPanel stacks the boxes and shifts them by the scroll
 * value and PlayingOffset. Typing, deleting, cutting, pasting, dropping and actor assignment push
 * records onto m_undoStack. Undo and Redo run the top record and push the inverse it returns onto
 * the other list. Actor assignment splits, merges, recolours or moves text through
 * InsertScriptLine and RemoveScriptLine, which each build the record for the other. During
 * rehearsal or recording, editing is locked and arrows mark the line reached by clicking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.IO;

using Evdador.Forms;
using Evdador.Diagnostics;

using Evdador.Podium.Controller;

using TraceLevel = System.Diagnostics.TraceLevel;
using TextBox = System.Windows.Forms.TextBox;
using UserControl = System.Windows.Forms.UserControl;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Edits a script as a list of actor lines and drives the rehearsal and recording display.
	/// </summary>
	internal class ScriptBox : UserControl, IUndoRedo
	{
		/// <summary>
		/// Per-script actor list exposed through Actors; nothing in this class adds to it, but
		/// lines hold ScriptActor references whose Name and Colour feed the buttons and the text
		/// colour.
		/// </summary>
		private ScriptActorCollection m_actors = new ScriptActorCollection();
		/// <summary>
		/// Ordered script lines, where index order is display order; undo records refer to lines by
		/// index into this collection, so any insert or removal shifts the indexes recorded for
		/// later lines.
		/// </summary>
		private ScriptLineCollection m_lines = new ScriptLineCollection();
		/// <summary>
		/// Box treated as the current line: CreateTextBox sets it to each new box, and most
		/// editing, layout and playback code reads it without a null check.
		/// </summary>
		private ScriptLineTextBox m_currentTextBox = null;

		private System.Windows.Forms.Panel panel;
		private Evdador.Podium.Controls.ScriptLinePictureBox actorArrow1;
		private Evdador.Podium.Controls.ScriptLinePictureBox actorArrow2;
		/// <summary>
		/// Visual (wrapped) line index inside the current text box that playback has reached; it is
		/// reset to 0 when playback moves into the next box.
		/// </summary>
		private int m_playingLine = 0;
		/// <summary>
		/// Pixels subtracted from the first box's top in layoutPanel during playback, so the
		/// playing line can be brought to the panel top while the scroll bar is hidden; Stop
		/// returns it to 0.
		/// </summary>
		private int m_playingOffset = 0;
		private System.Windows.Forms.VScrollBar vScrollBar;
		private Evdador.Podium.Controls.ScriptLinePictureBox textArrow2;
		private Evdador.Podium.Controls.ScriptLinePictureBox textArrow1;
		/// <summary>
		/// Gate for layoutPanel; CreateTextBox, CreateActorButton and SizeScriptBox clear it while
		/// they change controls, so size events raised meanwhile do not restack, then set it back
		/// to true.
		/// </summary>
		private bool doLayout = false;

		/// <summary>
		/// True between a panel mouse-down that placed the caret and the next mouse-up;
		/// m_selectionStart is the fixed anchor character index from which mouse moves extend the
		/// selection.
		/// </summary>
		private bool m_selectingText = false;
		private int m_selectionStart = 0;
		/// <summary>
		/// Both lists act as stacks whose top is the last element; Undo moves the inverse of the
		/// top undo record onto m_redoStack, and Redo does the reverse.
		/// </summary>
		private List<IUndoRecord> m_undoStack = new List<IUndoRecord>();
		private List<IUndoRecord> m_redoStack = new List<IUndoRecord>();

		/// <summary>
		/// Arrow picture width, read once in the constructor after InitializeComponent creates
		/// textArrow1 at 17 px, and used as the margin unit between the actor column, the arrows
		/// and the text column.
		/// </summary>
		private readonly short ArrowSize;
		/// <summary>
		/// Fraction of the panel width given to the actor column; at the initial 664 px width,
		/// Convert.ToInt32(664 * 0.2) gives 133, so text boxes start at 133 + 17 = 150.
		/// </summary>
		private const float TextBoxStartPosition = 0.2f;
		/// <summary>
		/// Mouse wheel delta reported for one notch under Windows; textBox_MouseWheel divides by it
		/// to count notches.
		/// </summary>
		private const int WheelDelta = 120;

		/// <summary>
		/// Bounds enforced by ScriptTextResize; a step that would leave this range is refused, and
		/// no undo record is made for it.
		/// </summary>
		public const float SmallestTextSize = 7.0f;
		public const float LargestTextSize = 22.0f;

		/// <summary>
		/// Print state carried between PrintPage calls: the index of the line to print next, and
		/// how many pixels of that line were already printed on the previous page.
		/// </summary>
		private int scriptLineToPrint;
		private int printOffset;
		/// <summary>
		/// Single document reused for every Print call; its BeginPrint and PrintPage handlers are
		/// hooked once in the constructor.
		/// </summary>
		private PrintDocument m_printDocument = new PrintDocument();

		/// <summary>
		/// Recording progress tracker, created only when recording starts on a script and cleared
		/// when a stop event collects its highlight list; pause, resume and actor changes are
		/// forwarded to it when present.
		/// </summary>
		private ScriptProgress m_scriptProgress;
		/// <summary>
		/// Set by the paste handler and consumed by the next caret-tracking layoutPanel, making it
		/// first jump the scroll bar to Maximum - LargeChange; layoutPanel clears it on every
		/// editing-mode pass.
		/// </summary>
		private bool m_LayoutAfterPaste;

		/// <summary>
		/// Caret and selection of the box that was current when Play began, restored by Stop so
		/// editing resumes at the same place.
		/// </summary>
		private ScriptLineTextBox m_originalScriptLineTextBox;
		private int m_originalSelectionStart;
		private int m_originalSelectionLength;

		public ScriptActorCollection Actors
		{
			get { return m_actors; }
		}
		
		public ScriptLineCollection Lines
		{
			get { return m_lines; }
		}
		
		public ScriptLineTextBox CurrentTextBox
		{
			get { return m_currentTextBox; }
			set { m_currentTextBox = value; }
		}

		private int PlayingLine
		{
			get { return m_playingLine; }
			set { m_playingLine = value; }
		}

		private int PlayingOffset
		{
			get { return m_playingOffset; }
			set { m_playingOffset = value; }
		}

		public bool DoLayout
		{
			get { return doLayout; }
			set { doLayout = value; }
		}
		
		public bool SelectingText
		{
			get { return m_selectingText; }
			set { m_selectingText = value; }
		}

		public int ScrollValue
		{
			get { return vScrollBar.Value; }
		}

		/// <summary>
		/// Reapplies the application's normal border colour to the hover and pressed borders of
		/// every actor button; lines without a button are skipped.
		/// </summary>
		public void UpdateBorderColours()
		{
			foreach (ScriptLine line in Lines)
			{
				RoundTextButton actorButton = line.ActorButton;
				if (actorButton != null)
				{
					actorButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
					actorButton.PressedBorderColor = ApplicationColours.Instance.BorderNormal;
				}
			}
		}

		#region Mouse Events

		/// <summary>
		/// During rehearsal or recording, any press on the panel, or on the arrow pictures that
		/// share this handler, advances playback one line and does nothing else.
		/// </summary>
		private void panel_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bool rehearsing = (ApplicationController.Instance.ScriptController.IsRehearsing || ApplicationController.Instance.ScriptController.IsRecording);
		
			if (rehearsing)
			{
				MoveNextPlayingLine();
				return;
			}

			MouseEventArgs mEvent = (MouseEventArgs)e;

			// Right click forwards a WM_CONTEXTMENU message to the current text box so its context
			// menu opens at the pointer; the screen point is packed with Y in the high word and X
			// in the low word, so (300, 200) becomes 200 * 65536 + 300 = 13107500.
			if (mEvent.Button == MouseButtons.Right)
			{
				Point point = this.PointToScreen(mEvent.Location);
				long lparam = point.Y << 16;
				lparam += point.X;
				Win32.SendMessage(m_currentTextBox.Handle, Win32.Message.WM_CONTEXTMENU, IntPtr.Zero, (IntPtr)lparam);
				return;
			}

			// A press right of the text column start and below the current box places the caret on
			// that box's last visual line at the pointer's horizontal position, and starts a drag
			// selection there.
			if (mEvent.X >= CurrentTextBox.Left)
			{
				if (Lines.Count > 0)
				{
					Lines[Lines.Count - 1].TextBox.Focus();
				}

				if (m_currentTextBox != null && mEvent.Y > CurrentTextBox.Bottom)
				{
					// GetCharIndexFromPosition returns the nearest character, never the position
					// after the last one, so a hit on the final character is bumped to the end;
					// for "abc" a hit on index 2 becomes 3.
					if (CurrentTextBox.Text.Length != 0)
					{
						int charIndex = CurrentTextBox.GetFirstCharIndexFromLine(CurrentTextBox.GetLastLine());
						Point point = CurrentTextBox.GetPositionFromCharIndex(charIndex);
						Point mouseLoc = Point.Empty;

						mouseLoc.X = mEvent.X - CurrentTextBox.Left - point.X;
						mouseLoc.Y = point.Y;

						int index = CurrentTextBox.GetCharIndexFromPosition(mouseLoc);

						if (index + 1 == CurrentTextBox.Text.Length)
						{
							index += 1;
						}
						CurrentTextBox.Focus();
						CurrentTextBox.Select(index, 0);
						SelectingText = true;
						m_selectionStart = index;
					}
					else
					{
						CurrentTextBox.Focus();
					}
					return;
				}
			}

			// Otherwise the press goes to the box whose vertical span contains the pointer; X = 3
			// picks the first character of the visual line under the pointer, which becomes the
			// anchor for panel_MouseMove.
			foreach (ScriptLine line in Lines)
			{
				ScriptLineTextBox textBox = line.TextBox;
				if (textBox != null)
				{
					if ((mEvent.Y >= textBox.Top && mEvent.Y <= textBox.Bottom))
					{
						Point point = Point.Empty;
						point.X = 3;
						point.Y = mEvent.Y - textBox.Top;

						int index = textBox.GetCharIndexFromPosition(point);
						textBox.GetLineFromCharIndex(index);

						textBox.Focus();
						
						textBox.SelectionStart = index;
						textBox.SelectionLength = 0;
						
						SelectingText = true;
						m_selectionStart = index;

						break;
					}
				}
			}
		}

		/// <summary>
		/// Extends the panel drag selection inside the current box by clamping the pointer into it:
		/// below the box maps to the last visual line, above maps to the top, and X stays 3 px
		/// inside each edge.
		/// </summary>
		private void panel_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (SelectingText)
			{
				MouseEventArgs mEvent = (MouseEventArgs)e;
				Point point;
				point = Point.Empty;
				point.X = mEvent.X - CurrentTextBox.Left;
				point.Y = mEvent.Y - CurrentTextBox.Top;

				CurrentTextBox.TickTimer.Start();
				if (point.Y > CurrentTextBox.Height)
				{
					int charIndex = CurrentTextBox.GetFirstCharIndexFromLine(CurrentTextBox.GetLastLine());
					Point p = CurrentTextBox.GetPositionFromCharIndex(charIndex);
					point.Y = p.Y;
				} 
				else if (point.Y < 0)
				{
					point.Y = 0;
				}

				if (point.X < 0)
				{
					point.X = 3;
				}
				else if (point.X >= CurrentTextBox.Width)
				{
					point.X = CurrentTextBox.Width - 3;
				}

				int index = CurrentTextBox.GetCharIndexFromPosition(point);
				
				// Same end-of-text bump as in panel_MouseDown, so dragging past the last character
				// can include it.
				if (index + 1 == CurrentTextBox.Text.Length)
				{
					index += 1;
				}
				
				// The anchor stays fixed and the selection grows in either direction; with anchor
				// 10, the pointer at index 4 selects start 4, length 6, and at index 15 selects
				// start 10, length 5.
				if (index < m_selectionStart)
				{
					int length = m_selectionStart - index;
					CurrentTextBox.SelectionStart = index;
					CurrentTextBox.SelectionLength = length;
				}
				else
				{
					CurrentTextBox.SelectionStart = m_selectionStart;
					CurrentTextBox.SelectionLength = index - m_selectionStart;
				}
			}
		}

		/// <summary>
		/// Ends any panel drag selection; it dereferences CurrentTextBox, so a current box must
		/// exist before the panel receives mouse input.
		/// </summary>
		private void panel_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			SelectingText = false;
			CurrentTextBox.TickTimer.Stop();
		}

		#endregion

		#region Constructor

		/// <summary>
		/// ArrowSize can only be read after InitializeComponent has created textArrow1. The control
		/// then subscribes to the shared script controller, so rehearsal, recording, pause, resume
		/// and stop drive Play, Stop and the progress tracker.
		/// </summary>
		public ScriptBox()
		{
			InitializeComponent();
			ArrowSize = (short)(textArrow1.Width);

			DoLayout = true;

			
			ApplicationController.Instance.ScriptController.RehearsingScript += new EventHandler(this.ScriptController_RehearsalStart);
			ApplicationController.Instance.ScriptController.RecordingScript += new EventHandler(this.ScriptController_RecordingStart);
			ApplicationController.Instance.ScriptController.StoppingScript += new EventHandler(this.ScriptController_StopPlaying);
			ApplicationController.Instance.ScriptController.RecordingScriptPaused += new EventHandler(this.ScriptController_RecordingPaused);
			ApplicationController.Instance.ScriptController.RecordingScriptResumed += new EventHandler(this.ScriptController_RecordingResumed);
			m_printDocument.BeginPrint += new PrintEventHandler(this.printDoc_BeginPrint);
			m_printDocument.PrintPage += new PrintPageEventHandler(this.printDoc_PrintPage);
			ApplicationFonts.Instance.FontChanged += new EventHandler(this.ApplicationFonts_FontChanged);
		}

		/// <summary>
		/// Takes family and style from the new application font but keeps the current box's point
		/// size, so a size set with ChangedTextSize survives; with a 9 pt application font and a 14
		/// pt current box, every line gets the new family at 14 pt. SizeScriptBox then refits
		/// heights and widths.
		/// </summary>
		private void ApplicationFonts_FontChanged(object sender, EventArgs e)
		{
			this.Font = ApplicationFonts.Instance.Font;

			float fontSize = this.Font.Size;
			if (CurrentTextBox != null)
			{
				fontSize = CurrentTextBox.Font.Size;
			}

			Font textBoxFont = new Font(this.Font.Name, fontSize, this.Font.Style);

			foreach (ScriptLine line in Lines)
			{
				line.ActorButton.Font = textBoxFont;
				line.ActorButton.HoverFont = textBoxFont;
				line.ActorButton.PressedFont = textBoxFont;
				line.TextBox.Font = textBoxFont;
			}
			SizeScriptBox();
		}

		#endregion
		#region Drag & Drop

		/// <summary>
		/// Kind of payload accepted in OnDragEnter; Invalid means the drag is ignored until it
		/// leaves.
		/// </summary>
		private enum DragObjectType
		{
			Invalid = -1, 
			File, 
			Text
		}

		private DragObjectType m_dragType = DragObjectType.Invalid;
		private string m_drag = "";
		private ScriptLineTextBox m_dragTextBox;

		/// <summary>
		/// Accepts a drag only when copying is allowed and the current box is editable, since boxes
		/// are read-only during playback. The payload is kept in m_drag for OnDragDrop; otherwise
		/// the effect stays None and the cursor shows a refusal.
		/// </summary>
		protected override void OnDragEnter(System.Windows.Forms.DragEventArgs e)
		{
			base.OnDragEnter(e);

			e.Effect = DragDropEffects.None;

			m_dragType = DragObjectType.Invalid;
			m_drag = "";

			if ((e.AllowedEffect & DragDropEffects.Copy) == DragDropEffects.Copy)
			{
				if (e.Data.GetDataPresent(DataFormats.FileDrop))
				{
					string[] filePaths = e.Data.GetData(DataFormats.FileDrop) as string[];
					
					// take first single file - only allow 1 item to be dragged
					if (filePaths != null)
					{
						// Only the first dropped path is used; a path naming an existing directory
						// is rejected.
						string filePath = filePaths[0];
						if (!string.IsNullOrEmpty(filePath) && !System.IO.Directory.Exists(filePath))
						{
							ScriptLineTextBox current = CurrentTextBox;
							if (!current.ReadOnly)
							{
								m_drag = filePath;
								m_dragType = DragObjectType.File;
								e.Effect = DragDropEffects.Copy;
							}
						}
					}
				}
				else if (e.Data.GetDataPresent(DataFormats.Text))
				{ // Text must come second because some objects will support both file drag and text drag
					ScriptLineTextBox current = CurrentTextBox;
					if (!current.ReadOnly)
					{
						m_drag = e.Data.GetData(DataFormats.Text) as string;
						m_dragType = DragObjectType.Text;
						e.Effect = DragDropEffects.Copy;
					}
				}
			}
		}
		
		/// <summary>
		/// Each time the drag moves, sets the caret of the box under the cursor to the nearest
		/// character and remembers that box in m_dragTextBox as the drop target.
		/// </summary>
		protected override void OnDragOver(System.Windows.Forms.DragEventArgs e)
		{
			base.OnDragOver(e);

			if (!string.IsNullOrEmpty(m_drag) && m_dragType != DragObjectType.Invalid)
			{
				// find which ScriptLineTextBox this cursor coords are over
				// if none then default to closest above or below cursor
				// if above or below then, set caret to end of script for above, and start of script for below

				ScriptLineTextBox textbox = null;
				Point point = default(Point);

				Point screenCoords = Cursor.Position;
				int charIndex = -1;
				foreach (ScriptLine line in this.Lines)
				{
					point = line.TextBox.PointToClient(screenCoords);
					if (line.TextBox.ClientRectangle.Contains(point))
					{
						textbox = line.TextBox;
						charIndex = textbox.GetCharIndexFromPosition(point);
						break;
					}
				}
				if (textbox == null && charIndex == -1)
				{
					// we didn't find a textbox that contains the cursor's coords.
					// therefore we want to find the closest one (Don't worry about left or right drags)
					ScriptLineTextBox closestTextBox = null;
					// The nearest box is the one whose vertical centre is closest to the cursor;
					// with centres at screen Y 100 and 180 and the cursor at 150, the distances
					// are 50 and 30, so the second box wins.
					int closest = int.MaxValue;
					int current = 0;
					Rectangle rect = Rectangle.Empty;
					foreach (ScriptLine line in this.Lines)
					{
						rect = line.TextBox.RectangleToScreen(line.TextBox.ClientRectangle);
						current = (int)Math.Abs(rect.Top + (rect.Height / 2.0f) - screenCoords.Y);
						if (current < closest)
						{
							closestTextBox = line.TextBox;
							closest = current;
						}
					}
					textbox = closestTextBox;
					point = textbox.PointToClient(screenCoords);
					// The cursor point is clamped into the chosen box's client area so
					// GetCharIndexFromPosition lands on its first or last visible line.
					if (point.X < textbox.ClientRectangle.Left)
					{
						point.X = textbox.ClientRectangle.Left;
					}
					else if (point.X > textbox.ClientRectangle.Right - 1)
					{
						point.X = textbox.ClientRectangle.Right - 1;
					}

					if (point.Y < textbox.ClientRectangle.Top)
					{
						point.Y = textbox.ClientRectangle.Top;
					}
					else if (point.Y > textbox.ClientRectangle.Bottom - 1)
					{
						point.Y = textbox.ClientRectangle.Bottom - 1;
					}
					charIndex = textbox.GetCharIndexFromPosition(point);
				}

				if (textbox != null && charIndex != -1)
				{
					if (!textbox.Focused)
					{
						textbox.Focus();
					}
					textbox.SelectionLength = 0;
					textbox.SelectionStart = charIndex;
					m_dragTextBox = textbox;
				}
			}
		}

		/// <summary>
		/// Inserts the stored payload into the box picked by the last OnDragOver, at its caret; a
		/// file payload is read as text first.
		/// </summary>
		protected override void OnDragDrop(System.Windows.Forms.DragEventArgs e)
		{
			base.OnDragDrop(e);
			
			if (!string.IsNullOrEmpty(m_drag))
			{
				switch (m_dragType)
				{
					case (DragObjectType.File):
						string text = GetTextFromFile(m_drag);
						InsertDragText(m_dragTextBox, text);
						break;

					case (DragObjectType.Text):
						InsertDragText(m_dragTextBox, m_drag);
						break;
				}
			}
		}

		/// <summary>
		/// Reads the whole file with File.ReadAllText and its encoding detection; a null path
		/// throws before any file access. For content a, b, NUL, c, d the result is "ab".
		/// </summary>
		private string GetTextFromFile(string filepath)
		{
			if (filepath == null)
			{
				throw new ArgumentNullException("filepath");
			}
			string result = File.ReadAllText(filepath);
			
			// the file may contain a null terminator; drop it and anything after it
			int nullterm = result.IndexOf('\0');
			if (nullterm != -1)
			{
				result = result.Substring(0, nullterm);
			}
			
			return result;
		}

		/// <summary>
		/// Inserts text at the caret, selects it, and pushes an AddTextUndoRecord whose Perform
		/// removes text.Length characters at that start. Empty text is a no-op, and a
		/// PreUndoRecordCreated handler that sets Cancel stops both the edit and the record.
		/// </summary>
		private void InsertDragText(ScriptLineTextBox textBox, string text)
		{
			if (textBox == null)
			{
				throw new ArgumentNullException("textBox");
			}
			
			if (text == null)
			{
				throw new ArgumentNullException("text");
			}
			
			if (text == string.Empty)
			{
				return;
			}

			PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs(true);
			OnPreUndoRecordCreated(e);

			if (!e.Cancel)
			{
				int charIndex = textBox.SelectionStart;

				textBox.Text = textBox.Text.Insert(charIndex, text);
				textBox.SelectionStart = charIndex;
				textBox.SelectionLength = text.Length;

				AddTextUndoRecord add = new AddTextUndoRecord();

				add.NewText = text;
				add.SelectionStart = textBox.SelectionStart;
				add.NewSelectionStart = textBox.SelectionStart;
				add.NewSelectionLength = add.NewText.Length;
				// The record stores the line index, and Perform looks the box up again by that
				// index, so the index must still name this line when the record runs.
				add.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));

				m_undoStack.Add(add);

				OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
			}
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);

			m_dragType = DragObjectType.Invalid;
			m_drag = "";
		}
		
		#endregion

		#region Editing Controls
		
		/// <summary>
		/// Assigns an actor to the current box's selection. It picks one ScriptLineInsertType from
		/// where the selection lies and whether a neighbour already has the target actor. Cases
		/// that merge into a neighbour run RemoveScriptLine; all others run InsertScriptLine. The
		/// inverse record returned is pushed for undo, and the panel is restacked.
		/// </summary>
		public void AddTextToActor(ScriptActor actor)
		{
			ScriptLine line = Lines.ScriptLineOf(m_currentTextBox);

			if (actor == null)
			{
				throw new ArgumentNullException("actor");
			}
			if (line == null)
			{
				throw new NullReferenceException("Script line not found");
			}

			int index = Lines.IndexOf(line);
			int selStart = line.TextBox.SelectionStart;
			int selLength = line.TextBox.SelectionLength;
			int selEnd = selStart + selLength;
			int textLen = line.TextBox.Text.Length;

			// Assigning the actor the line already has targets no actor, so the line is cleared
			// and the neighbour comparisons below match neighbours that have none.
			ScriptActor newActor = (line.Actor != actor) ? actor : null;
			ScriptLineInsertType insert = ScriptLineInsertType.none;

			bool noReturns = true;

			ScriptLine prevLine = (index - 1 >= 0) ? Lines[index - 1] : null;
			ScriptLine nextLine = (index + 1 < Lines.Count) ? Lines[index + 1] : null;

			// The selection starts at the line start and the line above already has the target
			// actor, so the selected part joins it. If the selection also reaches the end and the
			// line below matches too, all three merge through the split merge; a partial selection
			// moves up with pasteafter; a full line merges upward with after.
			if (prevLine != null && prevLine.Actor == newActor && selStart == 0)
			{ // we are at the beginning of the line and the previous line has the desired Actor
				if (nextLine != null && nextLine.Actor == newActor && selEnd == textLen)
				{ // next line exists, which also has the desired actor
					insert = ScriptLineInsertType.split;
					noReturns = false;
					Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.split + " 1) -- ", TraceLevel.Info);
				} 
				else if (selEnd != textLen)
				{ // only a subset of lines need to be changed
					insert = ScriptLineInsertType.pasteafter;
					Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.pasteafter + ") -- ", TraceLevel.Info);
				}
				else
				{ // we are at the end of the line
					insert = ScriptLineInsertType.after;
					noReturns = false;
					Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.after + " 1) -- ", TraceLevel.Info);
				}
			}
			else if (nextLine != null && nextLine.Actor == newActor && selEnd == textLen)
			{ // we are at the end of the line and the next line has the desired Actor
				// Mirror case for a selection that reaches the line end while the line below has
				// the target actor: a full line merges downward (before), and a tail alone moves
				// down with pastebefore.
				if (selStart == 0)
				{ // we are at the beginning of the line
					insert = ScriptLineInsertType.before;
					noReturns = false;
					Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.before + " 1) -- ", TraceLevel.Info);
				} 
				else
				{ // only a part of the line needs to be moved.
					insert = ScriptLineInsertType.pastebefore;
					Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.pastebefore + ") -- ", TraceLevel.Info);
				}
			}
			else if (selLength == textLen && line.Actor == actor && textLen == 0 && Lines.Count > 1)
			{ // we have no text and the actor is the same
				// An empty line reassigned to its own actor goes away: if the lines around it
				// share an actor they are joined through the split merge, otherwise the line is
				// removed with delete.
				if (prevLine != null && nextLine != null && prevLine.Actor == nextLine.Actor)
				{ // the preceding and following lines have the same actor as this one, merge them
					insert = ScriptLineInsertType.split;
					noReturns = false;
					Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.split + " 2) -- ", TraceLevel.Info);
				} 
				else
				{ // if the last one, delete it if it is the only script line, change the colour
					insert = ScriptLineInsertType.delete;
					Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.delete + ") -- ", TraceLevel.Info);
				}
			}
			else if (selLength == textLen)
			{ // selection length is even with line text length
				// The remaining cases create lines: a whole selection recolours the line in place
				// (all), a leading part becomes a new line above (before), a trailing part a new
				// line below (after), and a middle part a new line between two halves of the
				// original (split).
				insert = ScriptLineInsertType.all;
				Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.all + ") -- ", TraceLevel.Info);
			}
			else if (selStart == 0 && selEnd < textLen)
			{ // we are at the beginning of the text and the selection end is not at the end of the text box
				insert = ScriptLineInsertType.before;
				Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.before + " 2) -- ", TraceLevel.Info);
			}
			else if (selStart != 0 && selEnd == textLen)
			{ // we are at the end of the text
				insert = ScriptLineInsertType.after;
				Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.after + " 2) -- ", TraceLevel.Info);
			}
			else if (selStart != 0 && selEnd != textLen)
			{ // we are in the middle of the text
				insert = ScriptLineInsertType.split;
				Trace.WriteLine(" -- Add Text To Actor (" + ScriptLineInsertType.split + " 3) -- ", TraceLevel.Info);
			}

			// The insert path asks InsertScriptLine to strip CR LF pairs at the new boundaries and
			// to count them in the inverse record, so undo can restore them.
			if (noReturns)
			{
				InsertScriptLineUndoRecord insertRecord = new InsertScriptLineUndoRecord();

				insertRecord.Actor = newActor;
				insertRecord.Index = index;
				insertRecord.InsertType = insert;
				insertRecord.SelectionStart = selStart;
				insertRecord.SelectionLength = selLength;
				insertRecord.RemoveReturnsBefore = true;
				insertRecord.RemoveReturnsAfter = true;

				RemoveScriptLineUndoRecord record = InsertScriptLine(insertRecord);

				if (record != null)
				{
					m_undoStack.Add(record);
					OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
				}
			}
			else
			{
				// Merge path: LineIndexDeleted = -1 tells RemoveScriptLine that no line had been
				// deleted, which makes it add separating line breaks between the joined texts.
				RemoveScriptLineUndoRecord removeRecord = new RemoveScriptLineUndoRecord();

				removeRecord.Actor = newActor;
				removeRecord.Index = index;
				removeRecord.InsertType = insert;
				removeRecord.LineIndexDeleted = -1;

				InsertScriptLineUndoRecord record = RemoveScriptLine(removeRecord);

				if (record != null)
				{
					m_undoStack.Add(record);
					OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
				}
			}
			// Restacks and scrolls to the caret, because the line count and box heights may have
			// changed.
			layoutPanel(true, false);
		}

		/// <summary>
		/// Detaches a line's button and box from the panel and clears its references; the line
		/// itself stays in Lines.
		/// </summary>
		public void RemoveScriptLineControls(ScriptLine line)
		{
			if (line != null)
			{
				panel.Controls.Remove(line.ActorButton);
				panel.Controls.Remove(line.TextBox);

				line.ActorButton = null;
				line.Actor = null;
				line.TextBox = null;
			}
		}

		public bool IsScript()
		{
			return (m_lines != null && m_lines.IsScript());
		}

		/// <summary>
		/// Builds a box in the text column sized to two font lines, hooks the edit, scroll and
		/// wheel handlers, adds it to the panel and makes it current. Callers add the Enter handler
		/// and insert the line into Lines. At 664 px the width is 664 - 133 - 34 = 497.
		/// </summary>
		public ScriptLineTextBox CreateTextBox(ScriptActor actor, float fontSize)
		{
			DoLayout = false;
			// Create Text Box
			ScriptLineTextBox newTextBox = new ScriptLineTextBox(fontSize);
			newTextBox.Location = new Point(Convert.ToInt32(panel.Width * TextBoxStartPosition) + ArrowSize, 0);

			newTextBox.Size = new Size(panel.Width - Convert.ToInt32(panel.Width * TextBoxStartPosition) - (2 * ArrowSize), Convert.ToInt32(newTextBox.FontHeightPrecise * 2));
			
			newTextBox.BorderStyle = BorderStyle;

			newTextBox.ForeColor = actor != null ? actor.Colour : SystemColors.WindowText;

			newTextBox.SizeChanged += new EventHandler(textBox_SizeChanged);
			newTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(textBox_KeyDown);
			newTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textBox_KeyPress);
			newTextBox.TextCut += new EventHandler(textBox_TextCut);
			newTextBox.TextPasted += new EventHandler(textBox_TextPasted);
			newTextBox.MouseWheel += new System.Windows.Forms.MouseEventHandler(textBox_MouseWheel);
			newTextBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
			newTextBox.TextBoxScroll += new TextBoxScrollEventHandler(textBox_TextBoxScroll);

			this.panel.Controls.Add(newTextBox);
			m_currentTextBox = newTextBox;
			DoLayout = true;
			
			return newTextBox;
		}

		/// <summary>
		/// Builds a name button in the actor column, 133 - 34 = 99 px wide on a 664 px panel. Its
		/// height is taken from m_currentTextBox, so it reads whichever box was created or made
		/// current last.
		/// </summary>
		public RoundTextButton CreateActorButton(ScriptActor actor, float fontSize)
		{
			DoLayout = false;
			// Create Actor Button
			RoundTextButton newActorButton = new RoundTextButton();
	
			newActorButton.Text = (actor != null) ? actor.Name : "";
			newActorButton.AutoSize = false;
			newActorButton.StringTrimming = StringTrimming.EllipsisCharacter;
			newActorButton.BorderStyle = BorderStyle.FixedSingle;
			
			short width = (short)(Convert.ToInt32(panel.Width * TextBoxStartPosition) - (2 * ArrowSize));

			newActorButton.Size = new Size(width, m_currentTextBox.FontHeightInprecise);
			newActorButton.Location = new Point(ArrowSize, 0);
			newActorButton.Margin = new Padding(0);
			newActorButton.Cursor = Cursors.Default;
			newActorButton.Name = "actorButton";
			newActorButton.TabIndex = 0;
			newActorButton.Shadow = false;
			newActorButton.ForeColor = actor != null ? actor.Colour : SystemColors.WindowText;
			newActorButton.BackColor = SystemColors.Window;
			newActorButton.BorderColor = SystemColors.Window;

			Font textBoxFont = new Font(this.Font.FontFamily, fontSize);
			
			newActorButton.Font = textBoxFont;
			newActorButton.HoverFont = textBoxFont;
			newActorButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
			newActorButton.PressedFont = textBoxFont;
			newActorButton.PressedBorderColor = ApplicationColours.Instance.BorderNormal;
			newActorButton.Click += new EventHandler(actorNameButton_Click);

			this.panel.Controls.Add(newActorButton);
			DoLayout = true;
			return newActorButton;
		}

		/// <summary>
		/// Restacks every box top to bottom, with each actor button aligned to its box, starting at
		/// the panel top minus the scroll value and PlayingOffset. In editing mode it first sizes
		/// the scroll bar to the total box height and adjusts its value to keep the caret or
		/// selection end visible, or resets it to the top when asked.
		/// </summary>
		public void layoutPanel(bool scrollToCaret, bool resetToTop)
		{
			if (DoLayout)
			{
				this.SuspendLayout();
				ScriptLineCollectionEnumerator enumerator = Lines.GetEnumerator();
				int height = 0;
				int tmpHeight = 0;
				if (m_currentTextBox != null && !ApplicationController.Instance.ScriptController.IsRehearsing && !ApplicationController.Instance.ScriptController.IsRecording)
				{
					bool foundCurrent = false;

					int selStart = m_currentTextBox.SelectionStart;
					int currentLine = m_currentTextBox.GetLineFromCharIndex(selStart);

					while (enumerator.MoveNext())
					{
						if (!foundCurrent && enumerator.Current.TextBox != m_currentTextBox)
						{
							tmpHeight += enumerator.Current.TextBox.Height;
						}
						else
						{
							foundCurrent = true;
						}

						height += enumerator.Current.TextBox.Height;
					}
					enumerator.Reset();

					tmpHeight += (currentLine * m_currentTextBox.FontHeightInprecise);

					// With 1000 px of boxes, a 424 px panel and 20 px lines, maxHeight is 576,
					// LargeChange is (1000 / 20) * 4 = 200 and Maximum is 776, so the reachable
					// values end near 576, the last full view.
					if (height > panel.Height)
					{
						int maxHeight = height - panel.Height;
						int largeChange = (height / m_currentTextBox.FontHeightInprecise) * 4;
						vScrollBar.Visible = true;
						// Maximum is raised first because Windows Forms reports LargeChange no
						// larger than Maximum - Minimum + 1, and LargeChange is read back just
						// below.
						if (vScrollBar.Maximum < largeChange)
							vScrollBar.Maximum = largeChange;
						vScrollBar.LargeChange = largeChange;
						vScrollBar.Maximum = maxHeight + vScrollBar.LargeChange;

						if (!scrollToCaret)
						{
							if (resetToTop)
							{
								vScrollBar.Value = vScrollBar.Minimum;
							}
						}
						else
						{
							// The caret moved since the box last recorded it. If it is above the
							// view, scroll straight to its line; if it is within two lines of the
							// lower edge, step down one line, from the bottom of the range after a
							// paste.
							if (m_currentTextBox.OldSelectionStart != selStart)
							{
								if (tmpHeight + m_currentTextBox.FontHeightInprecise <= vScrollBar.Value)
								{
									if (tmpHeight - m_currentTextBox.FontHeightInprecise >= vScrollBar.Minimum)
									{
										vScrollBar.Value = tmpHeight;
									}
									else
									{
										vScrollBar.Value = vScrollBar.Minimum;
									}
								}
								else if (tmpHeight + (m_currentTextBox.FontHeightInprecise * 2) - vScrollBar.Value > panel.Height)
								{
									if (m_LayoutAfterPaste)
									{
										vScrollBar.Value = vScrollBar.Maximum - vScrollBar.LargeChange;
										m_LayoutAfterPaste = false;
									}

									if (vScrollBar.Value + m_currentTextBox.FontHeightInprecise <= vScrollBar.Maximum)
									{
										vScrollBar.Value = vScrollBar.Value + m_currentTextBox.FontHeightInprecise;
									}
									else
									{
										vScrollBar.Value = vScrollBar.Maximum - vScrollBar.LargeChange;
									}
								}
							}
							else
							{
								// The caret start is unchanged but the selection length changed,
								// as when extending a selection; the selection end line is tracked
								// instead, stepping one line down or two lines up to keep it in
								// view.
								if (m_currentTextBox.OldSelectionLength != m_currentTextBox.SelectionLength)
								{
									int selectionEndLine = m_currentTextBox.GetLineFromCharIndex(selStart + m_currentTextBox.SelectionLength);
									tmpHeight += ((selectionEndLine - currentLine) * m_currentTextBox.FontHeightInprecise);

									tmpHeight += (m_currentTextBox.FontHeightInprecise * 2);
									if ((tmpHeight - vScrollBar.Value) > panel.Height)
									{
										if (tmpHeight <= vScrollBar.Maximum)
										{
											vScrollBar.Value += m_currentTextBox.FontHeightInprecise;
										}
										else
										{
											vScrollBar.Value = vScrollBar.Maximum - vScrollBar.LargeChange;
										}
									}
									else if ((tmpHeight - vScrollBar.Value - m_currentTextBox.FontHeightInprecise) < 0)
									{
										if ((vScrollBar.Value - (m_currentTextBox.FontHeightInprecise * 2)) < vScrollBar.Minimum)
										{
											vScrollBar.Value = vScrollBar.Minimum;
										}
										else
										{
											vScrollBar.Value -= (m_currentTextBox.FontHeightInprecise * 2);
										}
									}
								}
							}
						}
					}
					else
					{
						vScrollBar.Visible = false;
					}
					// The paste flag applies only to the first editing layout after a paste.
					m_LayoutAfterPaste = false;
				} 

				ScriptLineTextBox lastTextBox = null;

				// During playback the scroll bar is hidden, so only PlayingOffset shifts the
				// stack.
				int scrollValue = vScrollBar.Visible ? vScrollBar.Value : 0;

				// When the editing block ran it reset the enumerator, so this loop always walks
				// all lines from the first.
				while (enumerator.MoveNext())
				{
					ScriptLineTextBox textBox = enumerator.Current.TextBox;
					if (lastTextBox == null)
					{
						textBox.Top = panel.Top - scrollValue - PlayingOffset;
					}
					else
					{
						textBox.Top = lastTextBox.Bottom;
					}

					if (enumerator.Current.ActorButton != null)
					{
						enumerator.Current.ActorButton.Top = textBox.Top;
					}
					lastTextBox = textBox;
				}
				this.ResumeLayout(false);
			}
		}

		/// <summary>
		/// Scrolls so the given box starts at the panel top, clamped between Minimum and Maximum -
		/// LargeChange, then restacks. It does nothing during playback or when everything fits, and
		/// it does not apply PlayingOffset.
		/// </summary>
		public void ScrollToTextBox(ScriptLineTextBox textBox)
		{
			if (vScrollBar.Visible)
			{
				if (!ApplicationController.Instance.ScriptController.IsRecording && !ApplicationController.Instance.ScriptController.IsRehearsing)
				{
					this.SuspendLayout();

					ScriptLineCollectionEnumerator enumerator = Lines.GetEnumerator();

					int tmpHeight = 0;

					while (enumerator.MoveNext())
					{
						if (textBox == enumerator.Current.TextBox)
						{
							break;
						}

						tmpHeight += enumerator.Current.TextBox.Height;
					}

					if (tmpHeight < vScrollBar.Minimum)
					{
						vScrollBar.Value = vScrollBar.Minimum;
					}
					else if (tmpHeight + vScrollBar.LargeChange > vScrollBar.Maximum)
					{
						vScrollBar.Value = vScrollBar.Maximum - vScrollBar.LargeChange;
					}
					else
					{
						vScrollBar.Value = tmpHeight;
					}

					ScriptLineTextBox lastTextBox = null;
					ScriptLineTextBox currentTextBox = null;
					
					int scrollValue = vScrollBar.Visible ? vScrollBar.Value : 0;

					enumerator.Reset();
					while (enumerator.MoveNext())
					{
						currentTextBox = enumerator.Current.TextBox;
						if (lastTextBox == null)
						{
							currentTextBox.Top = panel.Top - scrollValue;
						}
						else
						{
							currentTextBox.Top = lastTextBox.Bottom;
						}

						if (enumerator.Current.ActorButton != null)
						{
							enumerator.Current.ActorButton.Top = currentTextBox.Top;
						}
						lastTextBox = currentTextBox;
					}
					this.ResumeLayout();
				}
			}
		}

		/// <summary>
		/// Every size change refits all lines; SuspendLayout batches the many bound changes.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			this.SuspendLayout();
			SizeScriptBox();
			this.ResumeLayout();
		}

		/// <summary>
		/// Refits every line to the panel width: boxes move to the text column and take the height
		/// GetSize reports for their text, and buttons take the column width and one line of
		/// height. During playback it keeps the playing line and arrows aligned if rewrapping moved
		/// the caret; otherwise it ends with a caret-tracking layout.
		/// </summary>
		private void SizeScriptBox()
		{
			int textBoxLeft = Convert.ToInt32(panel.Width * TextBoxStartPosition) + ArrowSize;
			int textBoxWidth = panel.Width - textBoxLeft - ArrowSize;
			// Same width CreateActorButton gives: at 664 px, 150 - 51 = 99.
			int actorButtonWidth = textBoxLeft - (3 * ArrowSize);
			bool foundCurrent = false;
			int heightAbove = 0;
			int oldLine = (CurrentTextBox != null) ? CurrentTextBox.GetLineFromCharIndex(CurrentTextBox.SelectionStart) : 0;

			DoLayout = false;
			foreach (ScriptLine line in Lines)
			{
				ScriptLineTextBox textBox = line.TextBox;
				RoundTextButton actorButton = line.ActorButton;

				if (textBox != null)
				{
					if (textBox.Left != textBoxLeft)
					{
						textBox.Left = textBoxLeft;
					}
					if (textBox.Width != textBoxWidth)
					{
						textBox.Width = textBoxWidth;
					}

					Size size = textBox.GetSize();
					if (size.Height != textBox.Height)
					{
						textBox.Size = new Size(textBox.Width, size.Height);
					}

					if (!foundCurrent)
					{
						if (!textBox.Equals(CurrentTextBox))
						{
							heightAbove += textBox.Height;
						}
						else
						{
							foundCurrent = true;
						}
					}
				}

				if (actorButton != null)
				{
					if (actorButtonWidth != actorButton.Width || actorButton.Height != textBox.FontHeightInprecise)
					{
						actorButton.Size = new Size(actorButtonWidth, textBox.FontHeightInprecise);
					}
				}
			}
			DoLayout = true;

			// If rewrapping moved the caret to another visual line, that line becomes PlayingLine
			// and PlayingOffset is set to its distance from the script top (heights above the box
			// plus its Y in the box), so layoutPanel puts it at the panel top.
			if (ApplicationController.Instance.ScriptController.IsRehearsing || ApplicationController.Instance.ScriptController.IsRecording)
			{
				int newLine = (CurrentTextBox != null) ? CurrentTextBox.GetLineFromCharIndex(CurrentTextBox.SelectionStart) : 0;
				if (oldLine != newLine)
				{
					PlayingLine = newLine;
					int charIndex = CurrentTextBox.GetFirstCharIndexFromLine(newLine);
					Point linePosition = CurrentTextBox.GetPositionFromCharIndex(charIndex);
					PlayingOffset = heightAbove + linePosition.Y;
				}

				// Centres a 17 px arrow on one text line; with 20 px lines the offset is (20 - 17)
				// / 2 = 1 in integer division.
				int arrowYPos = ((CurrentTextBox.FontHeightInprecise - ArrowSize) / 2);
				Point caretPosition = CurrentTextBox.GetPositionFromCharIndex(CurrentTextBox.SelectionStart);

				if (oldLine != newLine)
				{
					layoutPanel(true, false);
					RoundTextButton currentActorButton = Lines.ScriptLineOf(CurrentTextBox).ActorButton;
					if (currentActorButton != null)
					{
						currentActorButton.Location = new Point(currentActorButton.Left, arrowYPos);
					}
				}

				// SplitScript re-chooses the marked line for the new layout before the arrows are
				// moved beside the caret.
				SplitScript();

				actorArrow1.Location = new Point(0, CurrentTextBox.Top + arrowYPos);
				actorArrow2.Location = new Point(CurrentTextBox.Left - (ArrowSize * 2), CurrentTextBox.Top + arrowYPos);
				textArrow1.Location = new Point(CurrentTextBox.Left - ArrowSize, CurrentTextBox.Top + arrowYPos + caretPosition.Y);
				textArrow2.Location = new Point(CurrentTextBox.Right, CurrentTextBox.Top + arrowYPos + caretPosition.Y);
				return;
			}

			layoutPanel(true, false);
		}

		/// <summary>
		/// Steps the text size and records the opposite step, but only when the step stayed within
		/// bounds and no handler cancels. Shrinking from 12 to 11 pushes a record with SizeSmaller
		/// false, whose Perform grows the text back to 12.
		/// </summary>
		public void ChangedTextSize(bool sizedSmaller)
		{
			if (ScriptTextResize(sizedSmaller))
			{
				PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
				this.OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
				if (!preUndoRedoRecordCreatedEventArgs.Cancel)
				{
					ResizeScriptText resizeScript = new ResizeScriptText();
					resizeScript.SizeSmaller = !sizedSmaller;

					m_undoStack.Add(resizeScript);

					this.OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
				}
			}
		}

		/// <summary>
		/// Refreshes the button text of every line whose actor equals the renamed one; lines with
		/// no actor are skipped.
		/// </summary>
		public void UpdateActorName(ScriptActor actor)
		{
			ScriptLineCollectionEnumerator enumerator = Lines.GetEnumerator();

			while (enumerator.MoveNext())
			{
				ScriptLine scriptLine = enumerator.Current;
				if (scriptLine.Actor != null && scriptLine.Actor.Equals(actor))
				{
					scriptLine.ActorButton.Text = actor.Name;
				}
			}
		}

		#endregion

		#region Rehearsing

		/// <summary>
		/// Enters playback: hides the scroll bar and restacks from the top, saves the current caret
		/// for Stop, and focuses the first non-empty line with a hidden caret. It marks a line via
		/// SplitScript, skips leading blank visual lines, shows the four arrows and locks every
		/// line against editing. An empty script throws.
		/// </summary>
		public void Play()
		{
			if(Lines.Count == 0)
			{
				throw new Exception("No Script Lines exist to play");
			}

			ScriptLineTextBox startBox = Lines[0].TextBox;
			PlayingLine = 0;

			vScrollBar.Visible = false;
			layoutPanel(false, true);

			m_originalScriptLineTextBox = CurrentTextBox;
			m_originalSelectionStart = m_originalScriptLineTextBox.SelectionStart;
			m_originalSelectionLength = m_originalScriptLineTextBox.SelectionLength;

			foreach (ScriptLine line in Lines)
			{
				if (line.TextBox.Text.Length > 0)
				{
					startBox = line.TextBox;
					startBox.SelectionStart = 0;
					startBox.SelectionLength = 0;
					startBox.Focus();

					startBox.HideCaret();
					break;
				}
			}

			SplitScript();

			// textLine is the Y of the first played visual line within its box, used to place the
			// text arrows beside it.
			int textLine = 0;
			int actorY = 0;
			int firstindex = 0;

			// The loop stops at the first visual line whose copied first characters do not compare
			// equal to a CR LF pair, or when fewer than two characters remain, leaving that line's
			// start in firstindex. A non-zero index means blank lines lead the box, so
			// MoveNextPlayingLine is called, and it loops past blank lines itself.
			if (startBox.Text.Length >= 2)
			{
				for (int i =  0; i <= startBox.GetLastLine(); i++)
				{
					firstindex = startBox.GetFirstCharIndexFromLine(i);
					if (firstindex + 2 > startBox.Text.Length)
					{
						break;
					}
					char[] foo = new char[3];
					startBox.Text.CopyTo(firstindex, foo, 0, 2);
					string test = new string(foo);
					if (test.CompareTo("\r\n") != 0)
					{
						break;
					}
				}

				if (firstindex != 0)
				{
					MoveNextPlayingLine();
					Point point2 = m_currentTextBox.GetPositionFromCharIndex(firstindex);
					textLine = point2.Y;
				}
			}

			int arrowYPos = (((CurrentTextBox.FontHeightInprecise - ArrowSize) / 2));

			actorArrow1.Location = new Point(0, CurrentTextBox.Top + arrowYPos);
			actorArrow2.Location = new Point(CurrentTextBox.Left - (ArrowSize * 2), CurrentTextBox.Top + arrowYPos);

			textArrow1.Location = new Point(CurrentTextBox.Left - ArrowSize, CurrentTextBox.Top + arrowYPos + textLine);
			textArrow2.Location = new Point(CurrentTextBox.Right, CurrentTextBox.Top + arrowYPos + textLine);

			actorArrow1.Visible = true;
			actorArrow2.Visible = true;
			textArrow1.Visible = true;
			textArrow2.Visible = true;

			// Lines stay read-only and buttons disabled until Stop; textBox_KeyDown and
			// textBox_KeyPress also swallow keys for read-only boxes.
			panel.Cursor = Cursors.Arrow;

			foreach (ScriptLine line in Lines)
			{
				line.TextBox.Cursor = Cursors.Arrow;
				line.TextBox.ReadOnly = true;
				line.ActorButton.Enabled = false;
			}
		}

		/// <summary>
		/// Forwarded only when recording created a progress tracker.
		/// </summary>
		public void ScriptRecordingPaused()
		{
			if (m_scriptProgress != null)
			{
				m_scriptProgress.Pause();
			}
		}

		public void ScriptRecordingResumed()
		{
			if (m_scriptProgress != null)
			{
				m_scriptProgress.Resume();
			}
		}

		/// <summary>
		/// Leaves playback: stops the tracker, hides the arrows, clears each box's painted line,
		/// makes boxes editable, removes PlayingOffset and restacks. ShowCaret is called once per
		/// hide counted by the box, balancing the system caret's cumulative hide count; the caret
		/// and selection saved by Play are then restored.
		/// </summary>
		public void Stop()
		{
			if (m_scriptProgress != null)
			{
				m_scriptProgress.Stop();
			}

			actorArrow1.Visible = false;
			actorArrow2.Visible = false;
			textArrow1.Visible = false;
			textArrow2.Visible = false;

			panel.Cursor = Cursors.IBeam;
		

			foreach (ScriptLine line in Lines)
			{
				line.TextBox.Cursor = Cursors.IBeam;
				line.TextBox.LineToPaint = -1;
				line.TextBox.PaintLine = false;
				line.TextBox.ReadOnly = false;
				line.ActorButton.Enabled = true;
				line.TextBox.Invalidate();
			}
			PlayingOffset = 0;
			layoutPanel(true, false);

			int i;

			for (i = 0; i < CurrentTextBox.CaretHiddenCount; i++)
			{
				Win32.ShowCaret(CurrentTextBox.Handle);
			}

			// select the original text box
			if (m_originalScriptLineTextBox != null)
			{ 
				m_originalScriptLineTextBox.Focus();
				m_originalScriptLineTextBox.SelectionStart = m_originalSelectionStart;
				m_originalScriptLineTextBox.SelectionLength = m_originalSelectionLength;
			}
		}

		public void MoveNextPlayingLine()
		{
			ScriptLineTextBox scriptLine = m_currentTextBox;
			RoundTextButton actorButton;
			int height = (((scriptLine.FontHeightInprecise) - ArrowSize) / 2);
			int newCaretPos = 0;
			Point p;
			bool foundCurrentTextBox = false;

			// Repeats while the reached visual line is in an empty box, lies beyond the text, or
			// starts with a carriage return, so playback does not stop on blank lines.
			do
			{
				ScriptLine line = Lines.ScriptLineOf(scriptLine);
				actorButton = line.ActorButton;
				line.TextBox.Focus();
	
				if (PlayingLine == scriptLine.GetLastLine())
				{
					int nextLineIndex = Lines.IndexOf(line);
					if (Lines.Count == (nextLineIndex + 1))
					{
						line.TextBox.HideCaret();
						return;
					}

					// SplitScript can mark the index last line + 1, standing for a box's bottom
					// slot; leaving such a box counts as reaching the mark.
					if (scriptLine.LineToPaint == (scriptLine.GetLastLine() + 1))
					{
						foundCurrentTextBox = true;
					}

					actorButton.Location = new Point(actorButton.Left, line.TextBox.Top);

					line = Lines[nextLineIndex + 1];
					line.TextBox.Select();
					line.TextBox.SelectionStart = 0;
					line.TextBox.SelectionLength = 0;

					actorButton = line.ActorButton;

					if (m_scriptProgress != null)
					{
						m_scriptProgress.ActorChanged(line.Actor);
					}

					PlayingLine = 0;
				}
				else
				{
					PlayingLine += 1;
				}
				// scriptLine is refreshed from m_currentTextBox after the Select call; the rest of
				// the step works on whatever box that field then holds.
				scriptLine = m_currentTextBox;

				newCaretPos = scriptLine.GetFirstCharIndexFromLine(PlayingLine);
				p = scriptLine.GetPositionFromCharIndex(newCaretPos);

				if (PlayingLine == scriptLine.LineToPaint || foundCurrentTextBox)
				{
					PlayingOffset += scriptLine.Top + p.Y;
		
					layoutPanel(true, false);
					SplitScript();

					actorButton.Location = new Point(actorButton.Left, p.Y + line.TextBox.Top);
				}
				foundCurrentTextBox = false;
			}
			while ((scriptLine.Text.Length == 0) || (newCaretPos >= scriptLine.Text.Length) || (scriptLine.Text[newCaretPos] == '\r'));

			scriptLine.SelectionStart = newCaretPos;
			textArrow1.Location = new Point(textArrow1.Left, p.Y + scriptLine.Top + height);
			textArrow2.Location = new Point(textArrow2.Left, p.Y + scriptLine.Top + height);

			actorArrow1.Location = new Point(0, actorButton.Top + height);
			actorArrow2.Location = new Point(scriptLine.Left - (ArrowSize * 2), actorButton.Top + height);
		}

		/// <summary>
		/// Steps playback back one visual line; at a box's first line it moves to the last visual
		/// line of the previous box, and it returns at the script's first line. A line that would
		/// sit above the panel changes PlayingOffset by its negative position, moving the stack
		/// down to it, and the mark is recomputed.
		/// </summary>
		public void MovePreviousPlayingLine()
		{
			ScriptLineTextBox scriptLine = m_currentTextBox;
			RoundTextButton actorButton;
			int height = (((scriptLine.FontHeightInprecise) - ArrowSize) / 2);
			int newCaretPos = 0;
			Point p;

			do
			{
				ScriptLine line = Lines.ScriptLineOf(scriptLine);
				if (PlayingLine == scriptLine.GetFirstLine())
				{
					int currentIndex = Lines.IndexOf(line);
					if (currentIndex == 0)
					{
						return;
					}
					line = Lines[currentIndex - 1];
					line.TextBox.Select();
					line.TextBox.SelectionStart = 0;
					PlayingLine = line.TextBox.GetLastLine();

					if (m_scriptProgress != null)
					{
						m_scriptProgress.ActorChanged(line.Actor);
					}
				}
				else
				{
					PlayingLine -= 1;
				}
				scriptLine = m_currentTextBox;
				actorButton = line.ActorButton;
				newCaretPos = scriptLine.GetFirstCharIndexFromLine(PlayingLine);
				p = scriptLine.GetPositionFromCharIndex(newCaretPos);

				if ((p.Y + scriptLine.Top + height) < 0)
				{
					PlayingOffset += scriptLine.Top + p.Y;
					layoutPanel(true, false);
					SplitScript();
				}
				
				// When the box starts above the panel, its actor button is pinned at the panel top
				// so the name stays visible.
				if (scriptLine.Top < 0)
				{
					if (p.Y + scriptLine.Top != actorButton.Top)
					{
						actorButton.Location = new Point(actorButton.Left, 0);
					}
				}
			}
			while ((scriptLine.Text.Length == 0) || (newCaretPos >= scriptLine.Text.Length) || (scriptLine.Text[newCaretPos] == '\r'));
	
			scriptLine.SelectionStart = newCaretPos;
			textArrow1.Location = new Point(textArrow1.Left, p.Y + scriptLine.Top + height);
			textArrow2.Location = new Point(textArrow2.Left, p.Y + scriptLine.Top + height);

			actorArrow1.Location = new Point(0, actorButton.Top + height);
			actorArrow2.Location = new Point(scriptLine.Left - (ArrowSize * 2), actorButton.Top + height);
		}

		/// <summary>
		/// Chooses the visual line that a text box paints as a marker and that MoveNextPlayingLine
		/// treats as its scroll point. It clears old marks, collects in order every visual line
		/// fully inside the panel, and stops at the first line outside after a visible one; if
		/// everything fits, no mark is set.
		/// </summary>
		private void SplitScript()
		{
			foreach (ScriptLine line in Lines)
			{
				line.TextBox.LineToPaint = -1;
				if (line.TextBox.PaintLine) // clean up if set
				{
					line.TextBox.PaintLine = false;
					line.TextBox.Invalidate();
				}
			}

			ScriptLineCollectionEnumerator enumerator = Lines.GetEnumerator();
			ScriptLineTextBox firstTextBox = null;
			ScriptLineTextBox currentTextBox = null;

			bool workDone = false;
			bool noMoreLines = false;

			int height = 0;
			int prevLineInScript = -1;

			ArrayList tempLineArray = new ArrayList();
			ArrayList tempBoxArray = new ArrayList();
			
			while (enumerator.MoveNext() && !noMoreLines)
			{
				firstTextBox = enumerator.Current.TextBox;
				// Boxes entirely above or entirely below the panel are skipped, and one lying
				// outside after visible lines ends the scan.
				workDone = (firstTextBox.Top < panel.Top && firstTextBox.Bottom < panel.Top) ||
					(firstTextBox.Top > panel.Bottom && firstTextBox.Bottom > panel.Bottom);
				height = firstTextBox.GetLastLine() + 1;

				if (!workDone)
				{
					// i runs to height, one past the last visual line; that extra slot stands for
					// the box's bottom line and is tested by the box bottom instead of a character
					// position.
					for (int i = 0; i <= height; i++)
					{
						int charIndex = firstTextBox.GetFirstCharIndexFromLine(i);

						if (i == height)
						{ // check whether the last line is inside the panel
							if ((firstTextBox.Bottom - firstTextBox.FontHeightInprecise >= panel.Top) && (firstTextBox.Bottom < panel.Bottom))
							{
								tempLineArray.Add(i);
								tempBoxArray.Add(firstTextBox);
								prevLineInScript = i;
								currentTextBox = firstTextBox;
							}
							else if (prevLineInScript != -1)
							{
								noMoreLines = true;
								break;
							}
							continue;
						}

						if (charIndex > 0)
						{ // the first line needs no check
							Point p = firstTextBox.GetPositionFromCharIndex(charIndex);

							p.Y += firstTextBox.Top;
							// A visual line counts only when its whole height fits: its top is at
							// or below the panel top, and its top plus one line height is above
							// the panel bottom.
							if ((p.Y >= panel.Top) && ((p.Y + firstTextBox.FontHeightInprecise) < panel.Bottom))
							{
								tempLineArray.Add(i);
								tempBoxArray.Add(firstTextBox);
								prevLineInScript = i;
								currentTextBox = firstTextBox;
							}
							else if (prevLineInScript != -1)
							{
								noMoreLines = true;
								break;
							}
						}
					}
				}
				else if (prevLineInScript >= 0)
				{ // text box is outside the panel and earlier lines were inside it
					noMoreLines = true;
				}
			}

			// Marks one of the last visible lines: with 7 or more, the third from last; with 5 or
			// 6, the second from last; otherwise the last. With 8 visible entries the mark is
			// entry 5, leaving two more visible lines below it.
			if (noMoreLines && currentTextBox != null)
			{

				// indices in reverse we don't want to paint for paragraphs
				if (tempLineArray.Count >= 7)
				{
					ScriptLineTextBox next = (ScriptLineTextBox)tempBoxArray[tempLineArray.Count - 3];
					next.PaintLine = true;
					next.LineToPaint = (int)tempLineArray[tempLineArray.Count - 3];
				}
				else if (tempLineArray.Count >= 5)
				{
					ScriptLineTextBox next = (ScriptLineTextBox)tempBoxArray[tempLineArray.Count - 2];
					next.PaintLine = true;
					next.LineToPaint = (int)tempLineArray[tempLineArray.Count - 2];
				}
				else
				{
					ScriptLineTextBox next = (ScriptLineTextBox)tempBoxArray[tempLineArray.Count - 1];
					next.PaintLine = true;
					next.LineToPaint = (int)tempLineArray[tempLineArray.Count - 1];
				}
			}
		}

		#endregion

		#region Undo / Redo

		/// <summary>
		/// Performs an actor-assignment edit that adds or recolours lines, and returns the
		/// RemoveScriptLineUndoRecord that reverses it, or null if a PreUndoRecordCreated handler
		/// cancels. The inverse is filled first from the lines as they are; then the line is
		/// recoloured, deleted, moved into a neighbour with a joining CR LF, or copied into new
		/// lines. Stripped CR LF pairs are counted into the inverse.
		/// </summary>
		private ScriptBox.RemoveScriptLineUndoRecord InsertScriptLine(ScriptBox.InsertScriptLineUndoRecord insertRecord)
		{
			ScriptLine line = Lines.Count > insertRecord.Index ? Lines[insertRecord.Index] : null;
			ScriptLine prevLine = null;
			ScriptLineTextBox currentTextBox = null;
			RoundTextButton actorButton = null;
			ScriptBox.RemoveScriptLineUndoRecord removeRecord = null;

			Trace.WriteLine(" -- Insert ScriptLine (" + insertRecord.InsertType + ") -- ", TraceLevel.Info);
			PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
			OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
			if (!preUndoRedoRecordCreatedEventArgs.Cancel)
			{
				removeRecord = new ScriptBox.RemoveScriptLineUndoRecord();
				removeRecord.InsertType = insertRecord.InsertType;
	
				// The inverse needs the old actor only for kinds that keep or recreate the line
				// itself.
				if (insertRecord.InsertType == ScriptLineInsertType.all || insertRecord.InsertType == ScriptLineInsertType.delete
					|| insertRecord.InsertType == ScriptLineInsertType.pasteafter || insertRecord.InsertType == ScriptLineInsertType.pastebefore)
				{
					removeRecord.Actor = line.Actor;
				}

				// Where the line to remove will sit: the new line takes Index for before (the
				// original moves down) and Index + 1 for after and split. For delete, the
				// neighbour above becomes the target and the deleted position is kept in
				// LineIndexDeleted.
				if (insertRecord.InsertType == ScriptLineInsertType.all || insertRecord.InsertType == ScriptLineInsertType.before
					|| insertRecord.InsertType == ScriptLineInsertType.pasteafter || insertRecord.InsertType == ScriptLineInsertType.pastebefore)
				{
					removeRecord.Index = insertRecord.Index;
				}
				else if (insertRecord.InsertType == ScriptLineInsertType.delete)
				{
					if (Lines.Count > 1)
					{
						removeRecord.LineIndexDeleted = insertRecord.Index;
						removeRecord.Index = (insertRecord.Index > 0) ? insertRecord.Index - 1 : 0;
					}
					else
					{
						removeRecord.Index = insertRecord.Index;
					}
				}
				else
				{
					removeRecord.Index = insertRecord.Index + 1;
				}

				if (insertRecord.InsertType == ScriptLineInsertType.pasteafter || insertRecord.InsertType == ScriptLineInsertType.pastebefore)
				{ // plus 2 to get the returns
					removeRecord.SelectionPasted = insertRecord.SelectionLength + 2;
				}
			}
			
			// all: the line keeps its text, and only the box colour, the actor and the button
			// change.
			if (insertRecord.InsertType == ScriptLineInsertType.all)
			{
				currentTextBox = line.TextBox;
				currentTextBox.ForeColor = insertRecord.Actor != null ? insertRecord.Actor.Colour : SystemColors.WindowText;
				line.Actor = insertRecord.Actor;
				
				if (line.ActorButton != null)
				{
					if (line.Actor != null)
					{
						line.ActorButton.ForeColor = line.Actor.Colour;
						line.ActorButton.Text = line.Actor.Name;
					}
					else
					{
						line.ActorButton.ForeColor = SystemColors.WindowText;
						line.ActorButton.Text = "";
					}
				}
				else
				{
					throw new Exception("No Actor Button");
				}
			}
			else if (insertRecord.InsertType == ScriptLineInsertType.delete)
			{
				// With more than one line, the line and its controls are removed and the caret
				// goes to the line that followed it, or to the one before if it was last; a sole
				// line is kept and just loses its actor.
				if (Lines.Count > 1)
				{
					ScriptLine previous = (Lines.Count > insertRecord.Index && insertRecord.Index > 0) ? Lines[insertRecord.Index - 1] : null;
					ScriptLine next = (Lines.Count > insertRecord.Index + 1) ? Lines[insertRecord.Index + 1] : null;

					panel.Controls.Remove(line.TextBox);
					panel.Controls.Remove(line.ActorButton);

					line.TextBox = null;
					line.ActorButton = null;
					line.Actor = null;

					Lines.Remove(line);

					if (next != null)
					{
						currentTextBox = next.TextBox;
					}
					else
					{
						currentTextBox = previous.TextBox;
					}	
				}
				else // only one line
				{
					currentTextBox = line.TextBox;
					currentTextBox.ForeColor = SystemColors.WindowText;
					line.Actor = null;
					line.ActorButton.ForeColor = SystemColors.WindowText;
					line.ActorButton.Text = "";
				}				
			}
			else if (insertRecord.InsertType == ScriptLineInsertType.pasteafter)
			{
				// pasteafter moves the selected leading text to the end of the line above, joined
				// by CR LF. For "A" above and "Hello world" with "Hello " selected, the line above
				// becomes "A", CR LF, "Hello ", the line keeps "world", and SelectionPasted is 8.
				ScriptLine previous = (Lines.Count > insertRecord.Index && insertRecord.Index > 0) ? Lines[insertRecord.Index - 1] : null;

				previous.TextBox.Text = previous.TextBox.Text + "\r\n";

				char[] charbuf = new char[insertRecord.SelectionLength];
				line.TextBox.Text.CopyTo(insertRecord.SelectionStart, charbuf, 0, insertRecord.SelectionLength);
				previous.TextBox.Text = previous.TextBox.Text.Insert(previous.TextBox.Text.Length, new string(charbuf));
				line.TextBox.Text = line.TextBox.Text.Remove(insertRecord.SelectionStart, insertRecord.SelectionLength);
				if (insertRecord.RemoveReturnsAfter)
				{
					while (line.TextBox.Text.StartsWith("\r\n"))
					{
						line.TextBox.Text = line.TextBox.Text.Remove(0, 2);
						removeRecord.ReturnsRemovedAfter += 1;
						removeRecord.ReturnsRemovedFromIndex = true;
					}
				}
				currentTextBox = previous.TextBox;
			}
			else if (insertRecord.InsertType == ScriptLineInsertType.pastebefore)
			{
				// pastebefore moves the selected trailing text to the start of the line below,
				// followed by CR LF, then drops any line breaks left at the end of this line.
				ScriptLine next = (Lines.Count > insertRecord.Index + 1) ? Lines[insertRecord.Index + 1] : null;

				next.TextBox.Text = "\r\n" + next.TextBox.Text;

				char[] charbuf = new char[insertRecord.SelectionLength];
				line.TextBox.Text.CopyTo(insertRecord.SelectionStart, charbuf, 0, insertRecord.SelectionLength);
				next.TextBox.Text = (new string(charbuf)).Insert(insertRecord.SelectionLength, next.TextBox.Text);
				line.TextBox.Text = line.TextBox.Text.Remove(insertRecord.SelectionStart, insertRecord.SelectionLength);
				if (insertRecord.RemoveReturnsBefore)
				{
					while (line.TextBox.Text.EndsWith("\r\n"))
					{
						line.TextBox.Text = line.TextBox.Text.Remove(line.TextBox.Text.Length - 2, 2);
						removeRecord.ReturnsRemovedBefore += 1;
						removeRecord.ReturnsRemovedFromIndex = true;
					}
				}
				currentTextBox = next.TextBox;
			}
			else
			{
				// before, after and split: the selected characters are copied into a new box and
				// button with the target actor and removed from the original; prevLine holds this
				// new line even when it is placed after the original.
				currentTextBox = CreateTextBox(insertRecord.Actor, line.TextBox.Font.Size);
				actorButton = CreateActorButton(insertRecord.Actor, line.TextBox.Font.Size);

				char[] charbuf = new char[insertRecord.SelectionLength + 1];

				line.TextBox.Text.CopyTo(insertRecord.SelectionStart, charbuf, 0, insertRecord.SelectionLength);
				currentTextBox.Text = new string (charbuf);
				line.TextBox.Text = line.TextBox.Text.Remove(insertRecord.SelectionStart, insertRecord.SelectionLength);

				prevLine = new ScriptLine(currentTextBox, insertRecord.Actor, actorButton);
				prevLine.TextBox.Enter += new EventHandler(TextBox_Enter);
			}
			
			// before: the new line goes above at Index; breaks at the start of the original and at
			// the end of the new line are stripped.
			if (insertRecord.InsertType == ScriptLineInsertType.before)
			{
				if (insertRecord.RemoveReturnsAfter)
				{
					while (line.TextBox.Text.StartsWith("\r\n"))
					{
						line.TextBox.Text = line.TextBox.Text.Remove(0, 2);
						removeRecord.ReturnsRemovedAfter += 1;
					}
				}
				if (insertRecord.RemoveReturnsBefore)
				{
					while (prevLine.TextBox.Text.EndsWith("\r\n"))
					{
						prevLine.TextBox.Text = prevLine.TextBox.Text.Remove(prevLine.TextBox.Text.Length - 2, 2);
						removeRecord.ReturnsRemovedBefore += 1;
						removeRecord.ReturnsRemovedFromIndex = true;
					}
				}
				Lines.Insert(insertRecord.Index, prevLine);
			}
			else if (insertRecord.InsertType == ScriptLineInsertType.after)
			{

				// after: the new line goes below at Index + 1; breaks at the end of the original
				// and at the start of the new line are stripped.
				if (insertRecord.RemoveReturnsBefore)
				{
					while (line.TextBox.Text.EndsWith("\r\n"))
					{
						line.TextBox.Text = line.TextBox.Text.Remove(line.TextBox.Text.Length - 2, 2);
						removeRecord.ReturnsRemovedBefore += 1;
					}
				}
				if (insertRecord.RemoveReturnsAfter)
				{
					while (prevLine.TextBox.Text.StartsWith("\r\n"))
					{
						prevLine.TextBox.Text = prevLine.TextBox.Text.Remove(0, 2);
						removeRecord.ReturnsRemovedAfter += 1;
					}
				}
				Lines.Insert(insertRecord.Index + 1, prevLine);
			}
			else if (insertRecord.InsertType == ScriptLineInsertType.split)
			{
				// split: once the selection is removed, everything from SelectionStart on is the
				// tail, which moves into a third line with the original actor at Index + 2. For
				// "Hello big world" with "big " selected, the lines become "Hello ", "big ",
				// "world".
				Lines.Insert(insertRecord.Index + 1, prevLine);

				ScriptLineTextBox newTextBox = CreateTextBox(line.Actor, line.TextBox.Font.Size);

				RoundTextButton actorNameButton = null;
				char[] charbuf = new char[insertRecord.SelectionLength + 1];

				charbuf = new char[line.TextBox.Text.Length - insertRecord.SelectionStart + 1];
				line.TextBox.Text.CopyTo(insertRecord.SelectionStart, charbuf, 0, charbuf.Length - 1);
				actorNameButton = CreateActorButton(line.Actor, line.TextBox.Font.Size);

				newTextBox.Text = new string (charbuf);
				line.TextBox.Text = line.TextBox.Text.Remove(insertRecord.SelectionStart, charbuf.Length - 1);

				ScriptLine restLine = new ScriptLine(newTextBox, line.Actor, actorNameButton);

				restLine.TextBox.Enter += new EventHandler(TextBox_Enter);
				Lines.Insert(insertRecord.Index + 2, restLine);

				if (insertRecord.RemoveReturnsBefore)
				{
					while (line.TextBox.Text.EndsWith("\r\n"))
					{
						line.TextBox.Text = line.TextBox.Text.Remove(line.TextBox.Text.Length - 2, 2);
						removeRecord.ReturnsRemovedBefore += 1;
					}

					while (prevLine.TextBox.Text.StartsWith("\r\n"))
					{
						prevLine.TextBox.Text = prevLine.TextBox.Text.Remove(0, 2);
						removeRecord.ReturnsRemovedBefore += 1;
					}
				}

				if (insertRecord.RemoveReturnsAfter)
				{
					while (newTextBox.Text.StartsWith("\r\n"))
					{
						newTextBox.Text = newTextBox.Text.Remove(0, 2);
						removeRecord.ReturnsRemovedAfter += 1;
					}

					while (prevLine.TextBox.Text.EndsWith("\r\n"))
					{
						prevLine.TextBox.Text = prevLine.TextBox.Text.Remove(prevLine.TextBox.Text.Length - 2, 2);
						removeRecord.ReturnsRemovedAfter += 1;
					}
				}
			}

			// The caret goes to the end of the box that received the change, and focus follows it.
			currentTextBox.SelectionStart = currentTextBox.Text.Length;
			currentTextBox.Focus();

			return removeRecord;
		}

		/// <summary>
		/// When any line box gains focus, the selection in every other box is collapsed, so only
		/// one selection shows.
		/// </summary>
		private void TextBox_Enter(object sender, EventArgs e)
		{
			foreach (ScriptLine line in Lines)
			{
				if (line.TextBox != null && line.TextBox != (TextBox)sender)
				{
					line.TextBox.SelectionLength = 0;
				}
			}
		}

		/// <summary>
		/// Reverses an InsertScriptLine edit, or performs a merge for AddTextToActor, and returns
		/// the InsertScriptLineUndoRecord that redoes the split. It restores counted breaks and
		/// builds the inverse before removing anything. Then it drops the indexed line and joins
		/// its text into a neighbour, recolours it, recreates a deleted line, or moves pasted text
		/// back.
		/// </summary>
		private ScriptBox.InsertScriptLineUndoRecord RemoveScriptLine(ScriptBox.RemoveScriptLineUndoRecord removeRecord)
		{
			ScriptLine line = Lines.Count > removeRecord.Index ? Lines[removeRecord.Index] : null;
			ScriptLine prevLine = (Lines.Count > removeRecord.Index && removeRecord.Index > 0) ? Lines[removeRecord.Index - 1]  : null;
			ScriptLine currentLine = null;
			ScriptLine nextLine = (Lines.Count > removeRecord.Index + 1) ? Lines[removeRecord.Index + 1]  : null;
			// The box is captured before the line is cleared, so the merge steps below can still
			// read its text after line.TextBox is set to null.
			ScriptLineTextBox currentTextBox = line.TextBox;
			ScriptBox.InsertScriptLineUndoRecord insertRecord = null;

			bool removeBefore = true;
			bool removeAfter = true;

			// Breaks counted by the forward edit go back to the neighbour they came from, or to
			// the indexed line when ReturnsRemovedFromIndex says they were taken from it.
			if (removeRecord.ReturnsRemovedBefore != 0)
			{
				if (prevLine != null && !removeRecord.ReturnsRemovedFromIndex)
				{
					for (int i = 0; i < removeRecord.ReturnsRemovedBefore; i++)
					{
						prevLine.TextBox.Text = prevLine.TextBox.Text.Insert(prevLine.TextBox.Text.Length, "\r\n");
					}
				}
				else if (currentTextBox != null)
				{
					for (int i = 0; i < removeRecord.ReturnsRemovedBefore; i++)
					{
						currentTextBox.Text = currentTextBox.Text.Insert(currentTextBox.Text.Length, "\r\n");
					}
				}
			}
			else
			{
				removeBefore = false;
			}

			if (removeRecord.ReturnsRemovedAfter != 0)
			{
				if (nextLine != null && !removeRecord.ReturnsRemovedFromIndex)
				{
					for (int i = 0; i < removeRecord.ReturnsRemovedAfter; i++)
					{
						nextLine.TextBox.Text = nextLine.TextBox.Text.Insert(0, "\r\n");
					}
				}
				else if (currentTextBox != null)
				{
					for (int i = 0; i < removeRecord.ReturnsRemovedAfter; i++)
					{
						currentTextBox.Text = currentTextBox.Text.Insert(0, "\r\n");
					}
				}
			}
			else
			{
				removeAfter = false;
			}

			// When the edit being reversed stripped the joining break, one CR LF is appended
			// before the texts are joined, so merged lines stay on separate text lines, and the
			// inverse is told to strip it again.
			if (removeRecord.InsertType == ScriptLineInsertType.after && removeRecord.LineIndexDeleted == -1 && !prevLine.TextBox.Text.EndsWith("\r\n"))
			{ // add returns because the insert removed trailing and following returns ...
				removeBefore = true;
				prevLine.TextBox.Text = prevLine.TextBox.Text.Insert(prevLine.TextBox.Text.Length, "\r\n");
			}
			else if (removeRecord.InsertType == ScriptLineInsertType.before && removeRecord.LineIndexDeleted == -1 && !currentTextBox.Text.EndsWith("\r\n"))
			{ // add returns because the insert removed trailing and following returns ...
				removeBefore = true;
				currentTextBox.Text = currentTextBox.Text.Insert(currentTextBox.Text.Length, "\r\n");
			}

			Trace.WriteLine(" -- Remove ScriptLine (" + removeRecord.InsertType + ") -- ", TraceLevel.Info);
			PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
			OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
			if (!preUndoRedoRecordCreatedEventArgs.Cancel)
			{
				insertRecord = new ScriptBox.InsertScriptLineUndoRecord();

				insertRecord.InsertType = removeRecord.InsertType;
				insertRecord.Actor = line.Actor;
				insertRecord.RemoveReturnsBefore = removeBefore;
				insertRecord.RemoveReturnsAfter = removeAfter;
					
				// Inverse selections: all and before reselect the whole line, while after and
				// split select from the end of the line above. A split merge adds a CR LF on each
				// side, so its selection is 4 characters longer; for "big " it covers 8.
				if (removeRecord.InsertType == ScriptLineInsertType.all || removeRecord.InsertType == ScriptLineInsertType.before)
				{
					insertRecord.Index = removeRecord.Index;
					insertRecord.SelectionStart = 0;
					insertRecord.SelectionLength = line.TextBox.Text.Length;
				} 
				else if (removeRecord.InsertType == ScriptLineInsertType.after || removeRecord.InsertType == ScriptLineInsertType.split)
				{
					insertRecord.Index = removeRecord.Index - 1;
					insertRecord.SelectionStart = prevLine.TextBox.Text.Length;
					
					if (removeRecord.InsertType == ScriptLineInsertType.split && removeRecord.LineIndexDeleted == -1)
					{
						insertRecord.SelectionLength = line.TextBox.Text.Length + 4;
						insertRecord.RemoveReturnsBefore = true;
						insertRecord.RemoveReturnsAfter = true;
					}
					else
					{
						insertRecord.SelectionLength = line.TextBox.Text.Length;
					}
				}
				else if (removeRecord.InsertType == ScriptLineInsertType.delete)
				{
					// Redoing a delete targets the recreated position.
					insertRecord.Index = removeRecord.LineIndexDeleted;
				} 
				else if (removeRecord.InsertType == ScriptLineInsertType.pasteafter)
				{
					// SelectionPasted minus the 2 joining characters is the length of the moved
					// text.
					insertRecord.Index = removeRecord.Index;
					insertRecord.SelectionStart = 0;
					insertRecord.SelectionLength = removeRecord.SelectionPasted - 2;										
				}
				else if (removeRecord.InsertType == ScriptLineInsertType.pastebefore)
				{
					insertRecord.Index = removeRecord.Index;
					insertRecord.SelectionStart = line.TextBox.Text.Length;
					insertRecord.SelectionLength = removeRecord.SelectionPasted - 2;										
				}
			}

			
			// Kinds that added a line drop it here: its controls leave the panel and the
			// collection shrinks by one, so prevLine and nextLine become adjacent.
			if (removeRecord.InsertType != ScriptLineInsertType.all && removeRecord.InsertType != ScriptLineInsertType.delete
				&& removeRecord.InsertType != ScriptLineInsertType.pasteafter && removeRecord.InsertType != ScriptLineInsertType.pastebefore)
			{
				panel.Controls.Remove(line.TextBox);
				panel.Controls.Remove(line.ActorButton);

				line.TextBox = null;
				line.ActorButton = null;
				line.Actor = null;

				Lines.Remove(line);
			}

			if (removeRecord.InsertType == ScriptLineInsertType.all)
			{
				line.Actor = removeRecord.Actor;
				if (removeRecord.Actor == null)
				{
					currentTextBox.ForeColor = SystemColors.WindowText;
					line.ActorButton.ForeColor = SystemColors.WindowText;
					line.ActorButton.Text = "";
				}
				else
				{
					currentTextBox.ForeColor = removeRecord.Actor.Colour;
					line.ActorButton.ForeColor = removeRecord.Actor.Colour;
					line.ActorButton.Text = removeRecord.Actor.Name;
				}
				currentLine = line;
			}
			else if (removeRecord.InsertType == ScriptLineInsertType.before)
			{
				nextLine.TextBox.Text = nextLine.TextBox.Text.Insert(0, currentTextBox.Text);
				currentLine = nextLine;
			}
			else if (removeRecord.InsertType == ScriptLineInsertType.after)
			{
				prevLine.TextBox.Text = prevLine.TextBox.Text.Insert(prevLine.TextBox.Text.Length, currentTextBox.Text);
				currentLine = prevLine;
			}
			else if (removeRecord.InsertType == ScriptLineInsertType.split)
			{
				// The split join builds line above + CR LF + removed text + CR LF + line below,
				// and the line below is removed too, turning three lines back into one.
				if (removeRecord.LineIndexDeleted == -1)
				{
					prevLine.TextBox.Text = prevLine.TextBox.Text.Insert(prevLine.TextBox.Text.Length, "\r\n"); 
				}

				prevLine.TextBox.Text = prevLine.TextBox.Text.Insert(prevLine.TextBox.Text.Length, currentTextBox.Text);
				if (removeRecord.LineIndexDeleted == -1)
				{
					prevLine.TextBox.Text = prevLine.TextBox.Text.Insert(prevLine.TextBox.Text.Length, "\r\n"); 
				}
				prevLine.TextBox.Text = prevLine.TextBox.Text.Insert(prevLine.TextBox.Text.Length, nextLine.TextBox.Text);
				
				panel.Controls.Remove(nextLine.TextBox);
				panel.Controls.Remove(nextLine.ActorButton);
				nextLine.TextBox = null;
				nextLine.ActorButton = null;
				nextLine.Actor = null;

				Lines.Remove(nextLine);

				currentLine = prevLine;
			}
			else if (removeRecord.InsertType == ScriptLineInsertType.delete)
			{
				// A negative LineIndexDeleted means the line was recoloured rather than removed,
				// so only its actor returns; otherwise a fresh line with the old actor is inserted
				// where it was, starting with an empty box.
				if (removeRecord.LineIndexDeleted < 0)
				{
					line.Actor = removeRecord.Actor;
					line.ActorButton.Text = removeRecord.Actor.Name;
					line.ActorButton.ForeColor = removeRecord.Actor.Colour;
					line.TextBox.ForeColor = removeRecord.Actor.Colour;

					currentLine = line;			
				} 
				else
				{
					RoundTextButton actorNameButton = CreateActorButton(removeRecord.Actor, line.TextBox.Font.Size);
					ScriptLineTextBox textBox = CreateTextBox(removeRecord.Actor, line.TextBox.Font.Size);

					currentLine = new ScriptLine(textBox, removeRecord.Actor, actorNameButton);
					currentLine.TextBox.Enter += new EventHandler(TextBox_Enter);
					Lines.Insert(removeRecord.LineIndexDeleted, currentLine);
				}
			}
			else if (removeRecord.InsertType == ScriptLineInsertType.pasteafter)
			{
				// Takes the last SelectionPasted characters of the line above (CR LF plus the
				// moved text), puts them back in front of this line, and drops the leading CR LF.
				int index = prevLine.TextBox.Text.Length - removeRecord.SelectionPasted;
				
				char[] charbuf = new char[removeRecord.SelectionPasted + 1];

				prevLine.TextBox.Text.CopyTo(index, charbuf, 0, removeRecord.SelectionPasted);

				prevLine.TextBox.Text = prevLine.TextBox.Text.Remove(index, removeRecord.SelectionPasted);
				line.TextBox.Text = (new string(charbuf)).Insert(removeRecord.SelectionPasted, line.TextBox.Text);
				if (line.TextBox.Text.StartsWith("\r\n"))
				{
					line.TextBox.Text = line.TextBox.Text.Remove(0, 2);
				}

				currentLine = prevLine;
			}
			else if (removeRecord.InsertType == ScriptLineInsertType.pastebefore)
			{
				// Takes the first SelectionPasted characters of the line below and appends them to
				// this line, dropping the trailing CR LF that joined them.
				char[] charbuf = new char[removeRecord.SelectionPasted];
				nextLine.TextBox.Text.CopyTo(0, charbuf, 0, removeRecord.SelectionPasted);

				nextLine.TextBox.Text = nextLine.TextBox.Text.Remove(0, removeRecord.SelectionPasted);
				line.TextBox.Text = new string(charbuf).Insert(0, line.TextBox.Text);
				if (line.TextBox.Text.EndsWith("\r\n"))
				{
					line.TextBox.Text = line.TextBox.Text.Remove(line.TextBox.Text.Length - 2, 2);
				}

				currentLine = line;
			}

			currentLine.TextBox.SelectionStart = currentLine.TextBox.Text.Length;
			currentLine.TextBox.Focus();

			return insertRecord;
		}
		
		/// <summary>
		/// Steps every line's font one point smaller or larger, using the first line's size as the
		/// current size and the control's font name and style. A result outside 7 to 22 changes
		/// nothing and returns false, so at 22 a further increase is refused.
		/// </summary>
		private bool ScriptTextResize(bool smaller)
		{
			ScriptLineCollectionEnumerator enumerator = Lines.GetEnumerator();
			ScriptLineTextBox textbox = Lines[0].TextBox;

			// the font size is constrained here so that both the toolbar button
			// and the menu function can call this method
			RoundTextButton actorButton;
			float newSize;

			if (smaller)
			{
				newSize = textbox.Font.Size - 1;
			}
			else
			{
				newSize = textbox.Font.Size + 1;
			}

			if (newSize >= SmallestTextSize && newSize <= LargestTextSize)
			{
				while (enumerator.MoveNext())
				{
					actorButton = enumerator.Current.ActorButton;
					textbox = enumerator.Current.TextBox;
					textbox.Font = new Font(this.Font.Name, newSize, this.Font.Style);
					if (actorButton != null)
					{
						actorButton.Font = textbox.Font;
						actorButton.HoverFont = textbox.Font;
						actorButton.PressedFont = textbox.Font;
					}
				}
				SizeScriptBox();
				return true;
			}
			else
			{
				return false;
			}
		}


		#endregion
		#region IUndoRedo Implementation

		/// <summary>
		/// Handlers of the Pre events may set Cancel; the edit paths read it before changing
		/// anything or pushing a record.
		/// </summary>
		public event Evdador.Forms.PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
		public event Evdador.Forms.PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
		public event Evdador.Forms.UndoRedoRecordCreatedEventHandler UndoRecordCreated;
		public event Evdador.Forms.UndoRedoRecordCreatedEventHandler RedoRecordCreated;
		public event EventHandler PerformUndo;
		public event EventHandler PerformRedo;

		protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if (PreUndoRecordCreated != null)
			{
				PreUndoRecordCreated(this, e);
			}
		}

		protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if (PreRedoRecordCreated != null)
			{
				PreRedoRecordCreated(this, e);
			}
		}

		protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (UndoRecordCreated != null)
			{
				UndoRecordCreated(this, e);
			}
		}

		protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (RedoRecordCreated != null)
			{
				RedoRecordCreated(this, e);
			}
		}

		protected virtual void OnPerformUndo(EventArgs e)
		{
			if (PerformUndo != null)
			{
				PerformUndo(this, e);
			}
		}

		protected virtual void OnPerformRedo(EventArgs e)
		{
			if (PerformRedo != null)
			{
				PerformRedo(this, e);
			}
		}

		/// <summary>
		/// Undo without the event flag acts directly.
		/// </summary>
		public void Undo()
		{
			Undo(false);
		}
		
		/// <summary>
		/// With useEvent set, the call only raises PerformUndo for a listener to handle. Otherwise
		/// the top record's Perform applies the undo and returns its inverse, which goes onto the
		/// redo stack before RedoRecordCreated is raised; an empty stack does nothing.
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
				if (count < 1)
				{
					return;
				}

				IUndoRecord undoRecord = m_undoStack[count - 1];

				IUndoRecord result = undoRecord.Perform(this);

				m_redoStack.Add(result);
				m_undoStack.RemoveAt(count - 1);

				OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
			}
		}

		public void Redo()
		{
			Redo(false);
		}

		/// <summary>
		/// Mirror of Undo: the top redo record runs, and its returned inverse goes back onto the
		/// undo stack.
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
				if (count < 1)
				{
					return;
				}

				IUndoRecord undoRecord = m_redoStack[count - 1];

				IUndoRecord result = undoRecord.Perform(this);

				m_undoStack.Add(result);
				m_redoStack.RemoveAt(count - 1);

				OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
			}
		}

		/// <summary>
		/// Recording a new edit in this class does not clear m_redoStack; clearing either list is
		/// left to these two methods.
		/// </summary>
		public void CleanUndoStack()
		{
			m_undoStack.Clear();
		}

		public void CleanRedoStack()
		{
			m_redoStack.Clear();
		}

		/// <summary>
		/// The interface members forward to the public ones, so interface callers always act
		/// directly rather than through PerformUndo or PerformRedo.
		/// </summary>
		void IUndoRedo.Undo()
		{
			Undo();
		}
		
		void IUndoRedo.Redo()
		{
			Redo();
		}

		event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreUndoRecordCreated
		{
			add { PreUndoRecordCreated += value; }
			remove { PreUndoRecordCreated -= value; }
		}

		event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreRedoRecordCreated
		{
			add { PreRedoRecordCreated += value; }
			remove { PreRedoRecordCreated -= value; }
		}

		event UndoRedoRecordCreatedEventHandler IUndoRedo.UndoRecordCreated
		{
			add { UndoRecordCreated += value; }
			remove { UndoRecordCreated -= value; }
		}

		event UndoRedoRecordCreatedEventHandler IUndoRedo.RedoRecordCreated
		{
			add { RedoRecordCreated += value; }
			remove { RedoRecordCreated -= value; }
		}

		event EventHandler IUndoRedo.PerformUndo
		{
			add { PerformUndo += value; }
			remove { PerformUndo -= value; }
		}

		event EventHandler IUndoRedo.PerformRedo
		{
			add { PerformRedo += value; }
			remove { PerformRedo -= value; }
		}

		void IUndoRedo.CleanUndoStack()
		{
			CleanUndoStack();
		}

		void IUndoRedo.CleanRedoStack()
		{
			CleanRedoStack();
		}

		#endregion

		#region TextBox

		/// <summary>
		/// Kinds of actor-assignment edit: all recolours a whole line; before, after and split
		/// create lines above, below or in the middle; delete removes an empty line; pasteafter and
		/// pastebefore move text into the neighbour above or below; none is AddTextToActor's
		/// starting value.
		/// </summary>
		private enum ScriptLineInsertType
		{
			none,
			all,
			before,
			split,
			after,
			delete,
			pasteafter,
			pastebefore
		}

		/// <summary>
		/// A box's height changes as its text wraps, so every height change restacks the lines and
		/// keeps the caret in view.
		/// </summary>
		private void textBox_SizeChanged(object sender, EventArgs e)
		{
			layoutPanel(true, false);
		}

		/// <summary>
		/// Scrolls by whole LargeChange steps per wheel notch, at least one. A delta of -240 with
		/// LargeChange 200 moves down 400, clamped to Maximum - LargeChange, and the lines are then
		/// restacked without caret tracking.
		/// </summary>
		private void textBox_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (vScrollBar.Visible)
			{
				int notches = Math.Abs(e.Delta / WheelDelta);
				if (notches == 0)
				{
					notches = 1;
				}

				int change = notches * vScrollBar.LargeChange;

				if (e.Delta > 0)
				{
					if (vScrollBar.Value - change >= vScrollBar.Minimum)
					{
						vScrollBar.Value -= change;
					}
					else
					{
						vScrollBar.Value = vScrollBar.Minimum;
					}
				}
				else if (vScrollBar.Value + change < vScrollBar.Maximum - vScrollBar.LargeChange)
				{
					vScrollBar.Value += change;
				}
				else
				{
					vScrollBar.Value = vScrollBar.Maximum - vScrollBar.LargeChange;
				}

				layoutPanel(false, false);
			}
		}

		/// <summary>
		/// Every text change lets the controller refresh its UI state.
		/// </summary>
		private void textBox_TextChanged(object sender, EventArgs e)
		{
			ApplicationController.Instance.ScriptController.RefreshUI();
		}

		/// <summary>
		/// Mirrors a text box's own scroll request onto the panel scroll bar, clamping the new
		/// value and writing the clamp back into the event, so vScrollBar_Scroll shifts the
		/// controls by the amount actually applied.
		/// </summary>
		private void textBox_TextBoxScroll(object sender, ScrollEventArgs e)
		{
			if (e.NewValue < vScrollBar.Minimum)
			{
				vScrollBar.Value = vScrollBar.Minimum;
				e.NewValue = vScrollBar.Minimum;
			}
			else if (e.NewValue > vScrollBar.Maximum)
			{
				vScrollBar.Value = vScrollBar.Maximum;
				e.NewValue = vScrollBar.Maximum;
			}
			else
			{
				vScrollBar.Value = e.NewValue;
			}

			vScrollBar_Scroll(vScrollBar, e);
		}

		/// <summary>
		/// Records a cut as a DeleteTextUndoRecord. The deleted text is read at the selection from
		/// the box's current text, so this relies on the event firing before the cut removes it.
		/// Edits during playback and empty selections are not recorded.
		/// </summary>
		private void textBox_TextCut(object sender, EventArgs e)
		{
			if (!ApplicationController.Instance.ScriptController.IsRehearsing && !ApplicationController.Instance.ScriptController.IsRecording)
			{
				ScriptLineTextBox textBox = sender as ScriptLineTextBox;
				if (textBox.SelectionLength > 0)
				{
					PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
					OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
					if (!preUndoRedoRecordCreatedEventArgs.Cancel)
					{
						DeleteTextUndoRecord undoRecord = new DeleteTextUndoRecord();
						int selStart = textBox.SelectionStart;
						int selLength = textBox.SelectionLength;

						undoRecord.DeletedText = textBox.Text.Substring(selStart, selLength);

						undoRecord.NewSelectionStart = selStart;
						undoRecord.SelectionLength = textBox.SelectionLength;
						undoRecord.SelectionStart = textBox.SelectionStart;
						undoRecord.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));

						m_undoStack.Add(undoRecord);

						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
					}
				}
			}
		}

		/// <summary>
		/// Records a paste: with no selection as an AddTextUndoRecord of the clipboard text,
		/// otherwise as a ReplaceTextUndoRecord holding the selected text it replaces. An empty
		/// clipboard string beeps instead. m_LayoutAfterPaste makes the next caret-tracking layout
		/// start from the bottom of the scroll range.
		/// </summary>
		private void textBox_TextPasted(object sender, EventArgs e)
		{
			if (!ApplicationController.Instance.ScriptController.IsRehearsing && !ApplicationController.Instance.ScriptController.IsRecording)
			{
				PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
				OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
				if (!preUndoRedoRecordCreatedEventArgs.Cancel && Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
				{
					ScriptLineTextBox textBox = sender as ScriptLineTextBox;
					string tempStr = textBox.GetClipboardText();

					if (string.IsNullOrEmpty(tempStr))
					{
						Win32.MessageBeep(Win32.BeepType.Exclamation);
						return;
					}

					if (textBox.SelectionLength == 0)
					{
						AddTextUndoRecord undoRecord = new AddTextUndoRecord();
						undoRecord.NewText = tempStr;
						undoRecord.SelectionStart = textBox.SelectionStart;
						undoRecord.NewSelectionStart = textBox.SelectionStart;
						undoRecord.NewSelectionLength = undoRecord.NewText.Length;
						undoRecord.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));

						m_undoStack.Add(undoRecord);

						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));

					}
					else
					{
						ReplaceTextUndoRecord undoRecord = new ReplaceTextUndoRecord();
						undoRecord.NewText = tempStr;
						undoRecord.OldText = textBox.SelectedText;
						undoRecord.TextStart = textBox.SelectionStart;
						undoRecord.SelectionStart = textBox.SelectionStart;
						undoRecord.NewSelectionStart = textBox.SelectionStart;
						undoRecord.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));
						undoRecord.SelectText = true;

						m_undoStack.Add(undoRecord);

						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));

					}
					m_LayoutAfterPaste = true;
				}
			}
		}

		/// <summary>
		/// Read-only or disabled boxes swallow all keys, which locks editing during playback.
		/// Delete, Backspace and Return are recorded here; ordinary characters are recorded in
		/// textBox_KeyPress.
		/// </summary>
		private void textBox_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			ScriptLineTextBox textBox = sender as ScriptLineTextBox;

			if (textBox == null || textBox.ReadOnly || !textBox.Enabled)
			{
				e.Handled = true;
				return;
			}

			if (!ApplicationController.Instance.ScriptController.IsRehearsing && !ApplicationController.Instance.ScriptController.IsRecording)
			{
				// Nothing is recorded when Backspace is at the start with no selection, or Delete
				// is at the end, since the key removes nothing there.
				if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
				{
					if (e.KeyCode == Keys.Back && textBox.SelectionLength == 0 && textBox.SelectionStart == 0)
					{
						return;
					}

					if (e.KeyCode == Keys.Delete && textBox.SelectionStart == textBox.Text.Length)
					{
						return;
					}

					PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
					OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
					if (!preUndoRedoRecordCreatedEventArgs.Cancel)
					{
						DeleteTextUndoRecord undoRecord = new DeleteTextUndoRecord();
						int selStart = textBox.SelectionStart;
						int selLength = textBox.SelectionLength;
						// With no selection one character goes: Backspace takes the one before the
						// caret, Delete the one after. A lone CR or LF is widened to the CR LF
						// pair; for "ab", CR LF, "cd" with the caret at 4, Backspace finds LF at
						// 3, moves the start to 2 and records CR LF.
						if (selLength == 0)
						{
							selLength = 1;
						}
						if (e.KeyCode == Keys.Back && textBox.SelectionStart > 0 && textBox.SelectionLength == 0)
						{
							selStart--;
						}

						undoRecord.DeletedText = textBox.Text.Substring(selStart, selLength);

						if (selLength == 1)
						{
							if (undoRecord.DeletedText == "\r")
							{
								undoRecord.DeletedText = "\r\n";
							}
							else if (undoRecord.DeletedText == "\n")
							{
								selStart--;
								undoRecord.DeletedText = "\r\n";
							}
						}

						undoRecord.NewSelectionStart = selStart;
						undoRecord.SelectionLength = textBox.SelectionLength;
						undoRecord.SelectionStart = textBox.SelectionStart;
						undoRecord.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));

						m_undoStack.Add(undoRecord);

						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
					}
				}
				else if (e.KeyCode == Keys.Return)
				{
					// Return inserts two characters, so it beeps and is swallowed when that would
					// pass MaxLength.
					if (textBox != null && textBox.Text.Length + 2 > textBox.MaxLength)
					{
						e.Handled = true;
						Win32.MessageBeep(Win32.BeepType.Exclamation);
						return;
					}

					PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
					OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
					if (!preUndoRedoRecordCreatedEventArgs.Cancel)
					{
						// Return is recorded as replacing the selection, possibly empty, with CR
						// LF; SelectText is set only when a selection existed, so undo reselects
						// the old text only then.
						ReplaceTextUndoRecord undoRecord = new ReplaceTextUndoRecord();
						undoRecord.NewText = "\r\n";
						undoRecord.OldText = textBox.SelectedText;
						undoRecord.TextStart = textBox.SelectionStart;
						undoRecord.SelectionStart = textBox.SelectionStart;
						undoRecord.NewSelectionStart = textBox.SelectionStart;
						undoRecord.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));
						if (textBox.SelectionLength > 0)
						{
							undoRecord.SelectText = true;
						}

						m_undoStack.Add(undoRecord);

						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
					}
				}
			}
		}

		/// <summary>
		/// Records typed printable characters, including whitespace and symbols. Carriage return is
		/// left to textBox_KeyDown, and keys while the left button is down in the box are not
		/// recorded. With no selection the record is an insertion, otherwise a replacement of the
		/// selected text.
		/// </summary>
		private void textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			ScriptLineTextBox textBox = sender as ScriptLineTextBox;

			if (textBox == null || textBox.ReadOnly || !textBox.Enabled)
			{
				e.Handled = true;
				return;
			}

			if (!ApplicationController.Instance.ScriptController.IsRehearsing && !ApplicationController.Instance.ScriptController.IsRecording)
			{
				if (char.IsLetterOrDigit(e.KeyChar) || char.IsPunctuation(e.KeyChar) || char.IsSeparator(e.KeyChar) || char.IsWhiteSpace(e.KeyChar) || char.IsSymbol(e.KeyChar))
				{
					if (e.KeyChar != '\r')
					{
						if (textBox.Text.Length + 1 > textBox.MaxLength)
						{
							Win32.MessageBeep(Win32.BeepType.Exclamation);
							return;
						}

						if (textBox.LeftMouseDown)
						{
							return;
						}

						PreUndoRedoRecordCreatedEventArgs preUndoRedoRecordCreatedEventArgs = new PreUndoRedoRecordCreatedEventArgs(true);
						OnPreUndoRecordCreated(preUndoRedoRecordCreatedEventArgs);
						if (!preUndoRedoRecordCreatedEventArgs.Cancel)
						{
							if (textBox.SelectionLength == 0)
							{
								AddTextUndoRecord undoRecord = new AddTextUndoRecord();
								undoRecord.NewText = e.KeyChar.ToString();
								undoRecord.SelectionStart = textBox.SelectionStart;
								undoRecord.NewSelectionStart = textBox.SelectionStart;
								undoRecord.NewSelectionLength = textBox.SelectionLength;
								undoRecord.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));

								m_undoStack.Add(undoRecord);

								OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
							}
							else
							{
								ReplaceTextUndoRecord undoRecord = new ReplaceTextUndoRecord();
								undoRecord.NewText = e.KeyChar.ToString();
								undoRecord.OldText = textBox.SelectedText;
								undoRecord.TextStart = textBox.SelectionStart;
								undoRecord.SelectionStart = textBox.SelectionStart;
								undoRecord.NewSelectionStart = textBox.SelectionStart;
								undoRecord.Index = Lines.IndexOf(Lines.ScriptLineOf(textBox));
								undoRecord.SelectText = true;

								m_undoStack.Add(undoRecord);

								OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
							}
						}
					}
				}
			}
		}

		#endregion

		#region Undo Records

		/// <summary>
		/// Undo record for a deletion: Perform reinserts DeletedText at NewSelectionStart and
		/// returns an AddTextUndoRecord that removes it again at the same start.
		/// </summary>
		class DeleteTextUndoRecord : IUndoRecord
		{
			private string m_deletedText;
			private int m_newSelectionStart;
			private int m_selectionLength;
			private int m_selectionStart;
			private int m_index;

			public string DeletedText
			{
				get { return m_deletedText; }
				set { m_deletedText = value; }
			}

			public int NewSelectionStart
			{
				get { return m_newSelectionStart; }
				set { m_newSelectionStart = value; }
			}

			public int SelectionLength
			{
				get { return m_selectionLength; }
				set { m_selectionLength = value; }
			}

			public int SelectionStart
			{
				get { return m_selectionStart; }
				set { m_selectionStart = value; }
			}
			
			public int Index
			{
				get { return m_index; }
				set { m_index = value; }
			}
			
			public IUndoRecord Perform(IUndoRedo control)
			{
				ScriptBox scriptBox = control as ScriptBox;
				ScriptLineTextBox textBox = (Index < scriptBox.Lines.Count) ? scriptBox.Lines[Index].TextBox : null;

				if (textBox == null)
				{
					throw new Exception("TextBox not Found");
				}

				textBox.Text = textBox.Text.Insert(NewSelectionStart, DeletedText);
				textBox.SelectionStart = SelectionStart;
				
				// Multi-character text restores the old selection; a single character only moves
				// the caret one past SelectionStart. For Delete of "b" in "abc" with the caret at
				// 1, undo inserts "b" at 1 and leaves the caret at 2.
				if (DeletedText.Length > 1)
				{
					textBox.SelectionLength = SelectionLength;
				}
				else
				{
					textBox.SelectionStart += 1;
				}
				
				textBox.Focus();

				return new AddTextUndoRecord() {NewSelectionLength = SelectionLength, NewSelectionStart = SelectionStart, NewText = DeletedText, SelectionStart = NewSelectionStart, Index = Index};
			}
		}
		
		/// <summary>
		/// Undo record for an insertion: Perform removes NewText.Length characters at
		/// SelectionStart, puts the caret there, and returns a DeleteTextUndoRecord that reinserts
		/// them.
		/// </summary>
		class AddTextUndoRecord : IUndoRecord
		{
			private int m_newSelectionLength;
			private int m_newSelectionStart;
			private string m_newText;
			private int m_selectionStart;
			private int m_index;

			public int NewSelectionLength
			{
				get { return m_newSelectionLength; }
				set { m_newSelectionLength = value; }
			}

			public int NewSelectionStart
			{
				get { return m_newSelectionStart; }
				set { m_newSelectionStart = value; }
			}

			public string NewText
			{
				get { return m_newText; }
				set { m_newText = value; }
			}

			public int SelectionStart
			{
				get { return m_selectionStart; }
				set { m_selectionStart = value; }
			}

			public int Index
			{
				get { return m_index; }
				set { m_index = value; }
			}

			public IUndoRecord Perform(IUndoRedo control)
			{
				ScriptBox scriptBox = control as ScriptBox;
				ScriptLineTextBox textBox = (Index < scriptBox.Lines.Count) ? scriptBox.Lines[Index].TextBox : null;

				if (textBox == null)
				{
					throw new Exception("TextBox not found");
				}

				textBox.Text = textBox.Text.Remove(SelectionStart, NewText.Length);
				textBox.SelectionStart = SelectionStart;
				textBox.Focus();

				DeleteTextUndoRecord record = new DeleteTextUndoRecord();

				record.DeletedText = NewText;
				record.NewSelectionStart = SelectionStart;
				// A reinserted line break gets SelectionLength 0, so redoing it leaves a plain
				// caret instead of selecting the CR LF.
				if (NewText.CompareTo("\r\n") == 0)
				{
					record.SelectionLength = 0;
				}
				else
				{
					record.SelectionLength = NewText.Length;
				}
				record.SelectionStart = NewSelectionStart;
				record.Index = Index;

				return record;
			}
		}

		/// <summary>
		/// Undo record for a replacement: Perform removes NewText.Length characters at TextStart,
		/// puts OldText back, and returns a record with the texts swapped and SelectText flipped.
		/// Typing "X" over "b" in "abc" gives "aXc"; undo restores "abc" with "b" selected, and
		/// redo gives "aXc" with the caret at 2.
		/// </summary>
		class ReplaceTextUndoRecord : IUndoRecord
		{
			private string m_oldText;
			private string m_newText;
			private int m_textStart;
			private int m_selectionStart;
			private int m_newSelectionStart;
			private int m_index;
			private bool m_selectText;

			public string OldText
			{
				get { return m_oldText; }
				set { m_oldText = value; }
			}

			public string NewText
			{
				get { return m_newText; }
				set { m_newText = value; }
			}

			public int TextStart
			{
				get { return m_textStart; }
				set { m_textStart = value; }
			}

			public int SelectionStart
			{
				get { return m_selectionStart; }
				set { m_selectionStart = value; }
			}

			public int NewSelectionStart
			{
				get { return m_newSelectionStart; }
				set { m_newSelectionStart = value; }
			}

			public int Index
			{
				get { return m_index; }
				set { m_index = value; }
			}

			public bool SelectText
			{
				get { return m_selectText; }
				set { m_selectText = value; }
			}

			public IUndoRecord Perform(IUndoRedo control)
			{
				ScriptBox scriptBox = control as ScriptBox;
				ScriptLineTextBox textBox = (Index < scriptBox.Lines.Count) ? scriptBox.Lines[Index].TextBox : null;

				if (textBox == null)
				{
					throw new Exception("TextBox not found");
				}

				string text = textBox.Text;
				text = text.Remove(TextStart, NewText.Length);
				text = text.Insert(TextStart, OldText);
				textBox.Text = text;

				if (SelectText)
				{
					textBox.SelectionStart = SelectionStart;
					textBox.SelectionLength = OldText.Length;
				}
				else
				{
					textBox.SelectionStart = SelectionStart + OldText.Length;
				}

				textBox.Focus();

				return new ReplaceTextUndoRecord() { 
					NewText = OldText, OldText = NewText, TextStart = TextStart, 
					SelectionStart = NewSelectionStart, NewSelectionStart = SelectionStart, 
					Index = Index, SelectText = !SelectText
				};
			}
		}

		/// <summary>
		/// Undo record that runs InsertScriptLine with its own fields and then restacks;
		/// RemoveReturnsBefore and RemoveReturnsAfter say whether breaks at the new boundaries are
		/// stripped.
		/// </summary>
		class InsertScriptLineUndoRecord : IUndoRecord
		{
			private ScriptActor m_actor;
			private int m_index;
			private int m_selectionStart;
			private int m_selectionLength;
			private ScriptBox.ScriptLineInsertType m_insertType;
			private bool m_returnsRemovedBefore;
			private bool m_returnsRemovedAfter;
		
			public ScriptActor Actor
			{
				get { return m_actor; }
				set { m_actor = value; }
			}

			public int Index
			{
				get { return m_index; }
				set { m_index = value; }
			}

			public int SelectionStart
			{
				get { return m_selectionStart; }
				set { m_selectionStart = value; }
			}

			public int SelectionLength
			{
				get { return m_selectionLength; }
				set { m_selectionLength = value; }
			}

			public ScriptBox.ScriptLineInsertType InsertType
			{
				get { return m_insertType; }
				set { m_insertType = value; }
			}

			public bool RemoveReturnsBefore
			{
				get { return m_returnsRemovedBefore; }
				set { m_returnsRemovedBefore = value; }
			}

			public bool RemoveReturnsAfter
			{
				get { return m_returnsRemovedAfter; }
				set { m_returnsRemovedAfter = value; }
			}
			

			public IUndoRecord Perform(IUndoRedo control)
			{
				ScriptBox scriptBox = control as ScriptBox;
				ScriptBox.RemoveScriptLineUndoRecord record = scriptBox.InsertScriptLine(this);
				scriptBox.layoutPanel(true, false);

				return record;
			}
		}

		/// <summary>
		/// Undo record that runs RemoveScriptLine. LineIndexDeleted is -1 unless a line was
		/// deleted, and SelectionPasted counts moved text plus its CR LF. The two counts give how
		/// many CR LF pairs the forward edit stripped, and ReturnsRemovedFromIndex whether they
		/// came from the indexed line.
		/// </summary>
		class RemoveScriptLineUndoRecord : IUndoRecord
		{
			private ScriptActor m_actor;
			private int m_index;
			private ScriptBox.ScriptLineInsertType m_insertType;
			private int m_lineIndexDeleted;
			private int m_selectionPasted;
			private int m_returnsRemovedBefore;
			private int m_returnsRemovedAfter;
			private bool m_returnsRemovedFromIndex;
			
			public ScriptActor Actor
			{
				get { return m_actor; }
				set { m_actor = value; }
			}

			public int Index
			{
				get { return m_index; }
				set { m_index = value; }
			}

			public ScriptBox.ScriptLineInsertType InsertType
			{
				get { return m_insertType; }
				set { m_insertType = value; }
			}

			public int LineIndexDeleted
			{
				get { return m_lineIndexDeleted; }
				set { m_lineIndexDeleted = value; }
			}

			public int SelectionPasted
			{
				get { return m_selectionPasted; }
				set { m_selectionPasted = value; }
			}

			public int ReturnsRemovedBefore
			{
				get { return m_returnsRemovedBefore; }
				set { m_returnsRemovedBefore = value; }
			}

			public int ReturnsRemovedAfter
			{
				get { return m_returnsRemovedAfter; }
				set { m_returnsRemovedAfter = value; }
			}

			public bool ReturnsRemovedFromIndex
			{
				get { return m_returnsRemovedFromIndex; }
				set { m_returnsRemovedFromIndex = value; }
			}

			public IUndoRecord Perform(IUndoRedo control)
			{
				ScriptBox scriptBox = control as ScriptBox;
				ScriptBox.InsertScriptLineUndoRecord record = scriptBox.RemoveScriptLine(this);
				scriptBox.layoutPanel(true, false);

				return record;
			}
		}

		/// <summary>
		/// Undo record for one text size step; Perform steps in the stored direction and returns a
		/// record for the opposite step.
		/// </summary>
		class ResizeScriptText : IUndoRecord
		{
			private bool m_sizeSmaller;
			
			public bool SizeSmaller
			{
				get { return m_sizeSmaller; }
				set { m_sizeSmaller = value; }
			}

			public IUndoRecord Perform(IUndoRedo control)
			{
				ScriptBox scriptBox = control as ScriptBox;
				scriptBox.ScriptTextResize(SizeSmaller);
				return new ScriptBox.ResizeScriptText(){SizeSmaller = !SizeSmaller};
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// disposing is true only on an explicit Dispose call, when managed components may be
			// released.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.panel = new System.Windows.Forms.Panel();
			this.vScrollBar = new System.Windows.Forms.VScrollBar();
			this.textArrow2 = new Evdador.Podium.Controls.ScriptLinePictureBox();
			this.textArrow1 = new Evdador.Podium.Controls.ScriptLinePictureBox();
			this.actorArrow2 = new Evdador.Podium.Controls.ScriptLinePictureBox();
			this.actorArrow1 = new Evdador.Podium.Controls.ScriptLinePictureBox();
			this.panel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.textArrow2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textArrow1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actorArrow2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actorArrow1)).BeginInit();
			this.SuspendLayout();
			// 
			// panel
			// 
			this.panel.Controls.Add(this.vScrollBar);
			this.panel.Controls.Add(this.textArrow2);
			this.panel.Controls.Add(this.textArrow1);
			this.panel.Controls.Add(this.actorArrow2);
			this.panel.Controls.Add(this.actorArrow1);
			this.panel.Cursor = System.Windows.Forms.Cursors.IBeam;
			this.panel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel.Location = new System.Drawing.Point(0, 0);
			this.panel.Name = "panel";
			this.panel.Size = new System.Drawing.Size(664, 424);
			this.panel.TabIndex = 0;
			this.panel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
			this.panel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_MouseMove);
			this.panel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel_MouseUp);
			// 
			// vScrollBar
			// 
			this.vScrollBar.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.vScrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.vScrollBar.Location = new System.Drawing.Point(647, 0);
			this.vScrollBar.Name = "vScrollBar";
			this.vScrollBar.Size = new System.Drawing.Size(17, 424);
			this.vScrollBar.TabIndex = 1;
			this.vScrollBar.Visible = false;
			this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
			// 
			// textArrow2
			// 
			this.textArrow2.Location = new System.Drawing.Point(447, 0);
			this.textArrow2.Name = "textArrow2";
			this.textArrow2.Size = new System.Drawing.Size(17, 17);
			this.textArrow2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.textArrow2.TabIndex = 0;
			this.textArrow2.TabStop = false;
			this.textArrow2.Visible = false;
			this.textArrow2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
			// 
			// textArrow1
			// 
			this.textArrow1.Location = new System.Drawing.Point(152, 0);
			this.textArrow1.Name = "textArrow1";
			this.textArrow1.Size = new System.Drawing.Size(17, 17);
			this.textArrow1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.textArrow1.TabIndex = 0;
			this.textArrow1.TabStop = false;
			this.textArrow1.Visible = false;
			this.textArrow1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
			// 
			// actorArrow2
			// 
			this.actorArrow2.Location = new System.Drawing.Point(135, 0);
			this.actorArrow2.Name = "actorArrow2";
			this.actorArrow2.Size = new System.Drawing.Size(17, 17);
			this.actorArrow2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.actorArrow2.TabIndex = 0;
			this.actorArrow2.TabStop = false;
			this.actorArrow2.Visible = false;
			this.actorArrow2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
			// 
			// actorArrow1
			// 
			this.actorArrow1.Location = new System.Drawing.Point(0, 0);
			this.actorArrow1.Name = "actorArrow1";
			this.actorArrow1.Size = new System.Drawing.Size(17, 17);
			this.actorArrow1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.actorArrow1.TabIndex = 0;
			this.actorArrow1.TabStop = false;
			this.actorArrow1.Visible = false;
			this.actorArrow1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_MouseDown);
			// 
			// ScriptBox
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.AutoScroll = true;
			this.Controls.Add(this.panel);
			this.Name = "ScriptBox";
			this.Size = new System.Drawing.Size(664, 424);
			this.panel.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.textArrow2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textArrow1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actorArrow2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actorArrow1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		
		/// <summary>
		/// Clicking an actor name focuses its line and selects all of its text; a button not found
		/// in Lines is ignored.
		/// </summary>
		private void actorNameButton_Click(object sender, EventArgs e)
		{
			RoundTextButton actorButton = sender as RoundTextButton;
			ScriptLine line = Lines.ScriptLineOf(actorButton);

			if (line != null)
			{
				line.TextBox.Select();
				line.TextBox.SelectAll();
			}
		}

		/// <summary>
		/// Moves every button and box by the scroll difference instead of restacking; going from
		/// 100 to 160 moves everything up 60 px. textBox_TextBoxScroll also calls it after
		/// clamping.
		/// </summary>
		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			this.SuspendLayout();
			foreach(ScriptLine line in Lines)
			{
				if(line.ActorButton != null)
				{
					line.ActorButton.Top -= ( e.NewValue - e.OldValue);
				}
				if(line.TextBox != null)
				{
					line.TextBox.Top -= (e.NewValue - e.OldValue);
				}
			}
			this.ResumeLayout();
		}

		/// <summary>
		/// Releases the images currently shown by the arrows before new ones are assigned.
		/// </summary>
		private void DisposeArrowImages()
		{
			ScriptLinePictureBox[] arrows = { actorArrow1, actorArrow2, textArrow1, textArrow2 };
			foreach (ScriptLinePictureBox arrow in arrows)
			{
				// The reference is cleared before disposal, so the picture box never holds a
				// disposed image.
				Image old = arrow.Image;
				arrow.Image = null;
				if (old != null)
				{
					old.Dispose();
				}
			}
		}

		/// <summary>
		/// Loads the rehearsal arrow images from resource bytes, disposing the previous ones first,
		/// and starts playback. The streams stay open, as Image.FromStream requires for the image's
		/// lifetime.
		/// </summary>
		private void ScriptController_RehearsalStart(object sender, EventArgs e)
		{
			DisposeArrowImages();
			actorArrow1.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RehearsalRight));
			actorArrow2.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RehearsalLeft));
			textArrow1.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RehearsalRight));
			textArrow2.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RehearsalLeft));
			Play();
		}

		/// <summary>
		/// Recording starts only on content that Lines.IsScript accepts. After Play moves to the
		/// first non-empty line, a progress tracker starts with that line's actor.
		/// </summary>
		private void ScriptController_RecordingStart(object sender, EventArgs e)
		{
			if (Lines.IsScript())
			{
				DisposeArrowImages();
				actorArrow1.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RecordingRight));
				actorArrow2.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RecordingLeft));
				textArrow1.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RecordingRight));
				textArrow2.Image = Image.FromStream(new System.IO.MemoryStream(Properties.Resources.RecordingLeft));
				Play();

				ScriptLine line = Lines.ScriptLineOf(CurrentTextBox);
				if (m_currentTextBox.Visible && line != null)
				{
					m_scriptProgress = new ScriptProgress(line.Actor);
				}
			}
		}

		/// <summary>
		/// Leaves playback, then hands the tracker's highlight list to the stop arguments and drops
		/// the tracker.
		/// </summary>
		private void ScriptController_StopPlaying(object sender, EventArgs e)
		{
			Stop();

			if(e != null)
			{
				StopScriptEventArgs stopEventArgs = ((StopScriptEventArgs)e);

				if (stopEventArgs != null && m_scriptProgress != null)
				{
					stopEventArgs.ProgressHighlightList = m_scriptProgress.ToHighlightList();
					m_scriptProgress = null;
				}
			}
		}

		private void ScriptController_RecordingPaused(object sender, EventArgs e)
		{
			this.ScriptRecordingPaused();
		}

		private void ScriptController_RecordingResumed(object sender, EventArgs e)
		{
			this.ScriptRecordingResumed();
		}

		/// <summary>
		/// Resets the print position, then previews or prints. Preview sets m_skipPrintDialog so
		/// the first BeginPrint, which renders the preview, shows no dialog. An invalid printer is
		/// traced and reported in a message box.
		/// </summary>
		public void Print(bool preview)
		{
			scriptLineToPrint = 0;
			printOffset = 0;

			try
			{
				if (preview)
				{
					using (PrintPreviewDialog printPreviewDialog = new PrintPreviewDialog())
					{
						printPreviewDialog.Document = m_printDocument;
						printPreviewDialog.WindowState = FormWindowState.Maximized;
						m_skipPrintDialog = true;
						printPreviewDialog.ShowDialog();
					}
				}
				else
				{
					PrintDialog printDialog = new PrintDialog();
					printDialog.Document = m_printDocument;
					DialogResult dr = printDialog.ShowDialog();

					if (dr == DialogResult.OK)
					{
						m_printDocument.Print();
					}
				}
			}
			catch (InvalidPrinterException ex)
			{
				Trace.WriteLine(ex, TraceLevel.Error);

				string msg = string.Format(Sr.GetString("PrintingErrorText"), ex.Message);

				MessageBox.Show(this, msg, Sr.GetString("PrintingErrorTitle"), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// One-shot flag consumed by the next BeginPrint; once it is cleared, a print started from
		/// the preview window shows the print dialog.
		/// </summary>
		private bool m_skipPrintDialog = false;

		// occurs just before the document is printed (after the dialog shows up)
		private void printDoc_BeginPrint(object sender, PrintEventArgs e)
		{
			// Unless skipped, a print dialog is shown, and a result other than OK cancels the job.
			if (m_skipPrintDialog)
			{
				m_skipPrintDialog = false;
				return;
			}

			// show the print dialog
			PrintDialog printDialog = new PrintDialog();
			printDialog.Document = m_printDocument;
			DialogResult dr = printDialog.ShowDialog();
			if (dr != DialogResult.OK)
			{
				e.Cancel = true;
			}
		}

		// occurs when a page is about to be printed
		private void printDoc_PrintPage(object sender, PrintPageEventArgs e)
		{
			// Prints lines from scriptLineToPrint, with the actor name in the left 20% and the
			// text in a column 80% of the margin width starting at 20%. Each line advances yOffset
			// by its text height plus one font height of spacing. A line leaving the page is
			// clipped at the bottom margin and printed again on the next page, shifted up by
			// printOffset.
			ScriptLine line = m_lines[this.scriptLineToPrint];

			Rectangle marginBounds = e.MarginBounds;
			int yOffset = marginBounds.Top;
			// printOffset from the previous page moves the start up, so the part of a split line
			// already printed falls above the clip.
			if (printOffset != 0)
			{
				yOffset -= printOffset;
				printOffset = 0;
			}

			// Clipping to the margins hides that already printed part and anything below the
			// bottom margin.
			e.Graphics.Clip = new Region(marginBounds);
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

			while (line != null)
			{
				// print the actor name and the text of each line
				ScriptLineTextBox textbox = line.TextBox;
				RoundTextButton actorbtn = line.ActorButton;

				if (textbox != null)
				{
					int txtWidth = (int)(marginBounds.Width * 0.8f);
					int txtXPos = (int)(marginBounds.Width * TextBoxStartPosition);
					int txtHeight = (int)e.Graphics.MeasureString(textbox.Text, textbox.Font, txtWidth).Height;
					int actWidth = txtXPos;
					int actHeight = (int)e.Graphics.MeasureString(actorbtn.Text, actorbtn.Font, actWidth).Height;
					int actXpos = marginBounds.Left + txtXPos;
					int actYPos = yOffset;
					yOffset += txtHeight + textbox.Font.Height;

					//Cut off lines that fall off page
					if (yOffset > marginBounds.Bottom)
					{
						// Counts whole text lines that fit above the bottom margin; the division
						// is integer, so 60 px left at 25 px per line gives 2, a 50 px printed
						// part and printOffset 50. If none fit, the line moves to the next page
						// unprinted.
						double numOfLines = (marginBounds.Bottom - actYPos) / textbox.Font.Height;
						txtHeight = (int)Math.Floor(numOfLines * textbox.Font.Height);
						printOffset = txtHeight;
						if (txtHeight == 0)
						{
							e.HasMorePages = true;
							return;
						}
					}

					// actRect holds the line text in the right column, and txtRect the actor name
					// in the left column.
					RectangleF actRect = new RectangleF(actXpos, actYPos, txtWidth, txtHeight);
					RectangleF txtRect = new RectangleF(marginBounds.Left, actYPos, actWidth, actHeight);
					using (SolidBrush drawingBrush = new SolidBrush(textbox.ForeColor))
					{
						using (StringFormat format = new StringFormat())
						{
							format.Trimming = StringTrimming.Word;
							e.Graphics.DrawString(actorbtn.Text, actorbtn.Font, drawingBrush, txtRect, format);
							e.Graphics.DrawString(textbox.Text, textbox.Font, drawingBrush, actRect, format);
						}
					}

					// scriptLineToPrint is left unchanged, so the next page starts with this cut
					// line.
					if (yOffset > marginBounds.Bottom)
					{
						e.HasMorePages = true;
						return; // page is full
					}
				}

				// After the last line the index returns to 0 and HasMorePages stays false, which
				// ends the job and leaves it ready for the next print.
				scriptLineToPrint++;
				if (scriptLineToPrint < m_lines.Count)
				{
					line = m_lines[this.scriptLineToPrint];
				}
				else
				{
					scriptLineToPrint = 0;
					line = null;
				}
			}
		}
	}
}
