/*
 * Undo toolbar button that switches between the enabled and disabled undo images, loading each
 * from resource bytes through the base class's loader.
 */
using Evdador.Podium.Controls;
using Evdador.Podium.Properties;

namespace Evdador.Podium.Forms.ApplicationForm
{
    internal class UndoButton : ToolStripButton
    {
        #region Public Methods

        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Resources.UndoEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Resources.UndoDisabled);
        }

        #endregion
    }
}
