/*
 * Provides a base panel for grouped fields that can be minimised and restored, which hides or
 * shows it. Listeners may cancel either change through PreMinimiseChanged, and the change is
 * reported afterwards through PostMinimiseChanged. The panel copies the application font whenever
 * it changes and passes application colour changes to overridable hooks. It records the most
 * recently entered direct child control in SelectedControl and asks the application controller to
 * refresh the interface on every such focus change. The cut, copy, paste and validation members
 * are empty defaults for derived groups to override.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Represents a group-box for use in the inspection panel.
    /// </summary>
    internal class GroupBox : UserControl, IGroupBox
    {
        #region Events

        /// <summary>
        /// Raised by <see cref="OnMinimiseClick"/>.
        /// </summary>
        [Category("Action")]
        public event EventHandler MinimiseClick;

        /// <summary>
        /// Raised before the PostMinimiseChanged event.
        /// </summary>
        [Category("Action")]
        public event PreMinimiseChangedEventHandler PreMinimiseChanged;

        /// <summary>
        /// Raised after the group has been minimised or restored.
        /// </summary>
        [Category("Action")] 
        public event PostMinimiseChangedEventHandler PostMinimiseChanged;

        #endregion Events

        #region Private member variables

        /// <summary>
        /// Tracks the minimised state separately from Visible; it changes only after a
        /// PreMinimiseChanged handler has had the chance to cancel.
        /// </summary>
        bool m_bMinimised;

        /// <summary>
        /// Last direct child control that received focus; it stays null until one is entered.
        /// </summary>
        Control m_selectedControl;

        /// <summary>
        /// Created on first access through the EnableDisableUserInterface property.
        /// </summary>
        EnableDisableUserInterface m_enableDisableUserInterface;

        #endregion Private member variables

        #region Constructors

        /// <summary>
        /// Creates an instance of the <see cref="GroupBox"/> in to already allocated memory.
        /// </summary>
        public GroupBox()
            : base()
        {
            // Colour changes are passed to OnApplicationColoursChanged, which chooses the update
            // hooks.
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);

            // Font changes arrive on the singleton and are forwarded to OnApplicationFontChanged.
            ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
        }

        private void ApplicationFonts_FontChanged(object sender, EventArgs e)
        {
            this.OnApplicationFontChanged(e);
        }

        /// <summary>
        /// Copies the application font onto the group; child controls with no font of their own
        /// inherit it through Windows Forms' ambient font.
        /// </summary>
        protected virtual void OnApplicationFontChanged(EventArgs e)
        {
            this.Font = ApplicationFonts.Instance.Font;
        }

        #endregion Constructors

        #region Properties

        [Browsable(false)]
        protected EnableDisableUserInterface EnableDisableUserInterface
        {
            get
            {
                // Lazy creation means groups that never use this helper never allocate it.
                if (m_enableDisableUserInterface == null)
                {
                    m_enableDisableUserInterface = new EnableDisableUserInterface();
                }

                return m_enableDisableUserInterface;
            }
        }

        #endregion Properties

        #region Event Handlers

        /// <summary>
        /// Raises MinimiseClick only when there are subscribers.
        /// </summary>
        protected virtual void OnMinimiseClick(EventArgs e)
        {
            if (MinimiseClick != null)
            {
                MinimiseClick(this, e);
            }
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Searches only direct children and focuses the first one that is a tab stop with TabIndex
        /// 0. If none matches, focus is left unchanged.
        /// </summary>
        public void SelectFirstControl()
        {
            foreach (Control control in this.Controls)
            {
                // This is the first control.
                if (control.TabStop && control.TabIndex == 0)
                {
                    control.Focus();

                    break;
                }
            }
        }

        /// <summary>
        /// Minimises the group.
        /// </summary>
        public virtual void Minimise()
        {
            // Only carry out the minimisation if the object is not currently minimised.
            if (m_bMinimised)
            {
                // Repeated calls do nothing and raise no events.
                return;
            }

            // Listeners get true for a minimise and can set Cancel; with no subscribers the change
            // always goes ahead.
            if (PreMinimiseChanged != null)
            {
                PreMinimiseChangedEventArgs e = new PreMinimiseChangedEventArgs(true);

                PreMinimiseChanged(this, e);

                // If cancel is true, cancel the minimisation.
                if (e.Cancel)
                {
                    return;
                }
            }

            // Set the boolean.
            m_bMinimised = true;

            // Hide the group.
            this.Hide();

            // Trigger the event with the new value for.
            if (PostMinimiseChanged != null)
            {
                // Raised only after the state flag and visibility have both changed, so handlers
                // see the group already hidden.
                PostMinimiseChangedEventArgs e = new PostMinimiseChangedEventArgs(true); ;

                PostMinimiseChanged(this, e);
            }
        }

        /// <summary>
        /// Expands the group.
        /// </summary>
        public virtual void Restore()
        {
            // Only expand if the group is not already expanded.
            if (!m_bMinimised)
            {
                // Restoring a group that is already expanded raises no events.
                return;
            }

            if (PreMinimiseChanged != null)
            {
                // false marks this as a restore; a listener that sets Cancel leaves the group
                // hidden and minimised.
                PreMinimiseChangedEventArgs e = new PreMinimiseChangedEventArgs(false);

                PreMinimiseChanged(this, e);

                // If cancel is true, cancel the restoration.
                if (e.Cancel)
                {
                    return;
                }
            }

            // Set the boolean.
            m_bMinimised = false;

            // Show the group.
            this.Show();

            // Trigger the event with the new value for.
            if (PostMinimiseChanged != null)
            {
                // Raised after the group is shown again.
                PostMinimiseChangedEventArgs e = new PostMinimiseChangedEventArgs(false);

                PostMinimiseChanged(this, e);
            }
        }

        

        /// <summary>
        /// The setter goes through Minimise and Restore, so events and cancellation still apply;
        /// after a cancelled set the getter still returns the old value.
        /// </summary>
        [Browsable(false)]
        public bool Minimised
        {
            get
            {
                // Returns the current status of the group.
                return m_bMinimised;
            }
            set
            {
                if (value)
                {
                    Minimise();
                }
                else
                {
                    Restore();
                }
            }
        }

        /// <summary>
        /// Derived groups can read which child last had focus, for example to decide what CanCut or
        /// Copy act on.
        /// </summary>
        [Browsable(false)]
        protected virtual Control SelectedControl
        {
            get
            {
                return m_selectedControl;
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether the task can be cut.
        /// </summary>
        [Browsable(false)]
        public virtual bool CanCut
        {
            // The cut, copy and paste flags all default to false, and the matching methods do
            // nothing until a derived group overrides them.
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether the task can be copied.
        /// </summary>
        [Browsable(false)]
        public virtual bool CanCopy
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether there is a cut or copied task in the clipboard.
        /// </summary>
        [Browsable(false)]
        public virtual bool CanPaste
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Cuts the selected object.
        /// </summary>
        public virtual void Cut() { }

        /// <summary>
        /// Copies the selected object.
        /// </summary>
        public virtual void Copy() { }

        /// <summary>
        /// Pastes the object from the clipboard.
        /// </summary>
        public virtual void Paste() { }

        /// <summary>
        /// Validates the current state of the group.
        /// </summary>
        public virtual ValidationResult Validate()
        {
            // The default validation returns a freshly created result without inspecting any
            // controls.
            return new ValidationResult();
        }

        #endregion

        #region Overrides
        protected override void OnControlAdded(ControlEventArgs e)
        {
            base.OnControlAdded(e);

            // Only controls added directly to this group get an Enter handler; controls nested
            // inside them are not tracked.
            e.Control.Enter += new EventHandler(Control_Enter);
        }

        private void Control_Enter(object sender, EventArgs e)
        {
            m_selectedControl = sender as Control;

            // Runs on every focus change inside the group, after the selection is recorded, so the
            // refresh can read the new SelectedControl.
            ApplicationController.Instance.RefreshUI();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
                ApplicationFonts.Instance.FontChanged -= new EventHandler(ApplicationFonts_FontChanged);
            }

            base.Dispose(disposing);
        }
        #endregion Overrides

        #region Event Handlers

        /// <summary>
        /// The three flags are checked independently, so one change can run several hooks.
        /// </summary>
        protected virtual void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            if (e.ApplicationChanged)
            {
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

        protected virtual void OnUpdateApplicationColours()
        {// Do nothing - this is carried out by derived classes and only if needed.
        }

        protected virtual void OnUpdateToolStripColours()
        {// Do nothing - this is carried out by derived classes and only if needed.
        }

        /// <summary>
        /// Unlike the pop-up menu, the group does nothing by default when border colours change.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {// Do nothing - this is carried out by derived classes and only if needed.
        }

        #region IGroupBox Members

        /// <summary>
        /// The explicit interface members pass straight through to the base control's TabIndex and
        /// ContainsFocus, so callers using IGroupBox see the same values as Windows Forms.
        /// </summary>
        int IGroupBox.TabIndex
        {
            get
            {
                return base.TabIndex;
            }
            set
            {
                base.TabIndex = value;
            }
        }

        bool IGroupBox.ContainsFocus
        {
            get
            {
                return base.ContainsFocus;
            }
        }

        #endregion

        #endregion Event Handlers
    }
}
