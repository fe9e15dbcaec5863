using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Drawing;
using System.Windows.Forms;
using Evdador.Diagnostics;
namespace Evdador.Forms
{
	/// <summary>
	/// Summary description for RoundTextBox.
	/// </summary>
	public class RoundTextBox : RoundUserControl, IUndoRedo
	{

		//there are no events we can override,
		//so we need to use the existing events from the textbox passing to the parent, but
		//we must define these ourselves since for some reason the designer doesn't pick up on the 
		//control's events that we are passing to.

		/// <summary>
		/// Occurs when the value of the Text property changes.
		/// </summary>
		public event System.EventHandler TextChanged;
		/// <summary>
		/// Occurs when the selection has changed.
		/// </summary>
		public event System.EventHandler SelectionChanged;
		/// <summary>
		/// Occurs when a key is pressed while the control has focus.
		/// </summary>
		public new event System.Windows.Forms.KeyEventHandler KeyDown
		{
			// Each handler is attached to both this control and the inner editor, so its sender
			// can be either one. Remove must mirror add on both sources, or the handler stays
			// attached to one of them.
			add{base.KeyDown += value;TextBoxControl.KeyDown += value;}
			remove{base.KeyDown -= value;TextBoxControl.KeyDown -= value;}
		}
		/// <summary>
		/// Occurs when a key is released while the control has focus.
		/// </summary>
		public new event System.Windows.Forms.KeyEventHandler KeyUp
		{
			// Also raised from TextBox_KeyUp through base.OnKeyUp, with this control as sender.
			// Handlers attach only to this control, since inner editor key releases reach it that way.
			add{base.KeyUp += value;}
			remove{base.KeyUp -= value;TextBoxControl.KeyUp -= value;}
		}
		/// <summary>
		/// Occurs when a character, space or backspace is pressed while the control has focus.
		/// </summary>
		public new event System.Windows.Forms.KeyPressEventHandler KeyPress
		{
			// Same pairing as KeyDown: both sources on add, both on remove.
			add{base.KeyPress += value;TextBoxControl.KeyPress += value;}
			remove{base.KeyPress -= value;TextBoxControl.KeyPress -= value;}
		}
		/// <summary>
		/// Occurs when the control receives focus.
		/// </summary>
		public new event System.EventHandler GotFocus
		{
			// Focus usually sits on the docked inner editor, so its GotFocus is the one that
			// normally fires.
			add{base.GotFocus += value;TextBoxControl.GotFocus += value;}
			remove{base.GotFocus -= value;TextBoxControl.GotFocus -= value;}
		}
		/// <summary>
		/// Occurs when the control loses focus.
		/// </summary>
		public new event System.EventHandler LostFocus
		{
			// Paired like GotFocus; removal must detach from both sources.
			add{base.LostFocus += value;TextBoxControl.LostFocus += value;}
			remove{base.LostFocus -= value;TextBoxControl.LostFocus -= value;}
		}

		/// <summary>
		/// Only the inner editor raises this, so the sender handlers receive is the inner editor,
		/// not this control.
		/// </summary>
		public event EventHandler<System.EventArgs> SelectedAll
		{
			add { TextBoxControl.SelectedAll += value; }
			remove { TextBoxControl.SelectedAll -= value; }
		}

		#region Public Properties

		/// <summary>
		/// Gets or sets a value indicating whether a multiline System.Windows.Forms.TextBox
		/// control should accept the ENTER key as a new line character or whether the 
		/// ENTER key push-button control should perform the action.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		public bool AcceptsReturn
		{
			get { return TextBoxControl.AcceptsReturn; }
			set { TextBoxControl.AcceptsReturn = value; }
		}

