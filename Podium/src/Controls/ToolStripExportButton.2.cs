/*
 * Toolbar image button that switches between the enabled and disabled export pictures stored in
 * the application's resources.
 */
namespace Evdador.Podium.Controls
{
  using System.Windows.Forms;

  using Evdador.Exceptions.Controls;

  /// <summary>
  /// Summary description for ToolStripExportButton.
  /// </summary>
  internal class ToolStripExportButton : ToolStripImageButton
  {
    #region Implementation
    public override void SetEnabledImage()
    {
      this.SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.ExportEnabled);
    }

    public override void SetDisabledImage()
    {
      this.SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.ExportDisabled);
    }

    #endregion
  }
}
