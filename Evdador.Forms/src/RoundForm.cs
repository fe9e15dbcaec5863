#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#endregion

namespace Evdador.Forms
{
	/// <summary>
	/// 	<para>
	/// 		Provides a form with round corners. The display characteristics of this form
	/// 		have been intentionally limited for the sake of appearance.
	/// 	</para>
	/// </summary>
	[ToolboxBitmap(typeof (RoundForm), "RoundForm.bmp")]
	[ToolboxItem(true)]
	public class RoundForm : Form
	{
		#region Constructors

		/// <summary>
		/// Initializes the form.
		/// </summary>
		public RoundForm()
		{
			// Painting both the background and the border in OnPaintBackground relies on double
			// buffering so the rounded shape does not flicker on resize.
			DoubleBuffered = true;
			// The window has no system frame, so the rounded region and the drawn outline are the
			// only edges the user sees.
			FormBorderStyle = FormBorderStyle.None;
		}

		#endregion

		#region Attributes

		#region BorderStyle

		private BorderStyle m_borderStyle = BorderStyle.FixedSingle;

		/// <summary>
		/// 	<para>Gets or Sets the border style of the form.</para>
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof (BorderStyle), "FixedSingle")]
		[Description("Indicates whether the form should have a border.")]
		[Browsable(true)]
		public BorderStyle BorderStyle
		{
			get { return m_borderStyle; }
			set
			{
				if (m_borderStyle == value) {
					return;
				}

				// The border is drawn as a single one-pixel path, so only "none" or "single line"
				// can be honoured; Fixed3D is rejected rather than drawn wrongly.
				if (value != BorderStyle.None && value != BorderStyle.FixedSingle) {
					throw new ArgumentException("Only BorderStyle.None and BorderStyle.FixedSingle are valid options for this control.");
				}
				m_borderStyle = value;

				Invalidate();
			}
		}

		#endregion

		#region BorderColor

		private Color m_borderColor = Color.Black;

		/// <summary>
		/// 	<para>Gets or Sets the color used for the border of the form.</para>
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof (Color), "Black")]
		[Description("Specifies the color of the border.")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Browsable(true)]
		public Color BorderColor
		{
			get { return m_borderColor; }
			set
			{
				m_borderColor = value;

				Invalidate();
			}
		}

		#endregion

		#region CornerRadius

		private int m_cornerRadius = 8;

		/// <summary>
		/// 	<para>Gets or Sets the radius of the corners of the form window.</para>
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(8)]
		[Description("The amount of curve on each corner.")]
		[Browsable(true)]
		public int CornerRadius
		{
			get { return m_cornerRadius; }
			set
			{
				if (m_cornerRadius == value) {
					return;
				}

				// The region depends on the radius, so it must be rebuilt before repainting, or
				// the window keeps its old corners.
				m_cornerRadius = value;
				SetRegion();
				Invalidate();
			}
		}

		#endregion

		#region FormBorderStyle

		/// <summary>
		/// 	<para>Gets or Sets the border style of the form.</para>
		/// </summary>
		[Browsable(false)]
		[DefaultValue(typeof (FormBorderStyle), "None")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new FormBorderStyle FormBorderStyle
		{
			get { return base.FormBorderStyle; }
			set
			{
				// Any framed style would bring back a square system border around the rounded
				// region, so only None is accepted.
				if (value != FormBorderStyle.None) {
					throw new ArgumentException("Only FormBorderStyle.None is valid for this form.");
				}

				base.FormBorderStyle = FormBorderStyle.None;
			}
		}

		#endregion

		#region ClientRectangleForDrawing

		/// <summary>
		/// 	<para>Gets the region in which this form is to be drawn including its border.</para>
		/// </summary>
		[Browsable(false)]
		protected Rectangle ClientRectangleForDrawing
		{
			get
			{
				// The area is shifted up and left by one pixel and grown by one, so the path edges
				// fall on the outermost client pixels. For a 200x100 client this gives X=-1, Y=-1,
				// Width=201, Height=101.
				Rectangle area = ClientRectangle;
				area.X -= 1;
				area.Y -= 1;
				area.Width += 1;
				area.Height += 1;

				return area;
			}
		}

		#endregion

		private GraphicsPath m_path;
		#endregion

		#region Operations

		/// <summary>
		/// 	<para>Generates the rounded region based on the size of the form.</para>
		/// </summary>
		protected void SetRegion()
		{
			// The old inner path is released before a new one is built, since it is replaced on
			// every size or radius change.
			if (m_path != null) {
				m_path.Dispose();
				m_path = null;
			}

			Rectangle rect = ClientRectangleForDrawing;

			// The outer path sets the window region; the inner path, inset by one pixel on each
			// side, is used for fill and border so the outline is not clipped by the region edge.
			GraphicsPath totalPath = GetGraphicsPathFromRectangle(rect);
			rect.Inflate(-1, -1);
			m_path = GetGraphicsPathFromRectangle(rect);

			// Create the Region
			Region oldRegion = Region;
			Region = new Region(totalPath);
			if (oldRegion != null) oldRegion.Dispose();
			totalPath.Dispose();
		}

		/// <summary>
		/// 	<para>
		/// 		Creates a graphics path with the given area and round corners. The corner radius is the height of the corner arc.
		/// 	</para>
		/// </summary>
		/// <param name="area">The area that determines the shape and size of the graphics path.</param>
		/// <returns>The newly created graphics path.</returns>
		protected GraphicsPath GetGraphicsPathFromRectangle(Rectangle area)
		{
			// The radius is clamped to the rectangle's width and height so the corner arcs never
			// exceed the shape. A radius of 8 on a 5x20 area becomes 5.
			int arcRadius = CornerRadius;
			if (arcRadius > area.Width) {
				arcRadius = area.Width;
			}
			if (arcRadius > area.Height) {
				arcRadius = area.Height;
			}

			// Create graphics path to create the Region
			GraphicsPath graphicsPath = new GraphicsPath();

			// A zero or negative radius, or an empty area, yields a plain rectangle, because
			// AddArc needs a positive size.
			if (arcRadius <= 0)
				graphicsPath.AddRectangle(area);
			else {
				// The arc's diameter is equal to the corner radius.
				graphicsPath.AddArc(area.Left, area.Top, arcRadius, arcRadius, 180, 90);
				// Each arc uses arcRadius as its full width and height, so the visible corner
				// radius is half of CornerRadius. Arcs run clockwise from the top-left, which lets
				// CloseFigure join them with straight edges.
				graphicsPath.AddArc((area.Right - arcRadius), area.Top, arcRadius, arcRadius, 270, 90);
				graphicsPath.AddArc((area.Right - arcRadius), (area.Bottom - arcRadius), arcRadius, arcRadius, 0, 90);
				graphicsPath.AddArc(area.Left, (area.Bottom - arcRadius), arcRadius, arcRadius, 90, 90);
				graphicsPath.CloseFigure();
			}

			return graphicsPath;
		}

		/// <summary>
		/// 	<para>Paints the background of the form.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		/// <param name="path">The path to be used for painting</param>
		protected virtual void PaintBackground(Graphics graphics, GraphicsPath path)
		{
			PaintBackgroundColor(graphics, path);
			PaintBackgroundImage(graphics, path);
		}

		/// <summary>
		/// 	<para>Paints the background color of the form.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		/// <param name="path">The path to be used for painting</param>
		protected virtual void PaintBackgroundColor(Graphics graphics, GraphicsPath path)
		{
			using (SolidBrush brush = new SolidBrush(BackColor)) {
				graphics.FillPath(brush, path);
			}
		}

		/// <summary>
		/// 	<para>Paints the background image of the form.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		/// <param name="path">The path to be used for painting</param>
		protected virtual void PaintBackgroundImage(Graphics graphics, GraphicsPath path)
		{
			if (BackgroundImage != null) {
				using (TextureBrush brush = new TextureBrush(BackgroundImage)) {
					graphics.FillPath(brush, path);
				}
			}
		}

		/// <summary>
		/// 	<para>Paints the border of the form.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		/// <param name="path">The path to be used for painting</param>
		protected virtual void PaintBorder(Graphics graphics, GraphicsPath path)
		{
			if (BorderStyle != BorderStyle.FixedSingle) {
				return;
			}

			// Antialiasing is turned on only for the outline and then restored, so the caller's
			// Graphics settings are left unchanged for later painting.
			SmoothingMode mode = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			using (Pen pen = new Pen(BorderColor)) {
				graphics.DrawPath(pen, path);
			}

			graphics.SmoothingMode = mode;
		}

		#endregion

		#region Events

		/// <summary>
		/// 	<para>Handles the paint background event.</para>
		/// </summary>
		/// <param name="e">Information about the paint background event.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The path can still be null on the first paint if no size change has happened yet, so
			// it is built on demand here.
			if (m_path == null) {
				SetRegion();
			}
			PaintBackground(e.Graphics, m_path);
			PaintBorder(e.Graphics, m_path);
		}

		/// <summary>
		/// 	<para>Handles the painting event.</para>
		/// </summary>
		/// <param name="e">Information about the paint event.</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			if (m_path == null) {
				SetRegion();
			}

			base.OnPaint(e);
		}

		/// <summary>
		/// 	<para>Handle a change in size.</para>
		/// </summary>
		/// <param name="e">This event data.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// The region and path follow the client size, so they are rebuilt on every resize
			// before the repaint.
			SetRegion();

			// Repaint the form if the size changes
			Invalidate();
			// Update forces the repaint now instead of waiting, so the new shape appears while the
			// window is still being resized.
			Update();
		}

		#endregion
	}
}
