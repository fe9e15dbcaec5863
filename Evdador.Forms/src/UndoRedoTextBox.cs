/*
 * Turns each user edit of a text box into a record that can later restore the text. Done edits go
 * on an undo stack and their inverses on a redo stack. Key presses are caught in OnKeyDown and
 * OnKeyPress, and cut, clear, paste, undo and select-all messages in WndProc, before the native
 * control changes the text, so each record holds the text as it was. Undo and Redo pop a record
 * and call its Perform, which rewrites Text and the selection and returns the inverse record for
 * the opposite stack. Before every push a Pre…RecordCreated event lets handlers cancel it, and a
 * …RecordCreated event follows each push.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Evdador.Forms
{
    /// <summary>
    /// A text box with undo and redo support
    /// </summary>
	public class UndoRedoTextBox : System.Windows.Forms.TextBox, IUndoRedo
    {
        #region Fields
        /// <summary>
        /// Records of edits already made, newest on top; each record's Perform reverses its edit
        /// and returns the record that reapplies it.
        /// </summary>
        private Stack<IUndoRecord> m_undoStack;
        /// <summary>
        /// Inverse records produced by Undo; only Undo pushes here, and only Redo or CleanRedoStack
        /// removes entries.
        /// </summary>
        private Stack<IUndoRecord> m_redoStack;

        /// <summary>
        /// True from a left-button press until a left-button release; OnKeyPress records nothing
        /// while it is set.
        /// </summary>
        private bool m_leftMouseDown = false;

        /// <summary>
        /// Backing delegates shared by the public events and the explicit IUndoRedo events, so a
        /// handler added through either is raised by the same On… method.
        /// </summary>
        private PreUndoRedoRecordCreatedEventHandler preUndoRecordCreatedEvent;
        private PreUndoRedoRecordCreatedEventHandler preRedoRecordCreatedEvent;
        private UndoRedoRecordCreatedEventHandler undoRecordCreatedEvent;
        private UndoRedoRecordCreatedEventHandler redoRecordCreatedEvent;
        private EventHandler performUndoEvent;
        private EventHandler performRedoEvent;

        /// <summary>
        /// Raised only from WndProc, after the base has applied a select-all EM_SETSEL.
        /// </summary>
        private EventHandler<EventArgs> selectedAllDelegate;
        #endregion Fields

        #region Constructors
        /// <summary>
        /// Initialzies the <see cref="UndoRedoTextBox"/> object
        /// </summary>
        public UndoRedoTextBox()
        {
            m_undoStack = new Stack<IUndoRecord>();
            m_redoStack = new Stack<IUndoRecord>();
        }
        #endregion Constructors

        #region Properties
		/// <summary>
		/// Gets a boolean indicating whether the left mouse button is down or not.
		/// </summary>
		public bool LeftMouseDown
		{
			get { return m_leftMouseDown;}
        }
        #endregion Properties

		#region Undo\Redo Stuff
        #region Events
        /// <summary>
        /// Event raised when an pre undo record is created.
        /// </summary>
        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
        {
            // Synchronized locks on the instance while the delegate is combined or removed, so
            // concurrent adds and removes do not lose handlers.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.preUndoRecordCreatedEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.preUndoRecordCreatedEvent -= value;
            }
        }
        /// <summary>
        /// Event raised when a pre redo record is created
        /// </summary>
        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.preRedoRecordCreatedEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.preRedoRecordCreatedEvent -= value;
            }
        }
        /// <summary>
        /// Event raised when an undo record is created
        /// </summary>
        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.undoRecordCreatedEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.undoRecordCreatedEvent -= value;
            }
        }
        /// <summary>
        /// Event raised when a redo record is created
        /// </summary>
        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.redoRecordCreatedEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.redoRecordCreatedEvent -= value;
            }
        }
        /// <summary>
        /// Event raised when the undo event is performed
        /// </summary>
        public event EventHandler PerformUndo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.performUndoEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.performUndoEvent -= value;
            }
        }
        /// <summary>
        /// Event raised when the redo event is performed
        /// </summary>
        public event EventHandler PerformRedo
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                this.performRedoEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                this.performRedoEvent -= value;
            }
        }

        /// <summary>
        /// Event raised when the user has ctrl-A'd and no clipboard event was generated.
        /// </summary>
        public event EventHandler<EventArgs> SelectedAll
        {
            add
            {
                this.selectedAllDelegate += value;
            }
            remove
            {
                this.selectedAllDelegate -= value;
            }
        }
        #endregion Events
        #region On Events Methods
        /// <summary>
        /// Called when all of the text has been selected.
        /// </summary>
        /// <param name="e">the <see cref="EventArgs"/> that contains the event data</param>
        protected virtual void OnSelectedAll(EventArgs e)
        {
            if (this.selectedAllDelegate != null)
            {
                this.selectedAllDelegate(this, e);
            }
        }

        /// <summary>
        /// Called from the control when a pre undo record has been created.
        /// </summary>
        /// <param name="e">the <see cref="EventArgs"/> that contains the event data</param>
        protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            // Handlers may set Cancel on the arguments; each caller reads it afterwards to decide
            // whether to push the record.
            if (preUndoRecordCreatedEvent != null)
            {
                preUndoRecordCreatedEvent(this, e);
            }
        }

        /// <summary>
        /// Called from the control when a pre redo record has been created.
        /// </summary>
        /// <param name="e">the <see cref="EventArgs"/> that contains the event data</param>
        protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
        {
            if (preRedoRecordCreatedEvent != null)
            {
                preRedoRecordCreatedEvent(this, e);
            }
        }

        /// <summary>
        /// Called from the control when an undo record has been created.
        /// </summary>
        /// <param name="args">the <see cref="EventArgs"/> that contains the event data</param>
        protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs args)
        {
            if (undoRecordCreatedEvent != null)
            {
                undoRecordCreatedEvent(this, args);
            }
        }

        /// <summary>
        /// Called from the control when a redo record has been created.
        /// </summary>
        /// <param name="args">the <see cref="EventArgs"/> that contains the event data</param>
        protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs args)
        {
            if (redoRecordCreatedEvent != null)
            {
                redoRecordCreatedEvent(this, args);
            }
        }

        /// <summary>
        /// Called from the control when the undo method is to be performed.
        /// </summary>
        /// <param name="e">the <see cref="EventArgs"/> that contains the event data</param>
        protected virtual void OnPerformUndo(EventArgs e)
        {
            if (performUndoEvent != null)
            {
                performUndoEvent(this, e);
            }
        }

        /// <summary>
        /// Called from the control when the redo method is to be performed.
        /// </summary>
        /// <param name="e">the <see cref="EventArgs"/> that contains the event data</param>
        protected virtual void OnPerformRedo(EventArgs e)
        {
            if (performRedoEvent != null)
            {
                performRedoEvent(this, e);
            }
        }
        #endregion On Events Methods
        #region Undo and Redo
        /// <summary>
        /// Same as Undo(false): pops and performs a record directly instead of raising PerformUndo.
        /// </summary>
        public void Undo()
        {
            this.Undo(false);
        }

        /// <summary>
        /// With useEvent true only PerformUndo is raised and the stacks are untouched, which leaves
        /// the work to its handlers. Otherwise an empty stack does nothing. The popped record's
        /// inverse goes on the redo stack unless a PreRedoRecordCreated handler cancels it, and
        /// then that edit cannot be redone.
        /// </summary>
        public void Undo(bool useEvent)
        {
            if (useEvent)
            {
                this.OnPerformUndo(EventArgs.Empty);
                return;
            }
            int stackCount = m_undoStack.Count;
            if ( stackCount < 1 )
            {
                return;
            }
            IUndoRecord record = m_undoStack.Pop();
            // Perform assigns Text directly; that assignment reaches none of the key or clipboard
            // branches below, so performing a record creates no new undo record.
            IUndoRecord redo = record.Perform(this);

			PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs(false);
			this.OnPreRedoRecordCreated(e);

			if (!e.Cancel)
			{
				m_redoStack.Push(redo);
				this.OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
			}
		}

        public void Redo()
        {
            Redo(false); 
        }

        /// <summary>
        /// Mirror of Undo: the popped inverse is performed and the record it returns goes back on
        /// the undo stack, so one edit can be undone and redone repeatedly.
        /// </summary>
        public void Redo(bool useEvent)
        {
            if (useEvent)
            {
                this.OnPerformRedo(EventArgs.Empty);
                return;
            }
            int stackCount = m_redoStack.Count;
            if (stackCount < 1)
            {
                return;
            }
            IUndoRecord record = m_redoStack.Pop();
            IUndoRecord undoRecord = record.Perform(this);

            PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs(false);
            this.OnPreUndoRecordCreated(e);

            if (!e.Cancel)
            {
                m_undoStack.Push(undoRecord);
                this.OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
            }
        }

        /// <summary>
        /// Clearing discards that history for good; the other stack is left as it is.
        /// </summary>
        public void CleanUndoStack()
        {
			m_undoStack.Clear();
		}

		public void CleanRedoStack()
		{
			m_redoStack.Clear();
		}
        #endregion Undo and Redo

        #endregion Undo\Redo Stuff

        #region Overridden Base Methods
        #region Mouse
		/// <summary>
		/// Handles the MouseDown Event
		/// </summary>
		/// <param name="e">the <see cref="MouseEventArgs"/> that contains the event data</param>
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left)
			{
				m_leftMouseDown = true;
			}
		}


		/// <summary>
		/// Handles the MouseUp Event
		/// </summary>
		/// <param name="mevent">the <see cref="MouseEventArgs"/> that contains the event data</param>
		protected override void OnMouseUp(MouseEventArgs mevent)
		{
            base.OnMouseUp(mevent);
			// Only a left-button release clears the flag, so releasing another button while the
			// left one is held keeps typing unrecorded.
			if (m_leftMouseDown)
			{
				if (mevent.Button ==  MouseButtons.Left)
				{
					m_leftMouseDown = false;
				}
			}
		}
        #endregion Mouse

		/// <summary>
		/// Handles the KeyDown event.
		/// </summary>
		/// <param name="e">the <see cref="KeyEventArgs"/> that contains the event data</param>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			// The base raises KeyDown before the native edit control handles the key, so Text and
			// the selection read below still show the state before the deletion or newline.
			base.OnKeyDown(e);
            if ( this.ReadOnly || !this.Enabled )
            {
                return;
            }
            if (this.Text.Length >= this.MaxLength && e.KeyCode != Keys.Delete && e.KeyCode != Keys.Back)
            {
                return;
            }
			if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
			{
				// Backspace at the very start or Delete at the very end removes nothing, so no
				// record is made.
				if (e.KeyCode == Keys.Back && SelectionLength == 0 && SelectionStart == 0)
				{
					return;
				}
				if (e.KeyCode == Keys.Delete && SelectionStart == Text.Length)
				{
					return;
				}
				PreUndoRedoRecordCreatedEventArgs preUndo = new PreUndoRedoRecordCreatedEventArgs(true);
				this.OnPreUndoRecordCreated(preUndo);
				if (!preUndo.Cancel)
				{
					DeleteTextUndoRecord undoRecord = new DeleteTextUndoRecord();
					int selectionStart = SelectionStart;
					int selectionLength = SelectionLength;

					// With no selection the key removes one character, or both halves of a \r\n
					// pair when the caret is next to one, so a line break is undone as a unit.
					if ( selectionLength == 0)
					{
						selectionLength = 1;
						if ( e.KeyCode == Keys.Back && SelectionStart > 1 && Text.Substring(SelectionStart - 2, 2) == "\r\n")
						{
							selectionLength = 2;
						}
						else if ( e.KeyCode == Keys.Delete && SelectionStart + 2 <= Text.Length && Text.Substring(SelectionStart, 2) == "\r\n")
						{
							selectionLength = 2;
						}
					}

					// Backspace moves the start back by a length of 1 or 2. Example: in "ab\r\ncd"
					// with the caret at 4 and nothing selected, the pair check gives length 2 and
					// start 2, so DeletedText is the \r\n.
					if ( e.KeyCode == Keys.Back && SelectionLength == 0 && SelectionStart > 0)
					{
						if ( selectionLength == 1)
						{
							selectionStart--;
						}
						else if ( selectionLength == 2)
						{
							selectionStart -= 2;
						}
					}

					// NewSelectionStart is where DeleteTextUndoRecord.Perform reinserts the text,
					// while SelectionStart and SelectionLength keep the caret or selection to
					// restore. Example: Delete at caret 1 in "abc" records "b" at 1. Undo
					// reinserts it, and because it is one character the caret ends at 2.
					undoRecord.DeletedText = Text.Substring(selectionStart, selectionLength);
					undoRecord.NewSelectionStart = selectionStart;
					undoRecord.SelectionLength = SelectionLength;
					undoRecord.SelectionStart = SelectionStart;
					
					m_undoStack.Push(undoRecord);
					OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
				}
			}
			else if (e.KeyCode == Keys.Return && Multiline == true)
			{
				PreUndoRedoRecordCreatedEventArgs preUndo = new PreUndoRedoRecordCreatedEventArgs(true);
				OnPreUndoRecordCreated(preUndo);

				if (!preUndo.Cancel)
				{
					// A newline replaces any selection, so it is recorded as SelectedText,
					// possibly empty, replaced by \r\n. SelectText makes undo reselect the
					// restored text only when something was selected.
					ReplaceTextUndoRecord undoRecord = new ReplaceTextUndoRecord();

					undoRecord.NewText = "\r\n";
					undoRecord.OldText = SelectedText;
					undoRecord.TextStart = SelectionStart;
					undoRecord.SelectionStart = SelectionStart;
					undoRecord.NewSelectionStart = SelectionStart;
					if (SelectionLength > 0)
					{
						undoRecord.SelectText = true;
					}
					m_undoStack.Push(undoRecord);
					OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
				}
			}
		}


		/// <summary>
		/// Handles the KeyPress event
		/// </summary>
		/// <param name="e">the <see cref="KeyPressEventArgs"/> that contains the event data</param>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
            // Typing while the left button is held, or into a read-only or disabled box, is not
            // recorded.
            if ( this.ReadOnly || !this.Enabled || this.LeftMouseDown )
            {
                return;
            }
            // ignore the return (newline) char.
            if ( e.KeyChar == '\r' )
            {
                // Return has already been recorded as a \r\n replacement in OnKeyDown. Control
                // characters such as backspace fail the class tests below and are likewise left to
                // OnKeyDown.
                return;
            }

			// if the char is a letter, digit, punctuation, seperator, whitepsace or symbol (but not control chars), then handle it
			if ( char.IsLetterOrDigit(e.KeyChar) || 
				char.IsPunctuation(e.KeyChar) ||
				char.IsSeparator(e.KeyChar) ||
				char.IsWhiteSpace(e.KeyChar) ||
				char.IsSymbol(e.KeyChar))
			{
                // A character that would push the length past MaxLength is refused with a beep and
                // gets no record.
                if ((this.Text.Length + 1) > this.MaxLength)
                {
                    Win32.MessageBeep(Win32.BeepType.IconAsterisk);
                    return;
                }
                PreUndoRedoRecordCreatedEventArgs preUndo = new PreUndoRedoRecordCreatedEventArgs(true);
				OnPreUndoRecordCreated(preUndo);
				if (!preUndo.Cancel)
				{				
					// With no selection the character is an insertion, undone by removing
					// NewText.Length characters at SelectionStart. Example: typing c at the end of
					// "ab" records c at 2. Undo gives "ab" with the caret at 2, and redo reinserts
					// c with the caret at 3.
					if (SelectionLength == 0)
					{
						AddTextUndoRecord undoRecord = new AddTextUndoRecord();

						undoRecord.NewText = e.KeyChar.ToString();
						undoRecord.SelectionStart = SelectionStart;
						undoRecord.NewSelectionStart = SelectionStart;
						undoRecord.NewSelectionLength = SelectionLength;
						m_undoStack.Push(undoRecord);
						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
					}
					else
					{
						// Typing over a selection replaces it. Example: with "ell" of "hello"
						// selected, typing X records OldText "ell" and NewText "X" at 1. Undo
						// restores "hello" with "ell" selected, and redo gives "hXo" with the
						// caret at 2.
						ReplaceTextUndoRecord undoRecord = new ReplaceTextUndoRecord();

						undoRecord.NewText = e.KeyChar.ToString();
						undoRecord.OldText = SelectedText;
						undoRecord.TextStart = SelectionStart;
						undoRecord.SelectionStart = SelectionStart;
						undoRecord.NewSelectionStart = SelectionStart;
						undoRecord.SelectText = true;
						m_undoStack.Push(undoRecord);
						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
					}
				}
			}
		}
        #endregion Overridden Base Methods


        #region Message Handler Overrides
        private static readonly bool s_mono = Type.GetType("Mono.Runtime") != null;

        /// <summary>
        /// Cuts through WM_CUT, which records the undo step; Mono's own Cut sends no message.
        /// </summary>
        public new void Cut()
        {
            Win32.SendMessage(Handle, Win32.Message.WM_CUT, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// Pastes through WM_PASTE, which records the undo step; Mono's own Paste sends no message.
        /// </summary>
        public new void Paste()
        {
            Win32.SendMessage(Handle, Win32.Message.WM_PASTE, IntPtr.Zero, IntPtr.Zero);
        }

        /// <summary>
        /// The base's handling of a cut, clear or paste message; Mono's TextBoxBase ignores WM_CUT
        /// and WM_PASTE, so there the cut or the paste of text is done here.
        /// </summary>
        private void BaseCutPaste(ref Message m, string text)
        {
            if (s_mono && (Win32.Message)m.Msg == Win32.Message.WM_CUT)
                base.Cut();
            else if (s_mono && (Win32.Message)m.Msg == Win32.Message.WM_PASTE)
                Paste(text);
            else
                base.WndProc(ref m);
        }

        /// <summary>
        /// Process Windows messages
        /// </summary>
		protected override void WndProc(ref Message m)
		{
            // Nothing is recorded here; dropping WM_CONTEXTMENU without calling the base is what
            // keeps the context menu from opening.
            if ( this.ReadOnly || !this.Enabled )
            {
                // the context menu is suppressed, everything else is handled as usual
                if ( (Win32.Message)m.Msg != Win32.Message.WM_CONTEXTMENU )
                {
                    base.WndProc(ref m);
                }
                return;
            }
			switch ( (Win32.Message)m.Msg )
			{
                // The base raises OnKeyDown from here, and that is where Delete, Backspace and
                // Return are recorded.
                case Win32.Message.WM_KEYDOWN:
                    // Mono's TextBoxBase cuts, pastes and undoes for these keys without WM_CUT,
                    // WM_PASTE or WM_UNDO, so there the keys send those messages.
                    if (s_mono && ShortcutsEnabled && Win32.SendEditKey(Handle, (Keys)m.WParam.ToInt32() | ModifierKeys))
                        break;
                    base.WndProc(ref m);
                    break;

				case Win32.Message.WM_CUT:
			    case Win32.Message.WM_CLEAR:
				    // Cut and clear remove the current selection, so it is recorded before
				    // base.WndProc lets the native control delete it. An empty selection yields a
				    // record with empty DeletedText. The message is passed on even when a handler
				    // cancels the record.
				    PreUndoRedoRecordCreatedEventArgs e = new PreUndoRedoRecordCreatedEventArgs(true);
					this.OnPreUndoRecordCreated(e);

					if (!e.Cancel)
					{
						DeleteTextUndoRecord undoRecord = new DeleteTextUndoRecord();
						int selectionStart = SelectionStart;
						int selectionLength = SelectionLength;
						undoRecord.DeletedText = Text.Substring(selectionStart, selectionLength);
						undoRecord.NewSelectionStart = selectionStart;
						undoRecord.SelectionLength = SelectionLength;
						undoRecord.SelectionStart = SelectionStart;
					
						m_undoStack.Push(undoRecord);
						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
					}

					BaseCutPaste(ref m, null);
					break;
				case Win32.Message.WM_PASTE:
					// The text comes back already trimmed for single-line mode and MaxLength;
					// empty text beeps and returns without calling the base, so nothing is pasted.
					string clipBoardText = GetClipboardText();
                    if (string.IsNullOrEmpty(clipBoardText))
                    {
                        Win32.MessageBeep(Win32.BeepType.IconAsterisk);
                        return;
                    }
					e = new PreUndoRedoRecordCreatedEventArgs(true);
					this.OnPreUndoRecordCreated(e);

					// When a handler cancels, the message never reaches the base, so the paste
					// itself does not happen either.
					if (!e.Cancel && !String.IsNullOrEmpty(clipBoardText))
					{
						if (SelectionLength == 0)
						{
							AddTextUndoRecord undoRecord = new AddTextUndoRecord();

							undoRecord.NewText = clipBoardText;
							undoRecord.SelectionStart = SelectionStart;
						
							// The base pastes between the two halves of the record, so
							// NewSelectionStart and NewSelectionLength capture the caret as it is
							// after the paste.
							BaseCutPaste(ref m, clipBoardText);

							undoRecord.NewSelectionStart = SelectionStart;
							undoRecord.NewSelectionLength = SelectionLength;
							m_undoStack.Push(undoRecord);
							OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
						}
						else
						{
							ReplaceTextUndoRecord undoRecord = new ReplaceTextUndoRecord();

							undoRecord.NewText = clipBoardText;
							undoRecord.OldText = SelectedText;
							undoRecord.TextStart = SelectionStart;
							undoRecord.SelectionStart = SelectionStart;
					
							BaseCutPaste(ref m, clipBoardText);

							undoRecord.NewSelectionStart = SelectionStart;
							undoRecord.SelectText = true;
							m_undoStack.Push(undoRecord);
							OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
						}
					}
					break;
				// Undo messages raise PerformUndo instead of undoing here, so handlers of that
				// event decide what an undo does.
				case Win32.Message.EM_UNDO:
				case Win32.Message.WM_UNDO:
					Undo(true);
					break;
				// EM_SETSEL with start 0 and end -1 selects all the text, and only that case is
				// reported through SelectedAll, after the base has applied it.
				case Win32.Message.EM_SETSEL:
                {
					base.WndProc(ref m);
                    System.IntPtr wParam = m.WParam;
                    if ( wParam.ToInt32() == 0 ) 
                    {
                        if ( m.LParam.ToInt32() == -1 ) 
                        {
                            this.OnSelectedAll(EventArgs.Empty);
                        }
                    }
					break;
                }
				default:
					base.WndProc(ref m);
					break;
			}
		}
        #endregion Message Handler Overrides
        #region Private Methods
        /// <summary>
        /// Returns the clipboard's text format as a string, or empty when there is none, after
        /// NormaliseText trims it.
        /// </summary>
        private string GetClipboardText()
		{
			String returnString = "";
			IDataObject data = Clipboard.GetDataObject();
			if (data != null)
			{
				object text = data.GetData(DataFormats.Text);
				if (text != null)
				{
					returnString = text.ToString();
				}
			}
			return NormaliseText(returnString);
		}

		/// <summary>
		/// Trims text to what can be inserted. A single-line box keeps only what precedes the first
		/// newline, then the end is cut so that the current text minus the selection plus the new
		/// text fits MaxLength. Example: MaxLength 10, 8 characters with 2 selected and 6 to paste
		/// gives 12, so 2 are cut and 4 remain.
		/// </summary>
		private string NormaliseText(string text)
		{
			if ( text == null)
			{
				text = string.Empty;
			}

			if (!Multiline)
			{
				// there is not newline search and trunk
				int index = text.IndexOf(Environment.NewLine);
				if (index != -1)
				{
					text = text.Remove(index);
				}
			}

			// check the length and truncate if necessary.
			int textLength = text.Length + Text.Length - SelectionLength;
			if ( textLength > MaxLength )
			{
				// strip the extra chars off the end of the new text.
                int extraChars = textLength - MaxLength;
				text = text.Remove(text.Length - extraChars);
			}
			
			
			return text;
		}
        #endregion Private Methods

		#region IUndoRedo Members
        /// <summary>
        /// Event raised when an pre undo record is created.
        /// </summary>
        event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreUndoRecordCreated
        {
            add
            {
                preUndoRecordCreatedEvent += value;
            }
            remove
            {
                preUndoRecordCreatedEvent -= value;
            }
        }

        /// <summary>
        /// Event raised when an pre redo record is created.
        /// </summary>
        event PreUndoRedoRecordCreatedEventHandler IUndoRedo.PreRedoRecordCreated
        {
            add
            {
                preRedoRecordCreatedEvent += value;
            }
            remove
            {
                preRedoRecordCreatedEvent -= value;
            }
        }

        /// <summary>
        /// Event raised when an undo record is created
        /// </summary>
        event UndoRedoRecordCreatedEventHandler IUndoRedo.UndoRecordCreated
        {
            add
            {
                undoRecordCreatedEvent += value;
            }
            remove
            {
                undoRecordCreatedEvent -= value;
            }
        }

        /// <summary>
        /// Event raised when a redo record is created
        /// </summary>
        event UndoRedoRecordCreatedEventHandler IUndoRedo.RedoRecordCreated
        {
            add
            {
                redoRecordCreatedEvent += value;
            }
            remove
            {
                redoRecordCreatedEvent -= value;
            }
        }

        /// <summary>
        /// Event raised when the Undo method is to be performed
        /// </summary>
        event EventHandler IUndoRedo.PerformUndo
        {
            add
            {
                performUndoEvent += value;
            }
            remove
            {
                performUndoEvent -= value;
            }
        }

        /// <summary>
        /// Event raised when the Redo method is to be performed
        /// </summary>
        event EventHandler IUndoRedo.PerformRedo
        {
            add
            {
                performRedoEvent += value;
            }
            remove
            {
                performRedoEvent -= value;
            }
        }

        /// <summary>
        /// Interface calls route to the public overloads, so IUndoRedo.Undo and Redo perform
        /// directly rather than raising PerformUndo or PerformRedo.
        /// </summary>
        void IUndoRedo.Undo()
        {
            this.Undo();
        }

        void IUndoRedo.Redo()
        {
            this.Redo();
        }

        void IUndoRedo.CleanUndoStack()
        {
            this.CleanUndoStack();
        }

        void IUndoRedo.CleanRedoStack()
        {
            this.CleanRedoStack();
        }
		#endregion

        #region Undo\Redo Classes
        /// <summary>
        /// Inverse of an insertion: removes the inserted text and returns the DeleteTextUndoRecord
        /// that puts it back.
        /// </summary>
        private class AddTextUndoRecord : IUndoRecord
        {
            private int m_newSelectionLength;
            private int m_newSelectionStart;
            private string m_newText;
            private int m_selectionStart;

            public int NewSelectionLength
            {
                get
                {
                    return m_newSelectionLength;
                }
                set
                {
                    m_newSelectionLength = value;
                }
            }
            public int NewSelectionStart
            {
                get
                {
                    return m_newSelectionStart;
                }
                set
                {
                    m_newSelectionStart = value;
                }
            }
            public string NewText
            {
                get
                {
                    return m_newText;
                }
                set
                {
                    m_newText = value;
                }
            }
            public int SelectionStart
            {
                get
                {
                    return m_selectionStart;
                }
                set
                {
                    m_selectionStart = value;
                }
            }
            public IUndoRecord Perform(IUndoRedo control)
            {
                UndoRedoTextBox textbox = (UndoRedoTextBox)control;
                textbox.Text = textbox.Text.Remove(this.SelectionStart, this.NewText.Length);
                textbox.SelectionStart = this.SelectionStart;
                textbox.Focus();
                DeleteTextUndoRecord undoRecord = new DeleteTextUndoRecord();
                undoRecord.DeletedText = this.NewText;
                undoRecord.NewSelectionStart = this.SelectionStart;
                // A \r\n gets SelectionLength 0, so redoing a newline leaves a bare caret, while
                // other text longer than one character is selected again after reinsertion.
                if ( this.NewText.CompareTo("\r\n") == 0 )
                {
                    undoRecord.SelectionLength = 0;
                }
                else
                {
                    undoRecord.SelectionLength = this.NewText.Length;
                }
                // The redo record restores the caret to where the original insertion left it.
                undoRecord.SelectionStart = this.NewSelectionStart;
                return undoRecord;
            }
        }

        /// <summary>
        /// Inverse of a deletion: reinserts DeletedText at NewSelectionStart, restores the caret
        /// from SelectionStart, and returns an AddTextUndoRecord that removes the text again.
        /// </summary>
        private class DeleteTextUndoRecord : IUndoRecord
        {
            private string m_deletedText;
            private int m_newSelectionStart;
            private int m_selectionLength;
            private int m_selectionStart;

            public string DeletedText
            {
                get
                {
                    return m_deletedText;
                }
                set
                {
                    m_deletedText = value;
                }
            }
            public int NewSelectionStart
            {
                get
                {
                    return m_newSelectionStart;
                }
                set
                {
                    m_newSelectionStart = value;
                }
            }
            public int SelectionLength
            {
                get
                {
                    return m_selectionLength;
                }
                set
                {
                    m_selectionLength = value;
                }
            }
            public int SelectionStart
            {
                get
                {
                    return m_selectionStart;
                }
                set
                {
                    m_selectionStart = value;
                }
            }

            public IUndoRecord Perform(IUndoRedo control)
            {
                UndoRedoTextBox textbox = (UndoRedoTextBox)control;
                textbox.Text = textbox.Text.Insert(this.NewSelectionStart, this.DeletedText);
                textbox.SelectionStart = this.SelectionStart;
                // Text longer than one character is reselected using SelectionLength; a single
                // character instead puts the caret one place right of SelectionStart.
                if ( this.DeletedText.Length > 1)
                {
                    textbox.SelectionLength = this.SelectionLength;
                }
                else
                {
                    textbox.SelectionStart = textbox.SelectionStart + 1;
                }
                textbox.Focus();
                AddTextUndoRecord undoRecord = new AddTextUndoRecord();
                undoRecord.NewSelectionLength = this.SelectionLength;
                undoRecord.NewSelectionStart = this.SelectionStart;
                undoRecord.NewText = this.DeletedText;
                undoRecord.SelectionStart = this.NewSelectionStart;
                return undoRecord;
            }
        }

        /// <summary>
        /// Swaps NewText for OldText at TextStart. The returned record swaps them back, exchanges
        /// the two selection starts and flips SelectText, so undo and redo alternate between
        /// selecting the restored text and placing the caret after it.
        /// </summary>
        private class ReplaceTextUndoRecord : IUndoRecord
        {
			private string m_oldText;
			private string m_newText;
			private int m_textStart;
			private int m_selectionStart;
			private int m_newSelectionStart;
			private bool m_selectText;

			public string OldText
			{
				get 
				{
					return m_oldText;
				}
				set
				{
					m_oldText = value;
				}
			}

			public string NewText
			{
				get 
				{
					return m_newText;
				}
				set
				{
					m_newText = value;
				}
			}

			public int TextStart
			{
				get 
				{
					return m_textStart;
				}
				set
				{
					m_textStart = value;
				}
			}

			public int SelectionStart
			{
				get 
				{
					return m_selectionStart;
				}
				set
				{
					m_selectionStart = value;
				}
			}

			public int NewSelectionStart
			{
				get 
				{
					return m_newSelectionStart;
				}
				set
				{
					m_newSelectionStart = value;
				}
			}

			public bool SelectText
			{
				get 
				{
					return m_selectText;
				}
				set
				{
					m_selectText = value;
				}
			}

            public IUndoRecord Perform(IUndoRedo control)
            {
                UndoRedoTextBox textBox = (UndoRedoTextBox)control;
                string text = textBox.Text;
                // The removal uses NewText.Length, so the text at TextStart must still be exactly
                // NewText, which holds while edits are undone and redone in stack order.
                text = text.Remove(this.TextStart, this.NewText.Length);
                text = text.Insert(this.TextStart, this.OldText);
                textBox.Text = text;

                if (this.SelectText)
                {
                    textBox.SelectionStart = this.SelectionStart;
                    textBox.SelectionLength = this.OldText.Length;
                }
                else
                {
                    textBox.SelectionStart = this.SelectionStart + this.OldText.Length;
                }
                textBox.Focus();

                ReplaceTextUndoRecord record = new ReplaceTextUndoRecord();
                record.NewText = this.OldText;
                record.OldText = this.NewText;
                record.TextStart = this.TextStart;
                record.SelectionStart = this.NewSelectionStart;
                record.NewSelectionStart = this.SelectionStart;
                record.SelectText = !this.SelectText;
                return record;
            }
        }     
		#endregion
    }
}
