/*
 * Round button that paints a minimise bar over the base drawing, in the current border colour.
 */
using System.Drawing;
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Forms
{
	internal class FormMinimiseButton : RoundButtonBase
	{
		public FormMinimiseButton():base()
		{
			this.BorderStyle = BorderStyle.FixedSingle;
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			// The bar is 8 by 3 pixels; a height of 20 puts it at x 5–12, y 12–14.
			Rectangle rect = new Rectangle(5, this.Height - 8, 8, 3);
			using (SolidBrush brush = new SolidBrush(this.GetCurrentBorderColor()))
			{
				e.Graphics.FillRectangle(brush, rect);
			}
		}
	}
}
