/*
 * Gives a user control rounded corners by clipping its window Region to a rounded-rectangle path
 * and painting the background colour, background image and border into a second path inset by one
 * pixel. SetRegion rebuilds both paths and runs when CornerRadius changes, on every resize, and on
 * the first paint if m_path is still null. m_path is owned by the control and disposed before each
 * rebuild. Before the base background paint, the parent's background and content are drawn under
 * the control, so any part of the region not filled by the inner path shows the parent's pixels.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing.Imaging;

namespace Evdador.Forms
{
    [ToolboxBitmap(typeof(RoundUserControl), "RoundUserControl.bmp")]
    [ToolboxItem(true)]
    public class RoundUserControl : UserControl
    {
        // Fields +++++++++++++++++++++++++++++++++++++++++++++++++
        private int m_cornerRadius = 8;
        private Color m_borderColor = Color.Black;
        /// <summary>
        /// Inner one-pixel-inset path used by the painting overloads; null means SetRegion has not
        /// built it yet.
        /// </summary>
        private System.Drawing.Drawing2D.GraphicsPath m_path = null;

        // Properties +++++++++++++++++++++++++++++++++++++++++++++++++
        [Category("Appearance")]
        [DefaultValue(8)]
        [Browsable(true)]
        [Description("The amount of curve on each corner.")]
        public int CornerRadius
        {
            get
            {
                return m_cornerRadius;
            }

            set
            {
                // Setting the same value returns early, so no region rebuild or repaint happens.
                if (m_cornerRadius == value)
                    return;

                m_cornerRadius = value;

                // The region and path depend on the radius, so they are rebuilt before the repaint
                // is requested.
                SetRegion();
                this.Invalidate();
            }
        }

        // Methods ++++++++++++++++++++++++++++++++++++++++++++++++++

        public RoundUserControl()
        {
        }

        /// <summary>
        /// Builds the outer path, which becomes the window Region, and the inner path kept in
        /// m_path for painting.
        /// </summary>
        protected void SetRegion()
        {
            if (m_path != null)
            {
                m_path.Dispose();
                m_path = null;
            }

            Rectangle bounds = ClientRectangleForDrawing;

            Rectangle rectBackground = bounds;
            GraphicsPath pathBackground = GetGraphicsPathFromRectangle(rectBackground);

            const int borderSize = 1;
            Rectangle area = bounds;
            // Each side moves in by one pixel, e.g. bounds (0,0,100,40) becomes (1,1,98,38), so
            // the inner path lies inside the clipped region.
            area.Inflate(-1 * borderSize, -1 * borderSize); // exclude the border area

            m_path = GetGraphicsPathFromRectangle(area);

            // The new region is assigned before the old one is disposed, so the control never
            // holds a disposed region.
            Region oldRegion = this.Region;
            this.Region = new Region(pathBackground);
            if (oldRegion != null) oldRegion.Dispose();
            // The outer path is only needed to build the region and is freed afterwards.
            pathBackground.Dispose();
        }

        protected GraphicsPath GetGraphicsPathFromRectangle(Rectangle area)
        {
            GraphicsPath path = new GraphicsPath();

            // The value is used as the size of each corner arc's bounding square, clamped to the
            // area. E.g. radius 8 on a 5x40 area becomes 5, so each corner is a quarter of a 5x5
            // ellipse.
            int radius = CornerRadius;
            if (radius > area.Width)
                radius = area.Width;
            if (radius > area.Height)
                radius = area.Height;

            // A radius of zero or less gives a plain rectangle.
            if (radius <= 0)
            {
                path.AddRectangle(area);
            }
            else
            {
                // Quarter arcs run clockwise from the top-left corner. The path joins consecutive
                // arcs with straight edges, and CloseFigure adds the last left edge.
                path.AddArc(area.Left, area.Top, radius, radius, 180, 90);
                path.AddArc(area.Right - radius, area.Top, radius, radius, 270, 90);
                path.AddArc(area.Right - radius, area.Bottom - radius, radius, radius, 0, 90);
                path.AddArc(area.Left, area.Bottom - radius, radius, radius, 90, 90);
                path.CloseFigure();
            }

            return path;
        }

        /// <summary>
        /// Paint the background that is behind this control.
        /// </summary>
        protected virtual void PaintParentBackground(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException();

            GraphicsContainer container = graphics.BeginContainer();

            Rectangle bounds = this.Bounds;
            // Bounds is in parent coordinates. Shifting by -Left,-Top makes the parent's painting
            // land under this control's origin.
            graphics.TranslateTransform(-this.Left, -this.Top);
            PaintEventArgs e = new PaintEventArgs(graphics, bounds);
            InvokePaintBackground(this.Parent, e);
            InvokePaint(this.Parent, e);
            graphics.ResetTransform();

            // Ending the container restores the state saved by BeginContainer.
            graphics.EndContainer(container);
        }

        protected override void PaintBackgroundColor(Graphics graphics)
        {
            // Routes the paint through the inner path, so only the rounded area is filled.
            PaintBackgroundColor(graphics, m_path);
        }
        protected virtual void PaintBackgroundColor(Graphics graphics, GraphicsPath path)
        {
            using (SolidBrush brush = new SolidBrush(this.BackColor))
            {
                graphics.FillPath(brush, path);
            }
        }

        protected override void PaintBackgroundImage(Graphics graphics)
        {
            PaintBackgroundImage(graphics, m_path);
        }
        protected virtual void PaintBackgroundImage(Graphics graphics, GraphicsPath path)
        {
            if (this.BackgroundImage != null)
            {
                using (TextureBrush brush = new TextureBrush(this.BackgroundImage))
                {
                    graphics.FillPath(brush, path);
                }
            }
        }

        protected override void PaintBorder(Graphics graphics)
        {
            PaintBorder(graphics, m_path);
        }
        protected virtual void PaintBorder(Graphics graphics, GraphicsPath path)
        {
            // The border is drawn only for FixedSingle.
            if (this.BorderStyle != BorderStyle.FixedSingle)
                return;

            // The caller's smoothing mode is restored after the anti-aliased border is drawn.
            SmoothingMode old = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using (Pen pen = new Pen(this.BorderColor, this.BorderWidth))
            {
                pen.DashStyle = this.BorderDashStyle;
                graphics.DrawPath(pen, path);
            }

            graphics.SmoothingMode = old;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Builds the paths if a paint arrives before any resize or radius change.
            if (m_path == null)
                SetRegion();
          
            // The parent is painted first so the base background paint draws over it.
            PaintParentBackground(e.Graphics);
            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (m_path == null)
                SetRegion();

            base.OnPaint(e);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            SetRegion();
            this.Invalidate();
            // Update repaints at once, so the new shape does not lag behind the resize.
            this.Update();
        }
    }
}
