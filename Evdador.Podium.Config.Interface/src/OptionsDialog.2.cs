/*
 * Shows a fixed-size dialog with two caller-set lines of text and three buttons, and returns the
 * choice as the DialogResult: Yes for new options, No for current options, Cancel otherwise.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Podium.Config.Interface
{
    public class OptionsDialog : Form
    {
        private IContainer components;
        private Button m_buttonNewOptions;
        private Button m_buttonCurrentOptions;
        private Button m_buttonCancel;
        private Label m_label1;
        private Label m_label2;

        public string Label1Text
        {
            set { m_label1.Text = value; }
        }

        public string Label2Text
        {
            set { m_label2.Text = value; }
        }

        /// <summary>
        /// InitializeComponent must run first, because the label setters write to controls it
        /// creates.
        /// </summary>
        public OptionsDialog(string label1Text, string label2Text)
        {
            InitializeComponent();
            Label1Text = label1Text;
            Label2Text = label2Text;
        }

        public OptionsDialog()
        {
            InitializeComponent();
        }

        private void OnClose(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Each button handler sets DialogResult before closing, so ShowDialog returns that value.
        /// </summary>
        private void m_buttonNewOptions_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Yes;
            Close();
        }

        private void m_buttonCurrentOptions_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.No;
            Close();
        }

        private void m_buttonCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places both labels above a row of three 120x30 buttons at y=76; the two-argument
        /// constructor replaces the placeholder label text.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_buttonNewOptions = new Button();
            this.m_buttonCurrentOptions = new Button();
            this.m_buttonCancel = new Button();
            this.m_label1 = new Label();
            this.m_label2 = new Label();
            this.SuspendLayout();
            // 
            // m_buttonNewOptions
            // 
            this.m_buttonNewOptions.Location = new Point(21, 76);
            this.m_buttonNewOptions.Name = "m_buttonNewOptions";
            this.m_buttonNewOptions.Size = new Size(120, 30);
            this.m_buttonNewOptions.TabIndex = 0;
            this.m_buttonNewOptions.Text = "Use new options";
            this.m_buttonNewOptions.UseVisualStyleBackColor = true;
            this.m_buttonNewOptions.Click += new EventHandler(this.m_buttonNewOptions_Click);
            // 
            // m_buttonCurrentOptions
            // 
            this.m_buttonCurrentOptions.Location = new Point(184, 76);
            this.m_buttonCurrentOptions.Name = "m_buttonCurrentOptions";
            this.m_buttonCurrentOptions.Size = new Size(120, 30);
            this.m_buttonCurrentOptions.TabIndex = 0;
            this.m_buttonCurrentOptions.Text = "Use current options\r\n";
            this.m_buttonCurrentOptions.UseVisualStyleBackColor = true;
            this.m_buttonCurrentOptions.Click += new EventHandler(this.m_buttonCurrentOptions_Click);
            // 
            // m_buttonCancel
            // 
            this.m_buttonCancel.Location = new Point(341, 76);
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.Size = new Size(120, 30);
            this.m_buttonCancel.TabIndex = 1;
            this.m_buttonCancel.Text = "Cancel";
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            this.m_buttonCancel.Click += new EventHandler(this.m_buttonCancel_Click);
            // 
            // m_label1
            // 
            this.m_label1.AutoSize = true;
            this.m_label1.Location = new Point(18, 19);
            this.m_label1.Name = "m_label1";
            this.m_label1.Size = new Size(35, 13);
            this.m_label1.TabIndex = 2;
            this.m_label1.Text = "label1";
            // 
            // m_label2
            // 
            this.m_label2.AutoSize = true;
            this.m_label2.Location = new Point(18, 46);
            this.m_label2.Name = "m_label2";
            this.m_label2.Size = new Size(35, 13);
            this.m_label2.TabIndex = 3;
            this.m_label2.Text = "label2";
            // 
            // OptionsDialog
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(507, 129);
            this.Controls.Add(this.m_label2);
            this.Controls.Add(this.m_label1);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonCurrentOptions);
            this.Controls.Add(this.m_buttonNewOptions);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Name = "OptionsDialog";
            this.Text = "Options File";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
