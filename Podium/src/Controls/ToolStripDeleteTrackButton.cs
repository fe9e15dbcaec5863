/*
 * Toolbar button supplying the delete images for removing a track: each state setter loads its
 * matching resource bytes as the button's normal image.
 */
namespace Evdador.Podium.Controls
{
	internal class ToolStripDeleteTrackButton : ToolStripImageButton
	{
		public override void SetEnabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.DeleteEnabled);
		}

		public override void SetDisabledImage()
		{
			SetNormalImageFromByteArray(Properties.Resources.DeleteDisabled);
		}
	}
}
