/*
 * Draws concentric rings of colour dots, one ring per application colour slot, and lets the user
 * give a slot a palette colour by clicking a dot or by using the arrow keys and Enter.
 * CalculateCirclePositions builds a ring-by-colour grid of dot paths on every resize. The mouse,
 * keyboard and paint handlers all walk that grid and require it to hold exactly Rings ×
 * Colours.Count entries. Pressing a dot writes its colour into the ApplicationColours singleton.
 * UpdateSelectedCircles then marks the dots that match the singleton's current colours; it runs on
 * load, on mouse up and whenever the singleton reports a change. Each dot's State drives its
 * hover, pressed and focus shading, while Selected drives the white outline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using Evdador.Drawing;
using Evdador.Maths;

namespace Evdador.Podium.Forms
{
    internal class ApplicationColourPicker : UserControl
    {
        #region ColourCircle Class
        /// <summary>
        /// One dot: its outline path, its palette colour, its interaction state and whether it
        /// matches its ring's current slot colour.
        /// </summary>
        private class ColourCircle
        {
            #region Public Enums
            public enum CircleState
            {
                Normal,
                Hover,
                Pressed,
            };
            #endregion

            #region Public Member Variables

            public GraphicsPath Path
            {
                get { return m_path; }
                set { m_path = value; }
            }

            public Color ColourNormal
            {
                // Hover and Pressed both return the lightened colour, so this getter is for
                // display only; GetActualColor returns the stored colour for comparing and
                // applying.
                get { return State == CircleState.Normal ? m_colour : ApplicationColours.Instance.GetLightColor(m_colour); }
                set { m_colour = value; }
            }

            public Color ColourLight
            {
                // Derived from ColourNormal, so the gradient's light end also brightens when the
                // dot is hovered or pressed.
                get { return ApplicationColours.Instance.GetLightLightColor(ColourNormal); }
            }

            public CircleState State
            {
                get { return m_state; }
                set { m_state = value; }
            }

            public bool Selected
            {
                get { return m_selected; }
                set { m_selected = value; }
            }

            #endregion

            #region Public Methods
            public Color GetActualColor()
            {
                return m_colour;
            }
            #endregion

            #region Private Member Variables
            private GraphicsPath m_path = new GraphicsPath();
            private Color m_colour = Color.Black;
            private CircleState m_state;
            private bool m_selected;
            #endregion
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Number of rings, outermost first; only rings 0 to 2 are tied to a colour slot by
        /// OnCirclePressed and UpdateSelectedCircles, so any further rings draw but never select or
        /// apply a colour.
        /// </summary>
        [Browsable(true), Category("Appearance"), DefaultValue(3)]
        public int Rings
        {
            get { return m_rings; }
            set
            {
                if (m_rings == value)
                {
                    return;
                }
                m_rings = value;

                CalculateCirclePositions();
                Invalidate();
            }
        }

        [Browsable(false)]
        public List<Hsl> Colours
        {
            get { return m_colours; }
            set
            {
                m_colours = value;
                CalculateCirclePositions();
                Invalidate();
            }
        }

        #endregion

        #region Private Member Variables
        private ColourCircle[,] m_circles;
        /// <summary>
        /// Keyboard focus as a ring index and a dot index; UpdateSelectedCircles moves
        /// m_focusedCircle to the selected dot of the focused ring.
        /// </summary>
        private int m_focusedRing;
        private int m_focusedCircle;
        private int m_rings = 3;
        private List<Hsl> m_colours = new List<Hsl>();
        #endregion

        public ApplicationColourPicker()
        {
            // Twelve entries, so each dot spans 30 degrees; the three slot defaults from the
            // singleton are part of the palette, so they can be shown as selected.
            Colours.AddRange(new[] {
                ApplicationColours.Instance.BorderDefaultColour,
                new Hsl(0, 0, 100),
                new Hsl(352, 68, 80),
                new Hsl(13, 80, 55),
                new Hsl(198, 100, 13),
                new Hsl(240, 30, 60),
                new Hsl(50, 83, 69),
                new Hsl(97, 50, 33),
                ApplicationColours.Instance.ApplicationDefaultColour,
                new Hsl(358, 60, 48),
                new Hsl(220, 2, 75),
                ApplicationColours.Instance.ToolStripDefaultColour,
            });

            InitializeComponent();

            // Painting is fully custom and double-buffered, and ResizeRedraw makes every resize
            // repaint the rebuilt dots.
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);

            // Recomputes the selection and repaints whenever the shared colours change, whoever
            // changed them.
            ApplicationColours.Instance.ApplicationColoursChanged += OnApplicationColoursChanged;
        }

        [DebuggerStepThrough]
        private Hsl NewHslFromMicrosoftPaint(int h, int s, int l)
        {
            // Rescales hue from 0–239 to degrees and saturation and lightness from 0–240 to
            // percent, truncating; for example (120, 240, 120) gives Hsl(180, 100, 50).
            return new Hsl((int) (h / 239.0f * 360), (int) (s / 240.0f * 100), (int) (l / 240.0f * 100));
        }

        /// <summary>
        /// Lays the rings out from the outside in: each ring's dot radius comes from one palette
        /// entry's pie segment at the radius still free, and each inner ring starts where the
        /// previous ring's dots end.
        /// </summary>
        private void CalculateCirclePositions()
        {
            // With no rings or fewer than three colours, the layout is skipped and m_circles keeps
            // whatever it held before.
            if (Rings < 1 || Colours.Count < 3)
            {
                return;
            }

            Rectangle outerCircleRect = new Rectangle();
            // Largest square that fits, less a 5-pixel margin on each side: a 200×150 client gives
            // Width 149, and Inflate then moves the square to (5, 5) with a size of 139×139.
            outerCircleRect.Width = Math.Min(ClientRectangle.Width, ClientRectangle.Height) - 1;
            outerCircleRect.Height = outerCircleRect.Width;
            outerCircleRect.Inflate(-5, -5);

            if (m_circles != null)
            {
                foreach (ColourCircle oldCircle in m_circles)
                {
                    if (oldCircle != null)
                    {
                        oldCircle.Path.Dispose();
                    }
                }
            }

            m_circles = new ColourCircle[Rings, Colours.Count];

            double offsetRadius = 0;
            // With 12 colours, each dot gets 30 degrees.
            double anglePerSegment = 360.0 / m_colours.Count;
            double triangleSideLength = 0;
            double reverseTriangleSideLength = 0;
            double innerCircleRadius = 0;

            Rectangle circleRect = new Rectangle();

            for (int ring = 0; ring < Rings; ++ring)
            {
                if (ring == 0)
                {
                    triangleSideLength = Angles.CalculateExtendedIsoscelesTriangleSideFromPieSegment(anglePerSegment, outerCircleRect.Height / 2.0 - (2 * offsetRadius));
                    // Both lengths use the free radius r, which is the outer radius minus 2 ×
                    // offsetRadius, the diameters of the outer rings; 2·r·tan(half angle) is the
                    // segment's width at that radius, so r = 69.5 at 30 degrees gives about 37.2.
                    reverseTriangleSideLength = 2 * ((outerCircleRect.Height / 2.0 - 2 * offsetRadius) * Math.Tan(Angles.DegreesToRadians(anglePerSegment / 2.0)));
                }
                else
                {
                    reverseTriangleSideLength = 2 * ((outerCircleRect.Height / 2.0 - 2 * offsetRadius) * Math.Tan(Angles.DegreesToRadians(anglePerSegment / 2.0)));
                    // For inner rings, the slanted side is r / cos(half angle), the distance from
                    // the centre to the ends of that width; r = 69.5 gives about 72.0.
                    triangleSideLength = (outerCircleRect.Height / 2.0 - (2 * offsetRadius)) / Math.Cos(Angles.DegreesToRadians(anglePerSegment) / 2.0);
                }
                // The result is the radius used for every dot in this ring.
                innerCircleRadius = Angles.GetInscribedCircleRadiusFromIsoscelesTriangle(triangleSideLength, reverseTriangleSideLength);

                circleRect.Width = (int) (innerCircleRadius * 2.0);
                circleRect.Height = (int) (innerCircleRadius * 2.0);

                for (int circle = 0; circle < Colours.Count; ++circle)
                {
                    // Each dot starts at the top centre, with its top edge pushed inward by the
                    // diameters of the outer rings, and is then rotated into place.
                    circleRect.X = (int) (outerCircleRect.Width / 2.0 - innerCircleRadius) + outerCircleRect.Left;
                    circleRect.Y = outerCircleRect.Top + (int) (2 * offsetRadius);

                    m_circles[ring, circle] = new ColourCircle();
                    m_circles[ring, circle].Path.AddEllipse(circleRect);

                    Matrix m = new Matrix(1, 0, 0, 1, 0, 0);
                    // Rotating about the square's centre by circle × anglePerSegment keeps index 0
                    // at the top; GDI+ turns positive angles clockwise on screen, so the indices
                    // run clockwise.
                    m.RotateAt(circle * (float) anglePerSegment, new PointF(outerCircleRect.Left + outerCircleRect.Width / 2, outerCircleRect.Top + outerCircleRect.Height / 2));
                    m_circles[ring, circle].Path.Transform(m);
                    m.Dispose();

                    // Every ring gets the same palette at the same angles, so a dot's column index
                    // is its palette index in every ring.
                    m_circles[ring, circle].ColourNormal = Hsl.ToColor(Colours[circle]);
                    m_circles[ring, circle].State = ColourCircle.CircleState.Normal;
                }

                // Accumulating radii makes the next ring's top offset, 2 × offsetRadius, equal to
                // the sum of the outer rings' diameters.
                offsetRadius += innerCircleRadius;
            }
        }

        /// <summary>
        /// In each of the first three rings, marks every dot whose stored colour exactly equals
        /// that ring's slot colour. A slot colour outside the palette leaves its ring with nothing
        /// selected. Duplicate palette entries would all be selected, with focus on the last one.
        /// </summary>
        private void UpdateSelectedCircles()
        {
            int rows = Rings;
            int columns = Colours.Count;
            // Guards against a grid built for a different ring count or palette size.
            if (m_circles.Length != rows * columns)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < columns; ++col)
                {
                    switch (row)
                    {
                        case 0:
                            if (m_circles[row, col].GetActualColor() == ApplicationColours.Instance.ApplicationNormal)
                            {
                                m_circles[row, col].Selected = true;
                                // Keyboard focus on this ring follows the selected dot, so the
                                // arrow keys start from it.
                                if (row == m_focusedRing)
                                {
                                    m_focusedCircle = col;
                                }
                                continue;
                            }
                            m_circles[row, col].Selected = false;
                            break;

                        case 1:
                            if (m_circles[row, col].GetActualColor() == ApplicationColours.Instance.ToolStripNormal)
                            {
                                m_circles[row, col].Selected = true;
                                if (row == m_focusedRing)
                                {
                                    m_focusedCircle = col;
                                }
                                continue;
                            }
                            m_circles[row, col].Selected = false;
                            break;

                        case 2:
                            if (m_circles[row, col].GetActualColor() == ApplicationColours.Instance.BorderNormal)
                            {
                                m_circles[row, col].Selected = true;
                                if (row == m_focusedRing)
                                {
                                    m_focusedCircle = col;
                                }
                            }
                            else
                            {
                                m_circles[row, col].Selected = false;
                            }
                            break;
                    }
                }
            }
        }

        private void OnCirclePressed(int ring, Color colour)
        {
            // Ring 0, the outermost, maps to the application colour, ring 1 to the toolstrip
            // colour and ring 2 to the border colour; any other ring index does nothing.
            switch (ring)
            {
                case 0:
                    ApplicationColours.Instance.ApplicationNormal = colour;
                    break;
                case 1:
                    ApplicationColours.Instance.ToolStripNormal = colour;
                    break;
                case 2:
                    ApplicationColours.Instance.BorderNormal = colour;
                    break;
            }
        }

        private void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            UpdateSelectedCircles();

            Invalidate();
        }

        #region Event Handlers
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            // Shows the initial selection from the singleton's current colours.
            UpdateSelectedCircles();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            CalculateCirclePositions();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only the left button picks a colour.
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
            {
                return;
            }

            int rows = Rings;
            int columns = Colours.Count;
            if (m_circles.Length != rows * columns)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < columns; ++col)
                {
                    // Hit-tests against the exact dot outline, not its bounds; every dot under the
                    // pointer is pressed and all other dots go back to Normal.
                    if (m_circles[row, col].Path.IsVisible(e.Location))
                    {
                        PressCircle(row, col);
                        continue;
                    }
                    m_circles[row, col].State = ColourCircle.CircleState.Normal;
                }
            }

            Invalidate();
        }

        /// <summary>
        /// Applies the dot's stored colour, not its lightened display colour, then shows the dot as
        /// pressed; mouse up or the next focus move clears the pressed state.
        /// </summary>
        private void PressCircle(int ring, int circle)
        {
            OnCirclePressed(ring, m_circles[ring, circle].GetActualColor());

            m_circles[ring, circle].State = ColourCircle.CircleState.Pressed;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);

            if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
            {
                return;
            }

            int rows = Rings;
            int columns = Colours.Count;
            if (m_circles.Length != rows * columns)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < columns; ++col)
                {
                    // Clears pressed and hover shading, then re-derives the selection so it picks
                    // up the colour applied on mouse down.
                    m_circles[row, col].State = ColourCircle.CircleState.Normal;
                }
            }

            UpdateSelectedCircles();

            Invalidate();
        }

        /// <summary>
        /// Shows keyboard focus by giving only the focused dot the Hover state, which lightens its
        /// fill.
        /// </summary>
        private void FocusCircle()
        {
            int rows = Rings;
            int columns = Colours.Count;
            if (m_circles.Length != rows * columns)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < columns; ++col)
                {
                    m_circles[row, col].State = ColourCircle.CircleState.Normal;
                }
            }

            m_circles[m_focusedRing, m_focusedCircle].State = ColourCircle.CircleState.Hover;

            Invalidate();
        }

        private void SelectNextCircleClockwise()
        {
            // Wraps from the last palette index back to 0.
            if (m_focusedCircle + 1 >= m_colours.Count)
            {
                m_focusedCircle = 0;
            }else
            {
                ++m_focusedCircle;
            }

            FocusCircle();
        }

        private void SelectNextCircleAntiClockwise()
        {
            if (m_focusedCircle - 1 < 0)
            {
                // Wraps from index 0 to the last palette index.
                m_focusedCircle = m_colours.Count - 1;
            }
            else
            {
                --m_focusedCircle;
            }

            FocusCircle();
        }

        private void SelectNextInnerRing()
        {
            // Stops at the innermost ring without refreshing; m_focusedCircle is kept, so focus
            // moves to the same angle in the new ring.
            if (m_focusedRing + 1 < m_rings)
            {
                ++m_focusedRing;
                FocusCircle();
            }
        }

        private void SelectNextOuterRing()
        {
            // Stops at ring 0 but refreshes the focus display either way.
            if(m_focusedRing - 1 >= 0)
            {
                --m_focusedRing;
            }
            FocusCircle();
        }

        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            FocusCircle();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true consumes the arrow keys and Enter, so the form does not use them to
            // move focus between controls.
            switch (keyData)
            {
                case Keys.Left: // rotate left
                    SelectNextCircleClockwise();
                    return true;

                case Keys.Right: // rotate right
                    SelectNextCircleAntiClockwise();
                    return true;

                case Keys.Up: // go in
                    SelectNextInnerRing();
                    return true;

                case Keys.Down: // go out
                    SelectNextOuterRing();
                    return true;

                // Enter applies the focused dot's colour in the same way as a click.
                case Keys.Return: // select

                    PressCircle(m_focusedRing, m_focusedCircle);
                    return true;
                default:
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            
            int rows = Rings;
            int columns = Colours.Count;
            if(m_circles.Length != rows * columns)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < columns; ++col)
                {
                    if (m_circles[row, col].Path.IsVisible(e.Location))
                    {
                        // Dragging with the left button held only shows the pressed look; a colour
                        // is applied only on mouse down.
                        if ((e.Button & MouseButtons.Left) == MouseButtons.Left)
                        {
                            m_circles[row, col].State = ColourCircle.CircleState.Pressed;
                        }
                        else
                        {
                            m_circles[row, col].State = ColourCircle.CircleState.Hover;
                        }
                        continue;
                    }

                    m_circles[row, col].State = ColourCircle.CircleState.Normal;
                }
            }

            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Nothing is drawn until a size change has built the dots.
            if (m_circles == null)
            {
                return;
            }

            int rows = Rings;
            int columns = Colours.Count;

            if (m_circles.Length != rows * columns)
            {
                throw new Exception("Invalid number of elements!");
            }

            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < columns; ++col)
                {
                    // draw circle
                    e.Graphics.SmoothingMode = SmoothingMode.None;

                    // draw colour
                    Color c1 = m_circles[row, col].ColourNormal;
                    Color c2 = m_circles[row, col].ColourLight;

                    // Fills the dot's bounding rectangle with a vertical gradient clipped to the
                    // dot's outline: light at the top, blending to the plain colour at the middle
                    // and staying plain below.
                    Rectangle bounds = Rectangle.Round(m_circles[row, col].Path.GetBounds());

                    // The previous clip is restored after each dot, so later drawing is not
                    // confined to this dot.
                    Region oldClip = e.Graphics.Clip;

                    using (Region clip = new Region(m_circles[row, col].Path))
                    {
                        e.Graphics.Clip = clip;
                    }

                    using (LinearGradientBrush lgb = new LinearGradientBrush(bounds, Color.Black, Color.Black, LinearGradientMode.Vertical))
                    {
                        lgb.InterpolationColors = new ColorBlend
                        {
                            Colors = new[] { c2, c1, c1 },
                            Positions = new[] { 0f, 0.5f, 1f }
                        };
                        e.Graphics.FillRectangle(lgb, bounds);
                    }

                    e.Graphics.Clip = oldClip;
                    oldClip.Dispose();

                    // draw border
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    // Selected dots skip the thin border, because the second pass draws a thick
                    // outline instead.
                    if (m_circles[row, col].Selected == false)
                    {
                        using (Pen p = new Pen(ApplicationColours.Instance.BorderNormal))
                        {
                            e.Graphics.DrawPath(p, m_circles[row, col].Path);
                        }
                    }
                }
            }

            // white outline to show selection, or a border-coloured outline to indicate the mouse is pressed above it
            for (int row = 0; row < rows; ++row)
            {
                // Runs as a separate pass after all fills, so dots painted later cannot cover
                // these thick outlines.
                for (int col = 0; col < columns; ++col)
                {
                    if (m_circles[row, col].Selected == true)
                    {
                        using (Pen p = new Pen(Color.White, 3))
                        {
                            e.Graphics.DrawPath(p, m_circles[row, col].Path);
                        }
                    }
                    else if (m_circles[row, col].State == ColourCircle.CircleState.Pressed)
                    {
                        using (Pen p = new Pen(ApplicationColours.Instance.BorderNormal, 3))
                        {
                            e.Graphics.DrawPath(p, m_circles[row, col].Path);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the current cursor position to client coordinates and returns the ring of the
        /// first dot under it, or -1 when the cursor is over no dot.
        /// </summary>
        public int GetRingIndex()
        {
            int rows = Rings;
            int columns = Colours.Count;
            if (m_circles.Length != rows * columns)
            {
                throw new Exception("Invalid number of elements!");
            }

            Point pt = PointToClient(Cursor.Position);

            for (int row = 0; row < rows; ++row)
            {
                for (int col = 0; col < columns; ++col)
                {
                    if (m_circles[row, col].Path.IsVisible(pt))
                    {
                        return row;
                    }
                }
            }

            return -1;
        }
        #endregion


        #region Windows Designer Code

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (disposing)
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= OnApplicationColoursChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AutoScaleMode None keeps the layout in raw pixels; the accessible name comes from the
        /// string resources.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // ApplicationColourPicker
            // 
            AccessibleName = Sr.GetString("ColourOptionsForm_colourPicker_ToolTip");
            AccessibleRole = AccessibleRole.Window;
            AutoScaleMode = AutoScaleMode.None;
            Name = "ApplicationColourPicker";
            ResumeLayout(false);

        }
        #endregion
    }
}
