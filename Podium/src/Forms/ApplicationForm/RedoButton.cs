/*
 * Toolbar button that switches between the enabled and disabled redo pictures stored in the
 * application's resources.
 */
namespace Evdador.Podium.Forms.ApplicationForm
{

  /// <summary>
  /// Summary description for ToolStripRedoButton.
  /// </summary>
  internal class RedoButton : ToolStripButton
  {

    #region Implementation
    public override void SetEnabledImage()
    {
      this.SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.RedoEnabled);
    }

    public override void SetDisabledImage()
    {
      this.SetNormalImageFromByteArray(Evdador.Podium.Properties.Resources.RedoDisabled);
    }

    #endregion
  }
}
