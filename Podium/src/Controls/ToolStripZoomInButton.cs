/*
 * Gives the zoom-in toolbar button its enabled and disabled images from embedded resources.
 */
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Podium.Controller;

namespace Evdador.Podium.Controls;

/// <summary>
/// Summary description for ToolStripZoomInButton.
/// </summary>
internal class ToolStripZoomInButton : ToolStripImageButton
{
    /// <summary>
    /// Sets the SmsNormalImage
    /// </summary>
    public override void SetEnabledImage()
    {
        // The enabled and disabled states both replace the normal image, using different
        // resources.
        this.SetNormalImageFromByteArray(Properties.Resources.ZoomInEnabled);
    }

    /// <summary>
    /// Sets the DisabledImage
    /// </summary>
    public override void SetDisabledImage()
    {
        this.SetNormalImageFromByteArray(Properties.Resources.ZoomInDisabled);
    }
}
