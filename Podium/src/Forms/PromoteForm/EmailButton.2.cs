using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Forms.PromoteForm
{
    /// <summary>
    /// A custom round button for starting an email.
    /// </summary>
    public class EmailButton : RoundImageButton
    {
        /// <summary>
        /// Paint the envelope flap atop the button onto of the background image
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;

            //
            // Create an arrow form by drawing 2 lines, of width 1.5,
            // that meet in the centre of the button
            //
            using (Pen ForegroundPen = new Pen(GetCurrentBorderColor()))
            {
                ForegroundPen.Width = 1.5F;
                // Two lines from the top corners to the centre draw the envelope flap; for a 40 by
                // 40 button they meet at 20, 20.
                e.Graphics.DrawLine(ForegroundPen, 0, 0,
                    Width / 2, Height / 2);
                e.Graphics.DrawLine(ForegroundPen, Width / 2, Height / 2,
                    Width, 0);
            }
        }
    }
}
