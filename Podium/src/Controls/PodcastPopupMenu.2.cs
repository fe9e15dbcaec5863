/*
 * Fills the podcast popup menu with one item per recently used entry from ApplicationController.
 */
namespace Evdador.Podium.Controls
{
  using System.Windows.Forms;

  using Evdador.Design;
  using Evdador.Exceptions.Controls;
  using Evdador.Exceptions.Configuration;
  using Evdador.Podium.Controller;
  using Evdador.Podium.Resources;

  /// <summary>
  /// Summary description for PodcastPopupMenu.
  /// </summary>
  internal class PodcastPopupMenu : PopupMenu
  {
    protected override void OnAddItems()
    {
      // The list is requested with 5. A null result leaves the menu with no items.
      string[] mruItems = ApplicationController.Instance.GetMruList(5);

      if (mruItems == null)
      {
        return;
      }

      foreach(string item in mruItems)
      {
				PopupMenuItem menuItem = new PopupMenuItem();
        menuItem.RefreshColours();
        menuItem.Text = item;
        // Each item is 300 pixels wide. Path ellipsis trimming shortens long paths in the middle,
        // so the file name stays visible.
        menuItem.Control.Width = 300;
        ((Evdador.Forms.TextButton)menuItem.Control).StringTrimming = System.Drawing.StringTrimming.EllipsisPath;
        this.Items.Add(menuItem);
      }
      
    }

  }
}
