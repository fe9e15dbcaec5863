/*
 * Toolbar button supplying the text-bigger images: SetEnabledImage and SetDisabledImage each load
 * their own resource as the normal image.
 */
using System.Windows.Forms;
using Evdador.Forms;
using Evdador.Drawing;

namespace Evdador.Podium.Controls
{
	internal class ToolStripTextBiggerButton : ToolStripImageButton
	{
		public ToolStripTextBiggerButton()
		{
		}

		public override void SetEnabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.TextBiggerEnabled);
		}

		public override void SetDisabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.TextBiggerDisabled);
		}
	}
}
