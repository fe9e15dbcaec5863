/*
 * Gives the toolbar right button its images, decoding the enabled or disabled picture from
 * resource bytes on request.
 */
namespace Evdador.Podium.Controls
{
    using System.Windows.Forms;
    using Evdador.Forms;
    using Evdador.Podium.Properties;

    internal class ToolStripRightButton : ToolStripImageButton 
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.RightEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.RightDisabled);
        }
    }
}
