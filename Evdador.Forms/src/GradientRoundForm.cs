/*
 * Draws the form background as a two-color linear gradient, with an optional multi-color blend,
 * inside the painting path supplied by the RoundForm base painting. The three fields hold the
 * second color, the direction and the blend. PaintBackgroundColor reads them on each repaint.
 * Setting the color or the direction invalidates the form so the new gradient gets painted.
 */
#region Using Directives
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
#endregion
namespace Evdador.Forms
{
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(GradientRoundForm), "GradientRoundForm.bmp")]
    public class GradientRoundForm : RoundForm
	{
        #region Fields
        /// <summary>
        /// Gradient direction passed straight to the LinearGradientBrush constructor;
        /// ForwardDiagonal runs from the top-left to the bottom-right.
        /// </summary>
        private LinearGradientMode m_linearGradientMode = LinearGradientMode.ForwardDiagonal;
        /// <summary>
        /// End color of the gradient; BackColor is the start color.
        /// </summary>
        private Color m_backColor2 = Color.FromKnownColor(KnownColor.Control);
        /// <summary>
        /// Optional multi-color blend; while null, the brush blends only between BackColor and
        /// BackColor2.
        /// </summary>
        private ColorBlend m_gradientInterpolation;
        #endregion
        //------------------------------------------------------------------
        #region Public Properties

        /// <summary>
        /// Gets or sets the second background color of the component.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(typeof(Color), "Control"),
        Description("The second background color of the component.")]
        public Color BackColor2
        {
            get { return m_backColor2; }

            set
            {
                if (m_backColor2 != value)
                {
                    m_backColor2 = value;
                    this.Invalidate();
                }
                // Runs even when the value is unchanged, so every assignment repaints the form.
                this.Invalidate();   // do not remove!
            }
        }

        /// <summary>
        /// Gets or sets the direction of the linearGradient.
        /// </summary>
        [Browsable(true), Category("Appearance"),
        DefaultValue(typeof(LinearGradientMode), "ForwardDiagonal"),
        Description("The direction of the gradient to apply.")]
        public LinearGradientMode LinearGradientMode
        {
            get { return m_linearGradientMode; }

            set
            {
                if (m_linearGradientMode != value)
                {
                    m_linearGradientMode = value;
                    this.Invalidate();
                }
                // Runs even when the value is unchanged, so every assignment repaints the form.
                this.Invalidate();   // do not remove!
            }
        }

        /// <summary>
        /// Gets or sets the gradient interpolation colors.
        /// </summary>
        [Browsable(false)]
        public ColorBlend GradientInterpolation
        {
            get { return m_gradientInterpolation; }
            // No Invalidate here, so a new blend shows only at the next repaint.
            set { m_gradientInterpolation = value; }
        }

		#endregion

		//------------------------------------------------------------------
		#region Constructors

        public GradientRoundForm()
		{
		}

		#endregion

		//------------------------------------------------------------------
		#region Virtual Painting Methods

        /// <summary>
        /// Paint the background color for the control.
        /// </summary>
        /// <param name="graphics"></param>
        /// <param name="path"></param>
        protected override void PaintBackgroundColor(Graphics graphics,
            GraphicsPath path)
        {
            // Identical colors need no gradient, so the base painting is used instead.
            if (this.BackColor == BackColor2)
            {
                base.PaintBackgroundColor(graphics, path);
                return;
            }

            // LinearGradientBrush throws on a rectangle with zero width or height, as a minimized
            // or collapsed form can have.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
                return;
            // The gradient spans the whole ClientRectangle rather than the path bounds; the path
            // fills only the part of that gradient it covers.
            using (LinearGradientBrush brush =
                new LinearGradientBrush(ClientRectangle, BackColor, BackColor2, LinearGradientMode))
            {
                // InterpolationColors replaces the two-color blend. Its colors and positions
                // arrays must match in length and run from 0 to 1, or the setter throws.
                if (GradientInterpolation != null)
                {
                    brush.InterpolationColors = GradientInterpolation;
                }

                graphics.FillPath(brush, path);
            }
        }

        #endregion
    }
}
