namespace Evdador.Podium.Controls
{
    partial class PauseStopButtons
    {
        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Drawing.Drawing2D.ColorBlend colorBlend4 = new System.Drawing.Drawing2D.ColorBlend();
            System.Drawing.Drawing2D.ColorBlend colorBlend6 = new System.Drawing.Drawing2D.ColorBlend();
            this.progressBar = new Evdador.Forms.ProgressBar();
            this.stopButton = new Evdador.Podium.Controls.StopRecordingButton();
            this.pauseButton = new Evdador.Podium.Controls.PauseRecordingButton();
            this.stopLabel = new Evdador.Forms.TextButton();
            this.pauseLabel = new Evdador.Forms.TextButton();
            this.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.BackColor = System.Drawing.Color.White;
            this.progressBar.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(200)))), ((int)(((byte)(50)))), ((int)(((byte)(50)))));
            this.progressBar.Location = new System.Drawing.Point(6, 103);
            this.progressBar.Margin = new System.Windows.Forms.Padding(1);
            this.progressBar.Name = "progressBar";
            this.progressBar.Paused = false;
            this.progressBar.Size = new System.Drawing.Size(130, 23);
            this.progressBar.Style = Evdador.Forms.ProgressBar.ProgressBarStyle.Circular;
            this.progressBar.TabIndex = 2;
            this.progressBar.Value = 0;
            // 
            // stopButton
            // 
            this.stopButton.BackColor2 = System.Drawing.Color.Empty;
            this.stopButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.stopButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.stopButton.DisabledBackColor2 = System.Drawing.Color.Transparent;
            this.stopButton.DisabledBorderColor = System.Drawing.Color.White;
            this.stopButton.DisabledImage = null;
            colorBlend4.Colors = new System.Drawing.Color[] {
        System.Drawing.SystemColors.Control,
        System.Drawing.Color.Empty,
        System.Drawing.Color.Empty};
            colorBlend4.Positions = new float[] {
        0F,
        0.5F,
        1F};
            this.stopButton.GradientInterpolation = colorBlend4;
            this.stopButton.HoverBackColor2 = System.Drawing.Color.Empty;
            this.stopButton.HoverImage = null;
            this.stopButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.stopButton.Location = new System.Drawing.Point(72, 6);
            this.stopButton.Margin = new System.Windows.Forms.Padding(1);
            this.stopButton.Mnemonic = '\0';
            this.stopButton.Name = "stopButton";
            this.stopButton.NormalImage = null;
            this.stopButton.PressedBackColor2 = System.Drawing.Color.Empty;
            this.stopButton.PressedImage = null;
            this.stopButton.Size = new System.Drawing.Size(64, 64);
            this.stopButton.TabIndex = 1;
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            // 
            // pauseButton
            // 
            this.pauseButton.BackColor2 = System.Drawing.Color.Empty;
            this.pauseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pauseButton.DisabledBackColor = System.Drawing.Color.Transparent;
            this.pauseButton.DisabledBackColor2 = System.Drawing.Color.Transparent;
            this.pauseButton.DisabledBorderColor = System.Drawing.Color.White;
            this.pauseButton.DisabledImage = null;
            colorBlend6.Colors = new System.Drawing.Color[] {
        System.Drawing.SystemColors.Control,
        System.Drawing.Color.Empty,
        System.Drawing.Color.Empty};
            colorBlend6.Positions = new float[] {
        0F,
        0.5F,
        1F};
            this.pauseButton.GradientInterpolation = colorBlend6;
            this.pauseButton.HoverBackColor2 = System.Drawing.Color.Empty;
            this.pauseButton.HoverImage = null;
            this.pauseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.pauseButton.Location = new System.Drawing.Point(6, 6);
            this.pauseButton.Margin = new System.Windows.Forms.Padding(1);
            this.pauseButton.Mnemonic = '\0';
            this.pauseButton.Name = "pauseButton";
            this.pauseButton.NormalImage = null;
            this.pauseButton.PressedBackColor2 = System.Drawing.Color.Empty;
            this.pauseButton.PressedImage = null;
            this.pauseButton.Size = new System.Drawing.Size(64, 64);
            this.pauseButton.TabIndex = 0;
            this.pauseButton.Click += new System.EventHandler(this.pauseButton_Click);
            // 
            // stopLabel
            // 
            this.stopLabel.BackColor = System.Drawing.Color.Transparent;
            this.stopLabel.BorderColor = System.Drawing.Color.Transparent;
            this.stopLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.stopLabel.DisabledBackColor = System.Drawing.SystemColors.Control;
            this.stopLabel.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.stopLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.stopLabel.HoverBackColor = System.Drawing.Color.Transparent;
            this.stopLabel.HoverBorderColor = System.Drawing.Color.Transparent;
            this.stopLabel.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stopLabel.HoverForeColor = System.Drawing.SystemColors.ControlText;
            this.stopLabel.Location = new System.Drawing.Point(82, 74);
            this.stopLabel.Name = "stopLabel";
            this.stopLabel.PressedBackColor = System.Drawing.Color.Transparent;
            this.stopLabel.PressedBorderColor = System.Drawing.Color.Transparent;
            this.stopLabel.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.stopLabel.PressedForeColor = System.Drawing.SystemColors.ControlText;
            this.stopLabel.Shadow = true;
            this.stopLabel.ShadowColor = System.Drawing.Color.White;
            this.stopLabel.Size = new System.Drawing.Size(42, 25);
            this.stopLabel.TabIndex = 3;
            this.stopLabel.Text = "stop";
            this.stopLabel.Click += new System.EventHandler(this.stopLabel_Click);
            // 
            // pauseLabel
            // 
            this.pauseLabel.BackColor = System.Drawing.Color.Transparent;
            this.pauseLabel.BorderColor = System.Drawing.Color.Transparent;
            this.pauseLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pauseLabel.DisabledBackColor = System.Drawing.SystemColors.Control;
            this.pauseLabel.DisabledBorderColor = System.Drawing.Color.Transparent;
            this.pauseLabel.ForeColor = System.Drawing.Color.RoyalBlue;
            this.pauseLabel.HoverBackColor = System.Drawing.Color.Transparent;
            this.pauseLabel.HoverBorderColor = System.Drawing.Color.Transparent;
            this.pauseLabel.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pauseLabel.HoverForeColor = System.Drawing.SystemColors.ControlText;
            this.pauseLabel.Location = new System.Drawing.Point(8, 74);
            this.pauseLabel.Name = "textButton1";
            this.pauseLabel.PressedBackColor = System.Drawing.Color.Transparent;
            this.pauseLabel.PressedBorderColor = System.Drawing.Color.Transparent;
            this.pauseLabel.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pauseLabel.PressedForeColor = System.Drawing.SystemColors.ControlText;
            this.pauseLabel.Shadow = true;
            this.pauseLabel.ShadowColor = System.Drawing.Color.White;
            this.pauseLabel.Size = new System.Drawing.Size(58, 25);
            this.pauseLabel.TabIndex = 4;
            this.pauseLabel.Text = "pause";
            this.pauseLabel.Click += new System.EventHandler(this.pauseLabel_Click);
            // 
            // PauseStopButtons
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CanSize = false;
            this.ControlBox = false;
            this.Controls.Add(this.pauseLabel);
            this.Controls.Add(this.stopLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.stopButton);
            this.Controls.Add(this.pauseButton);
            this.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.Name = "PauseStopButtons";
            this.Padding = new System.Windows.Forms.Padding(5);
            this.ShowInTaskbar = false;
            this.Size = new System.Drawing.Size(142, 134);
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TitleVisible = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private PauseRecordingButton pauseButton;
        private StopRecordingButton stopButton;
        private Evdador.Forms.ProgressBar progressBar;
        private Evdador.Forms.TextButton stopLabel;
        private Evdador.Forms.TextButton pauseLabel;
    }
}
