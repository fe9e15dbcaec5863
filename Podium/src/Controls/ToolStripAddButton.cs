/*
 * Gives the add toolbar button its enabled and disabled images from embedded resources.
 */
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls;

/// <summary>
/// Summary description for ToolStripAddButton.
/// </summary>
internal class ToolStripAddButton : ToolStripImageButton
{
    /// <summary>
    /// Sets the SmsNormalImage
    /// </summary>
    public override void SetEnabledImage()
    {
        // Both overrides set the normal image, using the enabled or disabled resource.
        this.SetNormalImageFromByteArray(Properties.Resources.AddEnabled);
    }

    /// <summary>
    /// Sets the DisabledImage
    /// </summary>
    public override void SetDisabledImage()
    {
        this.SetNormalImageFromByteArray(Properties.Resources.AddDisabled);
    }
}
