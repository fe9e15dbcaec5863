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
	/// Base class for round buttons.
	/// </summary>
	public class RoundButtonBase : ButtonBase
	{

        #region Fields
        /// <summary>
        /// Holds the value of the CornerRadius property.
        /// </summary>
        private int m_cornerRadius = 8;

        /// <summary>
        /// Path one pixel inside the region, used to fill the background and stroke the border; it
        /// is rebuilt by SetRegion and disposed before being replaced.
        /// </summary>
        private GraphicsPath m_path;

        #endregion Fields


        #region Public Properties

        /// <summary>
        /// Gets or sets the amount of curve on each corner.
        /// </summary>
        [Category("Appearance"), Browsable(true), DefaultValue(8),
        Description("The amount of curve on each corner.")]
        public int CornerRadius
        {
            get { return m_cornerRadius; }
            set
            {
                // An unchanged value returns early so no region is rebuilt and nothing is
                // repainted.
                if (m_cornerRadius == value)
                {
                    return;
                }

                m_cornerRadius = value;

                // The region depends on the radius, so it is rebuilt before the repaint.
                SetRegion();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets the client rectangle. Normally one would use ClientRectangle instead.
        /// The reason we are creating and using a new property is to define the relation
        /// of the drawing rectangle to other drawing operations and how the border stroke
        /// is interpreted when painted. This version of the client rectangle is grown
        /// by one pixel on the left and top sides to accommodate repaint operations
        /// arising from deflating the buttons region; this is a work-around for the clipping that
        /// Windows does when defining and clipping to regions.  Previously, the command button
        /// would leave visible artifacts along the border and requiring the form to be repainted
        /// in order for the artifacts to be erased.
        /// </summary>
        [Browsable(false)]
        protected Rectangle ClientRectangleForDrawing
        {
            get
            {
                Rectangle rect = ClientRectangle;
                // The rectangle grows one pixel to the left and up, keeping the far edges where
                // they were; a 100x40 client area gives (-1,-1,101,41).
                rect.X -= 1;
                rect.Y -= 1;
                rect.Width += 1;
                rect.Height += 1;
                return rect;
            }
        }

        #endregion Public Properties


        #region Virtual Painting Methods

        /// <summary>
        /// Sets the region for the control.
        /// </summary>
        protected void SetRegion()
        {
            // The old path is disposed before it is replaced so its GDI+ handle is not left
            // behind.
            if (m_path != null)
            {
                m_path.Dispose();
                m_path = null;
            }

            Rectangle rect = this.ClientRectangleForDrawing;

            // The outer path sets the control's Region, which clips everything drawn outside the
            // rounded shape.
            GraphicsPath path = GetGraphicsPathFromRectangle(rect);

            // The painting path is shrunk one pixel on every side so the border stroke lands
            // inside the clipped region and is not cut off.
            rect.Inflate(-1, -1);

            m_path = GetGraphicsPathFromRectangle(rect);

            Region oldRegion = this.Region;
            this.Region = new Region(path);
            if (oldRegion != null) oldRegion.Dispose();
            path.Dispose();
        }

        /// <summary>
        /// Returns a GraphicsPath with rounded corners in the shape of the specified Rectangle.
        /// </summary>
        protected GraphicsPath GetGraphicsPathFromRectangle(Rectangle area)
        {
            // clip the corner radius if it is too big for the
            // width or height of the rectangle provided.
            int radius = CornerRadius;

            // The radius is limited to the rectangle's width and height, so a radius of 50 on a
            // 30x20 area becomes 20.
            if (radius > area.Width) { radius = area.Width; }
            if (radius > area.Height) { radius = area.Height; }

            GraphicsPath path = new GraphicsPath();

            // A radius of zero or less gives a plain rectangle with square corners.
            if (radius <= 0)
            {
                path.AddRectangle(area);
            }
            else
            {
                // normal rounded edge corners.
                path.AddArc(area.Left, area.Top, radius, radius, 180f, 90f);
                // The radius is used as the arc's bounding square, so each corner curve spans
                // radius pixels. The arcs go clockwise from the top-left corner and CloseFigure
                // joins them.
                path.AddArc(area.Right - radius, area.Top, radius, radius, 270f, 90f);
                path.AddArc(area.Right - radius, area.Bottom - radius, radius, radius, 0f, 90f);
                path.AddArc(area.Left, area.Bottom - radius, radius, radius, 90f, 90f);
                path.CloseFigure();
            }

            return path;
        }

        /// <summary>
        /// Paint the background of the control's parent. The painting is clipped to
        /// only what can be seen through the cirular edge of the control.
        /// </summary>
        /// <param name="graphics"></param>
        protected virtual void PaintParentBackground(Graphics graphics)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException();
            }

            // The container keeps the translation from changing the caller's Graphics state after
            // this method returns.
            GraphicsContainer container = graphics.BeginContainer();

            Rectangle bounds = this.Bounds;

            // The parent paints in its own coordinates, so shifting by -Left,-Top puts this
            // control's area at the origin; the corners then show the parent behind them.
            graphics.TranslateTransform(-Left, -Top);

            PaintEventArgs eventArgs = new PaintEventArgs(graphics, bounds);

            // The parent's background goes first and then its foreground, matching the order of a
            // normal paint.
            InvokePaintBackground(Parent, eventArgs);
            InvokePaint(Parent, eventArgs);

            graphics.ResetTransform();
            graphics.EndContainer(container);
        }

        /// <summary>
        /// Paint the controls' background surface.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="path"></param>
        protected virtual void PaintBackground(Graphics graphics,
            GraphicsPath path)
        {
            PaintBackgroundColor(graphics, path);
        }

        /// <summary>
        /// Paints the background color for the control.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="path"></param>
        protected virtual void PaintBackgroundColor(Graphics graphics,
            GraphicsPath path)
        {
            using (SolidBrush brush = new SolidBrush(GetCurrentBackColor()))
            {
                graphics.FillPath(brush, path);
            }
        }

        /// <summary>
        /// Paints the border for the control.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="path"></param>
        protected virtual void PaintBorder(Graphics graphics, GraphicsPath path)
        {
            // The border is drawn only for FixedSingle; any other style leaves the fill without an
            // outline.
            if (BorderStyle != BorderStyle.FixedSingle)
            {
                return;
            }

            // The caller's smoothing mode is saved and put back so antialiasing affects only the
            // border stroke.
            SmoothingMode smoothingMode = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using (Pen pen = new Pen(GetCurrentBorderColor()))
            {
                graphics.DrawPath(pen, path);
            }

            graphics.SmoothingMode = smoothingMode;
        }

        #endregion Virtual Painting Methods

        #region Control Overrides
        /// <summary>
        /// Fires the PaintBackground event.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // .NET sometimes does not fire the OnSizeChanged event when the
            // control is first created. Check the path to be sure we have
            // it's value initialized.
            if (m_path == null)
            {
                SetRegion();
            }

            // The parent is painted first, then the fill, then the border, so each layer draws
            // over the one before it.
            PaintParentBackground(e.Graphics);
            PaintBackground(e.Graphics, m_path);
            PaintBorder(e.Graphics, m_path);
        }

        /// <summary>
        /// Fires the OnPaint event.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            // .NET sometimes does not fire the OnSizeChanged event when the
            // control is first created. Check the path to be sure we have
            // it's value initialized.
            if (m_path == null)
            {
                SetRegion();
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Fires the SizeChanged event.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // A new size changes the rounded shape, so the region is rebuilt and repainted
            // straight away.
            SetRegion();
            Invalidate();
            Update();
        }
        #endregion  Control Overrides
    }

}
