/*
 * Floating recording panel that turns clicks on the pause and stop buttons, their text labels, and
 * the F3 and F4 keys into PauseClicked, RecordClicked and StopClicked events. A single m_paused
 * flag decides whether the next pause request pauses or resumes, and each request updates the
 * progress bar, the button image, the label text and the accessible names before the event is
 * raised. Each time the panel is shown it is reset to the recording state. Colour and font changes
 * from the application-wide singletons are copied onto the labels, and the background gradient is
 * rebuilt from the current back colour on every paint.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

using Evdador.Podium;
using Evdador.Podium.Forms;
using Evdador.Podium.Controller;
using Evdador.Forms;
using Evdador.Drawing;

namespace Evdador.Podium.Controls
{
	internal partial class PauseStopButtons : BaseForm
	{
        public event EventHandler PauseClicked = null;
        public event EventHandler RecordClicked = null;
        public event EventHandler StopClicked = null;

        /// <summary>
        /// True while the recording is paused; read and flipped only by Pause and cleared by
        /// ResetPause, which Stop also calls.
        /// </summary>
        private bool m_paused;

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                // Showing the panel restores the recording labels, images and accessible names,
                // then focuses the progress bar, the first tab stop, whose accessible name carries
                // the recording status.
                Reset();
                this.progressBar.Select();
            }
        }

        /// <summary>
        /// Switches the panel to its paused look: the progress bar stops, the pause button shows
        /// the record image and is renamed for resuming, and the label shows the paused text.
        /// Subscribers are notified only after the panel has been updated.
        /// </summary>
        protected virtual void OnPauseClicked(EventArgs e)
        {
            this.progressBar.Paused = true;
            this.pauseButton.SetRecordEnabledImage();
            this.pauseButton.AccessibleName = Sr.GetString("AccessibleName_ResumeRecord");
            this.progressBar.AccessibleName = Sr.GetString
                    ("RecordingStatusPaused");
            this.pauseLabel.Text = Sr.GetString
                    ("PauseStopButtons_pauseLabel_Paused");

            if (this.PauseClicked != null)
            {
                this.PauseClicked(this, e);
            }
        }
        
        /// <summary>
        /// Reverses OnPauseClicked, restoring the running progress bar, the pause image, and the
        /// recording names and text, then raises RecordClicked to signal a resume.
        /// </summary>
        protected virtual void OnRecordClicked(EventArgs e)
        {
            this.progressBar.Paused = false;
            this.pauseButton.SetPauseEnabledImage();
            this.pauseButton.AccessibleName = Sr.GetString("AccessibleName_Pause");
            this.progressBar.AccessibleName = Sr.GetString("RecordingStatusRecording");
            this.pauseLabel.Text = Sr.GetString("PauseStopButtons_pauseLabel_Recording");
            if (this.RecordClicked != null)
            {
                this.RecordClicked(this, e);
            }
        }

        protected virtual void OnStopClicked(EventArgs e)
        {
            // Hiding first means the panel is already gone when StopClicked handlers run; because
            // Visible is then false, OnVisibleChanged does not call Reset.
            this.Hide();
            if (this.StopClicked != null)
            {
                this.StopClicked(this, e);
            }
        }

		public PauseStopButtons()
		{
			InitializeComponent();
            // Reset needs the controls built by InitializeComponent, so it must come after it.
            this.Reset();
            ApplicationColours.Instance.ApplicationColoursChanged += 
                new ApplicationColoursChangedEventHandler(
                ApplicationColours_ApplicationColoursChanged);
            ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
            // Passing true for all three flags applies the application, border and tool strip
            // colours at once, so the panel starts themed without waiting for a change event.
            OnColoursChanged(new ApplicationColoursChangedEventArgs(
                true, true, true));
        }

        private void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            // Copies the application font onto the form and onto every state of both labels, so
            // hover and press do not switch back to the designer font.
            Font = ApplicationFonts.Instance.Font;
            this.pauseLabel.Font = this.Font;
            this.pauseLabel.HoverFont = this.Font;
            this.pauseLabel.PressedFont = this.Font;
            this.stopLabel.Font = this.Font;
            this.stopLabel.HoverFont = this.Font;
            this.stopLabel.PressedFont = this.Font;
        }

        private void Reset()
        {
            this.pauseLabel.Text = Sr.GetString(
                "PauseStopButtons_pauseLabel_Recording");
            this.stopLabel.Text = Sr.GetString(
                "PauseStopButtons_stopLabel_Recording");
            this.progressBar.Paused = false;
            this.progressBar.AccessibleName = Sr.GetString("RecordingStatusRecording");
            // Sets the image padding, stretching and starting images on both buttons; the pause
            // button always starts with its pause image.
            this.InitialiseToolStripButtons();
        }

        private void InitialiseToolStripButtons()
        {
            this.pauseButton.ImagePadding = 12;
            this.pauseButton.Stretch = true;
            this.pauseButton.SetPauseEnabledImage();
            this.stopButton.ImagePadding = 12;
            this.stopButton.Stretch = true;
            this.stopButton.SetEnabledImage();
        }

        private void pauseButton_Click(object sender, EventArgs e)
        {
            Pause();
        }

        private void stopButton_Click(object sender, EventArgs e)
        {
            // Clears the pause flag before stopping, so when the panel is shown again the first
            // pause request pauses instead of resuming.
            this.ResetPause();
            Stop();
        }

        /// <summary>
        /// Lets the owner clear the pause flag from outside, for example before showing the panel
        /// again.
        /// </summary>
        public void ResetPause()
        {
            this.m_paused = false;
        }
        
        #region Colours

        private void ApplicationColours_ApplicationColoursChanged(
            object sender, ApplicationColoursChangedEventArgs e)
        {
            OnColoursChanged(e);
        }

        /// <summary>
        /// Each flag in the event arguments selects one group of colours to refresh, so a change to
        /// one group leaves the others as they are.
        /// </summary>
        protected virtual void OnColoursChanged(
            ApplicationColoursChangedEventArgs e)
        {
            if (e.ApplicationChanged)
            {
                OnApplicationColourChanged();
            }

            if (e.BorderChanged)
            {
                OnBorderColourChanged();
            }

            if (e.ToolStripChanged)
            {
                OnToolStripColourChanged();
            }
        }

        protected virtual void OnApplicationColourChanged()
        {
            BackColor = ApplicationColours.Instance.ApplicationNormal;
        }

        /// <summary>
        /// Border colour changes set the label text, shadow and pressed colours; the shadow colours
        /// are set again in OnToolStripColourChanged, so the two handlers can run in either order.
        /// </summary>
        protected virtual void OnBorderColourChanged()
        {
            this.pauseLabel.ForeColor = 
                ApplicationColours.Instance.TextColour;
            this.pauseLabel.HoverForeColor =
                ApplicationColours.Instance.TextHoverColour;
            this.pauseLabel.PressedForeColor = 
                ApplicationColours.Instance.TextPressedColour;
            this.pauseLabel.ShadowColor = 
                ApplicationColours.Instance.TextShadowColour;
            this.pauseLabel.HoverShadowColor = 
                ApplicationColours.Instance.TextShadowHoverColour;
            this.pauseLabel.PressedShadowColor = 
                ApplicationColours.Instance.TextShadowPressedColour;
            this.pauseLabel.PressedBackColor = 
                ApplicationColours.Instance.BorderLight;
            this.pauseLabel.PressedBorderColor = 
                ApplicationColours.Instance.BorderNormal;
            this.stopLabel.ForeColor = 
                ApplicationColours.Instance.TextColour;
            this.stopLabel.HoverForeColor = 
                ApplicationColours.Instance.TextHoverColour;
            this.stopLabel.PressedForeColor = 
                ApplicationColours.Instance.TextPressedColour;
            this.stopLabel.ShadowColor = 
                ApplicationColours.Instance.TextShadowColour;
            this.stopLabel.HoverShadowColor = 
                ApplicationColours.Instance.TextShadowHoverColour;
            this.stopLabel.PressedShadowColor = 
                ApplicationColours.Instance.TextShadowPressedColour;
            this.stopLabel.PressedBackColor = 
                ApplicationColours.Instance.BorderLight;
            this.stopLabel.PressedBorderColor = 
                ApplicationColours.Instance.BorderNormal;
        }
        
        protected virtual void OnToolStripColourChanged()
        {
            this.pauseLabel.HoverBackColor = 
                ApplicationColours.Instance.ToolStripLightLight;
            this.pauseLabel.HoverBorderColor = 
                ApplicationColours.Instance.ToolStripNormal;
            this.pauseLabel.ShadowColor = 
                ApplicationColours.Instance.TextShadowColour;
            this.pauseLabel.HoverShadowColor = 
                ApplicationColours.Instance.TextShadowHoverColour;
            this.pauseLabel.PressedShadowColor = 
                ApplicationColours.Instance.TextShadowPressedColour;
            this.stopLabel.HoverBackColor = 
                ApplicationColours.Instance.ToolStripLightLight;
            this.stopLabel.HoverBorderColor = 
                ApplicationColours.Instance.ToolStripNormal;
            this.stopLabel.ShadowColor = 
                ApplicationColours.Instance.TextShadowColour;
            this.stopLabel.HoverShadowColor = 
                ApplicationColours.Instance.TextShadowHoverColour;
            this.stopLabel.PressedShadowColor = 
                ApplicationColours.Instance.TextShadowPressedColour;
        }

        #endregion

        /// <summary>
        /// Builds a four-stop vertical blend: the light colour at the top, blending into the back
        /// colour by 40 pixels down, holding it until 20 pixels from the bottom, then shading to
        /// the dark colour. With the fixed height of 134 the positions are 0, about 0.299, about
        /// 0.851 and 1. They stay in ascending order as long as the height is at least 60 pixels.
        /// </summary>
        protected void CreateColorBlend()
        {
            Color backColor = BackColor;
            Color darkColor = ApplicationColours.Instance.GetDarkColor(backColor);
            Color lightColor = ApplicationColours.Instance.GetLightColor(backColor);

            Color[] colors = new Color[] { lightColor, backColor, backColor, darkColor };
            float[] positions = new float[] { 0f, 40f / Height, 1f - (20f / Height), 1f };
            ColorBlend colorBlend = new ColorBlend();
            colorBlend.Colors = colors;
            colorBlend.Positions = positions;
            GradientInterpolation = colorBlend; 
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The blend is rebuilt before every background and foreground paint, so it always
            // follows the current BackColor and Height.
            CreateColorBlend();
            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            CreateColorBlend();
            base.OnPaint(e);
        }

        protected override bool ProcessCmdKey(ref Message msg, 
            Keys keyData)
        {
            // Command keys are checked before any child control sees them. F3 toggles pause and F4
            // stops; any other key is offered to the script controller and is treated as handled
            // if the controller accepts it.
            switch (keyData)
            {
                case Keys.F3:
                    Pause();
                    return true;
                case Keys.F4:
                    Stop();
                    return true;
                default:
                   if (ApplicationController.Instance.ScriptController.
                       PlayingProcessKeyDown(keyData))
                   {
                       return true;
                   }
                    return base.ProcessCmdKey(ref msg, keyData);
            }
        }

        /// <summary>
        /// Chooses the action from the current flag and flips it afterwards, so event handlers run
        /// while m_paused still holds the old value. For example, starting from false, the first
        /// call pauses and sets the flag to true, and the second call resumes and sets it back to
        /// false.
        /// </summary>
        private void Pause()
        {
            if (m_paused)
            {
                OnRecordClicked(EventArgs.Empty);
            }
            else
            {
                OnPauseClicked(EventArgs.Empty);
            }

            m_paused = !m_paused;
        }

        private void Stop()
        {
            this.ResetPause();
            OnStopClicked(EventArgs.Empty);
        }

        private void pauseLabel_Click(object sender, EventArgs e)
        {
            Pause();
        }

        private void stopLabel_Click(object sender, EventArgs e)
        {
            Stop();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Fixes the panel at 142 by 134 pixels, the size set in the designer, whatever size is
            // requested.
            this.Size = new Size(142, 134);
            base.OnSizeChanged(e);
        }
	}
}
