/*
 * A round maximise button that draws a window-frame glyph in its current border colour. On focus
 * it shows the controller's enabled or disabled tooltip.
 */
namespace Evdador.Podium.Forms
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    using Evdador.Forms;
    using Evdador.Podium.Controller;
 
    internal class FormMaximiseButton : RoundButtonBase
    {
        #region Constructors
        public FormMaximiseButton()
        {
            BorderStyle = BorderStyle.FixedSingle;
        } 
        #endregion

        /// <summary>
        /// Choosing the tooltip by Enabled lets keyboard focus on a disabled button still show text
        /// explaining that state.
        /// </summary>
        protected override void OnEnter(EventArgs e)
        {
            base.OnEnter(e);
            if (Enabled)
            {
                ApplicationController.Instance.EnabledToolTip.ForceShow(this);
            }
            else
            {
                ApplicationController.Instance.DisabledToolTip.ForceShow(this);
            }
        }

        #region Painting
        /// <summary>
        /// Clipping to the XOR of two rectangles leaves only a frame to fill. For a 20x20 client,
        /// rect is (5,5,10,10) and innerRect is (6,8,8,6). That leaves 1-pixel sides and bottom and
        /// a 3-pixel top bar, so it looks like a window with a title bar.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            Rectangle rect = ClientRectangle;
            rect.Inflate(-5, -5);

            Rectangle innerRect = new Rectangle(rect.Left + 1, rect.Top + 3,
                                      rect.Width - 2, rect.Height - 4);
            Region region = new Region(rect);
            region.Xor(innerRect);

            e.Graphics.Clip = region;
            region.Dispose();

            using (SolidBrush brush = new SolidBrush(GetCurrentBorderColor()))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
        }

        #endregion

    }
}
