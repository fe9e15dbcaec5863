/*
 * Gives the toolbar crop button its images, decoding the enabled or disabled picture from resource
 * bytes when asked.
 */
namespace Evdador.Podium.Controls
{
    using System.Windows.Forms;
    using Evdador.Podium.Properties;

    internal class ToolStripCropButton : ToolStripImageButton 
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.CropEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.CropDisabled);
        }
    }
}
