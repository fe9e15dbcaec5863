using System.Drawing;
using System.Windows.Forms;

using Evdador.Forms;

namespace Evdador.Podium.Forms
{
    /// <summary>
    /// This is a round button that paints a maximise box in its current border colour.
    /// </summary>
    class FormMaximiseButton : RoundButtonBase
    {
        #region Constructor
        public FormMaximiseButton()
            : base()
        {
            this.BorderStyle = BorderStyle.FixedSingle;
        }
        #endregion

        #region Event handlers
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Make some space on all sides around the box.
            Rectangle outerRectangle = ClientRectangle;
            // This leaves a 5 px margin on every side of the client area.
            outerRectangle.Inflate(-5, -5);

            // The inner rectangle is inset 1 px at the sides, 3 px at the top and 1 px at the
            // bottom. The XOR below leaves a frame that is thicker at the top, like a window title
            // bar.
            Rectangle innerRectangle = new Rectangle(outerRectangle.Left + 1,
                                                     outerRectangle.Top + 3,
                                                     outerRectangle.Width - 2,
                                                     outerRectangle.Height - 4);

            // Create an XORed region covering the outer rectangle, but
            // not over the inner rectangle.
            Region r = new Region(outerRectangle);
            r.Xor(innerRectangle);

            // Set the area we are going to draw to. This prevents us from 
            // drawing over any other parts of the form as well.
            e.Graphics.Clip = r;
            r.Dispose();

            using (SolidBrush brush = new SolidBrush(GetCurrentBorderColor()))
            {
                // Filling the whole client area is fine because the clip limits painting to the
                // frame.
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }
        #endregion
    }
}
