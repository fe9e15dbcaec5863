/*
 * Multiline text box for one line of a script, placed in a panel whose parent is a ScriptBox. It
 * grows its height to fit its text and draws a dashed marker line on request. It auto-scrolls the
 * script while a selection is dragged past the panel, and moves focus between neighbouring script
 * lines with the arrow keys. While the script controller is rehearsing or recording, it hides the
 * caret, swallows editing keys and clicks, and turns clicks and Up, Down or Space into moves of
 * the playing line. Cut, paste and undo run through window messages so the script hears of them;
 * on Mono those messages are sent and acted on here.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;
using Evdador.Podium.Controller;
using Evdador.Forms;
using TextBox = System.Windows.Forms.TextBox;

namespace Evdador.Podium.Controls
{
	internal class ScriptLineTextBox : TextBox
	{
		#region class members

		private const int EM_GETSEL = 0x00B0;
		private const int EM_SETSEL = 0x00B1;

		/// <summary>
		/// When true, WndProc draws a dashed marker after each paint at line lineToPaint, or below
		/// the last visible line when that line is missing.
		/// </summary>
		private bool paintLine;
		private int lineToPaint;
		/// <summary>
		/// Height of a measured sample string, set in OnFontChanged. GetSize uses it for an empty
		/// box and when line spacing cannot be measured.
		/// </summary>
		private float fontHeightPrecise;

		private int m_oldSelectionStart;
		private int m_oldSelectionLength;
		/// <summary>
		/// Selection length last seen in a get- or set-selection message, so RefreshUI runs only
		/// when the length changes.
		/// </summary>
		private int m_privateOldSelectionLength;
		/// <summary>
		/// Counts successful HideCaret calls since the box last got focus.
		/// </summary>
		private int m_caretHiddenCount;

		private Timer m_timer;
		/// <summary>
		/// True from a left press until the next left release.
		/// </summary>
		private bool m_leftMouseDown;

		#endregion

		#region Constructors

		public ScriptLineTextBox(float fontSize):base()
		{
			BackColor = System.Drawing.SystemColors.Window;

			HideSelection = false;
			Name = "TextBox";
			ScrollBars = ScrollBars.None;
			Font = new Font(ApplicationFonts.Instance.Font.FontFamily, fontSize);
			TabIndex = 0;
			Multiline = true;

			MouseMove += new MouseEventHandler(ScriptLineTextBox_MouseMove);

			// Drives drag auto-scroll every 100 ms. MouseMove starts and stops it, and OnMouseUp
			// always stops it.
			m_timer = new Timer();
			m_timer.Interval = 100;
			m_timer.Tick += new EventHandler(Timer_Tick);
		}

		#endregion

		#region Events

		#region Delegates

		public event EventHandler TextPasted;
		
		public event EventHandler TextCut;

		public event TextBoxScrollEventHandler TextBoxScroll;
		
		#endregion
		#endregion

		#region Properties

		public bool PaintLine
		{
			get
			{
				return paintLine;
			}
			set
			{
				paintLine = value;
			}

		}

		public int LineToPaint
		{	
			get
			{
				return lineToPaint;
			}
			set
			{
				lineToPaint = value;
			}
		}

		public float FontHeightPrecise
		{
			get
			{
				return fontHeightPrecise;
			}
			set
			{
				fontHeightPrecise = value;
			}
		}

		/// <summary>
		/// Whole-pixel font height, which WndProc adds to place the marker below the last visible
		/// line.
		/// </summary>
		public int FontHeightInprecise
		{
			get
			{
				return this.Font.Height;
			}
		}

		public int CaretHiddenCount
		{
			get
			{
				return m_caretHiddenCount;
			}
		}

		public int OldSelectionStart
		{
			get
			{
				return m_oldSelectionStart;
			}
			set
			{
				m_oldSelectionStart = value;
			}
		}

		public int OldSelectionLength
		{
			get
			{
				return m_oldSelectionLength;
			}
			set
			{
				m_oldSelectionLength = value;
			}
		}

		public Timer TickTimer
		{
			get
			{
				return m_timer;
			}
		}

		public bool LeftMouseDown
		{
			get
			{
				return m_leftMouseDown;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Only a successful hide bumps the count.
		/// </summary>
		public void HideCaret()
		{
			if(Win32.HideCaret(this.Handle))
			{
				m_caretHiddenCount++;
			}
		}

		/// <summary>
		/// Lines count from 0, as GetFirstCharIndexFromLine takes them; Mono counts them from 1
		/// here.
		/// </summary>
		public override int GetLineFromCharIndex(int index)
		{
			return base.GetLineFromCharIndex(index) - (s_mono ? 1 : 0);
		}

		/// <summary>
		/// Line under the client area's top-left corner, which is the first visible line.
		/// </summary>
		public int GetFirstLine() 
		{
			Point pos = new Point(0, 0); 
			int index = this.GetCharIndexFromPosition(pos);
			int lineNumber = this.GetLineFromCharIndex (index); 

			return lineNumber;
		}

		/// <summary>
		/// Line under the box's bottom-right corner, which is the last line the box shows.
		/// </summary>
		public int GetLastLine()
		{
			Point pos = new Point(this.Width, this.Height); 
			int index = this.GetCharIndexFromPosition(pos);
			int lineNumber = this.GetLineFromCharIndex (index); 

			return lineNumber;
		}

		/// <summary>
		/// This method finds the required height of the textbox, assuming that the font size
		/// does not change, and that the lines do not get clipped across textbox edges.
		/// </summary>
		/// <returns>The size of the text box to take the text contained, with no vertical clipping.</returns>
		public Size GetSize() 
		{
			SizeF size = new SizeF((float)this.Width, 0);
			// Zero-based line of the last character. Zero means the text is empty or on one line,
			// and the box then gets two font heights.
			int numberOfLines = this.GetLineFromCharIndex(this.Text.Length);

			if(numberOfLines == 0)
			{
				size.Height = FontHeightPrecise * 2;
			}
			else
			{
				// locate final line in the text
		
				int lineIndex = numberOfLines - 1;
			
				// Walks forward until GetFirstCharIndexFromLine reports -1 for a missing line,
				// then adds one more. Example: three lines give numberOfLines 2, so lineIndex
				// starts at 1, stops at 3 and becomes 4.
				while(GetFirstCharIndexFromLine(lineIndex) != -1)
				{
					lineIndex++;
				}

				// Having located final line, we go back to the next line which returned a valid
				// charIndex

				lineIndex++;
		
				int pos0 = GetFirstCharIndexFromLine(0);
				int pos1 = GetFirstCharIndexFromLine(1);

				if(((pos0 != -1) && (pos1 != -1)))
				{
					Point pos0Point = GetPositionFromCharIndex(pos0);
					Point pos1Point = GetPositionFromCharIndex(pos1);

					float diff = pos1Point.Y - pos0Point.Y;

					if(diff < 0)
					{
						diff = diff + 65536;
					}
					else if(diff == 0)
					{
						diff = FontHeightPrecise;
					}
						
					size.Height = diff*lineIndex;
				}
				else
				{
					// With no second line start to measure, the height is the line count plus two,
					// times FontHeightPrecise.
					size.Height = (numberOfLines + 2)*FontHeightPrecise;
				}
			}

			return size.ToSize();
		}

		private void ScriptLineTextBox_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Only while editing, a left-button drag starts the scroll timer once the box reaches
			// above or below the parent panel's visible area. It stops the timer when the box fits
			// inside.
			if(!((ApplicationController.Instance.ScriptController.IsRehearsing == true) ||
				 (ApplicationController.Instance.ScriptController.IsRecording == true)))
			{
				if(e.Button == MouseButtons.Left)
				{
					int selectionLength = this.SelectionLength;

					Rectangle parentLocation = new Rectangle();
					parentLocation = this.Parent.RectangleToScreen(this.Parent.ClientRectangle);

					Rectangle textBoxLocation = new Rectangle();
					textBoxLocation = this.RectangleToScreen(this.ClientRectangle);

					if((textBoxLocation.Bottom > parentLocation.Bottom) ||
						(textBoxLocation.Top < parentLocation.Top))
					{
						if(!m_timer.Enabled)
						{
							m_timer.Start();
						}
					}
					else
					{
						if (m_timer.Enabled)
						{
							m_timer.Stop();
						}
					}
				}
			}
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			Panel panel = this.Parent as Panel;
			ScriptBox scriptBox = panel.Parent as ScriptBox;

			if (scriptBox != null)
			{
				Rectangle parentLocation = new Rectangle();
				parentLocation = this.Parent.RectangleToScreen(this.Parent.ClientRectangle);

				Rectangle textBoxLocation = new Rectangle();
				textBoxLocation = this.RectangleToScreen(this.ClientRectangle);

				int oldScrollValue = scriptBox.ScrollValue;
				int newScrollValue = scriptBox.ScrollValue;

				// The scroll step equals how far the cursor is past the panel edge. Example: a
				// cursor 30 pixels below the bottom adds 30 to ScrollValue, but only when the box
				// also overhangs the bottom; scrolling up works the same way at the top.
				if(textBoxLocation.Bottom > parentLocation.Bottom)
				{
					if(Cursor.Position.Y > parentLocation.Bottom)
					{
						newScrollValue = newScrollValue + (Cursor.Position.Y - parentLocation.Bottom);
					}
				}

				if(textBoxLocation.Top < parentLocation.Top)
				{
					if(Cursor.Position.Y < parentLocation.Top)
					{
						newScrollValue = newScrollValue - (parentLocation.Top - Cursor.Position.Y);
					}
				}
				
				// TextBoxScroll is raised only when the value would change, carrying the old and
				// new values as a small-increment scroll.
				if(oldScrollValue != newScrollValue)
				{
					ScrollEventArgs scrollEventArgs = new ScrollEventArgs(ScrollEventType.SmallIncrement, oldScrollValue, newScrollValue);
					this.OnTextBoxScroll(scrollEventArgs);
				}
			}
		}

		public string GetClipboardText()
		{
			// Missing clipboard text becomes empty in NormaliseText, which then trims it to fit
			// MaxLength.
			object data = Clipboard.GetDataObject().GetData(DataFormats.Text);
			string text = data != null ? data.ToString() : null;
			return NormaliseText(text);
		}

		private string NormaliseText(string text)
		{
			if (text == null) 
			{
				text = string.Empty; 
			}

			// The length count treats the selection as replaced. Example: MaxLength 100, text 90,
			// selection 5 and clipboard 20 give 105, so the last 5 clipboard characters are
			// dropped.
			int numCharsInResult = (text.Length + this.Text.Length) - this.SelectionLength;
			if (numCharsInResult > this.MaxLength ) 
			{
				int numExtraChars = numCharsInResult - this.MaxLength; 
				text = text.Remove(text.Length - numExtraChars);
			}

			return text; 
		}

		#region virtual event methods

		protected virtual void OnTextPasted(EventArgs e)
		{
			if (TextPasted != null)
				TextPasted(this, e);
		}

		protected virtual void OnTextCut(EventArgs e)
		{
			if (TextCut != null)
				TextCut(this, e);
		}

		protected virtual void OnTextBoxScroll(ScrollEventArgs e)
		{
			if (TextBoxScroll != null)
				TextBoxScroll(this, e);
		}

		#endregion

		protected override void OnGotFocus(EventArgs e)
		{
			// Records this box as the ScriptBox's current one and resets the hide count. When idle
			// it relays out the panel; while playing it hides the caret instead. The base call
			// comes after this state is set.
			Panel panel = this.Parent as Panel;
			ScriptBox scriptBox = panel != null ? panel.Parent as ScriptBox : null;

			if (scriptBox != null)
			{
				scriptBox.CurrentTextBox = this;
				m_caretHiddenCount = 0;

				if((ApplicationController.Instance.ScriptController.IsRehearsing == false)
					&& (ApplicationController.Instance.ScriptController.IsRecording == false))
				{
					scriptBox.layoutPanel(false, false);
				}
				else
				{
					HideCaret();
				}
			}
			base.OnGotFocus(e);
		}

		/// <summary>
		/// We override this method to ensure that the text box is wide enough to accomodate
		/// text in the font being used.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);

			using (Graphics g  = this.CreateGraphics())
			{
				SizeF size = new SizeF();					
				// Capitals and descenders are measured together so FontHeightPrecise covers the
				// tallest glyphs.
				size = g.MeasureString("MMYYyy", this.Font, this.Width);		// Arial 'E' is taller than 'M'
																			// Arial 'y' is taller than 'Y'
					
				this.FontHeightPrecise = size.Height;
				this.FontHeight = Convert.ToInt32(size.Height);
			}
		}

		/// <summary>
		/// We override this method to ensure that the text box size can accomodate the text
		/// inside it.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnTextChanged(EventArgs e)
		{
			// The height is fitted before base.OnTextChanged raises TextChanged, so handlers see
			// the new height.
			Size size = GetSize();

			if (size.Height != this.Height)
			{
				this.Height = size.Height;
			}

			base.OnTextChanged(e);
		}
		
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			// Update the UI at top of main window.

			ApplicationController.Instance.RefreshUI();

			if(e.Button == MouseButtons.Left)
			{
				m_leftMouseDown = true;
			}
		}
		
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs mevent)
		{
			base.OnMouseUp(mevent);

			// Releasing any button ends drag auto-scroll; only a left release clears
			// m_leftMouseDown.
			if(m_timer.Enabled)
			{
				m_timer.Stop();
			}

			if(m_leftMouseDown == true)
			{
				if(mevent.Button == MouseButtons.Left)
				{
					m_leftMouseDown = false;
				}
			}
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			/// ** NOTE: The Undo command is dealt with in the WNDProc of this text box, due to the fact that the default 
			/// action for the shortcut is being processed before this method can intervene.

			if(keyData == (Keys.Control | Keys.A))
			{
				// Ctrl+A is taken here only when something is left to select and the script is
				// idle; otherwise default processing runs.
				if((SelectionLength != Text.Length) && (Text.Length != 0) && 
					(((ApplicationController.Instance.ScriptController.IsRehearsing == false)) && 
					(ApplicationController.Instance.ScriptController.IsRecording == false)))
				{
					SelectAll();
					return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		#region WNDProc

		/// <summary>
		/// True on Mono, detected by the presence of the Mono.Runtime type.
		/// </summary>
		private static readonly bool s_mono = Type.GetType("Mono.Runtime") != null;

		/// <summary>
		/// Cuts through WM_CUT, which tells the script of the cut; Mono's own Cut sends no message.
		/// </summary>
		public new void Cut()
		{
			Win32.SendMessage(Handle, Win32.Message.Cut, IntPtr.Zero, IntPtr.Zero);
		}

		/// <summary>
		/// Pastes through WM_PASTE, which tells the script of the paste; Mono's own Paste sends no
		/// message.
		/// </summary>
		public new void Paste()
		{
			Win32.SendMessage(Handle, Win32.Message.Paste, IntPtr.Zero, IntPtr.Zero);
		}

		protected override void WndProc(ref Message m)
		{

			// Paint and KeyDown call base inside their cases, and Undo never reaches base.
			// Selection messages and swallowed clicks return early. The final check passes every
			// other message to base.
			switch ((Win32.Message)m.Msg)
			{
				case (Win32.Message.Paint):
				{
					base.WndProc (ref m);

					// The marker is drawn after the base paint so the text does not cover it.
					if(PaintLine == true)
					{
						int charIndex = this.GetFirstCharIndexFromLine(lineToPaint);
						// A missing line has no position (Mono throws where .NET gives Point.Empty).
						Point position = (charIndex < 0) ? Point.Empty : this.GetPositionFromCharIndex(charIndex);

						// A missing line, or one starting at the end of the text, puts the marker
						// one font height below the start of the last visible line.
						if((charIndex < 0) || (charIndex == this.Text.Length))
						{
							charIndex = this.GetFirstCharIndexFromLine(GetLastLine());
							position = (charIndex < 0) ? Point.Empty : this.GetPositionFromCharIndex(charIndex);
							position.Y += this.FontHeightInprecise;
						}

						using (Graphics g = this.CreateGraphics())
						{
							using (Pen pen = new Pen(Color.FromArgb(150, Color.Red), 2.5F))
							{
								pen.DashStyle = DashStyle.Dash;
								g.DrawLine(pen, new Point(0, position.Y), new Point(this.Right, position.Y));
							}
						}
					}

					break;
				}

				case (Win32.Message.GetSelection):
				{
					if((ApplicationController.Instance.ScriptController.IsRehearsing) == true || 
						ApplicationController.Instance.ScriptController.IsRecording == true)
					{
						HideCaret();
					}
				
					base.WndProc (ref m);

					// The selection query packs the start in the low word and the end in the high
					// word. Example: 0x00050002 gives start 2, end 5, length 3.
					int firstCharIndex = (int)m.Result & 0xFFFF;
					int lastCharIndex = (int)(((long)m.Result & 0xFFFF0000)>>16);

					if(m_privateOldSelectionLength != lastCharIndex - firstCharIndex)
					{
						m_privateOldSelectionLength = lastCharIndex - firstCharIndex;
						ApplicationController.Instance.RefreshUI();
					}
				
					return;
				}

				case (Win32.Message.SetSelection):
				{
					base.WndProc (ref m);
					
					// The set-selection message carries the start in wParam and the end in lParam.
					int firstCharIndex = (int)m.WParam;
					int lastCharIndex = (int)m.LParam;
					
					if(m_privateOldSelectionLength != lastCharIndex - firstCharIndex)
					{
						m_privateOldSelectionLength = lastCharIndex - firstCharIndex;
						ApplicationController.Instance.RefreshUI();
					}

					return;
				}

				case (Win32.Message.ContextMenu):
				case (Win32.Message.LeftButtonDown):
				case (Win32.Message.LeftButtonDoubleClick):
				case (Win32.Message.RightButtonDown):
				case (Win32.Message.RightButtonDoubleClick):
				{
					// While playing, clicks and the context menu never reach the control; clicks
					// move the script to its next playing line instead.
					bool isPlaying = ((ApplicationController.Instance.ScriptController.IsRehearsing == true) ||
						(ApplicationController.Instance.ScriptController.IsRecording == true));

					if(isPlaying == true)
					{
						if((Win32.Message)m.Msg != Win32.Message.ContextMenu)
						{
							Panel panel = this.Parent as Panel;
							ScriptBox scriptBox = panel.Parent as ScriptBox;

							scriptBox.MoveNextPlayingLine();
						}

						return;
					}

					break;
				}

				case (Win32.Message.Undo):
				{
					// Undo goes to ScriptBox.Undo and is never passed to base, so the control's
					// own undo does not run.
					if((ReadOnly == false) && Enabled == true)
					{
						Panel panel = this.Parent as Panel;
						ScriptBox scriptBox = panel.Parent as ScriptBox;
						scriptBox.Undo(true);
					}
					break;
				}

				case (Win32.Message.Cut):
				case (Win32.Message.Clear):
				{
					if((ReadOnly == false) && Enabled == true)
					{
					
						// TextCut is raised before base handles the message, so handlers see the
						// text as it was.
						OnTextCut(EventArgs.Empty);

						// Mono's TextBoxBase ignores WM_CUT, so there the cut is done here.
						if (s_mono && (Win32.Message)m.Msg == Win32.Message.Cut)
							base.Cut();
					}
					break;
				}

				case (Win32.Message.Paste):
				{
					if((ReadOnly == false) && Enabled == true)
					{
						OnTextPasted(EventArgs.Empty);

						// Mono's TextBoxBase ignores WM_PASTE, so there the paste is done here.
						if (s_mono)
						{
							// On Mono the paste uses clipboard text already trimmed to MaxLength,
							// and empty text is skipped.
							string text = GetClipboardText();
							if (text.Length > 0)
								Paste(text);
						}
					}

					break;
				}

				case (Win32.Message.KeyDown):
				{
					
					// While playing, key-downs never reach base, so the text cannot be edited.
					if((ApplicationController.Instance.ScriptController.IsRehearsing == true) ||
						(ApplicationController.Instance.ScriptController.IsRecording == true))
					{
						break;
					}

					Keys keyEvent = (Keys)m.WParam;

					// Mono's TextBoxBase cuts, pastes and undoes for these keys without WM_CUT,
					// WM_PASTE or WM_UNDO, so there the keys send those messages.
					if (s_mono && ShortcutsEnabled && Win32.SendEditKey(Handle, keyEvent | ModifierKeys))
					{
						break;
					}

					//This will allow us to determine key move inside textbox. 
					Panel p = this.Parent as Panel;
					ScriptBox sb = p.Parent as ScriptBox;
					// The selection before the key is saved and stays readable through the Old
					// properties after base moves the caret.
					OldSelectionStart = this.SelectionStart;
					OldSelectionLength = this.SelectionLength;

					base.WndProc(ref m);

					sb.layoutPanel(true, false);

					if(keyEvent == (Keys.Down))
					{
						int charIndex = this.SelectionStart;
						int line0 = this.GetLineFromCharIndex(charIndex);

						if(line0 == GetLastLine())
						{
							int thisTextBoxIndex = sb.Lines.IndexOf(sb.Lines.ScriptLineOf(this));

							if(thisTextBoxIndex < sb.Lines.Count-1)
							{
								ScriptLineTextBox nextTextBox = sb.Lines[++thisTextBoxIndex].TextBox;
								
								nextTextBox.SelectionStart = 0;
								nextTextBox.SelectionLength = 0;
								nextTextBox.Select();
							}
						}
					}
					else if(keyEvent == (Keys.Up))
					{
						int charIndex = this.SelectionStart;
						int line0 = this.GetLineFromCharIndex(charIndex);

						if(line0 == 0)
						{
							int thisTextBoxIndex = sb.Lines.IndexOf(sb.Lines.ScriptLineOf(this));

							if(thisTextBoxIndex > 0)
							{
								ScriptLineTextBox previousTextbox = sb.Lines[--thisTextBoxIndex].TextBox;

								previousTextbox.SelectionStart = previousTextbox.Text.Length;
								previousTextbox.Select();
							}
						}
					}

					break;
				}

				case (Win32.Message.KeyUp):
				{
					bool isPlaying = ((ApplicationController.Instance.ScriptController.IsRehearsing == true) ||
					(ApplicationController.Instance.ScriptController.IsRecording == true));

					Keys keyEvent = (Keys)m.WParam;

					//This will allow us to determine key move inside textbox. 
					Panel p = this.Parent as Panel;
					ScriptBox sb = p.Parent as ScriptBox;

					// When idle, key-ups relay out the panel. While playing, Down and Space
					// advance the playing line and Up steps it back.
					if(isPlaying == false)
					{
						sb.layoutPanel(true, false);
					}
					
					if((keyEvent == Keys.Down) || (keyEvent == Keys.Space))
					{
						if(isPlaying)
						{
							sb.MoveNextPlayingLine();
						}
					}
					else if(keyEvent == Keys.Up)
					{
						if(isPlaying)
						{
							sb.MovePreviousPlayingLine();
						}
					}

					break;
				}
			}

			if((Win32.Message)m.Msg != Win32.Message.Undo && ((Win32.Message)m.Msg != Win32.Message.Paint && ((Win32.Message)m.Msg != Win32.Message.KeyDown)))
			{
				base.WndProc (ref m);
			}
		}

		#endregion

		#endregion
	}
}
