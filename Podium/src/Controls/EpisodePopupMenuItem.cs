/*
 * A popup menu item for an episode: a tick box named "checkBox" on the left, showing whether the
 * episode is set to publish, and the episode's title button filling the rest of the row. The menu
 * lays out and hosts the row as one control.
 */
namespace Evdador.Podium.Controls
{
    using System.Drawing;
    using System.Windows.Forms;

    internal class EpisodePopupMenuItem : PopupMenuItem
    {
        private Panel m_panel = new Panel();
        private ImageCheckBox m_checkBox = new ImageCheckBox();

        public EpisodePopupMenuItem()
        {
            m_checkBox.Name = "checkBox";
            m_checkBox.Dock = DockStyle.Left;
            m_textButton.Dock = DockStyle.Fill;

            m_panel.Margin = new Padding(0);
            m_panel.Size = new Size(m_checkBox.Width + m_textButton.Width, m_textButton.Height);
            // Docking runs from the last added control, so the tick box takes its place on the
            // left before the title button fills what remains.
            m_panel.Controls.Add(m_textButton);
            m_panel.Controls.Add(m_checkBox);
        }

        /// <summary>
        /// The row holding the tick box and the title button.
        /// </summary>
        public override Control Control
        {
            get { return m_panel; }
        }
    }
}
