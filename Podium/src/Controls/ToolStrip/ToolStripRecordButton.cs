/*
 * Image button whose enabled and disabled states load the record images from embedded resource
 * bytes.
 */
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
    internal class ToolStripRecordButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.RecordEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.RecordDisabled);
        }
    }
}
