/*
 * Fills a popup menu with every chapter name and then, if the episode has a backing chapter, one
 * more item for it. Each item's Object holds its chapter position, and -1 marks the backing
 * chapter, so a handler can tell the two apart.
 */
namespace Evdador.Podium.Controls
{
    using System;
    using System.Text;
    using System.Windows.Forms;
    using Evdador.Podium.Controller;

    internal class ChapterPopupMenu : PopupMenu 
    {
        protected override void OnAddItems()
        {
            // index always equals i, so item n refers to chapter n in the controller.
            int index = 0;

            for (int i = 0; i < ApplicationController.Instance.ChapterController.Count; i++)
            {
                string text = ApplicationController.Instance.ChapterController.GetName(i);

                AddItem(text, index);
                index++;
            }

            if (ApplicationController.Instance.EpisodeController.BackingChapter != null)
            {
                string text = ApplicationController.Instance.EpisodeController.BackingChapter.Name;

                AddItem(text, -1);
            }
        }

        /// <summary>
        /// A null or empty name shows the localised "untitled" text. Colours are refreshed before
        /// the item is added, and every item is 200 pixels wide.
        /// </summary>
        private void AddItem(string text, int index)
        {
            PopupMenuItem item = new PopupMenuItem();
            item.RefreshColours();

            if (!String.IsNullOrEmpty(text))
            {
                item.Text = text;
            }
            else
            {
                item.Text = Sr.GetString("untitled");
            }

            item.Object = index;
            item.Control.Width = 200;

            Items.Add(item);
        }
    }
}
