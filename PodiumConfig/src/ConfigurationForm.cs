/*
 * The configuration tool's main window. Creating it loads podium.config into the shared
 * PodcastConfiguration; it holds the ConfigurationToolSettings page, whose Save button writes the
 * page back to podium.config and whose Close button closes the window. There is one instance, so
 * the page can reset and save the whole form after the settings folder changes.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Podium.Config.Interface;

namespace Evdador.Podium.Config
{
    public class ConfigurationForm : Form
    {
        private static ConfigurationForm m_instance;
        private ConfigurationToolSettings m_settings;
        private Button m_buttonSave;
        private Button m_buttonClose;

        /// <summary>
        /// The title of the tool's window and of its messages.
        /// </summary>
        public static string ProductApplicationName
        {
            get { return Sr.GetString("ApplicationName"); }
        }

        /// <summary>
        /// Gets the tool's window, creating it (and so loading podium.config) on first use or after
        /// the previous one was closed.
        /// </summary>
        public static ConfigurationForm GetInstance()
        {
            if (m_instance == null || m_instance.IsDisposed)
            {
                m_instance = new ConfigurationForm();
            }
            return m_instance;
        }

        private ConfigurationForm()
        {
            InitializeComponent();
            LoadConfiguration();
        }

        private void InitializeComponent()
        {
            m_settings = new ConfigurationToolSettings();
            m_buttonSave = new Button();
            m_buttonClose = new Button();
            SuspendLayout();

            m_settings.Location = new Point(0, 0);
            m_settings.Name = "m_settings";
            m_settings.TabIndex = 0;

            m_buttonClose.Size = new Size(80, 25);
            m_buttonClose.Location = new Point(m_settings.Right - m_buttonClose.Width - 8, m_settings.Bottom + 8);
            m_buttonClose.Name = "m_buttonClose";
            m_buttonClose.TabIndex = 2;
            m_buttonClose.Text = Sr.GetString("Close");
            m_buttonClose.UseVisualStyleBackColor = true;
            m_buttonClose.Click += new EventHandler(CloseButton_Click);

            m_buttonSave.Size = new Size(80, 25);
            m_buttonSave.Location = new Point(m_buttonClose.Left - m_buttonSave.Width - 8, m_buttonClose.Top);
            m_buttonSave.Name = "m_buttonSave";
            m_buttonSave.TabIndex = 1;
            m_buttonSave.Text = Sr.GetString("Save");
            m_buttonSave.UseVisualStyleBackColor = true;
            m_buttonSave.Click += new EventHandler(SaveButton_Click);

            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = m_buttonClose;
            ClientSize = new Size(m_settings.Width, m_buttonClose.Bottom + 8);
            Controls.Add(m_settings);
            Controls.Add(m_buttonSave);
            Controls.Add(m_buttonClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            Name = "ConfigurationForm";
            StartPosition = FormStartPosition.CenterScreen;
            Text = ProductApplicationName;
            ResumeLayout(false);
        }

        /// <summary>
        /// Reads podium.config; when it can't be read the message says so and the page shows the
        /// defaults.
        /// </summary>
        private void LoadConfiguration()
        {
            try
            {
                PodcastConfiguration.GetInstance().LoadConfigurationFile();
            }
            catch (ConfigInterfaceException exception)
            {
                // Its message already names the file or folder and says the defaults are used.
                ShowError(exception.Message);
            }
            catch (Exception exception)
            {
                Trace.WriteLine(exception, System.Diagnostics.TraceLevel.Error);
                ShowError(Sr.GetString("UnknownLoadError"));
            }
        }

        private void ShowError(string message)
        {
            MessageBox.Show(message, ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Shows the shared configuration again on the page, dropping unsaved edits.
        /// </summary>
        public void Reset()
        {
            m_settings.Reset();
        }

        /// <summary>
        /// Puts the page's settings into the shared configuration and writes podium.config.
        /// </summary>
        public void Save()
        {
            m_settings.OnSave();
            PodcastConfiguration.GetInstance().SaveConfigurationFile();
        }

        private void SaveButton_Click(object sender, EventArgs e)
        {
            // The page keeps the old password when the two entries differ, so saving then would
            // silently leave it unchanged.
            if (m_settings.UsingPasswords() && !m_settings.PasswordsMatch())
            {
                MessageBox.Show(this, Sr.GetString("PasswordsDoNotMatch"), ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                Save();
            }
            catch (ConfigInterfaceException exception)
            {
                Trace.WriteLine(exception, System.Diagnostics.TraceLevel.Error);
                MessageBox.Show(this, exception.Message, ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
