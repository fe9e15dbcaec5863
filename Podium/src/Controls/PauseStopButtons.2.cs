/*
 * Implements a small borderless, fixed-size floating window for pausing, resuming and stopping a
 * recording, using either the large image buttons or the text labels under them. Both pause
 * controls call Pause, which flips m_paused and raises PauseClicked or RecordClicked while
 * switching the button image, label text and progress bar state. Both stop controls call Stop,
 * which hides the window and raises StopClicked. Colours and fonts come from the
 * ApplicationColours and ApplicationFonts singletons, whose change events restyle the labels and
 * background, and the background gradient is rebuilt from the current BackColor before each paint.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Evdador.Forms;
using Evdador.Podium.Forms;
using Evdador.Podium.Controller;
using System.Drawing.Drawing2D;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Floating window with the pause/record and stop buttons shown while recording.
	/// </summary>
	internal partial class PauseStopButtons : BaseForm
	{
		#region Event Definition

		/// <summary>
		/// Raised by Pause when going from recording to paused; RecordClicked is raised on the
		/// reverse toggle and StopClicked after the window hides.
		/// </summary>
		public event EventHandler PauseClicked;
		public event EventHandler RecordClicked;
		public event EventHandler StopClicked;

		#endregion

		#region Constructor

		/// <summary>
		/// Creates a new PauseStopButtons window
		/// </summary>
		public PauseStopButtons()
		{
			InitializeComponent();
			// Reset runs after InitializeComponent because it overwrites the designer's label text
			// and configures the image buttons it created.
			Reset();

            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
            ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
            // Applies all three colour groups once so the initial colours come from
            // ApplicationColours rather than the designer values. The font handler is not called
            // here, so the designer font stays until FontChanged is first raised.
            this.OnColoursChanged(new ApplicationColoursChangedEventArgs(true, true, true));
		}

        void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            Font = ApplicationFonts.Instance.Font;
            pauseLabel.Font = Font;
            // Hover and pressed fonts are replaced as well; otherwise the labels would fall back
            // to the designer's Century Gothic whenever they are hovered or pressed.
            pauseLabel.HoverFont = Font;
            pauseLabel.PressedFont = Font;

            stopLabel.Font = Font;
            stopLabel.HoverFont = Font;
            stopLabel.PressedFont = Font;
        }

		#endregion
		
		#region Private Methods

		private void Reset()
		{
            pauseLabel.Text = Sr.GetString("PauseStopButtons_pauseLabel_Recording");
            stopLabel.Text = Sr.GetString("PauseStopButtons_stopLabel_Recording");

			progressBar.Paused = false;
			InitialiseToolStripButtons();

		}

		/// <summary>
		/// Sets both image buttons to the recording look: the pause image on the toggle button and
		/// the enabled stop image.
		/// </summary>
		private void InitialiseToolStripButtons()
		{
            // Pause/Record button          
            pauseButton.ImagePadding = 12;
            pauseButton.Stretch = true;
            pauseButton.SetPauseEnabledImage();

            // Stop button
            stopButton.ImagePadding = 12;
            stopButton.Stretch = true;
            stopButton.SetEnabledImage();
		}

		private void pauseButton_Click(object sender, EventArgs e)
		{
			// The image button and pauseLabel share this path, so either one toggles the same
			// m_paused state.
			Pause();
		}

		private void stopButton_Click(object sender, EventArgs e)
		{
			Stop();
		}

        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            OnColoursChanged(e);
        }

        protected virtual void OnColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            // Each flag is tested separately, so a single change event can restyle any mix of the
            // background, the label text colours and the label hover colours.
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
            this.BackColor = ApplicationColours.Instance.ApplicationNormal;
        }

        protected virtual void OnBorderColourChanged()
        {
            pauseLabel.ForeColor = ApplicationColours.Instance.TextColour;
            pauseLabel.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            pauseLabel.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
            pauseLabel.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            pauseLabel.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            pauseLabel.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
            pauseLabel.PressedBackColor = ApplicationColours.Instance.BorderLight;
            pauseLabel.PressedBorderColor = ApplicationColours.Instance.BorderNormal;

            stopLabel.ForeColor = ApplicationColours.Instance.TextColour;
            stopLabel.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            stopLabel.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
            stopLabel.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            stopLabel.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            stopLabel.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
            stopLabel.PressedBackColor = ApplicationColours.Instance.BorderLight;
            stopLabel.PressedBorderColor = ApplicationColours.Instance.BorderNormal;
        }

        protected virtual void OnToolStripColourChanged()
        {
            // Shadow colours are also set in OnBorderColourChanged with the same values, so the
            // call order in OnColoursChanged does not change the result.
            pauseLabel.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            pauseLabel.HoverBorderColor = ApplicationColours.Instance.ToolStripNormal;
            pauseLabel.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            pauseLabel.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            pauseLabel.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

            stopLabel.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            stopLabel.HoverBorderColor = ApplicationColours.Instance.ToolStripNormal;
            stopLabel.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            stopLabel.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            stopLabel.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }

        protected void CreateColorBlend()
        {
            Color cKey = this.BackColor;
            Color cDark = ApplicationColours.Instance.GetDarkColor(cKey);
            Color cLight = ApplicationColours.Instance.GetLightColor(cKey);

            Color[] clrs = new Color[] { cLight, cKey, cKey, cDark };
            // Positions are fractions of Height. With the fixed height of 134 they are 0, 40/134 ≈
            // 0.30, 1 − 20/134 ≈ 0.85 and 1, so the light colour fades into BackColor over the top
            // 40 pixels, then fades to the dark colour over the bottom 20.
            float[] perc = new float[] { 0.0f, 40.0f / (float)Height, 1.0f - 20.0f / (float)Height, 1.0f };

            ColorBlend cb = new ColorBlend();
            cb.Colors = clrs;
            cb.Positions = perc;
            GradientInterpolation = cb;
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The blend is rebuilt on every paint so it follows any BackColor change made by
            // OnApplicationColourChanged.
            CreateColorBlend();
            base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            CreateColorBlend();
            base.OnPaint(e);
        }
        #region Pause/Stop

        private bool m_paused;
        protected virtual void OnPauseClicked(EventArgs e)
        {
            progressBar.Paused = true;
            pauseButton.SetRecordEnabledImage();
            pauseLabel.Text = Sr.GetString("PauseStopButtons_pauseLabel_Paused");

            if (PauseClicked != null)
            {
                PauseClicked(this, e);
            }

            // After the subscribers run, keyboard focus returns to the script box reached through
            // the ApplicationController singleton.
            ApplicationController.Instance.ScriptController.ScriptBox.Focus();
        }

        protected virtual void OnRecordClicked(EventArgs e)
        {
            progressBar.Paused = false;
            pauseButton.SetPauseEnabledImage();
            pauseLabel.Text = Sr.GetString("PauseStopButtons_pauseLabel_Recording");

            if (RecordClicked != null)
            {
                RecordClicked(this, e);
            }

            ApplicationController.Instance.ScriptController.ScriptBox.Focus();
        
        }

        protected virtual void OnStopClicked(EventArgs e)
        {
            // Hiding first sets Visible to false, so OnVisibleChanged does not Reset; the reset
            // happens the next time the window is shown.
            Hide();
            if (StopClicked != null)
            {
                StopClicked(this, e);
            }
        }

        /// <summary>
        /// Chooses the event from the state before the toggle. Starting from m_paused false,
        /// OnPauseClicked runs and m_paused becomes true; the next call runs OnRecordClicked and
        /// sets it back to false.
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


            // The flip comes after the event is raised, so PauseClicked and RecordClicked handlers
            // still see the previous m_paused value.
            m_paused = !m_paused;

        }

        private void Stop()
        {
            // Cleared before StopClicked is raised, so a window shown again for a new take starts
            // in the recording state.
            m_paused = false;
            OnStopClicked(EventArgs.Empty);
        }

        #endregion

        #endregion

        private void pauseLabel_Click(object sender, EventArgs e)
        {
            Pause();
        }

        private void stopLabel_Click(object sender, EventArgs e)
        {
            Stop();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            if (Visible)
            {
                // Each time the window is shown, the labels, progress state and button images go
                // back to the recording state. m_paused is cleared by Stop rather than here, so
                // the next click after a stop pauses and one during a paused take resumes.
                Reset();
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // Pins the window to the designer's 142 by 134 size whatever size is requested, which
            // also keeps the Height used by CreateColorBlend fixed.
            Size = new System.Drawing.Size(142, 134);
            base.OnSizeChanged(e);
        }

    }
}
