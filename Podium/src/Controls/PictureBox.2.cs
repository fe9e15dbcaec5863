/*
 * Provides an image slot that shows a clickable prompt button when empty, or the zoomed picture
 * with a delete button once an image is set. Clicking either child opens a file dialog, drops on
 * either child go to ApplicationController, and the delete button clears the image. Each image
 * change in this class then calls RefreshUserInterface to swap which child is visible. Undo and
 * redo calls and events are forwarded to the inner UndoRedoPictureBox. Colours, fonts and prompt
 * text follow application-wide singletons, subscribed in the constructor and released in Dispose.
 */
namespace Evdador.Podium.Controls
{
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Forms;
using Evdador.Podium.Controller;
using Evdador.Podium.Properties;

/// --------------------------------------------------------------------------------
/// <summary>
/// Summary description for PictureBox.
/// </summary>
internal class PictureBox : GradientUserControl, IUndoRedo
{
	//--------------------------------------------------------------------------------
	#region Private Constants
	const int
		CornerBorder          = 5,
		CornerLength          = 5;
	#endregion

	//--------------------------------------------------------------------------------
	#region Designer Fields
	private IContainer components;
	/// <summary>
	/// Prompt shown only while there is no image; it fills the whole control.
	/// </summary>
	private TextButton imageButton;
	/// <summary>
	/// Holds the current image and its undo and redo history; visible only while it has an image.
	/// </summary>
	private UndoRedoPictureBox pictureBox;
	/// <summary>
	/// Child of pictureBox rather than of this control, so it is hidden and shown together with the
	/// picture.
	/// </summary>
	private ImageButton deleteButton;
	#endregion
	
	//--------------------------------------------------------------------------------
	#region Constructors
	public PictureBox()
	{
		// The child controls are created here, so AllowDrop can only be set after this call.
		this.InitializeComponent();
		this.imageButton.AllowDrop = true;
		this.pictureBox.AllowDrop = true;

		// These singleton subscriptions keep this control referenced by the singletons until
		// Dispose removes them.
		ApplicationColours.Instance.ApplicationColoursChanged += 
			new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);

		ApplicationFonts.Instance.FontChanged += 
			new EventHandler(this.ApplicationFonts_FontChanged);

		// Transparent backgrounds let this control's painted gradient show through the prompt
		// button.
		this.imageButton.BackColor = Color.Transparent;
		this.imageButton.HoverBackColor = Color.Transparent;
		this.imageButton.PressedBackColor = Color.Transparent;

		// The handler reloads the prompt button's localized resources when the culture changes.
		ApplicationController.Instance.CultureChanged += new EventHandler(this.ApplicationController_CultureChanged);
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Events
	private void ApplicationFonts_FontChanged(object sender, EventArgs e)
	{
		this.imageButton.Font = ApplicationFonts.Instance.Font;
		this.imageButton.HoverFont = ApplicationFonts.Instance.Font;
		this.imageButton.PressedFont = ApplicationFonts.Instance.Font;
	}

	private void ApplicationColours_ApplicationColoursChanged(
		object sender, ApplicationColoursChangedEventArgs e)
	{
		this.OnApplicationColoursChanged(e);
	}

	/// <summary>
	/// The event's flags are checked independently, so one event can run several of the update
	/// methods below.
	/// </summary>
	protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
	{
		if (e.ApplicationChanged)
		{
			this.OnUpdateApplicationColours();
		}

		if (e.ToolStripChanged)
		{
			this.OnUpdateToolStripColours();
		}

		if (e.BorderChanged)
		{
			this.OnUpdateBorderColours();
		}
	}

	/// <summary>
	/// Hook for subclasses; does nothing here.
	/// </summary>
	protected virtual void OnUpdateApplicationColours()
	{
	}

	protected virtual void OnUpdateToolStripColours()
	{
		this.BackColor = ApplicationColours.Instance.ToolStripLight;
		this.BackColor2 = ApplicationColours.Instance.ToolStripNormal;

		this.imageButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
		this.imageButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
		this.imageButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
	}

	protected virtual void OnUpdateBorderColours()
	{
		// Alpha 128 makes the outline half transparent over the gradient.
		this.BorderColor = 
			Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);

