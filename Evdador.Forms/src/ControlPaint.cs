/*
 * Fills a rectangle with rounded corners, in one colour or in a diagonal two-colour gradient, and
 * can outline it with a one-pixel pen. Two core methods do all the work. Each builds the outline
 * path, switches the Graphics to anti-aliasing for the fill and the border, and then puts back the
 * caller's smoothing mode. Every other overload only turns a location and size, or four integers,
 * into a Rectangle. The overloads without a border colour pass Color.Empty, which the core methods
 * read as no border.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Evdador.Forms
{
    /// <summary>
    /// Holds only static drawing helpers; the public constructor has no state to set up.
    /// </summary>
    public class ControlPaint
    {
        public ControlPaint()
        {
        }
        /// <summary>
        /// Clamps cornerRadius to the box, then traces the four corner arcs clockwise from the
        /// top-left. Each arc sits in a cornerRadius-by-cornerRadius square, so the rounding is
        /// cornerRadius/2 deep. Example: bounds of 100x40 with cornerRadius 60 passes the width
        /// check and is cut to 40 by the height check, so the 40x40 arcs at each end meet and give
        /// a pill shape.
        /// </summary>
        public static void DrawRoundUserControl(Graphics graphics, Color backColor, Color borderColor, Rectangle bounds, int cornerRadius)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (cornerRadius > bounds.Width)
            {
                cornerRadius = bounds.Width;
            }

            if (cornerRadius > bounds.Height)
            {
                cornerRadius = bounds.Height;
            }

            using (GraphicsPath path = new GraphicsPath())
            {
                // A zero or negative radius, including one clamped to zero by an empty box, gives
                // square corners.
                if (cornerRadius <= 0)
                {
                    path.AddRectangle(bounds);
                }
                else
                {
                    path.AddArc(bounds.Left, bounds.Top, cornerRadius, cornerRadius, 180.0f, 90.0f);
                    path.AddArc(bounds.Right - cornerRadius, bounds.Top, cornerRadius, cornerRadius, 270.0f, 90.0f);
                    path.AddArc(bounds.Right - cornerRadius, bounds.Bottom - cornerRadius, cornerRadius, cornerRadius, 0.0f, 90.0f);
                    path.AddArc(bounds.Left, bounds.Bottom - cornerRadius, cornerRadius, cornerRadius, 90.0f, 90.0f);
                    // CloseFigure joins the last arc back to the first, so the left edge is part
                    // of the path and the outline is closed.
                    path.CloseFigure();
                }

                // The smoothing mode is saved and later restored, so the caller's Graphics is left
                // as it was while the fill and the border both draw anti-aliased.
                SmoothingMode oldMode = graphics.SmoothingMode;
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                using (SolidBrush brush = new SolidBrush(backColor))
                {
                    graphics.FillPath(brush, path);
                }

                // Color.Empty means no border; otherwise a one-pixel pen traces the same path over
                // the edge of the fill.
                if (borderColor != Color.Empty)
                {
                    using (Pen pen = new Pen(borderColor))
                    {
                        graphics.DrawPath(pen, path);
                    }
                }

                graphics.SmoothingMode = oldMode;
            }
        }
        /// <summary>
        /// The overloads from here on build a Rectangle or default the border to Color.Empty, then
        /// reach a core method; none of them adds checks of its own.
        /// </summary>
        public static void DrawRoundUserControl(Graphics graphics, Color backColor, Rectangle bounds, int cornerRadius)
        {
            DrawRoundUserControl(graphics, backColor, Color.Empty, bounds, cornerRadius);
        }
        public static void DrawRoundUserControl(Graphics graphics, Color backColor, Color borderColor, Point location, Size size, int cornerRadius)
        {
            DrawRoundUserControl(graphics, backColor, borderColor, new Rectangle(location, size), cornerRadius);
        }
        public static void DrawRoundUserControl(Graphics graphics, Color backColor, Point location, Size size, int cornerRadius)
        {
            DrawRoundUserControl(graphics, backColor, Color.Empty, location, size, cornerRadius);
        }
        public static void DrawRoundUserControl(Graphics graphics, Color backColor, Color borderColor, int x, int y, int width, int height, int cornerRadius)
        {
            DrawRoundUserControl(graphics, backColor, borderColor, new Rectangle(x, y, width, height), cornerRadius);
        }
        public static void DrawRoundUserControl(Graphics graphics, Color backColor, int x, int y, int width, int height, int cornerRadius)
        {
            DrawRoundUserControl(graphics, backColor, new Rectangle(x, y, width, height), cornerRadius);
        }
        /// <summary>
        /// Works like the solid version, with the path shaped and clamped the same way, but fills
        /// with a gradient that runs from backColor1 at the top-left of bounds to backColor2 at the
        /// bottom-right.
        /// </summary>
        public static void DrawGradientRoundUserControl(Graphics graphics, Color backColor1, Color backColor2, Color borderColor, Rectangle bounds, int cornerRadius)
        {
            if (graphics == null)
            {
                throw new ArgumentNullException("graphics");
            }

            if (cornerRadius > bounds.Width)
            {
                cornerRadius = bounds.Width;
            }

            if (cornerRadius > bounds.Height)
            {
                cornerRadius = bounds.Height;
            }

            using (GraphicsPath path = new GraphicsPath())
            {
                if (cornerRadius <= 0)
                {
                    path.AddRectangle(bounds);
                }
                else
                {
                    path.AddArc(bounds.Left, bounds.Top, cornerRadius, cornerRadius, 180.0f, 90.0f);
                    path.AddArc(bounds.Right - cornerRadius, bounds.Top, cornerRadius, cornerRadius, 270.0f, 90.0f);
                    path.AddArc(bounds.Right - cornerRadius, bounds.Bottom - cornerRadius, cornerRadius, cornerRadius, 0.0f, 90.0f);
                    path.AddArc(bounds.Left, bounds.Bottom - cornerRadius, cornerRadius, cornerRadius, 90.0f, 90.0f);
                    path.CloseFigure();
                }

                SmoothingMode oldMode = graphics.SmoothingMode;
                graphics.SmoothingMode = SmoothingMode.AntiAlias;

                // The brush is laid out on bounds, not on the path, so the gradient spans the
                // whole box. A bounds with zero width or height makes this constructor throw an
                // ArgumentException.
                using (LinearGradientBrush brush = new LinearGradientBrush(bounds, backColor1, backColor2, LinearGradientMode.ForwardDiagonal))
                {
                    graphics.FillPath(brush, path);
                }

                if (borderColor != Color.Empty)
                {
                    using (Pen pen = new Pen(borderColor))
                    {
                        graphics.DrawPath(pen, path);
                    }
                }

                graphics.SmoothingMode = oldMode;
            }
        }
        /// <summary>
        /// Forwards with Color.Empty, so this gradient box has no border.
        /// </summary>
        public static void DrawGradientRoundUserControl(Graphics graphics, Color backColor1, Color backColor2, Rectangle bounds, int cornerRadius)
        {
            DrawGradientRoundUserControl(graphics, backColor1, backColor2, Color.Empty, bounds, cornerRadius);
        }
        public static void DrawGradientRoundUserControl(Graphics graphics, Color backColor1, Color backColor2, Color borderColor, Point location, Size size, int cornerRadius)
        {
            DrawGradientRoundUserControl(graphics, backColor1, backColor2, borderColor, new Rectangle(location, size), cornerRadius);
        }
        public static void DrawGradientRoundUserControl(Graphics graphics, Color backColor1, Color backColor2, Point location, Size size, int cornerRadius)
        {
            DrawGradientRoundUserControl(graphics, backColor1, backColor2, Color.Empty, location, size, cornerRadius);
        }
        public static void DrawGradientRoundUserControl(Graphics graphics, Color backColor1, Color backColor2, Color borderColor, int x, int y, int width, int height, int cornerRadius)
        {
            DrawGradientRoundUserControl(graphics, backColor1, backColor2, borderColor, new Rectangle(x, y, width, height), cornerRadius);
        }
        public static void DrawGradientRoundUserControl(Graphics graphics, Color backColor1, Color backColor2, int x, int y, int width, int height, int cornerRadius)
        {
            DrawGradientRoundUserControl(graphics, backColor1, backColor2, new Rectangle(x, y, width, height), cornerRadius);
        }
    }
}
