/*
 * Shows the podcast address and turns it into a mail draft or a clipboard entry. The constructor
 * runs the designer setup, then replaces the email button's colours and every control's font with
 * application-wide values. The BaseForm colour hooks recolour the panels, labels and address box.
 * PromoteData must be assigned before the form loads, since OnLoad copies its address into the box
 * and both click handlers read it again. The email handler also takes the title and description
 * from the podcast controller, caps and percent-encodes them, and passes a mailto address to
 * Program.OpenAddress.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms.PromoteForm
{
	/// <summary>
	/// Window with two ways to promote the podcast: open an e-mail draft, or copy the podcast
	/// address.
	/// </summary>
	internal class PromoteForm : BaseForm
	{
		#region Constructors
		public PromoteForm() 
		{
			// Runs first because the lines below overwrite designer values, such as the email
			// button's back colour.
			InitializeComponent();

            // The hover colour is derived from BackColor, so BackColor must be set first.
            emailButton.BackColor = Color.FromArgb(229, 204, 125);
            emailButton.HoverBackColor = ApplicationColours.Instance.GetLightColor(emailButton.BackColor);


            // The form font comes from the application settings. The address box takes only its
            // family and keeps its own designer size.
            Font = ApplicationFonts.Instance.Font;

            // These four controls take the form font object whole, size included, unlike the
            // address box below.
            emailButton.Font = Font;
            emailLabel.Font = Font;
            copyButton.Font = Font;
            copyLabel.Font = Font;
            // Hover and pressed fonts share this instance, so the address text does not change
            // size or face on hover or press.
            urlTextBox.Font = new Font(Font.FontFamily, urlTextBox.Font.Size);
            urlTextBox.HoverFont = urlTextBox.Font;
            urlTextBox.PressedFont = urlTextBox.Font;
		}

		/// <summary>
		/// PromoteData must be set before the form loads, because OnLoad reads PodcastUrl from it.
		/// </summary>
		public PromoteForm(PromoteData promoteData)
			:this()
		{
			PromoteData = promoteData;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The setter only stores the reference. The address box is filled once in OnLoad, so a
		/// later assignment changes what the buttons use but not the text shown.
		/// </summary>
		public PromoteData PromoteData
		{
			get
			{
				return m_promoteData;
			}
			set
			{
				m_promoteData = value;
			}
		}
		#endregion


		protected override void OnUpdateApplicationColours()
		{
			base.OnUpdateApplicationColours();
			// The form background follows the application's normal colour.
			this.BackColor = ApplicationColours.Instance.ApplicationNormal;
		}

		protected override void OnUpdateToolStripColours()
		{
			base.OnUpdateToolStripColours();
		}

		protected override void OnUpdateBorderColours()
		{
			base.OnUpdateBorderColours();
            // Every border, label text and address text here takes BorderNormal, replacing the
            // designer's blues. The copy button also fills with that colour on hover.
            emailPanel.BorderColor = ApplicationColours.Instance.BorderNormal;
			emailLabel.ForeColor = ApplicationColours.Instance.BorderNormal;
			emailButton.BorderColor = ApplicationColours.Instance.BorderNormal;
            emailButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;

			copyPanel.BorderColor = ApplicationColours.Instance.BorderNormal;
			copyLabel.ForeColor = ApplicationColours.Instance.BorderNormal;
			copyButton.BorderColor = ApplicationColours.Instance.BorderNormal;
            copyButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
            copyButton.HoverBackColor = ApplicationColours.Instance.BorderNormal;

			urlTextBox.ForeColor = ApplicationColours.Instance.BorderNormal;
			urlTextBox.BorderColor = ApplicationColours.Instance.BorderNormal;
			urlTextBox.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
			urlTextBox.HoverForeColor = ApplicationColours.Instance.BorderNormal;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
            // Throws if PromoteData was never set, as with the parameterless constructor.
            urlTextBox.Text = PromoteData.PodcastUrl;
		}

        private void copyButton_Click(object sender, EventArgs e)
        {
            // Copies the address from PromoteData rather than from the text box, so edits typed in
            // the box are not copied.
            Evdador.Podium.Controller.ClipboardManager.AddObject(PromoteData.PodcastUrl, DataFormats.Text);
        }

        private void emailButton_Click(object sender, EventArgs e)
        {
            //Email Description (assume 100 character title, 800 character description)
            string description = ApplicationController.Instance.PodcastController.Description;
            string title = ApplicationController.Instance.PodcastController.Title;
            string url = this.PromoteData.PodcastUrl;

            // A title over 100 characters is cut to 97 and given "...", which makes it exactly
            // 100. A 150-character title becomes 100.
            if (title.Length > 100)
            {
                // Keeps a surrogate pair whole: half a pair makes Uri.EscapeDataString throw.
                title = title.Remove(char.IsHighSurrogate(title[96]) ? 96 : 97);
                title = title + "...";
            }
            
            // The description gets the same treatment with an 800 cap: 797 characters plus "...".
            if (description.Length > 800)
            {
                description = description.Remove(char.IsHighSurrogate(description[796]) ? 796 : 797);
                description = description + "...";
            }

            //Email urls are greedy'd so we have to percent-encode the values
            title = Uri.EscapeDataString(title);
            // Escaping happens after the caps, so the limits count raw characters. The escaped
            // text can be longer: each space becomes %20, and a non-ASCII character becomes
            // several escapes.
            description = Uri.EscapeDataString(description);
            url = Uri.EscapeDataString(url);

            // This is a resource key. The format places the description at {0} and the address at
            // {1}.
            string emailBody = "ToolFactory_PromoteEmailBody";

            // Only the inserted values are escaped; the resource text itself enters the address
            // unchanged.
            string body = string.Format(Sr.GetString(emailBody), description, url);

            // The desktop opens the default mail handler with a draft that has no recipient.
            Program.OpenAddress("mailto:?subject=" + title + "&IsBodyHtml=true&body=" + body);

        }

		#region Windows Form Designer generated code
		private System.ComponentModel.IContainer components = null;
		private EmailButton emailButton;
		private CopyButton copyButton;
		private System.Windows.Forms.Label emailLabel;
		private System.Windows.Forms.Label copyLabel;
		private System.Windows.Forms.Label rssLabel;
		private Evdador.Forms.GradientUserControl emailPanel;
		private Evdador.Forms.GradientUserControl copyPanel;
		private Evdador.Forms.TextButton urlTextBox;
		/// <summary>
		/// Stays null until the property or the second constructor sets it.
		/// </summary>
		private PromoteData m_promoteData;

		/// <summary>
		/// InitializeComponent never assigns components, so only the base disposal runs here.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds both panels with layout suspended, so adding children triggers no layout until
		/// the ResumeLayout calls at the end. The final SetChildIndex calls leave copyPanel first
		/// in the form's control order.
		/// </summary>
		private void InitializeComponent()
		{
			System.Drawing.Drawing2D.ColorBlend colorBlend1 = new System.Drawing.Drawing2D.ColorBlend();
			this.emailLabel = new System.Windows.Forms.Label();
			this.copyLabel = new System.Windows.Forms.Label();
			this.emailButton = new EmailButton();
			this.copyButton = new CopyButton();
			this.emailPanel = new Evdador.Forms.GradientUserControl();
			this.copyPanel = new Evdador.Forms.GradientUserControl();
			this.urlTextBox = new Evdador.Forms.TextButton();
			this.emailPanel.SuspendLayout();
			this.copyPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// emailLabel
			// 
			this.emailLabel.AutoSize = true;
			this.emailLabel.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.emailLabel.ForeColor = System.Drawing.Color.Blue;
			this.emailLabel.Location = new System.Drawing.Point(143, 33);
			this.emailLabel.Name = "emailLabel";
			this.emailLabel.Size = new System.Drawing.Size(52, 21);
			this.emailLabel.TabIndex = 1;
			this.emailLabel.Text = "email";
			// 
			// copyLabel
			// 
			this.copyLabel.AutoSize = true;
			this.copyLabel.Font = new System.Drawing.Font("Century Gothic", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.copyLabel.ForeColor = System.Drawing.Color.Blue;
			this.copyLabel.Location = new System.Drawing.Point(143, 31);
			this.copyLabel.Name = "copyLabel";
			this.copyLabel.Size = new System.Drawing.Size(49, 21);
			this.copyLabel.TabIndex = 2;
			this.copyLabel.Text = "copy";
			// 
			// emailButton
			// 
			this.emailButton.BackColor = System.Drawing.Color.FromArgb(255, 224, 192);
			this.emailButton.BorderColor = System.Drawing.Color.Blue;
			this.emailButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.emailButton.DisabledBackColor = System.Drawing.Color.FromArgb(255, 224, 192);
			this.emailButton.DisabledBorderColor = System.Drawing.Color.Blue;
			this.emailButton.DisabledImage = null;
			this.emailButton.HoverBackColor = System.Drawing.Color.Linen;
			this.emailButton.HoverBorderColor = System.Drawing.Color.Blue;
			this.emailButton.HoverImage = null;
			this.emailButton.Location = new System.Drawing.Point(33, 19);
			this.emailButton.Mnemonic = '\0';
			this.emailButton.Name = "emailButton";
			this.emailButton.NormalImage = null;
			this.emailButton.PressedBackColor = System.Drawing.Color.FromArgb(255, 224, 192);
			this.emailButton.PressedBorderColor = System.Drawing.Color.Blue;
			this.emailButton.PressedImage = null;
			this.emailButton.Size = new System.Drawing.Size(82, 47);
			this.emailButton.TabIndex = 0;
			this.emailButton.Click += new System.EventHandler(this.emailButton_Click);
			// 
			// copyButton
			// 
			this.copyButton.BackColor = System.Drawing.Color.White;
			this.copyButton.BorderColor = System.Drawing.Color.Blue;
			this.copyButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.copyButton.DisabledBackColor = System.Drawing.Color.White;
			this.copyButton.DisabledBorderColor = System.Drawing.Color.Blue;
			this.copyButton.DisabledImage = null;
			this.copyButton.ForeColor = System.Drawing.Color.White;
			this.copyButton.HoverBackColor = System.Drawing.Color.White;
			this.copyButton.HoverBorderColor = System.Drawing.Color.Blue;
			this.copyButton.HoverImage = null;
			this.copyButton.Location = new System.Drawing.Point(33, 10);
			this.copyButton.Mnemonic = '\0';
			this.copyButton.Name = "copyButton";
			this.copyButton.NormalImage = null;
			this.copyButton.PressedBackColor = System.Drawing.Color.White;
			this.copyButton.PressedBorderColor = System.Drawing.Color.Blue;
			this.copyButton.PressedImage = null;
			this.copyButton.Size = new System.Drawing.Size(82, 52);
			this.copyButton.TabIndex = 0;
			this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
			// 
			// emailPanel
			// 
			this.emailPanel.AllowDrop = true;
			this.emailPanel.BackColor = System.Drawing.Color.White;
			this.emailPanel.BackColor2 = System.Drawing.Color.White;
			this.emailPanel.BorderColor = System.Drawing.Color.FromArgb(0, 0, 192);
			this.emailPanel.Controls.Add(this.emailLabel);
			this.emailPanel.Controls.Add(this.emailButton);
			this.emailPanel.GradientInterpolation = null;
			this.emailPanel.Location = new System.Drawing.Point(12, 66);
			this.emailPanel.Name = "emailPanel";
			this.emailPanel.Size = new System.Drawing.Size(251, 90);
			this.emailPanel.TabIndex = 22;
			// 
			// copyPanel
			// 
			this.copyPanel.AllowDrop = true;
			this.copyPanel.BackColor = System.Drawing.Color.White;
			this.copyPanel.BackColor2 = System.Drawing.Color.White;
			this.copyPanel.BorderColor = System.Drawing.Color.Blue;
			this.copyPanel.Controls.Add(this.urlTextBox);
			this.copyPanel.Controls.Add(this.copyLabel);
			this.copyPanel.Controls.Add(this.copyButton);
			this.copyPanel.GradientInterpolation = null;
			this.copyPanel.Location = new System.Drawing.Point(12, 162);
			this.copyPanel.Name = "copyPanel";
			this.copyPanel.Size = new System.Drawing.Size(251, 133);
			this.copyPanel.TabIndex = 23;
			// 
			// urlTextBox
			// 
			this.urlTextBox.AutoSize = false;
			this.urlTextBox.BorderColor = System.Drawing.Color.Blue;
			this.urlTextBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.urlTextBox.DisabledBackColor = System.Drawing.Color.White;
			this.urlTextBox.DisabledBorderColor = System.Drawing.Color.Blue;
			this.urlTextBox.Font = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.urlTextBox.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.urlTextBox.HoverBackColor = System.Drawing.Color.White;
			this.urlTextBox.HoverBorderColor = System.Drawing.Color.Blue;
			this.urlTextBox.HoverFont = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.urlTextBox.HoverForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.urlTextBox.Location = new System.Drawing.Point(16, 84);
			this.urlTextBox.Name = "urlTextBox";
			this.urlTextBox.PressedBackColor = System.Drawing.Color.White;
			this.urlTextBox.PressedBorderColor = System.Drawing.Color.Blue;
			this.urlTextBox.PressedFont = new System.Drawing.Font("Century Gothic", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.urlTextBox.PressedForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.urlTextBox.Size = new System.Drawing.Size(218, 35);
			this.urlTextBox.TabIndex = 3;
			this.urlTextBox.Text = "http://";
			this.urlTextBox.TextAlign = System.Drawing.ContentAlignment.TopLeft;
			// 
			// PromoteForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.CanSize = false;
			this.ClientSize = new System.Drawing.Size(275, 320);
			this.Controls.Add(this.copyPanel);
			this.Controls.Add(this.emailPanel);
			colorBlend1.Colors = new System.Drawing.Color[] {
				System.Drawing.Color.FromArgb(226, 226, 226),
				System.Drawing.Color.FromArgb(73, 73, 73),
				System.Drawing.Color.FromArgb(73, 73, 73),
				System.Drawing.Color.FromArgb(0, 0, 0)};
			colorBlend1.Positions = new float[] {
				0F,
				0.125F,
				0.9375F,
				1F};
			this.GradientInterpolation = colorBlend1;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PromoteForm";
			this.ShowInTaskbar = false;
			this.Text = "Promote";
			this.Controls.SetChildIndex(this.emailPanel, 0);
			this.Controls.SetChildIndex(this.copyPanel, 0);
			this.emailPanel.ResumeLayout(false);
			this.emailPanel.PerformLayout();
			this.copyPanel.ResumeLayout(false);
			this.copyPanel.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
