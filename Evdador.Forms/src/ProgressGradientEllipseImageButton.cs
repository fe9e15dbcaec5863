/*
 * Draws a progress pie over the round gradient button and keeps accessibility clients informed of
 * the value. Minimum, Maximum and Value each invalidate the control when changed. PaintBackground
 * turns them into a clockwise sweep from twelve o'clock, filled with a gradient of the two
 * progress colors and optionally blended through ProgressGradientInterpolation. A Value change
 * also raises an accessibility ValueChange notification, and CreateAccessibilityInstance supplies
 * an object that reports the value as text in the role of a progress bar.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace Evdador.Forms {

    /// <summary>
    /// A gradient circular button with a progress indicator
    /// </summary>
    public class ProgressGradientEllipseImageButton : GradientEllipseImageButton
    {
        private int m_minimum = 0;
        private int m_maximum = 100;
        private int m_value = 0;
        private Color m_progressBackColor = SystemColors.ControlDark;
        private Color m_progressBackColor2 = SystemColors.ControlDarkDark;
        private ColorBlend m_progressGradientInterpolation;


        /// <summary>
        /// Gets or sets the minimum value of the incremental progress bar.
        /// </summary>
        [Browsable(true)]
        [Description("The minimum value for the progress display of the button.")]
        [Category("Behavior")]
        [DefaultValue(0)]
        public int Minimum
        {
            get
            {
                return m_minimum;
            }
            set
            {
                // Equal values return early so no repaint is triggered; negative values throw.
                if (m_minimum == value)
                {
                    return;
                }
                if ( value < 0 )
                {
                    throw new ArgumentOutOfRangeException("value", "The value specified must be greater than or equal to 0!");
                }
                m_minimum = value;
                Invalidate();
            }
        }


        /// <summary>
        /// Gets or sets the maximum value of the incremental progress bar.
        /// </summary>
        [Browsable(true)]
        [Description("The maximum value for the progress display of the button.")]
        [Category("Behavior")]
        [DefaultValue(100)]
        public int Maximum
        {
            get
            {
                return m_maximum;
            }
            set
            {
                if (m_maximum == value)
                {
                    return;
                }
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "The value specified must be greater than or equal to 0!");
                }
                m_maximum = value;
                // Lowering Maximum below Minimum pulls Minimum down through its setter, so this
                // setter leaves Minimum no greater than Maximum.
                if ( m_maximum < m_minimum )
                {
                    Minimum = m_maximum;
                }
                Invalidate();
            }
        }


        /// <summary>
        /// Gets or sets the position of the incremental progress bar.
        /// </summary>
        [Browsable(true)]
        [Description("The value for the progress display of the button.")]
        [Category("Behavior")]
        [DefaultValue(0)]
        public int Value
        {
            get
            {
                return m_value;
            }
            set
            {
                if (m_value == value)
                {
                    return;
                }
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value", "The value specified must be greater than or equal to 0!");
                }

                // Value is not clamped to the range; PaintBackground draws no pie for values at or
                // below Minimum.
                m_value = value;
                Invalidate();

                // Invoke needs a window handle, so before one exists only the repaint is
                // requested. With a handle, the notification runs on the thread that owns it and
                // Invoke waits for it to finish.
                if (IsHandleCreated)
                {
                    NotifyAccessibiltyDelegate notifyAccessibilityDelegate = new NotifyAccessibiltyDelegate(NotifyValueChange);
                    Invoke(notifyAccessibilityDelegate);
                }
            }
        }

        private delegate void NotifyAccessibiltyDelegate();

        /// <summary>
        /// Notifies accessibility clients that the value has changed.
        /// </summary>
        protected virtual void NotifyValueChange()
        {
            AccessibilityNotifyClients(AccessibleEvents.ValueChange, -1);
        }

        /// <summary>
        /// Returns the accessibility object of this control.
        /// </summary>
        protected override AccessibleObject GetAccessibilityObjectById(int objectId)
        {
            // Every object id resolves to the control's own accessible object.
            return this.AccessibilityObject;            
        }

        /// <summary>
        /// Gets or sets the background color for the progress display of the button.
        /// </summary>
        [Category("Appearance")]
        [Browsable(true)]
        [Description("The background color for the progress display of the button.")]
        [DefaultValue(typeof(Color), "ControlDark")]
        public Color ProgressBackColor
        {
            get
            {
                return m_progressBackColor;
            }
            set
            {
                if (m_progressBackColor == value)
                {
                    return;
                }
                m_progressBackColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the second background color for the progress display of the button.
        /// </summary>
        [Browsable(true)]
        [Description("The second background color for the progress display of the button.")]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "ControlDarkDark")]
        public Color ProgressBackColor2
        {
            get
            {
                return m_progressBackColor2;
            }
            set
            {
                if (m_progressBackColor2 == value)
                {
                    return;
                }
                m_progressBackColor2 = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the color blend interpolation for the progress display of the button.
        /// </summary>
        [Browsable(false)]
        public ColorBlend ProgressGradientInterpolation
        {
            // Setting the blend does not repaint; it takes effect from the next paint.
            get
            {
                return m_progressGradientInterpolation;
            }
            set
            {
                m_progressGradientInterpolation = value;
            }
        }

        /// <summary>
        /// Creates the instance of the Accessible object for this control.
        /// </summary>
        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new ProgressGradientEllipseImageButtonAccessible(this);
        }


		/// <summary>
		/// Implements painting of the background.
		/// </summary>
		/// <param name="graphics">The <see cref="System.Drawing.Graphics"/> surface to render on.</param>
        protected override void PaintBackground(System.Drawing.Graphics graphics)
        {
            base.PaintBackground(graphics);
            // At or below Minimum only the base background is drawn.
            if ( this.Value <= this.Minimum)
            {
                return;
            }
            if (this.ClientRectangle.Width <= 0 || this.ClientRectangle.Height <= 0)
                return;
            float range = this.Maximum - this.Minimum;
            // Example: Minimum 0, Maximum 200 and Value 50 give 25 percent and an angle of 90, a
            // quarter pie from twelve to three o'clock. An empty range with Value above Minimum
            // counts as complete.
            float percentComplete = range > 0 ? ( (this.Value - this.Minimum) * 100f ) / range : 100f;
            // Lets go round 100 times for progress display
            float angle = 3.6f * percentComplete;

            // Clip and smoothing mode are saved here and restored at the end, so the base class
            // and later painting are unaffected.
            Region region = graphics.Clip;
            SmoothingMode smoothing = graphics.SmoothingMode;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            // start the pie at the top of the circle.
            using (GraphicsPath path = new GraphicsPath())
            {
                // draw back a single segment
                path.AddPie(this.ClientRectangle, -90, angle);
                // Clipping to the pie lets FillRectangle paint the gradient across the whole
                // client area while only the swept part shows.
                using (Region pieRegion = new Region(path))
                {
                    graphics.Clip = pieRegion;
                }

                // translate top and bottom colors for linear gradient along slope of progress.
                using (LinearGradientBrush hatch = new LinearGradientBrush(this.ClientRectangle, this.ProgressBackColor, this.ProgressBackColor2, this.LinearGradientMode))
                {
                    // plug in our interpolation color blend if we have one.
                    if (this.ProgressGradientInterpolation != null)
                    {
                        hatch.InterpolationColors = this.ProgressGradientInterpolation;
                    }
                    graphics.FillRectangle(hatch, this.ClientRectangle);
                    // The outline is skipped when Value equals Maximum, leaving a full circle with
                    // no radius line.
                    if (this.BorderStyle != BorderStyle.None && this.Value != this.Maximum)
                    {
                        using (Pen pen = new Pen(GetCurrentBorderColor()))
                        {
                            graphics.DrawPath(pen, path);
                        }
                    }
                }
            }
            graphics.SmoothingMode = smoothing;
            graphics.Clip = region;
            region.Dispose();
        }
    }
}
