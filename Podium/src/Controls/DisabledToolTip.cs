/*
 * The application's shared tool tip for controls that cannot be used. It shows a control's
 * DisabledText, the reason the control is unavailable, when the control is clicked or receives the
 * focus, as far as the ToolTips option allows.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Evdador.Podium.Options;

namespace Evdador.Podium.Controls
{
    public class DisabledToolTip : ToolTip
    {
        /// <summary>
        /// The control whose disabled text was last shown; KillToolTip hides it.
        /// </summary>
        private Control m_shownControl;

        /// <summary>
        /// Reads the DisabledText property that buttons, text boxes, tool strips and waveforms
        /// carry; a control without one gives an empty string.
        /// </summary>
        internal static string GetDisabledText(Control control)
        {
            PropertyDescriptor property = TypeDescriptor.GetProperties(control)["DisabledText"];
            string text = (property == null) ? null : property.GetValue(control) as string;
            return text ?? "";
        }

        /// <summary>
        /// Shows the control's disabled text beneath it, as when a disabled button is clicked;
        /// nothing shows when the ToolTips option is Off.
        /// </summary>
        public void Show(Control control)
        {
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.Off)
            {
                ShowDisabledText(control);
            }
        }

        /// <summary>
        /// Shows the control's disabled text when it receives the focus; only the On and
        /// DisabledOnly options show tips on focus.
        /// </summary>
        public void ForceShow(Control control)
        {
            ApplicationOptions.ToolTipsStatus status = ApplicationOptions.Instance.ToolTips;
            if (status == ApplicationOptions.ToolTipsStatus.On || status == ApplicationOptions.ToolTipsStatus.DisabledOnly)
            {
                ShowDisabledText(control);
            }
        }

        /// <summary>
        /// Hides the disabled text last shown, if any.
        /// </summary>
        public void KillToolTip()
        {
            if (m_shownControl != null)
            {
                Hide(m_shownControl);
                m_shownControl = null;
            }
        }

        private void ShowDisabledText(Control control)
        {
            string text = GetDisabledText(control);
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            KillToolTip();
            m_shownControl = control;
            Show(text, control, new Point(0, control.Height), AutoPopDelay);
        }
    }
}
