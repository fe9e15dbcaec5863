using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;
using System.Windows.Forms;

using Evdador.Diagnostics;
using Evdador.Forms;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Collapsed group header: a fixed 32 × 32 "+" button at the left and a title strip from x =
    /// 31, one pixel over the button. The width follows the title. MaximiseClick is raised only
    /// when the button is clicked while enabled.
    /// </summary>
    internal class GroupBoxMinimised : UserControl
    {
        private const int TextBorder = 3;

        private IContainer components;
        private GroupBoxMinimisedToolStrip titleToolStrip;
        private GradientTextButton maximiseButton;
        
        private EnableDisableUserInterface m_enableDisableUserInterface;

        /// <summary>
        /// Releases the unmanaged resources used by the System.Windows.Forms.Control and its child controls and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                ApplicationFonts.Instance.FontChanged -= new EventHandler(ApplicationFonts_FontChanged);
                ApplicationColours.Instance.ApplicationColoursChanged -= new Podium.ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
                ApplicationController.Instance.RefreshUserInterface -= new EventHandler(ApplicationController_RefreshUserInterface);
                ApplicationController.Instance.DisableUserInterface -= new DisableUserInterfaceEventHandler(ApplicationController_DisableUserInterface);
                ApplicationController.Instance.EnableUserInterface -= new EnableUserInterfaceEventHandler(ApplicationController_EnableUserInterface);
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.titleToolStrip = new Evdador.Podium.Controls.GroupBoxMinimisedToolStrip();
            this.maximiseButton = new Evdador.Forms.GradientTextButton();
            this.SuspendLayout();
            // 
            // minimiseButton
            // 
            this.maximiseButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.maximiseButton.AutoSize = false;
            this.maximiseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.maximiseButton.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
            this.maximiseButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.maximiseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.maximiseButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maximiseButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.maximiseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.maximiseButton.Location = new System.Drawing.Point(0, 0);
            this.maximiseButton.Margin = new System.Windows.Forms.Padding(0);
            this.maximiseButton.Name = "minimiseButton";
            this.maximiseButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.maximiseButton.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.maximiseButton.Shadow = true;
            this.maximiseButton.ShadowColor = System.Drawing.Color.White;
            this.maximiseButton.Size = new System.Drawing.Size(32, 32);
            this.maximiseButton.TabIndex = 1;
            this.maximiseButton.Text = "+";
            // 
            // titleToolStrip
            // 
            this.titleToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.titleToolStrip.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleToolStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.titleToolStrip.Location = new System.Drawing.Point(31, 0);
            this.titleToolStrip.Margin = new System.Windows.Forms.Padding(0);
            this.titleToolStrip.Name = "titleToolStrip";
            this.titleToolStrip.Size = new System.Drawing.Size(117, 32);
            this.titleToolStrip.TabIndex = 2;
            this.titleToolStrip.Title = "Title";
            // 
            // GroupBoxMinimised
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.maximiseButton);
            this.Controls.Add(this.titleToolStrip);
            this.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "GroupBoxMinimised";
            this.Size = new System.Drawing.Size(148, 32);
            this.ResumeLayout(false);

        }
        #endregion

        #region Construction
        /// <summary>
        /// Initialises a new instance of the <see cref="GroupBoxMinimised"/> class.
        /// </summary>
        public GroupBoxMinimised()
        {
            // The child controls must exist before the handlers below are hooked, since the
            // handlers use them. The title set inside InitializeComponent is applied before
            // TitleChanged is hooked, so it does not resize the control.
            this.InitializeComponent();

            ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);

            ApplicationColours.Instance.ApplicationColoursChanged += new Podium.ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
            ApplicationController.Instance.RefreshUserInterface += new EventHandler(ApplicationController_RefreshUserInterface);
            ApplicationController.Instance.DisableUserInterface += new DisableUserInterfaceEventHandler(ApplicationController_DisableUserInterface);
            ApplicationController.Instance.EnableUserInterface += new EnableUserInterfaceEventHandler(ApplicationController_EnableUserInterface);

            this.maximiseButton.Click += new EventHandler(maximiseButton_Click);
            this.titleToolStrip.TitleChanged += new EventHandler(titleToolStrip_TitleChanged);
        }
        #endregion

        void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            // Applies the application font to this control and to all three button fonts; the
            // width is not recalculated here.
            this.Font = ApplicationFonts.Instance.Font;
            maximiseButton.Font = this.Font;
            maximiseButton.HoverFont = this.Font;
            maximiseButton.PressedFont = this.Font;
        }

        #region Public Properties
        /// <summary>
        /// Occurs when [maximise click].
        /// </summary>
        [Category("Action")]
        public event EventHandler MaximiseClick;
        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>The title.</value>
        /// <remarks>
        /// When the title is changed the size of the group box changes to fit the new text.
        /// </remarks>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("The text associated with the title button.")]
        public string Title
        {
            get
            {
                return titleToolStrip.Title;
            }
            set
            {
                // Resizing happens in titleToolStrip_TitleChanged, through the strip's
                // TitleChanged event.
                titleToolStrip.Title = value;
            }
        }
        /// <summary>
        /// Gets or sets the enable disable user interface used to determine when the control's UserInterface
        /// can be enabled or disabled.
        /// </summary>
        /// <value>The enable disable user interface.</value>
        [Browsable(false)]
        protected EnableDisableUserInterface EnableDisableUserInterface
        {
            get
            {
                // Created on first use, so it is never null.
                if (m_enableDisableUserInterface == null)
                {
                    m_enableDisableUserInterface = new EnableDisableUserInterface();
                }
                return m_enableDisableUserInterface;
            }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Raises the disable user interface event by setting the enable disable user interface class.
        /// This, together with the RefreshUserInterface event allows the control to refresh a group of controls
        /// based on the current environment state controlled by the ApplicationController.
        /// </summary>
        void RefreshUserInterface()
        {
            // Shows the lock reason as the button's disabled text only while the interface is
            // disabled and "maximiseButton" is not in Ignore. The match is on that literal, while
            // the control's Name is "minimiseButton".
            if (!this.EnableDisableUserInterface.EnableUserInterface &&
                !this.EnableDisableUserInterface.Ignore.Contains("maximiseButton"))
            {
                maximiseButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                maximiseButton.DisabledText = "";
            }

            // The tool tip is set only when tool tips are not Off.
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                string maximiseToolTip = Sr.GetString("GroupBoxMinimised_maximiseButton_ToolTip");
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(maximiseButton, maximiseToolTip);
            }
        }
        #endregion
        #region Private Methods
        void ApplicationController_RefreshUserInterface(object sender, EventArgs e)
        {
            RefreshUserInterface();
        }
        void ApplicationController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
        {
            this.EnableDisableUserInterface.Reason = e.Reason;
            // Copied into a new list, so later changes to the event's collection do not reach this
            // control. A null Ignore throws here.
            this.EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
            this.EnableDisableUserInterface.EnableUserInterface = false;
            RefreshUserInterface();
        }
        void ApplicationController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
        {
            // Clears the reason and the ignore list before refreshing, so the button's disabled
            // text is emptied.
            this.EnableDisableUserInterface.Reason = "";
            this.EnableDisableUserInterface.Ignore = new List<string>();

            this.EnableDisableUserInterface.EnableUserInterface = true;
            RefreshUserInterface();
        }

        /// <summary>
        /// Handles the Click event of the maximiseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        void maximiseButton_Click(object sender, EventArgs e)
        {
            // Clicks on a disabled button are only traced, at Verbose. Enabled clicks raise
            // MaximiseClick between two Info traces.
            if (maximiseButton.Enabled == true)
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- " + this.titleToolStrip.Title + " Maximise -- ", TraceLevel.Info);

                OnMaximiseClick(e);

                Evdador.Diagnostics.Trace.WriteLine(" -- Done -- ", TraceLevel.Info);
            }
            else
            {
                Evdador.Diagnostics.Trace.WriteLine(" -- " + this.titleToolStrip.Title + " Maximise (Disabled) -- ", TraceLevel.Verbose);
            }
        }
        /// <summary>
        /// Adjusts the size of the control based on its calculated required size. This must be called when changes
        /// are made to the title text.
        /// </summary>
        void AdjustSize()
        {
            // The width is the 32 px button plus the title's required width: a title needing 117
            // px gives 149. m_allowSize is cleared around the assignment because setting Width
            // raises SizeChanged, which would call back into this method.
            int width = this.titleToolStrip.CalculateRequiredWidth();
            this.maximiseButton.Size = new Size(32, 32);
            this.titleToolStrip.Left = 31;
            m_allowSize = false;
            this.Width = this.maximiseButton.Width + width;
            m_allowSize = true;
        }
        #endregion
        #region Protected Virtual Methods
        /// <summary>
        /// Raises the <see cref="E:Click"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnMaximiseClick(EventArgs e)
        {
            if (MaximiseClick != null)
            {
                MaximiseClick(this, e);
            }
        }
        void titleToolStrip_TitleChanged(object sender, EventArgs e)
        {
            AdjustSize();
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.Forms.Control.SizeChanged"/> event.
        /// </summary>
        /// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Any later resize from outside snaps back to the title-based width. Before the first
            // AdjustSize, m_allowSize is false and sizes are left as given.
            if (m_allowSize == true)
            {
                AdjustSize();
            }
        }
        /// <summary>
        /// Starts false; only AdjustSize sets it true.
        /// </summary>
        bool m_allowSize;
        #endregion
        #region Virtual ApplicationColours Event Protected Methods
        /// <summary>
        /// Raises the <see cref="E:ApplicationColoursChanged"/> event.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Evdador.Podium.ApplicationColoursChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            // The three flags are independent, and several can be set in one event.
            if (e.ApplicationChanged == true)
            {
                OnUpdateApplicationColours();
            }
            if (e.ToolStripChanged == true)
            {
                OnUpdateToolStripColours();
            }
            if (e.BorderChanged == true)
            {
                OnUpdateBorderColours();
            }
        }
        /// <summary>
        /// Raises the application colours changed event by updating the application colours.
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {
        }
        /// <summary>
        /// Raises the application colours changed event by updating the toolstrip colours.
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {
            maximiseButton.BackColor = Podium.ApplicationColours.Instance.ToolStripLight;
            maximiseButton.BackColor2 = Podium.ApplicationColours.Instance.ToolStripNormal;
            maximiseButton.HoverBackColor = Podium.ApplicationColours.Instance.ToolStripLightLight;
            maximiseButton.HoverBackColor2 = Podium.ApplicationColours.Instance.ToolStripLight;

            // Shadow colours are set by both the toolstrip and the border updates, so either
            // change alone refreshes them.
            maximiseButton.ShadowColor = Podium.ApplicationColours.Instance.TextShadowColour;
            maximiseButton.HoverShadowColor = Podium.ApplicationColours.Instance.TextShadowHoverColour;
            maximiseButton.PressedShadowColor = Podium.ApplicationColours.Instance.TextShadowPressedColour;
        }
        /// <summary>
        /// Raises the application colours changed event by updating the border colours.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            maximiseButton.ForeColor = Podium.ApplicationColours.Instance.TextColour;
            maximiseButton.HoverForeColor = Podium.ApplicationColours.Instance.TextHoverColour;
            maximiseButton.PressedForeColor = Podium.ApplicationColours.Instance.TextPressedColour;

            maximiseButton.ShadowColor = Podium.ApplicationColours.Instance.TextShadowColour;
            maximiseButton.HoverShadowColor = Podium.ApplicationColours.Instance.TextShadowHoverColour;
            maximiseButton.PressedShadowColor = Podium.ApplicationColours.Instance.TextShadowPressedColour;

            maximiseButton.PressedBackColor = Podium.ApplicationColours.Instance.BorderLight;
            maximiseButton.PressedBackColor2 = Podium.ApplicationColours.Instance.BorderNormal;

            // Borders are drawn at alpha 128, half transparent, and are the same in every state.
            maximiseButton.BorderColor = Color.FromArgb(128, Podium.ApplicationColours.Instance.BorderNormal);
            maximiseButton.HoverBorderColor = Color.FromArgb(128, Podium.ApplicationColours.Instance.BorderNormal);
            maximiseButton.PressedBorderColor = Color.FromArgb(128, Podium.ApplicationColours.Instance.BorderNormal);
        }
        #endregion
    }
}
