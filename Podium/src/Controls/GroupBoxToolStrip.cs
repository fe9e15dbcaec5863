/*
 * Lays out a gradient title bar that holds a clickable title button followed by a single row of
 * child controls, and can size its own width to fit that row. Each added child must implement
 * IGroupBoxToolStripControl, and its SizeChanged event is hooked so the row is rearranged whenever
 * a child resizes. A change to the title text also triggers the rearrangement. Title clicks are
 * raised again as TitleClick. Setting DisabledText marks the title as disabled, which TitleEnabled
 * and SetToolTip both check. Fonts follow the application-wide font and are applied to the title
 * button in its normal, hover and pressed states.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evdador.Forms;


namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Represents a <see cref="GradientToolStrip"/> providing a title bar using a <see cref="ToolStripTitleButton"/>
    /// and arranging its child controls in a row beside the title.
    /// </summary>
    [DefaultEvent("TitleClick")]
    [DefaultProperty("Title")]
    internal class GroupBoxToolStrip : GradientToolStrip
    {
        #region Static Data Members
        private const int TextBorder = 3;
        #endregion // Static Data Members

        #region Data Members

        private IContainer components = null;
        private ToolStripTitleButton titleButton;

        #endregion // Data Members

        #region Events

        /// <summary>
        /// Backing delegate for TitleClick. It is null while no handler is attached.
        /// </summary>
        private EventHandler titleClick;
        /// <summary>
        /// Occurs when the title button is clicked.
        /// </summary>
        [Category("Action")]
        [Browsable(true)]
        [Description("Occurs when the title button is clicked.")]
        public event EventHandler TitleClick
        {
            // Synchronized add and remove take a lock on this instance, so concurrent subscribers
            // cannot lose each other's handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { titleClick += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { titleClick -= value; }
        }

        #endregion // Events

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether the control resizes to fit its contents.
        /// </summary>
        [Browsable(true)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }

        /// <summary>
        /// Gets or sets the text associated with the title button.
        /// </summary>
        [Category("Appearance")]
        [Description("The text associated with the title button.")]
        [Browsable(true)]
        public string Title
        {
            get { return titleButton.Text; }
            set { titleButton.Text = value; }
        }

        /// <summary>
        /// Gets or sets the text associated with a button when it is disabled.
        /// </summary>
        [Browsable(true)]
        [DefaultValue("")]
        [Category("Appearance")]
        [Description("The text associated with a button when it is disabled.")]
        public string DisabledText
        {
            get { return titleButton.DisabledText; }
            set { titleButton.DisabledText = value; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// If DisabledText is set for titleButton then title is considered disabled.
        /// </summary>
        [Browsable(false)]
        public bool TitleEnabled
        {
            // The title counts as enabled only while DisabledText is null or empty.
            get { return string.IsNullOrEmpty(DisabledText); }
        }
        #endregion // Properties
        /// <summary>
        /// Row width computed by the last ArrangeButtons call. It is -1 until that method first
        /// runs.
        /// </summary>
        private int m_width = -1;

        public GroupBoxToolStrip()
        {
            InitializeComponent();
            // The font is applied once right away, so the control starts with the application font
            // rather than waiting for the first change.
            ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
            SetFonts();
        }

        private void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            SetFonts();
        }

        private void SetFonts()
        {
            Font = ApplicationFonts.Instance.Font;
            titleButton.Font = this.Font;
            titleButton.HoverFont = this.Font;
            titleButton.PressedFont = this.Font;
        }

        /// <see cref="TitleClick"/>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void titleButton_Click(object sender, EventArgs e)
        {
            // The null check covers the case where nobody has subscribed, since invoking a null
            // delegate would throw.
            if (titleClick != null)
            {
                titleClick(sender, e);
            }
        }

        private void titleButton_TextChanged(object sender, EventArgs e)
        {
            // Switching AutoSize on and then off makes the button fit its width to the new text.
            // The saved height is then restored, so the title stays at a fixed height. The row is
            // rearranged because the title's right edge has moved.
            int height = titleButton.Height;
            titleButton.AutoSize = true;
            titleButton.AutoSize = false;
            titleButton.Height = height;
            ArrangeButtons();
        }


        /// <summary>
        /// Sets the tool tip of the title button, clearing it when the title is disabled.
        /// </summary>
        public void SetToolTip(EnabledToolTip toolTip, string text)
        {
            if (toolTip == null)
            {
                throw new ArgumentNullException("toolTip");
            }

            // This uses the same rule as TitleEnabled, so a disabled title never shows the normal
            // tool tip text.
            if (string.IsNullOrEmpty(titleButton.DisabledText))
            {
                toolTip.SetToolTip(titleButton, text);
            }
            else
            {
                // Clear the tooltip. This is needed if the tooltip is shared with other controls.
                toolTip.SetToolTip(titleButton, null);
            }
        }

        public void ShowDisabledTextToolTip(DisabledToolTip toolTip)
        {
            toolTip.Show(titleButton);
        }

        private StringFormat GetStringFormatFromTitleButton()
        {
            StringFormat tempStringFormat = new StringFormat();
            switch (titleButton.TextAlign)
            {
                case ContentAlignment.BottomCenter:
                    tempStringFormat.Alignment = StringAlignment.Center;
                    tempStringFormat.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.BottomLeft:
                    tempStringFormat.Alignment = StringAlignment.Near;
                    tempStringFormat.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.BottomRight:
                    tempStringFormat.Alignment = StringAlignment.Far;
                    tempStringFormat.LineAlignment = StringAlignment.Far;
                    break;
                case ContentAlignment.MiddleCenter:
                    tempStringFormat.Alignment = StringAlignment.Center;
                    tempStringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleLeft:
                default:
                    tempStringFormat.Alignment = StringAlignment.Near;
                    tempStringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.MiddleRight:
                    tempStringFormat.Alignment = StringAlignment.Far;
                    tempStringFormat.LineAlignment = StringAlignment.Center;
                    break;
                case ContentAlignment.TopCenter:
                    tempStringFormat.Alignment = StringAlignment.Center;
                    tempStringFormat.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopLeft:
                    tempStringFormat.Alignment = StringAlignment.Near;
                    tempStringFormat.LineAlignment = StringAlignment.Near;
                    break;
                case ContentAlignment.TopRight:
                    tempStringFormat.Alignment = StringAlignment.Far;
                    tempStringFormat.LineAlignment = StringAlignment.Near;
                    break;
            }

            if (titleButton.AutoSize)
            {
                tempStringFormat.FormatFlags = StringFormatFlags.NoWrap;
            }

            return tempStringFormat;
        }

        protected override void OnControlAdded(ControlEventArgs e)
        {
            // The base call runs first, so the ControlAdded event is raised before the type check
            // below.
            base.OnControlAdded(e);

            // The title button not being an IGroupBoxToolStripControl, simply return if we get called for him.
            if (e.Control == titleButton)
            {
                return;
            }

            // Every child other than the title must implement IGroupBoxToolStripControl, or an
            // InvalidCastException is thrown.
            if (!(e.Control is IGroupBoxToolStripControl))
            {
                throw InvalidCastException(e.Control);
            }

            // Hooking SizeChanged keeps the row packed when a child later grows or shrinks.
            e.Control.SizeChanged += new EventHandler(Control_SizeChanged);
            ArrangeButtons();
        }
	
        private void Control_SizeChanged(object sender, EventArgs e)
        {
            ArrangeButtons();
        }
		
        /// <summary>
        /// Arranges the title button and the child controls in a row.
        /// </summary>
        private void ArrangeButtons()
        {
            // Placement is cumulative along the row: each control's left margin, then its width
            // and right margin, move the cursor. For example, with zero padding, a title margin of
            // 3 and a title width of 100, the title sits at x=3 and the cursor reaches 106. A
            // child with margin 3 and width 24 then goes to x=109 and the cursor reaches 136.
            // Children are top-aligned using their own top margin, and they are visited in
            // Controls collection order.
            titleButton.Location = new Point(Padding.Left + titleButton.Margin.Left, Padding.Top + titleButton.Margin.Top);
            int left = titleButton.Right + titleButton.Margin.Right;

            foreach (Control aControl in Controls)
            {
                // If this is the title button then continue.
                if (aControl == titleButton)
                {
                    continue;
                }

                left += aControl.Margin.Left;
                aControl.Location = new Point(left, Padding.Top + aControl.Margin.Top);
                left += aControl.Width + aControl.Margin.Right;
            }

            // The right padding is added after the last control's right margin to give the total
            // width needed.
            m_width = left + Padding.Right;
            if (AutoSize)
            {
                Width = m_width;
            }
        }
		
        /// <summary>
        /// While AutoSize is on, any outside resize is answered by putting the width back to the
        /// computed row width. Setting the same width again does not raise another change.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged (e);
            if (AutoSize && m_width >= 0)
            {
                Width = m_width;
            }
        }

        /// <summary>
        /// Builds a message in the same form as the runtime's own invalid-cast message, naming both
        /// the actual type and the required type.
        /// </summary>
        private InvalidCastException InvalidCastException(object obj)
        {
            return InvalidCastException(obj, typeof(IGroupBoxToolStripControl));
        }

        private InvalidCastException InvalidCastException(object obj, Type type)
        {
            return new InvalidCastException("Unable to cast object of type '" + obj.GetType().ToString() + "' to type '" + type.ToString() + "'.");
        }
		    
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationFonts.Instance.FontChanged -= new EventHandler(ApplicationFonts_FontChanged);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.titleButton = new ToolStripTitleButton();
            this.SuspendLayout();
            // 
            // titleButton
            // 
            this.titleButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom)
                        | AnchorStyles.Left)));
            this.titleButton.AutoSize = false;
            this.titleButton.BackColor = System.Drawing.Color.Transparent;
            this.titleButton.BackColor2 = System.Drawing.Color.Transparent;
            this.titleButton.BorderColor = System.Drawing.Color.Transparent;
            this.titleButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.titleButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.titleButton.Location = new System.Drawing.Point(3, 3);
            this.titleButton.Name = "titleButton";
            this.titleButton.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.titleButton.Shadow = true;
            this.titleButton.ShadowColor = System.Drawing.Color.White;
            this.titleButton.Size = new System.Drawing.Size(100, 26);
            this.titleButton.TabIndex = 0;
            this.titleButton.Text = "Title";
            this.titleButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.titleButton.TextChanged += new System.EventHandler(this.titleButton_TextChanged);
            this.titleButton.Click += new System.EventHandler(this.titleButton_Click);
            // 
            // GroupBoxToolStrip
            // 
            this.AllowDrop = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
            this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.Controls.Add(this.titleButton);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "GroupBoxToolStrip";
            this.Size = new System.Drawing.Size(250, 32);
            this.ResumeLayout(false);

        }
        #endregion

    }
}
