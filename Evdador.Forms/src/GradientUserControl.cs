/*
 * Fills the control's client area with a linear gradient from BackColor to BackColor2, running in
 * the direction given by LinearGradientMode. When GradientInterpolation is set, the gradient runs
 * through the colors of that blend instead. The two color and direction properties request a
 * repaint when assigned. PaintBackgroundColor rebuilds the brush on every paint from the current
 * size and property values, so nothing painted is cached between calls.
 */
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Forms
{
    /// <summary>
    /// Provides a user control with a gradient colored background.
    /// </summary>
    [ToolboxItem(true), ToolboxBitmap(typeof(GradientUserControl), "GradientUserControl.bmp")]
    public class GradientUserControl : UserControl
    {
        /// <summary>
        /// Defaults to the system control color, matching the DefaultValue attribute so the
        /// designer does not serialize an unchanged value.
        /// </summary>
        Color m_backColor2 = Color.FromKnownColor(KnownColor.Control);
        LinearGradientMode m_linearGradientMode = LinearGradientMode.ForwardDiagonal;
        /// <summary>
        /// Null by default, which leaves the brush as a plain two-color gradient between BackColor
        /// and BackColor2.
        /// </summary>
        ColorBlend m_gradientInterpolation;

        #region Public Properties

        /// <summary>
        /// Gets or sets the second background color of the control.
        /// </summary>
        [Category("Appearance"), Browsable(true), DefaultValue(typeof(Color), "Control")]
        [Description("The second background color of the component.")]
        public Color BackColor2
        {
            get
            {
                return m_backColor2;
            }
            set
            {
                // A changed value is stored and the control repaints so the new end color shows.
                if (m_backColor2 != value)
                {
                    m_backColor2 = value;
                    Invalidate();
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the linear gradient mode.
        /// </summary>
        [Category("Appearance"), Browsable(true), DefaultValue(typeof(LinearGradientMode), "ForwardDiagonal")]
        [Description("The direction of the gradient to apply.")]
        public LinearGradientMode LinearGradientMode
        {
            get
            {
                return m_linearGradientMode;
            }
            set
            {
                if (m_linearGradientMode != value)
                {
                    m_linearGradientMode = value;
                    Invalidate();
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the gradient interpolation colors.
        /// </summary>
        [Browsable(false)]
        public ColorBlend GradientInterpolation
        {
            get
            {
                return m_gradientInterpolation;
            }
            set
            {
                // The blend is only stored here; PaintBackgroundColor reads it on the next paint.
                m_gradientInterpolation = value;
            }
        }

        #endregion Public Properties

        #region Protected Functions

        /// <summary>
        /// Paints the background color of the control.
        /// </summary>
        protected override void PaintBackgroundColor(System.Drawing.Graphics graphics)
        {
            // A control with zero or negative width or height paints nothing, because no gradient
            // brush can be built over an empty rectangle.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
                return;
            // The brush spans the whole client rectangle, so the gradient stretches from one edge
            // to the other whatever the control's size.
            using (LinearGradientBrush brush = new LinearGradientBrush(this.ClientRectangle, BackColor, BackColor2, LinearGradientMode))
            {
                // A set blend replaces the two-color blend given to the constructor, so its colors
                // and positions decide the fill.
                if (null != GradientInterpolation)
                {
                    brush.InterpolationColors = GradientInterpolation;
                }

                graphics.FillRectangle(brush, this.ClientRectangle);
            }
        }

        #endregion Protected Functions
    }
}
