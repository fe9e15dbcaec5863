/*
 * Image button whose enabled and disabled states load the smaller-text images from embedded
 * resource bytes.
 */
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
    internal class ToolStripTextSmallerButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.TextSmallerEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.TextSmallerDisabled);
        }
    }
}
