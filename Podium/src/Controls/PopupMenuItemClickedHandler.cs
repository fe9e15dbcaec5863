namespace Evdador.Podium.Controls
{
	/// <summary>
	/// Represents the method that handles the MenuItemClicked event of a popup menu.
	/// </summary>
	internal delegate void PopupMenuItemClickedEventHandler(object sender, PopupMenuItemClickedEventArgs e);
}
