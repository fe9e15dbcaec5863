/*
 * Edits a podcast's title, author and description inside a styled group box, and keeps those
 * fields in step with the application's shared podcast controller. The constructor routes the
 * three text boxes' drag/drop, undo/redo, selection and select-all events to the application
 * controller singleton, and subscribes to the podcast controller's events. On SynchroniseData the
 * text box contents are copied into the controller, and SynchroniseUserInterface copies them back.
 * Disable and Enable events store a reason and an ignore list in the base's
 * EnableDisableUserInterface state, and RefreshUserInterface then applies that state to each
 * control. Clipboard commands act on whichever RoundTextBox the base reports as SelectedControl.
 */
using Evdador.Diagnostics;
using Evdador.Drawing;
using Evdador.Forms;
using Evdador.Podium.Controller;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;
using TraceLevel = System.Diagnostics.TraceLevel;
namespace Evdador.Podium.Controls
{
	/// <summary>
	/// The base GroupBox supplies SelectedControl, EnableDisableUserInterface, Validate and the
	/// colour-update hooks that this class overrides.
	/// </summary>
	internal class PodcastGroupBox : GroupBox
	{
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Clicking its title opens the recent-file popup menu, and its title text is re-applied
		/// from resources when the culture changes.
		/// </summary>
		private GroupBoxToolStrip titleToolStrip;
		private GradientTextButton minimiseButton;
		private RoundTextBox descriptionTextBox;
		private RoundTextBox titleTextBox;
		private RoundTextBox authorTextBox;
		/// <summary>
		/// The "by" label sits between the title and author boxes; only its colours, font and
		/// localised text change after construction.
		/// </summary>
		private TextButton byButton;
		/// <summary>
		/// The designer container is disposed only on an explicit Dispose call, not on a finalizer
		/// pass, and the base then finishes disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		/// <summary>
		/// The controls form one 32-pixel row: minimise 0–32, title strip 31–120, title box
		/// 119–308, "by" 307–339 and author 338–550. Each neighbour overlaps by one pixel so
		/// adjacent borders share a line, and the description fills the area below from y 31. The
		/// description anchors to all sides, the title stretches horizontally, and "by" and author
		/// stay right-aligned. The positions arrays start zeroed, so the gradient stops are 0, 0.5
		/// and 1: white at the top fading to green by the middle, then solid green to the bottom.
		/// </summary>
		private void InitializeComponent()
		{
			ColorBlend colorBlend = new ColorBlend();
			ColorBlend colorBlend2 = new ColorBlend();
			this.descriptionTextBox = new RoundTextBox();
			this.titleTextBox = new RoundTextBox();
			this.authorTextBox = new RoundTextBox();
			this.titleToolStrip = new GroupBoxToolStrip();
			this.minimiseButton = new GradientTextButton();
			this.byButton = new TextButton();
			base.SuspendLayout();
			this.descriptionTextBox.AllowDrop = true;
			this.descriptionTextBox.Anchor = (((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right);
			this.descriptionTextBox.AutoCompleteMode = AutoCompleteMode.None;
			this.descriptionTextBox.AutoCompleteSource = AutoCompleteSource.None;
			this.descriptionTextBox.BackColor = SystemColors.Window;
			this.descriptionTextBox.BorderColor = Color.FromArgb(89, 121, 217);
			this.descriptionTextBox.CharacterCasing = CharacterCasing.Normal;
			this.descriptionTextBox.Font = new Font("Century Gothic", 11f);
			this.descriptionTextBox.Location = new Point(0, 31);
			this.descriptionTextBox.Margin = new Padding(0);
			this.descriptionTextBox.Multiline = true;
			this.descriptionTextBox.Name = "descriptionTextBox";
			this.descriptionTextBox.Padding = new Padding(3);
			this.descriptionTextBox.ScrollBars = ScrollBars.None;
			this.descriptionTextBox.Size = new Size(550, 219);
			this.descriptionTextBox.TabIndex = 2;
			this.descriptionTextBox.TextAlign = HorizontalAlignment.Left;
			this.descriptionTextBox.TextBackColor = SystemColors.Window;
			this.descriptionTextBox.TextColor = SystemColors.WindowText;
			this.descriptionTextBox.SelectionChanged += new EventHandler(this.TextBox_SelectionChanged);
			this.descriptionTextBox.TextChanged += new EventHandler(this.TextBox_TextChanged);
			this.titleTextBox.AllowDrop = true;
			this.titleTextBox.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
			this.titleTextBox.AutoCompleteMode = AutoCompleteMode.None;
			this.titleTextBox.AutoCompleteSource = AutoCompleteSource.None;
			this.titleTextBox.BackColor = SystemColors.Window;
			this.titleTextBox.BorderColor = Color.FromArgb(89, 121, 217);
			this.titleTextBox.CharacterCasing = CharacterCasing.Normal;
			this.titleTextBox.Font = new Font("Century Gothic", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.titleTextBox.Location = new Point(119, 0);
			this.titleTextBox.Margin = new Padding(0);
			this.titleTextBox.Multiline = false;
			this.titleTextBox.Name = "titleTextBox";
			this.titleTextBox.Padding = new Padding(3, 6, 3, 6);
			this.titleTextBox.ScrollBars = ScrollBars.None;
			this.titleTextBox.Size = new Size(189, 32);
			this.titleTextBox.TabIndex = 0;
			this.titleTextBox.TextAlign = HorizontalAlignment.Left;
			this.titleTextBox.TextBackColor = SystemColors.Window;
			this.titleTextBox.TextColor = SystemColors.WindowText;
			this.titleTextBox.SelectionChanged += new EventHandler(this.TextBox_SelectionChanged);
			this.titleTextBox.TextChanged += new EventHandler(this.TextBox_TextChanged);
			this.authorTextBox.AllowDrop = true;
			this.authorTextBox.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.authorTextBox.AutoCompleteMode = AutoCompleteMode.None;
			this.authorTextBox.AutoCompleteSource = AutoCompleteSource.None;
			this.authorTextBox.BackColor = SystemColors.Window;
			this.authorTextBox.BorderColor = Color.FromArgb(89, 121, 217);
			this.authorTextBox.CharacterCasing = CharacterCasing.Normal;
			this.authorTextBox.Font = new Font("Century Gothic", 12f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.authorTextBox.Location = new Point(338, 0);
			this.authorTextBox.Margin = new Padding(0);
			this.authorTextBox.Multiline = false;
			this.authorTextBox.Name = "authorTextBox";
			this.authorTextBox.Padding = new Padding(3, 6, 3, 6);
			this.authorTextBox.ScrollBars = ScrollBars.None;
			this.authorTextBox.Size = new Size(212, 32);
			this.authorTextBox.TabIndex = 1;
			this.authorTextBox.TextAlign = HorizontalAlignment.Left;
			this.authorTextBox.TextBackColor = SystemColors.Window;
			this.authorTextBox.TextColor = SystemColors.WindowText;
			this.authorTextBox.SelectionChanged += new EventHandler(this.TextBox_SelectionChanged);
			this.titleToolStrip.AllowDrop = true;
			this.titleToolStrip.BackColor = Color.FromArgb(235, 255, 170);
			this.titleToolStrip.BackColor2 = Color.FromArgb(153, 204, 0);
			this.titleToolStrip.BorderColor = Color.FromArgb(89, 121, 217);
			this.titleToolStrip.Font = new Font("Century Gothic", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.titleToolStrip.ForeColor = Color.FromArgb(89, 121, 217);
			colorBlend.Colors = new Color[]
			{
				Color.FromArgb(255, 255, 255),
				Color.FromArgb(153, 204, 0),
				Color.FromArgb(153, 204, 0)
			};
			float[] positions = new float[3];
			positions[1] = 0.5f;
			positions[2] = 1f;
			colorBlend.Positions = positions;
			this.titleToolStrip.GradientInterpolation = colorBlend;
			this.titleToolStrip.LinearGradientMode = LinearGradientMode.Vertical;
			this.titleToolStrip.Location = new Point(31, 0);
			this.titleToolStrip.Margin = new Padding(0);
			this.titleToolStrip.Name = "titleToolStrip";
			this.titleToolStrip.Padding = new Padding(0, 0, 6, 0);
			this.titleToolStrip.Size = new Size(89, 32);
			this.titleToolStrip.TabIndex = 1;
			this.titleToolStrip.TabStop = false;
			this.titleToolStrip.Title = "podcast";
			this.titleToolStrip.TitleClick += new EventHandler(this.titleToolStrip_TitleClick);
			this.minimiseButton.AutoSize = false;
			this.minimiseButton.BackColor = Color.FromArgb(235, 255, 170);
			this.minimiseButton.BackColor2 = Color.FromArgb(153, 204, 0);
			this.minimiseButton.BorderColor = Color.FromArgb(89, 121, 217);
			this.minimiseButton.BorderStyle = BorderStyle.FixedSingle;
			this.minimiseButton.DisabledBackColor = Color.FromArgb(235, 255, 170);
			this.minimiseButton.ForeColor = Color.FromArgb(89, 121, 217);
			colorBlend2.Colors = new Color[]
			{
				Color.FromArgb(255, 255, 255),
				Color.FromArgb(153, 204, 0),
				Color.FromArgb(153, 204, 0)
			};
			float[] positions2 = new float[3];
			positions2[1] = 0.5f;
			positions2[2] = 1f;
			colorBlend2.Positions = positions2;
			this.minimiseButton.GradientInterpolation = colorBlend2;
			this.minimiseButton.HoverBackColor = Color.FromArgb(235, 255, 170);
			this.minimiseButton.HoverBorderColor = Color.FromArgb(89, 121, 217);
			this.minimiseButton.HoverFont = new Font("Century Gothic", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.minimiseButton.HoverForeColor = SystemColors.ControlText;
			this.minimiseButton.LinearGradientMode = LinearGradientMode.Vertical;
			this.minimiseButton.Location = new Point(0, 0);
			this.minimiseButton.Margin = new Padding(0);
			this.minimiseButton.Name = "minimiseButton";
			this.minimiseButton.PressedBackColor = Color.FromArgb(235, 255, 170);
			this.minimiseButton.PressedBorderColor = Color.FromArgb(89, 121, 217);
			this.minimiseButton.PressedFont = new Font("Century Gothic", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.minimiseButton.PressedForeColor = SystemColors.ControlText;
			this.minimiseButton.Shadow = true;
			this.minimiseButton.ShadowColor = Color.White;
			this.minimiseButton.Size = new Size(32, 32);
			this.minimiseButton.TabIndex = 0;
			this.minimiseButton.TabStop = false;
			this.minimiseButton.Text = "-";
			this.minimiseButton.Click += new EventHandler(this.minimiseButton_Click);
			this.byButton.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			this.byButton.AutoSize = false;
			this.byButton.BackColor = SystemColors.Window;
			this.byButton.BorderColor = Color.FromArgb(89, 121, 217);
			this.byButton.BorderStyle = BorderStyle.FixedSingle;
			this.byButton.DisabledBackColor = SystemColors.Window;
			this.byButton.DisabledBorderColor = Color.FromArgb(89, 121, 217);
			this.byButton.ForeColor = Color.FromArgb(89, 121, 217);
			this.byButton.HoverBackColor = SystemColors.Window;
			this.byButton.HoverBorderColor = Color.FromArgb(89, 121, 217);
			this.byButton.HoverFont = new Font("Century Gothic", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.byButton.HoverForeColor = SystemColors.ControlText;
			this.byButton.Location = new Point(307, 0);
			this.byButton.Margin = new Padding(0);
			this.byButton.Name = "roundTextButton1";
			this.byButton.PressedBackColor = SystemColors.Window;
			this.byButton.PressedBorderColor = Color.FromArgb(89, 121, 217);
			this.byButton.PressedFont = new Font("Century Gothic", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			this.byButton.PressedForeColor = SystemColors.ControlText;
			this.byButton.Size = new Size(32, 32);
			this.byButton.TabIndex = 20;
			this.byButton.TabStop = false;
			this.byButton.Text = "by";
			base.AutoScaleMode = AutoScaleMode.None;
			this.BackColor = Color.Transparent;
			base.Controls.Add(this.minimiseButton);
			base.Controls.Add(this.titleToolStrip);
			base.Controls.Add(this.titleTextBox);
			base.Controls.Add(this.byButton);
			base.Controls.Add(this.authorTextBox);
			base.Controls.Add(this.descriptionTextBox);
			this.Font = new Font("Century Gothic", 12f, FontStyle.Bold, GraphicsUnit.Point, 0);
			base.Name = "PodcastGroupBox";
			base.Size = new Size(550, 250);
			base.ResumeLayout(false);
		}
		/// <summary>
		/// ApplicationController.Instance and its PodcastController must already exist, because
		/// construction subscribes to their events straight away.
		/// </summary>
		public PodcastGroupBox()
		{
			this.InitializeComponent();
			this.AllowDrop = true;
			this.titleToolStrip.AllowDrop = true;
			this.titleTextBox.AllowDrop = true;
			this.authorTextBox.AllowDrop = true;
			this.descriptionTextBox.AllowDrop = true;
			// The box and all four child drop targets share the same three handlers, so a drop
			// anywhere on the box behaves the same way.
			this.DragEnter += new DragEventHandler(this.Control_DragEnter);
			this.DragDrop += new DragEventHandler(this.Control_DragDrop);
			this.DragLeave += new EventHandler(this.Control_DragLeave);
			this.titleToolStrip.DragEnter += new DragEventHandler(this.Control_DragEnter);
			this.titleToolStrip.DragDrop += new DragEventHandler(this.Control_DragDrop);
			this.titleToolStrip.DragLeave += new EventHandler(this.Control_DragLeave);
			this.titleTextBox.DragEnter += new DragEventHandler(this.Control_DragEnter);
			this.titleTextBox.DragDrop += new DragEventHandler(this.Control_DragDrop);
			this.titleTextBox.DragLeave += new EventHandler(this.Control_DragLeave);
			this.authorTextBox.DragEnter += new DragEventHandler(this.Control_DragEnter);
			this.authorTextBox.DragDrop += new DragEventHandler(this.Control_DragDrop);
			this.authorTextBox.DragLeave += new EventHandler(this.Control_DragLeave);
			this.descriptionTextBox.DragEnter += new DragEventHandler(this.Control_DragEnter);
			this.descriptionTextBox.DragDrop += new DragEventHandler(this.Control_DragDrop);
			this.descriptionTextBox.DragLeave += new EventHandler(this.Control_DragLeave);
			// Each text box sends its undo/redo record events to the controller's single
			// UndoRedoManager, and sends undo/redo requests to the controller itself.
			this.titleTextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			this.titleTextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			this.titleTextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			this.titleTextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
			this.titleTextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
			this.titleTextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);
			this.authorTextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			this.authorTextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			this.authorTextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			this.authorTextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
			this.authorTextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
			this.authorTextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);
			this.descriptionTextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
			this.descriptionTextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
			this.descriptionTextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
			this.descriptionTextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
			this.descriptionTextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
			this.descriptionTextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);
			this.titleTextBox.SelectedAll += new EventHandler<EventArgs>(this.TextBox_SelectedAll);
			this.authorTextBox.SelectedAll += new EventHandler<EventArgs>(this.TextBox_SelectedAll);
			this.descriptionTextBox.SelectedAll += new EventHandler<EventArgs>(this.TextBox_SelectedAll);
			ApplicationController.Instance.PodcastController.RefreshUserInterface += new EventHandler(this.PodcastController_RefreshUserInterface);
			ApplicationController.Instance.PodcastController.SynchroniseData += new EventHandler(this.PodcastController_SynchroniseData);
			ApplicationController.Instance.PodcastController.SynchroniseUserInterface += new EventHandler(this.PodcastController_SynchroniseUserInterface);
			ApplicationController.Instance.PodcastController.DisableUserInterface += new DisableUserInterfaceEventHandler(this.PodcastController_DisableUserInterface);
			ApplicationController.Instance.PodcastController.EnableUserInterface += new EnableUserInterfaceEventHandler(this.PodcastController_EnableUserInterface);
			ApplicationController.Instance.CultureChanged += new EventHandler(this.ApplicationController_CultureChanged);
		}
		/// <summary>
		/// Selecting all changes what CanCut and CanCopy return, so the controller is asked to
		/// refresh the UI state that depends on them.
		/// </summary>
		private void TextBox_SelectedAll(object sender, EventArgs e)
		{
			ApplicationController.Instance.RefreshUI();
		}
		/// <summary>
		/// The application font replaces each designer font, including the description's 11-point
		/// size. The minimise button and title strip keep their own fonts.
		/// </summary>
		protected override void OnApplicationFontChanged(EventArgs e)
		{
			base.OnApplicationFontChanged(e);
			this.titleTextBox.Font = this.Font;
			this.byButton.Font = this.Font;
			this.byButton.HoverFont = this.Font;
			this.byButton.PressedFont = this.Font;
			this.authorTextBox.Font = this.Font;
			this.descriptionTextBox.Font = this.Font;
		}
		private void Control_DragEnter(object sender, DragEventArgs e)
		{
			ApplicationController.Instance.DoDragEnter(e);
		}
		private void Control_DragDrop(object sender, DragEventArgs e)
		{
			// The drop is reported against the parent control, not this box.
			ApplicationController.Instance.DoDragDrop(e, this.Parent);
		}
		private void Control_DragLeave(object sender, EventArgs e)
		{
			ApplicationController.Instance.DoDragLeave();
		}
		/// <summary>
		/// Cutting is allowed exactly when copying is: a RoundTextBox is selected and has at least
		/// one selected character.
		/// </summary>
		public override bool CanCut
		{
			get
			{
				return this.CanCopy;
			}
		}
		public override bool CanCopy
		{
			get
			{
				RoundTextBox roundTextBox = base.SelectedControl as RoundTextBox;
				return roundTextBox != null && roundTextBox.SelectionLength > 0;
			}
		}
		/// <summary>
		/// Pasting needs text on the clipboard and a selected RoundTextBox; the box's own selection
		/// length does not matter here.
		/// </summary>
		public override bool CanPaste
		{
			get
			{
				return ClipboardManager.ContainsText && base.SelectedControl is RoundTextBox;
			}
		}
		/// <summary>
		/// The base runs first, then the selected text box does the cut. Focus is returned to that
		/// box so typing can continue after the command.
		/// </summary>
		public override void Cut()
		{
			base.Cut();
			RoundTextBox roundTextBox = base.SelectedControl as RoundTextBox;
			if (roundTextBox != null)
			{
				roundTextBox.Cut();
				roundTextBox.Focus();
			}
		}
		public override void Copy()
		{
			base.Copy();
			RoundTextBox roundTextBox = base.SelectedControl as RoundTextBox;
			if (roundTextBox != null)
			{
				roundTextBox.Copy();
				roundTextBox.Focus();
			}
		}
		public override void Paste()
		{
			base.Paste();
			RoundTextBox roundTextBox = base.SelectedControl as RoundTextBox;
			if (roundTextBox != null)
			{
				roundTextBox.Paste();
				roundTextBox.Focus();
			}
		}
		/// <summary>
		/// The result stays at its default, with no failure reason, unless the trimmed title is
		/// empty; for example "   " fails. Author and description are not checked.
		/// </summary>
		public override ValidationResult Validate()
		{
			ValidationResult result = default(ValidationResult);
			if (this.titleTextBox.Text.Trim().Length == 0)
			{
				result.ValidationFailedReason = Sr.GetString("Podcast_Validate_NoTitle");
			}
			return result;
		}
		protected override void OnUpdateApplicationColours()
		{
			base.OnUpdateApplicationColours();
		}
		/// <summary>
		/// The minimise button's gradient runs from the light to the normal tool-strip colour, and
		/// one step lighter on hover.
		/// </summary>
		protected override void OnUpdateToolStripColours()
		{
			base.OnUpdateToolStripColours();
			this.minimiseButton.BackColor = ApplicationColours.Instance.ToolStripLight;
			this.minimiseButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
			this.minimiseButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
			this.minimiseButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
			this.minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
			this.minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
			this.minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
		}
		protected override void OnUpdateBorderColours()
		{
			base.OnUpdateBorderColours();
			Color borderNormal = ApplicationColours.Instance.BorderNormal;
			// When the border colour's HSL luminance is above 90, the "by" button takes the normal
			// tool-strip colour instead; at 90 or below it uses the border colour itself. Alpha
			// 128 of 255 draws its border at about half opacity.
			if (Hsl.FromColor(borderNormal).Luminance > 90)
			{
				this.byButton.ForeColor = ApplicationColours.Instance.ToolStripNormal;
				this.byButton.HoverForeColor = ApplicationColours.Instance.ToolStripNormal;
				this.byButton.PressedForeColor = ApplicationColours.Instance.ToolStripNormal;
				this.byButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);
				this.byButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);
				this.byButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);
			}
			else
			{
				this.byButton.ForeColor = ApplicationColours.Instance.BorderNormal;
				this.byButton.HoverForeColor = ApplicationColours.Instance.BorderNormal;
				this.byButton.PressedForeColor = ApplicationColours.Instance.BorderNormal;
				this.byButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
				this.byButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
				this.byButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			}
			// Minimise text and shadow follow the theme's text colours. Its pressed gradient runs
			// from the light to the normal border colour, with a half-opaque border.
			this.minimiseButton.ForeColor = ApplicationColours.Instance.TextColour;
			this.minimiseButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
			this.minimiseButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
			this.minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
			this.minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
			this.minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
			this.minimiseButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
			this.minimiseButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
			this.minimiseButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			this.minimiseButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
			this.minimiseButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
		}
		private void TextBox_SelectionChanged(object sender, EventArgs e)
		{
			ApplicationController.Instance.RefreshUI();
		}
		private void TextBox_TextChanged(object sender, EventArgs e)
		{
			ApplicationController.Instance.RefreshUI();
		}
		/// <summary>
		/// A click on a disabled button logs the attempt and shows the shared disabled tooltip
		/// instead of raising OnMinimiseClick.
		/// </summary>
		private void minimiseButton_Click(object sender, EventArgs e)
		{
			if (this.minimiseButton.Enabled)
			{
				Trace.WriteLine(" -- Podcast Minimise -- ", TraceLevel.Info);
				this.OnMinimiseClick(e);
				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
				return;
			}
			Trace.WriteLine(" -- Podcast Minimise (Disabled) -- ", TraceLevel.Verbose);
			ApplicationController.Instance.DisabledToolTip.Show(this.minimiseButton);
		}
		/// <summary>
		/// The menu opens in screen coordinates at the strip's bottom-left corner. Each row is as
		/// tall as the strip so the items line up with it. The 100×100 size is only the starting
		/// size.
		/// </summary>
		private void titleToolStrip_TitleClick(object sender, EventArgs e)
		{
			if (this.titleToolStrip.TitleEnabled)
			{
				Trace.WriteLine(" -- Podcast Button -- ", TraceLevel.Info);
				Point location = base.PointToScreen(new Point(this.titleToolStrip.Left, this.titleToolStrip.Bottom));
				PodcastPopupMenu podcastPopupMenu = new PodcastPopupMenu();
				podcastPopupMenu.Location = location;
				podcastPopupMenu.Size = new Size(100, 100);
				podcastPopupMenu.ItemHeight = this.titleToolStrip.Height;
				podcastPopupMenu.Deactivate += new EventHandler(this.popupMenu_Deactivate);
				podcastPopupMenu.ItemClicked += new PopupMenuItemClickedEventHandler(this.popupMenu_ItemClicked);
				podcastPopupMenu.Show(this);
				Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
				return;
			}
			Trace.WriteLine(" -- " + this.titleToolStrip.Title + " Podcast Button (Disabled) -- ", TraceLevel.Verbose);
			this.titleToolStrip.ShowDisabledTextToolTip(ApplicationController.Instance.DisabledToolTip);
		}
		/// <summary>
		/// Losing activation closes the menu, so clicking elsewhere dismisses it.
		/// </summary>
		private void popupMenu_Deactivate(object sender, EventArgs e)
		{
			PopupMenu popupMenu = (PopupMenu)sender;
			popupMenu.Close();
		}
		/// <summary>
		/// The item's text is used directly as a file path. The menu is closed before any message
		/// box or open action. If the file is missing, the user is told and the path is removed
		/// from the recent list. Otherwise the file opens only if SaveChanges returns true.
		/// </summary>
		private void popupMenu_ItemClicked(object sender, PopupMenuItemClickedEventArgs e)
		{
			PopupMenu popupMenu = (PopupMenu)sender;
			string path = e.MenuItem.Text;
			popupMenu.Close();
			if (!File.Exists(path))
			{
				string message = Sr.GetString("PodcastGroupBox_popupMenu_FileNotExist_Text");
				string caption = Sr.GetString("PodcastGroupBox_popupMenu_FileNotExist_Title");
				MessageBox.Show(this, message, caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
				ApplicationController.Instance.DeletePathFromMruList(path);
				return;
			}
			if (ApplicationController.Instance.SaveChanges(this))
			{
				ApplicationController.Instance.Open(path);
			}
		}
		/// <summary>
		/// Each control is restricted unless the UI is enabled or its
		/// "PodcastGroupBox.&lt;field&gt;" key is in Ignore. Buttons get the reason as
		/// DisabledText, and text boxes become read-only. For example, disabling with Ignore
		/// holding "PodcastGroupBox.titleTextBox" leaves only the title editable.
		/// </summary>
		private void RefreshUserInterface()
		{
			if (!base.EnableDisableUserInterface.EnableUserInterface && !base.EnableDisableUserInterface.Ignore.Contains("PodcastGroupBox.minimiseButton"))
			{
				this.minimiseButton.DisabledText = base.EnableDisableUserInterface.Reason;
			}
			else
			{
				this.minimiseButton.DisabledText = "";
			}
			if (!base.EnableDisableUserInterface.EnableUserInterface && !base.EnableDisableUserInterface.Ignore.Contains("PodcastGroupBox.titleToolStrip"))
			{
				this.titleToolStrip.DisabledText = base.EnableDisableUserInterface.Reason;
			}
			else
			{
				this.titleToolStrip.DisabledText = "";
			}
			if (!base.EnableDisableUserInterface.EnableUserInterface && !base.EnableDisableUserInterface.Ignore.Contains("PodcastGroupBox.titleTextBox"))
			{
				this.titleTextBox.ReadOnly = true;
			}
			else
			{
				this.titleTextBox.ReadOnly = false;
			}
			if (!base.EnableDisableUserInterface.EnableUserInterface && !base.EnableDisableUserInterface.Ignore.Contains("PodcastGroupBox.authorTextBox"))
			{
				this.authorTextBox.ReadOnly = true;
			}
			else
			{
				this.authorTextBox.ReadOnly = false;
			}
			if (!base.EnableDisableUserInterface.EnableUserInterface && !base.EnableDisableUserInterface.Ignore.Contains("PodcastGroupBox.descriptionTextBox"))
			{
				this.descriptionTextBox.ReadOnly = true;
			}
			else
			{
				this.descriptionTextBox.ReadOnly = false;
			}
			// Tooltips are set only while the option is not Off; turning it Off does not clear
			// tooltips already set here.
			if (Podium.Options.ApplicationOptions.Instance.ToolTips != Podium.Options.ApplicationOptions.ToolTipsStatus.Off)
			{
				string minimiseToolTip = Sr.GetString("PodcastGroupBox_minimiseButton_ToolTip");
				string titleToolTip = Sr.GetString("PodcastGroupBox_titleToolStrip_ToolTip");
				this.titleToolStrip.SetToolTip(ApplicationController.Instance.EnabledToolTip, titleToolTip);
				ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.minimiseButton, minimiseToolTip);
			}
		}
		private void PodcastController_RefreshUserInterface(object sender, EventArgs e)
		{
			this.RefreshUserInterface();
		}
		/// <summary>
		/// The text is pushed as typed and untrimmed; only Validate looks at the trimmed title.
		/// </summary>
		private void PodcastController_SynchroniseData(object sender, EventArgs e)
		{
			ApplicationController.Instance.PodcastController.Title = this.titleTextBox.Text;
			ApplicationController.Instance.PodcastController.Author = this.authorTextBox.Text;
			ApplicationController.Instance.PodcastController.Description = this.descriptionTextBox.Text;
		}
		/// <summary>
		/// Setting Text here raises TextChanged on the title and description boxes, which in turn
		/// calls RefreshUI.
		/// </summary>
		private void PodcastController_SynchroniseUserInterface(object sender, EventArgs e)
		{
			this.titleTextBox.Text = ApplicationController.Instance.PodcastController.Title;
			this.authorTextBox.Text = ApplicationController.Instance.PodcastController.Author;
			this.descriptionTextBox.Text = ApplicationController.Instance.PodcastController.Description;
		}
		/// <summary>
		/// The ignore list is copied, so later changes to e.Ignore do not affect this box. The
		/// state is fully set before RefreshUserInterface reads it.
		/// </summary>
		private void PodcastController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
		{
			base.EnableDisableUserInterface.Reason = e.Reason;
			base.EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
			base.EnableDisableUserInterface.EnableUserInterface = false;
			this.RefreshUserInterface();
		}
		/// <summary>
		/// Clearing the reason and ignore list before refreshing makes every control editable or
		/// clickable again.
		/// </summary>
		private void PodcastController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
		{
			base.EnableDisableUserInterface.Reason = "";
			base.EnableDisableUserInterface.Ignore = new List<string>();
			base.EnableDisableUserInterface.EnableUserInterface = true;
			this.RefreshUserInterface();
		}
		/// <summary>
		/// Only the "by" button and title strip are re-localised from this class's resources; text
		/// box contents are left alone.
		/// </summary>
		private void ApplicationController_CultureChanged(object sender, EventArgs e)
		{
			System.ComponentModel.ComponentResourceManager componentResourceManager = new System.ComponentModel.ComponentResourceManager(typeof(PodcastGroupBox));
			componentResourceManager.ApplyResources(this.byButton, "byButton");
			componentResourceManager.ApplyResources(this.titleToolStrip, "titleToolStrip");
		}
	}
}