		this.imageButton.ForeColor = ApplicationColours.Instance.TextColour;
		this.imageButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
		this.imageButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
		this.imageButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
		this.imageButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
		this.imageButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
		this.imageButton.BorderColor = ApplicationColours.Instance.BorderNormal;
		this.imageButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
		this.imageButton.PressedBorderColor = ApplicationColours.Instance.BorderNormal;
	}

	// IUndoRedo
	public event EventHandler PerformRedo
	{
		// Handlers are stored on the inner picture box, so subscribing here is the same as
		// subscribing to it directly.
		add {this.pictureBox.PerformRedo += value;}
		remove {this.pictureBox.PerformRedo -= value;}
	}
	public event EventHandler PerformUndo
	{
		add {this.pictureBox.PerformUndo += value;}
		remove {this.pictureBox.PerformUndo -= value;}
	}
	public event PreUndoRedoRecordCreatedEventHandler PreRedoRecordCreated
	{
		add {this.pictureBox.PreRedoRecordCreated += value;}
		remove {this.pictureBox.PreRedoRecordCreated -= value;}
	}
	public event PreUndoRedoRecordCreatedEventHandler PreUndoRecordCreated
	{
		add {this.pictureBox.PreUndoRecordCreated += value;}
		remove {this.pictureBox.PreUndoRecordCreated -= value;}
	}
	public event UndoRedoRecordCreatedEventHandler RedoRecordCreated
	{
		add {this.pictureBox.RedoRecordCreated += value;}
		remove {this.pictureBox.RedoRecordCreated -= value;}
	}
	public event UndoRedoRecordCreatedEventHandler UndoRecordCreated
	{
		add {this.pictureBox.UndoRecordCreated += value;}
		remove {this.pictureBox.UndoRecordCreated -= value;}
	}

	/// <summary>
	/// Rebuilding the blend first makes the base paint use the current BackColor and BackColor2.
	/// </summary>
	protected override void OnPaintBackground(PaintEventArgs e)
	{
		this.CreateColorBlend();
		base.OnPaintBackground(e);
	}

	protected override void OnPaint(PaintEventArgs e)
	{
		this.CreateColorBlend();
		base.OnPaint(e);

		// The corner marks are a placeholder, drawn only when there is no image to show.
		if (!this.pictureBox.Visible)
		{
			Rectangle clipRect = this.ClientRectangle;
			// Example: a 200 by 200 control shrinks by 5 on each side to 190 by 190, then to 189
			// by 189 below.
			clipRect.Inflate(-CornerBorder, -CornerBorder);
			clipRect.Width = clipRect.Width - 1;
			clipRect.Height = clipRect.Height - 1;

			// The threshold is 5 * 2 + 5 = 15, so the marks are drawn only once the client area is
			// at least 27 pixels in each direction.
			if ((clipRect.Width > Math.Max(CornerLength, CornerLength) * 2 + 5) &&
				(clipRect.Height > Math.Max(CornerLength, CornerLength) * 2 + 5))
			{
				using (GraphicsPath pathCorners = this.GetPlaceHolderGraphicsPathFromRectangle(clipRect))
				{
					// PointCount is checked so an empty path is never drawn.
					if (pathCorners.PointCount > 0)
					{
						using (Pen penOutline = new Pen(this.BorderColor))
						{
							e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
							e.Graphics.DrawPath(penOutline, pathCorners);
						}
					}
				}
			}
		}

		// draw shadow inside gradient area
		Rectangle clipRectangle = this.ClientRectangleForDrawing;
		// A rectangle two pixels inside the drawing area, drawn in BackColor2 as an inner edge.
		clipRectangle.Inflate(-2, -2);

		using (Pen penOutlineInside = new Pen(this.BackColor2))
		{
			e.Graphics.DrawRectangle(penOutlineInside, clipRectangle);
		}
	}

