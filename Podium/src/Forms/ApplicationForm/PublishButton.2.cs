/*
 * Draws the large publish button with a vertical two-colour gradient whose colours come from the
 * shared ApplicationColours instance. The PublishAvailable flag picks which of two colour sets is
 * the resting background and which fills the progress area. Colour-change events from the shared
 * instance reapply these through UpdateBackColors and refresh the border colours and an image
 * colour map. Each paint rebuilds the gradient blends from the current colours. A timer can make
 * the background alternate between colour sets until StopFlashing restores the available colours.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Timers;

using Evdador.Forms;

using Evdador.Podium.Properties;

namespace Evdador.Podium.Forms.ApplicationForm
{
    class PublishButton : ProgressGradientEllipseImageButton
    {
        bool m_publishAvailable = false;
        public bool PublishAvailable
        {
            get { return m_publishAvailable; }
            set
            {
                // The setter reapplies the back colours on every assignment, even when the value
                // is unchanged.
                m_publishAvailable = value;

                UpdateBackColors();
            }
        }

        /// <summary>
        /// Non-null only between StartFlashing and StopFlashing. Flashing and Timer_Elapsed both
        /// test against it.
        /// </summary>
        private System.Timers.Timer m_timer;
        /// <summary>
        /// Back colours captured when flashing starts; the timer restores them on alternate ticks.
        /// </summary>
        private Color m_originalBackColor;
        private Color m_originalBackColor2;
        /// <summary>
        /// Flash phase, toggled on each tick. StartFlashing does not reset it, so a new run begins
        /// in whatever phase the last one left.
        /// </summary>
        private bool m_flash;

        /// <summary>
        /// This subscribes to the shared colour singleton; the subscription is removed when the
        /// button is disposed.
        /// </summary>
        public PublishButton()
        {
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);

            LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;

            // Set background colours when disabled.
            DisabledBorderColor = ApplicationColours.Instance.DisabledButtonBorder;
            // The disabled border and both disabled gradient colours are copied only here. Later
            // colour events never reapply them, because the application hook below is empty.
            DisabledBackColor = ApplicationColours.Instance.DisabledButtonBackground;
            DisabledBackColor2 = ApplicationColours.Instance.DisabledButtonBackground;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Removing a new delegate instance works because delegate removal matches by
                // target and method. Without this, the shared colour instance would keep a
                // reference to the disposed button and keep calling it.
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
            }
            base.Dispose(disposing);
        }

        #region Application colours methods

        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            OnApplicationColoursChanged(e);
        }

        protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            if (e.ApplicationChanged)
            {
                OnUpdateApplicationColours();
            }
            if (e.BorderChanged)
            {
                OnUpdateBorderColours();
            }
            if (e.ToolStripChanged)
            {
                OnUpdateToolStripColours();
            }
        }

        protected virtual void OnUpdateApplicationColours()
        {
        }

        protected virtual void OnUpdateBorderColours()
        {
            BorderColor = ApplicationColours.Instance.BorderNormal;
            HoverBorderColor = ApplicationColours.Instance.BorderNormal;
            PressedBackColor = ApplicationColours.Instance.BorderLight;
            PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            PressedBorderColor = ApplicationColours.Instance.BorderNormal;

            // A single-entry map from RGB (255, 0, 255) to the current BorderNormal, rebuilt on
            // each border change.
            ColorMap = new System.Drawing.Imaging.ColorMap[1];
            ColorMap[0] = new System.Drawing.Imaging.ColorMap();
            ColorMap[0].OldColor = Color.FromArgb(255, 0, 255);
            ColorMap[0].NewColor = ApplicationColours.Instance.BorderNormal;
        }

        /// <summary>
        /// The publish colour setters raise events with toolStripChanged true. Those events land
        /// here and reapply the colour sets for the current PublishAvailable state.
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {
            UpdateBackColors();
        }

        private void UpdateBackColors()
        {
            UpdateBackColors(PublishAvailable);
        }

        private void UpdateBackColors(bool publishAvailable)
        {
            // When publishing is available, the Available set is the resting gradient and the
            // Completed set fills the progress area. Light is on top, Normal second, and
            // LightLight with Light form the hover pair. Otherwise the two sets swap roles.
            if (publishAvailable)
            {
                BackColor = ApplicationColours.Instance.PublishAvailableLight;
                BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
                HoverBackColor = ApplicationColours.Instance.PublishAvailableLightLight;
                HoverBackColor2 = ApplicationColours.Instance.PublishAvailableLight;

                ProgressBackColor = ApplicationColours.Instance.PublishCompletedLight;
                ProgressBackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
            }
            else
            {
                BackColor = ApplicationColours.Instance.PublishCompletedLight;
                BackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
                HoverBackColor = ApplicationColours.Instance.PublishCompletedLightLight;
                HoverBackColor2 = ApplicationColours.Instance.PublishCompletedLight;

                ProgressBackColor = ApplicationColours.Instance.PublishAvailableLight;
                ProgressBackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
            }
        }
        #endregion

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            // Switches to the available colours without changing PublishAvailable. If that flag is
            // false, the next tool-strip event or PublishAvailable assignment reverts to the
            // completed colours.
            BackColor = ApplicationColours.Instance.PublishAvailableLight;
            BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
            HoverBackColor = ApplicationColours.Instance.PublishAvailableLightLight;
            HoverBackColor2 = ApplicationColours.Instance.PublishAvailableLight;

            ProgressBackColor = ApplicationColours.Instance.PublishCompletedLight;
            ProgressBackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
        }

        protected override void OnDisabledTextChanged(EventArgs e)
        {
            base.OnDisabledTextChanged(e);

            // An empty or null DisabledText selects the enabled picture; any text selects the
            // disabled one.
            if (String.IsNullOrEmpty(DisabledText))
            {
                SetEnabledImage();
            }
            else
            {
                SetDisabledImage();
            }
        }

        public virtual void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.PublishLargeEnabled);
        }

        public virtual void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.PublishLargeDisabled);
        }

        protected void SetNormalImageFromByteArray(byte[] imageData)
        {
            // The stream is left open because an image loaded by Image.FromStream needs its stream
            // for the whole of the image's lifetime.
            MemoryStream stream = new MemoryStream(imageData);
            Image image = Image.FromStream(stream);

            // Use NormalImage instead of Image so that the disabled
            // image is automatically created after the NormalImage
            // has changed.
            NormalImage = image;
        }

        #region Gradient methods
        /// <summary>
        /// Define a gradient to be drawn on the button.
        /// </summary>
        /// <param name="pevent"></param>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            // Rebuilt before background and foreground painting, so the blend uses whatever
            // GetCurrentBackColor and GetCurrentBackColor2 return at the moment of drawing.
            CreateColorBlend();

            base.OnPaintBackground(pevent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            CreateColorBlend();

            base.OnPaint(e);
        }

        protected void CreateColorBlend()
        {
            Color backColor = GetCurrentBackColor();
            Color backColor2 = GetCurrentBackColor2();

            Color[] colors = new Color[]{backColor,
                                            backColor2,
                                            backColor2};
            Color[] progressColors = new Color[]{ProgressBackColor,
                                                    ProgressBackColor2,
                                                    ProgressBackColor2};

            // Positions 0, 0.5 and 1 take the colours first, second, second. The first colour
            // blends into the second over the top half, and the bottom half is solid second
            // colour. The progress blend shares this same array.
            float[] positions = new float[]{0,
                                            0.5f,
                                            1f};

            GradientInterpolation = new System.Drawing.Drawing2D.ColorBlend();
            GradientInterpolation.Colors = colors;
            GradientInterpolation.Positions = positions;

            ProgressGradientInterpolation = new System.Drawing.Drawing2D.ColorBlend();
            ProgressGradientInterpolation.Colors = progressColors;
            ProgressGradientInterpolation.Positions = positions;
        }
        #endregion

        #region Flashing
        public bool Flashing
        {
            // True only while a timer exists and is enabled.
            get { return m_timer != null && m_timer.Enabled == true; }
        }

        public void StartFlashing()
        {
            // Calling StartFlashing again disposes the earlier timer and restarts. It recaptures
            // the current back colours, which may be mid-flash colours at that point.
            if (m_timer != null)
            {
                m_timer.Enabled = false;
                m_timer.Dispose();
            }
            m_timer = new System.Timers.Timer();
            // SynchronizingObject makes Elapsed run on this control's thread, so the handler can
            // set colours directly. At 250 ms per tick, one full on-off cycle takes 500 ms.
            m_timer.SynchronizingObject = this;
            m_timer.Interval = 250;
            m_timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);

            m_originalBackColor = this.BackColor;
            m_originalBackColor2 = this.BackColor2;

            m_timer.Enabled = true;
        }

        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // An Elapsed call already queued from a replaced or disposed timer is ignored.
            if (sender != m_timer)
            {
                return;
            }

            Color newBackColor;
            Color newBackColor2;

            // Trace starting with m_flash false: the first tick shows the Completed set and sets
            // m_flash true. The next tick restores the captured colours, or shows the Available
            // set when the captured colours already were the Completed set, so the change stays
            // visible.
            if (m_flash)
            {
                if (m_originalBackColor == ApplicationColours.Instance.PublishCompletedLight &&
                    m_originalBackColor2 == ApplicationColours.Instance.PublishCompletedNormal)
                {
                    newBackColor = ApplicationColours.Instance.PublishAvailableLight;
                    newBackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
                }
                else
                {
                    newBackColor = m_originalBackColor;
                    newBackColor2 = m_originalBackColor2;
                }
            }
            else
            {
                newBackColor = ApplicationColours.Instance.PublishCompletedLight;
                newBackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
            }

            this.BackColor = newBackColor;
            this.BackColor2 = newBackColor2;

            m_flash = !m_flash;
        }

        public void StopFlashing()
        {
            // Requires a timer from StartFlashing: called while m_timer is null, this throws
            // NullReferenceException. Afterwards the Available colours are applied whatever
            // PublishAvailable or the captured colours were.
            m_timer.Enabled = false;
            m_timer.Dispose();
            m_timer = null;

            UpdateBackColors(true);
        }
        #endregion
    }
}
