/*
 * Draws a round image button whose face shows two overlapping page outlines, each a white page
 * with a folded top-right corner.
 */
using Evdador.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Evdador.Podium.Forms.PromoteForm;

/// <summary>
/// Summary description for CopyButton.
/// </summary>
public class CopyButton : RoundImageButton
{
    /// <summary>
    /// The points trace the 25 by 30 page outline and then the small fold triangle back to the
    /// start. The shape is filled white and outlined 1.5 px wide in the button's current border
    /// colour.
    /// </summary>
    protected void DrawPolygon(PaintEventArgs e, int x, int y)
    {
        Point p1 = new Point(x + 0, y + 0);
        Point p2 = new Point(x + 0, y + 30);
        Point p3 = new Point(x + 25, y + 30);
        Point p4 = new Point(x + 25, y + 5);
        Point p5 = new Point(x + 20, y + 0);
        Point p6 = new Point(x + 20, y + 5);
        Point p7 = new Point(x + 25, y + 5);
        Point p8 = new Point(x + 20, y + 0);
        Point p9 = new Point(x + 0, y + 0);
        Point[] points = { p1, p2, p3, p4, p5, p6, p7, p8, p9 };

        using GraphicsPath gp = new GraphicsPath();
        gp.AddPolygon(points);

        using (SolidBrush brush = new SolidBrush(Color.White))
        {
            e.Graphics.FillPath(brush, gp);
        }
        using (Pen pen = new Pen(base.GetCurrentBorderColor()))
        {
            pen.Width = 1.5f;
            e.Graphics.DrawPath(pen, gp);
        }
    }

    /// <summary>
    /// Overridden to draw two overlapping page outlines.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnPaint(PaintEventArgs e)
    {
        base.OnPaint(e);

        e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

        // Two pages are drawn, at (25,5) and (35,15). The second is painted over the first, so it
        // appears in front.
        int x = 25, y = 5, i = 0;
        for (i = 0; i < 2; ++i)
        {
            this.DrawPolygon(e, x, y);
            x += 10;
            y += 10;
        }
    }
}
