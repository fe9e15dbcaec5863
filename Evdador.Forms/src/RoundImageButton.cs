/*
 * Turns an image button into a rounded rectangle. The corner shape is built as a GraphicsPath and
 * used both as the control's window Region and as the outline for filling and bordering.
 * CornerRadius and size changes rebuild the Region. Each paint first draws the parent behind the
 * control, then fills and strokes a path inset by one pixel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Evdador.Forms
{
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(RoundImageButton), "RoundImageButton.bmp")]
	public class RoundImageButton : ImageButton
	{
		private int m_cornerRadius = 8;

		[Browsable(true)]
		[Category("Appearance")]
		[Description("The amount of curve on each corner.")]
		[DefaultValue(8)]
		public int CornerRadius
		{
			get { return m_cornerRadius; }
			set
			{
				if (m_cornerRadius == value)
					return;

				m_cornerRadius = value;
				Invalidate();
				// The Region is rebuilt before the repaint so both clipping and mouse input follow
				// the new corner shape.
				Region oldRegion = Region;
				Region = CalculateControlRegion();
				if (oldRegion != null) oldRegion.Dispose();
				Invalidate();
			}
		}

		[Browsable(false)]
		protected Rectangle ClientRectangleForDrawing
		{
			get
			{
				// Grows the client rectangle one pixel up and left: a 100x40 client gives
				// (-1,-1,101,41), which keeps Right at 100 and Bottom at 40.
				Rectangle rect = ClientRectangle;
				rect.X -= 1;
				rect.Y -= 1;
				rect.Width += 1;
				rect.Height += 1;
				return rect;
			}
		}

		protected Region CalculateControlRegion()
		{
			// use the full client area of the control
			Rectangle rect = this.ClientRectangleForDrawing;
			// and pass it to our helper which will construct a shape
			// based on the CornerRadius
			using (GraphicsPath path = GetGraphicsPathFromRectangle(rect))
			{
				// convert/return as a region
				return new Region(path);
			}
		}

		protected GraphicsPath GetGraphicsPathFromRectangle(Rectangle area)
		{
			// ensure the corner radius doesn't exceed the dimensions of
			// the button
			int radius = this.CornerRadius;
			if (radius > area.Width)
				radius = area.Width;
			if (radius > area.Height)
				radius = area.Height;

			GraphicsPath path = new GraphicsPath();
			
			// top-left
			if (radius > 0)
			{
				// Each arc sits in a radius-by-radius square, so the value acts as a diameter. The
				// arcs run clockwise from top-left to bottom-left, and CloseFigure adds the left
				// edge back to the start.
				path.AddArc(area.Left, area.Top, radius, radius, 180, 90);
				path.AddArc(area.Right - radius, area.Top, radius, radius, 270, 90);
				path.AddArc(area.Right - radius, area.Bottom - radius, radius, radius, 0, 90);
				path.AddArc(area.Left, area.Bottom - radius, radius, radius, 90, 90);
				path.CloseFigure();
			}
			else
				path.AddRectangle(area);
			
			return path;
		}

		protected virtual void PaintParentBackground(Graphics graphics)
		{
			if (graphics == null)
				throw new ArgumentNullException();

			GraphicsContainer state = graphics.BeginContainer();

			Rectangle rect = this.Bounds;
			// Shifting by the control's location makes the parent's paint code, which draws in
			// parent coordinates, land under this control; Bounds, also in parent coordinates, is
			// the clip passed with it.
			graphics.TranslateTransform(-Left, -Top);

			System.Windows.Forms.PaintEventArgs parentPaintEvents = new PaintEventArgs(graphics, rect);

			// Painting the parent's background and content first fills whatever the rounded shape
			// does not cover, including the pixels that antialiased edges blend against.
			this.InvokePaintBackground(this.Parent, parentPaintEvents);
			this.InvokePaint(this.Parent, parentPaintEvents);

			graphics.ResetTransform();
			graphics.EndContainer(state);
		}
		
		protected virtual void PaintBackground(Graphics graphics, GraphicsPath path)
		{
			PaintBackgroundColor(graphics, path);
		}

		protected virtual void PaintBackgroundColor(Graphics graphics, GraphicsPath path)
		{
			using (SolidBrush brush = new SolidBrush(this.GetCurrentBackColor()))
			{
				graphics.FillPath(brush, path);
			}
		}

		protected virtual void PaintBorder(Graphics graphics, GraphicsPath path)
		{
			if (this.BorderStyle != BorderStyle.FixedSingle)
				return;

			SmoothingMode oldMode = graphics.SmoothingMode;
			// Antialiasing smooths the curved corners; the previous mode is restored afterwards so
			// later drawing is unaffected.
			graphics.SmoothingMode = SmoothingMode.AntiAlias;
			using (Pen pen = new Pen(GetCurrentBorderColor()))
			{
				graphics.DrawPath(pen, path);
			}

			graphics.SmoothingMode = oldMode;
		}

		protected override void PaintBackground(Graphics graphics)
		{
			// calculate the drawing area (don't want to paint past the drawing area)
			PaintParentBackground(graphics);

			Rectangle imageRect = ClientRectangleForDrawing;
			// Insetting gives (0,0,99,39) for a 100x40 client, so the filled shape and its
			// one-pixel stroke stay inside the client area.
			imageRect.Inflate(-1, -1);
			using (GraphicsPath path = GetGraphicsPathFromRectangle(imageRect))
			{
				PaintBackground(graphics, path);
			}
		}

		protected override void PaintBorder(Graphics graphics)
		{
			Rectangle imageRect = ClientRectangleForDrawing;
			imageRect.Inflate(-1, -1);
			// The same rectangle and path are rebuilt here so the border follows the fill exactly.
			using (GraphicsPath path = GetGraphicsPathFromRectangle(imageRect))
			{
				PaintBorder(graphics, path);
			}
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			Region oldRegion = Region;
			Region = CalculateControlRegion();
			if (oldRegion != null) oldRegion.Dispose();
			Invalidate();
		}
	}
}
