/*
 * Wraps a GradientTextButton as one entry of a PopupMenu and keeps the button's fonts and colours
 * in step with the application-wide ApplicationFonts and ApplicationColours singletons. The
 * constructor lays out the button, applies the current font and subscribes to both singletons'
 * change events. Colours are not applied at construction: they are set only when RefreshColours is
 * called or ApplicationColoursChanged is raised. Click and Enter on the button are forwarded to
 * the parent PopupMenu, which must therefore be the button's direct parent. Object carries an
 * arbitrary value the menu can read back from the item passed to it.
 */
using System;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// A plain class rather than a control: Control exposes the button that is added to the menu,
    /// and subclasses can widen behaviour through the virtual colour and font hooks.
    /// </summary>
    internal class PopupMenuItem
    {
        #region Protected Fields

        /// <summary>
        /// The control object for this item.
        /// </summary>
        protected GradientTextButton m_textButton = new GradientTextButton();

        /// <summary>
        /// The object object for this item.
        /// </summary>
        protected object m_object;

        #endregion Protected Fields

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PopupMenuItem"/> class.
        /// </summary>
        public PopupMenuItem()
        {
            // initialise the control components
            InitialiseComponent();

            // Colours change on any later ApplicationColoursChanged event, and RefreshColours
            // pushes the current colours immediately.
            ApplicationColours.Instance.ApplicationColoursChanged += OnApplicationColoursChanged;
            // Font changes are routed through OnApplicationFontChanged so that subclasses can
            // override the reaction.
            ApplicationFonts.Instance.FontChanged += ApplicationFonts_FontChanged;
            // Both subscriptions are released when the button is disposed.
            m_textButton.Disposed += TextButton_Disposed;
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Gets the control.
        /// </summary>
        /// <value>The control.</value>
        public virtual Control Control
        {
            get
            {
                // The same GradientTextButton instance is returned on every call, so the menu
                // hosts exactly this button.
                return m_textButton;
            }
        }

        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>The text.</value>
        public virtual string Text
        {
            get
            {
                return m_textButton.Text;
            }

            set
            {
                // Writes straight through to the button, so the displayed caption and Text never
                // differ.
                m_textButton.Text = value;
            }
        }

        /// <summary>
        /// Gets or sets the object.
        /// </summary>
        /// <value>The object.</value>
        public virtual object Object
        {
            get
            {
                return m_object;
            }

            set
            {
                // Stored only; nothing in this class reads it, so it is whatever the caller last
                // assigned, or null.
                m_object = value;
            }
        }

        #endregion Public Properties

        #region Event Handlers

        /// <summary>
        /// Applications the fonts_ font changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            OnApplicationFontChanged(e);
        }

        /// <summary>
        /// Detaches from the application-wide events when the button is disposed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void TextButton_Disposed(object sender, EventArgs e)
        {
            ApplicationColours.Instance.ApplicationColoursChanged -= OnApplicationColoursChanged;
            ApplicationFonts.Instance.FontChanged -= ApplicationFonts_FontChanged;
        }

        /// <summary>
        /// Called when [application font changed].
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected virtual void OnApplicationFontChanged(EventArgs e)
        {
            // Normal, hover and pressed states all get the same application font, so the button's
            // text size does not jump as the mouse interacts with it.
            m_textButton.Font = ApplicationFonts.Instance.Font;
            m_textButton.HoverFont = ApplicationFonts.Instance.Font;
            m_textButton.PressedFont = ApplicationFonts.Instance.Font;
        }

        /// <summary>
        /// Initialises the component.
        /// </summary>
        private void InitialiseComponent()
        {
            // With AutoSize off, the fixed 100 by 32 size below holds regardless of the text
            // length.
            m_textButton.AutoSize = false;
            m_textButton.BorderStyle = BorderStyle.FixedSingle;
            m_textButton.Size = new Size(100, 32);
            // Zero margin lets consecutive items sit flush against each other inside the menu.
            m_textButton.Margin = new Padding(0);
            // Both handlers cast Control.Parent to PopupMenu, so these events assume the button
            // has already been added to one.
            m_textButton.Click += TextButton_Click;
            m_textButton.Enter += TextButton_Enter;
            m_textButton.Name = "textButton";

            // update colours and fonts
            OnApplicationFontChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Refreshes the colours.
        /// </summary>
        public void RefreshColours()
        {
            // All three flags are true, so application, tool strip and border colours are all
            // reapplied from the current ApplicationColours values.
            OnApplicationColoursChanged(this, new ApplicationColoursChangedEventArgs(true, true, true));
        }

        /// <summary>
        /// Handles the Click event of the textButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void TextButton_Click(object sender, EventArgs e)
        {
            // With no parent the cast yields null and ClickItem throws; a parent of any other type
            // makes the cast throw.
            PopupMenu menu = (PopupMenu)Control.Parent;
            menu.ClickItem(this);
        }

        /// <summary>
        /// Handles the Enter event of the m_textButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void TextButton_Enter(object sender, EventArgs e)
        {
            PopupMenu menu = (PopupMenu)Control.Parent;
            // Lets the menu react to keyboard focus reaching this item, just as ClickItem lets it
            // react to a click.
            menu.EnterItem(this);
        }

        /// <summary>
        /// Called when [application colours changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="Evdador.Forms.ApplicationColoursChangedEventArgs"/> instance containing the event data.</param>
        protected virtual void OnApplicationColoursChanged(Object sender, ApplicationColoursChangedEventArgs e)
        {
            // Each flag selects one independent group, so a change that only affects borders
            // leaves the tool strip gradients untouched.
            if (e.ApplicationChanged) { OnUpdateApplicationColours(); }
            if (e.ToolStripChanged) { OnUpdateToolStripColours(); }
            if (e.BorderChanged) { OnUpdateBorderColours(); }
        }

        /// <summary>
        /// Called when [update application colours].
        /// </summary>
        protected virtual void OnUpdateApplicationColours()
        {
        }

        /// <summary>
        /// Called when [update tool strip colours].
        /// </summary>
        protected virtual void OnUpdateToolStripColours()
        {
            // Normal and hover backgrounds are two-colour gradients taken from the tool strip
            // palette; the hover pair is shifted one step lighter.
            m_textButton.BackColor = ApplicationColours.Instance.ToolStripLight;
            m_textButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
            m_textButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            m_textButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;

            m_textButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            m_textButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            m_textButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }

        /// <summary>
        /// Called when [update border colours].
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            // Text colours for all three states are refreshed here with the border group, so they
            // update only when BorderChanged is set.
            m_textButton.ForeColor = ApplicationColours.Instance.TextColour;
            m_textButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            m_textButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;

            m_textButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            m_textButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            m_textButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;

            // The pressed state uses the border palette for its gradient, and all three border
            // colours share BorderNormal.
            m_textButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
            m_textButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            m_textButton.BorderColor = ApplicationColours.Instance.BorderNormal;
            m_textButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
            m_textButton.PressedBorderColor = ApplicationColours.Instance.BorderNormal;
        }

        #endregion Event Handlers
    }
}