		/// <summary>Gets or sets a custom source for auto-completion..</summary>
		/// <remarks>This member overrides <see cref="System.Windows.Forms.Control.AutoCompleteCustomSource" />.</remarks>
		[Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof (UITypeEditor))]
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)] 
		public AutoCompleteStringCollection AutoCompleteCustomSource
		{
			get { return TextBoxControl.AutoCompleteCustomSource; }
			set { TextBoxControl.AutoCompleteCustomSource = value; }
		}

		/// <summary>Gets or sets an option that controls how automatic completion works for the editable combo box control.</summary>
		/// <remarks>This member overrides <see cref="System.Windows.Forms.Control.AutoCompleteMode" />.</remarks>
		[DefaultValue(AutoCompleteMode.None), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		public new AutoCompleteMode AutoCompleteMode
		{
			get { return TextBoxControl.AutoCompleteMode; }
			set { TextBoxControl.AutoCompleteMode = value; }
		}

		/// <summary>Gets or sets the source for complete strings used for automatic completion.</summary>
		/// <remarks>This member overrides <see cref="System.Windows.Forms.Control.AutoCompleteSource" />.</remarks>
		[DefaultValue(AutoCompleteSource.None), Browsable(true), EditorBrowsable(EditorBrowsableState.Always)] 
		public AutoCompleteSource AutoCompleteSource
		{
			get { return TextBoxControl.AutoCompleteSource; }
			set { TextBoxControl.AutoCompleteSource = value; }
		}

		/// <summary>
		/// Gets or sets whether the TextBox control modifies the case of characters as they are typed.
		/// </summary>
		[DefaultValue(CharacterCasing.Normal)]
		public CharacterCasing CharacterCasing
		{
			get { return TextBoxControl.CharacterCasing; }
			set { TextBoxControl.CharacterCasing = value; }
		}
		#pragma warning disable
		/// <summary>Determines if this TextBox can span multiple lines of text.</summary>
		public bool Multiline
		{
			// Changing this also changes OnLayout, which fixes the height only while it is false.
			get { return TextBoxControl.Multiline; }
			set { TextBoxControl.Multiline = value; }
		}
		#pragma warning restore

		/// <summary>
		/// Gets or sets the character used to mask characters of a password in a single-line TextBox control.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[Localizable(true)]
		[DefaultValue((char)0)]
		public char PasswordChar
		{
			get { return TextBoxControl.PasswordChar; }
			set { TextBoxControl.PasswordChar = value; }
		}
		
		/// <summary>
		/// Gets or sets which scroll bars should appear in a multiline TextBox control.
		/// </summary>
		[DefaultValue(ScrollBars.None), Localizable(true)]
		public ScrollBars ScrollBars
		{
			get { return TextBoxControl.ScrollBars; }
			set { TextBoxControl.ScrollBars = value; }
		}
		
		/// <summary>
		/// Gets or sets how text is aligned in a TextBox control.
		/// </summary>
		[DefaultValue(HorizontalAlignment.Left), Localizable(true)]
		public HorizontalAlignment TextAlign
		{
			get { return TextBoxControl.TextAlign; }
			set { TextBoxControl.TextAlign = value; }
		}
		
		/// <summary>
		/// Gets or sets if the system-suggested password character is used to mask characters of a password in a single-line TextBox control.
		/// </summary>
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(false)]
		public bool UseSystemPasswordChar
		{
			get { return TextBoxControl.UseSystemPasswordChar; }
			set { TextBoxControl.UseSystemPasswordChar = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether pressing the TAB key in a multiline TextBox control types a TAB character in the control instead of moving the focus to the next control in the tab order.
		/// </summary>
		[DefaultValue(false)]
		public bool AcceptsTab
		{
			get { return TextBoxControl.AcceptsTab; }
			set {TextBoxControl.AcceptsTab = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the selected text in the text box control remains highlighted when the control loses focus.
		/// </summary>
		[DefaultValue(true)]
		public bool HideSelection
		{
			get { return TextBoxControl.HideSelection; }
			set {TextBoxControl.HideSelection = value; }
		}

		/// <summary>
		/// Gets or sets the lines of the TextBox control.
		/// </summary>
		[Localizable(true)]
		[Editor("System.Windows.Forms.Design.StringArrayEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof (UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[MergableProperty(false)]
		public string[] Lines
		{
			// Assigning replaces the whole text, so TextChanged is re-raised through
			// TextBox_TextChanged.
			get { return TextBoxControl.Lines; }
			set { TextBoxControl.Lines = value; }
		}

		/// <summary>
		/// Gets or sets the maximum number of characters the user can type
		/// into the text box control.
		/// </summary>
		[Localizable(true)]
		[DefaultValue(32767)]
		public virtual int MaxLength
		{
			get { return TextBoxControl.MaxLength; }
			set { TextBoxControl.MaxLength = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the contents of the TextBox have been modified.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Modified
		{ 
			get { return TextBoxControl.Modified; }
			set { TextBoxControl.Modified = value; }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the text in the TextBox control can be changed.
		/// </summary>
		[DefaultValue(false)]
		[RefreshProperties(RefreshProperties.Repaint)]
		public bool ReadOnly 
		{
			get { return TextBoxControl.ReadOnly; }
			set {TextBoxControl.ReadOnly = value; }
		}

		/// <summary>
		/// A string value containing the currently selected text in the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string SelectedText
		{
			get{ return TextBoxControl.SelectedText; }
			set { TextBoxControl.SelectedText = value; }
		}

		/// <summary>
		/// An integer value indicating the number of characters selected in the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SelectionLength
		{
			get { return TextBoxControl.SelectionLength; }
			set{ TextBoxControl.SelectionLength = value; }
		}
		
		/// <summary>
		/// An integer value indicating the zero-based starting point of the text selected in the control.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionStart
		{ 
			get { return TextBoxControl.SelectionStart; }
			set { TextBoxControl.SelectionStart = value; }
		}

		/// <summary>
		/// Determines if the keyboard shortcuts (Cut, Copy, Paste, Delete, SelectAll, Undo) are
		/// enabled (true) or disabled (false).
		/// </summary>
		[DefaultValue(true)]
		public virtual bool ShortcutsEnabled
		{
			get { return TextBoxControl.ShortcutsEnabled; }
			set { TextBoxControl.ShortcutsEnabled = value; }
		}
		
		/// <summary>
		/// Gets or sets the value of the TextBox element.
		/// </summary>
		/// <remarks>This member overrides <see cref="System.Windows.Forms.Control.Text" />.</remarks>
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
		[Category("Appearance"), Localizable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		public override string Text
		{
			// Reads and writes only the inner editor, so the base Control text is never set by
			// this property.
			get { return TextBoxControl.Text; }
			set { TextBoxControl.Text = value; }
		}
		
		/// <summary>
		/// Returns the total num of characters in the control.
		/// </summary>
		[Browsable(false)]
		public virtual int TextLength
		{
			get { return TextBoxControl.TextLength; }
		}
		
		/// <summary>
		/// Gets or sets a value indicating whether the contents of a multiline TextBox should be wrapped.
		/// </summary>
		[Localizable(true)]
		[DefaultValue(true)]
		public bool WordWrap
		{
			get { return TextBoxControl.WordWrap; }
			set {TextBoxControl.WordWrap = value; }
		}
		
		#endregion

		#region Protected Properties

			/// <summary>
			/// Gets the control that contains the text.
			/// </summary>
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
			protected UndoRedoTextBox TextBoxControl
			{
				get { return m_textBox; }
			}

		#endregion
	
		/// <summary>
		/// Hides the inherited collection from code typed as RoundTextBox. The constructor still
		/// reaches the real collection through this.
		/// </summary>
		private System.Windows.Forms.Control.ControlCollection Controls
		{
			get { return base.Controls; }
		}

		#region Color Properties
		/// <summary>
		/// Gets or sets the ForeColor (color of the text) of the TextBox control.
		/// </summary>
		public Color TextColor
		{
			// Colours only the inner editor. The area around it inside the border keeps this
			// control's BackColor, which the constructor sets to the window colour.
			get { return m_textBox.ForeColor; }
			set { m_textBox.ForeColor = value; }
		}
		
		/// <summary>
		/// Gets or sets the BackColor (text box color) of the TextBox control.
		/// </summary>
		public Color TextBackColor
		{
			// Separate from BackColor; if the two differ, the padding band around the editor shows
			// BackColor.
			get { return m_textBox.BackColor; }
			set { m_textBox.BackColor = value; }
		}
		
		#endregion

		/// <summary>
		/// Field initializers run before the base constructor, so TextBoxControl is never null,
		/// even in overrides such as OnLayout called during construction.
		/// </summary>
		readonly UndoRedoTextBox m_textBox = new UndoRedoTextBox();

		#region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public RoundTextBox()
		{
			//common defaults
			BackColor = SystemColors.Window;
			// The outer control draws the only visible border; the inner editor's border is turned
			// off below.
			BorderStyle = BorderStyle.FixedSingle;
			BorderColor = SystemColors.WindowFrame;
			// Docking fills the area inside Padding, so the 3 pixels on each side keep the text
			// clear of the rounded border.
			Padding = new Padding(3);

			TextBoxControl.BorderStyle = BorderStyle.None;
			TextBoxControl.Dock = DockStyle.Fill;
			// Handlers are hooked before the editor is added, so no change made after it joins the
			// control is missed.
			TextBoxControl.TextChanged += TextBox_TextChanged;
			TextBoxControl.KeyUp += TextBox_KeyUp;
			TextBoxControl.MouseMove += TextBox_MouseMove;
			// Accepted by OnControlAdded because it is the same instance as m_textBox; any other
			// child throws.
			Controls.Add(TextBoxControl);
		}
		#endregion

		/// <summary>
		/// Re-raises the inner editor's change with this control as sender. Text is stored only in
		/// the inner editor, so this is how listeners of this control learn of edits.
		/// </summary>
		private void TextBox_TextChanged(object sender, System.EventArgs e)
		{
			//bubble event
			if (TextChanged != null)
				TextChanged(this, e);
		}

		/// <summary>
		/// Overridden to limit controls contained
		/// to the one textbox.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			// The base handler runs first, so ControlAdded subscribers see the added control
			// before the exception is thrown.
			base.OnControlAdded(e);
			//only one control can be the contained child,
			if (e.Control != TextBoxControl)
				throw new ApplicationException("Cannot add control to RoundTextBox!");
		}

		/// <summary>
		/// Raises the Layout event.
		/// </summary>
		/// <param name="e">A LayoutEventArgs that contains the event data.</param>
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
			// Only a single-line editor fixes the height; a multiline one keeps whatever height
			// the caller sets.
			if (!TextBoxControl.Multiline)
			{
				// Height is the editor height plus top and bottom padding. For example, an editor
				// 20 high with Padding(3) gives 20 + 6 = 26.
				Height = TextBoxControl.Height + Padding.Vertical;
			}
		}
		
		/// <summary>
		/// The keyup event.  This allows us to track the cursor in the
		/// different ways that the cursor can move.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_KeyUp(object sender, KeyEventArgs e)
		{
			// Raises this control's KeyUp for a key released in the inner editor, then checks
			// whether keyboard navigation changed the selection.
			base.OnKeyUp(e);
			//now test to see if selection has changed
			CheckSelectionChanged();
		}

		/// <summary>
		/// The MouseMove event.  This allows us to track the cursor in the
		/// different ways that the cursor can move.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void TextBox_MouseMove(object sender, MouseEventArgs e)
		{
			// Runs on every mouse move, so a drag selection raises SelectionChanged while it
			// grows. Moves that leave the length unchanged raise nothing.
			CheckSelectionChanged();
		}

		int m_oldSelectionLength;
		/// <summary>
		/// Checks the selection and raises the SelectionChanged if the
		/// selection has changed since last time
		/// </summary>
		private void CheckSelectionChanged()
		{
			// Only the selection length is compared. Moving the caret, or shifting a selection
			// without changing its length, raises nothing. Going from length 0 to 3 raises the
			// event once.
			if (m_oldSelectionLength != m_textBox.SelectionLength)
				OnSelectionChanged(EventArgs.Empty);
			// Stored after the compare, so the next check is made against the latest length.
			m_oldSelectionLength = TextBoxControl.SelectionLength;
		}

		/// <summary>
		/// Raises the SelectionChanged event
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}


		#region Text clipboard
		/// <summary>
		/// Cuts the current text to the clipboard.
		/// </summary>
		public void Cut()
		{
			TextBoxControl.Cut();
		}

		/// <summary>
		/// Copies the content of the TextBox to the clipboard.
		/// </summary>
		public void Copy()
		{
			TextBoxControl.Copy();
		}

		/// <summary>
		/// Replaces the content of the current TextBox with
		/// the contents of the clipboard.
		/// </summary>
		public void Paste()
		{
			TextBoxControl.Paste();
		}
		#endregion

		#region IUndoRedo Members

		/// <summary>
		/// Event that is raised just before an undo record is creted.
		/// </summary>
		public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
		{
			// Handlers are stored on the inner editor, not on this control.
			add { TextBoxControl.PreUndoRecordCreated += value; }
			remove { TextBoxControl.PreUndoRecordCreated -= value; }
		}

		/// <summary>
		/// Event that is raised just before an redotry record is created.
		/// </summary>
		public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
		{
			add { TextBoxControl.PreRedoRecordCreated += value; }
			remove { TextBoxControl.PreRedoRecordCreated -= value; }
		}

		/// <summary>
		/// Event raised when an undo record is created.
		/// </summary>
		public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
		{
			add { TextBoxControl.UndoRecordCreated += value; }
			remove { TextBoxControl.UndoRecordCreated -= value; }
		}

		/// <summary>
		/// Event raised when an redo record is created.
		/// </summary>
		public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
		{
			add { TextBoxControl.RedoRecordCreated += value; }
			remove { TextBoxControl.RedoRecordCreated -= value; }
		}

		/// <summary>
		/// Event raied when an undo command is being performed.
		/// </summary>
		public event EventHandler PerformUndo
		{
			add { TextBoxControl.PerformUndo += value; }
			remove { TextBoxControl.PerformUndo -= value; }
		}

		/// <summary>
		/// Event raied when an redo command is being performed.
		/// </summary>
		public event EventHandler PerformRedo
		{
			add { TextBoxControl.PerformRedo += value; }
			remove { TextBoxControl.PerformRedo -= value; }
		}

		/// <summary>
		/// Method that performs an undo cycle.
		/// </summary>
		public void Undo()
		{
			// All undo and redo work, including the stacks, lives in the inner editor; this
			// control keeps no undo state of its own.
			TextBoxControl.Undo();
		}

		/// <summary>
		/// Method that performs an undo cycle.
		/// </summary>
		/// <param name="useEvent">A value indicates if the undo commmand event should be raised.</param>
		public void Undo(bool useEvent)
		{
			TextBoxControl.Undo(useEvent);
		}

		/// <summary>
		/// Method that performs a redo cycle.
		/// </summary>
		public void Redo()
		{
			TextBoxControl.Redo();
		}

		/// <summary>
		/// Method that performs a redo cycle.
		/// </summary>
		/// <param name="useEvent">A value indicates if the redo commmand event should be raised.</param>
		public void Redo(bool useEvent)
		{
			TextBoxControl.Redo(useEvent);
		}

		/// <summary>
		/// Method that cleans the undo buffer.
		/// </summary>
		public void CleanUndoStack()
		{
			// Clears only the inner editor's undo stack; the redo stack is cleared separately by
			// CleanRedoStack.
			TextBoxControl.CleanUndoStack();
		}

		/// <summary>
		/// Method that cleans the redo buffer.
		/// </summary>
		public void CleanRedoStack()
		{
			TextBoxControl.CleanRedoStack();
		}
		#region Explicit definitions
		/// <summary>
		/// Interface subscriptions go through the public event, so they also end up on the inner
		/// editor, and removal through either path detaches the same handler.
		/// </summary>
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

		/// <summary>
		/// Interface calls reach the same public methods, so derived code and interface callers
		/// share one path to the inner editor.
		/// </summary>
		void IUndoRedo.Undo()
		{
			Undo();
		}

		void IUndoRedo.Undo(bool useEvent)
		{
			Undo(useEvent);
		}

		void IUndoRedo.Redo()
		{
			Redo();
		}

		void IUndoRedo.Redo(bool useEvent)
		{
			Redo(useEvent);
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

		#endregion
	}
}
