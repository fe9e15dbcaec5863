/*
 * A text-only button that draws its Text, optionally with an offset shadow, using a font and
 * colors chosen per display state (normal, hover, pressed). ResizeControl is the hub: font, text,
 * size, AutoSize, the state fonts, Shadow and ShadowOffset all lead to it. With AutoSize on, it
 * sizes the control to the largest text extent among the state fonts. It also refreshes
 * m_textArea, the rectangle OnPaint lays the text out in. OnPaint fills the back color, draws the
 * shadow copy, draws the main text over it, lets the base paint, then adds a border.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;
using System.Windows.Forms;

namespace Evdador.Forms
{
    [ToolboxItem(true), Designer(typeof(TextButtonDesigner)), ToolboxBitmap(typeof(TextButton), "TextButton.bmp")]
    public class TextButton : ButtonBase
    {
        #region Static Methods

        /// <summary>
        /// Pixels added to the measured text width and height when auto-sizing.
        /// </summary>
        private const int TextBorder = 3;

        #endregion Static Methods

        #region Variable Declarations

        /// <summary>
        /// Null means the matching getter returns Font instead.
        /// </summary>
        private Font m_hoverFont;
        private Font m_pressedFont;

        /// <summary>
        /// Color.Empty means the matching getter returns ForeColor instead.
        /// </summary>
        private Color m_hoverForeColor;
        private Color m_pressedForeColor;

        private bool m_shadow;

        /// <summary>
        /// Split into horizontal and vertical StringAlignment values both when measuring and when
        /// drawing.
        /// </summary>
        private ContentAlignment m_textAlign = ContentAlignment.MiddleCenter;

        private Color m_shadowColor = Color.Gray;
        private Color m_hoverShadowColor = Color.Gray;
        private Color m_pressedShadowColor = Color.Gray;
        /// <summary>
        /// Distance in pixels, applied to both x and y, between text and shadow; its sign decides
        /// which of the two is pushed down-right. Zero is never stored.
        /// </summary>
        private int m_shadowOffset = 1;

        /// <summary>
        /// Layout rectangle OnPaint uses for both the text and its shadow; ResizeControl resets it
        /// to the client rectangle.
        /// </summary>
        private Rectangle m_textArea;

        /// <summary>
        /// Applied only when AutoSize is off.
        /// </summary>
        private StringTrimming m_stringTrimming;

        /// <summary>
        /// Offset in effect before the latest ShadowOffset change. ResizeControl compares its sign
        /// with the current one to move the control when the shadow switches sides.
        /// </summary>
        private int m_previousShadowOffset = 1;

        #endregion Variable Declarations

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TextButton"/> class.
        /// </summary>
        public TextButton()
        {
            // Double buffering lets the background, shadow and text reach the screen in one step;
            // auto-sizing is on by default.
            this.DoubleBuffered = true;
            this.AutoSize = true;
        }

        #endregion Constructors

        #region Public Methods

        /// <summary>
        /// Without AutoSize, the size is left alone and only a repaint is requested. With it, the
        /// text is measured unwrapped in Font, HoverFont and PressedFont. The largest width and
        /// largest height, taken separately, are truncated and padded by TextBorder, so the size
        /// never changes between states. Example: extents 40.7x13.2 and 44.1x14.8 give 44+3 by
        /// 14+3, which is 47x17.
        /// </summary>
        private void ResizeControl()
        {
            m_textArea = this.ClientRectangle;

            if (!AutoSize)
            {
                Invalidate();
                return;
            }
            // The graphics object is used only for measuring and is disposed at the end of the
            // block.
            using (Graphics graphics = this.CreateGraphics())
            {
                StringFormat stringFormat = new StringFormat();

                if (AutoSize)
                    stringFormat.FormatFlags = StringFormatFlags.NoWrap;

                StringAlignment horizontalAlign, verticalAlign;
                GetStringAlignmentFromContentAlignment(out horizontalAlign, out verticalAlign, TextAlign);
                stringFormat.Alignment = horizontalAlign;
                stringFormat.LineAlignment = verticalAlign;

                // Measuring from a point rather than inside a rectangle gives the unconstrained
                // single-line extent of the text.
                SizeF fontZeroSize = graphics.MeasureString(this.Text, this.Font, new Point(0, 0), stringFormat);
                SizeF hoverZeroSize = graphics.MeasureString(this.Text, this.HoverFont, new Point(0, 0), stringFormat);
                SizeF pressedZeroSize = graphics.MeasureString(this.Text, this.PressedFont, new Point(0, 0), stringFormat);
                stringFormat.Dispose();

                SizeF zeroSize = new SizeF(fontZeroSize);

                if (hoverZeroSize.Width > zeroSize.Width)
                    zeroSize.Width = hoverZeroSize.Width;

                if (hoverZeroSize.Height > zeroSize.Height)
                    zeroSize.Height = hoverZeroSize.Height;

                if (pressedZeroSize.Width > zeroSize.Width)
                    zeroSize.Width = pressedZeroSize.Width;

                if (pressedZeroSize.Height > zeroSize.Height)
                    zeroSize.Height = pressedZeroSize.Height;

                // Setting Width and Height raises SizeChanged, which leads back here; the
                // m_allowSize flag in OnSizeChanged stops that from recursing.
                this.Width = (int)zeroSize.Width + TextButton.TextBorder;
                this.Height = (int)zeroSize.Height + TextButton.TextBorder;

                // The shadow needs |offset| extra pixels on each axis. When the offset's sign
                // flips, the control also moves by |offset|: up-left when going from positive to
                // negative, down-right the other way. Example: changing offset 1 to -2 shifts Left
                // and Top by -2 and grows both dimensions by 2.
                if (Shadow)
                {
                    int offsetIncrement = Math.Abs(ShadowOffset);

                    if (m_previousShadowOffset > 0 && ShadowOffset < 0)
                    {
                        this.Left -= offsetIncrement;
                        this.Top -= offsetIncrement;
                    }
                    else if (m_previousShadowOffset < 0 && ShadowOffset > 0)
                    {
                        this.Left += offsetIncrement;
                        this.Top += offsetIncrement;
                    }
                    // Recorded here as well, so a later resize with the same sign does not move
                    // the control again.
                    m_previousShadowOffset = ShadowOffset;

                    this.Width += offsetIncrement;
                    this.Height += offsetIncrement;
                }
                // Read again after resizing so the text area matches the final size.
                m_textArea = this.ClientRectangle;
            }
        }

        /// <summary>
        /// Maps the left, centre and right columns to Near, Center and Far horizontally, and the
        /// top, middle and bottom rows to Near, Center and Far vertically. Any value outside the
        /// nine named ones is centred both ways.
        /// </summary>
        void GetStringAlignmentFromContentAlignment(out StringAlignment horizontal, out StringAlignment vertical, ContentAlignment contentAlignment)
        {
            switch (contentAlignment)
            {
                case ContentAlignment.BottomCenter:
                    horizontal = StringAlignment.Center;
                    vertical = StringAlignment.Far;
                    break;

                case ContentAlignment.BottomLeft:
                    horizontal = StringAlignment.Near;
                    vertical = StringAlignment.Far;
                    break;

                case ContentAlignment.BottomRight:
                    horizontal = StringAlignment.Far;
                    vertical = StringAlignment.Far;
                    break;

                case ContentAlignment.MiddleCenter:
                    horizontal = StringAlignment.Center;
                    vertical = StringAlignment.Center;
                    break;

                case ContentAlignment.MiddleLeft:
                    horizontal = StringAlignment.Near;
                    vertical = StringAlignment.Center;
                    break;

                case ContentAlignment.MiddleRight:
                    horizontal = StringAlignment.Far;
                    vertical = StringAlignment.Center;
                    break;

                case ContentAlignment.TopCenter:
                    horizontal = StringAlignment.Center;
                    vertical = StringAlignment.Near;
                    break;

                case ContentAlignment.TopLeft:
                    horizontal = StringAlignment.Near;
                    vertical = StringAlignment.Near;
                    break;

                case ContentAlignment.TopRight:
                    horizontal = StringAlignment.Far;
                    vertical = StringAlignment.Near;
                    break;

                default:
                    horizontal = StringAlignment.Center;
                    vertical = StringAlignment.Center;
                    break;
            }
        }

        /// <summary>
        /// Picks the font for the current display state, with Font for any other state. HoverFont
        /// and PressedFont already fall back to Font when unset, so this never returns a missing
        /// font for those states.
        /// </summary>
        Font GetCurrentFont()
        {
            switch (State)
            {
                case DisplayState.Normal:
                    return Font;

                case DisplayState.Hover:
                    return HoverFont;

                case DisplayState.Pressed:
                    return PressedFont;

                default:
                    return Font;
            }
        }

        /// <summary>
        /// Same state switch for the text color; the hover and pressed getters fall back to
        /// ForeColor.
        /// </summary>
        Color GetCurrentForeColor()
        {
            switch (State)
            {
                case DisplayState.Normal:
                    return ForeColor;

                case DisplayState.Hover:
                    return HoverForeColor;

                case DisplayState.Pressed:
                    return PressedForeColor;

                default:
                    return ForeColor;
            }
        }

        /// <summary>
        /// Same state switch for the shadow color, which the setters keep from being Color.Empty.
        /// </summary>
        Color GetCurrentShadowColor()
        {
            switch (State)
            {
                case DisplayState.Normal:
                    return ShadowColor;

                case DisplayState.Hover:
                    return HoverShadowColor;

                case DisplayState.Pressed:
                    return PressedShadowColor;

                default:
                    return ShadowColor;
            }
        }

        /// <summary>
        /// Fills with BackColor alone, whatever the display state.
        /// </summary>
        protected virtual void PaintBackground(System.Drawing.Graphics graphics)
        {
            using (SolidBrush backBrush = new SolidBrush(this.BackColor))
            {
                graphics.FillRectangle(backBrush, this.ClientRectangle);
            }
        }

        /// <summary>
        /// Only FixedSingle draws. One pixel is taken off width and height so the right and bottom
        /// lines of the one-pixel pen stay inside the client area.
        /// </summary>
        protected virtual void PaintBorder(System.Drawing.Graphics graphics)
        {
            if (this.BorderStyle != BorderStyle.FixedSingle)
            {
                return;
            }

            using (Pen borderPen = new Pen(this.BorderColor))
            {
                Rectangle r = this.ClientRectangle;
                r.Width -= 1;
                r.Height -= 1;
                graphics.DrawRectangle(borderPen, r);
            }
        }

        /// <summary>
        /// Draws the shadow and text in the current state's font and colors inside m_textArea, the
        /// rectangle set by ResizeControl.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            this.PaintBackground(e.Graphics);

            StringFormat stringFormat = new StringFormat();
            // AutoSize keeps the text on the single line it was measured on. Otherwise wrapping is
            // allowed unless a trimming mode is set, which turns wrapping off so the trimming acts
            // on one line.
            if (AutoSize)
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
            else if (StringTrimming != StringTrimming.None)
            {
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;
                stringFormat.Trimming = StringTrimming;
            }

            StringAlignment horizontalAlign, verticalAlign;
            GetStringAlignmentFromContentAlignment(out horizontalAlign, out verticalAlign, TextAlign);
            stringFormat.Alignment = horizontalAlign;
            stringFormat.LineAlignment = verticalAlign;

            // Both rectangles start as the full text area; the one that is not moved keeps its
            // origin.
            Rectangle textArea = m_textArea;
            Rectangle shadowTextArea = m_textArea;
            int offsetIncrement;

            // A positive offset moves the shadow down-right of the text; a negative one moves the
            // text down-right instead, leaving the shadow up-left. Either way the pushed copy uses
            // the room ResizeControl added. Example: offset -2 draws the text at (2,2) and the
            // shadow at (0,0).
            if (Shadow)
            {
                offsetIncrement = Math.Abs(ShadowOffset);
                //draw the shadow text first
                //need to colaesce the two areas so they are not overwriting each other
                if (ShadowOffset < 0)
                {
                    textArea.X += offsetIncrement;
                    textArea.Y += offsetIncrement;
                }
                else
                {
                    shadowTextArea.X += offsetIncrement;
                    shadowTextArea.Y += offsetIncrement;
                }
            }

            // One font serves both the shadow and the text so their glyphs line up.
            Font fontToUse = GetCurrentFont();

            //draw the shadow text
            if (Shadow)
            {
                // The shadow is drawn first, so the main text is painted over it where the two
                // overlap.
                using (SolidBrush shadowTextBrush = new SolidBrush(GetCurrentShadowColor()))
                {
                    e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
                    e.Graphics.DrawString(Text, fontToUse, shadowTextBrush, shadowTextArea, stringFormat);
                }
            }

            //draw the control text
            using (SolidBrush textBrush = new SolidBrush(GetCurrentForeColor()))
            {
                e.Graphics.TextRenderingHint = TextRenderingHint.SystemDefault;
                e.Graphics.DrawString(Text, fontToUse, textBrush, textArea, stringFormat);
            }
            // Released once both strings have been drawn.
            stringFormat.Dispose();

            // Base painting follows the text, and the border is drawn last.
            base.OnPaint(e);
            this.PaintBorder(e.Graphics);
        }

        /// <summary>
        /// Recalculates the size of the control when the font changes.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            ResizeControl();
        }

        /// <summary>
        /// Recalculates the size of the control when the text changes.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            ResizeControl();
        }

        /// <summary>
        /// Re-entry guard: it is false while OnSizeChanged runs, so size changes made by
        /// ResizeControl are ignored, base SizeChanged handling included.
        /// </summary>
        bool m_allowSize = true;
        protected override void OnSizeChanged(EventArgs e)
        {
            if (!m_allowSize)
                return;

            m_allowSize = false;

            base.OnSizeChanged(e);
            ResizeControl();

            m_allowSize = true;
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Gets or sets whether the button is to auto size.
        /// </summary>
        [Localizable(false), DefaultValue(true), Browsable(true)]
        [Category("Layout"), DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        [Description("Enables automatic resizing based on font size. Note that this is only valid for button controls that do not wrap text.")]
        public new bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            // The value itself is stored by the base class. A change reruns ResizeControl, which
            // measures the text when AutoSize is on and otherwise just repaints.
            set
            {
                if (base.AutoSize == value)
                    return;

                base.AutoSize = value;
                ResizeControl();
            }
        }

        /// <summary>
        /// Gets or sets the text alignment for the control.
        /// </summary>
        [DefaultValue(typeof(ContentAlignment), "MiddleCenter"), Browsable(true)]
        [Category("Appearance")]
        [Description("Determines the position of the text within the button.")]
        public ContentAlignment TextAlign
        {
            get
            {
                return m_textAlign;
            }
            set
            {
                if (m_textAlign == value)
                    return;

                // Only repaints; the control size is not recomputed here.
                m_textAlign = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the font to use when the mouse is over the button.
        /// </summary>
        [Category("Appearance")]
        [Description("The font to use when the mouse is over the button.")]
        [Browsable(true)]
        public Font HoverFont
        {
            get
            {
                // Falls back to Font while no hover font has been set.
                return null != m_hoverFont ? m_hoverFont : Font;
            }
            set
            {
                m_hoverFont = value;

                // Assigning null stores the Font in effect at that moment, so from then on the
                // getter returns that font even if Font changes later.
                if (null == m_hoverFont)
                    m_hoverFont = Font;

                ResizeControl();
            }
        }

        /// <summary>
        /// Gets or sets the font to use when the button has been pressed.
        /// </summary>
        [Category("Appearance")]
        [Description("The font to use when the button has been pressed.")]
        [Browsable(true)]
        public Font PressedFont
        {
            get
            {
                return null != m_pressedFont ? m_pressedFont : Font;
            }
            set
            {
                m_pressedFont = value;

                // Null is handled as in HoverFont: the Font in effect now is stored.
                if (null == m_pressedFont)
                    m_pressedFont = Font;

                ResizeControl();
            }
        }

        /// <summary>
        /// Gets or sets the foreground color to use when the mouse is over the button.
        /// </summary>
        [Category("Appearance")]
        [Description("The foreground color to use when the mouse is over the button.")]
        [Browsable(true)]
        public Color HoverForeColor
        {
            get
            {
                // Color.Empty reads as ForeColor.
                return m_hoverForeColor != Color.Empty ? m_hoverForeColor : ForeColor;
            }
            set
            {
                m_hoverForeColor = value;

                // Assigning Color.Empty stores the current ForeColor, fixing the hover color at
                // that value.
                if (m_hoverForeColor == Color.Empty)
                    m_hoverForeColor = ForeColor;
            }
        }

        /// <summary>
        /// Gets or sets the foreground color to use when the button has been pressed.
        /// </summary>
        [Description("The foreground color to use when the button has been pressed.")]
        [Category("Appearance")]
        [Browsable(true)]
        public Color PressedForeColor
        {
            get
            {
                return m_pressedForeColor != Color.Empty ? m_pressedForeColor : ForeColor;
            }
            set
            {
                m_pressedForeColor = value;

                // As with the hover color, Color.Empty stores the current ForeColor.
                if (m_pressedForeColor == Color.Empty)
                    m_pressedForeColor = ForeColor;
            }
        }

        /// <summary>
        /// Gets or sets whether a shadow is applied to the text.
        /// </summary>
        [DefaultValue(false), Browsable(true)]
        [Category("Appearance")]
        [Description("Determines whether a shadow is applied to the text.")]
        public bool Shadow
        {
            get
            {
                return m_shadow;
            }
            set
            {
                // Turning the shadow on or off changes the room the text needs, so the control is
                // resized.
                if (m_shadow == value)
                    return;

                m_shadow = value;
                ResizeControl();
            }
        }

        /// <summary>
        /// Gets or sets the color of the shadow.
        /// </summary>
        [DefaultValue(typeof(Color), "Gray"), Browsable(true)]
        [Category("Appearance")]
        [Description("Determines the color of the shadow.")]
        public Color ShadowColor
        {
            get
            {
                return m_shadowColor;
            }
            set
            {
                if (m_shadowColor == value)
                    return;

                m_shadowColor = value;

                // Color.Empty is replaced by Gray. The control repaints only while a shadow is
                // shown, since the color is not drawn otherwise.
                if (m_shadowColor == Color.Empty)
                    m_shadowColor = Color.Gray;

                if (Shadow)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the color of the shadow when the mouse is over the button.
        /// </summary>
        [DefaultValue(typeof(Color), "Gray"), Browsable(true)]
        [Category("Appearance")]
        [Description("Determines the color of the shadow when the mouse is over the button.")]
        public Color HoverShadowColor
        {
            get
            {
                return m_hoverShadowColor;
            }
            set
            {
                if (m_hoverShadowColor == value)
                    return;

                m_hoverShadowColor = value;

                // Color.Empty is replaced by Gray, as for ShadowColor.
                if (m_hoverShadowColor == Color.Empty)
                    m_hoverShadowColor = Color.Gray;

                if (Shadow)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the color of the shadow when the button has been pressed.
        /// </summary>
        [DefaultValue(typeof(Color), "Gray"), Browsable(true)]
        [Category("Appearance")]
        [Description("Determines the color of the shadow when the button has been pressed.")]
        public Color PressedShadowColor
        {
            get
            {
                return m_pressedShadowColor;
            }
            set
            {
                if (m_pressedShadowColor == value)
                    return;

                m_pressedShadowColor = value;

                // Color.Empty is replaced by Gray, as for ShadowColor.
                if (m_pressedShadowColor == Color.Empty)
                    m_pressedShadowColor = Color.Gray;

                if (Shadow)
                    Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the shadow offset.
        /// </summary>
        [DefaultValue(1), RefreshProperties(RefreshProperties.All), Browsable(true)]
        [Category("Appearance")]
        [Description("The offset of the position to draw the shadow text.")]
        public int ShadowOffset
        {
            get
            {
                return m_shadowOffset;
            }
            set
            {
                if (m_shadowOffset == value)
                    return;

                // Zero turns the shadow off and leaves the stored offset as it was, so the offset
                // is never zero.
                if (value == 0)
                {
                    Shadow = false;
                    return;
                }

                // The old offset is saved before being overwritten so ResizeControl can detect a
                // change of sign.
                m_previousShadowOffset = m_shadowOffset;
                m_shadowOffset = value;

                ResizeControl();
            }
        }

        /// <summary>
        /// Gets or sets how to trim characters from a string that does not completely fit into a layout shape.
        /// </summary>
        [Category("Appearance"), DefaultValue(typeof(StringTrimming), "None"), Browsable(true)]
        [Description("Specifies how to trim characters from a string that does not completely fit into a layout shape.")]
        public StringTrimming StringTrimming
        {
            get
            {
                return m_stringTrimming;
            }
            set
            {
                // Read only by OnPaint, and only when AutoSize is off.
                m_stringTrimming = value;
            }
        }

        #endregion Public Properties
    }
}
