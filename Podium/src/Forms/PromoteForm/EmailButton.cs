/*
 * Paints a round image button and then draws a V over it in the current border colour. The two
 * lines run from the top corners to the centre.
 */
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Forms.PromoteForm
{
	public class EmailButton : RoundImageButton
	{
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			
			// Anti-aliasing smooths the diagonal lines; it is set after the base paint, so it
			// affects only the lines drawn here.
			e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			
			using (System.Drawing.Pen outerBorderPen = new System.Drawing.Pen(GetCurrentBorderColor(), 1.5F))
			{
				e.Graphics.DrawLine(outerBorderPen, 0, 0, Width/2, Height/2);
				e.Graphics.DrawLine(outerBorderPen, Width/2, Height/2, Width, 0);
			}
			
		}
	}
}
