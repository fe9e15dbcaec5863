/*
 * The main window. A row of round tool buttons runs under the title: New, Open, Save, Cut, Copy,
 * Paste, Undo, Redo, Promote, the colour options and the master volume, with the large Publish
 * button at its right end. Below it the WorkSpace stacks the show, episode, chapters, script and
 * sound panels, and lays them out again whenever the window changes size. The buttons act through
 * ApplicationController; Cut, Copy and Paste go to the panel that last had the focus. While the
 * program is idle each button's DisabledText is brought up to date, so a disabled button explains
 * itself when clicked. Closing asks to save a changed project, and closing during a publish first
 * offers to stop it. The colour and font choices are read from the user settings when the window
 * opens and written back when the colour options close and when the window closes.
 */
namespace Evdador.Podium.Forms.ApplicationForm
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    using Evdador.Diagnostics;
    using Evdador.Podium.Config.Interface;
    using Evdador.Podium.Controller;
    using Evdador.Podium.Controls;
    using Evdador.Podium.Properties;

    using TraceLevel = System.Diagnostics.TraceLevel;

    /// <summary>
    /// The form ties itself to the ApplicationController singleton. The constructor registers three
    /// callback delegates and six events, and OnFormClosed removes all of them. m_disableReason and
    /// m_disableIgnore are written only by the disable and enable events. UpdateToolButtons,
    /// SetDisabledText and publishButton_Click read them. PublishInProgress is the one value shared
    /// with the publishing thread.
    /// </summary>
    internal class ApplicationForm : BaseForm
    {
        #region Constants

        private const int ToolButtonSize = 40;
        /// <summary>
        /// Publish is taller than the 40 pixel row, so ArrangeControls centres it on the row: 48 +
        /// (40 - 64) / 2 = 36, which puts it 12 pixels above the other buttons.
        /// </summary>
        private const int PublishButtonSize = 64;
        private const int ToolButtonGap = 8;
        /// <summary>
        /// The y position of the row; the workspace starts below the lower of the row and the
        /// Publish button.
        /// </summary>
        private const int ToolBarTop = 48;
        private const int ToolBarLeft = 15;

        /// <summary>
        /// Room kept free along the right edge for the stacked system buttons, and along the
        /// bottom for the sizing grip.
        /// </summary>
        private const int RightMargin = 40;
        /// <summary>
        /// Subtracted from the workspace height in ArrangeControls, just as RightMargin is
        /// subtracted from its width.
        /// </summary>
        private const int BottomMargin = 20;

        #endregion

        #region Fields

        private System.ComponentModel.IContainer components;

        private WorkSpace workSpace;
        private NewButton newButton;
        private OpenButton openButton;
        private SaveButton saveButton;
        private CutButton cutButton;
        private CopyButton copyButton;
        private PasteButton pasteButton;
        private UndoButton undoButton;
        private RedoButton redoButton;
        private PromoteButton promoteButton;
        private Evdador.Podium.Controls.GradientEllipseImageButton colourOptionsButton;
        private Evdador.Forms.TransparentTrackBar volumeTrackBar;
        private PublishButton publishButton;

        /// <summary>
        /// A project path from the command line, opened once the window shows.
        /// </summary>
        private string m_commandLine;

        /// <summary>
        /// Guards only m_publishInProgress; it is taken in nothing but the PublishInProgress
        /// accessors.
        /// </summary>
        private readonly object m_publishLock = new object();
        /// <summary>
        /// Touched only through PublishInProgress, so every read and write goes through the lock.
        /// </summary>
        private bool m_publishInProgress;

        /// <summary>
        /// Set by ForceClose: the window then closes without any question.
        /// </summary>
        private bool m_forceClose;

        /// <summary>
        /// The reason the controller last gave for disabling the interface; empty when enabled.
        /// </summary>
        private string m_disableReason = String.Empty;
        /// <summary>
        /// Holds entries of the form "ApplicationForm." plus a control Name. A new list replaces it
        /// on each disable or enable and it is never changed in place, so a pass of
        /// UpdateToolButtons always reads one whole list.
        /// </summary>
        private List<string> m_disableIgnore = new List<string>();

        #endregion

        #region Constructors

        public ApplicationForm(string commandLine)
        {
            // Kept until OnShown, which takes it and clears it.
            m_commandLine = commandLine;

            // The saved font is in place before the panels are made, so they start with it.
            ApplicationFonts.Instance.LoadFromUserSettings();

            // The panels read the current episode as they are made, so there must be one.
            if (ApplicationController.Instance.EpisodeController.Count == 0)
            {
                ApplicationController.Instance.New();
            }

            // Builds the WorkSpace and its five panels, so everything after this line may touch
            // workSpace and the buttons.
            InitializeComponent();

            // The panels follow colour changes only, so the saved colours come once they are made.
            ApplicationColours.Instance.LoadFromUserSettings();

            Text = ApplicationController.Instance.ProductApplicationName;
            // The accessible name follows the title, so assistive tools announce the product name
            // for the window.
            AccessibleName = Text;

            // Needs the controls from InitializeComponent, so it cannot move above that call.
            SetToolTips();

            ApplicationController controller = ApplicationController.Instance;
            // The controller calls back into this form through these three delegates while saving
            // and loading projects; OnFormClosed sets them to null again.
            controller.SaveGuiInfo = new SaveGuiInfoHandler(GetGuiInfo);
            controller.LoadGuiInfo = new LoadGuiInfoHandler(LoadGuiInfo);
            controller.LoadSaveError = new LoadSaveErrorHandler(ShowErrorMessageBox);

            // OnFormClosed removes each handler with a new delegate of the same target and method,
            // which delegate equality matches.
            controller.RefreshUserInterface += new EventHandler(ApplicationController_RefreshUserInterface);
            controller.DisableUserInterface += new DisableUserInterfaceEventHandler(ApplicationController_DisableUserInterface);
            controller.EnableUserInterface += new EnableUserInterfaceEventHandler(ApplicationController_EnableUserInterface);
            controller.PublishStarted += new EventHandler(ApplicationController_PublishStarted);
            controller.PublishProgressChanged += new PublishProgressChangedEventHandler(ApplicationController_PublishProgressChanged);
            controller.PublishComplete += new PublishCompleteEventHandler(ApplicationController_PublishComplete);

            // Application.Idle is static, so the handler stays attached after the window closes
            // unless OnFormClosed removes it, as it does.
            System.Windows.Forms.Application.Idle += new EventHandler(Application_Idle);

            // A fresh project, now that the panels listen for it; this also empties the undo
            // records that loading the colours made.
            controller.New();

            // A first pass, so each button has its DisabledText before the program goes idle for
            // the first time.
            UpdateToolButtons();
        }

        #endregion

        #region Components

        /// <summary>
        /// Creates and configures the controls but gives none of them a Location; ArrangeControls
        /// places them whenever the size changes. The volume bar's BeginInit and EndInit bracket
        /// its settings, and layout is suspended until all the controls are added.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.workSpace = new WorkSpace();
            this.newButton = new NewButton();
            this.openButton = new OpenButton();
            this.saveButton = new SaveButton();
            this.cutButton = new CutButton();
            this.copyButton = new CopyButton();
            this.pasteButton = new PasteButton();
            this.undoButton = new UndoButton();
            this.redoButton = new RedoButton();
            this.promoteButton = new PromoteButton();
            this.colourOptionsButton = new Evdador.Podium.Controls.GradientEllipseImageButton();
            this.volumeTrackBar = new Evdador.Forms.TransparentTrackBar();
            this.publishButton = new PublishButton();
            ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).BeginInit();
            this.SuspendLayout();

            InitializeToolButton(this.newButton, "newButton", "New", 0, new EventHandler(this.newButton_Click));
            InitializeToolButton(this.openButton, "openButton", "Open", 1, new EventHandler(this.openButton_Click));
            InitializeToolButton(this.saveButton, "saveButton", "Save", 2, new EventHandler(this.saveButton_Click));
            InitializeToolButton(this.cutButton, "cutButton", "Cut", 3, new EventHandler(this.cutButton_Click));
            InitializeToolButton(this.copyButton, "copyButton", "Copy", 4, new EventHandler(this.copyButton_Click));
            InitializeToolButton(this.pasteButton, "pasteButton", "Paste", 5, new EventHandler(this.pasteButton_Click));
            InitializeToolButton(this.undoButton, "undoButton", "Undo", 6, new EventHandler(this.undoButton_Click));
            InitializeToolButton(this.redoButton, "redoButton", "Redo", 7, new EventHandler(this.redoButton_Click));
            InitializeToolButton(this.promoteButton, "promoteButton", "Promote", 8, new EventHandler(this.promoteButton_Click));
            // 
            // colourOptionsButton
            // 
            this.colourOptionsButton.AccessibleName = "Colour options";
            this.colourOptionsButton.Name = "colourOptionsButton";
            this.colourOptionsButton.NormalImage = Resources.ColourOptions;
            this.colourOptionsButton.Size = new Size(ToolButtonSize, ToolButtonSize);
            this.colourOptionsButton.TabIndex = 9;
            this.colourOptionsButton.Click += new EventHandler(this.colourOptionsButton_Click);
            // 
            // volumeTrackBar
            // 
            this.volumeTrackBar.AccessibleName = "Master volume";
            this.volumeTrackBar.AutoSize = false;
            this.volumeTrackBar.Maximum = 100;
            this.volumeTrackBar.Minimum = 0;
            this.volumeTrackBar.Name = "volumeTrackBar";
            this.volumeTrackBar.Size = new Size(120, ToolButtonSize);
            this.volumeTrackBar.TabIndex = 10;
            this.volumeTrackBar.TickFrequency = 10;
            this.volumeTrackBar.TickStyle = TickStyle.None;
            this.volumeTrackBar.Value = Math.Max(0, Math.Min(100, ApplicationVolumes.Instance.MasterVolume));
            this.volumeTrackBar.Scroll += new EventHandler(this.volumeTrackBar_Scroll);
            // 
            // publishButton
            // 
            this.publishButton.AccessibleName = "Publish";
            this.publishButton.Name = "publishButton";
            this.publishButton.Size = new Size(PublishButtonSize, PublishButtonSize);
            this.publishButton.TabIndex = 11;
            this.publishButton.Click += new EventHandler(this.publishButton_Click);
            this.publishButton.SetEnabledImage();
            // 
            // the five panels; WorkSpace has made them and leaves adding them to this form
            // 
            Control[] groupBoxes =
            {
                (Control)this.workSpace.PodcastGroupBox,
                (Control)this.workSpace.EpisodeGroupBox,
                (Control)this.workSpace.ChaptersGroupBox,
                (Control)this.workSpace.ScriptGroupBox,
                (Control)this.workSpace.SoundGroupBox
            };
            // 
            // ApplicationForm
            // 
            this.AccessibleRole = AccessibleRole.Window;
            this.AllowDrop = true;
            this.AutoScaleMode = AutoScaleMode.None;
            this.ClientSize = new Size(1024, 760);
            this.Icon = Resources.PodiumIcon;
            this.MinimumSize = new Size(800, 760);
            this.Name = "ApplicationForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.VerticalTitleOffset = 8;
            this.Controls.Add(this.newButton);
            this.Controls.Add(this.openButton);
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.cutButton);
            this.Controls.Add(this.copyButton);
            this.Controls.Add(this.pasteButton);
            this.Controls.Add(this.undoButton);
            this.Controls.Add(this.redoButton);
            this.Controls.Add(this.promoteButton);
            this.Controls.Add(this.colourOptionsButton);
            this.Controls.Add(this.volumeTrackBar);
            this.Controls.Add(this.publishButton);
            this.Controls.AddRange(groupBoxes);
            this.DragEnter += new DragEventHandler(this.ApplicationForm_DragEnter);
            this.DragDrop += new DragEventHandler(this.ApplicationForm_DragDrop);
            this.DragLeave += new EventHandler(this.ApplicationForm_DragLeave);
            ((System.ComponentModel.ISupportInitialize)(this.volumeTrackBar)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// TabIndex is the button's place in the row, 0 to 8 for New through Promote; the colour
        /// options, volume and Publish controls take 9, 10 and 11 in InitializeComponent.
        /// </summary>
        private void InitializeToolButton(ToolStripButton button, string name, string accessibleName, int position, EventHandler click)
        {
            button.AccessibleName = accessibleName;
            button.Name = name;
            button.Size = new Size(ToolButtonSize, ToolButtonSize);
            button.TabIndex = position;
            button.Click += click;
            button.SetEnabledImage();
        }

        #endregion

        #region Properties

        /// <summary>
        /// True from the start of a publish to its end. Read from other threads, so it is locked.
        /// </summary>
        public bool PublishInProgress
        {
            get
            {
                // The lock makes a value written on one thread visible to a read on another.
                lock (m_publishLock)
                {
                    return m_publishInProgress;
                }
            }
            set
            {
                lock (m_publishLock)
                {
                    m_publishInProgress = value;
                }
            }
        }

        #endregion

        #region Closing

        /// <summary>
        /// Closes at once, without the save and publish questions; used after an unhandled error.
        /// </summary>
        public void ForceClose()
        {
            // May be called from any thread. Invoke runs ForceClose again on the window's thread
            // and waits for it, and this call then returns without closing twice.
            if (InvokeRequired)
            {
                Invoke(new CloseDelegate(ForceClose));
                return;
            }

            // Set before Close, so that OnFormClosing returns before it reaches the publish and
            // save questions.
            m_forceClose = true;
            Close();
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The base class runs first, so a cancel it sets is honoured by the check below.
            base.OnFormClosing(e);

            if (e.Cancel || m_forceClose)
            {
                return;
            }

            if (PublishInProgress)
            {
                // Cancel stops the publish; the window closes once it has stopped. The stop runs after
                // this closing ends, so that its Close asks to save like any other.
                DialogResult result = MessageBox.Show(this, Sr.GetString("ApplicationForm_CloseDuringProgress_Text"),
                    Sr.GetString("ApplicationForm_CloseDuringProgress_Title"), MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
                // The close is cancelled whichever button is chosen; OK leaves both the window and
                // the publish running.
                e.Cancel = true;
                if (result == DialogResult.Cancel)
                {
                    BeginInvoke(new MethodInvoker(delegate { new StoppingPublish(this); }));
                }
                return;
            }

            // Reached only when no publish is running; a false result from SaveChanges keeps the
            // window open.
            if (!ApplicationController.Instance.SaveChanges(this))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Undoes the constructor's hooks, so that the controller singleton neither holds this
        /// closed form nor raises events into it, before the sound is stopped and the settings are
        /// written.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            System.Windows.Forms.Application.Idle -= new EventHandler(Application_Idle);

            ApplicationController controller = ApplicationController.Instance;
            controller.RefreshUserInterface -= new EventHandler(ApplicationController_RefreshUserInterface);
            controller.DisableUserInterface -= new DisableUserInterfaceEventHandler(ApplicationController_DisableUserInterface);
            controller.EnableUserInterface -= new EnableUserInterfaceEventHandler(ApplicationController_EnableUserInterface);
            controller.PublishStarted -= new EventHandler(ApplicationController_PublishStarted);
            controller.PublishProgressChanged -= new PublishProgressChangedEventHandler(ApplicationController_PublishProgressChanged);
            controller.PublishComplete -= new PublishCompleteEventHandler(ApplicationController_PublishComplete);
            // Nulling the delegates stops any later save or load from calling into this closed
            // form.
            controller.SaveGuiInfo = null;
            controller.LoadGuiInfo = null;
            controller.LoadSaveError = null;

            // A failure while stopping the sound is only traced, so the settings are still saved
            // and base.OnFormClosed still runs.
            try
            {
                // Stop is called only when a mixing desk exists and the sound is playing.
                if (controller.SoundController.MixingDesk != null && !controller.SoundController.Stopped)
                {
                    controller.SoundController.Stop();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex, TraceLevel.Error);
            }

            SaveUserSettings();

            base.OnFormClosed(e);
        }

        private static void SaveUserSettings()
        {
            // Colours, then fonts. colourOptionsButton_Click also calls this method, so colour
            // changes are kept even if the window later closes through ForceClose.
            ApplicationColours.Instance.SaveToUserSettings();
            ApplicationFonts.Instance.SaveToUserSettings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Start

        /// <summary>
        /// A project named on the command line opens once the window is on the screen, so its
        /// progress shows over the window.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // A panel is selected from the start, so UpdateToolButtons has a SelectedGroupBox to
            // ask about cut, copy and paste.
            workSpace.SelectFirstGroupBox();

            string path = m_commandLine;
            // Cleared before it is used, so the path is opened at most once.
            m_commandLine = null;
            if (!String.IsNullOrEmpty(path))
            {
                // A path that does not exist brings up a message box instead of an Open.
                if (File.Exists(path))
                {
                    ApplicationController.Instance.Open(path);
                }
                else
                {
                    MessageBox.Show(this, Sr.GetString("PodcastGroupBox_popupMenu_FileNotExist_Text"),
                        Sr.GetString("PodcastGroupBox_popupMenu_FileNotExist_Title"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        #endregion

        #region Layout

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);

            // Size changes include the one made when InitializeComponent sets ClientSize, and each
            // of them re-lays the whole window.
            ArrangeControls();
        }

        /// <summary>
        /// Places the tool buttons in a row, Publish at the right end of it, and gives the panels
        /// the rest of the window.
        /// </summary>
        private void ArrangeControls()
        {
            // Returns when the workspace has not been made yet, as happens when a size change
            // comes before InitializeComponent.
            if (workSpace == null)
            {
                return;
            }

            Control[] row =
            {
                newButton, openButton, saveButton, cutButton, copyButton, pasteButton,
                undoButton, redoButton, promoteButton, colourOptionsButton, volumeTrackBar
            };

            // For example, ten 40 pixel controls each advance left by 48 from 15, which puts the
            // 120 pixel volume bar at 495 and leaves left at 623.
            int left = ToolBarLeft;
            foreach (Control control in row)
            {
                control.Location = new Point(left, ToolBarTop);
                left += control.Width + ToolButtonGap;
            }

            // The right-hand position, or left when that is larger, so Publish never overlaps the
            // volume bar. With a client width of 1024 it is 1024 - 40 - 64 - 8 = 912, and max(623,
            // 912) = 912.
            int publishLeft = Math.Max(left, ClientSize.Width - RightMargin - PublishButtonSize - ToolButtonGap);
            publishButton.Location = new Point(publishLeft, ToolBarTop + (ToolButtonSize - PublishButtonSize) / 2);

            // With the defaults this is max(48 + 40, 36 + 64) + 5 = 105.
            int top = Math.Max(ToolBarTop + ToolButtonSize, publishButton.Bottom) + 5;
            // At 1024 by 760 the workspace gets 0, 105, 984, 635. Math.Max keeps the width and
            // height from going negative when the window is very small.
            workSpace.WorkingArea = new Rectangle(0, top,
                Math.Max(0, ClientSize.Width - RightMargin),
                Math.Max(0, ClientSize.Height - top - BottomMargin));
            // SizeGroups lays out the panels in the new WorkingArea; setting WorkingArea alone is
            // not enough.
            workSpace.SizeGroups();
        }

        #endregion

        #region Tool Tips

        /// <summary>
        /// Each of the twelve controls gets its text from the Sr string table under an
        /// ApplicationForm_ key; SetToolTipIfEnabled on the controller's EnabledToolTip decides how
        /// it is shown.
        /// </summary>
        private void SetToolTips()
        {
            EnabledToolTip toolTip = ApplicationController.Instance.EnabledToolTip;

            toolTip.SetToolTipIfEnabled(newButton, Sr.GetString("ApplicationForm_newButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(openButton, Sr.GetString("ApplicationForm_openButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(saveButton, Sr.GetString("ApplicationForm_saveButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(cutButton, Sr.GetString("ApplicationForm_cutButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(copyButton, Sr.GetString("ApplicationForm_copyButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(pasteButton, Sr.GetString("ApplicationForm_pasteButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(undoButton, Sr.GetString("ApplicationForm_undoButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(redoButton, Sr.GetString("ApplicationForm_redoButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(promoteButton, Sr.GetString("ApplicationForm_promoteButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(colourOptionsButton, Sr.GetString("ApplicationForm_colourOptionsButton_ToolTip"));
            toolTip.SetToolTipIfEnabled(volumeTrackBar, Sr.GetString("ApplicationForm_volumeTrackBar_ToolTip"));
            toolTip.SetToolTipIfEnabled(publishButton, Sr.GetString("ApplicationForm_publishButton_ToolTip"));
        }

        /// <summary>
        /// True, after showing why, when the button is disabled.
        /// </summary>
        private static bool ShowIfDisabled(Evdador.Forms.ButtonBase button)
        {
            // An empty DisabledText means the button can be used, and the click handler goes on.
            // The tool buttons are never given Enabled = false, so a click on an unusable button
            // still reaches its handler, which shows the reason here.
            if (String.IsNullOrEmpty(button.DisabledText))
            {
                return false;
            }

            ApplicationController.Instance.DisabledToolTip.Show(button);
            return true;
        }

        #endregion

        #region Tool Button State

        private void Application_Idle(object sender, EventArgs e)
        {
            // Idle runs after each burst of input, so the buttons follow selection and undo
            // changes. UpdatePublishButton, which runs all five panel checks, is left to the
            // controller events.
            UpdateToolButtons();
        }

        /// <summary>
        /// Gives every tool button the reason it can't be used now, or an empty text when it can.
        /// </summary>
        private void UpdateToolButtons()
        {
            // May be null; in that case cut, copy and paste each get their disabled text.
            IGroupBox selected = workSpace.SelectedGroupBox;
            Evdador.Forms.UndoRedoManager undoRedoManager = ApplicationController.Instance.UndoRedoManager;

            // New, Open and Save have no reason of their own and can be disabled only through a
            // disabled interface.
            SetDisabledText(newButton, null);
            SetDisabledText(openButton, null);
            SetDisabledText(saveButton, null);
            SetDisabledText(cutButton, (selected != null && selected.CanCut) ? null : Sr.GetString("cutButtonDisabled"));
            SetDisabledText(copyButton, (selected != null && selected.CanCopy) ? null : Sr.GetString("copyButtonDisabled"));
            SetDisabledText(pasteButton, (selected != null && selected.CanPaste) ? null : Sr.GetString("pasteButtonDisabled"));
            // Undo and Redo are usable exactly when their stacks in the controller's
            // UndoRedoManager are not empty.
            SetDisabledText(undoButton, (undoRedoManager.UndoStackSize > 0) ? null : Sr.GetString("undoButtonDisabled"));
            SetDisabledText(redoButton, (undoRedoManager.RedoStackSize > 0) ? null : Sr.GetString("redoButtonDisabled"));
            // Promote waits until the podcast has been published, because its URL points at the
            // published feed.
            SetDisabledText(promoteButton, ApplicationController.Instance.PodcastController.IsPublished() ? null : Sr.GetString("promoteButtonDisabled"));

            // The colour options button uses Enabled rather than DisabledText, because its click
            // handler does no ShowIfDisabled check.
            bool colourOptionsEnabled = String.IsNullOrEmpty(m_disableReason) || m_disableIgnore.Contains("ApplicationForm.colourOptionsButton");
            // It is set only when it differs, so the frequent idle passes change nothing while the
            // state holds.
            if (colourOptionsButton.Enabled != colourOptionsEnabled)
            {
                colourOptionsButton.Enabled = colourOptionsEnabled;
            }
        }

        /// <summary>
        /// A disabled interface overrides the button's own reason, unless the button is on the
        /// controller's ignore list.
        /// </summary>
        private void SetDisabledText(Evdador.Forms.ButtonBase button, string reason)
        {
            // Names are matched as "ApplicationForm." plus the control Name. During a publish the
            // ignore list holds "ApplicationForm.publishButton", so Publish keeps its own reason
            // while Save, for instance, takes the disable reason.
            if (!String.IsNullOrEmpty(m_disableReason) && !m_disableIgnore.Contains("ApplicationForm." + button.Name))
            {
                reason = m_disableReason;
            }

            // Null becomes empty, so every text this method sets is a string that ShowIfDisabled
            // reads as usable.
            if (reason == null)
            {
                reason = String.Empty;
            }

            // Assigning only on a change avoids resetting the text on every idle pass.
            if (button.DisabledText != reason)
            {
                button.DisabledText = reason;
            }
        }

        /// <summary>
        /// Sets the publish button from the panels' checks: its DisabledText holds the first
        /// failure, and it shows as available while any episode marked for publishing has not
        /// been published.
        /// </summary>
        private void UpdatePublishButton()
        {
            // While a publish runs the checks are skipped and the reason stays null, so Publish
            // has an empty text; publishButton_Click then returns at once.
            string reason = null;
            if (!PublishInProgress)
            {
                ValidationResult result = ValidatePublish();
                if (!result.ValidationSuccessful)
                {
                    reason = result.ValidationFailedReason;
                }
            }
            SetDisabledText(publishButton, reason);

            bool available = false;
            // Stops at the first episode that is marked Publish and not yet IsPublished. With
            // every marked episode already published, or none marked, available stays false.
            foreach (Evdador.Xml.Podcasting.Episode episode in Data.ApplicationData.Instance.Podcast.Episodes)
            {
                if (episode.Publish && !episode.IsPublished)
                {
                    available = true;
                    break;
                }
            }
            if (publishButton.PublishAvailable != available)
            {
                publishButton.PublishAvailable = available;
            }
        }

        /// <summary>
        /// All five panels validate every time, since the array is built in full before
        /// PodcastController.ValidatePublish combines the results into one.
        /// </summary>
        private ValidationResult ValidatePublish()
        {
            ValidationResult[] results =
            {
                workSpace.PodcastGroupBox.Validate(),
                workSpace.EpisodeGroupBox.Validate(),
                workSpace.ChaptersGroupBox.Validate(),
                workSpace.ScriptGroupBox.Validate(),
                workSpace.SoundGroupBox.Validate()
            };
            return ApplicationController.Instance.PodcastController.ValidatePublish(results);
        }

        #endregion

        #region Controller Events

        private void ApplicationController_RefreshUserInterface(object sender, EventArgs e)
        {
            // The only controller event with no interface state to store; it just reruns both
            // updates.
            UpdateToolButtons();
            UpdatePublishButton();
        }

        private void ApplicationController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
        {
            m_disableReason = e.Reason;
            // A copy of e.Ignore, so later changes to the event's collection do not reach this
            // form.
            m_disableIgnore = new List<string>(e.Ignore);
            // The volume bar is disabled through Enabled, because its Scroll handler has no
            // disabled check; it stays usable only when it is on the ignore list.
            volumeTrackBar.Enabled = m_disableIgnore.Contains("ApplicationForm.volumeTrackBar");
            UpdateToolButtons();
            UpdatePublishButton();
        }

        private void ApplicationController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
        {
            m_disableReason = String.Empty;
            // A new empty list rather than Clear, in line with replacing the list on every change.
            m_disableIgnore = new List<string>();
            volumeTrackBar.Enabled = true;
            UpdateToolButtons();
            UpdatePublishButton();
        }

        /// <summary>
        /// Returns the panels' layout for the project file.
        /// </summary>
        private SaveLoadGuiInfo GetGuiInfo()
        {
            // Called by the controller through SaveGuiInfo when it saves; only the minimised state
            // of the five panels goes into the project.
            SaveLoadGuiInfo guiInfo = new SaveLoadGuiInfo();
            guiInfo.PodcastGroupBoxMinimised = workSpace.PodcastGroupBox.Minimised;
            guiInfo.EpisodeGroupBoxMinimised = workSpace.EpisodeGroupBox.Minimised;
            guiInfo.ChapterGroupBoxMinimised = workSpace.ChaptersGroupBox.Minimised;
            guiInfo.ScriptGroupBoxMinimised = workSpace.ScriptGroupBox.Minimised;
            guiInfo.SoundGroupBoxMinimised = workSpace.SoundGroupBox.Minimised;
            return guiInfo;
        }

        /// <summary>
        /// Applies the layout read from a project file; may be called from the loading thread.
        /// </summary>
        private void LoadGuiInfo(SaveLoadGuiInfo guiInfo)
        {
            // Invoke waits, so the loading thread goes on only after the layout is applied.
            if (InvokeRequired)
            {
                Invoke(new LoadGuiInfoDel(LoadGuiInfo), guiInfo);
                return;
            }

            workSpace.PodcastGroupBox.Minimised = guiInfo.PodcastGroupBoxMinimised;
            workSpace.EpisodeGroupBox.Minimised = guiInfo.EpisodeGroupBoxMinimised;
            workSpace.ChaptersGroupBox.Minimised = guiInfo.ChapterGroupBoxMinimised;
            workSpace.ScriptGroupBox.Minimised = guiInfo.ScriptGroupBoxMinimised;
            workSpace.SoundGroupBox.Minimised = guiInfo.SoundGroupBoxMinimised;
            // Minimising changes how much room each panel needs, so the panels are laid out again.
            workSpace.SizeGroups();
        }

        /// <summary>
        /// Shows a save or load error on this window's thread.
        /// </summary>
        private void ShowErrorMessageBox(object sender, SaveLoadError e)
        {
            // Invoke waits, so the saving or loading thread is held until the message box is
            // closed.
            if (InvokeRequired)
            {
                Invoke(new ShowErrorMessageBoxDelegate(ShowErrorMessageBox), sender, e);
                return;
            }

            MessageBox.Show(this, e.ErrorMessage, e.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        #endregion

        #region Publish Events

        /// <summary>
        /// The publish events come from the publishing thread: the flag is set at once, the
        /// controls are changed on this window's thread.
        /// </summary>
        private void ApplicationController_PublishStarted(object sender, EventArgs e)
        {
            // The flag is set on the publishing thread before anything is queued, so a close
            // attempted at once already sees the publish.
            PublishInProgress = true;
            // BeginInvoke queues the work and returns, so the publishing thread does not wait for
            // the window.
            BeginInvoke(new MethodInvoker(delegate
            {
                publishButton.Value = 0;
                publishButton.StartFlashing();
                List<string> ignore = new List<string>();
                ignore.Add("ApplicationForm.publishButton");
                // The reason is the close-during-progress title. With Publish on the ignore list
                // its text stays empty, and the controller's disabled state covers every other
                // button.
                ApplicationController.Instance.DisableUI(Sr.GetString("ApplicationForm_CloseDuringProgress_Title"), ignore);
            }));
        }

        private void ApplicationController_PublishProgressChanged(object sender, PublishProgressChangedEventArgs e)
        {
            // Clamped and truncated before it is queued, so 104.7 becomes 100 and -3 becomes 0.
            int value = Math.Max(0, Math.Min(100, (int)e.Percent));
            BeginInvoke(new MethodInvoker(delegate
            {
                publishButton.Value = value;
            }));
        }

        private void ApplicationController_PublishComplete(object sender, PublishCompleteEventArgs e)
        {
            BeginInvoke(new MethodInvoker(delegate
            {
                // StopFlashing is called only when the button is flashing.
                if (publishButton.Flashing)
                {
                    publishButton.StopFlashing();
                }
                // The bar is full on success; on a failure or a stop it goes back to 0.
                publishButton.Value = e.Success ? 100 : 0;
                ApplicationController.Instance.EnableUI();

                // The flag is cleared last, so a window waiting to close finds the interface
                // already back.
                PublishInProgress = false;

                // A failure whose message equals the PublishThreadAbort string is a stopped
                // publish and gets no error box.
                if (!e.Success && e.Message != Sr.GetString("PublishThreadAbort"))
                {
                    MessageBox.Show(this, Sr.GetString("PublishFailedText"), Sr.GetString("PublishFailedTitle"),
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // A last refresh, now that the flag is clear, reruns the publish checks that were
                // skipped during the publish.
                ApplicationController.Instance.RefreshUI();
            }));
        }

        #endregion

        #region Tool Buttons

        private void newButton_Click(object sender, EventArgs e)
        {
            if (ShowIfDisabled(newButton))
            {
                return;
            }

            // When SaveChanges returns false the current project stays as it is.
            if (ApplicationController.Instance.SaveChanges(this))
            {
                ApplicationController.Instance.New();
            }
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            if (ShowIfDisabled(openButton))
            {
                return;
            }

            // Changes are dealt with before the file dialog opens. Cancelling the dialog
            // afterwards leaves the current project open, whatever was saved.
            if (!ApplicationController.Instance.SaveChanges(this))
            {
                return;
            }

            using (OpenFileDialog openFileDialog = new OpenFileDialog())
            {
                // A single project file that must exist, chosen through the controller's filter;
                // RestoreDirectory puts the working directory back after the dialog.
                openFileDialog.CheckFileExists = true;
                openFileDialog.Filter = ApplicationController.Instance.GetProjectFileFilter();
                openFileDialog.Multiselect = false;
                openFileDialog.RestoreDirectory = true;

                if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                {
                    ApplicationController.Instance.Open(openFileDialog.FileName);
                }
            }
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            if (ShowIfDisabled(saveButton))
            {
                return;
            }

            ApplicationController.Instance.Save(this);
        }

        private void cutButton_Click(object sender, EventArgs e)
        {
            if (!ShowIfDisabled(cutButton))
            {
                // An empty DisabledText implies that the last update found a selected panel that
                // could cut, so SelectedGroupBox is not null here; the same holds for Copy and
                // Paste below.
                workSpace.SelectedGroupBox.Cut();
            }
        }

        private void copyButton_Click(object sender, EventArgs e)
        {
            if (!ShowIfDisabled(copyButton))
            {
                workSpace.SelectedGroupBox.Copy();
            }
        }

        private void pasteButton_Click(object sender, EventArgs e)
        {
            if (!ShowIfDisabled(pasteButton))
            {
                workSpace.SelectedGroupBox.Paste();
            }
        }

        private void undoButton_Click(object sender, EventArgs e)
        {
            if (!ShowIfDisabled(undoButton))
            {
                // The form is passed as the sender of the undo; Redo does the same below.
                ApplicationController.Instance.OnPerformUndo(this, e);
            }
        }

        private void redoButton_Click(object sender, EventArgs e)
        {
            if (!ShowIfDisabled(redoButton))
            {
                ApplicationController.Instance.OnPerformRedo(this, e);
            }
        }

        /// <summary>
        /// Offers the published feed's address for passing on.
        /// </summary>
        private void promoteButton_Click(object sender, EventArgs e)
        {
            if (ShowIfDisabled(promoteButton))
            {
                return;
            }

            // The configuration file is loaded only the first time it is needed.
            PodcastConfiguration configuration = PodcastConfiguration.GetInstance();
            if (!configuration.IsConfigFileLoaded)
            {
                configuration.LoadConfigurationFile();
            }

            // The parts are joined with a slash only before the feed file name, so WebAddress must
            // carry its own separator before the folder name.
            string url = configuration.WebAddress + ApplicationController.Instance.PodcastController.PodcastFolderName + "/" +
                         PodcastConfiguration.RssFeedFileName;

            using (PromoteForm.PromoteForm promoteForm = new PromoteForm.PromoteForm(new PromoteData(url)))
            {
                promoteForm.ShowDialog(this);
            }
        }

        private void colourOptionsButton_Click(object sender, EventArgs e)
        {
            // No ShowIfDisabled check here; the button's Enabled state, set in UpdateToolButtons,
            // governs it.
            using (ColourOptionsForm colourOptionsForm = new ColourOptionsForm())
            {
                colourOptionsForm.ShowDialog(this);
            }

            // Saved whatever the dialog returned, so colours changed in it are kept at once.
            SaveUserSettings();
        }

        private void volumeTrackBar_Scroll(object sender, EventArgs e)
        {
            // The bar's range is 0 to 100, the same range the constructor clamps the stored volume
            // to.
            ApplicationVolumes.Instance.MasterVolume = volumeTrackBar.Value;
        }

        /// <summary>
        /// Publishes after the panels' checks; with publish passwords on, the locked publish
        /// window asks for the code and starts the publish.
        /// </summary>
        private void publishButton_Click(object sender, EventArgs e)
        {
            // A second click during a publish does nothing; the flashing button already shows the
            // publish.
            if (PublishInProgress)
            {
                return;
            }

            ApplicationController.Instance.SyncData();

            // Checks the disable state itself rather than DisabledText, which may hold an old
            // validation reason; validation runs fresh below.
            if (!String.IsNullOrEmpty(m_disableReason) && !m_disableIgnore.Contains("ApplicationForm.publishButton"))
            {
                ApplicationController.Instance.DisabledToolTip.Show(publishButton);
                return;
            }

            ValidationResult result = ValidatePublish();
            // A failure is shown in a message box, not in the disabled tooltip.
            if (!result.ValidationSuccessful)
            {
                MessageBox.Show(this, result.ValidationFailedReason, Sr.GetString("Publish"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            PodcastConfiguration configuration = PodcastConfiguration.GetInstance();
            try
            {
                if (!configuration.IsConfigFileLoaded)
                {
                    configuration.LoadConfigurationFile();
                }
                // Any exception from loading or from WebDistributionSettingsSpecified is traced
                // and reported as distribution settings not specified.
                configuration.WebDistributionSettingsSpecified();
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex, TraceLevel.Error);
                MessageBox.Show(this, Sr.GetString("DistributionSettingsNotSpecified"), Sr.GetString("Publish"),
                    MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (configuration.PublishPasswordChecking)
            {
                // Nothing follows ShowDialog here, so the publish starts only from within that
                // window.
                using (LockedPublishForm.LockedPublishForm lockedPublishForm = new LockedPublishForm.LockedPublishForm())
                {
                    lockedPublishForm.ShowDialog(this);
                }
            }
            else
            {
                // Returns while the publish runs; its progress arrives through the Publish events
                // above.
                ApplicationController.Instance.ThreadedPublish();
            }
        }

        #endregion

        #region Drag and Drop

        private void ApplicationForm_DragEnter(object sender, DragEventArgs e)
        {
            // Dropping works because InitializeComponent sets AllowDrop; the checks and effects
            // are left to the controller.
            ApplicationController.Instance.DoDragEnter(e);
        }

        private void ApplicationForm_DragDrop(object sender, DragEventArgs e)
        {
            // The form is passed to the controller along with the drop.
            ApplicationController.Instance.DoDragDrop(e, this);
        }

        private void ApplicationForm_DragLeave(object sender, EventArgs e)
        {
            ApplicationController.Instance.DoDragLeave();
        }

        #endregion
    }
}
