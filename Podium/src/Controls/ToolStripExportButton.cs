/*
 * An export button whose enabled and disabled looks come from the ExportEnabled and ExportDisabled
 * resources, each supplied as a byte array.
 */
using Evdador.Podium.Properties;
namespace Evdador.Podium.Controls
{
    class ToolStripExportButton:ToolStripImageButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.ExportEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.ExportDisabled);
        }
    }
}