	/// <summary>
	/// Builds three stops: the light variant of BackColor at 0, then BackColor2 at 0.5 and at 1.
	/// The gradient therefore fades over its first half and stays solid over its second half.
	/// </summary>
	protected void CreateColorBlend()
	{
		Color[] colors = 
		{
			ApplicationColours.Instance.GetLightColor(this.BackColor),
			this.BackColor2,
			this.BackColor2
		};
		
		float[] locationsStart = {0f, 0.5f, 1f};
			
		ColorBlend blend = new ColorBlend();
		blend.Colors = colors;
		blend.Positions = locationsStart;
		this.GradientInterpolation = blend;
	}

	/// <summary>
	/// Builds four L-shaped corner marks with 5-pixel arms, inset 5 pixels from the control's own
	/// Width and Height. Example: at width 200 the top-right mark runs from (190,5) to (195,5),
	/// then down to (195,10).
	/// </summary>
	private GraphicsPath GetPlaceHolderGraphicsPathFromRectangle(Rectangle area)
	{
		GraphicsPath gp = new GraphicsPath();

		gp.StartFigure();
		// top left corner
		gp.AddLine(CornerBorder, CornerBorder + CornerLength, CornerBorder, CornerBorder);
		// Within a figure, AddLine joins the previous end (5,5) to this start (10,5), and that
		// join draws the horizontal arm; the added line itself has zero length.
		gp.AddLine(CornerBorder + CornerLength, CornerBorder, CornerBorder + CornerLength, CornerBorder);
		// A new figure keeps the next corner from being joined to this one by a connecting line.
		gp.StartFigure();

		// top right corner
		gp.AddLine(this.Width - (CornerBorder + CornerLength), CornerBorder,
			this.Width - CornerBorder, CornerBorder);
		gp.AddLine(this.Width - CornerBorder, CornerBorder,
			this.Width - CornerBorder, CornerBorder + CornerLength);
		gp.StartFigure();

		// bottom right corner
		gp.AddLine(this.Width - CornerBorder, this.Height - (CornerBorder + CornerLength), 
			this.Width - CornerBorder, this.Height - CornerBorder);
		gp.AddLine(this.Width - CornerBorder, this.Height - CornerBorder, 
			this.Width - (CornerBorder + CornerLength), this.Height - CornerBorder);
		gp.StartFigure();

		// bottom left corner
		gp.AddLine(CornerBorder + CornerLength, this.Height - CornerBorder,
			CornerBorder, this.Height - CornerBorder);
		gp.AddLine(CornerBorder, this.Height - CornerBorder,
			CornerBorder, this.Height - (CornerBorder + CornerLength));

		return gp;
	}

	private void imageButton_Click(object sender, EventArgs e)
	{
		this.ChooseImageFromDialog();
	}

