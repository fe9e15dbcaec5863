/*
 * Wraps an UndoRedoTextBox in a UserControl that draws a frame and padding around it. The inner
 * box still does all the editing and undo/redo. Nearly every property, command and undo/redo
 * member passes straight through to that one inner box. The constructor docks the inner box to
 * fill the padded area, and adding any other child throws. The wrapper re-raises events from the
 * inner box in several ways: text changes directly; key-down, key-up and mouse clicks through the
 * base class's On methods; and SelectionChanged when a key-up or mouse move finds a new selection
 * length.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

using Evdador.Drawing;

namespace Evdador.Forms
{
	public class TextBox : UserControl, IUndoRedo
	{
		/// <summary>
		/// The single inner box that holds the text and selection and receives every undo/redo
		/// call; TextBoxControl returns this same instance, so the two names are interchangeable
		/// inside the class.
		/// </summary>
		private readonly UndoRedoTextBox m_textBox = new UndoRedoTextBox();
		/// <summary>
		/// Declared here rather than inherited, and raised only by TextBox_TextChanged when the
		/// inner box's text changes, with this control as sender instead of the inner box.
		/// </summary>
		public event EventHandler TextChanged;
		/// <summary>
		/// Raised by OnSelectionChanged when CheckSelectionChanged finds the selection length
		/// differs from the one last recorded.
		/// </summary>
		public event EventHandler SelectionChanged;
		/// <summary>
		/// Each handler is added to the container alone, which also raises KeyDown for keys typed
		/// in the inner box, so it hears keys whichever of them has focus. Remove detaches it from
		/// both.
		/// </summary>
		public event KeyEventHandler KeyDown
		{
			add
			{
				base.KeyDown += value;
			}
			remove
			{
				base.KeyDown -= value;
				TextBoxControl.KeyDown -= value;
			}
		}
		/// <summary>
		/// Works like KeyDown: handlers live on the container, which TextBox_KeyUp feeds by calling
		/// base.OnKeyUp for keys released in the inner box.
		/// </summary>
		public event KeyEventHandler KeyUp
		{
			add
			{
				base.KeyUp += value;
			}
			remove
			{
				base.KeyUp -= value;
				TextBoxControl.KeyUp -= value;
			}
		}
		/// <summary>
		/// Nothing forwards the inner box's KeyPress to the container, so each handler is attached
		/// to both controls, and a key press in the inner box reaches it through the inner box's
		/// own event.
		/// </summary>
		public event KeyPressEventHandler KeyPress
		{
			add
			{
				base.KeyPress += value;
				TextBoxControl.KeyPress += value;
			}
			remove
			{
				base.KeyPress -= value;
				TextBoxControl.KeyPress -= value;
			}
		}
		/// <summary>
		/// Attached to both controls, so the handler runs once for each focus event raised by
		/// either of them.
		/// </summary>
		public event EventHandler GotFocus
		{
			add
			{
				base.GotFocus += value;
				TextBoxControl.GotFocus += value;
			}
			remove
			{
				base.GotFocus -= value;
				TextBoxControl.GotFocus -= value;
			}
		}
		public event EventHandler LostFocus	
		{
			add
			{
				base.LostFocus += value;
				TextBoxControl.LostFocus += value;
			}
			remove
			{
				base.LostFocus -= value;
				TextBoxControl.LostFocus -= value;
			}
		}
		/// <summary>
		/// Has no container counterpart, so handlers go to the inner box only.
		/// </summary>
		public event EventHandler<EventArgs> SelectedAll
		{
			add { TextBoxControl.SelectedAll += value; }
			remove { TextBoxControl.SelectedAll -= value; }
		}

		/// <summary>
		/// Selection length seen at the last check; it starts at 0, which matches an empty
		/// selection.
		/// </summary>
		private int m_oldSelectionLength;
		public TextBox()
		{
			SuspendLayout();
			BackColor = SystemColors.Window;
			BorderStyle = BorderStyle.FixedSingle;
			BorderColor = SystemColors.WindowFrame;
			// Padding of 3 on each side leaves a band of the container's Window back colour
			// between the frame and the docked inner box, which draws no border of its own.
			Padding = new Padding(3);
				
			TextBoxControl.BorderStyle = BorderStyle.None;
			TextBoxControl.Dock = DockStyle.Fill;

			// These handlers forward the inner box's events to this control; the KeyUp and
			// MouseMove ones also drive selection tracking.
			TextBoxControl.TextChanged += TextBox_TextChanged;
			TextBoxControl.KeyUp += TextBox_KeyUp;
			TextBoxControl.KeyDown += TextBoxControl_KeyDown;
			TextBoxControl.MouseMove += TextBox_MouseMove;
			TextBoxControl.MouseClick += TextBoxControl_MouseClick;

			
			// Added after its handlers are wired; OnControlAdded lets it through because it is the
			// inner box.
			Controls.Add(TextBoxControl);
			ResumeLayout();
		}

		/// <summary>
		/// Calling base.OnKeyDown raises the container's KeyDown, which is where the KeyDown
		/// accessor stores handlers, so keys pressed in the inner box reach them.
		/// </summary>
		void TextBoxControl_KeyDown(object sender, KeyEventArgs e)
		{
			base.OnKeyDown(e);
		}

		/// <summary>
		/// Re-raises clicks on the inner box as the container's MouseClick with the same event
		/// args, so the coordinates stay relative to the inner box, not to this control.
		/// </summary>
		void TextBoxControl_MouseClick(object sender, MouseEventArgs e)
		{
			base.OnMouseClick(e);
		}

		void TextBox_TextChanged(object sender, EventArgs e)
		{
			if (TextChanged != null)
				TextChanged(this, e);
		}

		/// <summary>
		/// Throws ApplicationException for any child other than the inner box; base.OnControlAdded
		/// has already run, so ControlAdded subscribers still hear of the rejected control.
		/// </summary>
		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control!= TextBoxControl)
				throw new System.ApplicationException("Cannot add control to RoundTextBox!");
		}
		protected override void OnLayout(LayoutEventArgs e)
		{
			base.OnLayout(e);
		}
		
		/// <summary>
		/// Raises the container's KeyUp first and then checks the selection, so KeyUp handlers run
		/// before any SelectionChanged for the same key.
		/// </summary>
		private void TextBox_KeyUp(object sender, KeyEventArgs e)
		{
			base.OnKeyUp(e);
			CheckSelectionChanged();
		}

		private void TextBox_MouseMove(object sender, MouseEventArgs e)
		{
			CheckSelectionChanged();
		}

		/// <summary>
		/// Compares lengths only. Going from nothing selected (0) to five characters raises the
		/// event and stores 5. Moving the caret, or shifting a 5-character selection from index 0
		/// to index 2, keeps the length unchanged and raises nothing. The stored length is
		/// refreshed after every check, whether or not the event fired.
		/// </summary>
		private void CheckSelectionChanged()
		{
			if (m_oldSelectionLength != m_textBox.SelectionLength)
				OnSelectionChanged(EventArgs.Empty);
			m_oldSelectionLength = TextBoxControl.SelectionLength;
		}

		/// <summary>
		/// Subclasses can override this to react to selection changes; calling the base keeps
		/// SelectionChanged raised.
		/// </summary>
		protected virtual void OnSelectionChanged(EventArgs e)
		{
			if (SelectionChanged != null)
				SelectionChanged(this, e);
		}
			
		/// <summary>
		/// The properties below read and write the inner box directly; the designer leaves out of
		/// generated code any value equal to a property's DefaultValue.
		/// </summary>
		[DefaultValue(false)]
		public bool AcceptsReturn
		{
			get { return TextBoxControl.AcceptsReturn; }
			set { TextBoxControl.AcceptsReturn = value; }
		}
		[Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Localizable(true), EditorBrowsable(EditorBrowsableState.Always), Browsable(true)]
		public AutoCompleteStringCollection AutoCompleteCustomSource
		{
			get { return TextBoxControl.AutoCompleteCustomSource; }
			set { TextBoxControl.AutoCompleteCustomSource = value; }
		}
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DefaultValue(typeof(AutoCompleteMode), "AutoCompleteMode.None")]
		public AutoCompleteMode AutoCompleteMode
		{
			get { return TextBoxControl.AutoCompleteMode; }
			set { TextBoxControl.AutoCompleteMode = value; }
		}
		[Browsable(true), EditorBrowsable(EditorBrowsableState.Always), DefaultValue(typeof(AutoCompleteSource), "AutoCompleteSource.None")]
		public AutoCompleteSource AutoCompleteSource
		{
			get { return TextBoxControl.AutoCompleteSource; }
			set { TextBoxControl.AutoCompleteSource = value; }
		}
		[DefaultValue(typeof(CharacterCasing), "CharacterCasing.Normal")]
		public CharacterCasing CharacterCasing
		{
			get { return TextBoxControl.CharacterCasing; }
			set { TextBoxControl.CharacterCasing = value; }
		}

		public bool Multiline
		{
			get { return TextBoxControl.Multiline; }
			set { TextBoxControl.Multiline = value; }
		}

		[DefaultValue('\x0'), RefreshProperties(RefreshProperties.Repaint), Localizable(true)]
		public char PasswordChar
		{
			get { return TextBoxControl.PasswordChar; }
			set { TextBoxControl.PasswordChar = value; }
		}
		[Localizable(true), DefaultValue(typeof(ScrollBars), "ScrollBars.None")]
		public ScrollBars ScrollBars
		{
			get { return TextBoxControl.ScrollBars; }
			set { TextBoxControl.ScrollBars = value; }
		}
		[DefaultValue(typeof(HorizontalAlignment), "HorizontalAlignment.Left"), Localizable(true)]
		public HorizontalAlignment TextAlign
		{
			get { return TextBoxControl.TextAlign; }
			set { TextBoxControl.TextAlign = value; }
		}
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(false)]
		public bool UseSystemPasswordChar
		{
			get { return TextBoxControl.UseSystemPasswordChar; }
			set { TextBoxControl.UseSystemPasswordChar = value; }
		}
		[DefaultValue(false)]
		public bool AcceptsTab
		{
			get { return TextBoxControl.AcceptsTab; }
			set { TextBoxControl.AcceptsTab = value; }
		}
		[DefaultValue(true)]
		public bool HideSelection
		{
			get { return TextBoxControl.HideSelection; }
			set { TextBoxControl.HideSelection = value; }
		}
		/// <summary>
		/// Hidden from designer serialization because Text already carries the same content.
		/// </summary>
		[Localizable(true), Editor("System.Windows.Forms.Design.StringArrayEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor)), MergableProperty(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string[] Lines
		{
			get { return TextBoxControl.Lines; }
			set { TextBoxControl.Lines = value; }
		}
		[DefaultValue(32767), Localizable(true)]
		public virtual int MaxLength
		{
			get { return TextBoxControl.MaxLength; }
			set { TextBoxControl.MaxLength = value; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Modified
		{
			get { return TextBoxControl.Modified; }
			set { TextBoxControl.Modified = value; }
		}
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(false)]
		public bool ReadOnly
		{
			get { return TextBoxControl.ReadOnly; }
			set { TextBoxControl.ReadOnly = value; }
		}
		/// <summary>
		/// Setting SelectedText replaces the inner box's selection. None of the selection setters
		/// here, nor SelectAll, call CheckSelectionChanged, so SelectionChanged waits for the next
		/// key-up or mouse move over the inner box.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual string SelectedText
		{
			get { return TextBoxControl.SelectedText; }
			set { TextBoxControl.SelectedText = value; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual int SelectionLength
		{
			get { return TextBoxControl.SelectionLength; }
			set { TextBoxControl.SelectionLength = value; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int SelectionStart
		{
			get { return TextBoxControl.SelectionStart; }
			set { TextBoxControl.SelectionStart = value; }
		}
		[DefaultValue(true)]
		public virtual bool ShortcutsEnabled
		{
			get { return TextBoxControl.ShortcutsEnabled; }
			set { TextBoxControl.ShortcutsEnabled = value; }
		}
		/// <summary>
		/// Overrides the inherited Text so reads and writes go to the inner box; a set reaches
		/// TextChanged subscribers through the inner box's event and TextBox_TextChanged.
		/// </summary>
		[Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor)), EditorBrowsable(EditorBrowsableState.Always), Category("Appearance"), Browsable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Localizable(true)]
		public override string Text
		{
			get { return TextBoxControl.Text; }
			set { TextBoxControl.Text = value; }
		}
		[Browsable(false)]
		public virtual int TextLength
		{
			get { return TextBoxControl.TextLength; }
		}
		[Localizable(true), DefaultValue(true)]
		public bool WordWrap
		{
			get { return TextBoxControl.WordWrap; }
			set { TextBoxControl.WordWrap = value; }
		}
		/// <summary>
		/// Exposes the inner box to subclasses; Content visibility makes the designer write the
		/// inner box's own properties rather than the reference itself.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		protected UndoRedoTextBox TextBoxControl
		{
			get { return  m_textBox; }
		}
	

		/// <summary>
		/// Hides the inherited Controls within this class only; outside code still reaches the base
		/// collection, so OnControlAdded is what rejects other children.
		/// </summary>
		private Control.ControlCollection Controls
		{
			get { return base.Controls; }
		}
		public void Cut()
		{
			TextBoxControl.Cut();
		}
		public void Copy()
		{
			TextBoxControl.Copy();
		}
		public void Paste()
		{
			TextBoxControl.Paste();
		}
		public void SelectAll()
		{
			TextBoxControl.SelectAll();
		}
		/// <summary>
		/// Colours of the inner box itself, separate from the inherited BackColor, which shows only
		/// in the padded band around it.
		/// </summary>
		public Color TextColor
		{
			get
			{
				return m_textBox.ForeColor;
			}
			set
			{
				m_textBox.ForeColor = value;
			}
		}
		public Color TextBackColor
		{
			get
			{
				return m_textBox.BackColor;
			}
			set
			{
				m_textBox.BackColor = value;
			}
		}
        #region IUndoRedo Members

        /// <summary>
        /// The public undo/redo events and methods hand each call to the inner box, so the handlers
        /// and the undo and redo stacks all belong to it.
        /// </summary>
        public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
        {
            add { TextBoxControl.PreUndoRecordCreated += value; }
            remove { TextBoxControl.PreUndoRecordCreated -= value; }
        }

        public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
        {
            add { TextBoxControl.PreRedoRecordCreated += value; }
            remove { TextBoxControl.PreRedoRecordCreated -= value; }
        }

        public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
        {
            add { TextBoxControl.UndoRecordCreated += value; }
            remove { TextBoxControl.UndoRecordCreated -= value; }
        }

        public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
        {
            add { TextBoxControl.RedoRecordCreated += value; }
            remove { TextBoxControl.RedoRecordCreated -= value; }
        }

        public event EventHandler PerformUndo
        {
            add { TextBoxControl.PerformUndo += value; }
            remove { TextBoxControl.PerformUndo -= value; }
        }

        public event EventHandler PerformRedo
        {
            add { TextBoxControl.PerformRedo += value; }
            remove { TextBoxControl.PerformRedo -= value; }
        }

        public void Undo()
        {
            TextBoxControl.Undo();
        }

        public void Undo(bool useEvent)
        {
            TextBoxControl.Undo(useEvent);
        }

        public void Redo()
        {
            TextBoxControl.Redo();
        }

        public void Redo(bool useEvent)
        {
            TextBoxControl.Redo(useEvent);
        }

        public void CleanUndoStack()
        {
            TextBoxControl.CleanUndoStack();
        }

        public void CleanRedoStack()
        {
            TextBoxControl.CleanRedoStack();
        }

        #endregion

        #region IUndoRedo Members

        /// <summary>
        /// The explicit interface members forward to the public ones above, so calls through an
        /// IUndoRedo reference and direct calls reach the same inner box handlers and stacks.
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
    }

}
