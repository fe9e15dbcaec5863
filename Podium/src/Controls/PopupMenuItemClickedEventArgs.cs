/*
 * Internal handler signature for a click on a popup menu item, and the event arguments naming the
 * item that was clicked.
 */
namespace Evdador.Podium.Controls
{
    internal delegate void PopupMenuItemClickedEventHandler(object sender, PopupMenuItemClickedEventArgs e);

    internal class PopupMenuItemClickedEventArgs : System.EventArgs
    {
        private PopupMenuItem m_menuItem;

        public PopupMenuItemClickedEventArgs(PopupMenuItem menuItem)
        {
            m_menuItem = menuItem;
        }

        /// <summary>
        /// The item that was clicked.
        /// </summary>
        public PopupMenuItem MenuItem
        {
            get { return m_menuItem; }
        }
    }
}
