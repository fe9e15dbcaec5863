/*
 * Draws a text button as a rounded rectangle and clips the control's window to the same shape. One
 * path builder turns a rectangle into a rounded outline. It feeds the window Region, which is
 * recomputed whenever the size or corner radius changes, and the background and border painting
 * that override the base hooks. Before filling its own shape, the button paints its parent's
 * background and foreground into its surface, so the area outside the rounded fill shows whatever
 * lies behind the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

namespace Evdador.Forms
{
    [Designer( typeof( RoundTextButtonDesigner ) )]
    [ToolboxItem( true )]
    [ToolboxBitmap( typeof( RoundTextButton ), "RoundTextButton.bmp" )]
    public class RoundTextButton : TextButton
    {
        /// <summary>
        /// Used as the width and height of each corner arc's bounding box, so the visible curve
        /// radius is half this value. The default of 8 gives four-pixel rounded corners.
        /// </summary>
        private int m_cornerRadius = 8;

        [Category( "Appearance" )]
        [DefaultValue( 8 )]
        [Browsable( true )]
        [Description( "The amount of curve on each corner." )]
        public int CornerRadius
        {
            get { return m_cornerRadius; }
            // Zero or negative values produce plain rectangular corners in the path builder. The
            // region is rebuilt here because it does not follow the radius on its own.
            set
            {
                if( m_cornerRadius == value )
                    return;

                m_cornerRadius = value;
                Invalidate();
                Region oldRegion = this.Region;
                this.Region = CalculateControlRegion();
                if( oldRegion != null ) oldRegion.Dispose();
                Invalidate();
            }
        }

        [Browsable( false )]
        protected Rectangle ClientRectangleForDrawing
        {
            get
            {
                // Example: a 100 by 30 client area becomes X -1, Y -1, width 101, height 31. Right
                // and Bottom stay at 100 and 30, while the left and top edges move one pixel
                // outward.
                Rectangle ret = this.ClientRectangle;
                ret.X -= 1;
                ret.Y -= 1;
                ret.Width += 1;
                ret.Height += 1;
                return ret;
            }
        }

        protected void PaintParentBackground( Graphics graphics )
        {
            if( graphics == null )
                throw new ArgumentNullException();
            // A button taken off its panel can still be asked to paint; it has no parent to show.
            if( this.Parent == null )
                return;

            // This method, in conjunction with the OnPaintBackground method, will paint the
            // parent control onto the graphics surface. This will give the appearance, in the
            // case of the background, that the button has a transparent background. 

            // Save the graphics container to a state. We'll restore it later.
            GraphicsContainer container = graphics.BeginContainer();

            // Translate the graphics object to the correct location to paint the parent control.
            Rectangle rect = this.Bounds;
            // Shifts drawing by the control's location so that the parent, which paints in its own
            // coordinates, lands aligned under this control. The clip rectangle passed next is
            // Bounds, which is also in parent coordinates.
            graphics.TranslateTransform( -Left, -Top );

            // Construct a PaintEventArgs class and use it to instruct the parent to paint itself.
            PaintEventArgs e = new PaintEventArgs( graphics, rect );
            // Background first, then the parent's paint, so the parent's drawn content sits over
            // its background as it does on the parent itself.
            InvokePaintBackground( this.Parent, e );
            InvokePaint( this.Parent, e );

            // Reset the graphics back to its original state.
            graphics.ResetTransform();
            // EndContainer restores the transform and other state saved by BeginContainer before
            // the button draws its own shape.
            graphics.EndContainer( container );
        }

        protected void PaintBackground( Graphics graphics, GraphicsPath path )
        {
            // Color first, then image, so a background image is drawn over the color fill.
            this.PaintBackgroundColor( graphics, path );
            this.PaintBackgroundImage( graphics, path );
        }
        protected virtual void PaintBackgroundColor( Graphics graphics, GraphicsPath path )
        {
            using( SolidBrush brush = new SolidBrush( this.BackColor ) )
            {
                graphics.FillPath( brush, path );
            }
        }
        protected void PaintBackgroundImage( Graphics graphics, GraphicsPath path )
        {
            if( this.BackgroundImage != null )
            {
                // TextureBrush tiles the image from the surface origin, so the image repeats
                // across the path rather than stretching.
                using( TextureBrush b = new TextureBrush( this.BackgroundImage ) )
                {
                    graphics.FillPath( b, path );
                }
            }
        }

        protected virtual void PaintBorder( Graphics graphics, GraphicsPath path )
        {
            if( this.BorderStyle == BorderStyle.None )
                return;

            // The smoothing mode is saved and restored so that antialiasing stays limited to the
            // border.
            SmoothingMode mode = graphics.SmoothingMode;
            
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using( Pen pen = new Pen( this.GetCurrentBorderColor() ) )
            {
                graphics.DrawPath( pen, path );
            }
            graphics.SmoothingMode = mode;
        }

        protected Region CalculateControlRegion()
        {
            Rectangle r = this.ClientRectangleForDrawing;
            using( GraphicsPath path = GetGraphicsPathFromRectangle( r ) )
            {
                return new Region( path );
            }
        }

        protected GraphicsPath GetGraphicsPathFromRectangle( Rectangle area )
        {
            int cornerRadius = this.CornerRadius;
            // Clamps the radius to the area, keeping every arc inside the rectangle. For example,
            // a 6 by 20 area with radius 8 uses 6.
            if( cornerRadius > area.Width )
                cornerRadius = area.Width;
            if( cornerRadius > area.Height )
                cornerRadius = area.Height;

            GraphicsPath graphicsPath = new GraphicsPath();
            if( cornerRadius <= 0 )
            {
                graphicsPath.AddRectangle( area );
            }
            else
            {
                // upper-left corner:
                graphicsPath.AddArc( area.Left, area.Top, cornerRadius, cornerRadius,
                    180, 90 );
                // upper-right corner:
                graphicsPath.AddArc( area.Right - cornerRadius, area.Top, cornerRadius, cornerRadius,
                    270, 90 );
                // lower-right corner:
                graphicsPath.AddArc( area.Right - cornerRadius, area.Bottom - cornerRadius,
                    cornerRadius, cornerRadius, 0, 90 );
                // lower-left corner:
                graphicsPath.AddArc( area.Left, area.Bottom - cornerRadius, cornerRadius,
                    cornerRadius, 90, 90 );

                // Closing the figure joins the lower-left arc back to the upper-left one. AddArc
                // already connects consecutive arcs with straight edges.
                graphicsPath.CloseFigure();
            }

            return graphicsPath;
        }

        protected override void PaintBackground( Graphics graphics )
        {
            this.PaintParentBackground( graphics );

            Rectangle r = this.ClientRectangleForDrawing;
            // Continuing the 100 by 30 example, the painted shape spans 0 to 99 by 0 to 29. This
            // keeps it one pixel inside the region's right and bottom edges.
            r.Inflate( -1, -1 );
            using( GraphicsPath path = GetGraphicsPathFromRectangle( r ) )
            {
                this.PaintBackground( graphics, path );                
            }
        }

        protected override void PaintBorder( Graphics graphics )
        {
            Rectangle r = this.ClientRectangleForDrawing;
            r.Inflate( -1, -1 );
            using( GraphicsPath path = GetGraphicsPathFromRectangle( r ) )
            {
                this.PaintBorder( graphics, path );
            }
        }

        protected override void OnSizeChanged( EventArgs e )
        {
            base.OnSizeChanged( e );
            // The region depends on the client size, so it has to be rebuilt on every resize.
            Region oldRegion = Region;
            Region = CalculateControlRegion();
            if( oldRegion != null ) oldRegion.Dispose();
            Invalidate();
        }
    }
}
