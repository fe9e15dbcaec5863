/*
 * Stops a publish in progress and closes the owning application form once publishing has finished,
 * showing a progress indicator in the meantime.
 */
using System.Text;
using System.Windows.Forms;
using System.Threading;
using Evdador.Podium.Controller;
using Evdador.Podium.Forms.ApplicationForm;
using Evdador.Podium.Forms.ProgressBar;

namespace Evdador.Podium.Forms
{
	public class StoppingPublish
	{
		private IWin32Window m_OwnerForm;

		public StoppingPublish(IWin32Window OwnerForm)
		{
			ApplicationController.Instance.StopPublish();
			m_OwnerForm = OwnerForm;
			// A background thread polls the owner's PublishInProgress every 200 ms; being a
			// background thread, it does not keep the process alive.
			Thread monitorThread = new Thread(new ThreadStart(this.MonitorThread));
			monitorThread.Name = "StopPublishing";
			monitorThread.IsBackground = true;
			monitorThread.Start();
			ProgressBar.ProgressBar.ShowProgress(Sr.GetString("StopPublish"), true);
		}

		private void MonitorThread()
		{
			// The owner must be an ApplicationForm, or this cast throws on the monitor thread.
			Forms.ApplicationForm.ApplicationForm applicationForm = (Forms.ApplicationForm.ApplicationForm)this.m_OwnerForm;
			while(applicationForm.PublishInProgress)
			{
				Thread.Sleep(200);
			}

			Forms.ProgressBar.ProgressBar localProgressBar = ProgressBar.ProgressBar.GetInstance();
			HideProgressBarDelegate hideProgressBarDelegate = new HideProgressBarDelegate(localProgressBar.HideProgress);
			// Invoke runs the hiding and then the closing on the controls' own UI threads, in that
			// order.
			localProgressBar.Invoke(hideProgressBarDelegate);

			CloseDelegate closeDelegate = new CloseDelegate(applicationForm.Close);
			applicationForm.Invoke(closeDelegate);
		} 
	}
}
