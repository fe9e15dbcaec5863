/*
 * Gives the promote button its enabled and disabled images from embedded resources.
 */
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Forms.ApplicationForm;

/// <summary>
/// Summary description for PromoteButton.
/// </summary>
internal class PromoteButton : ToolStripButton
{
    /// <summary>
    /// Sets the SmsNormalImage
    /// </summary>
    public override void SetEnabledImage()
    {
        // Both overrides set the normal image, so the button's look follows its enabled state.
        this.SetNormalImageFromByteArray(Properties.Resources.PromoteEnabled);
    }

    /// <summary>
    /// Sets the DisabledImage
    /// </summary>
    public override void SetDisabledImage()
    {
        this.SetNormalImageFromByteArray(Properties.Resources.PromoteDisabled);
    }
}
