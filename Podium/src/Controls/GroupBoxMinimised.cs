/*
 * Shows a collapsed panel as a fixed-width "+" button with a title tool strip to its right, and
 * raises MaximiseClick when the enabled button is clicked. The constructor subscribes to
 * application-wide singletons for font, colour, refresh and enable/disable events, and each
 * handler restyles or re-labels the button. Disable and enable requests are stored in a lazily
 * created EnableDisableUserInterface object, which RefreshUserInterface then reads to set the
 * button's disabled text and tool tip. A title change resizes the button and strip through
 * AdjustSize, and after that first resize every later size change is laid out the same way.
 */
#region Controls

using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Evdador.Diagnostics;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;
using GradientTextButton = Evdador.Forms.GradientTextButton;

#endregion

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Base class for all group boxes.
    /// </summary>
    internal class GroupBoxMinimised : UserControl
    {
        #region Constants

        /// <summary>
        /// Get size (in pixels) of the border around the text.
        /// </summary>
        private const int TextBorder = 3;

        #endregion

        #region Designer

        /// <summary>
        /// Created by InitializeComponent and released in Dispose; the child controls themselves
        /// are added to Controls and left to the base class.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Holds the visible title text and reports its own required width, which drives the layout
        /// in AdjustSize and CalculateRequiredWidth.
        /// </summary>
        private GroupBoxMinimisedToolStrip titleToolStrip;
        private GradientTextButton maximiseButton;

        /// <summary>
        /// The application-wide subscriptions are removed and the components container is disposed
        /// here before the base class runs its own disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationFonts.Instance.FontChanged -= new EventHandler(ApplicationFonts_FontChanged);
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
                ApplicationController.Instance.RefreshUserInterface -= ApplicationController_RefreshUserInterface;
                ApplicationController.Instance.DisableUserInterface -= new DisableUserInterfaceEventHandler(ApplicationController_DisableUserInterface);
                ApplicationController.Instance.EnableUserInterface -= new EnableUserInterfaceEventHandler(ApplicationController_EnableUserInterface);
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The strip starts at x=31, so it overlaps the 32-pixel button by one pixel, the same
        /// overlap AdjustSize keeps with Right - 1; AutoScaleMode None means these pixel sizes are
        /// not rescaled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.titleToolStrip = new GroupBoxMinimisedToolStrip();
            this.maximiseButton = new GradientTextButton();

            this.SuspendLayout();

            // maximiseButton
            this.maximiseButton.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left)));
            this.maximiseButton.AutoSize = false;
            this.maximiseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.maximiseButton.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
            this.maximiseButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.maximiseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.maximiseButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.maximiseButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.maximiseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.maximiseButton.Location = new System.Drawing.Point(0, 0);
            this.maximiseButton.Margin = new System.Windows.Forms.Padding(0);
            this.maximiseButton.Name = "minimiseButton";
            this.maximiseButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.maximiseButton.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.maximiseButton.Shadow = true;
            this.maximiseButton.ShadowColor = System.Drawing.Color.White;
            this.maximiseButton.Size = new System.Drawing.Size(32, 32);
            this.maximiseButton.TabIndex = 0;
            this.maximiseButton.Text = "+";

            this.titleToolStrip.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right)));
            this.titleToolStrip.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.titleToolStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.titleToolStrip.Location = new System.Drawing.Point(31, 0);
            this.titleToolStrip.Margin = new Padding(0);
            this.titleToolStrip.Name = "titleToolStrip";
            this.titleToolStrip.Size = new System.Drawing.Size(117, 32);
            this.titleToolStrip.TabIndex = 1;
            this.titleToolStrip.TabStop = false;
            this.titleToolStrip.Title = "Title";

            // GroupBoxMinimised
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 19F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.maximiseButton);
            this.Controls.Add(this.titleToolStrip);
            this.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "GroupBoxMinimised";
            this.Size = new System.Drawing.Size(148, 32);
            this.ResumeLayout(false);
        }

        #endregion

        #region Events

        /// <summary>
        /// Occurs when the user presses the mimise button.
        /// </summary>
        [Category("Action")]
        public event EventHandler MaximiseClick;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        [Browsable(true)]
        [Category("Appearance")]
        [Description("The text associated with the title button.")]
        public string Title
        {
            // The tool strip owns the title, so this property keeps no copy of its own.
            get { return titleToolStrip.Title; }
            set
            {
                // The strip is updated first because the accessible name below reads Title back
                // from it.
                titleToolStrip.Title = value;
                maximiseButton.AccessibleName = Sr.GetString("AccessibleMinimisedGroupBox_Name", Title);
            }
        }

        /// <summary>
        /// Get the enable/disable user interface object.
        /// </summary>
        [Browsable(false)]
        protected EnableDisableUserInterface EnableDisableUserInterface
        {
            get
            {
                // Created on first access, so handlers can use the object without any constructor
                // set-up.
                if (m_enableDisableUserInterface == null)
                {
                    m_enableDisableUserInterface = new EnableDisableUserInterface();
                }
                return m_enableDisableUserInterface;
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Object to record if we should be disabling the user interface.
        /// </summary>
        private EnableDisableUserInterface m_enableDisableUserInterface = null;

        #endregion

        #region Variables

        /// <summary>
        /// Indicates that we are allowed to size the group box.
        /// </summary>
        private bool m_allowSize = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Creates a new instance of the GroupBoxMinimised class.
        /// </summary>
        public GroupBoxMinimised()
        {
            // Initialise the components within this control
            InitializeComponent();

            // We want to be notified when the fonts change
            ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);

            // We want to be notified when the application colour changes.
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
            // A panel's strip is made on its first minimise, after the colours were loaded, so it
            // takes the current ones.
            OnApplicationColoursChanged(this, new ApplicationColoursChangedEventArgs(true, true, true));

            // Subscribe to the refresh all user interface event
            ApplicationController.Instance.RefreshUserInterface += ApplicationController_RefreshUserInterface;

            // Should we disable the user interface?
            ApplicationController.Instance.DisableUserInterface += new DisableUserInterfaceEventHandler(ApplicationController_DisableUserInterface);

            // Should we enable the user interface again?
            ApplicationController.Instance.EnableUserInterface += new EnableUserInterfaceEventHandler(ApplicationController_EnableUserInterface);

            // We want to know when the user presses the maximise button
            maximiseButton.Click += new EventHandler(maximiseButton_Click);

            // We want to know when the title changes
            titleToolStrip.TitleChanged += new EventHandler(titleToolStrip_TitleChanged);

            // Rename this group box for disabled users
            maximiseButton.AccessibleName = Sr.GetString("AccessibleMinimisedGroupBox_Name", Title);
            // Focusing the button by keyboard force-shows its tool tip, and so does
            // SelectFirstControl.
            maximiseButton.Enter += new EventHandler(maximiseButton_Enter);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// Give the focus to the first control.
        /// </summary>
        public void SelectFirstControl()
        {
            // Controls holds the button and then the strip; the strip has TabStop false, so only
            // the button at TabIndex 0 can match.
            foreach (Control control in Controls)
            {
                if (control.TabStop && control.TabIndex == 0)
                {
                    control.Focus();
                    // Only the first match is focused; if nothing matches, focus is left where it
                    // was.
                    break;
                }
            }
        }

        #region Tool Tip Events

        /// <summary>
        /// Event raised when this button is about to receive the focus.
        /// </summary>
        /// <param name="sender">The object sending this event.</param>
        /// <param name="e">The event arguments for this event.</param>
        private void maximiseButton_Enter(object sender, EventArgs e)
        {
            // Show the enabled or disabled tool tip for the button.
            GradientTextButton button = sender as GradientTextButton;
            // The cast guards against a sender other than a GradientTextButton, in which case no
            // tool tip is shown.
            if (button != null)
            {
                if (button.Enabled)
                {
                    ApplicationController.Instance.EnabledToolTip.ForceShow(button);
                }
                else
                {
                    ApplicationController.Instance.DisabledToolTip.ForceShow(button);
                }
            }
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// We must update the fonts used in this control.
        /// </summary>
        private void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            // Use the application's main font
            Font = ApplicationFonts.Instance.Font;

            // Change the fonts used to draw the text
            maximiseButton.Font = Font;
            // Hover and pressed fonts are separate properties, so setting Font alone would leave
            // them at the designer's font.
            maximiseButton.HoverFont = Font;
            maximiseButton.PressedFont = Font;
        }

        /// <summary>
        /// Make sure the buttons are in the required enable/disable state.
        /// </summary>
        private void RefreshUserInterface()
        {
            // Set the tooltips
            if (!this.EnableDisableUserInterface.EnableUserInterface && !this.EnableDisableUserInterface.Ignore.Contains("maximiseButton"))
            {
                // A disable request gives the button the request's reason as its disabled text,
                // unless the request listed "maximiseButton" as exempt.
                maximiseButton.DisabledText = this.EnableDisableUserInterface.Reason;
            }
            else
            {
                // Enabled, or exempt from the disable request: the disabled text is cleared.
                maximiseButton.DisabledText = "";
            }

            // Set tool tips
            string toolTip = "";
            // The match is exact and case-sensitive, so any other title, including the designer's
            // "Title", leaves the tool tip empty.
            switch (Title)
            {
                case "podcast":
                    toolTip = Sr.GetString("GroupBoxMinimised_maximisePodcastPanel_ToolTip");
                    break;
                case "episode":
                    toolTip = Sr.GetString("GroupBoxMinimised_maximiseEpisodePanel_ToolTip");
                    break;
                case "chapters":
                    toolTip = Sr.GetString("GroupBoxMinimised_maximiseChaptersPanel_ToolTip");
                    break;
                case "script":
                    toolTip = Sr.GetString("GroupBoxMinimised_maximiseScriptPanel_ToolTip");
                    break;
                case "sound":
                    toolTip = Sr.GetString("GroupBoxMinimised_maximiseSoundPanel_ToolTip");
                    break;
            }
            // With tool tips switched off the existing tool tip is left untouched rather than
            // cleared.
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(maximiseButton, toolTip);
            }
        }

        /// <summary>
        /// We must refresh the user interface.
        /// </summary>
        private void ApplicationController_RefreshUserInterface(object sender, EventArgs e)
        {
            // The shared refresh event needs no state change, only a re-read of the stored enable
            // state.
            RefreshUserInterface();
        }

        /// <summary>
        /// We must disable the user interface.
        /// </summary>
        private void ApplicationController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
        {
            // The state is stored before RefreshUserInterface runs because that method reads
            // Reason and Ignore back from this object.
            this.EnableDisableUserInterface.Reason = e.Reason;
            // The ignore list is copied into a new list, so later changes to the event's
            // collection do not reach this control.
            this.EnableDisableUserInterface.Ignore = new System.Collections.Generic.List<string>(e.Ignore);
            this.EnableDisableUserInterface.EnableUserInterface = false;
            RefreshUserInterface();
        }

        /// <summary>
        /// We must enable the user interface.
        /// </summary>
        private void ApplicationController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
        {
            // Resetting Reason and Ignore as well as the flag leaves no exemptions or reason from
            // the last disable request behind.
            this.EnableDisableUserInterface.Reason = "";
            this.EnableDisableUserInterface.Ignore = new System.Collections.Generic.List<string>();
            this.EnableDisableUserInterface.EnableUserInterface = true;
            RefreshUserInterface();
        }

        /// <summary>
        /// We must notify our observers that the user has requested this panel to be maximised.
        /// </summary>
        private void maximiseButton_Click(object sender, System.EventArgs e)
        {
            // Clicks on a disabled button are only traced at Verbose level and raise no event.
            if (maximiseButton.Enabled)
            {
                // The handlers run synchronously inside OnMaximiseClick, so the "Done" line is
                // written only after every subscriber has returned.
                Trace.WriteLine(" -- " + titleToolStrip.Title + " Maximise -- ", System.Diagnostics.TraceLevel.Info);
                OnMaximiseClick(e);
                Trace.WriteLine(" -- Done: " + titleToolStrip.Title + " maximised -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- " + titleToolStrip.Title + " Maximise (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
            }
        }

        /// <summary>
        /// Calculate the width required to display the entire group box.
        /// </summary>
        public int CalculateRequiredWidth()
        {
            // Adds the button's full 32-pixel width to the strip's need, e.g. a strip needing 117
            // gives 149, the same total AdjustSize sets when the button keeps its full width.
            int toolStripWidth = titleToolStrip.CalculateRequiredWidth();
            return toolStripWidth + 32;
        }

        /// <summary>
        /// Adjust the size of the title button and tool strip control to fit.
        /// </summary>
        private void AdjustSize()
        {
            // The button has a fixed size, the tool strip can change size to meet our requirements
            int titleWidth = titleToolStrip.CalculateRequiredWidth();

            // Left button has a fixed size...
            int left = Math.Min(32, Width - titleWidth + 1);
            // Example: Width 148 and title 117 give min(32, 32) = 32, a full button; Width 100
            // gives min(32, -16) = -16, raised to the 10-pixel floor.
            maximiseButton.Size = new Size(Math.Max(10, left), 32);

            // Overlap the tool strip with the button so the borders line up
            titleToolStrip.Left = maximiseButton.Right - 1;
            // The strip takes all the remaining width, e.g. 148 - 31 = 117.
            titleToolStrip.Width = Width - titleToolStrip.Left;

            // Make sure our overall minimum size is the same as the desired width of the panel
            m_allowSize = false;
            // Setting Width fires OnSizeChanged, and clearing the flag first stops it calling back
            // into AdjustSize; with the numbers above the width becomes 32 + 117 = 149, or 10 +
            // 117 = 127 for the narrow case.
            Width = maximiseButton.Width + titleWidth;
            // Leaving the flag set means every later resize re-runs this layout; it only becomes
            // true after the first title change.
            m_allowSize = true;
        }

        /// <summary>
        /// Notify anyone interested that the user has indicated they wish to maximise this panel.
        /// </summary>
        protected virtual void OnMaximiseClick(System.EventArgs e)
        {
            // With no subscribers a click does nothing beyond the trace lines.
            if (MaximiseClick != null)
            {
                MaximiseClick(this, e);
            }
        }

        /// <summary>
        /// We must resize ourselves as the title has changed.
        /// </summary>
        private void titleToolStrip_TitleChanged(object sender, System.EventArgs e)
        {
            // The subscription is made after InitializeComponent, so the designer's "Title" does
            // not trigger this; only later title changes do.
            AdjustSize();
        }

        /// <summary>
        /// Our minimum and maximum size must be fixed by our parent.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            // The base class runs first so Resize and SizeChanged subscribers are notified before
            // the layout is redone.
            base.OnSizeChanged(e);

            // Our minimum and maximum size must be fixed by our parent.
            if (m_allowSize)
            {
                // Skipped while the flag is false, both before the first title change and during
                // AdjustSize's own width change.
                AdjustSize();
            }
        }

        #endregion

        #region Virtual Function Overrides

        /// <summary>
        /// We must update our colours if the application colours change.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            // The flags are checked separately, so one notification can run any mix of the three
            // updates.
            if (e.ApplicationChanged)
            {
                // This update runs only in subclasses that override the empty hook below.
                OnUpdateApplicationColours();
            }
            if (e.ToolStripChanged)
            {
                OnUpdateToolStripColours();
            }
            if (e.BorderChanged)
            {
                OnUpdateBorderColours();
            }
        }

        /// <summary>
        /// We must update our colours if the application colours change.
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {
        }

        /// <summary>
        /// We must update our colours if the application colours change.
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {
            // The normal gradient runs from ToolStripLight to ToolStripNormal, and hover shifts it
            // one step lighter.
            maximiseButton.BackColor = ApplicationColours.Instance.ToolStripLight;
            maximiseButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
            maximiseButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            maximiseButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
            // The shadow colours are also set in OnUpdateBorderColours with the same values, so
            // either flag refreshes them.
            maximiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            maximiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            maximiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }

        /// <summary>
        /// We must update our colours if the application colours change.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            // Text colours follow the border flag, not the tool strip flag.
            maximiseButton.ForeColor = ApplicationColours.Instance.TextColour;
            maximiseButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            maximiseButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;

            maximiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            maximiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            maximiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

            // The pressed gradient uses the border palette while the normal and hover gradients
            // use the tool strip palette.
            maximiseButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
            maximiseButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;

            // Alpha 128 of 255 gives a roughly half-transparent BorderNormal, and all three button
            // states use it.
            maximiseButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            maximiseButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            maximiseButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
        }

        #endregion

        #endregion
    }
}
