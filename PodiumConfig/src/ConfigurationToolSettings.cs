/*
 * Shows and edits the password and settings-folder options held by the shared PodcastConfiguration
 * instance. The control fills itself from that instance when it first loads and whenever Reset is
 * called. It writes back only through OnSave, which does nothing until a load has happened.
 * Clicking either check box, or typing in either password box, runs CheckPasswords to refresh the
 * match label. Choosing or browsing for a folder runs DirectoryChanged, which asks the
 * configuration to switch folders and then resets and saves the whole ConfigurationForm, or
 * restores the earlier list choice when the switch is refused.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Network;
using Evdador.Podium.Config.Interface;

namespace Evdador.Podium.Config
{
    public class ConfigurationToolSettings : UserControl
    {
        /// <summary>
        /// Set at the end of LoadSettings; OnSave checks it so the control's default states are
        /// never written to the configuration before a load.
        /// </summary>
        private bool m_bSettingsLoaded;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ComboBox m_ComboBoxConfigurationFileDirectory;
        private System.Windows.Forms.Button m_ButtonBrowse;
        private System.Windows.Forms.CheckBox m_CheckboxPassword;
        private System.Windows.Forms.Label m_LabelNewPassword;
        private System.Windows.Forms.Label m_LabelConfirmNewPassword;
        private System.Windows.Forms.TextBox m_TextBoxNewPassword;
        private System.Windows.Forms.TextBox m_TextboxComfirmPassword;
        private System.Windows.Forms.FolderBrowserDialog m_ConfigFileDirFolderBrowseDialog;
        private System.Windows.Forms.CheckBox m_CheckBoxPublishPassword;
        private System.Windows.Forms.Label m_LabelPasswordDescription;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label m_passwordMatchLabel;
        /// <summary>
        /// Re-entry guard, because DirectoryChanged may set the combo's text itself, which raises
        /// SelectedIndexChanged again while the first call is still running.
        /// </summary>
        private bool m_selectedIndexChanging;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

       private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConfigurationToolSettings));
            this.label1 = new System.Windows.Forms.Label();
            this.m_CheckboxPassword = new System.Windows.Forms.CheckBox();
            this.m_LabelNewPassword = new System.Windows.Forms.Label();
            this.m_LabelConfirmNewPassword = new System.Windows.Forms.Label();
            this.m_TextBoxNewPassword = new System.Windows.Forms.TextBox();
            this.m_TextboxComfirmPassword = new System.Windows.Forms.TextBox();
            this.m_ConfigFileDirFolderBrowseDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.m_CheckBoxPublishPassword = new System.Windows.Forms.CheckBox();
            this.m_LabelPasswordDescription = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_passwordMatchLabel = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_ComboBoxConfigurationFileDirectory = new System.Windows.Forms.ComboBox();
            this.m_ButtonBrowse = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_CheckboxPassword
            // 
            resources.ApplyResources(this.m_CheckboxPassword, "m_CheckboxPassword");
            this.m_CheckboxPassword.Checked = true;
            this.m_CheckboxPassword.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckboxPassword.Name = "m_CheckboxPassword";
            this.m_CheckboxPassword.UseVisualStyleBackColor = true;
            this.m_CheckboxPassword.Click += new System.EventHandler(this.PasswordCheckBox_Click);
            // 
            // m_LabelNewPassword
            // 
            resources.ApplyResources(this.m_LabelNewPassword, "m_LabelNewPassword");
            this.m_LabelNewPassword.Name = "m_LabelNewPassword";
            // 
            // m_LabelConfirmNewPassword
            // 
            resources.ApplyResources(this.m_LabelConfirmNewPassword, "m_LabelConfirmNewPassword");
            this.m_LabelConfirmNewPassword.Name = "m_LabelConfirmNewPassword";
            // 
            // m_TextBoxNewPassword
            // 
            resources.ApplyResources(this.m_TextBoxNewPassword, "m_TextBoxNewPassword");
            this.m_TextBoxNewPassword.Name = "m_TextBoxNewPassword";
            this.m_TextBoxNewPassword.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
            // 
            // m_TextboxComfirmPassword
            // 
            resources.ApplyResources(this.m_TextboxComfirmPassword, "m_TextboxComfirmPassword");
            this.m_TextboxComfirmPassword.Name = "m_TextboxComfirmPassword";
            this.m_TextboxComfirmPassword.TextChanged += new System.EventHandler(this.PasswordTextBox_TextChanged);
            // 
            // m_CheckBoxPublishPassword
            // 
            resources.ApplyResources(this.m_CheckBoxPublishPassword, "m_CheckBoxPublishPassword");
            this.m_CheckBoxPublishPassword.Checked = true;
            this.m_CheckBoxPublishPassword.CheckState = System.Windows.Forms.CheckState.Checked;
            this.m_CheckBoxPublishPassword.Name = "m_CheckBoxPublishPassword";
            this.m_CheckBoxPublishPassword.UseVisualStyleBackColor = true;
            this.m_CheckBoxPublishPassword.Click += new System.EventHandler(this.PasswordCheckBox_Click);
            // 
            // m_LabelPasswordDescription
            // 
            resources.ApplyResources(this.m_LabelPasswordDescription, "m_LabelPasswordDescription");
            this.m_LabelPasswordDescription.Name = "m_LabelPasswordDescription";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_passwordMatchLabel);
            this.groupBox1.Controls.Add(this.label3);
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.m_LabelPasswordDescription);
            this.groupBox1.Controls.Add(this.m_TextboxComfirmPassword);
            this.groupBox1.Controls.Add(this.m_TextBoxNewPassword);
            this.groupBox1.Controls.Add(this.m_LabelConfirmNewPassword);
            this.groupBox1.Controls.Add(this.m_LabelNewPassword);
            this.groupBox1.Controls.Add(this.m_CheckBoxPublishPassword);
            this.groupBox1.Controls.Add(this.m_CheckboxPassword);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_passwordMatchLabel
            // 
            resources.ApplyResources(this.m_passwordMatchLabel, "m_passwordMatchLabel");
            this.m_passwordMatchLabel.Name = "m_passwordMatchLabel";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_ComboBoxConfigurationFileDirectory);
            this.groupBox2.Controls.Add(this.label1);
            this.groupBox2.Controls.Add(this.m_ButtonBrowse);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // m_ComboBoxConfigurationFileDirectory
            // 
            this.m_ComboBoxConfigurationFileDirectory.BackColor = System.Drawing.SystemColors.Window;
            this.m_ComboBoxConfigurationFileDirectory.FormattingEnabled = true;
            resources.ApplyResources(this.m_ComboBoxConfigurationFileDirectory, "m_ComboBoxConfigurationFileDirectory");
            this.m_ComboBoxConfigurationFileDirectory.Name = "m_ComboBoxConfigurationFileDirectory";
            this.m_ComboBoxConfigurationFileDirectory.SelectedIndexChanged += new System.EventHandler(this.ConfigurationFileDirectoryComboBox_SelectedIndexChanged);
            // 
            // m_ButtonBrowse
            // 
            resources.ApplyResources(this.m_ButtonBrowse, "m_ButtonBrowse");
            this.m_ButtonBrowse.Name = "m_ButtonBrowse";
            this.m_ButtonBrowse.UseVisualStyleBackColor = true;
            this.m_ButtonBrowse.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // ConfigurationToolSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "ConfigurationToolSettings";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);

        }

        public bool PublishPasswordCheckBoxChecked
        {
            get
            {
                // The null test makes this return false instead of throwing if it is read before
                // InitializeComponent has created the check box.
                return (m_CheckBoxPublishPassword != null && m_CheckBoxPublishPassword.Checked);
            }
        }

        /// <summary>
        /// Creates the user control
        /// </summary>
        public ConfigurationToolSettings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Bring up the folder browse dialog
        /// </summary>
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            // On Cancel nothing changes; on OK the chosen path replaces the combo text and is
            // applied at once, without going through the selection handler.
            if (m_ConfigFileDirFolderBrowseDialog.ShowDialog() == DialogResult.OK)
            {
                m_selectedIndexChanging = true;
                m_ComboBoxConfigurationFileDirectory.Text = m_ConfigFileDirFolderBrowseDialog.SelectedPath;
                DirectoryChanged();
                m_selectedIndexChanging = false;
            }
        }

        private void PasswordCheckBox_Click(object sender, EventArgs e)
        {
            // Publish checking implies edit checking: while publish is on, edit checking is forced
            // on and locked, and turning publish off unlocks it without clearing it.
            if (m_CheckBoxPublishPassword.Checked)
            {
                m_CheckboxPassword.Checked = true;
                m_CheckboxPassword.Enabled = false;
            }
            else
            {
                m_CheckboxPassword.Enabled = true;
            }

            // Both password boxes are enabled when either kind of checking is on.
            bool bUsePassword = UsingPasswords();
            m_TextBoxNewPassword.Enabled = bUsePassword;
            m_TextboxComfirmPassword.Enabled = bUsePassword;
            CheckPasswords();
        }

        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );
            // Settings are read here rather than in the constructor, so the shared configuration
            // is read only once the control is loaded.
            LoadSettings();
        }


        /// <summary>
        /// Load all the configuration file settings into the UI
        /// </summary>
        private void LoadSettings()
        {
            PodcastConfiguration config = PodcastConfiguration.GetInstance();
            m_CheckboxPassword.Checked = config.PasswordChecking;
            m_CheckBoxPublishPassword.Checked = config.PublishPasswordChecking;
            m_TextBoxNewPassword.Text = config.Password;
            m_TextboxComfirmPassword.Text = config.Password;
            // Called with null arguments, which the handler never reads, to apply the enable rules
            // and the match label to the loaded check states.
            PasswordCheckBox_Click( null, null );

            // The list is cleared first so repeated loads through Reset don't duplicate entries; a
            // null list leaves it empty.
            m_ComboBoxConfigurationFileDirectory.Items.Clear();
            List<string> list = config.GetConfigurationFileList();
            if (list != null)
            {
                foreach (string s in list)
                {
                    m_ComboBoxConfigurationFileDirectory.Items.Add( s );
                }
            }

            string directory = config.GetConfigFileDirectory();
            // Setting Text rather than SelectedIndex lets the current folder show even when it is
            // not one of the listed entries.
            bool selectedIndexChanging = m_selectedIndexChanging;
            m_selectedIndexChanging = true;
            m_ComboBoxConfigurationFileDirectory.Text = directory;
            m_selectedIndexChanging = selectedIndexChanging;

            m_bSettingsLoaded = true;
        }

        /// <summary>
        /// Reset all the UI's data to default.
        /// Note the actual config file data is unchanged.
        /// </summary>
        public void Reset()
        {
            // Rereads everything from the shared configuration, discarding unsaved edits in the
            // fields.
            LoadSettings();
        }

        /// <summary>
        /// Save the settings displayed on the UI to the configuration file.
        /// </summary>
        public void OnSave()
        {
            if (m_bSettingsLoaded)
            {
                PodcastConfiguration config = PodcastConfiguration.GetInstance();

                // Ends true when either box is ticked; for example, edit off and publish on stores
                // PasswordChecking false and PublishPasswordChecking true, and still saves the
                // password.
                bool usePassword = true;
                if (m_CheckboxPassword.Checked)
                {
                    config.PasswordChecking = true;
                    usePassword = true;
                }
                else
                {
                    config.PasswordChecking = false;
                    usePassword = false;
                }
                
                if (m_CheckBoxPublishPassword.Checked)
                {
                    config.PublishPasswordChecking = true;
                    usePassword = true;
                }
                else
                {
                    config.PublishPasswordChecking = false;
                }

                // The password is written only when the two fields are equal. With mismatched
                // fields, or with both boxes unticked, the stored password stays as it was, while
                // the check flags are still saved.
                if (usePassword && PasswordsMatch())
                {
                    config.Password = m_TextBoxNewPassword.Text;
                }
            }
        }

        public bool UsingPasswords()
        {
            return (m_CheckboxPassword.Checked || m_CheckBoxPublishPassword.Checked);
        }

        public bool PasswordsMatch()
        {
            // Plain string equality, so case matters and two empty fields count as a match.
            return ( m_TextBoxNewPassword.Text == m_TextboxComfirmPassword.Text );
        }

        private void CheckPasswords()
        {
            if ( UsingPasswords() )
            {
                if ( !PasswordsMatch() )
                {
                    m_passwordMatchLabel.ForeColor = Color.Red;
                    m_passwordMatchLabel.Text = Sr.GetString( "PasswordsDoNotMatch" );
                }
                else
                {
                    m_passwordMatchLabel.ForeColor = Color.Green;
                    m_passwordMatchLabel.Text = Sr.GetString( "PasswordsDoMatch" );
                }
            }
            else
            {
                // With no checking on, the label is emptied and its colour is left as it was.
                m_passwordMatchLabel.Text = "";
            }
        }

        private void PasswordTextBox_TextChanged(object sender, EventArgs e)
        {
            CheckPasswords();
        }

        private void ConfigurationFileDirectoryComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (m_selectedIndexChanging)
            {
                return;
            }
            m_selectedIndexChanging = true;
            DirectoryChanged();
            m_selectedIndexChanging = false;
        }

        private void DirectoryChanged()
        {
            try
            {
                PodcastConfiguration config = PodcastConfiguration.GetInstance();
                // A false result means the folder was not accepted. The combo then shows again the
                // folder the settings are in, with the guard set, so that the selection event this
                // raises changes no folder.
                if (config.ChangeSavedFolder(m_ComboBoxConfigurationFileDirectory.Text))
                {
                    // On success the whole form is reset and then saved.
                    ConfigurationForm _cform = ConfigurationForm.GetInstance();
                    _cform.Reset();
                    _cform.Save();
                }
                else
                {
                    m_selectedIndexChanging = true;
                    m_ComboBoxConfigurationFileDirectory.Text = config.GetConfigFileDirectory();
                    m_selectedIndexChanging = false;
                }
            }
            catch ( ConfigPermissionException cpme )
            {
                // A read-only file only reports the error; unlike the other failures, it does not
                // reset the form.
                string sError = Sr.GetString( "ReadOnlyConfigFile", cpme.Filename );
                MessageBox.Show(sError, ConfigurationForm.ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch ( ConfigFileNotFoundException cfnfe )
            {
                // Every other failure resets the form before showing its message.
                ResetAll();
                string sError = Sr.GetString( "FileLoadError", cfnfe.Filename );
                MessageBox.Show(sError, ConfigurationForm.ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch ( FileNotFoundException fnfe )
            {
                ResetAll();
                string sError = Sr.GetString( "FileLoadError", fnfe.FileName );
                MessageBox.Show(sError, ConfigurationForm.ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch ( DirectoryNotFoundException dnfe )
            {
                ResetAll();
                string sError = Sr.GetString( "DirectoryNotFound", dnfe.Message );
                MessageBox.Show(sError, ConfigurationForm.ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch ( ConfigDirectoryNotFoundException cdnfe )
            {
                ResetAll();
                string sError = Sr.GetString("DirectoryNotFound", cdnfe.Directory);
                MessageBox.Show(sError, ConfigurationForm.ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            catch ( Exception exception )
            {
                ResetAll();
                // Unexpected exceptions are traced in full, while the user sees only a generic
                // message.
                Trace.WriteLine( exception, System.Diagnostics.TraceLevel.Error );
                MessageBox.Show(Sr.GetString("UnknownLoadError"), ConfigurationForm.ProductApplicationName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void ResetAll()
        {
            // Resets the whole ConfigurationForm through its shared instance, not just this
            // control.
            ConfigurationForm _cform = ConfigurationForm.GetInstance();
            _cform.Reset();
        }
    }
}
