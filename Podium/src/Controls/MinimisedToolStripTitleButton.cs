/*
 * A transparent text button that follows the application theme: the constructor subscribes to the
 * global ApplicationColoursChanged event, and each notification is routed by its flags to
 * overridable application, border and tool strip hooks.
 */
using Evdador.Forms;
using System.Drawing;

namespace Evdador.Podium.Controls
{
	internal class MinimisedToolStripTitleButton : TextButton
	{
		public MinimisedToolStripTitleButton()
		{
			ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);

			// Only the backgrounds are set here; text and shadow colours are first applied when a
			// colour change event fires.
			BorderColor = System.Drawing.Color.Transparent;
			BackColor = System.Drawing.Color.Transparent;
            HoverBackColor = System.Drawing.Color.Transparent;
			PressedBackColor = System.Drawing.Color.Transparent;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
			}

			base.Dispose(disposing);
		}

		private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
			OnApplicationColoursChanged(e);
		}

		protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
		{
			// Each flag is checked independently, so one event may run several hooks, always in
			// application, border, tool strip order.
			if (e.ApplicationChanged) {
				OnUpdateApplicationColours();
			}

			if (e.BorderChanged) {
				OnUpdateBorderColours();
			}

			if (e.ToolStripChanged) {
				OnUpdateToolStripColours();
			}
		}

		protected virtual void OnUpdateApplicationColours() {}

		protected virtual void OnUpdateBorderColours()
		{
		    ForeColor = ApplicationColours.Instance.TextColour;
            HoverForeColor = ApplicationColours.Instance.TextColour;
            PressedForeColor = ApplicationColours.Instance.TextColour;

            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowColour;
		}

        /// <summary>
        /// Only shadow colours follow tool strip changes; the text colour is updated by the border
        /// hook.
        /// </summary>
        protected virtual void OnUpdateToolStripColours() 
		{
            ShadowColor = ApplicationColours.Instance.TextShadowColour;
            HoverShadowColor = ApplicationColours.Instance.TextShadowColour;
            PressedShadowColor = ApplicationColours.Instance.TextShadowColour;
		}
	}
}
