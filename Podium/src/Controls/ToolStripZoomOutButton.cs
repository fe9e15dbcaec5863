/*
 * Supplies zoom-out artwork to the ToolStripImageButton base: each state override loads its own
 * resource byte array through SetNormalImageFromByteArray.
 */
using Evdador.Podium.Properties;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// A Zoom Out tool strip button.
    /// </summary>
    internal class ToolStripZoomOutButton : ToolStripImageButton
    {
        /// <summary>
        /// Sets the enabled image.
        /// </summary>
        public override void SetEnabledImage()
        {
            // The enabled and disabled states differ only in which resource they pass.
            SetNormalImageFromByteArray(Resources.ZoomOutEnabled);
        }

        /// <summary>
        /// Sets the disabled image.
        /// </summary>
        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.ZoomOutDisabled);
        }
    }
}
