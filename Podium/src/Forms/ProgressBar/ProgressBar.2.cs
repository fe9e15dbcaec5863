/*
 * A single modal progress dialog that shows a percentage bar and a message. GetInstance creates
 * the form once and reuses it afterwards. The ShowProgress overloads reset progress, set the font
 * and block in ShowDialog. While the dialog is open, it can be driven by window messages: WndProc
 * maps one custom message number to a progress update and another to closing the dialog.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Podium.Forms.ProgressBar
{
    internal class ProgressBar : BaseForm
    {
        #region Events
        /// <summary>
        /// These values sit in the WM_APP range (from 0x8000), which is reserved for private window
        /// messages.
        /// </summary>
        public enum ProgressBarMessages
        {
            UpdateProgress = 0x8001,
            UpdateMessage = 0x8002,
            Finish = 0x8003
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Clean up a "disposing" ProgressBar
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Member Controls

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar m_progressBar;
        private System.Windows.Forms.Label labelProgressMessage;

        #endregion

        #region Member attributes
        /// <summary>
        /// The shared instance is never reset, so every show reuses the same form.
        /// </summary>
        private static ProgressBar m_instance = null;
        #endregion

        #region Initialisation
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_progressBar = new System.Windows.Forms.ProgressBar();
            this.labelProgressMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            //
            // m_progressBar
            //
            this.m_progressBar.Location = new System.Drawing.Point(23, 57);
            this.m_progressBar.MarqueeAnimationSpeed = 50;
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.Size = new System.Drawing.Size(418, 23);
            this.m_progressBar.TabIndex = 0;
            //
            // labelProgressMessage
            //
            this.labelProgressMessage.AutoSize = true;
            this.labelProgressMessage.BackColor = System.Drawing.Color.Transparent;
            this.labelProgressMessage.ForeColor = System.Drawing.Color.White;
            this.labelProgressMessage.Location = new System.Drawing.Point(20, 26);
            this.labelProgressMessage.Name = "labelProgressMessage";
            this.labelProgressMessage.Size = new System.Drawing.Size(57, 21);
            this.labelProgressMessage.TabIndex = 1;
            this.labelProgressMessage.Text = "label1";
            this.labelProgressMessage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // ProgressBar
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CanSize = false;
            this.ClientSize = new System.Drawing.Size(464, 104);
            this.ControlBox = false;
            this.Controls.Add(this.labelProgressMessage);
            this.Controls.Add(this.m_progressBar);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(464, 104);
            this.MinimizeBox = false;
            this.Name = "ProgressBar";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// The bar range is fixed to 0 to 100 here, which is the range UpdateProgress checks
        /// against.
        /// </summary>
        private ProgressBar()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            m_progressBar.Minimum = 0;
            m_progressBar.Maximum = 100;
            m_progressBar.Value = 0;
            labelProgressMessage.Text = "";
        }

        private ProgressBar(string message) : this()
        {
            labelProgressMessage.Text = message;
        }
        #endregion

        #region Protected Methods
        #endregion

        #region Public Methods

        /// <summary>
        /// Null or empty text is ignored, keeping the previous message. Update repaints the label
        /// at once, even while the caller is busy.
        /// </summary>
        public void UpdateProgress(string message)
        {
            if (!(string.IsNullOrEmpty(message)))            
            {
                labelProgressMessage.Text = message;
                labelProgressMessage.Update();
            }
        }

        public void UpdateProgress(int progressPercentage, string message)
        {
            UpdateProgress(progressPercentage);
            UpdateProgress(message);
        }

        /// <summary>
        /// Values outside 0 to 100 are ignored without error. For example, 150 leaves the bar
        /// unchanged.
        /// </summary>
        public void UpdateProgress(int progressPercentage)
        {
            if (progressPercentage < 0 ||
               progressPercentage > 100)
            {
                return;
            }

            //  If the style is a marquee, then the update crashes...
            if (m_progressBar.Style != System.Windows.Forms.ProgressBarStyle.Marquee)
            {

                m_progressBar.Value = progressPercentage;
            }
        }

        /// <summary>
        /// This overload does not set the bar style, so it keeps whatever style an earlier call
        /// left.
        /// </summary>
        public static void ShowProgress()
        {
            ProgressBar progressBar = GetInstance();

            progressBar.UpdateProgress(0, null);
            progressBar.labelProgressMessage.Font = ApplicationFonts.Instance.Font;
            // ShowDialog blocks the caller until the form closes, for example when it receives a
            // Finish message.
            progressBar.ShowDialog();
        }

        public static void ShowProgress(string message)
        {
            ProgressBar progressBar = GetInstance();

            progressBar.UpdateProgress(0, message);
            progressBar.labelProgressMessage.Font = ApplicationFonts.Instance.Font;
            progressBar.ShowDialog();
        }

        /// <summary>
        /// A marquee style suits work of unknown length. In that style UpdateProgress leaves Value
        /// untouched.
        /// </summary>
        public static void ShowProgress(string message, bool startUnknownProgress)
        {   
            ProgressBar progressBar = GetInstance();

            if (startUnknownProgress)
            {
                progressBar.m_progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            }
            else
            {
                progressBar.m_progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
            }

            progressBar.UpdateProgress(0, message);
            progressBar.labelProgressMessage.Font = ApplicationFonts.Instance.Font;
            progressBar.ShowDialog();
        }

        /// <summary>
        /// Closing a form shown with ShowDialog hides it rather than disposing it, so the singleton
        /// can be shown again.
        /// </summary>
        public void HideProgress()
        {
            Close();
        }

        public static ProgressBar GetInstance()
        {
            if ((null == m_instance))
            {
                m_instance = new ProgressBar();
            }

            return m_instance;
        }

        /// <summary>
        /// If the instance already exists, only its message is updated. An empty message then keeps
        /// the old text.
        /// </summary>
        public static ProgressBar GetInstance(string message)
        {
            if ((null == m_instance))
            {
                m_instance = new ProgressBar(message);
            }
            else
            {
                m_instance.UpdateProgress(message);
            }

            return m_instance;
        }

        #endregion

        #region Private Methods

        #endregion

        #region Event Handling

        /// <summary>
        /// The progress percentage travels in WParam. Every message, handled or not, is still
        /// passed to the base WndProc.
        /// </summary>
        protected override void WndProc(ref Message message)
        {
            switch ((ProgressBarMessages)message.Msg)
            {
                case ProgressBarMessages.UpdateProgress:
                    UpdateProgress((int)message.WParam);
                    break;
                case ProgressBarMessages.Finish:
                    HideProgress();
                    break;
            }
            base.WndProc(ref message);
        }

        #endregion
    }
}
