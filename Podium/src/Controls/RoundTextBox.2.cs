/*
 * Styles a rounded text box from the shared ApplicationColours instance. The constructor
 * subscribes to ApplicationColoursChanged, and each event is dispatched by flag to three virtual
 * update hooks. Only the border hook does work here; subclasses can override the others. The
 * border colour is therefore set only when a border event arrives, not at construction.
 */
using System.Drawing;
using System.Windows.Forms;

using Evdador.Drawing;
using Evdador.Forms;
using Evdador.Forms.Undo;

using Evdador.Podium.Controller;
using Evdador.Podium.Settings;
using Evdador.Podium.Undo;

namespace Evdador.Podium.Controls
{
    class RoundTextBox : Evdador.Forms.TextBox
    {
        public RoundTextBox()
            : base()
        {
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
        }

        private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            OnApplicationColoursChanged(e);
        }

        protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
        {
            if (e.ApplicationChanged)
            {
                OnUpdateApplicationColours();
            }
            if (e.BorderChanged)
            {
                OnUpdateBorderColours();
            }
            if (e.ToolStripChanged)
            {
                OnUpdateToolStripColours();
            }
        }

        protected virtual void OnUpdateApplicationColours()
        {
        }

        protected virtual void OnUpdateBorderColours()
        {
            Color borderNormal = ApplicationColours.Instance.BorderNormal;
            Hsl borderNormalHsl = Hsl.FromColor(borderNormal);

            // An Hsl luminance above 90 counts as too light, so ToolStripNormal is used instead.
            // Alpha 128 of 255 makes either choice about half opaque. For example, a luminance of
            // 95 gives ToolStripNormal at alpha 128, while 40 gives BorderNormal at alpha 128.
            if (borderNormalHsl.Luminance > 90)
            {
                BorderColor = Color.FromArgb(128, ApplicationColours.Instance.ToolStripNormal);
            }
            else
            {
                BorderColor = Color.FromArgb(128, ApplicationColours.Instance.BorderNormal);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
        }

        protected virtual void OnUpdateToolStripColours()
        {
        }
    }
}
