/*
 * Toolbar button supplying the add images: each state setter loads its matching resource bytes as
 * the button's normal image.
 */
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Drawing;

namespace Evdador.Podium.Controls
{
	internal class ToolStripAddTrackButton : ToolStripImageButton
	{
		public ToolStripAddTrackButton()
		{
		}

		public override void SetEnabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.AddEnabled);
		}

		public override void SetDisabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.AddDisabled);
		}
	}
}
