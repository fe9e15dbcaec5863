using System;
using System.Drawing;
using System.Windows.Forms;

using Evdador.Forms;

using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms.DemoForm
{
    partial class DemoForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DemoForm));
            System.Drawing.Drawing2D.ColorBlend colorBlend2 = new System.Drawing.Drawing2D.ColorBlend();
            this.remainingLabel = new System.Windows.Forms.Label();
            this.contactLabel = new System.Windows.Forms.Label();
            this.webLinkLabel = new System.Windows.Forms.LinkLabel();
            this.emailLinkLabel = new System.Windows.Forms.LinkLabel();
            this.okButton = new Evdador.Forms.GradientTextButton();
            this.SuspendLayout();
            // 
            // remainingLabel
            // 
            resources.ApplyResources(this.remainingLabel, "remainingLabel");
            this.remainingLabel.BackColor = System.Drawing.Color.Transparent;
            this.remainingLabel.ForeColor = System.Drawing.Color.Red;
            this.remainingLabel.Name = "remainingLabel";
            this.remainingLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.remainingLabel_MouseDown);
            this.remainingLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.remainingLabel_MouseMove);
            // 
            // contactLabel
            // 
            resources.ApplyResources(this.contactLabel, "contactLabel");
            this.contactLabel.Name = "contactLabel";
            this.contactLabel.TabStop = true;
            this.contactLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.contactLabel_MouseDown);
            this.contactLabel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.contactLabel_MouseMove);
            // 
            // webLinkLabel
            // 
            resources.ApplyResources(this.webLinkLabel, "webLinkLabel");
            this.webLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.webLinkLabel.Name = "webLinkLabel";
            this.webLinkLabel.TabStop = true;
            this.webLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.webLinkLabel_LinkClicked);
            // 
            // emailLinkLabel
            // 
            resources.ApplyResources(this.emailLinkLabel, "emailLinkLabel");
            this.emailLinkLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
            this.emailLinkLabel.Name = "emailLinkLabel";
            this.emailLinkLabel.TabStop = true;
            this.emailLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.emailLinkLabel_LinkClicked);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.okButton.DisabledBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(196)))), ((int)(((byte)(49)))));
            this.okButton.GradientInterpolation = null;
            this.okButton.HoverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(196)))), ((int)(((byte)(49)))));
            this.okButton.HoverFont = new System.Drawing.Font("Century Gothic", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.HoverForeColor = System.Drawing.SystemColors.ControlText;
            this.okButton.Name = "okButton";
            this.okButton.PressedBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(171)))), ((int)(((byte)(196)))), ((int)(((byte)(49)))));
            this.okButton.PressedFont = new System.Drawing.Font("Century Gothic", 12F, ((System.Drawing.FontStyle)((System.Drawing.FontStyle.Regular))), System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.okButton.PressedForeColor = System.Drawing.SystemColors.ControlText;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // DemoForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.CanSize = false;
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.emailLinkLabel);
            this.Controls.Add(this.webLinkLabel);
            this.Controls.Add(this.remainingLabel);
            this.Controls.Add(this.contactLabel);
            this.Controls.Add(this.okButton);
            colorBlend2.Colors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(235)))), ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(1)))), ((int)(((byte)(92)))), ((int)(((byte)(152))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(0)))))};
            colorBlend2.Positions = new float[] {
        0F,
        0.1834862F,
        0.9082569F,
        1F};
            this.GradientInterpolation = colorBlend2;
            this.Icon = Evdador.Podium.Properties.Resources.PodiumIcon;
            this.Name = "DemoForm";
            this.Controls.SetChildIndex(this.okButton, 0);
            this.Controls.SetChildIndex(this.contactLabel, 0);
            this.Controls.SetChildIndex(this.remainingLabel, 0);
            this.Controls.SetChildIndex(this.webLinkLabel, 0);
            this.Controls.SetChildIndex(this.emailLinkLabel, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Label remainingLabel;
        private System.Windows.Forms.Label contactLabel;
        private System.Windows.Forms.LinkLabel webLinkLabel;
        private System.Windows.Forms.LinkLabel emailLinkLabel;
        private GradientTextButton okButton;
    }
}
