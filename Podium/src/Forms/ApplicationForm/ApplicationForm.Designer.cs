using System.Windows.Forms;
using Evdador.Windows.Forms;
using Evdador.Podium.Windows.Forms;
using Evdador.Media.TimeLine;
using Evdador.Podium.Publish;
using Evdador.Podium.Configuration;
using Evdador.Podium.Controls;
using Evdador.Podium.Forms.ApplicationForm;
using Evdador.Forms;
using Evdador.Podium.Controller;
using Evdador.Podium.Media.Actions;

namespace Evdador.Podium.Forms.ApplicationForm
{
    #region File Toolbar Buttons
    class OpenButton : ToolStripButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.OpenEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.OpenDisabled);
        }
    }


    class NewButton : ToolStripButton
    {
        public override void SetEnabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.NewEnabled);
        }

        public override void SetDisabledImage()
        {
            SetNormalImageFromByteArray(Properties.Resources.NewDisabled);
        }
    }

    #endregion
}
