/*
 * A popup menu filled from the list ApplicationController returns for GetMruList(5), with one
 * 300-pixel-wide item per entry. Long paths are shortened with an ellipsis in the middle, and a
 * null list adds nothing.
 */
using Evdador.Podium.Controls;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls
{
    class PodcastPopupMenu:PopupMenu
    {
        protected override void OnAddItems()
        {
            PopupMenuItem item;
            
            string[] mru = 
                ApplicationController.Instance.GetMruList(5);

            if(mru == null)
            {
                return;
            }

            foreach(string menuitem in mru)
            {
                item = new PopupMenuItem();
                item.RefreshColours();
                item.Text = menuitem;
                item.Control.Width = 300;
                ((Evdador.Forms.TextButton)(item.Control)).StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
                Items.Add(item);
            }
        }
    }
}
