/*
 * Supplies the right button's pictures. SetEnabledImage loads the RightEnabled resource bytes and
 * SetDisabledImage the RightDisabled bytes, each replacing the button's normal image.
 */
using System.Windows.Forms;

using Evdador.Forms;
using Evdador.Forms.Actions;

using Evdador.Podium.Controller;
using Evdador.Podium.Settings;
using Evdador.Podium.Undo;

namespace Evdador.Podium.Controls
{
    class ToolStripRightButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.RightEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.RightDisabled);
        }
    }
}
