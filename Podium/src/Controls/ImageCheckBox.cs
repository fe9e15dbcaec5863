/*
 * Overlays a small check box on the bottom-right corner of an elliptical image button. Clicking
 * the image flips the check box, and the public Click event registers each handler on both the
 * check box and the image button. When the control gains focus, it forces the application's
 * enabled or disabled tool tip to show, depending on its Enabled state.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
    internal class ImageCheckBox : System.Windows.Forms.UserControl
    {
        #region Data Members

        private IContainer components = null;
        private GradientEllipseImageButton imageButton;
        private CheckBox checkBox;
        #endregion Data Members

        #region Public Properties
        /*
         * Since the GradientEllipseImageButton is always right aligned and the checkbox
         * is always bottom right, the only property we are interested in is to calculate
         * the Horizontal offset that is going to be required for applying the checkbox
         * and have it located on the GradientEllipseImageButton
        */ 
        public int CheckBoxHorizontalOffset
        {
            // With the default sizes this is 38 - 32 = 6 pixels.
            get { return Width - imageButton.Width; }
        }
        #region events
        /// <summary>
        /// Each handler is attached to both inner controls, so it runs for a click on either one,
        /// but not for a click on this control's own surface outside them. Because image_Click is
        /// attached first, Checked already holds the toggled value when a handler runs after an
        /// image click.
        /// </summary>
        public event EventHandler Click
        {
            add { checkBox.Click += value; imageButton.Click += value; }
            remove { checkBox.Click -= value; imageButton.Click -= value; }
        }
        #endregion events
        /// <summary>
        /// Gets a referenece to the <see cref="GradientEllipseImageButton"/> that is the
        /// enclosing button for this control.
        /// </summary>
        public GradientEllipseImageButton ImageButton
        {
            get { return imageButton; }
        }
        /// <summary>
        /// Gets or sets whether the checkbox is checked.
        /// </summary>
        public bool Checked
        {
            get { return checkBox.Checked; }
            set { checkBox.Checked = value; }
        }
        /// <summary>
        /// Gets or sets whether the checkbox is visible.
        /// </summary>
        public bool CheckBoxVisible
        {
            get { return checkBox.Visible; }
            set { checkBox.Visible = value; }
        }
        #endregion Public Properties
        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ImageCheckBox()
        {
            InitializeComponent();
        }

        #endregion Constructors
        #region private event handlers
        private void image_Click(object sender, EventArgs e)
        {
            // A click on the image flips the check box, giving the same result as clicking the box
            // itself.
            checkBox.Checked = !checkBox.Checked;
        }

        #endregion private event handlers
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            // The tool tip is chosen by the control's Enabled state at the moment focus enters.
            if (Enabled)
            {
                Podium.Controller.ApplicationController.Instance.EnabledToolTip.ForceShow(this);
            }
            else
            {
                Podium.Controller.ApplicationController.Instance.DisabledToolTip.ForceShow(this);
            }
        }
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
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
            this.imageButton = new GradientEllipseImageButton();
            this.checkBox = new System.Windows.Forms.CheckBox();
            this.SuspendLayout();
            // 
            // imageButton
            // 
            this.imageButton.Anchor = ((AnchorStyles)(AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right));
            this.imageButton.BackColor = System.Drawing.Color.Red;
            this.imageButton.BackColor2 = System.Drawing.Color.Yellow;
            this.imageButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.imageButton.DisabledImage = null;
            this.imageButton.HoverImage = null;
            this.imageButton.Location = new System.Drawing.Point(0, 0);
            this.imageButton.Margin = new System.Windows.Forms.Padding(0);
            this.imageButton.Mnemonic = '\x0';
            this.imageButton.Name = "imageButton";
            this.imageButton.NormalImage = null;
            this.imageButton.PressedImage = null;
            this.imageButton.Size = new System.Drawing.Size(32, 32);
            this.imageButton.TabIndex = 0;
            this.imageButton.TabStop = false;
            this.imageButton.Click += new System.EventHandler(this.image_Click);
            // 
            // checkBox
            // 
            this.checkBox.Anchor = ((AnchorStyles)(AnchorStyles.Bottom | AnchorStyles.Right));
            this.checkBox.BackColor = System.Drawing.Color.Transparent;
            this.checkBox.Location = new System.Drawing.Point(25, 19);
            this.checkBox.Margin = new System.Windows.Forms.Padding(0);
            this.checkBox.Name = "checkBox";
            this.checkBox.Size = new System.Drawing.Size(13, 13);
            this.checkBox.TabIndex = 1;
            this.checkBox.TabStop = true;
            this.checkBox.UseVisualStyleBackColor = true;
            // 
            // ImageCheckBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.checkBox);
            this.Controls.Add(this.imageButton);
            this.Name = "ImageCheckBox";
            this.Size = new System.Drawing.Size(38, 32);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
