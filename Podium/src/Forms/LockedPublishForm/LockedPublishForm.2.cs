/*
 * Asks for the podcast password in a small fixed-size dialog and, when it matches, hands
 * publishing to the application controller. The publish button and the Enter key in the code box
 * both call Publish. Publish ignores calls while a load is pending, checks the typed text with
 * PodcastConfiguration and shows an error box on a mismatch. On a match it either starts a
 * background thread running the sound controller's LoadAllEpisodeSounds with a LoadParameter whose
 * callback points back at LoadingFinished, or calls LoadingFinished at once. The constructor
 * builds the controls, applies the theme colours, loads the publish image and sets fonts.
 * OnUpdateBorderColours ties every themed colour to ApplicationColours.BorderNormal.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using Evdador.Forms;
using Evdador.Podium.Config.Interface;
using Evdador.Podium.Controller;
using Evdador.Podium.Forms.ApplicationForm;
using Evdador.Podium.Properties;

namespace Evdador.Podium.Forms.LockedPublishForm {
    /// <summary>
    /// Dialog that gates publishing behind the podcast password; on success it publishes, first
    /// loading unpublished episode audio on a background thread if any is pending.
    /// </summary>
    internal class LockedPublishForm : BaseForm {
        #region Delegated types

        /// <summary>
        /// Tells LoadingFinished what to do once loading ends; Publish in this form only ever sends
        /// the Publish value.
        /// </summary>
        public enum LoadingFinishedAction {
            Play,
            Publish
        }

        /// <summary>
        /// Called when episode loading ends; the loader gets it through
        /// LoadParameter.LoadingFinished.
        /// </summary>
        public delegate void LoadingFinishedDelegate( LoadParameter loadParameter );

        /// <summary>
        /// Carries the requesting form, the follow-up action and the completion callback to the
        /// loading thread.
        /// </summary>
        public class LoadParameter {
            /// <summary>
            /// Publish sets this to the form's LoadingFinished before the parameter goes to the
            /// loading thread; it stays null when LoadingFinished is called directly.
            /// </summary>
            public LoadingFinishedDelegate LoadingFinished;

            private LoadingFinishedAction m_action;

            private LockedPublishForm m_lockedPublishForm;

            public LoadingFinishedAction Action {
                get { return m_action; }
                set { m_action = value; }
            }

            public LockedPublishForm LockedPublishForm {
                get { return m_lockedPublishForm; }
                set { m_lockedPublishForm = value; }
            }

            /// <summary>
            /// The callback is not a constructor argument, so callers that need it assign
            /// LoadingFinished separately.
            /// </summary>
            public LoadParameter( LockedPublishForm form, LoadingFinishedAction action ) {
                LockedPublishForm = form;
                Action = action;
            }
        }

        #endregion

        #region Data members

        private IContainer components;

        private ImageButton padlockButton;

        private RoundUserControl publishPanel;
        private RoundTextBox publishCodeTextBox;
        private TextButton publishLabel;
        private RoundUserControl publishButtonPanel;
        private ImageButton publishButton;

        /// <summary>
        /// While true, Publish returns at once, so repeated clicks or Enter presses start no second
        /// load.
        /// </summary>
        private bool m_loading;

        #endregion

        #region Methods

        #region Windows Form Designer generated code

        /// <summary>
        /// Releases the component container, if one exists, before the base form disposes its
        /// controls.
        /// </summary>
        protected override void Dispose( bool disposing ) {
            if ( disposing && components != null ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Builds the padlock image, and a white panel with corner radius 20 that holds the code
        /// box, label and round button panel. It also sets the form's four-stop gradient and wires
        /// the button click and the text box focus and key events. Text and layout come from the
        /// form's resources. The two SetChildIndex calls at index 0 leave the publish panel in
        /// front of the padlock.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof ( LockedPublishForm ) );
            System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
            this.padlockButton = new Evdador.Forms.ImageButton();
            this.publishPanel = new Evdador.Forms.RoundUserControl();
            this.publishButtonPanel = new Evdador.Forms.RoundUserControl();
            this.publishButton = new Evdador.Forms.ImageButton();
            this.publishLabel = new Evdador.Forms.TextButton();
            this.publishCodeTextBox = new Evdador.Forms.RoundTextBox();
            this.publishPanel.SuspendLayout();
            this.publishButtonPanel.SuspendLayout();
            this.SuspendLayout();
            this.padlockButton.BackColor = System.Drawing.Color.Transparent;
            this.padlockButton.DisabledBackColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 171 ) ) ) ), ( ( int ) ( ( ( byte ) ( 196 ) ) ) ), ( ( int ) ( ( ( byte ) ( 49 ) ) ) ) );
            this.padlockButton.DisabledImage = null;
            this.padlockButton.HoverBackColor = System.Drawing.Color.Transparent;
            this.padlockButton.HoverImage = null;
            resources.ApplyResources( this.padlockButton, "padlockButton" );
            this.padlockButton.Mnemonic = '\0';
            this.padlockButton.Name = "padlockButton";
            this.padlockButton.NormalImage = Evdador.Podium.Properties.Resources.Padlock;
            this.padlockButton.PressedBackColor = System.Drawing.Color.Transparent;
            this.padlockButton.PressedImage = null;
            this.padlockButton.Stretch = false;
            resources.ApplyResources( this.publishPanel, "publishPanel" );
            this.publishPanel.BackColor = System.Drawing.Color.White;
            this.publishPanel.BorderColor = System.Drawing.Color.White;
            this.publishPanel.Controls.Add( this.publishButtonPanel );
            this.publishPanel.Controls.Add( this.publishLabel );
            this.publishPanel.Controls.Add( this.publishCodeTextBox );
            this.publishPanel.CornerRadius = 20;
            this.publishPanel.Name = "publishPanel";
            resources.ApplyResources( this.publishButtonPanel, "publishButtonPanel" );
            this.publishButtonPanel.BorderColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 99 ) ) ) ), ( ( int ) ( ( ( byte ) ( 129 ) ) ) ), ( ( int ) ( ( ( byte ) ( 219 ) ) ) ) );
            this.publishButtonPanel.Controls.Add( this.publishButton );
            this.publishButtonPanel.Name = "publishButtonPanel";
            this.publishButton.DisabledBackColor = System.Drawing.Color.White;
            this.publishButton.DisabledImage = null;
            this.publishButton.HoverBackColor = System.Drawing.Color.White;
            this.publishButton.HoverImage = null;
            resources.ApplyResources( this.publishButton, "publishButton" );
            this.publishButton.Mnemonic = '\0';
            this.publishButton.Name = "publishButton";
            this.publishButton.NormalImage = null;
            this.publishButton.PressedBackColor = System.Drawing.Color.White;
            this.publishButton.PressedImage = null;
            this.publishButton.Click += new System.EventHandler( this.publishButton_Click );
            resources.ApplyResources( this.publishLabel, "publishLabel" );
            this.publishLabel.DisabledBackColor = System.Drawing.Color.White;
            this.publishLabel.ForeColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 99 ) ) ) ), ( ( int ) ( ( ( byte ) ( 129 ) ) ) ), ( ( int ) ( ( ( byte ) ( 219 ) ) ) ) );
            this.publishLabel.HoverBackColor = System.Drawing.Color.White;
            this.publishLabel.HoverFont = new System.Drawing.Font( "Century Gothic", 14F );
            this.publishLabel.HoverForeColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 99 ) ) ) ), ( ( int ) ( ( ( byte ) ( 129 ) ) ) ), ( ( int ) ( ( ( byte ) ( 219 ) ) ) ) );
            this.publishLabel.Name = "publishLabel";
            this.publishLabel.PressedBackColor = System.Drawing.Color.White;
            this.publishLabel.PressedFont = new System.Drawing.Font( "Century Gothic", 14F );
            this.publishLabel.PressedForeColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 99 ) ) ) ), ( ( int ) ( ( ( byte ) ( 129 ) ) ) ), ( ( int ) ( ( ( byte ) ( 219 ) ) ) ) );
            resources.ApplyResources( this.publishCodeTextBox, "publishCodeTextBox" );
            this.publishCodeTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.publishCodeTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.publishCodeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.publishCodeTextBox.BorderColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 99 ) ) ) ), ( ( int ) ( ( ( byte ) ( 129 ) ) ) ), ( ( int ) ( ( ( byte ) ( 219 ) ) ) ) );
            this.publishCodeTextBox.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.publishCodeTextBox.Multiline = false;
            this.publishCodeTextBox.Name = "publishCodeTextBox";
            this.publishCodeTextBox.TextBackColor = System.Drawing.SystemColors.Window;
            this.publishCodeTextBox.TextColor = System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 99 ) ) ) ), ( ( int ) ( ( ( byte ) ( 129 ) ) ) ), ( ( int ) ( ( ( byte ) ( 219 ) ) ) ) );
            this.publishCodeTextBox.LostFocus += new System.EventHandler( this.publishCodeTextBox_LostFocus );
            this.publishCodeTextBox.GotFocus += new System.EventHandler( this.publishCodeTextBox_GotFocus );
            this.publishCodeTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler( this.publishCodeTextBox_KeyDown );
            resources.ApplyResources( this, "$this" );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CanSize = false;
            this.Controls.Add( this.publishPanel );
            this.Controls.Add( this.padlockButton );
            colorBlend1.Colors = new System.Drawing.Color[] {
                                                                System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 255 ) ) ) ), ( ( int ) ( ( ( byte ) ( 255 ) ) ) ), ( ( int ) ( ( ( byte ) ( 255 ) ) ) ) ),
                                                                System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 171 ) ) ) ), ( ( int ) ( ( ( byte ) ( 196 ) ) ) ), ( ( int ) ( ( ( byte ) ( 49 ) ) ) ) ),
                                                                System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 171 ) ) ) ), ( ( int ) ( ( ( byte ) ( 196 ) ) ) ), ( ( int ) ( ( ( byte ) ( 49 ) ) ) ) ),
                                                                System.Drawing.Color.FromArgb( ( ( int ) ( ( ( byte ) ( 64 ) ) ) ), ( ( int ) ( ( ( byte ) ( 73 ) ) ) ), ( ( int ) ( ( ( byte ) ( 18 ) ) ) ) )};
            colorBlend1.Positions = new float[] {
                                                    0F,
                                                    0.1020408F,
                                                    0.9489796F,
                                                    1F};
            this.GradientInterpolation = colorBlend1;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LockedPublishForm";
            this.ShowInTaskbar = false;
            this.Controls.SetChildIndex( this.padlockButton, 0 );
            this.Controls.SetChildIndex( this.publishPanel, 0 );
            this.publishPanel.ResumeLayout( false );
            this.publishPanel.PerformLayout();
            this.publishButtonPanel.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

        public LockedPublishForm() {
            InitializeComponent();

            // Passing true for all three flags runs every colour update once, so the themed
            // borders and the publish button colour map are set before the form is first shown.
            OnApplicationColoursChanged( new ApplicationColoursChangedEventArgs( true, true, true ) );

            SetPublishButtonImage();
            // Runs after the image is set so the button is centred at its fixed 32x32 size.
            ArrangePublishButton();

            // The prompt text is plain until the box gets focus, where it is cleared and masked.
            publishCodeTextBox.Text = Sr.GetString( "LockedPublishForm_publishCodeTextBox_Text" );

            // The application font replaces the designer's 14pt Century Gothic on every child and
            // on the label's hover and pressed states.
            Font = ApplicationFonts.Instance.Font;
            publishPanel.Font = Font;
            publishButtonPanel.Font = Font;

            publishButton.Font = Font;
            publishLabel.Font = Font;
            publishLabel.HoverFont = Font;
            publishLabel.PressedFont = Font;
            publishCodeTextBox.Font = Font;
        }

        #region Application colours

        protected override void OnUpdateApplicationColours() {
            base.OnUpdateApplicationColours();
        }

        /// <summary>
        /// Every themed colour here comes from the single BorderNormal value, so the button panel
        /// border, the recoloured image, the label and the text box border always match each other.
        /// </summary>
        protected override void OnUpdateBorderColours() {
            base.OnUpdateBorderColours();

            publishButtonPanel.BorderColor = ApplicationColours.Instance.BorderNormal;

            // The publish image is recoloured by replacing pure magenta (255, 0, 255) with the
            // current border colour, so it follows theme changes.
            publishButton.ColorMap = new ColorMap[ 1 ];
            publishButton.ColorMap[ 0 ] = new ColorMap();
            publishButton.ColorMap[ 0 ].OldColor = Color.FromArgb( 255, 0, 255 );
            publishButton.ColorMap[ 0 ].NewColor = ApplicationColours.Instance.BorderNormal;

            // Hover and pressed colours are set too, so the label keeps the border colour while
            // the mouse is over or pressing it.
            publishLabel.ForeColor = ApplicationColours.Instance.BorderNormal;
            publishLabel.HoverForeColor = ApplicationColours.Instance.BorderNormal;
            publishLabel.PressedForeColor = ApplicationColours.Instance.BorderNormal;

            publishCodeTextBox.BorderColor = ApplicationColours.Instance.BorderNormal;
        }

        protected override void OnUpdateToolStripColours() {
            base.OnUpdateToolStripColours();
        }

        #endregion

        #region Image setting

        /// <summary>
        /// Replaces the designer's null NormalImage with the embedded PublishLargeEnabled bytes;
        /// each call builds a new stream and Image.
        /// </summary>
        protected void SetPublishButtonImage() {
            SetNormalImageFromByteArray( publishButton, Resources.PublishLargeEnabled );
        }

        protected void ArrangePublishButton() {
            publishButton.Size = new Size( 32, 32 );
            // Centres the button in its panel; for example, a 48x48 panel gives a location of 24 -
            // 16 = 8 on each axis.
            publishButton.Location = new Point( publishButtonPanel.Width/2 - publishButton.Width/2, publishButtonPanel.Height/2 - publishButton.Height/2 );
        }

        /// <summary>
        /// The stream is left open because GDI+ needs it for the lifetime of an Image built with
        /// FromStream.
        /// </summary>
        protected void SetNormalImageFromByteArray( ImageButton button, Byte[] imageData ) {
            MemoryStream stream = new MemoryStream( imageData );
            Image image = Image.FromStream( stream );
            button.NormalImage = image;
        }

        #endregion

        #region Loading

        /// <summary>
        /// Only Publish has an action here; Play finishes without doing anything.
        /// </summary>
        private void LoadingFinished( LoadParameter loadParameter ) {
            switch ( loadParameter.Action ) {
                case LoadingFinishedAction.Publish:
                    // Publishing is handed to the controller first; only then does the dialog
                    // close.
                    ApplicationController.Instance.ThreadedPublish();
                    // Setting DialogResult before Close ends a modal ShowDialog call with OK.
                    DialogResult = DialogResult.OK;
                    Close();
                    break;
            }
        }

        #endregion

        private void publishButton_Click( object sender, EventArgs e ) {
            Publish();
        }

        private void publishCodeTextBox_LostFocus( object sender, EventArgs e ) {}

        private void publishCodeTextBox_GotFocus( object sender, EventArgs e ) {
            // Clears the prompt text, including any code typed before, each time the box gets
            // focus, and masks input with '*'.
            publishCodeTextBox.Text = "";
            publishCodeTextBox.PasswordChar = '*';
            publishCodeTextBox.UseSystemPasswordChar = false;
        }

        /// <summary>
        /// Only Enter is acted on; every other key goes on to normal text entry. KeyDown only fires
        /// while the box has focus, so GotFocus has already cleared the prompt.
        /// </summary>
        private void publishCodeTextBox_KeyDown( object sender, KeyEventArgs e ) {
            if ( e.KeyCode == Keys.Enter ) {
                Publish();
            }
        }

        private void Publish() {
            // A pending load already carries a Publish action in its callback, so a second request
            // is dropped rather than queued.
            if ( m_loading ) {
                return;
            }
            if ( PodcastConfiguration.GetInstance().CheckPassword( publishCodeTextBox.Text ) ) {
                // With unpublished episode audio still to load, publishing waits for the loader to
                // call back instead of running now.
                if ( ApplicationController.Instance.PodcastController.AnyUnpublishedEpisodeSoundsToLoad() ) {
                    LoadParameter loadParameter = new LoadParameter( this, LoadingFinishedAction.Publish );
                    // Assigned after construction because the LoadParameter constructor takes only
                    // the form and the action.
                    loadParameter.LoadingFinished = LoadingFinished;

                    // Loading runs off the UI thread so the dialog stays responsive; as a
                    // background thread it will not keep the process alive on exit.
                    Thread loadAllEpisodesThread = new Thread( ApplicationController.Instance.SoundController.LoadAllEpisodeSounds );
                    loadAllEpisodesThread.IsBackground = true;
                    // The flag is set before Start, so a Publish call that arrives while the
                    // thread is starting is already blocked.
                    m_loading = true;
                    loadAllEpisodesThread.Start( loadParameter );
                }
                else {
                    // With nothing to load, publishing goes ahead at once on the UI thread.
                    LoadingFinished( new LoadParameter( this, LoadingFinishedAction.Publish ) );                    
                }
            }
            else {
                // On a wrong code no load or publish starts and the dialog stays open for another
                // try.
                string title = Sr.GetString( "LockedPublishForm_IncorrectPassword_Title" );
                string message = Sr.GetString( "LockedPublishForm_IncorrectPassword_Text" );
                MessageBox.Show( this, message, title, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        #endregion
    }
}
