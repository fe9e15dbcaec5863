using Evdador.Forms;

using Evdador.Podium;
using Evdador.Podium.Controller;
using Evdador.Podium.Properties;

namespace Evdador.Podium.Forms.ApplicationForm
{
    /// <summary>
    /// Only swaps between the UndoEnabled and UndoDisabled resource images for the enabled and
    /// disabled states.
    /// </summary>
    internal class UndoButton : ToolStripButton
    {
        /// <summary>
        /// Sets the enabled image.
        /// </summary>
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.UndoEnabled);
        }
        /// <summary>
        /// Sets the disabled image.
        /// </summary>
        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.UndoDisabled);
        }
    }
}
