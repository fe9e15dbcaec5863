/*
 * Clear-selection toolbar button that loads its enabled or disabled image from resource bytes when
 * the base class asks for it.
 */
using Evdador.Podium.Properties;

namespace Evdador.Podium.Controls
{
    internal class ToolStripClearSelectionButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.ClearSelectionEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.ClearSelectionDisabled);
        }
    }
}
