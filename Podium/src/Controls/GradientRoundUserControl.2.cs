/*
 * Gives the gradient control colours that follow the application-wide colour settings. The
 * constructor subscribes to the shared colour-change event, and each change is routed to up to
 * three virtual hooks, depending on which flags the event arguments set.
 */
using System.Windows.Forms;
using System.Drawing;

using Evdador.Drawing;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
	internal class GradientRoundUserControl : GradientUserControl
	{
		public GradientRoundUserControl()
		{
			ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler( ApplicationColours_ApplicationColoursChanged );
		}

		private void ApplicationColours_ApplicationColoursChanged( object sender , ApplicationColoursChangedEventArgs e )
		{
			OnApplicationColoursChanged( e );
		}

		protected virtual void OnApplicationColoursChanged( ApplicationColoursChangedEventArgs e )
		{
			if ( e.ApplicationChanged )
			{
				OnUpdateApplicationColours();
			}

			if ( e.BorderChanged )
			{
				OnUpdateBorderColours();
			}

			if ( e.ToolStripChanged )
			{
				OnUpdateToolStripColours();
			}
		}

		protected virtual void OnUpdateApplicationColours()
		{
		}

		protected virtual void OnUpdateBorderColours()
		{
			// Alpha 128 out of 255 draws the border at about half opacity over the normal border
			// colour.
			BorderColor = Color.FromArgb( 128 , ApplicationColours.Instance.BorderNormal );
		}

		protected virtual void OnUpdateToolStripColours()
		{
			BackColor = ApplicationColours.Instance.ToolStripLight;
			BackColor2 = ApplicationColours.Instance.ToolStripNormal;
		}
	}
}
