/*
 * Toolbar button that picks one of two embedded resources whenever the base class asks for its
 * enabled or disabled appearance.
 */
using System.Windows.Forms;

namespace Evdador.Podium.Forms.ApplicationForm
{
    internal class OpenButton : ToolStripButton
    {
        #region ToolBarButton Members

        public override void SetEnabledImage()
        {
            this.SetNormalImageFromByteArray(global::Evdador.Podium.Properties.Resources.OpenEnabled);
        }

        /// <summary>
        /// Uses the same inherited setter as the enabled case; only the resource passed differs.
        /// </summary>
        public override void SetDisabledImage()
        {
            this.SetNormalImageFromByteArray(global::Evdador.Podium.Properties.Resources.OpenDisabled);
        }
        #endregion
    }
}
