/*
 * Handler signature passing Windows Forms ScrollEventArgs for text box scrolling.
 */
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
    public delegate void TextBoxScrollEventHandler(object sender, ScrollEventArgs e);
}
