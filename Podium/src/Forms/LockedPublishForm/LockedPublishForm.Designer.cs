namespace Evdador.Podium.Forms.LockedPublishForm
{
    partial class LockedPublishForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LockedPublishForm));
            System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
            this.padlockButton = new Evdador.Forms.ImageButton();
            this.publishPanel = new Evdador.Forms.RoundUserControl();
            this.publishButtonPanel = new Evdador.Forms.RoundUserControl();
            this.publishButton = new Evdador.Forms.ImageButton();
            this.publishLabel = new Evdador.Forms.TextButton();
            this.publishCodeTextBox = new Evdador.Forms.RoundTextBox();
            this.publishPanel.SuspendLayout();
            this.publishButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // padlockButton
            // 
            this.padlockButton.AccessibilityShortcut = "";
            this.padlockButton.BackColor = System.Drawing.Color.Transparent;
            this.padlockButton.DisabledBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(196)))), ((int)(((byte)(49)))));
            this.padlockButton.DisabledImage = null;
            this.padlockButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.padlockButton.HoverImage = null;
            resources.ApplyResources(this.padlockButton, "padlockButton");
            this.padlockButton.Mnemonic = '\0';
            this.padlockButton.Name = "padlockButton";
            this.padlockButton.NormalImage = global::Evdador.Podium.Properties.Resources.Padlock;
            this.padlockButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.padlockButton.PressedImage = null;
            this.padlockButton.Stretch = false;
            this.padlockButton.TabStop = false;
            // 
            // publishPanel
            // 
            resources.ApplyResources(this.publishPanel, "publishPanel");
            this.publishPanel.BackColor = System.Drawing.SystemColors.Window;
            this.publishPanel.BorderColor = System.Drawing.SystemColors.Window;
            this.publishPanel.Controls.Add(this.publishButtonPanel);
            this.publishPanel.Controls.Add(this.publishLabel);
            this.publishPanel.Controls.Add(this.publishCodeTextBox);
            this.publishPanel.CornerRadius = 20;
            this.publishPanel.Name = "publishPanel";
            // 
            // publishButtonPanel
            // 
            resources.ApplyResources(this.publishButtonPanel, "publishButtonPanel");
            this.publishButtonPanel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(129)))), ((int)(((byte)(219)))));
            this.publishButtonPanel.Controls.Add(this.publishButton);
            this.publishButtonPanel.Name = "publishButtonPanel";
            this.publishButtonPanel.TabStop = false;
            // 
            // publishButton
            // 
            this.publishButton.AccessibilityShortcut = "";
            this.publishButton.DisabledBackColor = System.Drawing.Color.White;
            this.publishButton.DisabledImage = null;
            this.publishButton.HoverBackColor = System.Drawing.Color.White;
            this.publishButton.HoverImage = null;
            resources.ApplyResources(this.publishButton, "publishButton");
            this.publishButton.Mnemonic = '\0';
            this.publishButton.Name = "publishButton";
            this.publishButton.NormalImage = null;
            this.publishButton.PressedBackColor = System.Drawing.Color.White;
            this.publishButton.PressedImage = null;
            this.publishButton.Click += new System.EventHandler(this.publishButton_Click);
            // 
            // publishLabel
            // 
            this.publishLabel.AccessibilityShortcut = "";
            resources.ApplyResources(this.publishLabel, "publishLabel");
            this.publishLabel.DisabledBackColor = System.Drawing.Color.White;
            this.publishLabel.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(129)))), ((int)(((byte)(219)))));
            this.publishLabel.HoverBackColor = System.Drawing.Color.White;
            this.publishLabel.HoverFont = new System.Drawing.Font("Century Gothic", 14F);
            this.publishLabel.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(129)))), ((int)(((byte)(219)))));
            this.publishLabel.Name = "publishLabel";
            this.publishLabel.PressedBackColor = System.Drawing.Color.White;
            this.publishLabel.PressedFont = new System.Drawing.Font("Century Gothic", 14F);
            this.publishLabel.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(129)))), ((int)(((byte)(219)))));
            this.publishLabel.TabStop = false;
            // 
            // publishCodeTextBox
            // 
            resources.ApplyResources(this.publishCodeTextBox, "publishCodeTextBox");
            this.publishCodeTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.publishCodeTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.publishCodeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.publishCodeTextBox.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(129)))), ((int)(((byte)(219)))));
            this.publishCodeTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.publishCodeTextBox.Multiline = false;
            this.publishCodeTextBox.Name = "publishCodeTextBox";
            this.publishCodeTextBox.TextBackColor = System.Drawing.SystemColors.Window;
            this.publishCodeTextBox.TextColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(129)))), ((int)(((byte)(219)))));
            this.publishCodeTextBox.LostFocus += new System.EventHandler(this.publishCodeTextBox_LostFocus);
            this.publishCodeTextBox.GotFocus += new System.EventHandler(this.publishCodeTextBox_GotFocus);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Window;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CanSize = false;
            this.Controls.Add(this.publishPanel);
            this.Controls.Add(this.padlockButton);
            colorBlend1.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(235)))),
        ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))),
        ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))),
        ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))),
        ((int)(((byte)(0)))))};
            colorBlend1.Positions = new float[] {
        0F,
        0.173913F,
        0.9130435F,
        1F};
            this.GradientInterpolation = colorBlend1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LockedPublishForm";
            this.ShowInTaskbar = false;
            this.Controls.SetChildIndex(this.padlockButton, 0);
            this.Controls.SetChildIndex(this.publishPanel, 0);
            this.publishPanel.ResumeLayout(false);
            this.publishPanel.PerformLayout();
            this.publishButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
        private Evdador.Forms.ImageButton padlockButton;
        private Evdador.Forms.RoundUserControl publishPanel;
        private Evdador.Forms.RoundTextBox publishCodeTextBox;
        private Evdador.Forms.TextButton publishLabel;
        private Evdador.Forms.RoundUserControl publishButtonPanel;
        private Evdador.Forms.ImageButton publishButton;
    }
}
