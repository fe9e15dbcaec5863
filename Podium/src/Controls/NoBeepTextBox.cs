/*
 * Marks Enter and Esc key presses as handled so the box stays silent; every other key reaches the
 * base handler.
 */
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
  class NoBeepTextBox : TextBox
  {
    protected override void OnKeyPress(KeyPressEventArgs e)
    {
      if ( ( e.KeyChar == '\r' ) ||
           ( e.KeyChar == 27 ) ) // Esc character
      {
        e.Handled = true;
      }
      else
      {
        base.OnKeyPress(e);
      }
    }
  }
}
