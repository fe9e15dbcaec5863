/*
 * A round publish button whose gradients follow the application palette and the publish state. It
 * flashes during a publish and announces start and completion to screen readers. Palette change
 * events reach three virtual hooks. PublishAvailable and StopFlashing choose between the available
 * and completed colour pairs, and each paint rebuilds the gradients from the current colours.
 * StartFlashing runs a timer that swaps the back colours every 250 ms until StopFlashing.
 * PublishButtonAccessibleObject derives Value, State and Role from DisabledText, the progress
 * Value and the parent form's PublishInProgress.
 */
namespace Evdador.Podium.Forms.ApplicationForm
{
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;

    using Evdador.Forms;
    using Evdador.Podium.Controller;
    using Evdador.Podium.Properties;
    using System.Drawing.Imaging;
    using System.IO;

    internal class PublishButton : ProgressGradientEllipseImageButton
    {
        /// <summary>
        /// The disabled colours are read once here. The border and back colours come only from the
        /// palette hooks and from PublishAvailable.
        /// </summary>
        public PublishButton()
        {
            ApplicationColours.Instance.ApplicationColoursChanged += 
                new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);

            LinearGradientMode = LinearGradientMode.Vertical;

            DisabledBorderColor = ApplicationColours.Instance.DisabledButtonBorder;
            DisabledBackColor = ApplicationColours.Instance.DisabledButtonBackground;
            DisabledBackColor2 = ApplicationColours.Instance.DisabledButtonBackground;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
            }
            base.Dispose(disposing);
        }

        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            OnApplicationColoursChanged(e);
        }

        /// <summary>
        /// Each flag triggers only its own hook. When several parts change together, the hooks run
        /// in the order application, border, toolstrip.
        /// </summary>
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

        /// <summary>
        /// The single colour-map entry pairs pure magenta (255, 0, 255) with the border colour.
        /// Wherever the base button applies ColorMap, that colour is drawn in the theme's border
        /// colour.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            BorderColor = ApplicationColours.Instance.BorderNormal;

            HoverBorderColor = ApplicationColours.Instance.BorderNormal;

            PressedBackColor = ApplicationColours.Instance.BorderLight;
            PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            PressedBorderColor = ApplicationColours.Instance.BorderNormal;

            ColorMap = new ColorMap[1];
            ColorMap[0] = new ColorMap();

            ColorMap[0].OldColor = Color.FromArgb(255, 0, 255);
            ColorMap[0].NewColor = ApplicationColours.Instance.BorderNormal;
        }

        protected virtual void OnUpdateToolStripColours()
        {
            UpdateBackColors();
        }

        private void UpdateBackColors()
        {
            UpdateBackColors(PublishAvailable);
        }

        /// <summary>
        /// When available, the button rests in the available colours and fills progress in the
        /// completed colours. When not available, the two pairs swap, so the progress fill always
        /// contrasts with the resting background.
        /// </summary>
        private void UpdateBackColors(bool publishAvailable)
        {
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

        /// <summary>
        /// A click forces the available pair regardless of PublishAvailable, so progress shown
        /// after the click fills in the completed colours. The next PublishAvailable set or
        /// toolstrip palette change recomputes both pairs.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            BackColor = ApplicationColours.Instance.PublishAvailableLight;
            BackColor2 = ApplicationColours.Instance.PublishAvailableNormal;
            HoverBackColor = ApplicationColours.Instance.PublishAvailableLightLight;
            HoverBackColor2 = ApplicationColours.Instance.PublishAvailableLight;
            
            ProgressBackColor = ApplicationColours.Instance.PublishCompletedLight;
            ProgressBackColor2 = ApplicationColours.Instance.PublishCompletedNormal;
        }

        /// <summary>
        /// An empty DisabledText selects the enabled image, and any text selects the disabled
        /// image.
        /// </summary>
        protected override void OnDisabledTextChanged(EventArgs e)
        {
            base.OnDisabledTextChanged(e);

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
            SetNormalImageFromByteArray(Resources.PublishLargeEnabled);
        }

        public virtual void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.PublishLargeDisabled);
        }

        /// <summary>
        /// The MemoryStream is left open because an image loaded from a stream needs that stream
        /// for as long as the image is used.
        /// </summary>
        protected void SetNormalImageFromByteArray(byte[] imageData)
        {
            MemoryStream ms = new MemoryStream(imageData);
            Image image = Image.FromStream(ms);
            NormalImage = image;
        }

        #region Painting

        /// <summary>
        /// The gradients are rebuilt before both background and foreground painting. This way the
        /// colour of the current state, whether resting, hover or pressed, is picked up on every
        /// paint.
        /// </summary>
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            CreateColorBlend();            
            
            base.OnPaintBackground(pevent);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            CreateColorBlend();            
            
            base.OnPaint(e);
        }

        /// <summary>
        /// Three colours at positions 0, 0.5 and 1, with the last two equal, make the first half
        /// fade from the light to the normal colour and the second half stay normal. The progress
        /// gradient uses the same layout.
        /// </summary>
        protected void CreateColorBlend()
        {
            Color backColor = GetCurrentBackColor();
            Color backColor2 = GetCurrentBackColor2();

            Color[] colors =
            {
                backColor,
                backColor2,
                backColor2            
            };

            Color[] progressColors =
            {
                ProgressBackColor,
                ProgressBackColor2,
                ProgressBackColor2            
            };

            float[] positions =
            { 
                 0, 0.5f, 1
            };

            ColorBlend colorBlend = new ColorBlend();
            colorBlend.Colors = colors;
            colorBlend.Positions = positions;
            GradientInterpolation = colorBlend;

            ColorBlend progressGradientInterpolation = new ColorBlend();
            progressGradientInterpolation.Colors = progressColors;
            progressGradientInterpolation.Positions = positions;
            ProgressGradientInterpolation = progressGradientInterpolation;
        }

        #endregion

        #region Flashing Publish Ready Button
        /// <summary>
        /// True only between StartFlashing and StopFlashing, while the timer exists and is enabled.
        /// </summary>
        public bool Flashing
        {
            get
            {
                 return ((m_timer != null) && (m_timer.Enabled));
            }
        }

        /// <summary>
        /// The current back colours are saved so the flash can alternate with them. Invoke runs the
        /// screen-reader notice on the control's own thread, which needs the control's handle to
        /// exist.
        /// </summary>
        public void StartFlashing()
        {
            if (m_timer != null)
            {
                m_timer.Enabled = false;
                m_timer.Dispose();
            }
            m_timer = new System.Timers.Timer();
            m_timer.Interval = 250;
            m_timer.SynchronizingObject = this;
            m_timer.Elapsed += new System.Timers.ElapsedEventHandler(Timer_Elapsed);
            
            m_originalBackColor = BackColor;
            m_originalBackColor2 = BackColor2;

            m_timer.Enabled = true;

            m_publishing = true;

            NotifyAccessibiltyDelegate del = 
                new NotifyAccessibiltyDelegate(NotifyStatusChange);

            Invoke(del);
        }
        
        private delegate void NotifyAccessibiltyDelegate();

        /// <summary>
        /// Switching briefly to the Alert role with a new name and raising SystemAlert makes screen
        /// readers announce "Publish Started". The role then goes back to Default and the name back
        /// to "Publish".
        /// </summary>
        private void NotifyStatusChange()
        {
            AccessibleRole = AccessibleRole.Alert;
            AccessibleName = "Publish Started";
            AccessibilityNotifyClients(AccessibleEvents.SystemAlert, -1);
            AccessibleRole = AccessibleRole.Default;
            AccessibleName = "Publish";
        }

        /// <summary>
        /// m_flash starts false, so the first tick shows the completed pair and the next restores
        /// the saved colours. If the saved colours already are the completed pair, the available
        /// pair is used instead so the flash stays visible.
        /// </summary>
        private void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick queued before StopFlashing must not recolour the button.
            if (sender != m_timer)
            {
                return;
            }

            Color newBackColor;
            Color newBackColor2;

            if (m_flash)
            {
                if ((m_originalBackColor == ApplicationColours.Instance.PublishCompletedLight) &&
                    (m_originalBackColor2 == ApplicationColours.Instance.PublishCompletedNormal))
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

            BackColor = newBackColor;
            BackColor2 = newBackColor2;
            
            m_flash = !m_flash;
        }

        /// <summary>
        /// Always returns to the available colour pair, whatever PublishAvailable holds.
        /// </summary>
        public void StopFlashing()
        {
            m_timer.Enabled = false;
            m_timer.Dispose();
            m_timer = null;

            m_publishing = false;
            UpdateBackColors(true);
        }
        #endregion

        private bool m_publishAvailable;
        public bool PublishAvailable
        {
            get { return m_publishAvailable; }
            set 
            {
                m_publishAvailable = value;
                UpdateBackColors();
            }
        }

        #region Fields
        private bool m_publishing;
        private System.Timers.Timer m_timer;
        private Color m_originalBackColor;
        private Color m_originalBackColor2;
        private bool m_flash;
 
        #endregion

        protected override AccessibleObject CreateAccessibilityInstance()
        {
            return new PublishButtonAccessibleObject(this);
        }

        /// <summary>
        /// A progress Value of 100 or more is announced as "Publish Completed" through the same
        /// brief Alert switch. Lower values use the base notification.
        /// </summary>
        protected override void NotifyValueChange()
        {
            if (Value > 99)
            {
                AccessibleRole = AccessibleRole.Alert;
                AccessibleName = "Publish Completed";
                AccessibilityNotifyClients(AccessibleEvents.SystemAlert, -1);
                AccessibleRole = AccessibleRole.Default;
                AccessibleName = "Publish";
            }
            else
            {
                base.NotifyValueChange();
            }
        }
    }

    internal class PublishButtonAccessibleObject : ProgressGradientEllipseImageButtonAccessible
    {
        #region Constructors
        public PublishButtonAccessibleObject(
            PublishButton owner) : base(owner)
        {
        }
        #endregion

        /// <summary>
        /// Returns the base progress value while the parent form reports a publish in progress.
        /// Returns "completed" when the button is enabled and nothing is left to publish. In every
        /// other case, including a disabled button or a parent that is not an ApplicationForm, it
        /// returns empty.
        /// </summary>
        public override string Value
        {
            get
            {
                // Exposes "completed" for "Value" into Accessibility, so the NVDA screen reader
                // won't read the Value of the button as "Publish" (the Name is read by NVDA).
                PublishButton button = Owner as PublishButton;
                if ((button != null) && 
                    (String.IsNullOrEmpty(button.DisabledText)))
                {
                    ApplicationForm applicationForm = button.Parent as ApplicationForm;
                    if ((applicationForm != null) &&
                        (applicationForm.PublishInProgress))
                    {
                        return base.Value;
                    }
                    else if (!button.PublishAvailable)
                    {
                        return "completed";
                    }
                }

                return String.Empty;
            }
        }

        /// <summary>
        /// A non-empty DisabledText is reported as Unavailable, whatever the control's Enabled
        /// state.
        /// </summary>
        public override AccessibleStates State
        {
            get
            {
                PublishButton button = Owner as PublishButton;
                if ((button != null) &&
                    (!String.IsNullOrEmpty(button.DisabledText)))
                    {
                        return AccessibleStates.Unavailable;
                    }

                return base.State;
            }
        }

        /// <summary>
        /// The base progress role is kept only while Value lies strictly between 0 and 100 and the
        /// button is not disabled. Otherwise the control's own AccessibleRole is returned, which is
        /// Alert during the brief announcements.
        /// </summary>
        public override AccessibleRole Role
        {
            get
            {
                PublishButton button = Owner as PublishButton;
                if ((button != null) &&
                    (String.IsNullOrEmpty(button.DisabledText)) &&
                    (button.Value > 0) && (button.Value < 100))
                {
                    return base.Role;
                }

                return button.AccessibleRole;
            }
        }
    }
}
