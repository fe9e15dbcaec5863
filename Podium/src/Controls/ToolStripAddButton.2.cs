/*
 * Overrides the base button's two image hooks to load the add icons from embedded resource byte
 * arrays.
 */
namespace Evdador.Podium.Controls
{
	internal class ToolStripAddButton : ToolStripImageButton
	{
		public override void SetEnabledImage()
		{
			this.SetNormalImageFromByteArray(Properties.Resources.AddEnabled);
		}

		public override void SetDisabledImage()
		{
			this.SetNormalImageFromByteArray(Properties.Resources.AddDisabled);
		}
	}
}
