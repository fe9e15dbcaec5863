/*
 * Internal handler signature for entering a popup menu item.
 */
namespace Evdador.Podium.Controls
{
    internal delegate void PopupMenuItemEnterEventHandler(object sender, PopupMenuItemEnterEventArgs e);
}
