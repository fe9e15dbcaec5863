/*
 * Draws a custom progress bar on a WinForms control. It either fills part of its inner area
 * according to where Value lies between Minimum and Maximum, or runs a block animation driven by a
 * timer. OnPaintBackground paints the parent behind the control and three notched border rings.
 * OnPaint then clips to the area inside the rings and passes a width computed from Value to
 * PaintProgress, which picks a painter by Style. For animated styles, a lazily created timer calls
 * Timer_Tick, whose Tick methods move shared block offsets and a shared direction flag and then
 * force a repaint.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Evdador.Drawing;

namespace Evdador.Forms
{
    /// <summary>
    /// Represents a control that displays the progress of an operation.
    /// </summary>
    [ToolboxItem(true)]
    [Designer(typeof(ProgressBar.ProgressBarDesigner))]
    public class ProgressBar : Control
    {
        #region Private Fields

        /// <summary>
        /// Blocks are 6 pixels wide with 2-pixel gaps, so every block position is a multiple of 8
        /// pixels from the left of the drawing area; block index n starts at Left + 8n.
        /// </summary>
        private const int BlockWidth = 6;
        private const int BlockSpace = 2;
        private const int BlockWidthAndSpace = BlockWidth + BlockSpace;
        /// <summary>
        /// Number of blocks drawn at once by the Marquee and Bounce styles, and the length of the
        /// KnightRider trail including its head.
        /// </summary>
        private const int MarqueeBlocks = 5;

        /// <summary>
        /// Holds the timer once the Timer property has created it, so disposing this container in
        /// Dispose also disposes the timer.
        /// </summary>
        private IContainer components;

        private OrientationType m_orientation;
        private int m_minimum;
        private int m_value;
        private ProgressBarStyle m_style;
        private System.Windows.Forms.Timer m_timer;
        /// <summary>
        /// Index of the first block of the animated group, shared by Marquee and both Bounce
        /// styles; it is not reset when Style changes, so a newly chosen style starts from the
        /// previous position, and BounceLarge drives it below zero.
        /// </summary>
        private int m_marqueeBlockIndexOffset;

        #endregion

        #region Event Fields

        /// <summary>
        /// Delegate fields behind the custom event accessors below; a null field means no
        /// subscriber, which the On methods check before invoking.
        /// </summary>
        private EventHandler orientationChanged;
        private EventHandler minimumChanged = null;
        private EventHandler maximumChanged = null;
        private EventHandler stepChanged = null;
        private EventHandler valueChanged = null;
        private EventHandler styleChanged = null;
        private EventHandler marqueeAnimationSpeedChanged = null;
        private EventHandler pausedChanged = null;

        #endregion

        #region Overrides

        /// <summary>
        /// Releases the unmanaged resources used by the component and optionally releases the managed resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();

            SuspendLayout();
            // 
            // ProgressBar
            // 
            BackColor = DefaultBackColor;
            DoubleBuffered = true;
            ForeColor = DefaultForeColor;
            Size = new Size(100, 23);
            ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Occurs when the orientation property of the control changes.
        /// </summary>
        public event EventHandler OrientationChanged
        {
            // Synchronized on an instance accessor locks the ProgressBar instance itself, so
            // concurrent subscribe and unsubscribe calls on these events cannot overwrite each
            // other's combined delegate.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { orientationChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { orientationChanged -= value; }
        }

        /// <summary>
        /// Occurs when the minimum of this progress bar changes.
        /// </summary>
        public event EventHandler MinimumChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { minimumChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { minimumChanged -= value; }
        }

        /// <summary>
        /// Occurs when the maximum of this progress bar changes.
        /// </summary>
        public event EventHandler MaximumChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { maximumChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { maximumChanged -= value; }
        }

        /// <summary>
        /// Occurs when the step of this progress bar changes.
        /// </summary>
        public event EventHandler StepChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { stepChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { stepChanged -= value; }
        }

        /// <summary>
        /// Occurs when the value of this progress bar changes.
        /// </summary>
        public event EventHandler ValueChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { valueChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { valueChanged -= value; }
        }

        /// <summary>
        /// Occurs when the style of this progress bar changes.
        /// </summary>
        public event EventHandler ProgressBarStyleChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { styleChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { styleChanged -= value; }
        }

        /// <summary>
        /// Occurs when the MarqueeAnimationSpeed property of the control changes.
        /// </summary>
        public event EventHandler MarqueeAnimationSpeedChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { marqueeAnimationSpeedChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { marqueeAnimationSpeedChanged -= value; }
        }

        public event EventHandler PausedChanged
        {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add { pausedChanged += value; }

            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove { pausedChanged -= value; }
        }


        #region Public Fields

        /// <summary>
        /// These static members hide Control's defaults; the assignments in InitializeComponent
        /// resolve to them, giving a white background and a green fill.
        /// </summary>
        public static Color DefaultBackColor
        {
            get { return Color.White; }
        }
        public static Color DefaultForeColor
        {
            get { return Color.FromArgb(40, 210, 43); }
        }

        #endregion

        /// <summary>
        /// Paints in three layers: the parent's background and foreground, then a BackColor fill
        /// inside the rings, then three one-pixel notched rings drawn from the outside in.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            PaintParentBackground(e);

            Color borderColor = BorderColor;
            Hsl bColor = Hsl.FromColor(borderColor);
            Hsl blColor = bColor;
            Hsl brColor = bColor;

            // The middle and inner rings keep the border color's hue and saturation but take fixed
            // luminance values of 75 and 94 on the Hsl scale.
            blColor.Luminance = 75;
            brColor.Luminance = 94;

            Rectangle rect = ClientRectangle;
            // Shrinking by one pixel keeps the right and bottom strokes on the last visible column
            // and row, because Right and Bottom of the client rectangle lie just outside the
            // control. For example, a 100 by 23 control draws its outer ring on x 0 to 99 and y 0
            // to 22.
            rect.Width -= 1;
            rect.Height -= 1;

            using (Pen pBorderOut = new Pen(bColor.ToColor()), pBorderMiddle = new Pen(blColor.ToColor()), pBorderIn = new Pen(brColor.ToColor()))
            {
                SmoothingMode currentSmoothingMode = e.Graphics.SmoothingMode;
                e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                GraphicsPath borderOut = CreateBorderGraphicsPath(rect),
                    borderMiddle, borderIn;

                // Each inflate step moves the next ring one pixel inward, so the three rings touch
                // without gaps.
                rect.Inflate(-1, -1);

                borderMiddle = CreateBorderGraphicsPath(rect);

                rect.Inflate(-1, -1);

                borderIn = CreateBorderGraphicsPath(rect);

                // Only the innermost path is filled, so the parent's painting stays visible in the
                // notched outer corners.
                using (SolidBrush bFill = new SolidBrush(BackColor))
                    e.Graphics.FillPath(bFill, borderIn);

                e.Graphics.DrawPath(pBorderOut, borderOut);
                e.Graphics.DrawPath(pBorderMiddle, borderMiddle);
                e.Graphics.DrawPath(pBorderIn, borderIn);

                // The paths are not in using blocks, so each one is released by hand here.
                borderOut.Dispose();
                borderMiddle.Dispose();
                borderIn.Dispose();

                // Restores the caller's smoothing mode so that the progress painting in OnPaint
                // does not inherit antialiasing.
                e.Graphics.SmoothingMode = currentSmoothingMode;
            }
        }

        /// <summary>
        /// Clips all progress drawing to the notched shape three pixels inside the client
        /// rectangle, so block painters can overshoot the edges and still stay inside the border.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Rectangle drawingArea = ProgressBlockDrawingArea;
            GraphicsPath border = CreateBorderGraphicsPath(drawingArea);
            using (Region clip = new Region(border))
                e.Graphics.Clip = clip;
            border.Dispose();

            Rectangle progressArea = drawingArea;
            // The width scales by the fraction of the range that Value covers. For example, a
            // drawing area 94 wide with Minimum 0, Maximum 100 and Value 50 gives 94 × 0.5 = 47
            // pixels. Animated styles ignore this width.
            progressArea.Width = (int)Math.Round(progressArea.Width * ((float)(Value - Minimum) / (Maximum - Minimum)));

            PaintProgress(e.Graphics, progressArea);

            // base.OnPaint runs after the progress is drawn, so any Paint handlers draw on top
            // with the progress clip still set.
            base.OnPaint(e);
        }

        /// <summary>
        /// A new size changes how many block slots fit, so a running timer is stopped and started
        /// again; a stopped timer stays stopped.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            RestartTimer();

            base.OnSizeChanged(e);
        }

        #region Public Properties

        [DefaultValue(OrientationType.Horizontal)]
        [Browsable(true)]
        [Category("Appearance")]
        [Description("Determines if the progress bar is horizontal or vertical.")]
        public OrientationType Orientation
        {
            get { return m_orientation; }
            set
            {
                // Assigning the current orientation again does nothing, so the width and height
                // swap in OnOrientationChanged happens only on a real change.
                if (m_orientation != value)
                {
                    m_orientation = value;
                    OnOrientationChanged(EventArgs.Empty);
                }
            }
        }

        [Browsable(false)]
        public static Color DefaultBorderColor
        {
            get { return Color.FromArgb(104, 104, 104); }
        }

        [DefaultValue(typeof(Color), "104, 104, 104")]
        [Browsable(true)]
        [Category("Appearance")]
        [Description("The border color of the progress bar.")]
        public Color BorderColor
        {
            get { return m_borderColor; }
            set
            {
                // Only repaints; no change event is raised for the border color.
                m_borderColor = value;
                Invalidate();
            }
        }

        [DefaultValue(0)]
        [Browsable(true)]
        [Category("Behaviour")]
        [Description("The minimum bound of the range this ProgressBar is working with.")]
        public int Minimum
        {
            get { return m_minimum; }
            set
            {
                // Setting this does not move Value and is not checked against Maximum.
                m_minimum = value;
                OnMinimumChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(100)]
        [Browsable(true)]
        [Category("Behaviour")]
        [Description("The maximum bound of the range this ProgressBar is working with.")]
        public int Maximum
        {
            get { return m_maximum; }
            set
            {
                // Only the sign is checked; Maximum may still be set below Minimum or Value.
                if (value < 0)
                    throw new ArgumentException("The value cannot be less than zero!", "value");

                m_maximum = value;
                OnMaximumChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(10)]
        [Browsable(true)]
        [Category("Behaviour")]
        [Description("The amount to increment the current value of the control by when the PerformStep() method is called.")]
        public int Step
        {
            get { return m_step; }
            set
            {
                // Step may be zero, in which case PerformStep leaves Value where it is.
                if (value < 0)
                    throw new ArgumentException("The value cannot be less than zero!", "value");

                m_step = value;
                OnStepChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(0)]
        [Browsable(true)]
        [Category("Behaviour")]
        [Description("The amount to increment the current value of the control by when the PerformStep() method is called.")]
        public int Value
        {
            get { return m_value; }
            set
            {
                // Values outside Minimum to Maximum throw rather than being clamped; Increment is
                // the clamping path.
                if (value < Minimum)
                    throw new ArgumentException("The value cannot be less than the minimum!", "value");

                if (value > Maximum)
                    throw new ArgumentException("The value cannot be greater than the maximum!", "value");

                m_value = value;
                OnValueChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(ProgressBarStyle.Smooth)]
        [Browsable(true)]
        [Category("Behaviour")]
        [Description("This property allows the user to set the style of the ProgressBar.")]
        public ProgressBarStyle Style
        {
            get { return m_style; }
            set
            {
                // Raises the change event even when the style is unchanged, which also restarts
                // the timer for animated styles.
                m_style = value;
                OnProgressBarStyleChanged(EventArgs.Empty);
            }
        }

        [DefaultValue(100)]
        [Browsable(true)]
        [Category("Behaviour")]
        [Description("The speed of the marquee animation in milliseconds.")]
        public int MarqueeAnimationSpeed
        {
            get { return m_marqueeAnimationSpeed; }
            set
            {
                // This value becomes Timer.Interval in StartTimer, and the WinForms timer rejects
                // intervals below 1, so an animated style needs a positive speed.
                m_marqueeAnimationSpeed = value;
                OnMarqueeAnimationSpeedChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// The timer is created on first access and registered with components; the Tick handler is
        /// attached only once because creation happens only while m_timer is null.
        /// </summary>
        protected System.Windows.Forms.Timer Timer
        {
            get
            {
                if (m_timer == null)
                {
                    m_timer = new System.Windows.Forms.Timer(components);
                    m_timer.Tick += new EventHandler(Timer_Tick);
                }
                return m_timer;
            }
        }

        protected bool StyleIsAnimated
        {
            // KnightRider also covers Scrunch, which shares its value.
            get { return (Style == ProgressBarStyle.Marquee || Style == ProgressBarStyle.BounceSmall || Style == ProgressBarStyle.BounceLarge || Style == ProgressBarStyle.KnightRider); }
        }

        protected virtual Rectangle ProgressBlockDrawingArea
        {
            get
            {
                Rectangle area = ClientRectangle;
                // The area is three pixels in from every side, matching the three one-pixel rings
                // painted in OnPaintBackground. For example, a 100 by 23 control yields a drawing
                // area at (3, 3) sized 94 by 17.
                area.Inflate(-3, -3);
                return area;
            }
        }

        [Browsable(false)]
        public bool Paused
        {
            // Reads the timer state, so a non-animated style, whose timer is stopped, reports
            // Paused as true; reading it also creates the timer if needed.
            get { return !Timer.Enabled; }
            set
            {
                // The setter is ignored when the requested state already holds or the style has no
                // animation, so no event fires in those cases.
                if (Timer.Enabled == !value || !StyleIsAnimated)
                    return;

                Timer.Enabled = !value;
                OnPausedChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Protected On Methods

        /// <summary>
        /// Setting Width and then Height each go through OnSizeChanged, restarting a running timer,
        /// before subscribers are told of the new orientation.
        /// </summary>
        protected virtual void OnOrientationChanged(EventArgs e)
        {
            // Width and Height are swapped on every change, so the bar keeps its proportions when
            // turned.
            int newWidth = Height;
            int newHeight = Width;

            Width = newWidth;
            Height = newHeight;

            if (orientationChanged != null)
                orientationChanged(this, e);

            Invalidate();
        }

        protected virtual void OnMinimumChanged(EventArgs e)
        {
            Invalidate();

            if (minimumChanged != null)
                minimumChanged(this, e);
        }

        protected virtual void OnMaximumChanged(EventArgs e)
        {
            Invalidate();

            if (maximumChanged != null)
                maximumChanged(this, e);
        }

        /// <summary>
        /// No repaint here, because Step does not affect what is drawn.
        /// </summary>
        protected virtual void OnStepChanged(EventArgs e)
        {
            if (stepChanged != null)
                stepChanged(this, e);
        }

        protected virtual void OnValueChanged(EventArgs e)
        {
            Invalidate();

            if (valueChanged != null)
                valueChanged(this, e);
        }

        protected virtual void OnProgressBarStyleChanged(EventArgs e)
        {
            // Switching to an animated style starts the timer with the current speed; switching to
            // Smooth or Blocks stops it, and accessing Timer here creates the timer if it does not
            // yet exist.
            if (StyleIsAnimated)
                StartTimer();
            else
                Timer.Stop();

            Invalidate();

            if (styleChanged != null)
                styleChanged(this, e);
        }

        protected virtual void OnMarqueeAnimationSpeedChanged(EventArgs e)
        {
            // Restarts only a running timer, so a paused animation stays paused.
            if (StyleIsAnimated)
                RestartTimer();

            Invalidate();

            if (marqueeAnimationSpeedChanged != null)
                marqueeAnimationSpeedChanged(this, e);
        }

        /// <summary>
        /// Raised only from the Paused setter, after the timer state has changed.
        /// </summary>
        protected virtual void OnPausedChanged(EventArgs e)
        {
            if (pausedChanged != null)
                pausedChanged(this, e);
        }
        #endregion
        #region Private Fields

        /// <summary>
        /// Field initializers run before the constructor body, so these defaults are in place when
        /// InitializeComponent runs.
        /// </summary>
        private Color m_borderColor = DefaultBorderColor;
        private int m_maximum = 100;
        private int m_step = 10;
        private int m_marqueeAnimationSpeed = 100;

        /// <summary>
        /// Direction of the animated group or the KnightRider head: true moves right with
        /// increasing index. This flag is shared by both Bounce styles and KnightRider.
        /// </summary>
        private bool m_forward = true;
        /// <summary>
        /// Start index of the KnightRider head; at 4, moving forward, the five-block trail fills
        /// indices 4 down to 0 without folding back.
        /// </summary>
        private int m_knightRiderBlockIndexOffset = 4;

        #endregion

        public ProgressBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds a closed outline of the rectangle with each corner cut by a one-pixel step. For
        /// (0, 0, 10, 5) the points run (0,1), (1,1), (1,0), (9,0), (9,1), (10,1), (10,4), (9,4),
        /// (9,5), (1,5), (1,4), (0,4) and back to (0,1). The caller must dispose the returned path.
        /// </summary>
        private GraphicsPath CreateBorderGraphicsPath(Rectangle drawing)
        {
            GraphicsPath path = new GraphicsPath();

            path.AddLine(drawing.Left, drawing.Top + 1,
                         drawing.Left + 1, drawing.Top + 1);
            path.AddLine(drawing.Left + 1, drawing.Top + 1,
                         drawing.Left + 1, drawing.Top);
            path.AddLine(drawing.Left + 1, drawing.Top,
                         drawing.Right - 1, drawing.Top);
            path.AddLine(drawing.Right - 1, drawing.Top,
                         drawing.Right - 1, drawing.Top + 1);
            path.AddLine(drawing.Right - 1, drawing.Top + 1,
                         drawing.Right, drawing.Top + 1);
            path.AddLine(drawing.Right, drawing.Top + 1,
                         drawing.Right, drawing.Bottom - 1);
            path.AddLine(drawing.Right, drawing.Bottom - 1,
                         drawing.Right - 1, drawing.Bottom - 1);
            path.AddLine(drawing.Right - 1, drawing.Bottom - 1,
                         drawing.Right - 1, drawing.Bottom);
            path.AddLine(drawing.Right - 1, drawing.Bottom,
                         drawing.Left + 1, drawing.Bottom);
            path.AddLine(drawing.Left + 1, drawing.Bottom,
                         drawing.Left + 1, drawing.Bottom - 1);
            path.AddLine(drawing.Left + 1, drawing.Bottom - 1,
                         drawing.Left, drawing.Bottom - 1);
            path.AddLine(drawing.Left, drawing.Bottom - 1,
                         drawing.Left, drawing.Top + 1);

            return path;
        }

        private void PaintProgress(Graphics graphics, Rectangle progressArea)
        {
            // Only Smooth and Blocks use progressArea; the animated painters read their offsets
            // and ignore Value. A style outside the listed values draws nothing.
            switch (Style)
            {
                case ProgressBarStyle.Smooth:
                    PaintProgressSmooth(graphics, progressArea);
                    break;
                case ProgressBarStyle.Blocks:
                    PaintProgressBlocks(graphics, progressArea);
                    break;
                case ProgressBarStyle.Marquee:
                    PaintProgressMarquee(graphics);
                    break;
                case ProgressBarStyle.BounceSmall:
                    PaintProgressBounceSmall(graphics);
                    break;
                case ProgressBarStyle.BounceLarge:
                    PaintProgressBounceLarge(graphics);
                    break;
                case ProgressBarStyle.KnightRider:
                    PaintProgressKnightRider(graphics);
                    break;
            }
        }

        private void PaintProgressSmooth(Graphics graphics, Rectangle progressArea)
        {
            using (SolidBrush progressBrush = new SolidBrush(ForeColor))
                graphics.FillRectangle(progressBrush, progressArea);
        }

        private void PaintProgressBlocks(Graphics graphics, Rectangle progressArea)
        {
            // The block count comes from the width based on Value, while each block takes the full
            // height of the drawing area.
            int count = GetBlockCount(progressArea);
            Rectangle block = GetBlockArea(progressArea);

            using (SolidBrush progressBrush = new SolidBrush(ForeColor))
            {
                for (int i = 0; i < count; i++)
                {
                    graphics.FillRectangle(progressBrush, block);
                    // Moves to the next 8-pixel slot; a last block that runs past progressArea is
                    // still drawn wherever it lies inside the clip.
                    block.Offset(BlockWidthAndSpace, 0);
                }
            }
        }

        /// <summary>
        /// Draws five consecutive blocks starting at m_marqueeBlockIndexOffset, wrapping any block
        /// that would start past the right edge back to the first slot.
        /// </summary>
        private void PaintProgressMarquee(Graphics graphics)
        {
            Rectangle block = GetBlockArea(ProgressBlockDrawingArea);
            int left = block.Left;

            // The brush is built for the first block and reused after each offset; with a vertical
            // gradient its color depends only on y, so the moved blocks shade the same way.
            using (LinearGradientBrush gradientBrush = new LinearGradientBrush(block, ForeColor, ForeColor, LinearGradientMode.Vertical))
            {
                gradientBrush.InterpolationColors = CreateBlockColorBlend();
                block.Offset(BlockWidthAndSpace * m_marqueeBlockIndexOffset, 0);

                for (int i = 0; i < MarqueeBlocks; i++)
                {
                    graphics.FillRectangle(gradientBrush, block);
                    block.Offset(BlockWidthAndSpace, 0);

                    // For example, with a drawing area of (3, 3, 94, 17) and offset 10, blocks go
                    // to x 83 and 91. The next slot at 99 is past the right edge at 97, so the
                    // remaining three blocks go to x 3, 11 and 19.
                    if (block.Left > ProgressBlockDrawingArea.Right)
                        block.X = left;
                }
            }
        }

        /// <summary>
        /// Draws like Marquee but without wrapping; the group's motion comes from TickBounceSmall.
        /// </summary>
        private void PaintProgressBounceSmall(Graphics graphics)
        {
            Rectangle block = GetBlockArea(ProgressBlockDrawingArea);

            using (LinearGradientBrush gradientBrush = new LinearGradientBrush(block, ForeColor, ForeColor, LinearGradientMode.Vertical))
            {
                gradientBrush.InterpolationColors = CreateBlockColorBlend();
                block.Offset(BlockWidthAndSpace * m_marqueeBlockIndexOffset, 0);

                for (int i = 0; i < MarqueeBlocks; i++)
                {
                    graphics.FillRectangle(gradientBrush, block);
                    block.Offset(BlockWidthAndSpace, 0);
                }
            }
        }

        /// <summary>
        /// Draws exactly like PaintProgressBounceSmall; the two styles differ only in their Tick
        /// methods, and this one's offset can go negative, leaving part of the group outside the
        /// clip.
        /// </summary>
        private void PaintProgressBounceLarge(Graphics graphics)
        {
            Rectangle block = GetBlockArea(ProgressBlockDrawingArea);

            using (LinearGradientBrush gradientBrush = new LinearGradientBrush(block, ForeColor, ForeColor, LinearGradientMode.Vertical))
            {
                gradientBrush.InterpolationColors = CreateBlockColorBlend();
                block.Offset(BlockWidthAndSpace * m_marqueeBlockIndexOffset, 0);

                for (int i = 0; i < MarqueeBlocks; i++)
                {
                    graphics.FillRectangle(gradientBrush, block);
                    block.Offset(BlockWidthAndSpace, 0);
                }
            }
        }

        /// <summary>
        /// Draws a head block at m_knightRiderBlockIndexOffset and a trail of four more blocks
        /// behind it, each more transparent than the last.
        /// </summary>
        private void PaintProgressKnightRider(Graphics graphics)
        {
            int maxBlocks = GetMaximumBlockCount();
            const int marqueeBlocks = MarqueeBlocks;
            Rectangle block = GetBlockArea(ProgressBlockDrawingArea);
            block.Offset(BlockWidthAndSpace * m_knightRiderBlockIndexOffset, 0);

            // When the head sits at the last index, TickKnightRider has already flipped m_forward
            // to false, so the direction here is forced back to the way the head arrived. This
            // keeps the trail behind the head at both ends.
            bool forward = m_forward;
            if (m_knightRiderBlockIndexOffset == maxBlocks - 1)
            {
                forward = true;
            }
            else if (m_knightRiderBlockIndexOffset == 0)
            {
                forward = false;
            }

            bool switched = false;
            // i runs from the head (0) to the tail (4); CreateKnightRiderBlockColorBlend turns i
            // into the block's alpha.
            for (int i = 0; i < marqueeBlocks; i++)
            {
                using (LinearGradientBrush gradientBrush = new LinearGradientBrush(block, ForeColor, ForeColor, LinearGradientMode.Vertical))
                {
                    gradientBrush.InterpolationColors = CreateKnightRiderBlockColorBlend(i, marqueeBlocks);
                    graphics.FillRectangle(gradientBrush, block);
                }

                if (forward)
                {
                    if (!switched)
                        block.Offset(-BlockWidthAndSpace, 0);
                    else
                        block.Offset(BlockWidthAndSpace, 0);

                    // Once a trail block lies fully left of the drawing area, the trail folds
                    // back: the +16 undoes this step and one more, and later blocks go right. For
                    // example, a head at index 1 (x 11) moving forward draws at 11 and 3; the next
                    // slot at -5 ends at 1, which is at most 3, so the trail continues at 11, 19
                    // and 27.
                    if (block.Right <= ProgressBlockDrawingArea.Left)
                    {
                        switched = true;
                        block.Offset(2 * BlockWidthAndSpace, 0);
                    }
                }
                else
                {
                    if (!switched)
                        block.Offset(BlockWidthAndSpace, 0);
                    else
                        block.Offset(-BlockWidthAndSpace, 0);

                    // Mirror of the forward case: a block starting at or past the right edge folds
                    // the rest of the trail back to the left.
                    if (block.Left >= ProgressBlockDrawingArea.Right)
                    {
                        switched = true;
                        block.Offset(-2 * BlockWidthAndSpace, 0);
                    }
                }
            }
        }

        #region Protected Methods

        protected virtual ColorBlend CreateBlockColorBlend()
        {
            return CreateBlockColorBlend(ForeColor);
        }
        /// <summary>
        /// Builds a four-stop vertical blend: the adjusted color at the top and bottom edges, and
        /// foreColor across the middle band between 1/3 and 2/3.
        /// </summary>
        protected virtual ColorBlend CreateBlockColorBlend(Color foreColor)
        {
            Color meColor = foreColor;
            Hsl me = Hsl.FromColor(meColor);

            // The edge color is the Hsl form of foreColor with saturation lowered by 3 and
            // luminance raised by 29.
            me.Saturation -= 3;
            me.Luminance += 29;

            Color darkMeColor = me.ToColor();
            Color[] colors = new Color[4] { darkMeColor, meColor, meColor, darkMeColor };
            float[] positions = new float[4] { 0f, 1f / 3f, 2f / 3f, 1f };
            ColorBlend blend = new ColorBlend();
            blend.Colors = colors;
            blend.Positions = positions;
            return blend;
        }
        protected virtual ColorBlend CreateKnightRiderBlockColorBlend(int index, int count)
        {
            // Fades linearly by position in the trail. With count 5, index 0 gives 100 percent and
            // alpha 255, then 80 gives 204, 60 gives 153, 40 gives 102 and 20 gives 51.
            float percent = 100f / count * (count - index);

            // FromArgb with a base color keeps its red, green and blue and replaces only the
            // alpha.
            Color blockColor = Color.FromArgb((int)Math.Round((percent / 100f) * 255), ForeColor);
            return CreateBlockColorBlend(blockColor);
        }
        #endregion

        #region Private Helper Methods

        /// <summary>
        /// Counts block slots across the whole drawing area and rounds any partial slot up. Width
        /// 94 is 11 slots with 6 pixels left, giving 12. Width 90 is 11 slots with 2 left, also
        /// giving 12, and the twelfth block then shows only two pixels.
        /// </summary>
        private int GetMaximumBlockCount()
        {
            Rectangle drawingArea = ProgressBlockDrawingArea;
            int blockCount = Math.DivRem(drawingArea.Width, BlockWidthAndSpace, out int remainingPix);

            if (remainingPix >= 1)
                blockCount++;

            return blockCount;
        }

        /// <summary>
        /// Unlike GetMaximumBlockCount, a partial slot counts only when it is at least BlockWidth /
        /// 2, which is 3 in integer division. Width 47 is 5 slots with 7 left, giving 6 blocks;
        /// width 42 is 5 slots with 2 left, giving 5.
        /// </summary>
        private int GetBlockCount(Rectangle progressArea)
        {
            int remainingPix;
            int blocks = Math.DivRem(progressArea.Width,  BlockWidthAndSpace, out remainingPix);

            if (remainingPix >= BlockWidth / 2)
                blocks++;

            return blocks;
        }

        /// <summary>
        /// The first block slot: left-aligned, BlockWidth wide and the full height of the given
        /// area.
        /// </summary>
        private Rectangle GetBlockArea(Rectangle progressArea)
        {
            return new Rectangle(progressArea.Left, progressArea.Top, BlockWidth, progressArea.Height);
        }

        /// <summary>
        /// Paints the parent into this control's graphics so that the notched corners show whatever
        /// lies behind the control.
        /// </summary>
        private void PaintParentBackground(PaintEventArgs e)
        {
            if (Parent != null)
            {
                Rectangle controlBounds = new Rectangle(Left, Top, Width, Height);
                // Shifting by minus the control's location maps parent coordinates onto client
                // coordinates, so the parent paints exactly the region the control covers.
                e.Graphics.TranslateTransform(-controlBounds.X, -controlBounds.Y);

                try
                {
                    using (PaintEventArgs x = new PaintEventArgs(e.Graphics, controlBounds))
                    {
                        // SetClip goes through the translation, so controlBounds in parent space
                        // limits painting to the control's own client area.
                        x.Graphics.SetClip(controlBounds);
                        // Background first, then foreground, the same order the parent uses when
                        // it paints itself.
                        InvokePaintBackground(Parent, x);
                        InvokePaint(Parent, x);
                    }
                }
                finally
                {
                    // The finally block undoes the translation even if the parent's painting
                    // throws, so the rest of OnPaintBackground draws in client coordinates.
                    e.Graphics.TranslateTransform(controlBounds.X, controlBounds.Y);
                }
            }
            else
                e.Graphics.FillRectangle(SystemBrushes.Control, ClientRectangle);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Advances the current position of the progress bar by the specified amount.
        /// </summary>
        public void Increment(int value)
        {
            // Animated styles do not use Value, so incrementing throws for them.
            if (StyleIsAnimated)
                throw new InvalidOperationException("The style is set to an animated style!");

            // Clamps instead of throwing. With Minimum 0 and Maximum 100, Value 95 and
            // Increment(10) yields 100, and Value 5 and Increment(-10) yields 0.
            if (Value + value > Maximum)
            {
                Value = Maximum;
                return;
            }
            else if ((Value + value) < Minimum)
            {
                Value = Minimum;
                return;
            }

            Value += value;
        }

        /// <summary>
        /// Advances the current position of the progress bar by the amount of the Step property
        /// </summary>
        public void PerformStep()
        {
            Increment(Step);
        }

        private void StartTimer()
        {
            if (!StyleIsAnimated)
                return;

            // The interval is reapplied on each start, so a speed change reaches the timer here.
            Timer.Interval = MarqueeAnimationSpeed;
            Timer.Start();
        }

        private void StopTimer()
        {
            if (!StyleIsAnimated)
                return;

            Timer.Stop();
        }

        private void RestartTimer()
        {
            // A stopped timer, whether paused or never started, stays stopped.
            if (!StyleIsAnimated || !Timer.Enabled)
                return;

            StopTimer();
            StartTimer();
        }

        /// <summary>
        /// Advances the state of the active style and then paints at once; non-animated styles skip
        /// the repaint.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            bool needsupdate = true;

            switch (Style)
            {
                case ProgressBarStyle.Marquee:
                    TickMarquee();
                    break;
                case ProgressBarStyle.BounceSmall:
                    TickBounceSmall();
                    break;
                case ProgressBarStyle.BounceLarge:
                    TickBounceLarge();
                    break;
                case ProgressBarStyle.KnightRider:
                    TickKnightRider();
                    break;
                default:
                    needsupdate = false;
                    break;
            }

            if (needsupdate)
            {
                Invalidate();
                // Update forces the invalidated area to paint now instead of waiting for a later
                // paint message.
                Update();
            }
        }

        /// <summary>
        /// Marquee tick. Will increment one position until it wraps around and then restarts.
        /// </summary>
        private void TickMarquee()
        {
            // With 12 slots, the offset steps from 0 through 11 and returns to 0;
            // PaintProgressMarquee wraps the blocks that fall past the right edge.
            m_marqueeBlockIndexOffset++;

            if (m_marqueeBlockIndexOffset >= GetMaximumBlockCount())
                m_marqueeBlockIndexOffset = 0;
        }

        /// <summary>
        /// Moves the group one slot and reverses when its leading block touches a side, so all five
        /// blocks stay fully inside the drawing area.
        /// </summary>
        private void TickBounceSmall()
        {
            if (m_forward)
                m_marqueeBlockIndexOffset++;
            else
                m_marqueeBlockIndexOffset--;

            Rectangle block = GetBlockArea(ProgressBlockDrawingArea);
            block.Offset(BlockWidthAndSpace * m_marqueeBlockIndexOffset, 0);

            // While moving right, the test uses the group's last block; while moving left, the
            // first block is already the leading one.
            if (m_forward)
                block.Offset((MarqueeBlocks - 1) * BlockWidthAndSpace, 0);

            // With a right edge at 97, moving right at offset 7 puts the last block at x 91 with
            // right 97, so the direction reverses. Moving left, the turn comes at offset 0, where
            // x equals the left edge 3. The group bounces between offsets 0 and 7.
            if (block.Right >= ProgressBlockDrawingArea.Right)
            {
                m_forward = false;
            }
            else if (block.Left <= ProgressBlockDrawingArea.Left)
            {
                m_forward = true;
            }
        }

        /// <summary>
        /// Unlike TickBounceSmall, this reverses only after the group has slid fully into a side,
        /// with the blocks beyond the edge cut off by the clip.
        /// </summary>
        private void TickBounceLarge()
        {
            if (m_forward)
                m_marqueeBlockIndexOffset++;
            else
                m_marqueeBlockIndexOffset--;

            Rectangle block = GetBlockArea(ProgressBlockDrawingArea);
            block.Offset(BlockWidthAndSpace * m_marqueeBlockIndexOffset, 0);

            // The test uses the first block, so the group runs until its first block reaches the
            // right edge. In a 94-pixel area, offset 11 puts it at x 91 with right 97, and the
            // direction turns.
            if (block.Right >= ProgressBlockDrawingArea.Right)
            {
                m_forward = false;
                return;
            }
            else
            {
                // Moving left, the test uses the group's last block, so the offset goes negative.
                // At offset -4 the last block lands at x 3, the left edge, and the group turns
                // right again; the offset ranges from -4 to 11.
                if (!m_forward)
                    block.Offset((MarqueeBlocks - 1) * BlockWidthAndSpace, 0);
            }

            if (block.Left <= ProgressBlockDrawingArea.Left)
            {
                m_forward = true;
            }
        }

        /// <summary>
        /// Moves the head one slot and reverses at the first and last index, so the head covers
        /// indices 0 to maxBlocks - 1 while the painter folds the trail at the ends.
        /// </summary>
        private void TickKnightRider()
        {
            if (m_forward)
                m_knightRiderBlockIndexOffset++;
            else
                m_knightRiderBlockIndexOffset--;

            int maxBlocks = GetMaximumBlockCount();
            // The >= and <= tests also turn an offset that lies outside the range after the
            // drawing area shrinks, which then steps back one slot per tick.
            if (m_knightRiderBlockIndexOffset >= maxBlocks - 1)
            {
                m_forward = false;
            }
            else if (m_knightRiderBlockIndexOffset <= 0)
            {
                m_forward = true;
            }
        }

        #endregion

        /// <summary>
        /// Hides these properties from the designer's property grid; the painting here uses none of
        /// them.
        /// </summary>
        internal class ProgressBarDesigner : ControlDesigner
        {
            protected override void PreFilterProperties(System.Collections.IDictionary properties)
            {
                base.PreFilterProperties(properties);

                properties.Remove("BackgroundImage");
                properties.Remove("BackgroundImageLayout");
                properties.Remove("Font");
                properties.Remove("Text");
                properties.Remove("AllowDrop");
                properties.Remove("ImeMode");
                properties.Remove("TabStop");
            }
        }

        public enum OrientationType
        {
            Horizontal,
            Vertical
        }

        /// <summary>
        /// Scrunch has the same underlying value as KnightRider, so every switch and
        /// StyleIsAnimated check treats it exactly as KnightRider.
        /// </summary>
        public enum ProgressBarStyle
        {
            Smooth,
            Blocks,
            Marquee,
            BounceSmall,
            BounceLarge,
            KnightRider,
            /// <summary>
            /// The name the recording buttons use for KnightRider, whose trail bunches up at
            /// each end.
            /// </summary>
            Scrunch = KnightRider
        }
    }
}
