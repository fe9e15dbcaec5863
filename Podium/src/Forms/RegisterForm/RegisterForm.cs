/*
 * Runs the first-start registration dialog and keeps a small registration record on disk. A static
 * RegistrationInfo value holds two facts, whether the product counts as registered and when the
 * trial started, and it is shared by every instance and by the static ShouldShowForm check.
 * Construction loads that record once per process, fills the reseller list and attaches keystroke
 * filters and per-field validators. Registering runs all validators, marks the record registered
 * and opens a pre-filled mail message. Every way of closing the dialog goes through OnClosing,
 * which saves the record and then shows the main application window modally.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Controls;
using GroupBox = System.Windows.Forms.GroupBox;
using TextBox = System.Windows.Forms.TextBox;

namespace Evdador.Podium.Forms.RegisterForm
{
    class RegisterForm : BaseForm
    {
        #region Private Fields

        #region Form Fields

        private System.ComponentModel.IContainer components;

        private Label m_nameLabel;

        private Label m_emailLabel;

        private Label m_titleLabel;
        
        private Label m_districtLabel;
        
        private Label m_schoolNameLabel;
        
        private Label m_addressLabel;

        private Label m_cityLabel;

        private Label m_stateLabel;

        private Label m_zipLabel;

        private Label m_countryLabel;

        private Label m_howLabel;

        private GroupBox m_PersonalGroup;

        private GroupBox m_SchoolGroup;

        private GroupBox m_AddressGroup;

        private GradientTextButton m_cancelButton;

        private GradientTextButton m_registerButton;

        private GroupBox m_OtherGroup;

        private TextBox m_resellerTextBox;

        private Label m_resellerLabel;

        private TextBox m_emailTextBox;

        private TextBox m_titleTextBox;

        private TextBox m_nameTextBox;

        private TextBox m_schoolNameTextBox;

        private TextBox m_districtTextBox;

        private TextBox m_zipTextBox;

        private TextBox m_countryTextBox;

        private TextBox m_stateTextBox;

        private TextBox m_cityTextBox;

        private TextBox m_addressTextBox;

        private TextBox m_phoneTextBox;

        private Label m_phoneLabel;

        private ComboBox m_howComboBox;

        private CheckBox m_dontRegCheckBox;

        #endregion

        /// <summary>
        /// File name joined to ConfigDirectory by both SaveToUserSettings and LoadFromUserSettings,
        /// so the two always touch the same file.
        /// </summary>
        private const string ConfigFileName = "Registration.config";

        /// <summary>
        /// Kept only to hand on to the main window that OnClosing creates.
        /// </summary>
        private string m_commandLine; //the command line arguments

        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the RegisterForm class.
        /// </summary>
        public RegisterForm()
        {
            this.InitializeComponent();
            ExtraInit();
        }

        /// <summary>
        /// Initializes a new instance of the RegisterForm class.
        /// </summary>
        /// <param name="commandLine">
        /// The command-line arguments.
        /// </param>
        public RegisterForm(string commandLine)
        {
            this.m_commandLine = commandLine;
            this.InitializeComponent();
            ExtraInit();
        }

        /// <summary>
        /// Initializes a new instance of the RegisterForm class.
        /// </summary>
        /// <param name="commandLine">
        /// The command-line arguments.
        /// </param>
        /// <param name="registeredDate">
        /// The date that Podium was first registered so the user can be trialled
        /// for a period after that date.
        /// </param>
        public RegisterForm(string commandLine, DateTime registeredDate)
        {
            // The date is set before ExtraInit runs LoadFromUserSettings, so if the record has not
            // been loaded yet in this process and a saved StartDate exists, the saved date
            // replaces this argument.
            this.m_commandLine = commandLine;
            RegInfo.StartDate = registeredDate;
            this.InitializeComponent();
            ExtraInit();
        }

        /// <summary>
        /// Implements the steps that happen after the form's component
        /// setup has occurred.
        /// </summary>
        private void ExtraInit() {
            // Loading happens at most once per process because of the RegInfoLoaded guard, so this
            // is a no-op if ShouldShowForm already ran.
            LoadFromUserSettings();
            AccessibleName = Sr.GetString("RegistrationForm_AccessibleName");
            // Must follow InitializeComponent, which attached HowComboBox_SelectedIndexChanged;
            // selecting the placeholder here fires that handler and hides the reseller fields at
            // start.
            PopulateHowDropdown();
            // Every text box gets the same asterisk filter, but name and title get no validator
            // below, so they may be left empty.
            m_nameTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_titleTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_emailTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_districtTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_schoolNameTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_addressTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_cityTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_stateTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_zipTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_countryTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_phoneTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);
            m_resellerTextBox.KeyPress += new KeyPressEventHandler(TextBox_KeyPress);

            // Each handler sets e.Cancel on failure, which is what makes ValidateChildren in
            // Register_Click return false.
            m_emailTextBox.Validating += new CancelEventHandler(EmailTextBox_Validating);
            m_districtTextBox.Validating += new CancelEventHandler(DistrictTextBox_Validating);
            m_schoolNameTextBox.Validating += new CancelEventHandler(SchoolNameTextBox_Validating);
            m_addressTextBox.Validating += new CancelEventHandler(AddressTextBox_Validating);
            m_cityTextBox.Validating += new CancelEventHandler(CityTextBox_Validating);
            m_stateTextBox.Validating += new CancelEventHandler(StateTextBox_Validating);
            m_zipTextBox.Validating += new CancelEventHandler(ZipTextBox_Validating);
            m_countryTextBox.Validating += new CancelEventHandler(CountryTextBox_Validating);
            m_phoneTextBox.Validating += new CancelEventHandler(PhoneTextBox_Validating);
            m_howComboBox.Validating += new CancelEventHandler(HowComboBox_Validating);
            m_resellerTextBox.Validating += new CancelEventHandler(ResellerTextBox_Validating);
        }

        void TextBox_KeyPress(object sender, KeyPressEventArgs e) {
            // Marking the key as handled stops a typed asterisk from reaching the text box.
            if (e.KeyChar == '*') e.Handled = true;
        }
        
        void EmailTextBox_Validating(object sender, CancelEventArgs e) {
            TextBox textBox = (TextBox)sender;
            // don't use textBox.Text.Equals() - Text property never returns null so test will fail
            if (!string.IsNullOrEmpty(textBox.Text) &&
                !ValidateTextBoxWithRegEx(textBox, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,6}$")) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// District, school name, address, city, state and country all use the same required-field
        /// rule in ValidateTextBoxNotEmpty.
        /// </summary>
        void DistrictTextBox_Validating(object sender, CancelEventArgs e) {
            if (!ValidateTextBoxNotEmpty((TextBox)sender)) {
                e.Cancel = true;
            }
        }

        void SchoolNameTextBox_Validating(object sender, CancelEventArgs e) {
            if (!ValidateTextBoxNotEmpty((TextBox)sender)) {
                e.Cancel = true;
            }
        }

        void AddressTextBox_Validating(object sender, CancelEventArgs e) {
            if (!ValidateTextBoxNotEmpty((TextBox)sender)) {
                e.Cancel = true;
            }
        }

        void CityTextBox_Validating(object sender, CancelEventArgs e) {
            if (!ValidateTextBoxNotEmpty((TextBox)sender)) {
                e.Cancel = true;
            }
        }

        void StateTextBox_Validating(object sender, CancelEventArgs e) {
            if (!ValidateTextBoxNotEmpty((TextBox)sender)) {
                e.Cancel = true;
            }
        }

        void CountryTextBox_Validating(object sender, CancelEventArgs e) {
            if (!ValidateTextBoxNotEmpty((TextBox)sender)) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Optional field: empty passes, otherwise only digits, spaces, parentheses and plus are
        /// allowed, so "+44 (20) 1234" passes and "555-1234" fails on the hyphen.
        /// </summary>
        void PhoneTextBox_Validating(object sender, CancelEventArgs e) {
            TextBox textBox = (TextBox)sender;
            if (!string.IsNullOrEmpty(textBox.Text) &&
                !ValidateTextBoxWithRegEx(textBox, @"^[0-9 ()+]+$")) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Required, since empty text cannot match: at least five letters, digits or spaces, so
        /// "SW1A 1AA" passes and "1234" fails.
        /// </summary>
        private void ZipTextBox_Validating(object sender, CancelEventArgs e) {
            if (!ValidateTextBoxWithRegEx((TextBox) sender, @"^[a-zA-Z0-9 ]{5,}$")) {
                e.Cancel = true;
            }
        }

        void HowComboBox_Validating(object sender, CancelEventArgs e) {
            ComboBox text = sender as ComboBox;
            // Index 0 is the "<Please select...>" placeholder added in PopulateHowDropdown, so
            // leaving it makes the selection mandatory.
            if (text.SelectedIndex == 0) {
                text.BackColor = InvalidColor;
                e.Cancel = true;
            } else {
                text.BackColor = ValidColor;
            }
        }

        void ResellerTextBox_Validating(object sender, CancelEventArgs e) {
            TextBox textBox = (TextBox)sender;
            // Checked only while visible, which HowComboBox_SelectedIndexChanged ties to the
            // "Other reseller" choice; otherwise it never blocks registration.
            if (textBox.Visible && !ValidateTextBoxNotEmpty(textBox)) {
                e.Cancel = true;
            }
        }
        
        /// <summary>
        /// Marks the box red or restores the window colour as a side effect, and text made only of
        /// spaces still passes.
        /// </summary>
        bool ValidateTextBoxNotEmpty(TextBox textBox) {
            // don't use textBox.Text.Equals() - Text property never returns null so test will fail
            bool passed = !string.IsNullOrEmpty(textBox.Text);
            textBox.BackColor = passed ? ValidColor : InvalidColor;
            return passed;
        }

        /// <summary>
        /// Builds a new Regex from the pattern on every validation and delegates to the overload
        /// that colours the box.
        /// </summary>
        bool ValidateTextBoxWithRegEx(TextBox textBox, string pattern) {
            Regex regEx = new Regex(pattern);
            return ValidateTextBoxWithRegEx(textBox, regEx);
        }

        bool ValidateTextBoxWithRegEx(TextBox textBox, Regex regEx) {
            Match match = regEx.Match(textBox.Text);
            textBox.BackColor = match.Success ? ValidColor : InvalidColor;
            return match.Success;
        }

        /// <summary>
        /// DropDownList stops free typing, so Text and SelectedItem are always one of these
        /// entries; "Other reseller" must match the literal compared in SendEmail and
        /// HowComboBox_SelectedIndexChanged.
        /// </summary>
        void PopulateHowDropdown() {
            m_howComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            m_howComboBox.Items.Add("<Please select...>");
            m_howComboBox.Items.Add("Academic Superstore");
            m_howComboBox.Items.Add("CCV Software");
            m_howComboBox.Items.Add("CDWG");
            m_howComboBox.Items.Add("Educational Resources");
            m_howComboBox.Items.Add("RM Education");
            m_howComboBox.Items.Add("Software Express");
            m_howComboBox.Items.Add("Other reseller");
            m_howComboBox.SelectedIndex = 0;	
        }
        
        #endregion

        #region Restore Designer

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates all controls, applies layout and text from the form's resources, styles the two
        /// gradient buttons and the form background, and wires the button clicks, the combo
        /// selection handler and the checkbox handler; the buttons' Name values differ from their
        /// field names.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(RegisterForm));
            System.Drawing.Drawing2D.ColorBlend cb1 = new System.Drawing.Drawing2D.ColorBlend();
            System.Drawing.Drawing2D.ColorBlend cb2 = new System.Drawing.Drawing2D.ColorBlend();
            System.Drawing.Drawing2D.ColorBlend cb3 = new System.Drawing.Drawing2D.ColorBlend();
            this.m_nameLabel = new System.Windows.Forms.Label();
            this.m_emailLabel = new System.Windows.Forms.Label();
            this.m_titleLabel = new System.Windows.Forms.Label();
            this.m_districtLabel = new System.Windows.Forms.Label();
            this.m_schoolNameLabel = new System.Windows.Forms.Label();
            this.m_addressLabel = new System.Windows.Forms.Label();
            this.m_cityLabel = new System.Windows.Forms.Label();
            this.m_stateLabel = new System.Windows.Forms.Label();
            this.m_zipLabel = new System.Windows.Forms.Label();
            this.m_countryLabel = new System.Windows.Forms.Label();
            this.m_howLabel = new System.Windows.Forms.Label();
            this.m_PersonalGroup = new System.Windows.Forms.GroupBox();
            this.m_emailTextBox = new System.Windows.Forms.TextBox();
            this.m_titleTextBox = new System.Windows.Forms.TextBox();
            this.m_nameTextBox = new System.Windows.Forms.TextBox();
            this.m_SchoolGroup = new System.Windows.Forms.GroupBox();
            this.m_schoolNameTextBox = new System.Windows.Forms.TextBox();
            this.m_districtTextBox = new System.Windows.Forms.TextBox();
            this.m_AddressGroup = new System.Windows.Forms.GroupBox();
            this.m_phoneTextBox = new System.Windows.Forms.TextBox();
            this.m_phoneLabel = new System.Windows.Forms.Label();
            this.m_zipTextBox = new System.Windows.Forms.TextBox();
            this.m_countryTextBox = new System.Windows.Forms.TextBox();
            this.m_stateTextBox = new System.Windows.Forms.TextBox();
            this.m_cityTextBox = new System.Windows.Forms.TextBox();
            this.m_addressTextBox = new System.Windows.Forms.TextBox();
            this.m_cancelButton = new Evdador.Forms.GradientTextButton();
            this.m_registerButton = new Evdador.Forms.GradientTextButton();
            this.m_OtherGroup = new System.Windows.Forms.GroupBox();
            this.m_resellerTextBox = new System.Windows.Forms.TextBox();
            this.m_resellerLabel = new System.Windows.Forms.Label();
            this.m_howComboBox = new System.Windows.Forms.ComboBox();
            this.m_dontRegCheckBox = new System.Windows.Forms.CheckBox();
            this.m_PersonalGroup.SuspendLayout();
            this.m_SchoolGroup.SuspendLayout();
            this.m_AddressGroup.SuspendLayout();
            this.m_OtherGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_nameLabel
            // 
            resources.ApplyResources(this.m_nameLabel, "m_nameLabel");
            this.m_nameLabel.Name = "m_nameLabel";
            // 
            // m_emailLabel
            // 
            resources.ApplyResources(this.m_emailLabel, "m_emailLabel");
            this.m_emailLabel.Name = "m_emailLabel";
            // 
            // m_titleLabel
            // 
            resources.ApplyResources(this.m_titleLabel, "m_titleLabel");
            this.m_titleLabel.Name = "m_titleLabel";
            // 
            // m_districtLabel
            // 
            resources.ApplyResources(this.m_districtLabel, "m_districtLabel");
            this.m_districtLabel.Name = "m_districtLabel";
            // 
            // m_schoolNameLabel
            // 
            resources.ApplyResources(this.m_schoolNameLabel, "m_schoolNameLabel");
            this.m_schoolNameLabel.Name = "m_schoolNameLabel";
            // 
            // m_addressLabel
            // 
            resources.ApplyResources(this.m_addressLabel, "m_addressLabel");
            this.m_addressLabel.Name = "m_addressLabel";
            // 
            // m_cityLabel
            // 
            resources.ApplyResources(this.m_cityLabel, "m_cityLabel");
            this.m_cityLabel.Name = "m_cityLabel";
            // 
            // m_stateLabel
            // 
            resources.ApplyResources(this.m_stateLabel, "m_stateLabel");
            this.m_stateLabel.Name = "m_stateLabel";
            // 
            // m_zipLabel
            // 
            resources.ApplyResources(this.m_zipLabel, "m_zipLabel");
            this.m_zipLabel.Name = "m_zipLabel";
            // 
            // m_countryLabel
            // 
            resources.ApplyResources(this.m_countryLabel, "m_countryLabel");
            this.m_countryLabel.Name = "m_countryLabel";
            // 
            // m_howLabel
            // 
            resources.ApplyResources(this.m_howLabel, "m_howLabel");
            this.m_howLabel.Name = "m_howLabel";
            // 
            // m_PersonalGroup
            // 
            resources.ApplyResources(this.m_PersonalGroup, "m_PersonalGroup");
            this.m_PersonalGroup.Controls.Add(this.m_emailTextBox);
            this.m_PersonalGroup.Controls.Add(this.m_titleTextBox);
            this.m_PersonalGroup.Controls.Add(this.m_nameTextBox);
            this.m_PersonalGroup.Controls.Add(this.m_emailLabel);
            this.m_PersonalGroup.Controls.Add(this.m_nameLabel);
            this.m_PersonalGroup.Controls.Add(this.m_titleLabel);
            this.m_PersonalGroup.Name = "m_PersonalGroup";
            this.m_PersonalGroup.TabStop = false;
            // 
            // m_emailTextBox
            // 
            resources.ApplyResources(this.m_emailTextBox, "m_emailTextBox");
            this.m_emailTextBox.Name = "m_emailTextBox";
            // 
            // m_titleTextBox
            // 
            resources.ApplyResources(this.m_titleTextBox, "m_titleTextBox");
            this.m_titleTextBox.Name = "m_titleTextBox";
            // 
            // m_nameTextBox
            // 
            resources.ApplyResources(this.m_nameTextBox, "m_nameTextBox");
            this.m_nameTextBox.Name = "m_nameTextBox";
            // 
            // m_SchoolGroup
            // 
            resources.ApplyResources(this.m_SchoolGroup, "m_SchoolGroup");
            this.m_SchoolGroup.Controls.Add(this.m_schoolNameTextBox);
            this.m_SchoolGroup.Controls.Add(this.m_districtTextBox);
            this.m_SchoolGroup.Controls.Add(this.m_districtLabel);
            this.m_SchoolGroup.Controls.Add(this.m_schoolNameLabel);
            this.m_SchoolGroup.Name = "m_SchoolGroup";
            this.m_SchoolGroup.TabStop = false;
            // 
            // m_schoolNameTextBox
            // 
            resources.ApplyResources(this.m_schoolNameTextBox, "m_schoolNameTextBox");
            this.m_schoolNameTextBox.Name = "m_schoolNameTextBox";
            // 
            // m_districtTextBox
            // 
            resources.ApplyResources(this.m_districtTextBox, "m_districtTextBox");
            this.m_districtTextBox.Name = "m_districtTextBox";
            // 
            // m_AddressGroup
            // 
            resources.ApplyResources(this.m_AddressGroup, "m_AddressGroup");
            this.m_AddressGroup.Controls.Add(this.m_phoneTextBox);
            this.m_AddressGroup.Controls.Add(this.m_phoneLabel);
            this.m_AddressGroup.Controls.Add(this.m_zipTextBox);
            this.m_AddressGroup.Controls.Add(this.m_countryTextBox);
            this.m_AddressGroup.Controls.Add(this.m_stateTextBox);
            this.m_AddressGroup.Controls.Add(this.m_cityTextBox);
            this.m_AddressGroup.Controls.Add(this.m_addressTextBox);
            this.m_AddressGroup.Controls.Add(this.m_addressLabel);
            this.m_AddressGroup.Controls.Add(this.m_cityLabel);
            this.m_AddressGroup.Controls.Add(this.m_stateLabel);
            this.m_AddressGroup.Controls.Add(this.m_countryLabel);
            this.m_AddressGroup.Controls.Add(this.m_zipLabel);
            this.m_AddressGroup.Name = "m_AddressGroup";
            this.m_AddressGroup.TabStop = false;
            // 
            // m_phoneTextBox
            // 
            resources.ApplyResources(this.m_phoneTextBox, "m_phoneTextBox");
            this.m_phoneTextBox.Name = "m_phoneTextBox";
            // 
            // m_phoneLabel
            // 
            resources.ApplyResources(this.m_phoneLabel, "m_phoneLabel");
            this.m_phoneLabel.Name = "m_phoneLabel";
            // 
            // m_zipTextBox
            // 
            resources.ApplyResources(this.m_zipTextBox, "m_zipTextBox");
            this.m_zipTextBox.Name = "m_zipTextBox";
            // 
            // m_countryTextBox
            // 
            resources.ApplyResources(this.m_countryTextBox, "m_countryTextBox");
            this.m_countryTextBox.Name = "m_countryTextBox";
            // 
            // m_stateTextBox
            // 
            resources.ApplyResources(this.m_stateTextBox, "m_stateTextBox");
            this.m_stateTextBox.Name = "m_stateTextBox";
            // 
            // m_cityTextBox
            // 
            resources.ApplyResources(this.m_cityTextBox, "m_cityTextBox");
            this.m_cityTextBox.Name = "m_cityTextBox";
            // 
            // m_addressTextBox
            // 
            resources.ApplyResources(this.m_addressTextBox, "m_addressTextBox");
            this.m_addressTextBox.Name = "m_addressTextBox";
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.AccessibilityShortcut = "";
            resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
            this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_cancelButton.DisabledBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152)))));
            cb1.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(173)))), ((int)(((byte)(254))))),
        System.Drawing.SystemColors.Control,
        System.Drawing.SystemColors.Control};
            cb1.Positions = new float[] {
        0F,
        0.5F,
        1F};
            this.m_cancelButton.GradientInterpolation = cb1;
            this.m_cancelButton.HoverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(122)))), ((int)(((byte)(182)))));
            this.m_cancelButton.HoverBackColor2 = System.Drawing.SystemColors.ControlLightLight;
            this.m_cancelButton.HoverBorderColor = System.Drawing.Color.Gray;
            this.m_cancelButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F);
            this.m_cancelButton.HoverForeColor = System.Drawing.SystemColors.ControlText;
            this.m_cancelButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.m_cancelButton.Name = "m_Continue";
            this.m_cancelButton.PressedBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_cancelButton.PressedBackColor2 = System.Drawing.SystemColors.ControlDark;
            this.m_cancelButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F);
            this.m_cancelButton.PressedForeColor = System.Drawing.SystemColors.ControlText;
            this.m_cancelButton.Click += new System.EventHandler(this.Cancel_Click);
            // 
            // m_registerButton
            // 
            this.m_registerButton.AccessibilityShortcut = "";
            this.m_registerButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_registerButton.DisabledBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152)))));
            cb2.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(52)))), ((int)(((byte)(173)))), ((int)(((byte)(254))))),
        System.Drawing.SystemColors.Control,
        System.Drawing.SystemColors.Control};
            cb2.Positions = new float[] {
        0F,
        0.5F,
        1F};
            this.m_registerButton.GradientInterpolation = cb2;
            this.m_registerButton.HoverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(122)))), ((int)(((byte)(182)))));
            this.m_registerButton.HoverBackColor2 = System.Drawing.SystemColors.ControlLightLight;
            this.m_registerButton.HoverBorderColor = System.Drawing.Color.Gray;
            this.m_registerButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F);
            this.m_registerButton.HoverForeColor = System.Drawing.SystemColors.ControlText;
            this.m_registerButton.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            resources.ApplyResources(this.m_registerButton, "m_registerButton");
            this.m_registerButton.Name = "m_Register";
            this.m_registerButton.PressedBackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.m_registerButton.PressedBackColor2 = System.Drawing.SystemColors.ControlDark;
            this.m_registerButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F);
            this.m_registerButton.PressedForeColor = System.Drawing.SystemColors.ControlText;
            this.m_registerButton.Click += new System.EventHandler(this.Register_Click);
            // 
            // m_OtherGroup
            // 
            resources.ApplyResources(this.m_OtherGroup, "m_OtherGroup");
            this.m_OtherGroup.Controls.Add(this.m_resellerTextBox);
            this.m_OtherGroup.Controls.Add(this.m_resellerLabel);
            this.m_OtherGroup.Controls.Add(this.m_howComboBox);
            this.m_OtherGroup.Controls.Add(this.m_howLabel);
            this.m_OtherGroup.Name = "m_OtherGroup";
            this.m_OtherGroup.TabStop = false;
            // 
            // m_resellerTextBox
            // 
            resources.ApplyResources(this.m_resellerTextBox, "m_resellerTextBox");
            this.m_resellerTextBox.Name = "m_resellerTextBox";
            // 
            // m_resellerLabel
            // 
            resources.ApplyResources(this.m_resellerLabel, "m_resellerLabel");
            this.m_resellerLabel.Name = "m_resellerLabel";
            // 
            // m_howComboBox
            // 
            this.m_howComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.m_howComboBox, "m_howComboBox");
            this.m_howComboBox.Name = "m_howComboBox";
            this.m_howComboBox.SelectedIndexChanged += new System.EventHandler(this.HowComboBox_SelectedIndexChanged);
            // 
            // m_dontRegCheckBox
            // 
            resources.ApplyResources(this.m_dontRegCheckBox, "m_dontRegCheckBox");
            this.m_dontRegCheckBox.Name = "m_dontRegCheckBox";
            this.m_dontRegCheckBox.UseVisualStyleBackColor = true;
            this.m_dontRegCheckBox.CheckedChanged += new System.EventHandler(this.DontRegCheckBox_CheckedChanged);
            // 
            // RegisterForm
            // 
            resources.ApplyResources(this, "$this");
            this.AccessibleRole = System.Windows.Forms.AccessibleRole.Dialog;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CanSize = false;
            this.Controls.Add(this.m_dontRegCheckBox);
            this.Controls.Add(this.m_PersonalGroup);
            this.Controls.Add(this.m_SchoolGroup);
            this.Controls.Add(this.m_AddressGroup);
            this.Controls.Add(this.m_OtherGroup);
            this.Controls.Add(this.m_registerButton);
            this.Controls.Add(this.m_cancelButton);
            cb3.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(235)))), ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))))};
            cb3.Positions = new float[] {
        0F,
        0.06163328F,
        0.9691834F,
        1F};
            this.GradientInterpolation = cb3;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.Controls.SetChildIndex(this.m_cancelButton, 0);
            this.Controls.SetChildIndex(this.m_registerButton, 0);
            this.Controls.SetChildIndex(this.m_OtherGroup, 0);
            this.Controls.SetChildIndex(this.m_AddressGroup, 0);
            this.Controls.SetChildIndex(this.m_SchoolGroup, 0);
            this.Controls.SetChildIndex(this.m_PersonalGroup, 0);
            this.Controls.SetChildIndex(this.m_dontRegCheckBox, 0);
            this.m_PersonalGroup.ResumeLayout(false);
            this.m_PersonalGroup.PerformLayout();
            this.m_SchoolGroup.ResumeLayout(false);
            this.m_SchoolGroup.PerformLayout();
            this.m_AddressGroup.ResumeLayout(false);
            this.m_AddressGroup.PerformLayout();
            this.m_OtherGroup.ResumeLayout(false);
            this.m_OtherGroup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether the registration form should be shown.
        /// </summary>
        public static bool ShouldShowForm() {
            // Loads the saved record first if this process has not read it yet, so the answer
            // reflects the file rather than the default.
            LoadFromUserSettings();
            return !RegInfo.Registered;
        }

        /// <summary>
        /// Stores the colour of a valid text box.
        /// </summary>
        private static Color ValidColor {
            get { return SystemColors.Window; }
        }
        
        /// <summary>
        /// Stores the colour of an invalid text box.
        /// </summary>
        private static Color InvalidColor {
            get { return Color.Red; }
        }

        #region Saving & Loading Registration Settings

        /// <summary>
        /// Stores whether the configuration file has been read 
        /// during the current user session.
        /// </summary>
        static bool m_regInfoLoaded = false;

        
        /// <summary>
        /// One-shot flag: once true, later LoadFromUserSettings calls return without reading the
        /// file again.
        /// </summary>
        static bool RegInfoLoaded {
            get { return m_regInfoLoaded; }
            set { m_regInfoLoaded = value; }
        }

        /// <summary>
        /// Stores the folder containing user-specific configuration data.
        /// </summary>
        static string m_configDir;

        /// <summary>
        /// Gets the folder containing user-specific configuration data.
        /// </summary>
        static string ConfigDirectory {
            get {
                // Worked out once and cached; later reads return m_configDir unchanged.
                if (String.IsNullOrEmpty(m_configDir)) {
                    // obtain the user settings folder
                    string configFileFullPath = System.Windows.Forms.Application.CommonAppDataPath;

                    // extract fully qualified directory name
                    configFileFullPath = System.IO.Path.GetDirectoryName(configFileFullPath);

                    // go back up 2 folders
                    if (configFileFullPath != null) {
                        // Application.CommonAppDataPath ends in company, product and version
                        // folders; the first GetDirectoryName drops the version and this one drops
                        // the product, so A\B\C\D becomes A\B, under which Podium\Configuration
                        // Files is created.
                        configFileFullPath = System.IO.Path.GetDirectoryName(configFileFullPath);
                    }

                    if (configFileFullPath != null) {
                        // specify Podium-specific folder
                        configFileFullPath = System.IO.Path.Combine(configFileFullPath, "Podium");

                        // create folder if it doesn't exist
                        if (!System.IO.Directory.Exists(configFileFullPath)) {
                            System.IO.Directory.CreateDirectory(configFileFullPath);
                        }

                        // specify "Configuration Files" subfolder
                        configFileFullPath = System.IO.Path.Combine(configFileFullPath, "Configuration Files");

                        // create folder if it doesn't exist
                        if (!System.IO.Directory.Exists(configFileFullPath)) {
                            System.IO.Directory.CreateDirectory(configFileFullPath);
                        }
                    }

                    // if either of the two above fails, use the install folder
                    if (configFileFullPath == null) {
                        // Only reached when GetDirectoryName returned null, for example at a drive
                        // root.
                        configFileFullPath = System.Windows.Forms.Application.StartupPath;
                    }

                    m_configDir = configFileFullPath;
                }
                return m_configDir;
            }
        }

        /// <summary>
        /// Writes the registration settings to disk.
        /// </summary>
        public static void SaveToUserSettings() {
            // Rewrites the whole file each time as UTF-16 XML: a RegistrationInfo root holding
            // Registered and StartDate elements, each with a single value attribute.
            string configFileFullPath = System.IO.Path.Combine(ConfigDirectory, ConfigFileName);
            try {
                System.Xml.XmlTextWriter textWriter = new System.Xml.XmlTextWriter(configFileFullPath, Encoding.Unicode);
                textWriter.Formatting = System.Xml.Formatting.Indented;

                // write XML declaration
                textWriter.WriteStartDocument();

                // start root "RegistrationInfo" element
                textWriter.WriteStartElement("RegistrationInfo");

                // write registered element
                textWriter.WriteStartElement(RegistrationInfo.RegisteredElement);
                // bool.ToString writes "True" or "False", which bool.Parse in LoadFromUserSettings
                // reads back.
                textWriter.WriteAttributeString("value", RegInfo.Registered.ToString());
                textWriter.WriteEndElement();

                // write startDate element
                textWriter.WriteStartElement(RegistrationInfo.StartDateElement);
                // DateTime.ToString and DateTime.Parse both use the current culture's format.
                textWriter.WriteAttributeString("value", RegInfo.StartDate.ToString());
                textWriter.WriteEndElement();

                // end root "RegistrationInfo" element
                textWriter.WriteEndElement();

                textWriter.WriteEndDocument();
                textWriter.Close();
            } catch (Exception) {
            }
        }

        /// <summary>
        /// Reads settings from user configuration file into memory.
        /// </summary>
        public static void LoadFromUserSettings() {
            if (!RegInfoLoaded) {
                string configFileFullPath = System.IO.Path.Combine(ConfigDirectory, ConfigFileName);
                try {
                    // Set before opening the file, so a missing or unreadable file is not retried
                    // in this process and RegInfo keeps its defaults.
                    RegInfoLoaded = true;
                    System.Xml.XmlTextReader textReader = new System.Xml.XmlTextReader(configFileFullPath);
                    // With no resolver the reader does not fetch external resources the file might
                    // reference.
                    textReader.XmlResolver = null;
                    while (textReader.Read()) {
                        if (textReader.NodeType != System.Xml.XmlNodeType.Whitespace) {
                            // Matches on element name only; the root element and any other names
                            // fall through, and each value element is written in empty form, so it
                            // is met once.
                            switch (textReader.Name) {
                                case RegistrationInfo.RegisteredElement:
                                    string registeredValue = textReader.GetAttribute("value");
                                    if (!String.IsNullOrEmpty(registeredValue)) {
                                        // A value that does not parse throws and ends the read
                                        // through the catch below, but fields already assigned
                                        // keep their new values.
                                        RegInfo.Registered = bool.Parse(registeredValue);
                                    }
                                    break;
                                case RegistrationInfo.StartDateElement:
                                    string startDateValue = textReader.GetAttribute("value");
                                    if (!String.IsNullOrEmpty(startDateValue)) {
                                        RegInfo.StartDate = DateTime.Parse(startDateValue);
                                    }
                                    break;
                            }
                        }
                    }
                    textReader.Close();
                } catch (Exception) {
                }
            }
        }
        #endregion

        #region RegistrationInfo
        /// <summary>
        /// Stores registration settings.
        /// </summary>
        public struct RegistrationInfo {
           
            /// <summary>
            /// Element names shared by the writer and the reader, so changing one changes the file
            /// format both ways.
            /// </summary>
            public const string RegisteredElement = "Registered";

            public const string StartDateElement = "StartDate";

            /// <summary>
            /// Initializes a new instance of the RegisterForm.RegistrationInfo structure.
            /// </summary>
            /// <param name="registered">Whether Podium has been activated.</param>
            /// <param name="startDate">The date that the trial period was set to start.</param>
            public RegistrationInfo(bool registered, DateTime startDate) {
                // Both fields are public and mutable; because RegInfo is a static field,
                // assignments such as RegInfo.Registered = true change the shared copy in place.
                Registered = registered;
                StartDate = startDate;
            }

            /// <summary>
            /// Gets or sets a value indicating whether Podium has been activated.
            /// </summary>
            public bool Registered;

            /// <summary>
            /// Gets or sets the date that the trial period was set to start.
            /// </summary>
            public DateTime StartDate;
            
        }

        /// <summary>
        /// Stores the registration settings to persist.
        /// </summary>
        static RegistrationInfo RegInfo = new RegistrationInfo(false, DateTime.Now);
        #endregion

        void Cancel_Click(object sender, EventArgs e) {
            Continue();
        }

        void Register_Click(object sender, EventArgs e) {
            // ValidateChildren raises Validating on every child control, so all invalid fields
            // turn red at once and any e.Cancel makes this false.
            bool validated = ValidateChildren();
            if (validated) {
                RegInfo.Registered = true;
                // Registered is set before the mail is composed and before Continue, so OnClosing
                // saves true.
                SendEmail();
                Continue();
            } else {
                MessageBox.Show("Please fill in the highlighted fields on\n"+
                                "the form before trying to register.",
                                "Validation failed",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
            }
        }

        void SendEmail() {
            string emailTo = "podiumregistration@vendor.example";
            string subject = "Podium Registration Details";
            // Joins the five address parts with commas in a fixed order, for example "1 High St,
            // Leeds, Yorks, LS1 1AA, UK".
            string address = m_addressTextBox.Text + ", " + m_cityTextBox.Text + ", " + m_stateTextBox.Text + ", " + m_zipTextBox.Text + ", " + m_countryTextBox.Text;
            string how = m_howComboBox.Text;
            if (how.CompareTo("Other reseller") == 0) {
                // Adds the free-text reseller, giving for example "Other reseller - Local Shop".
                how = how + " - " + m_resellerTextBox.Text;
            }

            // Each %0A is a URL-encoded line feed, so the mail client shows one field per line;
            // the date comes from RegInfo.StartDate rather than the current day.
            string emailBodyHidden = "Name: " + m_nameTextBox.Text + "%0AEmail: " + m_emailTextBox.Text + "%0ATitle: " + m_titleTextBox.Text + "%0ADistrict name: " + m_districtTextBox.Text + "%0ASchool name: " + m_schoolNameTextBox.Text + "%0AAddress: " + address + "%0APhone: " + m_phoneTextBox.Text + "%0ADate registered: " + RegInfo.StartDate.ToShortDateString() + "%0AVersion type: Trial%0AHow did you get Podium: " + how;

            // Starting a mailto URI hands the message to the system's default mail handler;
            // nothing is sent until the user sends it there.
            System.Diagnostics.Process.Start("mailto:" + emailTo + "?subject=" + subject + "&body=" + emailBodyHidden);
        }

        void Continue() {
            // Closing runs OnClosing, where saving and the hand-over to the main window happen.
            this.Close();
        }

        protected override void OnClosing(CancelEventArgs e) {
            // Runs on every close path, so the saved Registered value is whatever RegInfo holds
            // now: true after Register or while the checkbox is ticked, otherwise the loaded or
            // default value.
            SaveToUserSettings();
            Evdador.Podium.Forms.ApplicationForm.ApplicationForm appForm = new Evdador.Podium.Forms.ApplicationForm.ApplicationForm(m_commandLine);
            ShowInTaskbar = false;
            // Hiding before the modal ShowDialog call means this handler blocks until the main
            // window is closed, and only then lets the close continue.
            Hide();
            appForm.ShowDialog();
            base.OnClosing(e);
        }

        private void HowComboBox_SelectedIndexChanged(object sender, EventArgs e) {
            // Shows the reseller name fields only for the "Other reseller" entry, which also
            // switches on ResellerTextBox_Validating.
            if (m_howComboBox.SelectedItem.Equals("Other reseller")) {
                m_resellerLabel.Show();
                m_resellerTextBox.Show();
            } else {
                m_resellerLabel.Hide();
                m_resellerTextBox.Hide();
            }
        }

        private void DontRegCheckBox_CheckedChanged(object sender, EventArgs e) {
            CheckBox checkBox = (CheckBox) sender;  
            // Ticking sets Registered to true, so once saved, ShouldShowForm returns false on the
            // next start; unticking sets it back to false.
            RegInfo.Registered = checkBox.Checked;
        }
    }
}
