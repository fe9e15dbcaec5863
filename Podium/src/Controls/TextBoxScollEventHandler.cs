using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Represents the method that will handle the Scroll event of the <see cref="Evdador.Podium.Controls.TextBox"/>.
	/// </summary>
	public delegate void TextBoxScrollEventHandler(object sender, ScrollEventArgs e);
}
