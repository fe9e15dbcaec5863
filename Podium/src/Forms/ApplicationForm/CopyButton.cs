/*
 * Toolbar button whose enabled and disabled states each load their own copy icon from resource
 * bytes through the base helper.
 */
using System.Windows.Forms;

using Evdador.Podium.Properties;

namespace Evdador.Podium.Forms.ApplicationForm
{
	internal class CopyButton : ToolStripButton
	{
		#region Overrides

		public override void SetEnabledImage()
		{
			SetNormalImageFromByteArray(Resources.CopyEnabled);
		}
		public override void SetDisabledImage()
		{
			SetNormalImageFromByteArray(Resources.CopyDisabled);
		}

		#endregion
	}
}
