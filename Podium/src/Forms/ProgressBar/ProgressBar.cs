/*
 * One shared modal progress dialog with a message label and a 0-100 bar. The ShowProgress methods
 * reset the bar, apply the application font and block in ShowDialog until the dialog is closed.
 * Other code can update the dialog while it is open by calling UpdateProgress on the shared
 * instance. It can also send custom window messages: one sets the bar value from WParam, and
 * another fills the bar and closes the dialog. Close on a dialog shown with ShowDialog hides it
 * without disposing it, so the same instance can be shown again.
 */
using System;
using System.Windows.Forms;
using Evdador.Diagnostics;
using Evdador.Forms;

namespace Evdador.Podium.Forms.ProgressBar
{
	internal class ProgressBar : BaseForm
	{
		#region Windows Form Designer generated code
		
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ProgressBar m_progressBar;
		private System.Windows.Forms.Label labelProgressMessage;
		
		/// <summary>
		/// The single shared instance, created on first use by GetInstance.
		/// </summary>
		private static ProgressBar m_instance = null;
		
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
		
		#endregion
		
		private ProgressBar() : base()
		{
			InitializeComponent();
			
			// Tells accessibility tools that the whole form acts as a progress bar.
			AccessibleRole = AccessibleRole.ProgressBar;
			
			//*** set progress bar values
			m_progressBar.Minimum = 0;
			m_progressBar.Maximum = 100;
			m_progressBar.Value = 0;
			
			//*** initialise progress bar message text
			labelProgressMessage.Text = "";
		}
		
		private ProgressBar(string message) : this()
		{
			labelProgressMessage.Text = message;
		}
		
		#region Business logic
		
		/// <summary>
		/// Updates the progress message in the form.
		/// </summary>
		/// <param name="message">The message string to display.</param>
		public void UpdateProgress(string message)
		{
			// Null or empty messages are ignored, so the previous text stays.
			if(message != null && message.Length > 0)
			{
				labelProgressMessage.Text = message;
				labelProgressMessage.Update();
			}
		}
		
		/// <summary>
		/// Updates the progress message and progress bar value in the form.
		/// </summary>
		/// <param name="progressPercentage">The value between 0 and 100 for the progress bar value.</param>
		/// <param name="message">The message string to display.</param>
		public void UpdateProgress(int progressPercentage, string message)
		{
			UpdateProgress(progressPercentage);
			UpdateProgress(message);
		}
		
		/// <summary>
		/// Updates the progress bar value in the form.
		/// </summary>
		/// <param name="progressPercentage">The value between 0 and 100 for the progress bar value.</param>
		public void UpdateProgress(int progressPercentage)
		{
			// Values outside 0 to 100 are ignored rather than clamped.
			if(progressPercentage < 0 || progressPercentage > 100)
			{
				return;
			}
			
			// In Marquee style the bar shows only its animation, so the value is not changed.
			if(m_progressBar.Style != ProgressBarStyle.Marquee)
			{
				m_progressBar.Value = progressPercentage;
			}
		}
		
		public static void ShowProgress()
		{
			ProgressBar progressBar = ProgressBar.GetInstance();
			// The message is null, so the label keeps whatever text it already had.
			progressBar.UpdateProgress(0, null);
			progressBar.labelProgressMessage.Font = ApplicationFonts.Instance.Font;
			progressBar.ShowDialog();
		}
		
		public static void ShowProgress(string message)
		{
			ProgressBar progressBar = ProgressBar.GetInstance();
			progressBar.UpdateProgress(0, message);
			progressBar.labelProgressMessage.Font = ApplicationFonts.Instance.Font;
			progressBar.ShowDialog();
		}
		
		public static void ShowProgress(string message, bool startUnknownProgress)
		{
			ProgressBar progressBar = ProgressBar.GetInstance();
			// The message also becomes the accessible name, so screen readers can announce it.
			progressBar.AccessibleName = message;
			
			// Marquee shows activity of unknown length; Blocks shows the percentage values given
			// to UpdateProgress.
			if (startUnknownProgress == true)
			{
				progressBar.m_progressBar.Style	= ProgressBarStyle.Marquee;
			}
			else
			{
				progressBar.m_progressBar.Style	= ProgressBarStyle.Blocks;
			}
			
			
			progressBar.UpdateProgress(0, message);
			progressBar.labelProgressMessage.Font = ApplicationFonts.Instance.Font;
			progressBar.ShowDialog();
		}
		
		public void HideProgress()
		{
			Close();
		}
		
		#endregion
		
		#region Singleton
		
		/// <summary>
		/// Created lazily and never released, so all callers share the same form and its last
		/// message and style.
		/// </summary>
		public static ProgressBar GetInstance()
		{
			if (m_instance == null)
			{
				m_instance = new ProgressBar();
			}
			
			return m_instance;
		}
		
		/// <summary>
		/// If the instance exists, its message is updated. A null or empty message leaves the
		/// current text unchanged.
		/// </summary>
		public static ProgressBar GetInstance(string message)
		{
			if (m_instance == null)
			{
				m_instance = new ProgressBar(message);
			}
			else
			{
				m_instance.UpdateProgress(message);
			}
			
			return m_instance;
		}
		
		public enum ProgressBarMessages
		{
			UpdateProgress	= 32769,
			UpdateMessage	= 32770,
			Finish			= 32771
		}
		
		protected override void WndProc (ref Message message)
		{
			switch((ProgressBarMessages)message.Msg)
			{
				case ProgressBarMessages.UpdateProgress:
	            	// WParam carries the percentage; it goes through the same range and style
	            	// checks as a direct call.
	            	UpdateProgress((Int32)message.WParam);
					break;
				case ProgressBarMessages.Finish:
					// Fills the bar before closing, so the dialog shows as complete.
					m_progressBar.Value = m_progressBar.Maximum;
					HideProgress();
					break;
				default:
					break;
			}

			// Every message, the custom ones included, is passed on to the base form.
			base.WndProc (ref message);
		}
		#endregion
	}
}
