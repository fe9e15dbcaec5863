/*
 * Asks for the publish password and, when it matches, starts publishing, first loading any
 * unpublished episode sounds on a background thread. The publish button and the Enter key both go
 * through Publish. Publish checks the typed code against PodcastConfiguration and either shows an
 * error box or hands a LoadParameter to LoadingFinished, directly or through the loading thread.
 * LoadingFinished then starts the threaded publish and closes the dialog with OK. Theme hooks
 * recolour the border, label, text box and publish image from ApplicationColours.BorderNormal.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Drawing;
using System.Xml.Serialization;
using Evdador.Diagnostics;
using Evdador.Drawing;
using Evdador.Forms;
using Evdador.Podium.Config.Interface;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms.LockedPublishForm
{
    internal partial class LockedPublishForm : BaseForm
    {
        #region Delegates

        /// <summary>
        /// Callback shape stored on LoadParameter.LoadingFinished; it receives the same parameter
        /// so the handler can read which action to finish.
        /// </summary>
        public delegate void LoadingFinishedDelegate(LoadParameter loadParameter);

        #endregion

        #region Constructors

        public LockedPublishForm() {
            InitializeComponent();
            // Passing true for the application, border and tool strip flags runs every colour hook
            // once, so themed colours replace the designer colours before the form is shown.
            OnApplicationColoursChanged(new ApplicationColoursChangedEventArgs(true, true, true));

            SetPublishButtonImage();
            ArrangePublishButton();

            // Every child gets the application font explicitly, including the label's hover and
            // pressed fonts, so the designer's fixed 14pt fonts are replaced in all states.
            Font = ApplicationFonts.Instance.Font;
            publishPanel.Font = Font;
            publishButtonPanel.Font = Font;
            publishButton.Font = Font;
            publishLabel.Font = Font;
            publishLabel.HoverFont = Font;
            publishLabel.PressedFont = Font;
            publishCodeTextBox.Font = Font;

            // Masks the code with '*'; UseSystemPasswordChar stays false so this custom
            // PasswordChar is the one shown.
            publishCodeTextBox.PasswordChar = '*';
            publishCodeTextBox.UseSystemPasswordChar = false;
        }

        #endregion

        #region Event Handlers
        #region Button.Click

        private void publishButton_Click(object sender, System.EventArgs e)
        {
            Publish();
        }
        #endregion

        #region PasswordTextBox.LostFocus

        private void publishCodeTextBox_LostFocus(object sender, System.EventArgs e)
        {
        }

        #endregion

        #region PasswordTextBox.GotFocus

        private void publishCodeTextBox_GotFocus(object sender, System.EventArgs e)
        {
            // Selecting the whole existing code on focus lets the next keystroke replace it; an
            // empty box needs no selection.
            if (!string.IsNullOrEmpty(publishCodeTextBox.Text)) {
                publishCodeTextBox.SelectionStart = 0;
                publishCodeTextBox.SelectionLength = publishCodeTextBox.Text.Length;
            }
        }

        #endregion
        #endregion

        #region Methods

        private bool m_loading;

        private void Publish()
        {
            if (m_loading) {
                return;
            }
            // The typed text is checked by PodcastConfiguration; a mismatch ends in the error
            // message and the dialog stays open.
            if (PodcastConfiguration.GetInstance().CheckPassword(publishCodeTextBox.Text)) {
                // When sounds still need loading, publishing is left to the LoadingFinished
                // callback carried by the parameter; otherwise LoadingFinished runs straight away
                // on the UI thread.
                if (ApplicationController.Instance.PodcastController.AnyUnpublishedEpisodeSoundsToLoad()) {
                    LoadParameter loadParameter = new LoadParameter(this, LoadingFinishedAction.Publish);
                    loadParameter.LoadingFinished += LoadingFinished;
                    // Thread.Start takes a single object, so the form, action and callback travel
                    // together in loadParameter; IsBackground lets the process exit without
                    // waiting for the load.
                    Thread loadingThread = new Thread(ApplicationController.Instance.SoundController.LoadAllEpisodeSounds);
                    loadingThread.IsBackground = true;
                    m_loading = true;
                    loadingThread.Start(loadParameter);
                } else {
                    LoadingFinished(new LoadParameter(this, LoadingFinishedAction.Publish));
                }
            } else {
                string title = Sr.GetString("LockedPublishForm_IncorrectPassword_Title");
                string text = Sr.GetString("LockedPublishForm_IncorrectPassword_Text");
                MessageBox.Show(this, text, title, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// Play is accepted but does nothing in this form; Publish starts the threaded publish,
        /// then sets DialogResult to OK before Close so the caller sees success.
        /// </summary>
        private void LoadingFinished(LoadParameter loadParameter) {
            switch (loadParameter.Action) {
                case LoadingFinishedAction.Play:
                    break;
                case LoadingFinishedAction.Publish:
                    ApplicationController.Instance.ThreadedPublish();
                    DialogResult = DialogResult.OK;
                    Close();
                    break;
            }
        }

        protected override void OnUpdateApplicationColours()
        {
            base.OnUpdateApplicationColours();
        }

        protected override void OnUpdateBorderColours()
        {
            base.OnUpdateBorderColours();

            publishButtonPanel.BorderColor = ApplicationColours.Instance.BorderNormal;

            // A one-entry colour map repaints every magenta (255,0,255) pixel of the publish image
            // with the current border colour, tying the icon to the theme.
            publishButton.ColorMap = new System.Drawing.Imaging.ColorMap[1];
            publishButton.ColorMap[0] = new System.Drawing.Imaging.ColorMap();
            publishButton.ColorMap[0].OldColor = System.Drawing.Color.FromArgb(255, 0, 255);
            publishButton.ColorMap[0].NewColor = ApplicationColours.Instance.BorderNormal;

            publishLabel.ForeColor = ApplicationColours.Instance.BorderNormal;
            publishLabel.HoverForeColor = ApplicationColours.Instance.BorderNormal;
            publishLabel.PressedForeColor = ApplicationColours.Instance.BorderNormal;

            publishCodeTextBox.BorderColor = ApplicationColours.Instance.BorderNormal;
        }

        protected override void OnUpdateToolStripColours()
        {
            base.OnUpdateToolStripColours();
        }

        protected void SetPublishButtonImage()
        {
            SetNormalImageFromByteArray(publishButton, Properties.Resources.PublishLargeEnabled);
        }

        protected void ArrangePublishButton()
        {
            // Centres a 32x32 button in its panel using integer halves: a 50x44 panel gives
            // (25-16, 22-16) = (9, 6).
            publishButton.Size = new Size(32, 32);
            publishButton.Location = new Point(publishButtonPanel.Width/2 - publishButton.Width/2, publishButtonPanel.Height/2 - publishButton.Height/2);
        }
        #endregion

        protected void SetNormalImageFromByteArray(ImageButton button, byte[] imageData)
        {
            // The stream is not closed because GDI+ requires the source stream of Image.FromStream
            // to stay open for the image's lifetime.
            MemoryStream memoryStream = new MemoryStream(imageData);
            Image image = Image.FromStream(memoryStream);
            button.NormalImage = image;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            publishCodeTextBox.Text = "";
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // ProcessCmdKey sees keys before the focused text box, so Enter submits and Escape
            // closes from anywhere in the dialog; returning true stops further handling.
            switch (keyData)
            {
                case Keys.Enter:
                    Publish();
                    return true;

                case Keys.Escape:
                    Close();
                    return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        public enum LoadingFinishedAction
        {
            Play,
            Publish
        };

        public class LoadParameter
        {
            private LoadingFinishedAction m_action;
            private LockedPublishForm m_lockedPublishForm;

            public LoadingFinishedAction Action
            {
                get { return m_action; }
                set { m_action = value; }
            }

            public LockedPublishForm LockedPublishForm
            {
                get { return m_lockedPublishForm; }
                set { m_lockedPublishForm = value; }
            }

            public LoadingFinishedDelegate LoadingFinished;

            public LoadParameter(LockedPublishForm form, LoadingFinishedAction action)
            {
                LockedPublishForm = form;
                Action = action;
            }
        }
    }
}
