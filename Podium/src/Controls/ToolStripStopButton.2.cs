/*
 * Supplies the stop button's pictures by loading the StopEnabled or StopDisabled resource bytes as
 * its normal image.
 */
using System.Windows.Forms;

using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls
{
    class ToolStripStopButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.StopEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.StopDisabled);
        }
    }
}
