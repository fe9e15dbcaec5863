using System;
using System.Text;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// This popup lists one item per chapter, in controller order.
    /// </summary>
    class ChapterPopupMenu : PopupMenu
    {
        protected override void OnAddItems()
        {
            int index = 0;

            for (int i = 0; i < Podium.Controller.ApplicationController.Instance.ChapterController.Count; i++)
            {
                string name = Podium.Controller.ApplicationController.Instance.ChapterController.GetName(i);

                PopupMenuItem menuItem = new PopupMenuItem();
                menuItem.RefreshColours();

                // Chapters with no name show the localised "untitled" text.
                if (!string.IsNullOrEmpty(name))
                {
                    menuItem.Text = name;
                }
                else
                {
                    menuItem.Text = Sr.GetString(Sr.Name.untitled);
                }

                // The item's Object is the chapter's position in the list; it always equals i.
                menuItem.Object = index;

                // Expand the width of the text box so that if it does scroll
                // the unselected items are not cutoff and unreadable.
                menuItem.Control.Width = 200;

                // Add the new menu item to the collection, preserving the
                // colour settings.
                Items.Add(menuItem);

                index++;
            }
        }
    }
}
