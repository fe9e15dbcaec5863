/*
 * Internal handler signature for a click on a popup menu item.
 */
namespace Evdador.Podium.Controls
{
    internal delegate void PopupMenuItemClickedEventHandler(object sender, PopupMenuItemClickedEventArgs e);
}
