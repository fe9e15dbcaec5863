/*
 * Draws a round button with a single border and a small bar as the minimise icon. When focus
 * enters the button, it shows either the enabled or the disabled tool tip from the application
 * controller, depending on whether the button is enabled.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Evdador.Drawing;
using Evdador.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms;

/// <summary>
/// <para>Summary description for FormMinimiseButton. </para>
/// </summary>
internal class FormMinimiseButton : RoundButtonBase
{
    public FormMinimiseButton()
    {
        // The border is set once in the constructor and not changed anywhere else in this class.
        base.BorderStyle = BorderStyle.FixedSingle;
    }

    #region Event Handlers

    /// <summary>
    /// <para>Called in response to the focus entering into the control.</para>
    /// <para>
    /// The event is propagated via a call to the base class and then the contol's enable state is
    /// checked.  If enabled, the enabled tool tip is forced to be shown via the application
    /// controller.  Otherwise, the disabled tool tip is forced to be shown via the
    /// application controller.
    /// </para>
    /// </summary>
    /// <param name="e">See base class.</param>
    protected override void OnEnter(EventArgs e)
    {
        // This forces the tool tip to appear when focus arrives, for example from the keyboard,
        // where there is no mouse hover to trigger it.
        base.OnEnter(e);
        if (this.Enabled)
        {
            ApplicationController.Instance.EnabledToolTip.ForceShow(this);
        }
        else
        {
            ApplicationController.Instance.DisabledToolTip.ForceShow(this);
        }
    }

    /// <summary>
    /// <para>Calls the base class implementation and then draws the minimise icon,
    /// a thick bar in the current border colour near the bottom left of the button.</para>
    /// </summary>
    /// <param name="e">See base class</param>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        // The bar is 8 by 3 px, 5 px from the left and 8 px above the bottom edge. For a 20 px
        // high button it covers rows 12 to 14. It uses the border colour so it follows the
        // button's current state.
        Rectangle r = new Rectangle(5, this.Height - 8, 8, 3);

        using (SolidBrush iconColour = new SolidBrush(GetCurrentBorderColor()))
        {
            e.Graphics.FillRectangle(iconColour, r);
        }
    }

    #endregion

}
