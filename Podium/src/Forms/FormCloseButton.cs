/*
 * Draws an X in the current border color over a round button and clips it to an inset square.
 */
using System.Drawing;
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Forms
{
    internal class FormCloseButton : RoundButtonBase
    {
        public FormCloseButton()
        {
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect = this.ClientRectangle;
            // Inset by 5 on each side, then grown by 1; for example, a 20x20 client gives an 11x11
            // clip at (5,5).
            rect.Inflate(-5, -5);
            rect.Width += 1;
            rect.Height += 1;
            e.Graphics.SetClip(rect);
            using (Pen pen = new Pen(base.GetCurrentBorderColor()))
            {
                pen.Width = 2.75f;
                // Both diagonals span the whole client area, and the clip keeps only their middle
                // part.
                e.Graphics.DrawLine(pen, 0, 0, ClientRectangle.Width, ClientRectangle.Height);
                e.Graphics.DrawLine(pen, ClientRectangle.Width, 0, 0, ClientRectangle.Height);
            }
        }
    }
}
