/*
 * Fills the rounded button with a two-color linear gradient instead of a solid color. The first
 * color comes from the base class for the current display state. The second comes from this
 * class's BackColor2 family, whose hover and pressed variants fall back to BackColor2 when they
 * hold Color.Empty. LinearGradientMode sets the direction, and an optional ColorBlend can replace
 * the plain two-color blend. Only the background fill is replaced, so the base class's parent
 * background, image and border painting stay in force.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.ComponentModel.Design;

namespace Evdador.Forms
{
    [ToolboxItem( true )]
    [ToolboxBitmap( typeof( GradientRoundTextButton ), "GradientRoundTextButton.bmp" )]
    public class GradientRoundTextButton : RoundTextButton
    {

        /// <summary>
        /// These defaults match the DefaultValue attributes below, so the designer does not
        /// serialize unchanged values.
        /// </summary>
        private LinearGradientMode m_linearGradientMode = LinearGradientMode.ForwardDiagonal;
        private Color m_backColor2 = Color.FromKnownColor( KnownColor.Control );
        private Color m_hoverBackColor2 = Color.FromKnownColor( KnownColor.Control );
        private Color m_pressedBackColor2 = Color.FromKnownColor( KnownColor.Control );
        /// <summary>
        /// Null by default, which gives a plain two-color gradient.
        /// </summary>
        private ColorBlend m_gradientInterpolation;

        [Description( "The second background color of the component." )]
        [Category( "Appearance" )]
        [DefaultValue( typeof( Color ), "Control" )]
        [Browsable( true )]
        public Color BackColor2
        {
            get { return this.m_backColor2; }
            set
            {
                if( this.m_backColor2 != value )
                {
                    this.m_backColor2 = value;
                    Invalidate();
                }
                Invalidate();
            }
        }
        [Description( "The second background color when the mouse is over the button." )]
        [Category( "Appearance" )]
        [DefaultValue( typeof( Color ), "Control" )]
        [Browsable( true )]
        public Color HoverBackColor2
        {
            get
            {
                // Empty means no value of its own, so the hover color reads BackColor2 at the time
                // of the call.
                if( this.m_hoverBackColor2 == Color.Empty )
                {
                    return this.BackColor2;
                }
                else
                {
                    return this.m_hoverBackColor2;
                }
            }
            set
            {
                if( this.m_hoverBackColor2 != value )
                {
                    this.m_hoverBackColor2 = value;
                    // Assigning Empty stores the current BackColor2 instead, so the hover color
                    // keeps that value even if BackColor2 changes later. The getter's fallback
                    // applies only when BackColor2 itself was Empty at that moment.
                    if( this.m_hoverBackColor2 == Color.Empty )
                    {
                        this.m_hoverBackColor2 = this.BackColor2;
                    }
                    Invalidate();
                }
                Invalidate();
            }
        }
        [Description( "The second background color when the button has been pressed." )]
        [Category( "Appearance" )]
        [DefaultValue( typeof( Color ), "Control" )]
        [Browsable( true )]
        public Color PressedBackColor2
        {
            get
            {
                if( this.m_pressedBackColor2 == Color.Empty )
                {
                    return this.BackColor2;
                }
                else
                {
                    return this.m_pressedBackColor2;
                }
            }
            set
            {
                if( this.m_pressedBackColor2 != value )
                {
                    this.m_pressedBackColor2 = value;
                    // Same rule as HoverBackColor2: Empty is replaced by a snapshot of BackColor2.
                    if( this.m_pressedBackColor2 == Color.Empty )
                    {
                        this.m_pressedBackColor2 = this.BackColor2;
                    }
                    Invalidate();
                }
                Invalidate();
            }
        }
        [Description( "The direction of the gradient to apply." )]
        [Category( "Appearance" )]
        [Browsable( true )]
        [DefaultValue( LinearGradientMode.ForwardDiagonal )]
        public LinearGradientMode LinearGradientMode
        {
            get
            {
                return this.m_linearGradientMode;
            }
            set
            {
                if( this.m_linearGradientMode != value )
                {
                    this.m_linearGradientMode = value;
                    Invalidate();
                }
                Invalidate();
            }
        }
        [Browsable( false )]
        public ColorBlend GradientInterpolation
        {
            get { return this.m_gradientInterpolation; }
            set
            {
                // No repaint is requested, so a new blend shows only on the next paint caused by
                // something else.
                this.m_gradientInterpolation = value;
            }
        }
        protected Color GetCurrentBackColor2()
        {
            Color returnColor = Color.Empty;
            // Any State other than Hover and Pressed, including Normal, uses BackColor2.
            switch( this.State )
            {
                case DisplayState.Hover:
                    {
                        returnColor = this.HoverBackColor2;
                        break;
                    }
                case DisplayState.Pressed:
                    {
                        returnColor = this.PressedBackColor2;
                        break;
                    }
                case DisplayState.Normal:
                default:
                    {
                        returnColor = this.BackColor2;
                        break;
                    }
            }

            return returnColor;
        }
        protected override void PaintBackgroundColor( System.Drawing.Graphics graphics, GraphicsPath path )
        {
            if( this.ClientRectangle.Width <= 0 || this.ClientRectangle.Height <= 0 )
                return;
            // The brush spans the full ClientRectangle while the path is inset, so the gradient's
            // end colors sit at the control's edges and the fill shows the inner part of the
            // blend. Example with ForwardDiagonal on a 100 by 30 button: the first color starts at
            // the top-left corner and the second ends at the bottom-right.
            using( LinearGradientBrush brush = new LinearGradientBrush( this.ClientRectangle, this.GetCurrentBackColor(), this.GetCurrentBackColor2(), this.LinearGradientMode ) )
            {
                if( this.GradientInterpolation != null )
                {
                    // The blend's colors and positions replace the two endpoint colors entirely.
                    brush.InterpolationColors = GradientInterpolation;
                }
                graphics.FillPath( brush, path );
            }
        }
    }
}
