/*
 * Paints a copy icon over a round image button as two white page outlines, the later one offset 10
 * pixels right and down.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using Evdador.Forms;

namespace Evdador.Podium.Forms.PromoteForm
{
	public class CopyButton : RoundImageButton
	{
		/// <summary>
		/// Traces a 25 by 30 page from its top-left, cuts a 5-pixel top-right corner and traces the
		/// fold lines back to the start, then fills it white and strokes it at 1.5 pixels in the
		/// border colour.
		/// </summary>
		protected void DrawPolygon(PaintEventArgs e, int x, int y)
		{
			Point p1 = new Point(x, y);
			Point p2 = new Point(x, y + 30);
			Point p3 = new Point(x + 25, y + 30);
			Point p4 = new Point(x + 25, y + 5);
			Point p5 = new Point(x + 20, y);
			Point p6 = new Point(x + 20, y + 5);
			Point p7 = new Point(x + 25, y + 5);
			Point p8 = new Point(x + 20, y);
			Point p9 = new Point(x, y);

			Point[] p = { p1, p2, p3, p4, p5, p6, p7, p8, p9 };

			using (GraphicsPath graphicsPath = new GraphicsPath())
			{
				graphicsPath.AddPolygon(p);
				using (SolidBrush diamondBrush = new SolidBrush(Color.White))
				{
					e.Graphics.FillPath(diamondBrush, graphicsPath);
				}
				using (Pen borderPen = new Pen(this.GetCurrentBorderColor()))
				{
					borderPen.Width = 1.5f;
					e.Graphics.DrawPath(borderPen, graphicsPath);
				}
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

			int x = 25;
			int y = 5;

			// Pages start at (25,5) and then (35,15), so the second is painted over the first.
			for (int i = 0; i < 2; i++)
			{
				// Calculates the coordinates of point that make up the polygon.
				DrawPolygon(e, x, y);

				x += 10;
				y += 10;
			}
		}
	}
}
