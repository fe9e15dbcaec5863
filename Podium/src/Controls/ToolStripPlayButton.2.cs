namespace Evdador.Podium.Controls
{
	/// <summary>
	/// A toolstrip button class specifically for use on the Player.
	/// </summary>
	internal class ToolStripPlayButton : ToolStripImageButton
	{
		/// <summary>
		/// Sets the enabled image.
		/// </summary>
		public override void SetEnabledImage()
		{
			// Enabled and disabled states differ only in the image used as the normal image.
			this.SetNormalImageFromByteArray( Properties.Resources.PlayEnabled );
		}

		/// <summary>
		/// Sets the disabled image.
		/// </summary>
		public override void SetDisabledImage()
		{
			this.SetNormalImageFromByteArray( Properties.Resources.PlayDisabled );
		}
	}
}