	public void ChooseImageFromDialog()
	{
		using (OpenFileDialog dlg = new OpenFileDialog())
		{
		// The file-type filter comes from a localized resource string.
		dlg.AddExtension = true;
		dlg.CheckFileExists = true;
		dlg.CheckPathExists = true;
		dlg.Filter = Sr.GetString("pictureBoxImageFiles");
		dlg.ShowHelp = false;
		dlg.ShowReadOnly = false;
		dlg.ValidateNames = true;
		dlg.RestoreDirectory = true;
		
		// A cancelled dialog leaves the current image unchanged.
		if (dlg.ShowDialog(this) == DialogResult.OK)
		{
			try
			{
				// The loaded image is disposed as soon as CloneSingleFrameImage returns, so only
				// the returned image is kept.
				using (Image clone = Image.FromFile(dlg.FileName))
				{
					this.Image = ApplicationController.Instance.CloneSingleFrameImage(clone);
				}
			}
			catch (Exception ex)
			{
				// A file that fails to load is logged and reported to the user, and the image
				// stays as it was.
				Trace.WriteLine(ex, System.Diagnostics.TraceLevel.Error);

				MessageBox.Show(Sr.GetString("AddImageErrorText"),
					Sr.GetString("AddImageErrorTitle"),
					MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		}
	}

	private void pictureBox_Click(object sender, EventArgs e)
	{
		this.ChooseImageFromDialog();
	}

	private void deleteButton_Click(object sender, EventArgs e)
	{
		this.Image = null;
	}
	#endregion
	
	//--------------------------------------------------------------------------------
	#region Properties
	public Image Image
	{
		get { return  this.pictureBox.Image; }
		// The setter refreshes the layout so the visible child always matches whether an image is
		// now set.
		set
		{
			this.pictureBox.Image = value;
			this.RefreshUserInterface();
		}
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Methods
	public void SetImageNoUndo(Image image)
	{
		// Like the Image setter, this also refreshes which child is visible.
		this.pictureBox.SetImageNoUndo(image);
		this.RefreshUserInterface();
	}

	/// <summary>
	/// Shows the picture and delete button when an image is present, otherwise only the prompt
	/// button.
	/// </summary>
	public void RefreshUserInterface()
	{
		if (this.pictureBox.Image != null)
		{
			this.deleteButton.Visible = true;
			this.pictureBox.Visible = true;
			this.imageButton.Visible = false;
		}
		else
		{
			this.deleteButton.Visible = false;
			this.pictureBox.Visible = false;
			this.imageButton.Visible = true;
		}
	}

	public void CleanRedoStack()
	{
		this.pictureBox.CleanRedoStack();
	}

	public void CleanUndoStack()
	{
		this.pictureBox.CleanUndoStack();
	}

	public void Redo(bool useEvent)
	{
		this.pictureBox.Redo(useEvent);
	}

	public void Redo()
	{
		this.pictureBox.Redo();
	}

	public void Undo(bool useEvent)
	{
		this.pictureBox.Undo(useEvent);
	}

	public void Undo()
	{
		this.pictureBox.Undo();
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Private Controller Helpers
	private void ApplicationController_CultureChanged(object sender, EventArgs e)
	{
		// Only the prompt button's resources are reapplied.
		ComponentResourceManager resources = new ComponentResourceManager(typeof (PictureBox));	
		resources.ApplyResources(this.imageButton, "imageButton");
	}
	#endregion

	#region Drag and Drop
	private void imageButton_DragEnter(object sender, DragEventArgs e)
	{
		this.DoDragEnter(e);
	}

	private void imageButton_DragDrop(object sender, DragEventArgs e)
	{
		this.DoDragDrop(e);
	}

	private void imageButton_DragLeave(object sender, EventArgs e)
	{
		this.DoDragLeave();
	}

	private void pictureBox_DragEnter(object sender, DragEventArgs e)
	{
		this.DoDragEnter(e);
	}

	private void pictureBox_DragDrop(object sender, DragEventArgs e)
	{
		this.DoDragDrop(e);
	}

	private void pictureBox_DragLeave(object sender, EventArgs e)
	{
		this.DoDragLeave();
	}

	private void DoDragEnter(DragEventArgs e)
	{
		ApplicationController.Instance.DoDragEnter(e);
	}

	private void DoDragDrop(DragEventArgs e)
	{
		// The drop is handled on behalf of this control's parent container.
		ApplicationController.Instance.DoDragDrop(e, this.Parent);
	}

	private void DoDragLeave()
	{
		ApplicationController.Instance.DoDragLeave();
	}
	#endregion

	//--------------------------------------------------------------------------------
	#region Component Designer generated code
	protected override void Dispose(bool disposing)
	{
		// Removing the handlers releases the singletons' references to this control.
		if (disposing)
		{
			ApplicationColours.Instance.ApplicationColoursChanged -= 
				new ApplicationColoursChangedEventHandler(this.ApplicationColours_ApplicationColoursChanged);
			ApplicationFonts.Instance.FontChanged -= 
				new EventHandler(this.ApplicationFonts_FontChanged);
			ApplicationController.Instance.CultureChanged -= new EventHandler(this.ApplicationController_CultureChanged);
		}
		if (disposing && (this.components != null))
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	/// <summary>
	/// The picture box starts hidden and holds the delete button, which is anchored to its
	/// top-right corner; the prompt button fills the control.
	/// </summary>
	private void InitializeComponent()
	{
		ComponentResourceManager resources = new ComponentResourceManager(typeof(PictureBox));
		this.imageButton = new TextButton();
		this.pictureBox = new UndoRedoPictureBox();
		this.deleteButton = new ImageButton();
		((ISupportInitialize)(this.pictureBox)).BeginInit();
		this.SuspendLayout();
		// 
		// imageButton
		// 
		this.imageButton.AutoSize = false;
		this.imageButton.BackColor = Color.Transparent;
		this.imageButton.BorderStyle = BorderStyle.None;
		this.imageButton.Cursor = Cursors.Hand;
		this.imageButton.Dock = DockStyle.Fill;
		this.imageButton.HoverForeColor = Color.FromArgb(89, 121, 217);
		this.imageButton.HoverFont = new Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.imageButton.Location = new Point(0, 0);
		this.imageButton.Margin = new Padding(4);
		this.imageButton.Name = "imageButton";
		this.imageButton.PressedForeColor = Color.FromArgb(89, 121, 217);
		this.imageButton.PressedFont = new Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.imageButton.Shadow = true;
		this.imageButton.ShadowColor = Color.White;
		this.imageButton.Size = new Size(200, 200);
		this.imageButton.TabIndex = 0;
		resources.ApplyResources(this.imageButton, "imageButton");
		this.imageButton.Click += new EventHandler(this.imageButton_Click);
		this.imageButton.DragDrop += new DragEventHandler(this.imageButton_DragDrop);
		this.imageButton.DragEnter += new DragEventHandler(this.imageButton_DragEnter);
		this.imageButton.DragLeave += new EventHandler(this.imageButton_DragLeave);
		// 
		// pictureBox
		// 
		this.pictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
		this.pictureBox.BackColor = Color.Transparent;
		this.pictureBox.Cursor = Cursors.Hand;
		this.pictureBox.Location = new Point(1, 1);
		this.pictureBox.Margin = new Padding(1);
		this.pictureBox.Name = "pictureBox";
		this.pictureBox.Size = new Size(199, 199);
		this.pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
		this.pictureBox.TabIndex = 1;
		this.pictureBox.TabStop = false;
		this.pictureBox.Visible = false;
		this.pictureBox.Click += new EventHandler(this.pictureBox_Click);
		this.pictureBox.DragDrop += new DragEventHandler(this.pictureBox_DragDrop);
		this.pictureBox.DragEnter += new DragEventHandler(this.pictureBox_DragEnter);
		this.pictureBox.DragLeave += new EventHandler(this.pictureBox_DragLeave);
		// 
		// deleteButton
		// 
		this.deleteButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
		this.deleteButton.BackColor = Color.Transparent;
		this.deleteButton.DisabledBackColor = Color.Transparent;
		this.deleteButton.DisabledImage = null;
		this.deleteButton.HoverBackColor = Color.Transparent;
		this.deleteButton.HoverImage = null;
		this.deleteButton.Size = new Size(30, 30);
		this.deleteButton.Location = new Point(this.pictureBox.Width - this.deleteButton.Width - 1, 1);
		this.deleteButton.Mnemonic = '\0';
		this.deleteButton.Name = "deleteButton";
		this.deleteButton.NormalImage = Resources.DeletePicture;
		this.deleteButton.PressedBackColor = Color.Transparent;
		this.deleteButton.PressedImage = null;
		this.deleteButton.TabIndex = 2;
		this.deleteButton.Cursor = Cursors.Hand;
		this.deleteButton.TabStop = false;
		this.deleteButton.Visible = false;
		this.deleteButton.Click += new EventHandler(this.deleteButton_Click);
		// 
		// PictureBox
		// 
		this.AutoScaleDimensions = new SizeF(9F, 19F);
		this.AutoScaleMode = AutoScaleMode.None;
		this.BackColor = Color.FromArgb(235, 255, 170);
		this.BackColor2 = Color.FromArgb(153, 204, 0);
		this.BorderColor = Color.FromArgb(89, 121, 217);
		this.pictureBox.Controls.Add(this.deleteButton);
		this.Controls.Add(this.pictureBox);
		this.Controls.Add(this.imageButton);
		this.Font = new Font("Century Gothic", 12F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
		this.ForeColor = Color.FromArgb(89, 121, 217);
		this.LinearGradientMode = LinearGradientMode.Vertical;
		this.Margin = new Padding(4);
		this.Name = "PictureBox";
		this.Size = new Size(200, 200);
		((ISupportInitialize)(this.pictureBox)).EndInit();
		this.ResumeLayout(false);
	}
	#endregion
}
}
