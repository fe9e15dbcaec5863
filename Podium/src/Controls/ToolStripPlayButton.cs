/*
 * Gives the play toolbar button its enabled and disabled images from embedded resources.
 */
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls;

/// <summary>
/// Summary description for ToolStripPlayButton.
/// </summary>
internal class ToolStripPlayButton : ToolStripImageButton
{
    /// <summary>
    /// Sets the SmsNormalImage
    /// </summary>
    public override void SetEnabledImage()
    {
        // Both overrides set the normal image, which is how enabled and disabled states look
        // different.
        this.SetNormalImageFromByteArray(Properties.Resources.PlayEnabled);
    }

    /// <summary>
    /// Sets the DisabledImage
    /// </summary>
    public override void SetDisabledImage()
    {
        this.SetNormalImageFromByteArray(Properties.Resources.PlayDisabled);
    }
}
