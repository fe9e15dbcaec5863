/*
 * Toolbar button whose two overrides each pass one embedded resource byte array to an inherited
 * image setter, one per enabled state.
 */
using System.Windows.Forms;

namespace Evdador.Podium.Forms.ApplicationForm
{
    internal class NewButton : ToolStripButton
    {
        #region ToolBarButton Members

        public override void SetEnabledImage()
        {
            this.SetNormalImageFromByteArray(global::Evdador.Podium.Properties.Resources.NewEnabled);
        }

        /// <summary>
        /// Mirrors the enabled override; the visible image depends only on which override ran last.
        /// </summary>
        public override void SetDisabledImage()
        {
            this.SetNormalImageFromByteArray(global::Evdador.Podium.Properties.Resources.NewDisabled);
        }
        #endregion
    }
}
