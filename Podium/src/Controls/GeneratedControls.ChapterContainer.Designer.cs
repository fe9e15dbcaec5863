namespace Evdador.Podium.Controls
{
    internal partial class ChapterContainer
    {
        #region Designer Generated Code

        /// <summary>
        ///   Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.HScrollBar m_scrollBar;

        /// <summary>
        ///   Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"> true if managed resources should be disposed; otherwise, false. </param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///   Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_scrollBar = new System.Windows.Forms.HScrollBar();
            this.SuspendLayout();
            // 
            // m_scrollBar
            // 
            this.m_scrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.m_scrollBar.Location = new System.Drawing.Point(1, 132);
            this.m_scrollBar.Name = "m_scrollBar";
            this.m_scrollBar.Size = new System.Drawing.Size(398, 17);
            this.m_scrollBar.TabIndex = 0;
            this.m_scrollBar.TabStop = true;
            this.m_scrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.ScrollBar_Scroll);
            // 
            // ChapterContainer
            // 
            this.Controls.Add(this.m_scrollBar);
            this.Name = "ChapterContainer";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.Size = new System.Drawing.Size(400, 150);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
