/*
 * Marks a control that may sit in a GroupBoxToolStrip row beside the title button; the strip
 * refuses any other child.
 */
namespace Evdador.Podium.Controls
{
    internal interface IGroupBoxToolStripControl
    {
    }
}
