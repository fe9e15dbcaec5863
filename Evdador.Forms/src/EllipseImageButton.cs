using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;

namespace Evdador.Forms
{
    /// <summary>
    /// A control that displays an image as an ellipse. Only the area under
    /// the ellipse repsonds to the mouse.
    /// </summary>
    [ToolboxItem(true), ToolboxBitmap(typeof(EllipseImageButton), "EllipseImageButton.bmp")]
    public class EllipseImageButton : ImageButton
    {
        #region Protected Methods

        /// <summary>
        /// Client rectangle grown one pixel up and left, used to build the ellipse that forms the
        /// region and the drawing shape.
        /// </summary>
        [Browsable(false)]
        protected Rectangle ClientRectangleForDrawing
        {
            get
            {
                Rectangle rectangle = ClientRectangle;

                rectangle.X -= 1;
                rectangle.Y -= 1;
                rectangle.Width += 1;
                rectangle.Height += 1;

                return rectangle;
            }
        }

        /// <summary>
        /// Calculates the region that the control responds to.
        /// </summary>
        /// <returns>The elliptical region of the control.</returns>
        protected Region CalculateControlRegion()
        {
            Rectangle r = ClientRectangleForDrawing;

            using (GraphicsPath pathEllipse = GetGraphicsPathFromRectangle(r))
            {
                Region controlRegion = new Region(pathEllipse);

                return controlRegion;
            }
        }

        /// <summary>
        /// Gets the <see cref="GraphicsPath"/> from the specified rectangle.
        /// </summary>
        /// <param name="area">The <see cref="Rectangle"/> from which to get the <see cref="GraphicsPath"/>.</param>
        /// <returns>The <see cref="GraphicsPath"/> derived from the specified<see cref="Rectangle"/></returns>
        protected GraphicsPath GetGraphicsPathFromRectangle(Rectangle area)
        {
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(area);

            return path;
        }

        /// <summary>
        /// Causes the control region to be calculated when the size of the control changes.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // The window region is rebuilt at every size change so that hit-testing and clipping
            // follow the ellipse.
            Region oldRegion = Region;
            Region = CalculateControlRegion();
            if (oldRegion != null) oldRegion.Dispose();
            Invalidate();
        }

        /// <summary>
        /// Paints the parent's background and content into this control's graphics, shifted by the
        /// control's position, so the corners outside the ellipse show what lies behind.
        /// </summary>
        protected virtual void PaintParentBackground(Graphics graphics)
        {
            if (graphics == null)
                throw new ArgumentNullException();

            // The container and reset confine the translation to this call, so later painting uses
            // the control's own coordinates.
            GraphicsContainer container = graphics.BeginContainer();
            Rectangle bounds = Bounds;
            graphics.TranslateTransform(-Left, -Top);

            PaintEventArgs eventArgs = new PaintEventArgs(graphics, bounds);

            InvokePaintBackground(this.Parent, eventArgs);
            InvokePaint(this.Parent, eventArgs);

            graphics.ResetTransform();
            graphics.EndContainer(container);
        }

        protected virtual void PaintBorder(Graphics graphics, GraphicsPath path)
        {
            // Unlike the base class, any style except None draws the elliptical border.
            if (BorderStyle == BorderStyle.None)
                return;

            // Anti-aliasing smooths the curved edge; the caller's mode is restored afterwards.
            SmoothingMode oldSmoothing = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;

            using (Pen borderPen = new Pen(GetCurrentBorderColor()))
            {
                graphics.DrawPath(borderPen, path);
            }

            graphics.SmoothingMode = oldSmoothing;
        }

        /// <summary>
        /// Paints the background of the control.
        /// </summary>
        protected override void PaintBackground(System.Drawing.Graphics graphics)
        {
            // The parent is painted first, then the ellipse is filled on top, inset by one pixel
            // inside the region.
            PaintParentBackground(graphics);

            using (SolidBrush brush = new SolidBrush(GetCurrentBackColor()))
            {
                Rectangle drawRectangle = ClientRectangleForDrawing;
                drawRectangle.Inflate(-1, -1);

                using (GraphicsPath path = GetGraphicsPathFromRectangle(drawRectangle))
                {
                    graphics.FillPath(brush, path);
                }
            }
        }

        /// <summary>
        /// Paints the border of the control.
        /// </summary>
        protected override void PaintBorder(Graphics graphics)
        {
            if (BorderStyle == BorderStyle.None)
                return;

            Rectangle drawRectangle = ClientRectangleForDrawing;
            drawRectangle.Inflate(-1, -1);

            using (GraphicsPath path = GetGraphicsPathFromRectangle(drawRectangle))
            {
                PaintBorder(graphics, path);
            }
        }

        #endregion Protected Methods
    }
}
