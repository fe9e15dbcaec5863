/*
 * Gives the toolbar left button its images, decoding the enabled or disabled picture from
 * resource bytes on request.
 */
namespace Evdador.Podium.Controls
{
    using Evdador.Podium.Properties;

    internal class ToolStripLeftButton : ToolStripImageButton 
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.LeftEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.LeftDisabled);
        }
    }
}
