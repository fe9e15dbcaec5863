using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Resources;
using Evdador.Diagnostics;
using Evdador.Drawing;
using Evdador.Forms;
using Evdador.Xml.Podcasting;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;
using Evdador.Podium.Properties;
using Trace = Evdador.Diagnostics.Trace;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Editing panel for the current episode. It keeps its own undo and redo stacks for adding,
	/// deleting and moving between episodes, and sends every record-created and perform event to
	/// the application's UndoRedoManager.
	/// </summary>
	internal class EpisodeGroupBox : GroupBox, IUndoRedo
	{
		#region Variables

		private IContainer components;

		private GroupBoxToolStrip titleToolStrip;
		private PictureBox pictureBox;

		private RoundTextBox titleTextBox;
		private RoundTextBox authorTextBox;
		private RoundTextBox descriptionTextBox;

		private ToolStripPlayButton playButton;
		private ToolStripStopButton stopButton;
		private ToolStripAddButton addButton;
		private ToolStripDeleteButton deleteButton;
		private ToolStripLeftButton prevButton;
		private ToolStripRightButton nextButton;

		private GradientTextButton minimiseButton;
		private TextButton byButton;

		#endregion

		#region Undo Variables

		/// <summary>
		/// Both lists work as stacks: the last element is the top. Only Undo fills the redo stack.
		/// The add, delete and navigation handlers, and Redo, push onto the undo stack.
		/// </summary>
		private List<IUndoRecord> m_undoStack = new List<IUndoRecord>();
		private List<IUndoRecord> m_redoStack = new List<IUndoRecord>();

		#endregion

		#region Events

		public event EventHandler PerformRedo;
		public event EventHandler PerformUndo;
		public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated;
		public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated;
		public event UndoRedoRecordCreatedEventHandler RedoRecordCreated;
		public event UndoRedoRecordCreatedEventHandler UndoRecordCreated;

		#endregion

		#region Construct / Initialise

		/// <summary>
		/// Dispose of the resources (other than memory) used by the <see cref="Control"/>.
		/// </summary>
		/// <param name="disposing">
		/// <b>True</b> to release both managed and unmanaged resources; <b>false</b>
		/// to release only unmanaged resources.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Initialise the user interface of this <see cref="EpisodeGroupBox"/>.
		/// </summary>
		private void InitializeComponent()
		{
			System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
			System.Drawing.Drawing2D.ColorBlend colorBlend2 = new System.Drawing.Drawing2D.ColorBlend();
			System.Drawing.Drawing2D.ColorBlend colorBlend3 = new System.Drawing.Drawing2D.ColorBlend();
			this.descriptionTextBox = new Evdador.Podium.Controls.RoundTextBox();
			this.titleToolStrip = new Evdador.Podium.Controls.GroupBoxToolStrip();
			this.playButton = new Evdador.Podium.Controls.ToolStripPlayButton();
			this.stopButton = new Evdador.Podium.Controls.ToolStripStopButton();
			this.prevButton = new Evdador.Podium.Controls.ToolStripLeftButton();
			this.nextButton = new Evdador.Podium.Controls.ToolStripRightButton();
			this.addButton = new Evdador.Podium.Controls.ToolStripAddButton();
			this.deleteButton = new Evdador.Podium.Controls.ToolStripDeleteButton();
			this.titleTextBox = new Evdador.Podium.Controls.RoundTextBox();
			this.authorTextBox = new Evdador.Podium.Controls.RoundTextBox();
			this.pictureBox = new Evdador.Podium.Controls.PictureBox();
			this.minimiseButton = new Evdador.Forms.GradientTextButton();
			this.byButton = new Evdador.Forms.TextButton();
			this.titleToolStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// descriptionTextBox
			// 
			this.descriptionTextBox.AllowDrop = true;
			this.descriptionTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.descriptionTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
			this.descriptionTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
			this.descriptionTextBox.BackColor = System.Drawing.Color.White;
			this.descriptionTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.descriptionTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
			this.descriptionTextBox.Font = new System.Drawing.Font("Century Gothic", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.descriptionTextBox.Location = new System.Drawing.Point(0, 31);
			this.descriptionTextBox.Margin = new System.Windows.Forms.Padding(0);
			this.descriptionTextBox.Multiline = true;
			this.descriptionTextBox.Name = "descriptionTextBox";
			this.descriptionTextBox.Padding = new System.Windows.Forms.Padding(3);
			this.descriptionTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.descriptionTextBox.Size = new System.Drawing.Size(455, 219);
			this.descriptionTextBox.TabIndex = 2;
			this.descriptionTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.descriptionTextBox.TextBackColor = System.Drawing.SystemColors.Window;
			this.descriptionTextBox.TextColor = System.Drawing.SystemColors.WindowText;
			this.descriptionTextBox.SelectionChanged += new System.EventHandler(this.TextBox_SelectionChanged);
			this.descriptionTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// titleToolStrip
			// 
			this.titleToolStrip.AllowDrop = true;
			this.titleToolStrip.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
			this.titleToolStrip.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
			this.titleToolStrip.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.titleToolStrip.Controls.Add(this.playButton);
			this.titleToolStrip.Controls.Add(this.stopButton);
			this.titleToolStrip.Controls.Add(this.prevButton);
			this.titleToolStrip.Controls.Add(this.nextButton);
			this.titleToolStrip.Controls.Add(this.addButton);
			this.titleToolStrip.Controls.Add(this.deleteButton);
			this.titleToolStrip.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.titleToolStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			colorBlend1.Colors = new Color[] {
        Color.FromArgb(255, 255, 255),
        Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0))))),
        Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))))};
			colorBlend1.Positions = new float[] {
        0F,
        0.5F,
        1F};
			this.titleToolStrip.GradientInterpolation = colorBlend1;
			this.titleToolStrip.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.titleToolStrip.Location = new System.Drawing.Point(31, 0);
			this.titleToolStrip.Margin = new System.Windows.Forms.Padding(0);
			this.titleToolStrip.Name = "titleToolStrip";
			this.titleToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
			this.titleToolStrip.Size = new System.Drawing.Size(243, 32);
			this.titleToolStrip.TabIndex = 3;
			this.titleToolStrip.TabStop = false;
			this.titleToolStrip.Title = "episode";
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
			this.playButton.Location = new System.Drawing.Point(82, 6);
			this.playButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.playButton.Mnemonic = '\0';
			this.playButton.Name = "playButton";
			this.playButton.NormalImage = null;
			this.playButton.PressedBackColor = System.Drawing.Color.Transparent;
			this.playButton.PressedBorderColor = System.Drawing.Color.Transparent;
			this.playButton.PressedImage = null;
			this.playButton.Size = new System.Drawing.Size(20, 20);
			this.playButton.TabIndex = 1;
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
			this.stopButton.Location = new System.Drawing.Point(108, 6);
			this.stopButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.stopButton.Mnemonic = '\0';
			this.stopButton.Name = "stopButton";
			this.stopButton.NormalImage = null;
			this.stopButton.PressedBackColor = System.Drawing.Color.Transparent;
			this.stopButton.PressedBorderColor = System.Drawing.Color.Transparent;
			this.stopButton.PressedImage = null;
			this.stopButton.Size = new System.Drawing.Size(20, 20);
			this.stopButton.TabIndex = 2;
			this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
			// 
			// prevButton
			// 
			this.prevButton.BackColor = System.Drawing.Color.Transparent;
			this.prevButton.BorderColor = System.Drawing.Color.Transparent;
			this.prevButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.prevButton.DisabledBackColor = System.Drawing.Color.Transparent;
			this.prevButton.DisabledBorderColor = System.Drawing.Color.Transparent;
			this.prevButton.DisabledImage = null;
			this.prevButton.HoverBackColor = System.Drawing.Color.Transparent;
			this.prevButton.HoverBorderColor = System.Drawing.Color.Transparent;
			this.prevButton.HoverImage = null;
			this.prevButton.Location = new System.Drawing.Point(134, 6);
			this.prevButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.prevButton.Mnemonic = '\0';
			this.prevButton.Name = "prevButton";
			this.prevButton.NormalImage = null;
			this.prevButton.PressedBackColor = System.Drawing.Color.Transparent;
			this.prevButton.PressedBorderColor = System.Drawing.Color.Transparent;
			this.prevButton.PressedImage = null;
			this.prevButton.Size = new System.Drawing.Size(20, 20);
			this.prevButton.TabIndex = 3;
			this.prevButton.Click += new System.EventHandler(this.prevButton_Click);
			// 
			// nextButton
			// 
			this.nextButton.BackColor = System.Drawing.Color.Transparent;
			this.nextButton.BorderColor = System.Drawing.Color.Transparent;
			this.nextButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.nextButton.DisabledBackColor = System.Drawing.Color.Transparent;
			this.nextButton.DisabledBorderColor = System.Drawing.Color.Transparent;
			this.nextButton.DisabledImage = null;
			this.nextButton.HoverBackColor = System.Drawing.Color.Transparent;
			this.nextButton.HoverBorderColor = System.Drawing.Color.Transparent;
			this.nextButton.HoverImage = null;
			this.nextButton.Location = new System.Drawing.Point(160, 6);
			this.nextButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.nextButton.Mnemonic = '\0';
			this.nextButton.Name = "nextButton";
			this.nextButton.NormalImage = null;
			this.nextButton.PressedBackColor = System.Drawing.Color.Transparent;
			this.nextButton.PressedBorderColor = System.Drawing.Color.Transparent;
			this.nextButton.PressedImage = null;
			this.nextButton.Size = new System.Drawing.Size(20, 20);
			this.nextButton.TabIndex = 4;
			this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
			// 
			// addButton
			// 
			this.addButton.BackColor = System.Drawing.Color.Transparent;
			this.addButton.BorderColor = System.Drawing.Color.Transparent;
			this.addButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.addButton.DisabledBackColor = System.Drawing.Color.Transparent;
			this.addButton.DisabledBorderColor = System.Drawing.Color.Transparent;
			this.addButton.DisabledImage = null;
			this.addButton.HoverBackColor = System.Drawing.Color.Transparent;
			this.addButton.HoverBorderColor = System.Drawing.Color.Transparent;
			this.addButton.HoverImage = null;
			this.addButton.Location = new System.Drawing.Point(186, 6);
			this.addButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.addButton.Mnemonic = '\0';
			this.addButton.Name = "addButton";
			this.addButton.NormalImage = null;
			this.addButton.PressedBackColor = System.Drawing.Color.Transparent;
			this.addButton.PressedBorderColor = System.Drawing.Color.Transparent;
			this.addButton.PressedImage = null;
			this.addButton.Size = new System.Drawing.Size(20, 20);
			this.addButton.TabIndex = 5;
			this.addButton.Click += new System.EventHandler(this.addButton_Click);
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
			this.deleteButton.Location = new System.Drawing.Point(212, 6);
			this.deleteButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.deleteButton.Mnemonic = '\0';
			this.deleteButton.Name = "deleteButton";
			this.deleteButton.NormalImage = null;
			this.deleteButton.PressedBackColor = System.Drawing.Color.Transparent;
			this.deleteButton.PressedBorderColor = System.Drawing.Color.Transparent;
			this.deleteButton.PressedImage = null;
			this.deleteButton.Size = new System.Drawing.Size(20, 20);
			this.deleteButton.TabIndex = 6;
			this.deleteButton.Click += new System.EventHandler(this.deleteButton_Click);
			// 
			// titleTextBox
			// 
			this.titleTextBox.AllowDrop = true;
			this.titleTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.titleTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
			this.titleTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
			this.titleTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.titleTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.titleTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
			this.titleTextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.titleTextBox.Location = new System.Drawing.Point(273, 0);
			this.titleTextBox.Margin = new System.Windows.Forms.Padding(0);
			this.titleTextBox.Multiline = false;
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.Padding = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.titleTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.titleTextBox.Size = new System.Drawing.Size(35, 32);
			this.titleTextBox.TabIndex = 0;
			this.titleTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.titleTextBox.TextBackColor = System.Drawing.SystemColors.Window;
			this.titleTextBox.TextColor = System.Drawing.SystemColors.WindowText;
			this.titleTextBox.SelectionChanged += new System.EventHandler(this.TextBox_SelectionChanged);
			this.titleTextBox.TextChanged += new System.EventHandler(this.TextBox_TextChanged);
			// 
			// authorTextBox
			// 
			this.authorTextBox.AllowDrop = true;
			this.authorTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.authorTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
			this.authorTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
			this.authorTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.authorTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.authorTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
			this.authorTextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.authorTextBox.Location = new System.Drawing.Point(338, 0);
			this.authorTextBox.Margin = new System.Windows.Forms.Padding(0);
			this.authorTextBox.Multiline = false;
			this.authorTextBox.Name = "authorTextBox";
			this.authorTextBox.Padding = new System.Windows.Forms.Padding(3, 6, 3, 6);
			this.authorTextBox.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.authorTextBox.Size = new System.Drawing.Size(117, 32);
			this.authorTextBox.TabIndex = 1;
			this.authorTextBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.authorTextBox.TextBackColor = System.Drawing.SystemColors.Window;
			this.authorTextBox.TextColor = System.Drawing.SystemColors.WindowText;
			this.authorTextBox.SelectionChanged += new System.EventHandler(this.TextBox_SelectionChanged);
			// 
			// pictureBox
			// 
			this.pictureBox.AllowDrop = true;
			this.pictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.pictureBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
			this.pictureBox.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
			this.pictureBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.pictureBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.pictureBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			colorBlend2.Colors = new Color[] {
        Color.FromArgb(255, 255, 255),
        Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0))))),
        Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))))};
			colorBlend2.Positions = new float[] {
        0F,
        0.5F,
        1F};
			this.pictureBox.GradientInterpolation = colorBlend2;
			this.pictureBox.Image = null;
			this.pictureBox.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.pictureBox.Location = new System.Drawing.Point(454, 0);
			this.pictureBox.Margin = new System.Windows.Forms.Padding(0);
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.Size = new System.Drawing.Size(96, 250);
			this.pictureBox.TabIndex = 21;
			this.pictureBox.TabStop = false;
			// 
			// minimiseButton
			// 
			this.minimiseButton.AutoSize = false;
			this.minimiseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
			this.minimiseButton.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
			this.minimiseButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.minimiseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.minimiseButton.DisabledBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
			colorBlend3.Colors = new Color[] {
        Color.FromArgb(255, 255, 255),
        Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0))))),
        Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))))};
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
			this.minimiseButton.TabStop = false;
			this.minimiseButton.Text = "-";
			this.minimiseButton.Click += new System.EventHandler(this.minimiseButton_Click);
			// 
			// byButton
			// 
			this.byButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.byButton.AutoSize = false;
			this.byButton.BackColor = System.Drawing.SystemColors.Window;
			this.byButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.byButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.byButton.DisabledBackColor = System.Drawing.SystemColors.Window;
			this.byButton.DisabledBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.byButton.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.byButton.HoverBackColor = System.Drawing.SystemColors.Window;
			this.byButton.HoverBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.byButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.byButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.byButton.Location = new System.Drawing.Point(307, 0);
			this.byButton.Margin = new System.Windows.Forms.Padding(0);
			this.byButton.Name = "byButton";
			this.byButton.PressedBackColor = System.Drawing.SystemColors.Window;
			this.byButton.PressedBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.byButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.byButton.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.byButton.Size = new System.Drawing.Size(32, 32);
			this.byButton.TabIndex = 2;
			this.byButton.TabStop = false;
			this.byButton.Text = "by";
			// 
			// EpisodeGroupBox
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.Transparent;
			this.Controls.Add(this.minimiseButton);
			this.Controls.Add(this.titleToolStrip);
			this.Controls.Add(this.titleTextBox);
			this.Controls.Add(this.byButton);
			this.Controls.Add(this.authorTextBox);
			this.Controls.Add(this.descriptionTextBox);
			this.Controls.Add(this.pictureBox);
			this.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
			this.Name = "EpisodeGroupBox";
			this.Size = new System.Drawing.Size(550, 250);
			this.titleToolStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Initialise an instance of the <see cref="EpisodeGroupBox"/> class.
		/// </summary>
		public EpisodeGroupBox()
		{
			InitializeComponent();

			// Set user interface properties
			AllowDrop = true;

			titleToolStrip.AllowDrop = true;
			titleTextBox.AllowDrop = true;
			authorTextBox.AllowDrop = true;
			descriptionTextBox.AllowDrop = true;

			// All five drop surfaces share the same handlers, so a drop on any field is handled
			// the same way.
			DragEnter += new DragEventHandler(Control_DragEnter);
			DragDrop += new DragEventHandler(Control_DragDrop);
			DragLeave += new EventHandler(Control_DragLeave);

			titleToolStrip.DragEnter += new DragEventHandler(Control_DragEnter);
			titleToolStrip.DragDrop += new DragEventHandler(Control_DragDrop);
			titleToolStrip.DragLeave += new EventHandler(Control_DragLeave);

			titleTextBox.DragEnter += new DragEventHandler(Control_DragEnter);
			titleTextBox.DragDrop += new DragEventHandler(Control_DragDrop);
			titleTextBox.DragLeave += new EventHandler(Control_DragLeave);

			authorTextBox.DragEnter += new DragEventHandler(Control_DragEnter);
			authorTextBox.DragDrop += new DragEventHandler(Control_DragDrop);
			authorTextBox.DragLeave += new EventHandler(Control_DragLeave);

			descriptionTextBox.DragEnter += new DragEventHandler(Control_DragEnter);
			descriptionTextBox.DragDrop += new DragEventHandler(Control_DragDrop);
			descriptionTextBox.DragLeave += new EventHandler(Control_DragLeave);

			// This panel's undo records and perform requests go to the application's
			// UndoRedoManager.
			PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);

			PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
			PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

			titleTextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			titleTextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			titleTextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			titleTextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);

			// The text boxes send perform requests to ApplicationController, while the picture box
			// and this panel send them straight to UndoRedoManager.
			titleTextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
			titleTextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

			authorTextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			authorTextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			authorTextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			authorTextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);

			authorTextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
			authorTextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

			descriptionTextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			descriptionTextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			descriptionTextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			descriptionTextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);

			descriptionTextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
			descriptionTextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

			titleTextBox.SelectedAll += new EventHandler<EventArgs>(TextBox_SelectedAll);
			authorTextBox.SelectedAll += new EventHandler<EventArgs>(TextBox_SelectedAll);
			descriptionTextBox.SelectedAll += new EventHandler<EventArgs>(TextBox_SelectedAll);

			pictureBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			pictureBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			pictureBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			pictureBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);

			pictureBox.PerformUndo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformUndo);
			pictureBox.PerformRedo += new EventHandler(ApplicationController.Instance.UndoRedoManager.OnPerformRedo);

			// Each toolbar button is given its enabled image once at construction.
			InitialiseToolStripButtons();

			// Add event handlers
			ApplicationController.Instance.EpisodeController.RefreshUserInterface += new EventHandler(EpisodeController_RefreshUserInterface);
			ApplicationController.Instance.EpisodeController.SynchroniseData += new EventHandler(EpisodeController_SynchroniseData);
			ApplicationController.Instance.EpisodeController.SynchroniseUserInterface += new EventHandler(EpisodeController_SynchroniseUserInterface);
			ApplicationController.Instance.EpisodeController.DisableUserInterface += new DisableUserInterfaceEventHandler(EpisodeController_DisableUserInterface);
			ApplicationController.Instance.EpisodeController.EnableUserInterface += new EnableUserInterfaceEventHandler(EpisodeController_EnableUserInterface);
			ApplicationController.Instance.CultureChanged += new EventHandler(ApplicationController_CultureChanged);
		}

		/// <summary>
		/// Selecting all changes the selection length that CanCut and CanCopy depend on, so the UI
		/// is refreshed to re-evaluate them.
		/// </summary>
		private void TextBox_SelectedAll(object sender, EventArgs e)
		{
			ApplicationController.Instance.RefreshUI();
		}

		/// <summary>
		/// Raises the <see cref="Control.ApplicationFontChanged"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected override void OnApplicationFontChanged(EventArgs e)
		{
			base.OnApplicationFontChanged(e);

			// The application font is pushed to the fields and to all three states of the by
			// button, so they scale together.
			titleTextBox.Font = Font;
			byButton.Font = Font;
			byButton.HoverFont = Font;
			byButton.PressedFont = Font;
			authorTextBox.Font = Font;
			descriptionTextBox.Font = Font;
		}

		// ************************************************************************
		#region Event Handler
		/// <summary>
		/// Entering a <see cref="Control"/> control when dragging.
		/// </summary>
		/// <param name="sender">
		/// The source of the <see cref="Control.DragEnter"/> event.
		/// </param>
		/// <param name="e">
		/// A <see cref="DragEventArgs"/> that contains the event data.
		/// </param>
		private void Control_DragEnter(object sender, DragEventArgs e)
		{
			ApplicationController.Instance.DoDragEnter(e);
		}

		/// <summary>
		/// Dropping onto a <see cref="Control"/> control when dragging.
		/// </summary>
		/// <param name="sender">
		/// The source of the <see cref="Control.DragDrop"/> event.
		/// </param>
		/// <param name="e">
		/// A <see cref="DragEventArgs"/> that contains the event data.
		/// </param>
		private void Control_DragDrop(object sender, DragEventArgs e)
		{
			// The group box itself is passed as the drop target, not the field under the cursor.
			ApplicationController.Instance.DoDragDrop(e, this);
		}

		/// <summary>
		/// Leaving a <see cref="Control"/> control when dragging.
		/// </summary>
		/// <param name="sender">
		/// The source of the <see cref="Control.DragLeave"/> event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void Control_DragLeave(object sender, EventArgs e)
		{
			ApplicationController.Instance.DoDragLeave();
		}
		#endregion
		// ************************************************************************
		#endregion

		#region Public Properties
		/// <summary>
		/// Gets whether the control can cut.
		/// </summary>
		public override bool CanCut
		{
			get
			{
				return CanCopy;
			}
		}

		/// <summary>
		/// Gets whether the control can copy.
		/// </summary>
		public override bool CanCopy
		{
			get
			{
				// Copying needs a RoundTextBox as the selected control and a non-empty selection.
				// Cut uses the same rule.
				RoundTextBox textBox = SelectedControl as RoundTextBox;
				if (textBox != null && textBox.SelectionLength > 0)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Gets whether the control can paste.
		/// </summary>
		public override bool CanPaste
		{
			get
			{
				// Pasting needs text on the clipboard and a RoundTextBox as the selected control.
				// The selection may be empty.
				if (ClipboardManager.ContainsText && SelectedControl is RoundTextBox)
				{
					return true;
				}
				return false;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Cut from this <see cref="Control"/> control.
		/// </summary>
		public override void Cut()
		{
			base.Cut();

			// Only a RoundTextBox takes part. Focus goes back to the box after the clipboard
			// command.
			RoundTextBox textBox = SelectedControl as RoundTextBox;
			if (textBox != null)
			{
				textBox.Cut();
				textBox.Focus();
			}
		}

		/// <summary>
		/// Copy from this <see cref="Control"/> control.
		/// </summary>
		public override void Copy()
		{
			base.Copy();

			RoundTextBox textBox = SelectedControl as RoundTextBox;
			if (textBox != null)
			{
				textBox.Copy();
				textBox.Focus();
			}
		}

		/// <summary>
		/// Paste into this <see cref="Control"/> control.
		/// </summary>
		public override void Paste()
		{
			base.Paste();

			RoundTextBox textBox = SelectedControl as RoundTextBox;
			if (textBox != null)
			{
				textBox.Paste();
				textBox.Focus();
			}
		}

		/// <summary>
		/// Validate the <see cref="EpisodeGroupBox"/> control.
		/// </summary>
		/// <returns>
		/// The <see cref="ValidationResult"/>.
		/// </returns>
		public override ValidationResult Validate()
		{
			// A default result with no failure reason means the episode passes.
			ValidationResult result = default(ValidationResult);

			string title = titleTextBox.Text.Trim();
			string description = descriptionTextBox.Text.Trim();

			// Validation fails only when the episode is to be published and both title and
			// description are empty after trimming. Whitespace-only text counts as empty, and
			// either field alone is enough to pass.
			if (title.Length == 0 && description.Length == 0 && ApplicationController.Instance.EpisodeController.Publish)
			{
				string format = Sr.GetString("Episode_Validate_NoTitleOrDescription");
				// CurrentIndex is zero-based, so the message shows it plus one. The first episode
				// reads as 1.
				string message = string.Format(format, (ApplicationController.Instance.EpisodeController.CurrentIndex + 1), title);
				result.ValidationFailedReason = message;
				return result;
			}
			return result;
		}

		/// <summary>
		/// Initialise the tool strip buttons.
		/// </summary>
		private void InitialiseToolStripButtons()
		{
			playButton.SetEnabledImage();
			stopButton.SetEnabledImage();
			prevButton.SetEnabledImage();
			nextButton.SetEnabledImage();
			addButton.SetEnabledImage();
			deleteButton.SetEnabledImage();
		}

		/// <summary>
		/// Called when the <see cref="ApplicationColours"/> has changed.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="ApplicationColoursChangedEventArgs"/> that contains the
		/// event data.
		/// </param>
		protected override void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
			base.OnApplicationColoursChanged(sender, e);
		}

		/// <summary>
		/// Called when the <see cref="ApplicationColours"/> has changed.
		/// </summary>
		protected override void OnUpdateApplicationColours()
		{
			base.OnUpdateApplicationColours();
		}

		/// <summary>
		/// Called when the <see cref="ApplicationColours"/> has changed.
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
		/// Called when the <see cref="ApplicationColours"/> has changed.
		/// </summary>
		protected override void OnUpdateBorderColours()
		{
			base.OnUpdateBorderColours();

			Color start = ApplicationColours.Instance.BorderNormal;
			Hsl colour = Hsl.FromColor(start);
			// When the border colour's luminance is above 90, the by button uses ToolStripNormal
			// instead of BorderNormal for its text and borders.
			if (colour.Luminance > 90)
			{
				byButton.ForeColor = ApplicationColours.Instance.ToolStripNormal;
				byButton.HoverForeColor = ApplicationColours.Instance.ToolStripNormal;
				byButton.PressedForeColor = ApplicationColours.Instance.ToolStripNormal;
				// An alpha of 128 out of 255 draws the border at about half opacity.
				byButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);
				byButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);
				byButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);
			}
			else
			{
				byButton.ForeColor = ApplicationColours.Instance.BorderNormal;
				byButton.HoverForeColor = ApplicationColours.Instance.BorderNormal;
				byButton.PressedForeColor = ApplicationColours.Instance.BorderNormal;
				byButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
				byButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
				byButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			}

			minimiseButton.ForeColor = ApplicationColours.Instance.TextColour;
			minimiseButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
			minimiseButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
			minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
			minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
			minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

			minimiseButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
			minimiseButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
			// The minimise button's borders use the same half-opacity rule.
			minimiseButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			minimiseButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			minimiseButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
		}
		#endregion

		// ************************************************************************
		#region Control Event Handlers

		/// <summary>
		/// Called when the selection changed.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void TextBox_SelectionChanged(object sender, EventArgs e)
		{
			// The clipboard command state depends on the selection, so every selection change
			// refreshes the UI.
			ApplicationController.Instance.RefreshUI();
		}

		/// <summary>
		/// Called when the text changed.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			ApplicationController.Instance.RefreshUI();
		}

		/// <summary>
		/// Called when the <see cref="Button"/> is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void minimiseButton_Click(object sender, EventArgs e)
		{
			// A click on a disabled button shows its disable reason in a tooltip instead of
			// acting. The other toolbar handlers do the same.
			if (minimiseButton.Enabled)
			{
				Trace.WriteLine(" -- Episode Minimise -- ", TraceLevel.Info);
				OnMinimiseClick(e);
				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Episode Minimise (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(minimiseButton);
			}
		}

		/// <summary>
		/// Called when the <see cref="ToolStripButton"/> is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void playButton_Click(object sender, EventArgs e)
		{
			if (playButton.Enabled)
			{
				Trace.WriteLine(" -- Episode Play -- ", TraceLevel.Info);
				ApplicationController.Instance.EpisodeController.playSelected();
            }
			else
			{
				Trace.WriteLine(" -- Episode Play (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(playButton);
			}
		}

		/// <summary>
		/// Called when the <see cref="ToolStripButton"/> is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void stopButton_Click(object sender, EventArgs e)
		{
			if (stopButton.Enabled)
			{
				ApplicationController.Instance.EpisodeController.stopSelected();
			}
			else
			{
				Trace.WriteLine(" -- Episode Stop (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(stopButton);
			}
		}

		/// <summary>
		/// Called when the <see cref="ToolStripButton"/> is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void prevButton_Click(object sender, EventArgs e)
		{
			if (prevButton.Enabled)
			{
				Trace.WriteLine(" -- Episode Previous -- ", TraceLevel.Info);

				if (ApplicationController.Instance.EpisodeController.CanMovePrevious())
				{
					// SyncData copies the fields into the current episode before the move.
					// SyncUserInterface later overwrites the fields with the new episode, so any
					// unsynced edits would be lost.
					ApplicationController.Instance.EpisodeController.SyncData();
					// The position is recorded before moving, and only when CanMovePrevious allows
					// a move, so undo returns to the episode and chapter shown now.
					UndoRecordCurrentIndex();

					if (ApplicationController.Instance.EpisodeController.MovePrevious(true))
					{
						// The newly current episode's last selected chapter is restored, so each
						// episode reopens on the chapter last viewed there.
						int chapterIndex = ApplicationController.Instance.EpisodeController.LastSelectedChapter;
						ApplicationController.Instance.ChapterController.MovePosition(chapterIndex);
						ApplicationController.Instance.EpisodeController.SyncUserInterface();
						ApplicationController.Instance.RefreshUI();
					}
				}
				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Episode Previous (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(prevButton);
			}
		}

		/// <summary>
		/// Called when the <see cref="ToolStripButton"/> is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void nextButton_Click(object sender, EventArgs e)
		{
			if (nextButton.Enabled)
			{
				Trace.WriteLine(" -- Episode Next -- ", TraceLevel.Info);

				if (ApplicationController.Instance.EpisodeController.CanMoveNext())
				{
					// Same order as the previous button: save edits, record the position, move,
					// then restore that episode's chapter.
					ApplicationController.Instance.EpisodeController.SyncData();
					UndoRecordCurrentIndex();

					if (ApplicationController.Instance.EpisodeController.MoveNext(true))
					{
						int chapterIndex = ApplicationController.Instance.EpisodeController.LastSelectedChapter;
						ApplicationController.Instance.ChapterController.MovePosition(chapterIndex);
						ApplicationController.Instance.EpisodeController.SyncUserInterface();
						ApplicationController.Instance.RefreshUI();
					}
				}
				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Episode Next (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(nextButton);
			}
		}

		/// <summary>
		/// Called when the <see cref="ToolStripButton"/> is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void addButton_Click(object sender, EventArgs e)
		{
			if (addButton.Enabled)
			{
				Trace.WriteLine(" -- Episode Add -- ", TraceLevel.Info);

				// The current episode's edits are saved before the new episode becomes current.
				ApplicationController.Instance.EpisodeController.SyncData();
				// Save for UNDO
				int chapIndex = ApplicationController.Instance.ChapterController.CurrentIndex;

				// chapIndex is read before the add, so undoing the add restores the chapter
				// position that was active beforehand.
				ApplicationController.Instance.PodcastController.AddNewEpisode();

				// The new episode is expected at the end. MoveLast makes it current, so the
				// CurrentIndex read next is its index for the undo record.
				ApplicationController.Instance.EpisodeController.MoveLast();

				// Save for UNDO
				int episodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;

				// We are going to record the information for a UNDO
				PreUndoRedoRecordCreatedEventArgs preFireArgs = new PreUndoRedoRecordCreatedEventArgs(true);

				// Fire the on before pre event
				OnPreUndoRecordCreated(preFireArgs);

				// Not canceled fire event
				if (!preFireArgs.Cancel)
				{
					// Initialise an undo record.
					AddDeleteEpisodeUndoRecord aderUndoArgs = new AddDeleteEpisodeUndoRecord(ApplicationController.Instance.EpisodeController.GetEpisode(episodeIndex), episodeIndex, chapIndex);
					// Deleted = false marks this record as an add, so performing it removes the
					// episode.
					aderUndoArgs.Deleted = false;
					// Add to undo stack
					m_undoStack.Add(aderUndoArgs);

					// Fire the on completed event
					OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
				}

				ApplicationController.Instance.EpisodeController.SyncUserInterface();
				ApplicationController.Instance.RefreshUI();
				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Episode Add (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(addButton);
			}
		}

		/// <summary>
		/// Called when the <see cref="ToolStripButton"/> is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void deleteButton_Click(object sender, EventArgs e)
		{
			if (deleteButton.Enabled)
			{
				Trace.WriteLine(" -- Episode Delete -- ", TraceLevel.Info);
				int count = ApplicationController.Instance.EpisodeController.Count;

				// At least one episode always stays. With a count of one or less, nothing is
				// deleted and no undo record is made.
				if (count > 1)
				{
					ApplicationController.Instance.EpisodeController.SyncData();
					// The record is built before Delete, while GetEpisode(index) still returns the
					// episode. It keeps the episode object with its just-synced edits so undo can
					// reinsert it at the same index.
					int index = ApplicationController.Instance.EpisodeController.CurrentIndex;
					// We are going to record the information for a UNDO
					PreUndoRedoRecordCreatedEventArgs preFireArgs = new PreUndoRedoRecordCreatedEventArgs(true);

					// Fire the on before pre event
					OnPreUndoRecordCreated(preFireArgs);

					// Not canceled fire event
					if (!preFireArgs.Cancel)
					{
						// Initialise an undo record.
						AddDeleteEpisodeUndoRecord aderUndoArgs = new AddDeleteEpisodeUndoRecord(ApplicationController.Instance.EpisodeController.GetEpisode(index), index);
						aderUndoArgs.Deleted = true;
						// Add to undo stack
						m_undoStack.Add(aderUndoArgs);

						// Fire the on completed event
						OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
					}
					// The delete happens even when a PreUndoRecordCreated subscriber cancels the
					// record. Cancel only suppresses the undo record.
					ApplicationController.Instance.EpisodeController.Delete(index);

					// The episode before the deleted one becomes current and its data is loaded
					// into the fields.
					ApplicationController.Instance.EpisodeController.MovePrevious(true);
					ApplicationController.Instance.EpisodeController.SyncUserInterface();
					ApplicationController.Instance.RefreshUI();
					Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
				}
				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- Episode Delete (Disabled) -- ", TraceLevel.Verbose);
				ApplicationController.Instance.DisabledToolTip.Show(deleteButton);
			}
		}
		#endregion

		#region Insert/Remove

		public void InsertEpisode(int index, Episode episode)
		{
			// A null episode is ignored.
			if (episode != null)
			{
				ApplicationController.Instance.EpisodeController.InsertEpisode(index, episode);
			}
		}

		public void RemoveEpisode(Episode episode)
		{
			// A null episode is ignored. Removal is by reference, so the object must be the one
			// the controller holds.
			if (episode != null)
			{
				ApplicationController.Instance.EpisodeController.RemoveEpisode(episode);
			}
		}

		#endregion

		#region Save undo positions

		/// <summary>
		/// Saves the current position to the undo stack.
		/// </summary>
		private void UndoRecordCurrentIndex()
		{
            // We are going to record the information for a UNDO
            PreUndoRedoRecordCreatedEventArgs preFireArgs = new PreUndoRedoRecordCreatedEventArgs(true);

            // Fire the on before pre event
            OnPreUndoRecordCreated(preFireArgs);

            // Not canceled fire event
            if (!preFireArgs.Cancel)
            {
                // Initialise an undo record.
                ChangeEpisodeUndoRecord ceUndoArgs = new ChangeEpisodeUndoRecord();
                // This runs before the move, so these are the positions to return to.
                ceUndoArgs.EpisodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
                ceUndoArgs.ChapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;

                // Add to undo stack
                m_undoStack.Add(ceUndoArgs);

                // Fire the on completed event
                OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(true));
            }
		}
		#endregion

		#region Context Menu

		/// <summary>
		/// Called when the title tool strip button is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void titleToolStrip_TitleClick(object sender, EventArgs e)
		{
			if (titleToolStrip.TitleEnabled)
			{
				Trace.WriteLine(" -- Episode Button -- ", TraceLevel.Info);
				// Edits are saved before the menu opens, so the menu and any later move work from
				// the current text.
				ApplicationController.Instance.EpisodeController.SyncData();

				// Get screen position for the popup menu
				Point p = PointToScreen(new Point(titleToolStrip.Left, titleToolStrip.Bottom));

				// Create the popup menu
				EpisodePopupMenu popupMenu = new EpisodePopupMenu();
				popupMenu.Location = p;
				popupMenu.Size = new Size(100, 100);
				// Menu rows match the title strip's height.
				popupMenu.ItemHeight = titleToolStrip.Height;
				popupMenu.Deactivate += new EventHandler(popupMenu_Deactivate);
				popupMenu.ItemClicked += new PopupMenuItemClickedEventHandler(popupMenu_ItemClicked);
				popupMenu.Show(this);

				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
			}
			else
			{
				Trace.WriteLine(" -- " + titleToolStrip.Title + " Episode Button (Disabled) -- ", TraceLevel.Verbose);
				titleToolStrip.ShowDisabledTextToolTip(ApplicationController.Instance.DisabledToolTip);
			}
		}

		/// <summary>
		/// Called when the popup menu has deactivated.
		/// </summary>
		/// <param name="sender">
		/// The source <see cref="object"/> of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void popupMenu_Deactivate(object sender, EventArgs e)
		{
			// The menu closes as soon as it loses activation, for example on a click elsewhere.
			PopupMenu popupMenu = (PopupMenu)sender;
			popupMenu.Close();
		}

		/// <summary>
		/// Called when an item of the popup menu is clicked.
		/// </summary>
		/// <param name="sender">
		/// The source <see cref="object"/> of the event.
		/// </param>
		/// <param name="e">
		/// The <see cref="PopupMenuItemClickedEventArgs"/> that contains the event data.
		/// </param>
		private void popupMenu_ItemClicked(object sender, PopupMenuItemClickedEventArgs e)
		{
			PopupMenu popupMenu = (PopupMenu)sender;
			// Each menu item carries an episode index as a boxed int. Any other object type throws
			// on this cast.
			int itemIndex = (int)e.MenuItem.Object;
			// The menu closes before the move, so it is gone before the fields are reloaded.
			popupMenu.Close();
			// Picking the episode that is already current does nothing and leaves no undo record.
			if (itemIndex != ApplicationController.Instance.EpisodeController.CurrentIndex)
			{
				UndoRecordCurrentIndex();
				ApplicationController.Instance.EpisodeController.MovePosition(itemIndex);
				ApplicationController.Instance.EpisodeController.SyncUserInterface();
				ApplicationController.Instance.RefreshUI();
			}
		}
		#endregion

		#region ProcessCmdKey
		/// <summary>
		/// Overridden method that receives a command key message and an instance of the <see cref="Keys"/> value.
		/// </summary>
		/// <param name="msg">
		/// The message that is received.
		/// </param>
		/// <param name="keyData">
		/// Any <b>Shift</b>, <b>Control</b>, or <b>Alt</b> modifier flags plus the key code of the <see cref="Keys"/> value.
		/// </param>
		/// <returns>
		/// <b>true</b> if the character was processed by the control; otherwise, <b>false</b>.
		/// </returns>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// keyData includes modifier flags, so Shift+F3 or Ctrl+F4 does not match the cases
			// below.
			if (msg.Msg == 0x100) // WM_KEYDOWN
			{
				Keys key = keyData;
				switch (key)
				{
					case Keys.F3:
					case Keys.MediaPlayPause:
						if (playButton.Enabled)
						{
							ApplicationController.Instance.EpisodeController.playSelected();
						}
						else
						{
							MessageBox.Show(playButton.DisabledText, "Play episode", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						// The key counts as handled whether or not play ran, so F3 never reaches
						// child controls or the base. When disabled, a modal message box shows the
						// reason instead of the tooltip a click shows.
						return true;

					case Keys.F4:
					case Keys.MediaStop:
						if (stopButton.Enabled)
						{
							ApplicationController.Instance.EpisodeController.stopSelected();
						}
						else
						{
							MessageBox.Show(stopButton.DisabledText, "Stop episode", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
						}
						// As with play, the key is always consumed, and a disabled stop reports
						// its reason in a message box.
						return true;
				}
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion

		#region User Interface

		/// <summary>
		/// Synchronises the user interface.
		/// </summary>
		private void RefreshUserInterface()
		{
			pictureBox.RefreshUserInterface();

			#region Controls

			// Each control below follows one rule: a global disable applies unless the control's
			// key, for example "EpisodeGroupBox.pictureBox", is in the Ignore list. The key
			// strings must match exactly. The picture box switches Enabled directly, while the
			// buttons only get a DisabledText.
			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.pictureBox"))
			{
				pictureBox.Enabled = false;
			}
			else
			{
				pictureBox.Enabled = true;
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.minimiseButton"))
			{
				minimiseButton.DisabledText = EnableDisableUserInterface.Reason;
			}
			else
			{
				// An empty string clears any disable reason left by an earlier refresh.
				minimiseButton.DisabledText = "";
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.titleToolStrip"))
			{
				titleToolStrip.DisabledText = EnableDisableUserInterface.Reason;
			}
			else
			{
				titleToolStrip.DisabledText = "";
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.playButton"))
			{
				playButton.DisabledText = EnableDisableUserInterface.Reason;
			}
			else if (ApplicationController.Instance.ChapterController.CanPlaySpecifiedChapters(0))
			{
				playButton.DisabledText = "";
			}
			else
			{
				playButton.DisabledText = Sr.GetString("episodePlayButtonDisabled");
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.stopButton"))
			{
				stopButton.DisabledText = EnableDisableUserInterface.Reason;
			}
			else if (ApplicationController.Instance.SoundController.IsPlaying() || ApplicationController.Instance.SoundController.IsPaused())
			{
				stopButton.DisabledText = "";
			}
			else
			{
				stopButton.DisabledText = Sr.GetString("episodeStopButtonDisabled");
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.prevButton"))
			{
				prevButton.DisabledText = EnableDisableUserInterface.Reason;
			}
			else if (!ApplicationController.Instance.EpisodeController.CanMovePrevious())
			{
				prevButton.DisabledText = Sr.GetString("EpisodeGroupBox_nextButton_CantMovePrevious");
			}
			else
			{
				prevButton.DisabledText = "";
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.nextButton"))
			{
				nextButton.DisabledText = EnableDisableUserInterface.Reason;
			}
			else if (!ApplicationController.Instance.EpisodeController.CanMoveNext())
			{
				nextButton.DisabledText = Sr.GetString("EpisodeGroupBox_nextButton_CantMoveNext");
			}
			else
			{
				nextButton.DisabledText = "";
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.addButton"))
			{
				addButton.DisabledText = EnableDisableUserInterface.Reason;
			}
			else
			{
				addButton.DisabledText = "";
			}

			// The count is read once and used for the delete rule below.
			int count = ApplicationController.Instance.EpisodeController.Count;
			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.deleteButton"))
			{
				deleteButton.DisabledText = EnableDisableUserInterface.Reason;
			}
			else if (count == 1 || ApplicationController.Instance.EpisodeController.Published)
			{
				deleteButton.DisabledText = Sr.GetString("EpisodeGroupBox_deleteButton_Disabled");
			}
			else
			{
				deleteButton.DisabledText = "";
			}
			#endregion

			#region Text Boxes
			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.titleTextBox"))
			{
				// Text boxes are made read-only rather than disabled, and get a white text
				// background while locked.
				titleTextBox.ReadOnly = true;
				titleTextBox.TextBackColor = Color.White;
			}
			else
			{
				titleTextBox.ReadOnly = false;
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.authorTextBox"))
			{
				authorTextBox.ReadOnly = true;
				authorTextBox.TextBackColor = Color.White;
			}
			else
			{
				authorTextBox.ReadOnly = false;
			}

			if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("EpisodeGroupBox.descriptionTextBox"))
			{
				descriptionTextBox.ReadOnly = true;
				descriptionTextBox.TextBackColor = Color.White;
			}
			else
			{
				descriptionTextBox.ReadOnly = false;
			}
			#endregion

			#region ToolTips

			// Tooltips are set only when tooltips are not switched off. SetToolTipIfEnabled is
			// used for every control except the title strip, which sets its own.
			if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
			{
				string minimiseButtonToolTip = Sr.GetString("EpisodeGroupBox_minimiseButton_ToolTip");
				string titleToolStripToolTip = Sr.GetString("EpisodeGroupBox_titleToolStrip_ToolTip");
				string playButtonToolTip = Sr.GetString("EpisodeGroupBox_playButton_ToolTip");
				string stopButtonToolTip = Sr.GetString("EpisodeGroupBox_stopButton_ToolTip");
				string prevButtonToolTip = Sr.GetString("EpisodeGroupBox_prevButton_ToolTip");
				string nextButtonToolTip = Sr.GetString("EpisodeGroupBox_nextButton_ToolTip");
				string addButtonToolTip = Sr.GetString("EpisodeGroupBox_addButton_ToolTip");
				string deleteButtonToolTip = Sr.GetString("EpisodeGroupBox_deleteButton_ToolTip");
				string pictureBoxToolTip = Sr.GetString("EpisodeGroupBox_pictureBox_ToolTip");

				titleToolStrip.SetToolTip(ApplicationController.Instance.EnabledToolTip, titleToolStripToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(minimiseButton, minimiseButtonToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(playButton, playButtonToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(stopButton, stopButtonToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(prevButton, prevButtonToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(nextButton, nextButtonToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(addButton, addButtonToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(deleteButton, deleteButtonToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(pictureBox, pictureBoxToolTip);
			}
			#endregion
		}
		#endregion

		#region Controller Event Handlers

		/// <summary>
		/// Called when the <see cref="EpisodeController"/> has raised a
		/// <see cref="EpisodeController.RefreshUserInterface"/> event.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void EpisodeController_RefreshUserInterface(object sender, EventArgs e)
		{
			RefreshUserInterface();
		}

		/// <summary>
		/// Called when the <see cref="EpisodeController"/> has raised a
		/// <see cref="EpisodeController.SynchroniseData"/> event.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void EpisodeController_SynchroniseData(object sender, EventArgs e)
		{
			// Fields to controller: this runs when the controller asks for the panel's data, for
			// example through SyncData.
			ApplicationController.Instance.EpisodeController.Title = titleTextBox.Text;
			ApplicationController.Instance.EpisodeController.Author = authorTextBox.Text;
			ApplicationController.Instance.EpisodeController.Description = descriptionTextBox.Text;
			ApplicationController.Instance.EpisodeController.Image = pictureBox.Image;
		}

		/// <summary>
		/// Called when the <see cref="EpisodeController"/> has raised a
		/// <see cref="EpisodeController.SynchroniseUserInterface"/> event.
		/// </summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void EpisodeController_SynchroniseUserInterface(object sender, EventArgs e)
		{
			// Controller to fields. Setting Text raises TextChanged on the title and description
			// boxes, which refreshes the UI.
			titleTextBox.Text = ApplicationController.Instance.EpisodeController.Title;
			authorTextBox.Text = ApplicationController.Instance.EpisodeController.Author;
			descriptionTextBox.Text = ApplicationController.Instance.EpisodeController.Description;
			// SetImageNoUndo loads the episode's picture without creating an undo record.
			pictureBox.SetImageNoUndo(ApplicationController.Instance.EpisodeController.Image);
		}

		/// <summary>
		/// Called when the <see cref="EpisodeController"/> has raised a
		///	<see cref="EpisodeController.DisableUserInterface"/> event.
		///</summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="DisableUserInterfaceEventArgs"/> that contains the event data.
		/// </param>
		private void EpisodeController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
		{
			EnableDisableUserInterface.Reason = e.Reason;
			// The ignore list is copied, so later changes to e.Ignore do not affect this panel.
			EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
			EnableDisableUserInterface.EnableUserInterface = false;

			// The state is refreshed right away so every control picks up the new reason.
			RefreshUserInterface();
		}

		/// <summary>
		/// Called when the <see cref="EpisodeController"/> has raised a
		///	<see cref="EpisodeController.EnableUserInterface"/> event.
		///</summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EnableUserInterfaceEventArgs"/> that contains the event data.
		/// </param>
		private void EpisodeController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
		{
			// Enabling clears the reason and ignore list before refreshing, so nothing is left
			// over from the last disable.
			EnableDisableUserInterface.Reason = "";
			EnableDisableUserInterface.Ignore = new List<string>();
			EnableDisableUserInterface.EnableUserInterface = true;

			RefreshUserInterface();
		}

		/// <summary>
		/// Called when the <see cref="ApplicationController"/> has raised a
		///	<see cref="ApplicationController.CultureChanged"/> event.
		///</summary>
		/// <param name="sender">
		/// The source of the event.
		/// </param>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		private void ApplicationController_CultureChanged(object sender, EventArgs e)
		{
			// After a culture change, localized resources are applied again to these six controls
			// only.
			ComponentResourceManager resources = new ComponentResourceManager(typeof(EpisodeGroupBox));
			resources.ApplyResources(byButton, "byButton");
			resources.ApplyResources(titleToolStrip, "titleToolStrip");
			resources.ApplyResources(playButton, "playButton");
			resources.ApplyResources(stopButton, "stopButton");
			resources.ApplyResources(prevButton, "prevButton");
			resources.ApplyResources(nextButton, "nextButton");
		}
		#endregion

		#region Undo and Redo

		/// <summary>
		/// Raises the <see cref="PerformRedo"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnPerformRedo(EventArgs e)
		{
			if (PerformRedo != null)
			{
				PerformRedo(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="PerformUndo"/> event.
		/// </summary>
		/// <param name="e">
		/// An <see cref="EventArgs"/> that contains the event data.
		/// </param>
		protected virtual void OnPerformUndo(EventArgs e)
		{
			if (PerformUndo != null)
			{
				PerformUndo(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="PreRedoRecordCreated"/> event.
		/// </summary>
		/// <remarks>
		/// Subscribe to the <see cref="PreRedoRecordCreated"/> event to set the
		/// target of this redo record. If the event argument <see
		/// cref="PreUndoRedoRecordCreatedEventArgs.Cancel"/> property is
		/// <b>true</b> no undo record will be created.
		/// </remarks>
		/// <param name="e">
		/// A <see cref="PreUndoRedoRecordCreatedEventArgs"/> that contains the
		/// event data.
		/// </param>
		protected virtual void OnPreRedoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if (PreRedoRecordCreated != null)
			{
				PreRedoRecordCreated(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="PreUndoRecordCreated"/> event.
		/// </summary>
		/// <remarks>
		/// Subscribe to the <see cref="PreUndoRecordCreated"/> event to set the
		/// target of this undo record. If the event argument <see
		/// cref="PreUndoRedoRecordCreatedEventArgs.Cancel"/> property is
		/// <b>true</b> no undo record will be created.
		/// </remarks>
		/// <param name="e">
		/// A <see cref="PreUndoRedoRecordCreatedEventArgs"/> that contains the
		/// event data.
		/// </param>
		protected virtual void OnPreUndoRecordCreated(PreUndoRedoRecordCreatedEventArgs e)
		{
			if (PreUndoRecordCreated != null)
			{
				PreUndoRecordCreated(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="RedoRecordCreated"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="UndoRedoRecordCreatedEventArgs"/> that contains the
		/// event data.
		/// </param>
		protected virtual void OnRedoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (RedoRecordCreated != null)
			{
				RedoRecordCreated(this, e);
			}
		}

		/// <summary>
		/// Raises the <see cref="UndoRecordCreated"/> event.
		/// </summary>
		/// <param name="e">
		/// A <see cref="UndoRedoRecordCreatedEventArgs"/> that contains the
		/// event data.
		/// </param>
		protected virtual void OnUndoRecordCreated(UndoRedoRecordCreatedEventArgs e)
		{
			if (UndoRecordCreated != null)
			{
				UndoRecordCreated(this, e);
			}
		}

		/// <summary>
		/// Clean the redo stack.
		/// </summary>
		public void CleanRedoStack()
		{
			m_redoStack.Clear();
		}

		/// <summary>
		/// Clean the undo stack.
		/// </summary>
		public void CleanUndoStack()
		{
			m_undoStack.Clear();
		}

		/// <summary>
		/// Redo the last <see cref="IUndoRecord"/> record.
		/// </summary>
		/// <remarks>
		/// This method optionally raises the <see cref="PerformRedo"/> event
		/// any object that has subscribed to this event should perform the redo.
		/// </remarks>
		/// <param name="useEvent">
		/// The performing object should use the event.
		/// </param>
		public void Redo(bool useEvent)
		{
			// With useEvent set, the local stacks are left alone. The PerformRedo subscriber
			// chooses what to redo.
			if (useEvent)
			{
				OnPerformRedo(EventArgs.Empty);
				return;
			}

			// Same rule as Undo: the top is at Count - 1, and an empty stack returns without an
			// event.
			int index = m_redoStack.Count;
			if (index < 1)
			{
				return;
			}

			// Get the redo record
			IUndoRecord redoRecord = m_redoStack[index - 1];

			// Perform the record
			IUndoRecord undoRecord = redoRecord.Perform(this);

			// Add new undo record to undo stack
			m_undoStack.Add(undoRecord);

			// Remove record from the redo stack.
			m_redoStack.RemoveAt(index - 1);

			// Fire an undo record created event.
			OnUndoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
		}

		/// <summary>
		/// Redo the last <see cref="IUndoRecord"/> record.
		/// </summary>
		/// <remarks>
		/// This method calls the method <see cref="Redo(bool)"/> passing <c>false</c>
		/// to the parameter <c>useEvent</c> and therefore always performs the redo
		/// without using the <see cref="PerformRedo"/> event.
		/// </remarks>
		public void Redo()
		{
			Redo(false);
		}

		/// <summary>
		/// Undo the last <see cref="IUndoRecord"/> record.
		/// </summary>
		/// <remarks>
		/// This method optionally raises the <see cref="PerformUndo"/> event any
		/// object that has subscribed to this event should perform the undo.
		/// </remarks>
		/// <param name="useEvent">
		/// The performing object should use the event.
		/// </param>
		public void Undo(bool useEvent)
		{
			// With useEvent set, the local stacks are left alone. The PerformUndo subscriber
			// chooses what to undo.
			if (useEvent)
			{
				OnPerformUndo(EventArgs.Empty);
				return;
			}

			// Count is the top-of-stack position plus one. An empty stack returns quietly and
			// raises no event.
			int index = m_undoStack.Count;
			if (index < 1)
			{
				return;
			}

			// Get the undo record
			IUndoRecord undoRecord = m_undoStack[index - 1];

			// Perform the record
			IUndoRecord redoRecord = undoRecord.Perform(this);

			// Add new redo record to redo stack
			m_redoStack.Add(redoRecord);

			// Remove record from the undo stack.
			m_undoStack.RemoveAt(index - 1);

			// Fire a redo record created event.
			OnRedoRecordCreated(new UndoRedoRecordCreatedEventArgs(false));
		}

		/// <summary>
		/// Undo the last <see cref="IUndoRecord"/> record.
		/// </summary>
		/// <remarks>
		/// This method calls the method <see cref="Undo(bool)"/> passing <c>false</c>
		/// to the parameter <c>useEvent</c> and therefore always performs the undo
		/// without using the <see cref="PerformUndo"/> event.
		/// </remarks>
		public void Undo()
		{
			Undo(false);
		}
		#endregion

		/// <summary>
		/// Represents an undo record for episodes.
		/// </summary>
		private class AddDeleteEpisodeUndoRecord : IUndoRecord
		{
			#region Variables
			/// <summary>
			/// The episode object is kept, not a copy of its fields, so reinserting it restores the
			/// same instance.
			/// </summary>
			private Episode m_episode;
			private int m_chapterIndex;
			private int m_episodeIndex;
			private bool m_bDeleted;
			#endregion

			#region Public Variables
			public Episode Episode
			{
				get { return m_episode; }
				set { m_episode = value; }
			}

			public int EpisodeIndex
			{
				get { return m_episodeIndex; }
				set { m_episodeIndex = value; }
			}

			public int ChapterIndex
			{
				get { return m_chapterIndex; }
				set { m_chapterIndex = value; }
			}

			public bool Deleted
			{
				get { return m_bDeleted; }
				set { m_bDeleted = value; }
			}
			#endregion

			#region Methods
			/// <summary>
			/// Initialise a new <see cref="AddDeleteEpisodeUndoRecord"/> instance.
			/// </summary>
			public AddDeleteEpisodeUndoRecord()
			{
			}

			/// <summary>
			/// Initialise a new <see cref="AddDeleteEpisodeUndoRecord"/> instance.
			/// </summary>
			public AddDeleteEpisodeUndoRecord(Episode episode, int episodeIndex)
			{
				Episode = episode;
				EpisodeIndex = episodeIndex;
			}

			/// <summary>
			/// Initialise a new <see cref="AddDeleteEpisodeUndoRecord"/> instance.
			/// </summary>
			public AddDeleteEpisodeUndoRecord(Episode episode, int episodeIndex, int chapterIndex)
			{
				Episode = episode;
				EpisodeIndex = episodeIndex;
				ChapterIndex = chapterIndex;
			}

			/// <summary>
			/// Perform the opposite of the action recorded by this undo record.
			/// </summary>
			/// <param name="control">
			/// The <see cref="EpisodeGroupBox"/> control.
			/// </param>
			/// <returns>
			/// The redo record.
			/// </returns>
			public IUndoRecord Perform(IUndoRedo control)
			{
				// A record is only performed against an EpisodeGroupBox. Passing any other
				// IUndoRedo throws InvalidCastException.
				EpisodeGroupBox episodeGroupBox = (EpisodeGroupBox)control;
				// If Deleted is true, this record reverses a delete: the saved episode object goes
				// back in at its old index and becomes current. If it is false, it reverses an
				// add: the episode is removed by reference, the previous episode is selected, and
				// the chapter position saved before the add is restored.
				if (Deleted)
				{
					episodeGroupBox.InsertEpisode(EpisodeIndex, Episode);
					ApplicationController.Instance.EpisodeController.MovePosition(EpisodeIndex);
					ApplicationController.Instance.EpisodeController.SyncUserInterface();
					ApplicationController.Instance.RefreshUI();
				}
				else
				{
					episodeGroupBox.RemoveEpisode(Episode);
					ApplicationController.Instance.EpisodeController.MovePrevious();
					ApplicationController.Instance.ChapterController.MovePosition(ChapterIndex);
					ApplicationController.Instance.EpisodeController.SyncUserInterface();
					ApplicationController.Instance.RefreshUI();
				}

				// The returned record is the inverse: same episode and indexes, with Deleted
				// flipped. Performing it again repeats the original action, so one record shape
				// serves both undo and redo.
				return new AddDeleteEpisodeUndoRecord()
				{
					Episode = Episode,
					Deleted = !Deleted,
					EpisodeIndex = EpisodeIndex,
					ChapterIndex = ChapterIndex
				};
			}

			#endregion
		}

		/// <summary>
		/// Records a move between episodes as an episode index and a chapter index to return to.
		/// </summary>
		private class ChangeEpisodeUndoRecord : IUndoRecord
		{
			#region Variables
			private int m_episodeIndex;
			private int m_chapterIndex;
			#endregion

			#region Public Variables
			public int EpisodeIndex
			{
				get { return m_episodeIndex; }
				set { m_episodeIndex = value; }
			}

			public int ChapterIndex
			{
				get { return m_chapterIndex; }
				set { m_chapterIndex = value; }
			}
			#endregion

			#region Methods
			#region IUndoRecord Interface
			public IUndoRecord Perform(IUndoRedo control)
			{
				// The current positions are taken before moving, so the returned record moves back
				// to where this one started. That makes a navigation record its own inverse.
				ChangeEpisodeUndoRecord result = new ChangeEpisodeUndoRecord();
				result.EpisodeIndex = ApplicationController.Instance.EpisodeController.CurrentIndex;
				result.ChapterIndex = ApplicationController.Instance.ChapterController.CurrentIndex;

				System.Console.WriteLine(ToString());
				System.Console.WriteLine(result.ToString());

				// The episode moves first and the chapter second, the same order the previous,
				// next and add paths use, so the chapter position is set once the recorded episode
				// is current.
				ApplicationController.Instance.EpisodeController.MovePosition(EpisodeIndex);
				ApplicationController.Instance.ChapterController.MovePosition(ChapterIndex);

				ApplicationController.Instance.EpisodeController.SyncUserInterface();
				ApplicationController.Instance.RefreshUI();

				return result;
			}

			/// <summary>
			/// Initialise a new <see cref="ChangeEpisodeUndoRecord"/> instance.
			/// </summary>
			public ChangeEpisodeUndoRecord()
			{
			}

			public override string ToString()
			{
				// Example: "EpisodeIndex 2, ChapterIndex 0".
				string s = String.Format("EpisodeIndex {0}, ChapterIndex {1}", EpisodeIndex, ChapterIndex);
				return s;
			}
			#endregion
			#endregion
		}
	}
}
