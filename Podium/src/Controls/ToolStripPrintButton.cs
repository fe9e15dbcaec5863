/*
 * Print toolbar button whose enabled and disabled images are loaded from the PrintEnabled and
 * PrintDisabled resource byte arrays.
 */
using Evdador.Forms;
using Evdador.Podium.Properties;


namespace Evdador.Podium.Controls
{
    internal class ToolStripPrintButton : ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.PrintEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.PrintDisabled);
        }
    }
}
