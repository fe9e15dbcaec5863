/*
 * The application's shared tool tip for usable controls. Tips are set only on controls that are
 * enabled and carry no disabled text, and only while the ToolTips option lets tips show; focus
 * through the keyboard can force a control's tip into view when the option is fully on.
 */
using System.Drawing;
using System.Windows.Forms;
using Evdador.Podium.Options;

namespace Evdador.Podium.Controls
{
    public class EnabledToolTip : ToolTip
    {
        /// <summary>
        /// The control whose tip was last forced into view; KillToolTip hides it.
        /// </summary>
        private Control m_shownControl;

        /// <summary>
        /// Sets the tip of the control, or clears it when the control is disabled, has disabled
        /// text, or the ToolTips option is Off or DisabledOnly. Clearing matters because the tip
        /// is shared between many controls.
        /// </summary>
        public void SetToolTipIfEnabled(Control control, string text)
        {
            ApplicationOptions.ToolTipsStatus status = ApplicationOptions.Instance.ToolTips;
            bool tipsOn = status == ApplicationOptions.ToolTipsStatus.On || status == ApplicationOptions.ToolTipsStatus.OnExceptTab;

            if (tipsOn && control.Enabled && string.IsNullOrEmpty(DisabledToolTip.GetDisabledText(control)))
            {
                SetToolTip(control, text);
            }
            else
            {
                SetToolTip(control, null);
            }
        }

        /// <summary>
        /// Shows the control's own tip beneath it, as when it receives the focus.
        /// </summary>
        public void ForceShow(Control control)
        {
            ForceShow(GetToolTip(control), control);
        }

        /// <summary>
        /// Shows the given text beneath the control; nothing shows unless the ToolTips option is
        /// On, or when the text is empty.
        /// </summary>
        public void ForceShow(string text, Control control)
        {
            if (ApplicationOptions.Instance.ToolTips != ApplicationOptions.ToolTipsStatus.On || string.IsNullOrEmpty(text))
            {
                return;
            }

            KillToolTip();
            m_shownControl = control;
            Show(text, control, new Point(0, control.Height), AutoPopDelay);
        }

        /// <summary>
        /// Hides the tip last forced into view, if any.
        /// </summary>
        public void KillToolTip()
        {
            if (m_shownControl != null)
            {
                Hide(m_shownControl);
                m_shownControl = null;
            }
        }
    }
}
