/*
 * Toolbar button that picks one of two embedded resources whenever the base class asks for its
 * enabled or disabled appearance.
 */
namespace Evdador.Podium.Forms.ApplicationForm
{
    internal class SaveButton : ToolStripButton
    {
        #region ToolBarButton Members

        public override void SetEnabledImage()
        {
            this.SetNormalImageFromByteArray(global::Evdador.Podium.Properties.Resources.SaveEnabled);
        }

        public override void SetDisabledImage()
        {
            this.SetNormalImageFromByteArray(global::Evdador.Podium.Properties.Resources.SaveDisabled);
        }
        #endregion
    }
}
