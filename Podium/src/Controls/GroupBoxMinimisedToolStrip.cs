/*
 * The title strip of a minimised group box: a gradient strip holding one transparent title
 * button, sized to fit its text. A change of title is raised as TitleChanged, and
 * CalculateRequiredWidth tells the group box how wide the strip must be to show the whole title.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
    internal class GroupBoxMinimisedToolStrip : GradientToolStrip
    {
        private MinimisedToolStripTitleButton titleButton;

        /// <summary>
        /// Occurs when the title text changes.
        /// </summary>
        public event EventHandler TitleChanged;

        public GroupBoxMinimisedToolStrip()
        {
            SuspendLayout();
            titleButton = new MinimisedToolStripTitleButton();
            titleButton.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            titleButton.AutoSize = false;
            titleButton.Location = new Point(3, 3);
            titleButton.Margin = new Padding(3);
            titleButton.Name = "titleButton";
            titleButton.Size = new Size(100, 26);
            titleButton.TabStop = false;
            titleButton.Text = "Title";
            titleButton.TextAlign = ContentAlignment.MiddleLeft;
            titleButton.TextChanged += new EventHandler(titleButton_TextChanged);
            Controls.Add(titleButton);
            AutoScaleMode = AutoScaleMode.None;
            Size = new Size(250, 32);
            ResumeLayout(false);
        }

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        public string Title
        {
            get { return titleButton.Text; }
            set { titleButton.Text = value; }
        }

        /// <summary>
        /// The width needed to show the whole title, padding and margins included.
        /// </summary>
        public int CalculateRequiredWidth()
        {
            return Padding.Horizontal + titleButton.Margin.Horizontal + titleButton.Width;
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            titleButton.Font = Font;
            titleButton.HoverFont = Font;
            titleButton.PressedFont = Font;
        }

        /// <summary>
        /// Switching AutoSize on and then off fits the button's width to its text, keeping its
        /// height.
        /// </summary>
        private void FitTitleButton()
        {
            int height = titleButton.Height;
            titleButton.AutoSize = true;
            titleButton.AutoSize = false;
            titleButton.Height = height;
            titleButton.Location = new Point(Padding.Left + titleButton.Margin.Left, Padding.Top + titleButton.Margin.Top);
        }

        private void titleButton_TextChanged(object sender, EventArgs e)
        {
            FitTitleButton();
            if (TitleChanged != null)
            {
                TitleChanged(this, e);
            }
        }
    }
}
