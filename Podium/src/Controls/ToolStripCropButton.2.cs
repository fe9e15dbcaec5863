/*
 * Supplies the crop button's enabled and disabled pictures by loading the CropEnabled or
 * CropDisabled resource bytes into the button's normal image.
 */
using System.Windows.Forms;

using Evdador.Xml.Serialisation;

using Evdador.Podium.Controller;
using Evdador.Podium.Settings;

namespace Evdador.Podium.Controls
{
    class ToolStripCropButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.CropEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.CropDisabled);
        }
    }
}
