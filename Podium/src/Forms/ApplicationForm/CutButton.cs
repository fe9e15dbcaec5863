/*
 * Tool-strip button showing cut artwork, choosing the enabled or disabled image from embedded
 * resources.
 */
namespace Evdador.Podium.Forms.ApplicationForm
{
	internal class CutButton : ToolStripButton
	{
		public override void SetEnabledImage()
		{
			this.SetNormalImageFromByteArray(Properties.Resources.CutEnabled);
		}

		public override void SetDisabledImage()
		{
			this.SetNormalImageFromByteArray(Properties.Resources.CutDisabled);
		}
	}
}
