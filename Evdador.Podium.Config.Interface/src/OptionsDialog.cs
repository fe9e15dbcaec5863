/*
 * A three-way Windows Forms prompt: the new-options button returns Yes, the current-options button
 * returns No, and cancel or OnClose returns Cancel. Each handler closes the form, so ShowDialog
 * hands that result to the caller. The two label texts come from the constructor or from the
 * write-only properties.
 */
using System;
using System.Windows.Forms;

namespace Evdador.Podium.Config.Interface
{
    public partial class OptionsDialog : Form
    {
        public string Label1Text
        {
            set { m_label1.Text = value; }
        }

        public string Label2Text
        {
            set { m_label2.Text = value; }
        }

        public OptionsDialog(string label1Text, string label2Text)
        {
            InitializeComponent();
            Label1Text = label1Text;
            Label2Text = label2Text;
        }

        /// <summary>
        /// Keeps the label text loaded from the form's resources.
        /// </summary>
        public OptionsDialog()
        {
            InitializeComponent();
        }

        private void OnClose(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void m_buttonNewOptions_Click(object sender, EventArgs e)
        {
            DialogResult =  DialogResult.Yes;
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
    }
}
