/*
 * Supplies the paste tool-strip button's icons: each override hands the matching enabled or
 * disabled resource byte array to SetNormalImageFromByteArray. Both overrides therefore replace
 * the same normal image.
 */
using Evdador.Drawing;
using Evdador.Podium.Controller;
using Evdador.Forms;
using Evdador.Podium;
using Evdador.Podium.Forms;
using Evdador.Podium.Forms.ApplicationForm;

namespace Evdador.Podium.Forms.ApplicationForm
{
    internal class PasteButton : ToolStripButton
    {
       

        #region Overridden Methods

        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.PasteEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.PasteDisabled);
        }

        #endregion

    }

}
