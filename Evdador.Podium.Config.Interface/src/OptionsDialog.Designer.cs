namespace Evdador.Podium.Config.Interface
{
    partial class OptionsDialog
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsDialog));
            this.m_buttonNewOptions = new System.Windows.Forms.Button();
            this.m_buttonCurrentOptions = new System.Windows.Forms.Button();
            this.m_buttonCancel = new System.Windows.Forms.Button();
            this.m_label1 = new System.Windows.Forms.Label();
            this.m_label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_buttonNewOptions
            // 
            resources.ApplyResources(this.m_buttonNewOptions, "m_buttonNewOptions");
            this.m_buttonNewOptions.Name = "m_buttonNewOptions";
            this.m_buttonNewOptions.UseVisualStyleBackColor = true;
            this.m_buttonNewOptions.Click += new System.EventHandler(this.m_buttonNewOptions_Click);
            // 
            // m_buttonCurrentOptions
            // 
            resources.ApplyResources(this.m_buttonCurrentOptions, "m_buttonCurrentOptions");
            this.m_buttonCurrentOptions.Name = "m_buttonCurrentOptions";
            this.m_buttonCurrentOptions.UseVisualStyleBackColor = true;
            this.m_buttonCurrentOptions.Click += new System.EventHandler(this.m_buttonCurrentOptions_Click);
            // 
            // m_buttonCancel
            // 
            resources.ApplyResources(this.m_buttonCancel, "m_buttonCancel");
            this.m_buttonCancel.Name = "m_buttonCancel";
            this.m_buttonCancel.UseVisualStyleBackColor = true;
            this.m_buttonCancel.Click += new System.EventHandler(this.m_buttonCancel_Click);
            // 
            // m_label1
            // 
            resources.ApplyResources(this.m_label1, "m_label1");
            this.m_label1.Name = "m_label1";
            // 
            // m_label2
            // 
            resources.ApplyResources(this.m_label2, "m_label2");
            this.m_label2.Name = "m_label2";
            // 
            // OptionsDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_label2);
            this.Controls.Add(this.m_label1);
            this.Controls.Add(this.m_buttonCancel);
            this.Controls.Add(this.m_buttonCurrentOptions);
            this.Controls.Add(this.m_buttonNewOptions);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "OptionsDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button m_buttonNewOptions;
        private System.Windows.Forms.Button m_buttonCurrentOptions;
        private System.Windows.Forms.Button m_buttonCancel;
        private System.Windows.Forms.Label m_label1;
        private System.Windows.Forms.Label m_label2;
    }
}
