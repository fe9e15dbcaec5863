/*
 * Draws a palette of colour swatches as concentric rings of circles and lets the user pick
 * application colours by clicking them. Each ring repeats the whole Colours list, and its index
 * chooses which shared colour a click sets: ring 0 sets ApplicationNormal, ring 1 ToolStripNormal
 * and ring 2 BorderNormal. CalculateCirclePositions builds the m_circles grid of circle paths from
 * the control size. The mouse handlers change the per-circle hover and pressed states,
 * UpdateSelectedCircles marks the circles whose colour matches the current shared colours, and
 * OnPaint draws from that grid. Every method that walks the grid first checks that its size still
 * matches Rings times Colours.Count.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Drawing;
using Evdador.Maths;
using Evdador.Podium.Forms;

namespace Evdador.Podium.Forms
{
    /// <summary>
    /// Owner-drawn control. Its geometry is rebuilt whenever the size, ring count or palette
    /// changes, and its selection is refreshed whenever the shared application colours change.
    /// </summary>
    internal class ApplicationColourPicker : UserControl
    {
        /// <summary>
        /// Only rings 0 to 2 are tied to a shared colour in UpdateSelectedCircles and
        /// OnCirclePressed; any extra ring is drawn and hover-highlighted but never selected or
        /// applied.
        /// </summary>
        private int m_rings = 3;
        /// <summary>
        /// The palette. Each entry becomes one circle in every ring, so twelve entries give twelve
        /// circles per ring.
        /// </summary>
        private List<Hsl> m_colours = new List<Hsl>();
        /// <summary>
        /// Indexed [ring, colour]. It stays null until CalculateCirclePositions first runs with at
        /// least one ring and three colours.
        /// </summary>
        private ColourCircle[,] m_circles;
        private IContainer components;

        /// <summary>
        /// Initialises a new instance of the <see cref="ApplicationColourPicker"/> class.
        /// </summary>
        public ApplicationColourPicker()
        {
            // AddRange goes through the getter, so the Colours setter does not run and no circles
            // are built here; the grid is first built when a size change reaches OnSizeChanged.
            this.Colours.AddRange(new Hsl[] {
                ApplicationColours.Instance.BorderDefaultColour,

                new Hsl(0, 0, 100),
                new Hsl(352, 068, 80),
                new Hsl(13, 80, 55),
                new Hsl(198, 100, 13),

                new Hsl(240, 30, 60),
                new Hsl(50, 83, 69),
                new Hsl(97, 50, 33),

                ApplicationColours.Instance.ApplicationDefaultColour,

                new Hsl(358, 60, 48),
                new Hsl(220, 2, 75),
                ApplicationColours.Instance.ToolStripDefaultColour
                });

            this.InitializeComponent();

            // Owner drawing with double buffering avoids flicker while hover states repaint on
            // every mouse move, and ResizeRedraw repaints the whole control when its size changes.
            this.SetStyle(
                ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw |
                ControlStyles.AllPaintingInWmPaint |
                ControlStyles.OptimizedDoubleBuffer,
                true);

            // The event source is a shared singleton, so Dispose removes this handler again;
            // otherwise the singleton would keep a reference to the disposed control.
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
        }
        /// <summary>
        /// Sets the number of rings of colours to display.
        /// </summary>
        /// <value>The rings.</value>
        /// <remarks>
        /// The amount must be 3 to be valid for Podium.
        /// </remarks>
        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(3)]
        public int Rings
        {
            get
            {
                return m_rings;
            }
            set
            {
                // Rebuilds m_circles for the new ring count and repaints.
                if (m_rings == value)
                {
                    // Skipping an unchanged value avoids rebuilding and disposing every path for
                    // nothing.
                    return;
                }
                m_rings = value;
                this.CalculateCirclePositions();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the colours.
        /// </summary>
        /// <value>The colours.</value>
        [Browsable(false)]
        public List<Hsl> Colours
        {
            get
            {
                return m_colours;
            }
            set
            {
                // Rebuilds m_circles for the new palette and repaints.
                m_colours = value;
                this.CalculateCirclePositions();
                Invalidate();
            }
        }
        /// <summary>
        /// Handles the ApplicationColoursChanged event of the ApplicationColours control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="ApplicationColoursChangedEventArgs"/> instance containing the event data.</param>
        void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            // Any kind of shared colour change can move the selection, so the match flags are
            // recomputed before repainting.
            this.UpdateSelectedCircles();

            Invalidate();
        }
        [System.Diagnostics.DebuggerStepThrough]
        Hsl NewHslFromMicrosoftPaint(int h, int s, int l)
        {
            // Rescales the three inputs to degrees and percentages, truncating toward zero; for
            // example h = 120 gives 120 / 239 * 360 = 180.75, stored as 180, and s = 120 gives 50.
            return new Hsl(
                (int)((((float)h) / 239f) * 360),
                (int)(((float)s) / 240f * 100),
                (int)(((float)l) / 240f * 100)
                );
        }

        /// <summary>
        /// Lays out one circle per ring and colour. Ring 0 sits at the outer edge, and each later
        /// ring moves inward by the diameter of the ring before it.
        /// </summary>
        void CalculateCirclePositions()
        {
            Rectangle rectangle;
            double lastCircleOuterRadiusHeight;

            // With too few rings or colours the method returns without touching m_circles, which
            // keeps whatever grid was built before.
            if (Rings < 1 || Colours.Count < 3)
            {
                return;
            }

            // First, calculate initial circle rectangle to be used on initial calculations
            //
            rectangle = new Rectangle();
            // Uses the smaller client dimension so the layout is a square that fits. For a 200 by
            // 150 client the width is 149; after Inflate the square starts at (5, 5) and is 139
            // wide.
            rectangle.Width = Math.Min(this.ClientRectangle.Width, this.ClientRectangle.Height) - 1;
            rectangle.Height = rectangle.Width;
            rectangle.Inflate(-5, -5);

            // Paths of the previous layout hold GDI+ handles, so they are disposed before the grid
            // is replaced.
            if (m_circles != null)
            {
                foreach (ColourCircle oldCircle in m_circles)
                {
                    oldCircle.Path.Dispose();
                }
            }

            m_circles = new ApplicationColourPicker.ColourCircle[this.Rings, this.Colours.Count];

            double currentRingHeight = 0;
            // The angle each colour occupies around the centre: 30 degrees for twelve colours.
            double twelfthOfCircle = 360.0 / m_colours.Count;

            double nextCircleRadiusHeight = 0;
            double outerLength = 0;
            double innerLength = 0;

            double inscribedCircleRadius = 0;

            Rectangle circleRectangle = new Rectangle();

            // r = Height / 2 - 2 * currentRingHeight is the distance from the centre to this
            // ring's outer edge, and each ring's circle is inscribed in an isosceles triangle with
            // its apex at the centre.
            for (int ring = 0; ring < Rings; ring++)
            {
                if (ring == 0)
                {
                    outerLength = Angles.CalculateExtendedIsoscelesTriangleSideFromPieSegment(twelfthOfCircle, (rectangle.Height / 2.0) - (2.0 * currentRingHeight));
                    // innerLength is the triangle's base across the outer edge, 2 * r * tan(angle
                    // / 2); with r = 69.5 and 30 degrees that is about 2 * 69.5 * 0.268 = 37.2.
                    innerLength = 2.0 * ((rectangle.Height / 2.0 - 2.0 * currentRingHeight) * Math.Tan(Angles.DegreesToRadians(twelfthOfCircle / 2.0)));
                }
                else
                {
                    innerLength = 2.0 * ((rectangle.Height / 2.0 - 2.0 * currentRingHeight) * Math.Tan(Angles.DegreesToRadians(twelfthOfCircle / 2.0)));
                    // For later rings the side is taken as r / cos(angle / 2); with r = 69.5 and
                    // 30 degrees that is about 71.9.
                    outerLength = (rectangle.Height / 2.0 - 2.0 * currentRingHeight) / Math.Cos(Angles.DegreesToRadians(twelfthOfCircle) / 2.0);
                }
                // All circles in one ring share this radius. It shrinks ring by ring because r
                // shrinks.
                inscribedCircleRadius = Angles.GetInscribedCircleRadiusFromIsoscelesTriangle(outerLength, innerLength);

                circleRectangle.Width = (int)(inscribedCircleRadius * 2.0);
                circleRectangle.Height = (int)(inscribedCircleRadius * 2.0);

                for (int colour = 0; colour < Colours.Count; colour++)
                {
                    // Every circle is first placed centred horizontally at the top of the square;
                    // the rotation below then moves it to its position around the ring.
                    circleRectangle.X = (int)(rectangle.Width / 2.0 - inscribedCircleRadius) + rectangle.Left;
                    // Twice the accumulated radii is the sum of the diameters of the rings already
                    // placed, so this ring starts just inside them.
                    circleRectangle.Y = rectangle.Top + (int)(2.0 * (currentRingHeight));

                    m_circles[ring, colour] = new ColourCircle();
                    m_circles[ring, colour].Path.AddEllipse(circleRectangle);

                    Matrix matrix = new Matrix(1, 0, 0, 1, 0, 0);
                    // Rotates about the centre of the square by colour times the slice angle, so
                    // colour 3 of 12 lands at 90 degrees clockwise.
                    matrix.RotateAt((colour * (float)twelfthOfCircle), new PointF(rectangle.Left + rectangle.Width / 2, rectangle.Top + rectangle.Height / 2));

                    m_circles[ring, colour].Path.Transform(matrix);
                    matrix.Dispose();

                    // The stored colour is converted once here; later palette changes take effect
                    // only through another rebuild.
                    m_circles[ring, colour].ColourNormal = Hsl.ToColor(Colours[colour]);
                    m_circles[ring, colour].State = ColourCircle.CircleState.Normal;
                }
                // The running total of radii feeds both the next ring's r and its top offset.
                currentRingHeight += inscribedCircleRadius;
            }
        }

        /// <summary>
        /// Sets Selected on each circle whose stored colour equals the shared colour tied to its
        /// ring; rings past 2 match no case and keep their flag unchanged.
        /// </summary>
        void UpdateSelectedCircles()
        {
            int ring;
            int colour;
            int rings;
            int colourCount;

            rings = Rings;
            colourCount = Colours.Count;

            // Guards against a grid built for another ring count or palette. Rings and Colours can
            // change without a rebuild when the layout step returns early.
            if (m_circles.Length != rings * colourCount)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (ring = 0; ring < rings; ring++)
            {
                for (colour = 0; colour < colourCount; colour++)
                {
                    switch (ring)
                    {
                        case (0):

                            // GetActualColor is used rather than ColourNormal, so a hovered or
                            // pressed circle still compares by its base colour and not the
                            // lightened one.
                            if (m_circles[ring, colour].GetActualColor() == ApplicationColours.Instance.ApplicationNormal)
                            {
                                m_circles[ring, colour].Selected = true;
                            }
                            else
                            {
                                m_circles[ring, colour].Selected = false;
                            }
                            break;
                        case (1):
                            if (m_circles[ring, colour].GetActualColor() == ApplicationColours.Instance.ToolStripNormal)
                            {
                                m_circles[ring, colour].Selected = true;
                            }
                            else
                            {
                                m_circles[ring, colour].Selected = false;
                            }
                            break;
                        case (2):
                            if (m_circles[ring, colour].GetActualColor() == ApplicationColours.Instance.BorderNormal)
                            {
                                m_circles[ring, colour].Selected = true;
                            }
                            else
                            {
                                m_circles[ring, colour].Selected = false;
                            }
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles pressed colour sizes.
        /// </summary>
        /// <param name="ring">The index of the colour ring being pressed.</param>
        /// <param name="colour">The colour pressed.</param>
        void OnCirclePressed(int ring, Color colour)
        {
            // Pushes the clicked colour into the shared colours; a ring index above 2 changes
            // nothing.
            switch (ring)
            {
                case (0):
                    ApplicationColours.Instance.ApplicationNormal = colour;
                    break;
                case (1):
                    ApplicationColours.Instance.ToolStripNormal = colour;
                    break;
                case (2):
                    ApplicationColours.Instance.BorderNormal = colour;
                    break;
            }
        }

        #region Overriden Methods
        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.UserControl.Load"></see> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"></see> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Sets the initial selection outlines from the shared colours before the control is
            // first shown.
            this.UpdateSelectedCircles();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.SizeChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Circle sizes depend on the client size, so the whole layout is rebuilt on each
            // resize.
            this.CalculateCirclePositions();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseDown"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only the left button picks a colour; other buttons leave every state as it is.
            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                int ring;
                int colour;
                int rings;
                int colourCount;

                rings = Rings;
                colourCount = Colours.Count;

                if (m_circles.Length != rings * colourCount)
                {
                    throw new Exception("Invalid number of elements!");
                }

                for (ring = 0; ring < rings; ring++)
                {
                    for (colour = 0; colour < colourCount; colour++)
                    {
                        // If several paths contain the point, each one is applied in ring then
                        // colour order, so the last match sets its shared colour.
                        if (m_circles[ring, colour].Path.IsVisible(e.Location))
                        {
                            OnCirclePressed(ring, m_circles[ring, colour].GetActualColor());
                            m_circles[ring, colour].State = ColourCircle.CircleState.Pressed;
                        }
                        else
                        {
                            m_circles[ring, colour].State = ColourCircle.CircleState.Normal;
                        }
                    }
                }

                Invalidate();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseUp"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
            {
                int ring;
                int colour;
                int rings;
                int colourCount;

                rings = Rings;
                colourCount = Colours.Count;

                if (m_circles.Length != rings * colourCount)
                {
                    throw new Exception("Invalid number of elements!");
                }

                for (ring = 0; ring < rings; ring++)
                {
                    for (colour = 0; colour < colourCount; colour++)
                    {
                        // Releasing the button clears every pressed look. Hover is restored on the
                        // next mouse move.
                        m_circles[ring, colour].State = ColourCircle.CircleState.Normal;
                    }
                }

                // The press may have changed a shared colour, so the selection outlines are
                // recomputed here.
                this.UpdateSelectedCircles();

                Invalidate();
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.MouseMove"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.MouseEventArgs"/> that contains the event data.</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            int ring;
            int colour;
            int rings;
            int colourCount;

            rings = Rings;
            colourCount = Colours.Count;

            if (m_circles.Length != rings * colourCount)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (ring = 0; ring < rings; ring++)
            {
                for (colour = 0; colour < colourCount; colour++)
                {
                    // The state follows the pointer: pressed while the left button is held over a
                    // circle, hover otherwise, and normal for every circle not under it.
                    if (m_circles[ring, colour].Path.IsVisible(e.Location))
                    {
                        if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                        {
                            m_circles[ring, colour].State = ColourCircle.CircleState.Pressed;
                        }
                        else
                        {
                            m_circles[ring, colour].State = ColourCircle.CircleState.Hover;
                        }
                    }
                    else
                    {
                        m_circles[ring, colour].State = ColourCircle.CircleState.Normal;
                    }
                }
            }

            // Repaints after every move because any circle's state may have changed.
            Invalidate();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.Paint"/> event.
        /// </summary>
        /// <param name="e">A <see cref="T:System.Windows.Forms.PaintEventArgs"/> that contains the event data.</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            
            // Nothing is drawn until the first successful layout has built the grid.
            if (m_circles == null)
            {
                return;
            }

            int ring;
            int colour;
            int rings;
            int colourCount;

            rings = Rings;
            colourCount = Colours.Count;

            if (m_circles.Length != rings * colourCount)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (ring = 0; ring < rings; ring++)
            {
                for (colour = 0; colour < colourCount; colour++)
                {
                    e.Graphics.SmoothingMode = SmoothingMode.None;
                    Color normal = m_circles[ring, colour].ColourNormal;
                    Color light = m_circles[ring, colour].ColourLight;
                    Rectangle boundsRectangle = Rectangle.Round(m_circles[ring, colour].Path.GetBounds());
                    // Graphics.Clip returns a copy of the clip region, so it is kept and restored
                    // after clipping to the circle, then disposed.
                    Region originalClipRegion = e.Graphics.Clip;
                    Region circleClipRegion = new Region(m_circles[ring, colour].Path);
                    e.Graphics.Clip = circleClipRegion;
                    
                    // Fills the circle's bounding box through the circle clip with a vertical
                    // blend: the lighter shade at the top, fading to the normal shade by the
                    // midpoint and staying normal down to the bottom.
                    using (LinearGradientBrush brush = new LinearGradientBrush(boundsRectangle, Color.Black, Color.Black, LinearGradientMode.Vertical))
                    {
                        ColorBlend cblend = new ColorBlend();
                        cblend.Colors = new Color[3] { light, normal, normal };
                        cblend.Positions = new Single[3] { 0.0f, 0.5f, 1.0f };
                        brush.InterpolationColors = cblend;

                        e.Graphics.FillRectangle(brush, boundsRectangle);
                    }
                    
                    // Smoothing is off for the clipped fill and on for the outlines drawn after
                    // it.
                    e.Graphics.Clip = originalClipRegion;
                    circleClipRegion.Dispose();
                    originalClipRegion.Dispose();
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

                    // Unselected circles get a thin border in the shared border colour; selected
                    // circles are outlined only in the second pass.
                    if (m_circles[ring, colour].Selected == false)
                    {
                        using (Pen pen = new Pen(ApplicationColours.Instance.BorderNormal))
                        {
                            e.Graphics.DrawPath(pen, m_circles[ring, colour].Path);
                        }
                    }
                    
                }
            }

            // A second pass draws the thick outlines after every fill, so no neighbouring circle
            // is painted over them.
            for (ring = 0; ring < rings; ring++)
            {
                for (colour = 0; colour < colourCount; colour++)
                {
                    if (m_circles[ring, colour].Selected)
                    {
                        using (Pen pen = new Pen(Color.White, 3))
                        {
                            e.Graphics.DrawPath(pen, m_circles[ring, colour].Path);
                        }
                    }
                    else
                    {
                        if (m_circles[ring, colour].State == ColourCircle.CircleState.Pressed)
                        {
                            using (Pen pen = new Pen(ApplicationColours.Instance.BorderNormal, 3))
                            {
                                e.Graphics.DrawPath(pen, m_circles[ring, colour].Path);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first ring whose circle lies under the current cursor position,
        /// or -1 when the cursor is over no circle.
        /// </summary>
        public int GetRingIndex()
        {
            int ring;
            int colour;
            int rings;
            int colourCount;

            rings = Rings;
            colourCount = Colours.Count;

            if (m_circles.Length != rings * colourCount)
            {
                throw new Exception("Invalid number of elements!");
            }

            // Cursor.Position is in screen coordinates, while the paths are in client coordinates.
            Point mousePoint = PointToClient(Cursor.Position);

            for (ring = 0; ring < rings; ring++)
            {
                for (colour = 0; colour < colourCount; colour++)
                {
                    if (m_circles[ring, colour].Path.IsVisible(mousePoint))
                    {
                        return ring;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="T:System.Windows.Forms.Control"/> and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The handler must come off the singleton's event so that it is never called on a
                // disposed control.
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ApplicationColourPicker
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "ApplicationColourPicker";
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// One swatch: its outline path, its base colour, its pointer state and whether it matches
        /// the shared colour for its ring.
        /// </summary>
        private class ColourCircle
        {
            /// <summary>
            /// Each circle creates its own path, and the picker disposes it when the layout is
            /// rebuilt.
            /// </summary>
            private GraphicsPath m_path = new GraphicsPath();
            private Color m_colour = Color.Black;
            private CircleState m_state;
            private bool m_selected;

            /// <summary>
            /// Specifies the state for this ColourCircle. Values can be Normal, Hover or Pressed.
            /// </summary>
            public enum CircleState
            {
                Normal=0,
                Hover,
                Pressed
            }

            /// <summary>
            /// Gets or sets the path.
            /// </summary>
            /// <value>The path.</value>
            public GraphicsPath Path
            {
                get
                {
                    return m_path;
                }
                set
                {
                    m_path = value;
                }
            }
            /// <summary>
            /// Gets or sets the colour normal.
            /// </summary>
            /// <value>The colour normal.</value>
            public Color ColourNormal
            {
                get
                {
                    // Hover and pressed return a lighter shade of the stored colour, so the fill
                    // brightens under the pointer; the stored colour itself does not change.
                    switch (State)
                    {
                        case (CircleState.Hover):
                        case (CircleState.Pressed):
                            return ApplicationColours.Instance.GetLightColor(m_colour);
                        default:
                            return m_colour;
                    }
                }
                set
                {
                    m_colour = value;
                }
            }
            public Color ColourLight
            {
                get
                {
                    // Derived from ColourNormal, so it also brightens with hover and pressed and
                    // keeps the gradient's top lighter than its body.
                    return ApplicationColours.Instance.GetLightLightColor(ColourNormal);
                }
            }

            /// <summary>
            /// Gets the state.
            /// </summary>
            /// <value>The state.</value>
            public CircleState State
            {
                get
                {
                    return m_state;
                }
                set
                {
                    m_state = value;
                }
            }

            public bool Selected
            {
                get
                {
                    return m_selected;
                }
                set
                {
                    m_selected = value;
                }
            }

            /// <summary>
            /// Returns the stored colour whatever the state; picking and selection matching use
            /// this value so the lightened display shade never reaches the shared colours.
            /// </summary>
            public Color GetActualColor()
            {
                return m_colour;
            }
        }
    }
}
