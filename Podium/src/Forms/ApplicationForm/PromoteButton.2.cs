/*
 * Overrides a toolstrip button's enabled and disabled image hooks so that each one loads its
 * promote icon from embedded resource bytes.
 */
using Evdador.Forms;

namespace Evdador.Podium.Forms.ApplicationForm
{
	internal class PromoteButton : ToolStripButton
	{
		public override void SetEnabledImage()
		{
			this.SetNormalImageFromByteArray(Properties.Resources.PromoteEnabled);
		}

		public override void SetDisabledImage()
		{
			this.SetNormalImageFromByteArray(Properties.Resources.PromoteDisabled);
		}
	}
}
