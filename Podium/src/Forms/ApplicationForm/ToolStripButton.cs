/*
 * Abstract tool-strip button that swaps between enabled and disabled artwork when its DisabledText
 * changes, loading each image from encoded bytes.
 */
using System;
using System.Drawing;
using System.IO;
using Evdador.Diagnostics;

namespace Evdador.Podium.Forms.ApplicationForm
{
	internal abstract class ToolStripButton : Controls.GradientEllipseImageButton
	{
		public abstract void SetEnabledImage();
		public abstract void SetDisabledImage();

		protected override void OnDisabledTextChanged(EventArgs e)
		{
			base.OnDisabledTextChanged(e);

			if (String.IsNullOrEmpty(this.DisabledText))
			{
				this.SetEnabledImage();
			}
			else
			{
				this.SetDisabledImage();
			}
		}

		protected void SetNormalImageFromByteArray(byte[] imageData)
		{
			// Image.FromStream needs its stream to stay open while the image is in use, so the
			// stream is not disposed here.
			MemoryStream memoryStream = new MemoryStream(imageData);
			Image image = Image.FromStream(memoryStream);
			this.NormalImage = image;
		}
	}
}
