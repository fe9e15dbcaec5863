/*
 * A button drawn from images. On each paint it fills a back color, picks the image for the current
 * display state, draws it into the padded client area, then lets the base paint and adds a border.
 * With Stretch on, the image is scaled to fit and centred. With Stretch off, the control sizes
 * itself to its images instead. The image, padding and stretch properties all route through
 * ResizeIfNotStretched and Invalidate. OnSizeChanged runs the same resize, so with Stretch off and
 * an image set, any outside size change is replaced by the image-derived size. A Mnemonic
 * character clicks the button.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;

namespace Evdador.Forms
{
    [ToolboxItem(true), Designer(typeof(ImageButtonDesigner)), ToolboxBitmap(typeof(ImageButton), "ImageButton.bmp")]
    public class ImageButton : ButtonBase
    {
        #region Variable Declarations

        private Image m_normalImage;
        private Image m_hoverImage;
        private Image m_pressedImage;

        /// <summary>
        /// Drawn in place of the state image whenever DisabledText is non-empty; it does not count
        /// toward the size ResizeIfNotStretched computes.
        /// </summary>
        private Image m_disabledImage;

        /// <summary>
        /// Compared exactly with the character passed to ProcessMnemonic; its default is the null
        /// character.
        /// </summary>
        private char m_mnemonic;

        /// <summary>
        /// Pixels kept clear on each side: OnPaint shrinks the drawing area by this much per side,
        /// and ResizeIfNotStretched adds twice it to each dimension.
        /// </summary>
        private int m_padding;

        /// <summary>
        /// Optional remap table applied to whichever image is drawn; null leaves the image colors
        /// unchanged.
        /// </summary>
        private ColorMap[] m_colorMap;

        /// <summary>
        /// True by default, so the image is fitted into the control; when false the control is
        /// sized to the images instead.
        /// </summary>
        private bool m_stretch = true;

        #endregion Variable Declarations

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageButton"/> class.
        /// </summary>
        public ImageButton()
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Acts only when Stretch is off. It sets the size to the largest width and, separately,
        /// the largest height among the normal, hover and pressed images, plus the padding on both
        /// sides. Example: normal 32x24 and hover 40x20 with padding 4 give 40x24, then 48x32.
        /// </summary>
        private void ResizeIfNotStretched()
        {
            if (!m_stretch)
            {
                Size maxSize = Size.Empty;

                if (m_normalImage != null)
                    maxSize = m_normalImage.Size;

                if (m_hoverImage != null)
                {
                    if (m_hoverImage.Size.Width > maxSize.Width)
                        maxSize.Width = m_hoverImage.Size.Width;

                    if (m_hoverImage.Size.Height > maxSize.Height)
                        maxSize.Height = m_hoverImage.Size.Height;
                }

                if (m_pressedImage != null)
                {
                    if (m_pressedImage.Size.Width > maxSize.Width)
                        maxSize.Width = m_pressedImage.Size.Width;

                    if (m_pressedImage.Size.Height > maxSize.Height)
                        maxSize.Height = m_pressedImage.Size.Height;
                }

                // Empty means none of the three images is set, so the current size is kept.
                if (maxSize != Size.Empty)
                {
                    Width = maxSize.Width + m_padding * 2;
                    Height = maxSize.Height + m_padding * 2;
                }
            }
        }

        /// <summary>
        /// Fills the whole client rectangle with the color GetCurrentBackColor returns; OnPaint
        /// calls it first so the image and border land on top.
        /// </summary>
        protected virtual void PaintBackground(System.Drawing.Graphics graphics)
        {
            Color backColor = GetCurrentBackColor();

            using (SolidBrush backBrush = new SolidBrush(backColor))
            {
                graphics.FillRectangle(backBrush, this.ClientRectangle);
            }
        }

        /// <summary>
        /// Draws only for FixedSingle. Width and height are cut by one because DrawRectangle with a
        /// one-pixel pen covers one pixel beyond the right and bottom edges, which would fall
        /// outside the client area.
        /// </summary>
        protected virtual void PaintBorder(System.Drawing.Graphics graphics)
        {
            if (this.BorderStyle != BorderStyle.FixedSingle)
            {
                return;
            }

            using (Pen borderPen = new Pen(this.GetCurrentBorderColor()))
            {
                Rectangle r = this.ClientRectangle;
                r.Width -= 1;
                r.Height -= 1;
                graphics.DrawRectangle(borderPen, r);
            }
        }

        /// <summary>
        /// Base handling runs first, then the image-derived size is applied when Stretch is off.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            ResizeIfNotStretched();
        }

        /// <summary>
        /// Paint order is back color, chosen image, base painting, then border, each drawn over the
        /// last.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            //paint the background color
            PaintBackground(e.Graphics);

            //get the image to use
            Image imageToUse = m_normalImage;

            // Area the image goes into: the client rectangle shrunk by ImagePadding on every side.
            // For example, 100x60 with padding 5 gives 90x50 at (5,5).
            Rectangle effectiveRectangle = ClientRectangle;
            effectiveRectangle.Inflate(-m_padding, -m_padding);

            //no disabled text, use the image for the current state
            if (DisabledText == string.Empty)
            {
                // Hover and pressed fall back to the normal image when their own image is null;
                // any other state keeps the normal image.
                switch (this.State)
                {
                    case DisplayState.Normal:
                        //nothing to do
                        break;
                    case DisplayState.Hover:
                        {
                            if (this.m_hoverImage == null)
                                break;
                            imageToUse = this.m_hoverImage;
                            break;
                        }
                    case DisplayState.Pressed:
                        {
                            if (this.m_pressedImage == null)
                                break;
                            imageToUse = this.m_pressedImage;
                            break;
                        }
                }
            }
            else //disabled text
            {
                // A non-empty DisabledText selects the disabled image; if that image is null, the
                // normal image is drawn.
                if (m_disabledImage != null)
                {
                    imageToUse = m_disabledImage;
                }
            }

            // With no image at all nothing is drawn here, but base painting and the border still
            // run.
            if (imageToUse != null)
            {
                // With Stretch off no fitting happens. DrawImage maps the full image onto the
                // whole padded area, so an image smaller than that area is scaled to fill it.
                if (this.Stretch)
                {
                    // Scales by the smaller of the two ratios so the whole image fits with its
                    // aspect ratio kept, then centres it. Example: area 100x50 and image 40x40
                    // give ratios 2.5 and 1.25. Scale 1.25 yields 50x50, moved right by (100-50)/2
                    // = 25 and down by 0. Larger images shrink the same way.
                    if (imageToUse.Width != effectiveRectangle.Width || imageToUse.Height != effectiveRectangle.Height)
                    {
                        float scaleWidth, scaleHeight;
                        scaleWidth = (float)effectiveRectangle.Width / (float)imageToUse.Width;
                        scaleHeight = (float)effectiveRectangle.Height / (float)imageToUse.Height;

                        float scale = Math.Min(scaleWidth, scaleHeight);
                        // The padded size is kept so the leftover space can be split evenly on
                        // both sides.
                        Size clientSize = effectiveRectangle.Size;

                        // Midpoints round away from zero, so 12.5 becomes 13 rather than the 12
                        // that banker's rounding would give.
                        effectiveRectangle.Width = (int)Math.Round(imageToUse.Width * scale, MidpointRounding.AwayFromZero);
                        effectiveRectangle.Height = (int)Math.Round(imageToUse.Height * scale, MidpointRounding.AwayFromZero);

                        effectiveRectangle.X += (clientSize.Width - effectiveRectangle.Width) / 2;
                        effectiveRectangle.Y += (clientSize.Height - effectiveRectangle.Height) / 2;
                    }
                }

                // The attributes object is disposed after drawing; it carries a remap table only
                // when ColorMap is set.
                using (ImageAttributes attributes = new ImageAttributes())
                {

                if (ColorMap != null)
                    attributes.SetRemapTable(ColorMap);

                //draw the image
                e.Graphics.DrawImage(imageToUse, effectiveRectangle, //destination (stretched to this area)
                                                                        0, 0, imageToUse.Width, imageToUse.Height, //source
                                                                        GraphicsUnit.Pixel, //source units
                                                                        attributes
                                                                        );
                }
            }

            // Base painting follows the image so whatever it draws lies over it; the border comes
            // last, on top of everything.
            base.OnPaint(e);
            PaintBorder(e.Graphics);
        }

        /// <summary>
        /// An exact match with Mnemonic clicks the button through IButtonControl and reports the
        /// key as handled; any other character goes to the base handling.
        /// </summary>
        protected override bool ProcessMnemonic(char charCode)
        {
            if (charCode == m_mnemonic)
            {
                ((IButtonControl)this).PerformClick();
                return true;
            }
            return base.ProcessMnemonic(charCode);
        }

        #endregion Public Methods

        #region Public Properties

        /// <summary>
        /// Gets or sets the color map used for drawing the image.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(true), DefaultValue(null)]
        [Description("Defines a series of colors to to replace in the image.")]
        [Category("Appearance")]
        public ColorMap[] ColorMap
        {
            get
            {
                return m_colorMap;
            }
            set
            {
                // Any assignment, even of the same array, triggers a repaint.
                m_colorMap = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the normal image.
        /// </summary>
        [Category("Appearance"), Browsable(true)]
        [Description("The normal image to be displayed.")]
        public Image NormalImage
        {
            get
            {
                return m_normalImage;
            }
            set
            {
                // Assigning the same reference returns early, skipping both the resize and the
                // repaint.
                if (m_normalImage == value)
                    return;

                m_normalImage = value;

                ResizeIfNotStretched();

                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the hover image.
        /// </summary>
        [Category("Appearance"), Browsable(true)]
        [Description("The image to be displayed when the mouse is over the button.")]
        public Image HoverImage
        {
            get
            {
                return m_hoverImage;
            }
            set
            {
                if (m_hoverImage == value)
                    return;

                m_hoverImage = value;

                ResizeIfNotStretched();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the pressed image.
        /// </summary>
        [Category("Appearance"), Browsable(true)]
        [Description("The image to be displayed when the button has been presseed.")]
        public Image PressedImage
        {
            get
            {
                return m_pressedImage;
            }
            set
            {
                if (m_pressedImage == value)
                    return;

                m_pressedImage = value;

                ResizeIfNotStretched();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the disabled image.
        /// </summary>
        [Category("Appearance"), Browsable(true)]
        [Description("The image to be displayed when the button is disabled.")]
        public Image DisabledImage
        {
            get
            {
                return m_disabledImage;
            }
            set
            {
                if (m_disabledImage == value)
                    return;

                m_disabledImage = value;

                // The disabled image does not count toward the size, yet setting it still runs the
                // resize.
                ResizeIfNotStretched();
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the mnemonic to respond to.
        /// </summary>
        [Category("Behavior"), Browsable(true)]
        [Description("The mnemonic to respond to.")]
        public char Mnemonic
        {
            get
            {
                return m_mnemonic;
            }
            set
            {
                // Only read by ProcessMnemonic, so a new value needs no repaint.
                m_mnemonic = value;
            }
        }

        /// <summary>
        /// Gets or sets the image padding.
        /// </summary>
        [Category("Appearance"), Browsable(true), DefaultValue(0)]
        [Description("Specifies the interior spacing of the button.")]
        public int ImagePadding
        {
            get
            {
                return m_padding;
            }
            set
            {
                // A new padding changes both the drawing area and, with Stretch off, the control
                // size.
                if (m_padding == value)
                    return;

                m_padding = value;

                ResizeIfNotStretched();

                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets whether the images are stretched to fit the client rectangle on paint.
        /// </summary>
        [Category("Appearance"), Browsable(true), DefaultValue(true)]
        [Description("Determines if the images are stretched to fit")]
        public bool Stretch
        {
            get
            {
                return m_stretch;
            }
            set
            {
                // Resize and repaint happen only when the value actually flips; turning Stretch
                // off sizes the control to its images at once.
                bool old = m_stretch;
                m_stretch = value;

                if (old != m_stretch)
                {
                    ResizeIfNotStretched();
                    Invalidate();
                }
            }
        }

        #endregion Public Properties
    }
}
