using System.Windows.Forms;

using Evdador.Podium.Properties;
#if __MonoCS__
using Evdador.Podium.MonoCS;
#else
using Evdador.Podium.Controller;
#endif

namespace Evdador.Podium.Controls
{
    internal class ToolStripClearSelectionButton : ToolStripImageButton
    {
        /// <summary>
        /// Sets the enabled image.
        /// </summary>
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.ClearSelectionEnabled);
        }
        /// <summary>
        /// Sets the disabled image.
        /// </summary>
        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.ClearSelectionDisabled);
        }
    }
}
