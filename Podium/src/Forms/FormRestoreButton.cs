/*
 * Round button that paints a restore glyph over its base drawing: a window frame in the current
 * border colour with a thicker top bar, filled with a darker shade of that colour.
 */
using System.Drawing;

using Evdador.Forms;

namespace Evdador.Podium.Forms
{
	internal class FormRestoreButton : RoundButtonBase
	{
		#region Constructor

		public FormRestoreButton()
		{
			BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		}

		#endregion

		#region Overrides

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			base.OnPaint (e);

			Rectangle client = ClientRectangle;
			client.Inflate(-5, -5);

			// Inset 1 px at the sides and bottom and 3 px at the top, so the Xor region leaves a
			// frame with a 3 px title band; on a 30x30 button the frame is (5,5,20,20) and the
			// hole is (6,8,18,16).
			Rectangle innerRect = new Rectangle(client.Left + 1, client.Top + 3, client.Width - 2, client.Height - 4);
			Region r = new Region(client);
			Region oldClip = e.Graphics.Clip;
			
			r.Xor(innerRect);
			e.Graphics.Clip = r;

			using (SolidBrush brush = new SolidBrush(GetCurrentBorderColor()))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
				using (SolidBrush darkBrush = new SolidBrush(ApplicationColours.Instance.GetDarkColor(GetCurrentBorderColor())))
				{
					// Shrinking by 1 px and restoring the old clip leaves a 1 px gap between the
					// dark fill and the frame on the right and bottom.
					innerRect.Width -= 1;
					innerRect.Height -= 1;
					e.Graphics.Clip = oldClip;
					e.Graphics.FillRectangle(darkBrush, innerRect);
				}
			} 
			r.Dispose();
			oldClip.Dispose();
		}

		#endregion
	}
}
