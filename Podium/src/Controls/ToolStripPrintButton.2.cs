/*
 * Supplies the print button's enabled and disabled images by passing embedded print resources to
 * SetNormalImageFromByteArray.
 */
namespace Evdador.Podium.Controls
{
    class ToolStripPrintButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.PrintEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.PrintDisabled);
        }
    }
}
