/*
 * Internal handler signature for entering a popup menu item, and the event arguments naming the
 * item that was entered.
 */
namespace Evdador.Podium.Controls
{
    internal delegate void PopupMenuItemEnterEventHandler(object sender, PopupMenuItemEnterEventArgs e);

    internal class PopupMenuItemEnterEventArgs : System.EventArgs
    {
        private PopupMenuItem m_menuItem;

        public PopupMenuItemEnterEventArgs(PopupMenuItem menuItem)
        {
            m_menuItem = menuItem;
        }

        /// <summary>
        /// The item that was entered.
        /// </summary>
        public PopupMenuItem MenuItem
        {
            get { return m_menuItem; }
        }
    }
}
