/*
 * Gives the toolbar stop button its images, decoding the enabled or disabled picture from resource
 * bytes when asked.
 */
namespace Evdador.Podium.Controls
{
    using System.Windows.Forms;
    using Evdador.Podium.Properties;

    internal class ToolStripStopButton : ToolStripImageButton 
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.StopEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.StopDisabled);
        }
    }
}
