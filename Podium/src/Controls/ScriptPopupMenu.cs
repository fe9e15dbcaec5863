/*
 * Fills a popup menu with one item per line of the script box, each showing the speaker's name and
 * the start of the line. Each item's Object holds the line's position in ScriptBox.Lines, which
 * the script group box uses to move the caret to that line.
 */
namespace Evdador.Podium.Controls
{
    using System.Drawing;

    internal class ScriptPopupMenu : PopupMenu
    {
        private ScriptBox m_scriptBox;

        /// <summary>
        /// The script box whose lines are listed; set before the menu is shown.
        /// </summary>
        public ScriptBox ScriptBox
        {
            get { return m_scriptBox; }
            set { m_scriptBox = value; }
        }

        protected override void OnAddItems()
        {
            if (m_scriptBox == null)
            {
                return;
            }

            for (int i = 0; i < m_scriptBox.Lines.Count; i++)
            {
                ScriptLine line = m_scriptBox.Lines[i];
                string text = line.TextBox.Text.Replace("\r\n", " ");

                PopupMenuItem item = new PopupMenuItem();
                item.RefreshColours();
                item.Text = (line.Actor == null) ? text : line.Actor.Name + ": " + text;
                item.Object = i;
                item.Control.Width = 300;
                ((Evdador.Forms.TextButton)(item.Control)).StringTrimming = StringTrimming.EllipsisCharacter;

                Items.Add(item);
            }
        }
    }
}
