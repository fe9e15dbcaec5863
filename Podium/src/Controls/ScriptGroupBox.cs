/*
 * Hosts the script editor: a title tool strip with play, stop, print, text-size and six actor
 * buttons, each actor button paired with a name box, above a scrolling ScriptBox of script lines.
 * The constructor creates six ScriptActor objects before the designer code runs. It then
 * subscribes to the ScriptController and ApplicationController, so the controller can push state
 * in (SynchroniseUserInterface rebuilds names and lines) and pull it out (SynchroniseData rewrites
 * the controller's script from the lines). An actor's position in scriptBox.Actors is the index
 * stored with each line, so actor order matters throughout. Clipboard commands go either to the
 * name box last entered or to the ScriptBox's current line, depending on the selected control.
 * RefreshUserInterface recomputes every control's disabled reason from the shared disable state
 * and the recording and rehearsing flags.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using Evdador.Forms;
using Evdador.Diagnostics;
using Evdador.Podium.Controller;
using Evdador.Podium.Options;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// EnableDisableUserInterface, SelectedControl and OnMinimiseClick are not declared in this
    /// class and come from the base type. EnableDisableUserInterface holds the enable flag, reason
    /// text and ignore list that RefreshUserInterface reads and the controller's enable and disable
    /// handlers write.
    /// </summary>
    class ScriptGroupBox : GroupBox
    {
        #region Variables

        private IContainer components;
        /// <summary>
        /// Holds the title, the action buttons and the six actor button and name box pairs, in the
        /// order they are added in InitializeComponent.
        /// </summary>
        private GroupBoxToolStrip titleToolStrip;
        private ToolStripPlayButton playButton;
        private ToolStripStopButton stopButton;
        private ToolStripPrintButton printButton;
        /// <summary>
        /// personButton_Click maps each actor button to its ScriptActor and name box by comparing
        /// references, so any new button must also be added to that chain.
        /// </summary>
        private ToolStripScriptActor person1Button;
        private ToolStripScriptActor person2Button;
        private ToolStripScriptActor person3Button;
        private ToolStripScriptActor person4Button;
        private ToolStripScriptActor person5Button;
        private ToolStripScriptActor person6Button;
        /// <summary>
        /// When a name box is not empty, its text becomes the matching actor's name. An empty box
        /// means the actor uses its localized default name.
        /// </summary>
        private ToolStripRoundTextBox person1TextBox;
        private ToolStripRoundTextBox person2TextBox;
        private ToolStripRoundTextBox person3TextBox;
        private ToolStripRoundTextBox person4TextBox;
        private ToolStripRoundTextBox person5TextBox;
        private ToolStripRoundTextBox person6TextBox;
        private ToolStripTextSmallerButton textSmallerButton;
        private ToolStripTextBiggerButton textBiggerButton;
        /// <summary>
        /// Edits the script lines and owns the Actors list, which the constructor fills with the
        /// six actors in order.
        /// </summary>
        private ScriptBox scriptBox;
        private GradientTextButton minimiseButton;
        /// <summary>
        /// The name "scriptPanel" is compared as a string in CanCopy, CanPaste, CopyScriptData and
        /// Paste, so renaming this control changes how clipboard commands are routed.
        /// </summary>
        private Evdador.Forms.UserControl scriptPanel;
        /// <summary>
        /// The same actor objects are added to scriptBox.Actors, so renaming one here changes what
        /// the ScriptBox shows once UpdateActorName is called. They are created before
        /// InitializeComponent because the designer code reads their Colour.
        /// </summary>
        private ScriptActor m_person1;
        private ScriptActor m_person2;
        private ScriptActor m_person3;
        private ScriptActor m_person4;
        private ScriptActor m_person5;
        private ScriptActor m_person6;
        /// <summary>
        /// The name box that last raised Enter. NameTextBoxLostFocus sets it to null, which
        /// switches off the tool-strip branch of the clipboard commands until another name box is
        /// entered.
        /// </summary>
        private ToolStripRoundTextBox m_selectedToolStripTextBox;
        /// <summary>
        /// Records whether the default printer settings were valid when this control was built.
        /// Only RefreshUserInterface reads it, to give the print button a disabled reason, and it
        /// is not checked again later.
        /// </summary>
        private bool m_validDefaultPrinter;

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the component container only on an explicit dispose, then lets the base release
        /// the rest. When disposing is false, managed components are left alone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and their layout. It reads m_person1 to m_person6 for the actor
        /// colours, so it must run after those fields are set, or it throws NullReferenceException.
        /// The constructor later replaces the fixed ActorColor values set here with each actor's
        /// Colour. The script panel starts at y 31, just below the 32 pixel high tool strip and
        /// minimise button.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptGroupBox));
            this.scriptBox = new ScriptBox();
            this.titleToolStrip = new GroupBoxToolStrip();
            this.playButton = new ToolStripPlayButton();
            this.stopButton = new ToolStripStopButton();
            this.printButton = new ToolStripPrintButton();
            this.textSmallerButton = new ToolStripTextSmallerButton();
            this.textBiggerButton = new ToolStripTextBiggerButton();
            this.person1Button = new ToolStripScriptActor();
            this.person2Button = new ToolStripScriptActor();
            this.person3Button = new ToolStripScriptActor();
            this.person4Button = new ToolStripScriptActor();
            this.person5Button = new ToolStripScriptActor();
            this.person6Button = new ToolStripScriptActor();
            this.person1TextBox = new ToolStripRoundTextBox();
            this.person2TextBox = new ToolStripRoundTextBox();
            this.person3TextBox = new ToolStripRoundTextBox();
            this.person4TextBox = new ToolStripRoundTextBox();
            this.person5TextBox = new ToolStripRoundTextBox();
            this.person6TextBox = new ToolStripRoundTextBox();
            this.minimiseButton = new GradientTextButton();
            this.scriptPanel = new Evdador.Forms.UserControl();
            this.scriptPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // minimiseButton
            // 
            this.minimiseButton.AutoSize = false;
            this.minimiseButton.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(255)))), ((int)(((byte)(170)))));
            this.minimiseButton.BackColor2 = System.Drawing.Color.FromArgb(((int)(((byte)(153)))), ((int)(((byte)(204)))), ((int)(((byte)(0)))));
            this.minimiseButton.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.minimiseButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.minimiseButton.HoverForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.minimiseButton.Location = new System.Drawing.Point(0, 0);
            this.minimiseButton.Margin = new System.Windows.Forms.Padding(0);
            this.minimiseButton.Name = "minimiseButton";
            this.minimiseButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.minimiseButton.PressedForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.minimiseButton.Shadow = true;
            this.minimiseButton.ShadowColor = System.Drawing.Color.White;
            this.minimiseButton.Size = new System.Drawing.Size(32, 32);
            this.minimiseButton.TabIndex = 0;
            this.minimiseButton.Text = "-";
            this.minimiseButton.Click += new System.EventHandler(this.minimiseButton_Click);
            // 
            // scriptPanel
            // 
            this.scriptPanel.AllowDrop = true;
            this.scriptPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.scriptPanel.BackColor = System.Drawing.Color.White;
            this.scriptPanel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.scriptPanel.Controls.Add(this.scriptBox);
            this.scriptPanel.Location = new System.Drawing.Point(0, 31);
            this.scriptPanel.Margin = new System.Windows.Forms.Padding(0);
            this.scriptPanel.Name = "scriptPanel";
            this.scriptPanel.Padding = new System.Windows.Forms.Padding(3, 8, 3, 8);
            this.scriptPanel.Size = new System.Drawing.Size(550, 219);
            this.scriptPanel.TabIndex = 2;
            // 
            // scriptBox
            // 
            this.scriptBox.AutoScroll = true;
            this.scriptBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.scriptBox.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.scriptBox.ForeColor = System.Drawing.SystemColors.WindowText;
            this.scriptBox.Location = new System.Drawing.Point(3, 3);
            this.scriptBox.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.scriptBox.Name = "scriptBox";
            this.scriptBox.Size = new System.Drawing.Size(544, 212);
            this.scriptBox.TabIndex = 0;
            // 
            // titleToolStrip
            // 
            this.titleToolStrip.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)));
            this.titleToolStrip.AutoSize = true;
            this.titleToolStrip.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.playButton,
            this.stopButton,
            this.printButton,
            this.textSmallerButton,
            this.textBiggerButton,
            this.person1Button,
            this.person1TextBox,
            this.person2Button,
            this.person2TextBox,
            this.person3Button,
            this.person3TextBox,
            this.person4Button,
            this.person4TextBox,
            this.person5Button,
            this.person5TextBox,
            this.person6Button,
            this.person6TextBox});
            this.titleToolStrip.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.titleToolStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.titleToolStrip.Location = new System.Drawing.Point(31, 0);
            this.titleToolStrip.Margin = new System.Windows.Forms.Padding(0);
            this.titleToolStrip.Name = "titleToolStrip";
            this.titleToolStrip.Padding = new System.Windows.Forms.Padding(0, 0, 6, 0);
            this.titleToolStrip.Size = new System.Drawing.Size(519, 32);
            this.titleToolStrip.TabIndex = 3;
            resources.ApplyResources(this.titleToolStrip, "titleToolStrip");
            this.titleToolStrip.TitleClick += new System.EventHandler(this.titleToolStrip_TitleClick);
            // 
            // playButton
            // 
            this.playButton.AutoSize = false;
            this.playButton.Location = new System.Drawing.Point(84, 6);
            this.playButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.playButton.Name = "playButton";
            this.playButton.Size = new System.Drawing.Size(20, 20);
            this.playButton.Click += new System.EventHandler(this.playButton_Click);
            resources.ApplyResources(this.playButton, "playButton");
            // 
            // stopButton
            // 
            this.stopButton.AutoSize = false;
            this.stopButton.Location = new System.Drawing.Point(110, 6);
            this.stopButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.stopButton.Name = "stopButton";
            this.stopButton.Size = new System.Drawing.Size(20, 20);
            this.stopButton.Click += new System.EventHandler(this.stopButton_Click);
            resources.ApplyResources(this.stopButton, "stopButton");
            // 
            // printButton
            // 
            this.printButton.AutoSize = false;
            this.printButton.Location = new System.Drawing.Point(110, 6);
            this.printButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.printButton.Name = "printButton";
            this.printButton.Size = new System.Drawing.Size(20, 20);
            this.printButton.Click += new System.EventHandler(this.printButton_Click);
            resources.ApplyResources(this.printButton, "printButton");
            // 
            // textSmallerButton
            // 
            this.textSmallerButton.AutoSize = false;
            this.textSmallerButton.Location = new System.Drawing.Point(136, 6);
            this.textSmallerButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.textSmallerButton.Name = "textSmallerButton";
            this.textSmallerButton.Size = new System.Drawing.Size(20, 20);
            this.textSmallerButton.Click += new System.EventHandler(this.textSmallerButton_Click);
            resources.ApplyResources(this.textSmallerButton, "textSmallerButton");
            // 
            // textBiggerButton
            // 
            this.textBiggerButton.AutoSize = false;
            this.textBiggerButton.Location = new System.Drawing.Point(162, 6);
            this.textBiggerButton.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.textBiggerButton.Name = "textBiggerButton";
            this.textBiggerButton.Size = new System.Drawing.Size(20, 20);
            this.textBiggerButton.Click += new System.EventHandler(this.textBiggerButton_Click);
            resources.ApplyResources(this.textBiggerButton, "textBiggerButton");
            // 
            // person1Button
            // 
            this.person1Button.ActorColor = System.Drawing.Color.Red;
            this.person1Button.Font = new System.Drawing.Font("Century Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person1Button.ForeColor = m_person1.Colour;
            this.person1Button.Location = new System.Drawing.Point(188, 6);
            this.person1Button.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.person1Button.Name = "person1Button";
            this.person1Button.Size = new System.Drawing.Size(20, 20);
            // 
            // person1TextBox
            // 
            this.person1TextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person1TextBox.ForeColor = m_person1.Colour;
            this.person1TextBox.TextColor = m_person1.Colour;
            this.person1TextBox.Location = new System.Drawing.Point(214, 0);
            this.person1TextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.person1TextBox.Name = "person1TextBox";
            this.person1TextBox.SelectedAll += new System.EventHandler<System.EventArgs>(this.ScriptActorTextBox_SelectedAll);
            this.person1TextBox.Size = new System.Drawing.Size(90, 28);
            // 
            // person2Button
            // 
            this.person2Button.ActorColor = System.Drawing.Color.Orange;
            this.person2Button.Font = new System.Drawing.Font("Century Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person2Button.ForeColor = m_person2.Colour;
            this.person2Button.Location = new System.Drawing.Point(320, 6);
            this.person2Button.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.person2Button.Name = "person2Button";
            this.person2Button.Size = new System.Drawing.Size(20, 20);
            // 
            // person2TextBox
            // 
            this.person2TextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person2TextBox.ForeColor = m_person2.Colour;
            this.person2TextBox.TextColor = m_person2.Colour;
            this.person2TextBox.Location = new System.Drawing.Point(360, 0);
            this.person2TextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.person2TextBox.Name = "person2TextBox";
            this.person2TextBox.SelectedAll += new System.EventHandler<System.EventArgs>(this.ScriptActorTextBox_SelectedAll);
            this.person2TextBox.Size = new System.Drawing.Size(90, 28);
            // 
            // person3Button
            // 
            this.person3Button.ActorColor = System.Drawing.Color.DarkGreen;
            this.person3Button.Font = new System.Drawing.Font("Century Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person3Button.ForeColor = m_person3.Colour;
            this.person3Button.Location = new System.Drawing.Point(466, 6);
            this.person3Button.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.person3Button.Name = "person3Button";
            this.person3Button.Size = new System.Drawing.Size(20, 20);
            // 
            // person3TextBox
            // 
            this.person3TextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person3TextBox.ForeColor = m_person3.Colour;
            this.person3TextBox.TextColor = m_person3.Colour;
            this.person3TextBox.Location = new System.Drawing.Point(492, 0);
            this.person3TextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.person3TextBox.Name = "person3TextBox";
            this.person3TextBox.SelectedAll += new System.EventHandler<System.EventArgs>(this.ScriptActorTextBox_SelectedAll);
            this.person3TextBox.Size = new System.Drawing.Size(90, 28);
            // 
            // person4Button
            // 
            this.person4Button.ActorColor = System.Drawing.Color.DarkBlue;
            this.person4Button.Font = new System.Drawing.Font("Century Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person4Button.ForeColor = m_person4.Colour;
            this.person4Button.Location = new System.Drawing.Point(598, 6);
            this.person4Button.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.person4Button.Name = "person4Button";
            this.person4Button.Size = new System.Drawing.Size(20, 20);
            // 
            // person4TextBox
            // 
            this.person4TextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person4TextBox.ForeColor = m_person4.Colour;
            this.person4TextBox.TextColor = m_person4.Colour;
            this.person4TextBox.Location = new System.Drawing.Point(624, 0);
            this.person4TextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.person4TextBox.Name = "person4TextBox";
            this.person4TextBox.SelectedAll += new System.EventHandler<System.EventArgs>(this.ScriptActorTextBox_SelectedAll);
            this.person4TextBox.Size = new System.Drawing.Size(90, 28);
            // 
            // person5Button
            // 
            this.person5Button.ActorColor = System.Drawing.Color.Turquoise;
            this.person5Button.Font = new System.Drawing.Font("Century Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person5Button.ForeColor = m_person5.Colour;
            this.person5Button.Location = new System.Drawing.Point(730, 6);
            this.person5Button.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.person5Button.Name = "person5Button";
            this.person5Button.Size = new System.Drawing.Size(20, 20);
            // 
            // person5TextBox
            // 
            this.person5TextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person5TextBox.ForeColor = m_person5.Colour;
            this.person5TextBox.TextColor = m_person5.Colour;
            this.person5TextBox.Location = new System.Drawing.Point(756, 0);
            this.person5TextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.person5TextBox.Name = "person5TextBox";
            this.person5TextBox.SelectedAll += new System.EventHandler<System.EventArgs>(this.ScriptActorTextBox_SelectedAll);
            this.person5TextBox.Size = new System.Drawing.Size(90, 28);
            // 
            // person6Button
            // 
            this.person6Button.ActorColor = System.Drawing.Color.Purple;
            this.person6Button.Font = new System.Drawing.Font("Century Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person6Button.ForeColor = m_person6.Colour;
            this.person6Button.Location = new System.Drawing.Point(862, 6);
            this.person6Button.Margin = new System.Windows.Forms.Padding(3, 6, 3, 6);
            this.person6Button.Name = "person6Button";
            this.person6Button.Size = new System.Drawing.Size(20, 20);
            // 
            // person6TextBox
            // 
            this.person6TextBox.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.person6TextBox.ForeColor = m_person6.Colour;
            this.person6TextBox.TextColor = m_person6.Colour;
            this.person6TextBox.Location = new System.Drawing.Point(888, 0);
            this.person6TextBox.Margin = new System.Windows.Forms.Padding(3, 2, 3, 2);
            this.person6TextBox.Name = "person6TextBox";
            this.person6TextBox.SelectedAll += new System.EventHandler<System.EventArgs>(this.ScriptActorTextBox_SelectedAll);
            this.person6TextBox.Size = new System.Drawing.Size(90, 28);
            // 
            // ScriptGroupBox
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.minimiseButton);
            this.Controls.Add(this.titleToolStrip);
            this.Controls.Add(this.scriptPanel);
            this.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(121)))), ((int)(((byte)(217)))));
            this.Name = "ScriptGroupBox";
            this.Size = new System.Drawing.Size(550, 250);
            this.Padding = new System.Windows.Forms.Padding(0);
            this.scriptPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The steps run in a fixed order: printer check, actors, InitializeComponent, event
        /// wiring, button set-up, then adding the actors to scriptBox.Actors. The Add calls put
        /// person 1 at index 0 through person 6 at index 5. SynchroniseData stores that index with
        /// each line, and SynchroniseUserInterface uses it to find the actor again.
        /// </summary>
        public ScriptGroupBox()
        {
            m_validDefaultPrinter = true;

            // A new PrintDocument targets the default printer, so IsValid tells whether that
            // printer is usable. The result is captured only here.
            PrintDocument pd = new PrintDocument();
            m_validDefaultPrinter = pd.PrinterSettings.IsValid;

            // Entry 0 belongs to person 1 and entry 5 to person 6, each taken from the
            // controller's script palette.
            ScriptController scriptController = ApplicationController.Instance.ScriptController;
            Color[] colours = { scriptController.ScriptActorColor1, scriptController.ScriptActorColor2, scriptController.ScriptActorColor3,
                                scriptController.ScriptActorColor4, scriptController.ScriptActorColor5, scriptController.ScriptActorColor6 };

            // Each actor starts with its localized default name, the same string
            // nameTextBox_TextChanged uses when a box is empty.
            m_person1 = new ScriptActor(Sr.GetString("scriptPerson1"), colours[0]);
            m_person2 = new ScriptActor(Sr.GetString("scriptPerson2"), colours[1]);
            m_person3 = new ScriptActor(Sr.GetString("scriptPerson3"), colours[2]);
            m_person4 = new ScriptActor(Sr.GetString("scriptPerson4"), colours[3]);
            m_person5 = new ScriptActor(Sr.GetString("scriptPerson5"), colours[4]);
            m_person6 = new ScriptActor(Sr.GetString("scriptPerson6"), colours[5]);

            InitializeComponent();

            // Allow drag drop events
            AllowDrop = true;
            // The tool strip covers part of the group box, so it gets the same three drag
            // handlers. Drops over the strip then reach the same shared drag code.
            this.titleToolStrip.AllowDrop = true;

            // Register for drag drop events.
            DragEnter += new DragEventHandler(Control_DragEnter);
            DragDrop += new DragEventHandler(Control_DragDrop);
            DragLeave += new EventHandler(Control_DragLeave);

            this.titleToolStrip.DragEnter += new DragEventHandler(this.Control_DragEnter);
            this.titleToolStrip.DragDrop += new DragEventHandler(this.Control_DragDrop);
            this.titleToolStrip.DragLeave += new EventHandler(this.Control_DragLeave);

            // Replaces the fixed colours from InitializeComponent with the controller's palette
            // held by each actor.
            person1Button.ActorColor = m_person1.Colour;
            person2Button.ActorColor = m_person2.Colour;
            person3Button.ActorColor = m_person3.Colour;
            person4Button.ActorColor = m_person4.Colour;
            person5Button.ActorColor = m_person5.Colour;
            person6Button.ActorColor = m_person6.Colour;

            // The controller drives this control through these events. Refresh recomputes disabled
            // reasons, the two synchronise events copy script data in each direction, and the
            // enable and disable pair set the shared disable state before refreshing.
            ApplicationController.Instance.ScriptController.RefreshUserInterface += new EventHandler(ScriptController_RefreshUserInterface);
            ApplicationController.Instance.ScriptController.SynchroniseData += new EventHandler(ScriptController_SynchroniseData);
            ApplicationController.Instance.ScriptController.SynchroniseUserInterface += new EventHandler(ScriptController_SynchroniseUserInterface);
            ApplicationController.Instance.ScriptController.DisableUserInterface += new DisableUserInterfaceEventHandler(ScriptController_DisableUserInterface);
            ApplicationController.Instance.ScriptController.EnableUserInterface += new EnableUserInterfaceEventHandler(ScriptController_EnableUserInterface);
            ApplicationController.Instance.CultureChanged += new EventHandler(ApplicationController_CultureChanged);

            // We need to do this to register for events (e.g. TextBoxWithUndo).
            this.scriptBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.scriptBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.scriptBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.scriptBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            // Undo and redo requests go to the application controller, so one history covers both
            // the script lines and the name boxes wired in InitialiseToolStripButtons.
            this.scriptBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
            this.scriptBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

            // Must follow InitializeComponent, because it sets images and handlers on the buttons
            // and name boxes created there.
            InitialiseToolStripButtons();

            scriptBox.Actors.Add(m_person1);
            scriptBox.Actors.Add(m_person2);
            scriptBox.Actors.Add(m_person3);
            scriptBox.Actors.Add(m_person4);
            scriptBox.Actors.Add(m_person5);
            scriptBox.Actors.Add(m_person6);
        }

        private void ScriptActorTextBox_SelectedAll(object sender, EventArgs e)
        {
            // This is a hack because regardless of which text is selected in the
            // text box the various buttons on the toolbar that call Cut(), Copy()
            // or Pause() act on the selected ScriptLineTextBox in the ScriptBox.
            // Thus we get into all sorts of mess if we double click in the toolbar
            // and the selected ScriptLineTextBox is NOT the same as the toolbar
            // text box. Therefore we just make sure we enable and disable the
            // state of the appropriate buttons (by refreshing the UI) at the
            // appropriate times.
            ApplicationController.Instance.RefreshUI();
        }

        /// <summary>
        /// After the base has handled the change, the name boxes take this control's Font. The
        /// actor buttons keep the font set in InitializeComponent.
        /// </summary>
        protected override void OnApplicationFontChanged(EventArgs e)
        {
            base.OnApplicationFontChanged(e);

            this.person1TextBox.Font = this.Font;
            this.person2TextBox.Font = this.Font;
            this.person3TextBox.Font = this.Font;
            this.person4TextBox.Font = this.Font;
            this.person5TextBox.Font = this.Font;
            this.person6TextBox.Font = this.Font;
        }

        /// <summary>
        /// The drag handlers for both this control and the tool strip forward to
        /// ApplicationController, so drag behaviour is kept in one place.
        /// </summary>
        private void Control_DragEnter(object sender, DragEventArgs e)
        {
            // Call common code to handle drag and drop events.
            ApplicationController.Instance.DoDragEnter(e);
        }

        /// <summary>
        /// The drop target passed on is this control's Parent, not the group box itself.
        /// </summary>
        private void Control_DragDrop(object sender, DragEventArgs e)
        {
            // Call common code to handle drag and drop events.
            ApplicationController.Instance.DoDragDrop(e, this.Parent);
        }

        private void Control_DragLeave(object sender, EventArgs e)
        {
            // Call common code to handle drag and drop events.
            ApplicationController.Instance.DoDragLeave();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Cut is offered exactly when Copy is, because cutting needs the same selection.
        /// </summary>
        public override bool CanCut
        {
            get
            {
                return CanCopy; 
            }
        }
        /// <summary>
        /// Returns true only when the controller is neither recording nor rehearsing and the
        /// selected area has selected text. For the tool strip, the last entered name box must have
        /// a selection. For the script panel, the ScriptBox's current line must. Any other selected
        /// control gives false.
        /// </summary>
        public override bool CanCopy
        {
            get
            {
                if ((!ApplicationController.Instance.ScriptController.IsRecording && !ApplicationController.Instance.ScriptController.IsRehearsing))
                {
                    if (SelectedControl is GroupBoxToolStrip)
                    {
                        if (SelectedToolStripTextBox != null && SelectedToolStripTextBox.SelectionLength > 0)
                            return true;
                    }
                    else if ((SelectedControl as Evdador.Forms.UserControl) != null && ((Evdador.Forms.UserControl)SelectedControl).Name == "scriptPanel")
                    {
                        if (this.scriptBox.CurrentTextBox != null && this.scriptBox.CurrentTextBox.SelectionLength > 0)
                            return true;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Needs text on the clipboard and no recording or rehearsal. The tool strip case also
        /// needs a name box to have been entered. The script panel case does not check for a
        /// current line, so Paste may find none and then pastes nothing into a line.
        /// </summary>
        public override bool CanPaste
        {
            get
            {
                if (ClipboardManager.ContainsText && (!ApplicationController.Instance.ScriptController.IsRecording && !ApplicationController.Instance.ScriptController.IsRehearsing))
                {
                    if (SelectedControl is GroupBoxToolStrip)
                    {
                        if (SelectedToolStripTextBox != null)
                            return true;

                    }
                    else if ((SelectedControl as Evdador.Forms.UserControl) != null && ((Evdador.Forms.UserControl)SelectedControl).Name == "scriptPanel")
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Runs the base cut first, then cuts from the selected text box through
        /// CopyScriptData(true).
        /// </summary>
        public override void Cut()
        {
            base.Cut();

            this.CopyScriptData(true);
        }
        public override void Copy()
        {
            base.Copy();

            this.CopyScriptData();
        }
        private void CopyScriptData()
        {
            CopyScriptData(false);
        }
        /// <summary>
        /// Chooses the target the same way CanCopy does: the remembered name box for the tool
        /// strip, or the ScriptBox's current line for the script panel. A null target is skipped.
        /// Focus goes back to the box afterwards so its selection stays active for the next
        /// command.
        /// </summary>
        private void CopyScriptData(bool cut)
        {
            if (SelectedControl is GroupBoxToolStrip)
            {
                ToolStripRoundTextBox textBox = SelectedToolStripTextBox;

                if (textBox != null)
                {
                    if (cut)
                        textBox.Cut();
                    else
                        textBox.Copy();
                    textBox.Focus();
                }
            }
            else if ((SelectedControl as Evdador.Forms.UserControl) != null && ((Evdador.Forms.UserControl)SelectedControl).Name == "scriptPanel")
            {
                ScriptLineTextBox scriptTextBox = this.scriptBox.CurrentTextBox;

                if (scriptTextBox != null)
                {
                    if (cut)
                        scriptTextBox.Cut();
                    else
                        scriptTextBox.Copy();
                    scriptTextBox.Focus();
                }
            }
        }

        /// <summary>
        /// Pastes into the same target that copy would use. A null target means nothing is pasted
        /// beyond what the base does.
        /// </summary>
        public override void Paste()
        {
            base.Paste();

            if (SelectedControl is GroupBoxToolStrip)
            {
                ToolStripRoundTextBox textBox = this.SelectedToolStripTextBox;

                if (textBox != null)
                {
                    textBox.Paste();
                    textBox.Focus();
                }
            }
            else if (SelectedControl as Evdador.Forms.UserControl != null && ((Evdador.Forms.UserControl)SelectedControl).Name == "scriptPanel")
            {
                ScriptLineTextBox scriptTextBox = this.scriptBox.CurrentTextBox;

                if (scriptTextBox != null)
                {
                    scriptTextBox.Paste();
                    scriptTextBox.Focus();
                }
            }
        }

        /// <summary>
        /// Returns a new ValidationResult with nothing added. This method makes no check of the
        /// script content.
        /// </summary>
        public override ValidationResult Validate()
        {
            ValidationResult result = new ValidationResult();

            return result;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Sets up all six actor button and name box pairs the same way: stretched button image,
        /// click handler, name box handlers, window background, and undo and redo forwarding. A
        /// seventh pair would need this block plus entries in personButton_Click,
        /// nameTextBox_TextChanged and RefreshUserInterface.
        /// </summary>
        private void InitialiseToolStripButtons()
        {
            this.playButton.SetEnabledImage();
            this.stopButton.SetEnabledImage();
            this.printButton.SetEnabledImage();
            this.textSmallerButton.SetEnabledImage();
            this.textBiggerButton.SetEnabledImage();

            // All six buttons share personButton_Click, which finds the pair by comparing the
            // sender.
            person1Button.Stretch = true;
            person1Button.SetEnabledImage();
            person1Button.Click += new EventHandler(personButton_Click);

            // TextChanged renames the actor, Enter records the box for clipboard routing, and
            // SelectionChanged refreshes the UI so Cut and Copy follow the selection.
            this.person1TextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            this.person1TextBox.Enter += new EventHandler(nameTextBox_Enter);
            this.person1TextBox.SelectionChanged += new EventHandler(nameTextBox_SelectionChanged);
            this.person1TextBox.TextBackColor = SystemColors.Window;

            // Name edits go into the same undo history as script line edits.
            this.person1TextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.person1TextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.person1TextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.person1TextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.person1TextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
            this.person1TextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

            person2Button.Stretch = true;
            person2Button.SetEnabledImage();
            person2Button.Click += new EventHandler(personButton_Click);

            this.person2TextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            this.person2TextBox.Enter += new EventHandler(nameTextBox_Enter);
            this.person2TextBox.SelectionChanged += new EventHandler(nameTextBox_SelectionChanged);
            this.person2TextBox.TextBackColor = SystemColors.Window;

            this.person2TextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.person2TextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.person2TextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.person2TextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.person2TextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
            this.person2TextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

            person3Button.Stretch = true;
            person3Button.SetEnabledImage();
            person3Button.Click += new EventHandler(personButton_Click);

            this.person3TextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            this.person3TextBox.Enter += new EventHandler(nameTextBox_Enter);
            this.person3TextBox.SelectionChanged += new EventHandler(nameTextBox_SelectionChanged);
            this.person3TextBox.TextBackColor = SystemColors.Window;

            this.person3TextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.person3TextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.person3TextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.person3TextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.person3TextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
            this.person3TextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

            person4Button.Stretch = true;
            person4Button.SetEnabledImage();
            person4Button.Click += new EventHandler(personButton_Click);

            this.person4TextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            this.person4TextBox.Enter += new EventHandler(nameTextBox_Enter);
            this.person4TextBox.SelectionChanged += new EventHandler(nameTextBox_SelectionChanged);
            this.person4TextBox.TextBackColor = SystemColors.Window;

            this.person4TextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.person4TextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.person4TextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.person4TextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.person4TextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
            this.person4TextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

            person5Button.Stretch = true;
            person5Button.SetEnabledImage();
            person5Button.Click += new EventHandler(personButton_Click);

            this.person5TextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            this.person5TextBox.Enter += new EventHandler(nameTextBox_Enter);
            this.person5TextBox.SelectionChanged += new EventHandler(nameTextBox_SelectionChanged);
            this.person5TextBox.TextBackColor = SystemColors.Window;

            this.person5TextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.person5TextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.person5TextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.person5TextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.person5TextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
            this.person5TextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);

            person6Button.Stretch = true;
            person6Button.SetEnabledImage();
            person6Button.Click += new EventHandler(personButton_Click);

            this.person6TextBox.TextChanged += new EventHandler(nameTextBox_TextChanged);
            this.person6TextBox.Enter += new EventHandler(nameTextBox_Enter);
            this.person6TextBox.SelectionChanged += new EventHandler(nameTextBox_SelectionChanged);
            this.person6TextBox.TextBackColor = SystemColors.Window;

            this.person6TextBox.PreUndoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreUndoRecordCreated);
            this.person6TextBox.PreRedoRecordCreated += new PreUndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnPreRedoRecordCreated);
            this.person6TextBox.UndoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnUndoRecordCreated);
            this.person6TextBox.RedoRecordCreated += new UndoRedoRecordCreatedEventHandler(ApplicationController.Instance.UndoRedoManager.OnRedoRecordCreated);
            this.person6TextBox.PerformUndo += new EventHandler(ApplicationController.Instance.OnPerformUndo);
            this.person6TextBox.PerformRedo += new EventHandler(ApplicationController.Instance.OnPerformRedo);
        }

        /// <summary>
        /// Called before most toolbar actions so that an old name box selection no longer steers
        /// Cut, Copy and Paste. The refresh then recomputes whether those commands are available.
        /// </summary>
        private void NameTextBoxLostFocus()
        {
            this.SelectedToolStripTextBox = null;

            ApplicationController.Instance.RefreshUI();
        }

        #endregion

        #region Base Class Event Overrides

        /// <summary>
        /// The only accessor of m_selectedToolStripTextBox. nameTextBox_Enter sets it and
        /// NameTextBoxLostFocus clears it.
        /// </summary>
        private ToolStripRoundTextBox SelectedToolStripTextBox
        {
            get { return m_selectedToolStripTextBox; }
            set { m_selectedToolStripTextBox = value; }
        }

        protected override void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            base.OnApplicationColoursChanged(sender, e);
        }
        protected override void OnUpdateApplicationColours()
        {
            base.OnUpdateApplicationColours();
        }
        /// <summary>
        /// After the base update, repaints the minimise button's gradient, hover and shadow colours
        /// from the current palette. OnUpdateBorderColours also writes ShadowColor, with the same
        /// value.
        /// </summary>
        protected override void OnUpdateToolStripColours()
        {
            base.OnUpdateToolStripColours();

            this.minimiseButton.BackColor = ApplicationColours.Instance.ToolStripLight;
            this.minimiseButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
            this.minimiseButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
            this.minimiseButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
            this.minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            this.minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            this.minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
        }
        protected override void OnUpdateBorderColours()
        {
            base.OnUpdateBorderColours();

            this.minimiseButton.ForeColor = ApplicationColours.Instance.TextColour;
            this.minimiseButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
            this.minimiseButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
            this.minimiseButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
            this.minimiseButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
            this.minimiseButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
            this.minimiseButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
            this.minimiseButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
            // An alpha of 128 out of 255 draws the borders at about half opacity over the
            // palette's normal border colour.
            this.minimiseButton.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            this.minimiseButton.HoverBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            this.minimiseButton.PressedBorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);

            // The panel border uses the same half-opaque colour. The ScriptBox then refreshes the
            // borders of its own controls.
            this.scriptPanel.BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);

            this.scriptBox.UpdateBorderColours();
        }

        /// <summary>
        /// Like the other button handlers, this runs even when the button is disabled; it then only
        /// logs and shows the shared disabled tooltip. When enabled, it switches sound highlights
        /// off, drops the name box selection, and raises the minimise event, in that order.
        /// </summary>
        private void minimiseButton_Click(object sender, EventArgs e)
        {
            if (this.minimiseButton.Enabled)
            {
                Trace.WriteLine(" -- Script Minimise -- ", System.Diagnostics.TraceLevel.Info);
                this.maximiseStateChanged(false);
                this.NameTextBoxLostFocus();
                this.OnMinimiseClick(e);

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Script Minimise (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(this.minimiseButton);
            }
        }

        /// <summary>
        /// Sets the sound controller's highlight flag. Any exception, including a null reference,
        /// is swallowed so the caller carries on.
        /// </summary>
        public void maximiseStateChanged(bool show)
        {
            try
            {
                ApplicationController.Instance.SoundController.ShowHighlights = show;
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Passes the actor of the clicked button to scriptBox.AddTextToActor.
        /// </summary>
        private void personButton_Click(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException for any sender that is not a
            // ToolStripScriptActor. Only the six actor buttons are wired to this handler.
            ToolStripScriptActor controlPersonButton = (ToolStripScriptActor)sender;
            ToolStripRoundTextBox controlTextBox = null;
            ScriptActor actor = null;

            if (controlPersonButton.Enabled)
            {
                if (controlPersonButton.Equals(person1Button))
                {
                    actor = m_person1;
                    controlTextBox = person1TextBox;
                }
                else if (controlPersonButton.Equals(person2Button))
                {
                    actor = m_person2;
                    controlTextBox = person2TextBox;
                }
                else if (controlPersonButton.Equals(person3Button))
                {
                    actor = m_person3;
                    controlTextBox = person3TextBox;
                }
                else if (controlPersonButton.Equals(person4Button))
                {
                    actor = m_person4;
                    controlTextBox = person4TextBox;
                }
                else if (controlPersonButton.Equals(person5Button))
                {
                    actor = m_person5;
                    controlTextBox = person5TextBox;
                }
                else if (controlPersonButton.Equals(person6Button))
                {
                    actor = m_person6;
                    controlTextBox = person6TextBox;
                }

                // Reached only when the sender is an enabled ToolStripScriptActor other than the
                // six known buttons.
                if (actor == null)
                {
                    Trace.WriteLine("Invalid script actor button detected (personButton_Click)!", System.Diagnostics.TraceLevel.Warning);
                    return;
                }

                // When they differ, copies the name box's text colour onto the actor, so the
                // actor's colour matches the box before text is assigned.
                if (actor.Colour != controlTextBox.TextColor)
                    actor.Colour = controlTextBox.TextColor;

                // Null argument and null reference failures from the ScriptBox are logged at error
                // level and not rethrown. Other exceptions propagate.
                try
                {
                    Trace.WriteLine(" -- Script Actor Clicked (" + actor.Name + ") -- ", System.Diagnostics.TraceLevel.Info);

                    this.scriptBox.AddTextToActor(actor);

                    Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
                }
                catch (ArgumentNullException exTrace)
                {
                    Trace.WriteLine(exTrace, System.Diagnostics.TraceLevel.Error);
                }
                catch (NullReferenceException exTrace)
                {
                    Trace.WriteLine(exTrace, System.Diagnostics.TraceLevel.Error);
                }
            }
            else
            {
                Trace.WriteLine(" -- Assign Actor (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(controlPersonButton);
            }
        }

        /// <summary>
        /// Clears the name box selection even when the button is disabled, then asks the ScriptBox
        /// to shrink the text. ChangedTextSize takes true for smaller and false for bigger.
        /// </summary>
        private void textSmallerButton_Click(object sender, EventArgs e)
        {
            NameTextBoxLostFocus();

            if (this.textSmallerButton.Enabled)
            {
                Trace.WriteLine(" -- Script Text Smaller -- ", System.Diagnostics.TraceLevel.Info);

                this.scriptBox.ChangedTextSize(true);

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Script Text Smaller (Disabled)-- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(this.textSmallerButton);
            }
        }

        /// <summary>
        /// Works like the smaller handler, with false passed to ChangedTextSize.
        /// RefreshUserInterface gives this button a disabled reason once the first script line
        /// reaches 22 points.
        /// </summary>
        private void textBiggerButton_Click(object sender, EventArgs e)
        {
            NameTextBoxLostFocus();

            if (this.textBiggerButton.Enabled)
            {
                Trace.WriteLine(" -- Script Text Bigger -- ", System.Diagnostics.TraceLevel.Info);

                this.scriptBox.ChangedTextSize(false);

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Script Text Bigger (Disabled)-- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(this.textBiggerButton);
            }
        }

        /// <summary>
        /// Starts a rehearsal in the controller. RefreshUserInterface gives this button a disabled
        /// reason while recording, while rehearsing, or when scriptBox.IsScript() returns false.
        /// </summary>
        private void playButton_Click(object sender, EventArgs e)
        {
            NameTextBoxLostFocus();

            if (this.playButton.Enabled)
            {
                Trace.WriteLine(" -- Script Play -- ", System.Diagnostics.TraceLevel.Info);

                ApplicationController.Instance.ScriptController.RehearseScript();

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Script Play (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(this.playButton);
            }
        }

        /// <summary>
        /// Stops recording or rehearsal in the controller. Outside those states the stop button
        /// gets a disabled reason.
        /// </summary>
        private void stopButton_Click(object sender, EventArgs e)
        {
            NameTextBoxLostFocus();

            if (this.stopButton.Enabled)
            {
                Trace.WriteLine(" -- Script Stop -- ", System.Diagnostics.TraceLevel.Info);

                ApplicationController.Instance.ScriptController.StopScript();

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Script Stop (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(this.stopButton);
            }
        }

        /// <summary>
        /// Prints the script through the ScriptBox with true passed to Print. If the default
        /// printer was not valid at construction, the button has a disabled reason.
        /// </summary>
        private void printButton_Click(object sender, EventArgs e)
        {
            NameTextBoxLostFocus();

            if (this.printButton.Enabled)
            {
                Trace.WriteLine(" -- Script Print -- ", System.Diagnostics.TraceLevel.Info);

                scriptBox.Print(true);

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- Script Print (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                ApplicationController.Instance.DisabledToolTip.Show(this.printButton);
            }
        }

        /// <summary>
        /// Renames the actor paired with the edited name box. An empty box maps back to the actor's
        /// localized default name, so an actor name is never left empty. For example, clearing the
        /// third box sets m_person3 to the scriptPerson3 string, and the ScriptBox then updates how
        /// it shows that actor.
        /// </summary>
        private void nameTextBox_TextChanged(object sender, EventArgs e)
        {
            ToolStripRoundTextBox control = (ToolStripRoundTextBox)sender;
            ScriptActor actor = null;

            string newName = control.Text;

            if (control.Equals(this.person1TextBox))
            {
                actor = m_person1;

                if (newName.Length == 0)
                {
                    newName = Sr.GetString("scriptPerson1");
                }
            }
            else if (control.Equals(person2TextBox))
            {
                actor = m_person2;

                if (newName.Length == 0)
                {
                    newName = Sr.GetString("scriptPerson2");
                }
            }
            else if (control.Equals(person3TextBox))
            {
                actor = m_person3;

                if (newName.Length == 0)
                {
                    newName = Sr.GetString("scriptPerson3");
                }
            }
            else if (control.Equals(person4TextBox))
            {
                actor = m_person4;

                if (newName.Length == 0)
                {
                    newName = Sr.GetString("scriptPerson4");
                }
            }
            else if (control.Equals(person5TextBox))
            {
                actor = m_person5;

                if (newName.Length == 0)
                {
                    newName = Sr.GetString("scriptPerson5");
                }
            }
            else if (control.Equals(person6TextBox))
            {
                actor = m_person6;

                if (newName.Length == 0)
                {
                    newName = Sr.GetString("scriptPerson6");
                }
            }

            // The sender must be one of the six name boxes. The name is written to the shared
            // actor object before the ScriptBox is told to refresh it.
            actor.Name = newName;
            scriptBox.UpdateActorName(actor);
        }

        /// <summary>
        /// Remembers the name box for clipboard routing and raises this control's own Enter event,
        /// so focus inside the tool strip counts as entering the group box.
        /// </summary>
        private void nameTextBox_Enter(object sender, EventArgs e)
        {
            // The as cast gives null for a sender that is not a name box, which switches off the
            // tool-strip clipboard branch.
            SelectedToolStripTextBox = sender as ToolStripRoundTextBox;

            OnEnter(EventArgs.Empty);

            ApplicationController.Instance.RefreshUI();
        }

        /// <summary>
        /// A change of selection changes whether Cut and Copy are possible, so the UI is refreshed.
        /// </summary>
        private void nameTextBox_SelectionChanged(object sender, EventArgs e)
        {
            ApplicationController.Instance.RefreshUI();
        }

        // This is called on a mouse click and NOT a dual tab move to the text box.
        private void titleToolStrip_TitleClick(object sender, EventArgs e)
        {
            // The line menu opens only when the tool strip reports its title as enabled. Otherwise
            // the tool strip shows its disabled-text tooltip.
            if (titleToolStrip.TitleEnabled)
            {
                Trace.WriteLine(" -- Script Button -- ", System.Diagnostics.TraceLevel.Info);

                this.NameTextBoxLostFocus();

                // SyncData runs before the menu is built, so the controller holds the current
                // script while the menu is open.
                ApplicationController.Instance.ScriptController.SyncData();

                // The menu opens at the tool strip's bottom-left corner, converted to screen
                // coordinates because the popup is placed on screen. Its item height matches the
                // tool strip's height.
                Point pt = this.PointToScreen(new Point(titleToolStrip.Left, titleToolStrip.Bottom));
                
                ScriptPopupMenu popupMenu = new ScriptPopupMenu();
                popupMenu.ScriptBox = this.scriptBox;
                popupMenu.Location = pt;
                popupMenu.Size = new Size(100, 100);
                popupMenu.ItemHeight = titleToolStrip.Height;
                // Deactivate closes the menu, so activating anything else dismisses it.
                popupMenu.Deactivate += new EventHandler(popupMenu_Deactivate);
                popupMenu.ItemClicked += new PopupMenuItemClickedEventHandler(popupMenu_ItemClicked);
                popupMenu.Show(this);

                Trace.WriteLine(" -- Done -- ", System.Diagnostics.TraceLevel.Info);
            }
            else
            {
                Trace.WriteLine(" -- " + titleToolStrip.Title + " Script Button (Disabled) -- ", System.Diagnostics.TraceLevel.Verbose);
                titleToolStrip.ShowDisabledTextToolTip(ApplicationController.Instance.DisabledToolTip);
            }
        }

        /// <summary>
        /// Closes the menu that lost activation. The sender must be a PopupMenu.
        /// </summary>
        private void popupMenu_Deactivate(object sender, EventArgs e)
        {
            PopupMenu m = (PopupMenu)sender;
            m.Close();
        }

        /// <summary>
        /// Each menu item carries the index of a script line in its Object. Choosing an item clears
        /// that line's selection, closes the menu, then focuses the line and scrolls it into view.
        /// </summary>
        private void popupMenu_ItemClicked(object sender, PopupMenuItemClickedEventArgs e)
        {
            PopupMenuItem menuItem = e.MenuItem;
            // Object must be a boxed int within the range of scriptBox.Lines. Any other value
            // throws on the cast or the lookup.
            int index = (int)menuItem.Object;
            ScriptLine line = this.scriptBox.Lines[index];

            if (line != null)
            {
                // Puts the caret at the start of the line with nothing selected before focus moves
                // there.
                line.TextBox.SelectionStart = 0;
                line.TextBox.SelectionLength = 0;

                ((PopupMenu)sender).Close();

                line.TextBox.Focus();
                this.scriptBox.ScrollToTextBox(line.TextBox);
            }
        }

        #endregion

        #region Controller Events

        /// <summary>
        /// Sets each control's disabled reason, checking causes from most general to least. A
        /// global disable wins if the Ignore list lacks the control's key, then recording, then
        /// rehearsing, then a condition specific to the control; otherwise an empty string is
        /// written. For example, while recording with the UI enabled, play gets
        /// scriptPlayButtonRecordingDisabled and stop gets an empty string.
        /// </summary>
        private void RefreshUserInterface()
        {
            // Registers this ScriptBox with the controller again on every refresh.
            ApplicationController.Instance.ScriptController.ScriptBox = this.scriptBox;

            // Ignore keys are exact strings of the form ScriptGroupBox.fieldName and must match
            // what the disabling code sends. Renaming a field without changing those keys changes
            // which controls stay available during a global disable.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.minimiseButton"))
                this.minimiseButton.DisabledText = this.EnableDisableUserInterface.Reason;
            else
                this.minimiseButton.DisabledText = "";

            // The title tool strip only gets the global reason. Nothing else here gives it one.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.titleToolStrip"))
                this.titleToolStrip.DisabledText = this.EnableDisableUserInterface.Reason;
            else
                this.titleToolStrip.DisabledText = "";

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.playButton"))
                this.playButton.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.playButton.DisabledText = Sr.GetString("scriptPlayButtonRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.playButton.DisabledText = Sr.GetString("scriptPlayButtonRehearsingDisabled");
            else if (!scriptBox.IsScript())
                this.playButton.DisabledText = Sr.GetString("scriptPlayButtonNoScriptDisabled");
            else
                this.playButton.DisabledText = "";

            // Stop is the inverse of play: it has no reason only while recording or rehearsing.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.stopButton"))
                this.stopButton.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording || ApplicationController.Instance.ScriptController.IsRehearsing)
                this.stopButton.DisabledText = "";
            else
                this.stopButton.DisabledText = Sr.GetString("scriptStopButtonDisabled");

            // Uses the printer check captured in the constructor, so a default printer that
            // becomes valid later is not seen.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.printButton"))
                this.printButton.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (!this.m_validDefaultPrinter)
                this.printButton.DisabledText = Sr.GetString("scriptPrintButtonDisabled");
            else
                this.printButton.DisabledText = "";

            // Only the first line's font is checked, and exactly 7 points refuses shrinking. An
            // empty script, or a first line without a text box, gives no size reason.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.textSmallerButton"))
                this.textSmallerButton.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.textSmallerButton.DisabledText = Sr.GetString("scriptSizeRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.textSmallerButton.DisabledText = Sr.GetString("scriptSizeRehearsingDisabled");
            else if (this.scriptBox.Lines.Count > 0 && this.scriptBox.Lines[0].TextBox != null && this.scriptBox.Lines[0].TextBox.Font.Size == 7.0f)
                this.textSmallerButton.DisabledText = Sr.GetString("scriptTextSmallerButtonDisabled");
            else
                this.textSmallerButton.DisabledText = "";

            // Growing is refused when the first line's font is exactly 22 points. Any other size,
            // including one above 22, gives no size reason.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.textBiggerButton"))
                this.textBiggerButton.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.textBiggerButton.DisabledText = Sr.GetString("scriptSizeRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.textBiggerButton.DisabledText = Sr.GetString("scriptSizeRehearsingDisabled");
            else if (this.scriptBox.Lines.Count > 0 && this.scriptBox.Lines[0].TextBox != null && this.scriptBox.Lines[0].TextBox.Font.Size == 22.0f)
                this.textBiggerButton.DisabledText = Sr.GetString("scriptTextBiggerButtonDisabled");
            else
                this.textBiggerButton.DisabledText = "";

            // Each actor button uses the same order of reasons. Its name box gets no reason text;
            // instead it is made read-only under the global disable or while recording or
            // rehearsing.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person1Button"))
                this.person1Button.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.person1Button.DisabledText = Sr.GetString("scriptAssignActorRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person1Button.DisabledText = Sr.GetString("scriptAssignActorRehearsingDisabled");
            else
                this.person1Button.DisabledText = "";

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person1TextBox"))
                this.person1TextBox.ReadOnly = true;
            else if (ApplicationController.Instance.ScriptController.IsRecording || ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person1TextBox.ReadOnly = true;
            else
                this.person1TextBox.ReadOnly = false;

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person2Button"))
                this.person2Button.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.person2Button.DisabledText = Sr.GetString("scriptAssignActorRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person2Button.DisabledText = Sr.GetString("scriptAssignActorRehearsingDisabled");
            else
                this.person2Button.DisabledText = "";

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person2TextBox"))
                this.person2TextBox.ReadOnly = true;
            else if (ApplicationController.Instance.ScriptController.IsRecording || ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person2TextBox.ReadOnly = true;
            else
                this.person2TextBox.ReadOnly = false;

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person3Button"))
                this.person3Button.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.person3Button.DisabledText = Sr.GetString("scriptAssignActorRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person3Button.DisabledText = Sr.GetString("scriptAssignActorRehearsingDisabled");
            else
                this.person3Button.DisabledText = "";

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person3TextBox"))
                this.person3TextBox.ReadOnly = true;
            else if (ApplicationController.Instance.ScriptController.IsRecording || ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person3TextBox.ReadOnly = true;
            else
                this.person3TextBox.ReadOnly = false;

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person4Button"))
                this.person4Button.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.person4Button.DisabledText = Sr.GetString("scriptAssignActorRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person4Button.DisabledText = Sr.GetString("scriptAssignActorRehearsingDisabled");
            else
                this.person4Button.DisabledText = "";

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person4TextBox"))
                this.person4TextBox.ReadOnly = true;
            else if (ApplicationController.Instance.ScriptController.IsRecording || ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person4TextBox.ReadOnly = true;
            else
                this.person4TextBox.ReadOnly = false;

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person5Button"))
                this.person5Button.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.person5Button.DisabledText = Sr.GetString("scriptAssignActorRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person5Button.DisabledText = Sr.GetString("scriptAssignActorRehearsingDisabled");
            else
                this.person5Button.DisabledText = "";

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person5TextBox"))
                this.person5TextBox.ReadOnly = true;
            else if (ApplicationController.Instance.ScriptController.IsRecording || ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person5TextBox.ReadOnly = true;
            else
                this.person5TextBox.ReadOnly = false;

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person6Button"))
                this.person6Button.DisabledText = this.EnableDisableUserInterface.Reason;
            else if (ApplicationController.Instance.ScriptController.IsRecording)
                this.person6Button.DisabledText = Sr.GetString("scriptAssignActorRecordingDisabled");
            else if (ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person6Button.DisabledText = Sr.GetString("scriptAssignActorRehearsingDisabled");
            else
                this.person6Button.DisabledText = "";

            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.person6TextBox"))
                this.person6TextBox.ReadOnly = true;
            else if (ApplicationController.Instance.ScriptController.IsRecording || ApplicationController.Instance.ScriptController.IsRehearsing)
                this.person6TextBox.ReadOnly = true;
            else
                this.person6TextBox.ReadOnly = false;

            // Script line boxes are locked only by the global disable, not by recording or
            // rehearsing. Every non-null line box is set on each refresh, so lines added since the
            // last refresh are covered too.
            if (!EnableDisableUserInterface.EnableUserInterface && !EnableDisableUserInterface.Ignore.Contains("ScriptGroupBox.ScriptBox"))
            {
                if (this.scriptBox != null && this.scriptBox.Lines != null)
                {
                    foreach (ScriptLine line in this.scriptBox.Lines)
                    {
                        if (line != null && line.TextBox != null)
                        {
                            line.TextBox.ReadOnly = true;
                        }
                    }
                }
            }
            else
            {
                if (this.scriptBox != null && this.scriptBox.Lines != null)
                {
                    foreach (ScriptLine line in this.scriptBox.Lines)
                    {
                        if (line != null && line.TextBox != null)
                        {
                            line.TextBox.ReadOnly = false;
                        }
                    }
                }
            }

            // Tooltip texts are loaded and set on every refresh unless the tooltip option is Off.
            // The title uses the tool strip's own SetToolTip and the buttons use
            // SetToolTipIfEnabled.
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                string
                    tipMinimiseButton = Sr.GetString("ScriptGroupBox_minimiseButton_ToolTip"),
                    tipTitle = Sr.GetString("ScriptGroupBox_titleToolStrip_ToolTip"),
                    tipPlayButton = Sr.GetString("ScriptGroupBox_playButton_ToolTip"),
                    tipStopButton = Sr.GetString("ScriptGroupBox_stopButton_ToolTip"),
                    tipPrintButton = Sr.GetString("ScriptGroupBox_printButton_ToolTip"),
                    tipTextSmallerButton = Sr.GetString("ScriptGroupBox_textSmallerButton_ToolTip"),
                    tipTextBiggerButton = Sr.GetString("ScriptGroupBox_textBiggerButton_ToolTip"),
                    tipPerson1Button = Sr.GetString("ScriptGroupBox_person1Button_ToolTip"),
                    tipPerson2Button = Sr.GetString("ScriptGroupBox_person2Button_ToolTip"),
                    tipPerson3Button = Sr.GetString("ScriptGroupBox_person3Button_ToolTip"),
                    tipPerson4Button = Sr.GetString("ScriptGroupBox_person4Button_ToolTip"),
                    tipPerson5Button = Sr.GetString("ScriptGroupBox_person5Button_ToolTip"),
                    tipPerson6Button = Sr.GetString("ScriptGroupBox_person6Button_ToolTip");

                this.titleToolStrip.SetToolTip(ApplicationController.Instance.EnabledToolTip, tipTitle);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.minimiseButton, tipMinimiseButton);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.playButton, tipPlayButton);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.stopButton, tipStopButton);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.printButton, tipPrintButton);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.textSmallerButton, tipTextSmallerButton);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.textBiggerButton, tipTextBiggerButton);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.person1Button, tipPerson1Button);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.person2Button, tipPerson2Button);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.person3Button, tipPerson3Button);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.person4Button, tipPerson4Button);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.person5Button, tipPerson5Button);
                ApplicationController.Instance.EnabledToolTip.SetToolTipIfEnabled(this.person6Button, tipPerson6Button);
            }
        }

        /// <summary>
        /// Calls RefreshUserInterface, the same refresh that runs after the enable and disable
        /// events.
        /// </summary>
        private void ScriptController_RefreshUserInterface(object sender, EventArgs e)
        {
            RefreshUserInterface();
        }

        /// <summary>
        /// Rebuilds the controller's copy of the script from this control. It clears the script,
        /// sets the font size, adds the actors in Actors order, then adds each line with its text
        /// and actor index. A line with no actor is stored with index -1, and a line without a text
        /// box is skipped. For example, a line spoken by m_person2 is stored with index 1.
        /// </summary>
        private void ScriptController_SynchroniseData(object sender, EventArgs e)
        {
            // DeleteScript sets the stored size to 0, which is kept while no line has been focused.
            float fontSize = ApplicationController.Instance.ScriptController.FontSize;
            ApplicationController.Instance.ScriptController.DeleteScript();

            // Uses the current line's font size if there is one, otherwise the size read before
            // DeleteScript, so the stored size survives the reset.
            ApplicationController.Instance.ScriptController.FontSize = this.scriptBox.CurrentTextBox != null ? this.scriptBox.CurrentTextBox.Font.Size : fontSize;

            // Actor names are stored in Actors order, which matches the indexes given to the lines
            // below.
            foreach (ScriptActor actor in this.scriptBox.Actors)
                ApplicationController.Instance.ScriptController.AddActor(actor.Name);

            foreach (ScriptLine line in this.scriptBox.Lines)
            {
                if (line.TextBox != null)
                {
                    int index = -1;

                    if (line.Actor != null)
                        index = this.scriptBox.Actors.IndexOf(line.Actor);

                    ApplicationController.Instance.ScriptController.AddScriptLine(line.TextBox.Text, index);
                }
            }
        }

        /// <summary>
        /// Rebuilds this control from the controller: actor names first, then the name boxes, then
        /// all script lines. If no lines are stored, one empty line at 12 points with no actor is
        /// created, so there is always a line to type into.
        /// </summary>
        private void ScriptController_SynchroniseUserInterface(object sender, EventArgs e)
        {
            // Synchronise the actor names.
            int actorCount = ApplicationController.Instance.ScriptController.NumberOfActors;

            // Names are copied by index into scriptBox.Actors; for example, two stored actors
            // rename m_person1 and m_person2 and leave the other four as they are. If no actors
            // are stored, all six go back to their localized defaults.
            if (actorCount > 0)
            {
                for (int i = 0; i < actorCount; i++)
                    this.scriptBox.Actors[i].Name = ApplicationController.Instance.ScriptController.GetActorName(i);
            }
            else
            {
                m_person1.Name = Sr.GetString("scriptPerson1");
                m_person2.Name = Sr.GetString("scriptPerson2");
                m_person3.Name = Sr.GetString("scriptPerson3");
                m_person4.Name = Sr.GetString("scriptPerson4");
                m_person5.Name = Sr.GetString("scriptPerson5");
                m_person6.Name = Sr.GetString("scriptPerson6");
            }

            // A name equal to its default is shown as an empty box. Setting Text raises
            // nameTextBox_TextChanged, which maps the empty text back to the same default, so this
            // round trip leaves the actor name unchanged.
            this.person1TextBox.Text = (m_person1.Name.CompareTo(Sr.GetString("scriptPerson1")) == 0 ? "" : m_person1.Name);
            this.person2TextBox.Text = (m_person2.Name.CompareTo(Sr.GetString("scriptPerson2")) == 0 ? "" : m_person2.Name);
            this.person3TextBox.Text = (m_person3.Name.CompareTo(Sr.GetString("scriptPerson3")) == 0 ? "" : m_person3.Name);
            this.person4TextBox.Text = (m_person4.Name.CompareTo(Sr.GetString("scriptPerson4")) == 0 ? "" : m_person4.Name);
            this.person5TextBox.Text = (m_person5.Name.CompareTo(Sr.GetString("scriptPerson5")) == 0 ? "" : m_person5.Name);
            this.person6TextBox.Text = (m_person6.Name.CompareTo(Sr.GetString("scriptPerson6")) == 0 ? "" : m_person6.Name);

            // Existing line controls are removed from the ScriptBox before the list is cleared, so
            // no text boxes from the old script remain.
            foreach (ScriptLine line in this.scriptBox.Lines)
                this.scriptBox.RemoveScriptLineControls(line);
            this.scriptBox.Lines.Clear();

            int lineCount = ApplicationController.Instance.ScriptController.NumberOfLines;

            if (lineCount > 0)
            {
                ScriptLine scriptLine = null;
                // Every rebuilt line uses the controller's stored font size.
                float size = ApplicationController.Instance.ScriptController.FontSize;

                for (int i = 0; i < lineCount; i++)
                {
                    int actorIndex = ApplicationController.Instance.ScriptController.GetActorIndexFromLine(i);
                    // A negative actor index means the line has no actor. Any other index looks up
                    // scriptBox.Actors, where person 1 is at index 0.
                    ScriptActor actor = (actorIndex < 0 ? null : this.scriptBox.Actors[actorIndex]);
                    ScriptLine line = new ScriptLine(this.scriptBox.CreateTextBox(actor, size), actor, this.scriptBox.CreateActorButton(actor, size));
                    // TextBox_Enter is attached to each line so that entering one line clears the
                    // selection in the others.
                    line.TextBox.Enter += new EventHandler(TextBox_Enter);
                    // Layout stays off while each line's text is set and the line is added. It is
                    // switched on once after the loop, followed by a single layoutPanel call.
                    this.scriptBox.DoLayout = false;
                    line.TextBox.Text = ApplicationController.Instance.ScriptController.GetScriptLineText(i);
                    scriptLine = line;

                    this.scriptBox.Lines.Add(line);
                }

                this.scriptBox.DoLayout = true;

                // Update the text box selection to the end of text.
                scriptLine.TextBox.SelectionStart = scriptLine.TextBox.Text.Length;

                // Layout the panel of text boxes for the new text.
                this.scriptBox.layoutPanel(false, true);
            }
            else
            {
                // The default line is built at 12 points whatever font size the controller holds.
                ScriptLine line = new ScriptLine(this.scriptBox.CreateTextBox(null, 12.0f), null, this.scriptBox.CreateActorButton(null, 12.0f));
                line.TextBox.Enter += new EventHandler(TextBox_Enter);
                this.scriptBox.Lines.Add(line);

                // Update the text box selection to the end of text.
                line.TextBox.SelectionStart = 0;
                line.TextBox.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Keeps a selection in at most one script line: when a line box gains focus, every other
        /// line's selection length is set to 0. This matters because Cut and Copy act on the
        /// ScriptBox's current line.
        /// </summary>
        private void TextBox_Enter(object sender, EventArgs e)
        {
            foreach (ScriptLine line in this.scriptBox.Lines)
            {
                if (line.TextBox != null && line.TextBox != (System.Windows.Forms.TextBox)sender)
                    line.TextBox.SelectionLength = 0;
            }
        }

        /// <summary>
        /// Stores the reason and a copy of the event's ignore list, so later changes to the
        /// sender's list do not affect this control, then refreshes.
        /// </summary>
        private void ScriptController_DisableUserInterface(object sender, DisableUserInterfaceEventArgs e)
        {
            this.EnableDisableUserInterface.Reason = e.Reason;
            this.EnableDisableUserInterface.Ignore = new List<string>(e.Ignore);
            this.EnableDisableUserInterface.EnableUserInterface = false;

            RefreshUserInterface();
        }

        /// <summary>
        /// Clears the reason and ignore list and re-enables the UI. RefreshUserInterface then falls
        /// through to the reasons for recording, rehearsing and each control's own conditions.
        /// </summary>
        private void ScriptController_EnableUserInterface(object sender, EnableUserInterfaceEventArgs e)
        {
            this.EnableDisableUserInterface.Reason = "";
            this.EnableDisableUserInterface.Ignore = new List<string>();
            this.EnableDisableUserInterface.EnableUserInterface = true;

            RefreshUserInterface();
        }

        /// <summary>
        /// Reapplies localized resources to the tool strip and action buttons. It then renames only
        /// the actors whose name box is empty, since those hold the default name of the old
        /// culture; custom names are kept.
        /// </summary>
        private void ApplicationController_CultureChanged(object sender, EventArgs e)
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScriptGroupBox));

            resources.ApplyResources(this.titleToolStrip, "titleToolStrip");
            resources.ApplyResources(this.playButton, "playButton");
            resources.ApplyResources(this.stopButton, "stopButton");
            resources.ApplyResources(this.printButton, "printButton");
            resources.ApplyResources(this.textSmallerButton, "textSmallerButton");
            resources.ApplyResources(this.textBiggerButton, "textBiggerButton");

            if (String.IsNullOrEmpty(person1TextBox.Text))
            {
                m_person1.Name = Sr.GetString("scriptPerson1");
                this.scriptBox.UpdateActorName(m_person1);
            }
            if (String.IsNullOrEmpty(person2TextBox.Text))
            {
                m_person2.Name = Sr.GetString("scriptPerson2");
                this.scriptBox.UpdateActorName(m_person2);
            }
            if (String.IsNullOrEmpty(person3TextBox.Text))
            {
                m_person3.Name = Sr.GetString("scriptPerson3");
                this.scriptBox.UpdateActorName(m_person3);
            }
            if (String.IsNullOrEmpty(person4TextBox.Text))
            {
                m_person4.Name = Sr.GetString("scriptPerson4");
                this.scriptBox.UpdateActorName(m_person4);
            }
            if (String.IsNullOrEmpty(person5TextBox.Text))
            {
                m_person5.Name = Sr.GetString("scriptPerson5");
                this.scriptBox.UpdateActorName(m_person5);
            }
            if (String.IsNullOrEmpty(person6TextBox.Text))
            {
                m_person6.Name = Sr.GetString("scriptPerson6");
                this.scriptBox.UpdateActorName(m_person6);
            }
        }

        #endregion
    }
}
