using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
	internal class NoBeepTextBox : TextBox
	{
		/// <summary>
		/// Enter ('\r') and Escape ('\x001B') are marked handled so a single-line box does not
		/// beep; every other key goes through the normal handling.
		/// </summary>
		protected override void OnKeyPress( KeyPressEventArgs e )
		{
			// This is to overcome an annoying beep when the user pressed the Enter key.
			if ( e.KeyChar == '\r' || e.KeyChar == '\x001B' )
			{
				e.Handled = true;
			}
			else
			{
				base.OnKeyPress( e );
			}
		}
	}
}
