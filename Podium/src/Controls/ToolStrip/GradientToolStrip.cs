/*
 * Paints a rounded control with a vertical-or-configured gradient that runs from a lighter shade
 * of BackColor down to BackColor2. Before every background and foreground paint it rebuilds the
 * colour blend from the current colours, so colour changes show on the next repaint without
 * further calls. It also draws a one-pixel rectangle in BackColor2 inset just inside the drawable
 * area.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using Evdador.Forms;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Represents a <see cref="GradientRoundUserControl"/> with a gradient background running from a light
    /// variant of the back color to the second back color.
    /// </summary>
    internal class GradientToolStrip : GradientRoundUserControl
    {
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion

        public GradientToolStrip()
        {
            InitializeComponent();
        }

        /// <see cref="Control.OnPaintBackground"/>
        /// <param name="e"></param>
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The blend is rebuilt before the base paint so the gradient always uses the current
            // BackColor and BackColor2.
            CreateColorBlend();

            base.OnPaintBackground(e);

            Rectangle clientArea = ClientRectangleForDrawing;
            // Shrinking by 2 pixels on every side keeps the outline inside the rounded border
            // drawn by the base class.
            clientArea.Inflate(-2, -2);

            using (Pen thePen = new Pen(this.BackColor2))
            {
                e.Graphics.DrawRectangle(thePen, clientArea);
            }
        }

        /// <see cref="Control.OnPaint"/>
        /// <param name="e"></param>
        protected override void OnPaint(PaintEventArgs e)
        {
            // OnPaint rebuilds the blend as well, so it is current even when a paint runs without
            // a background paint.
            CreateColorBlend();
            base.OnPaint(e);
        }

        protected void CreateColorBlend()
        {
            // The light shade sits at position 0.0 and BackColor2 fills both 0.5 and 1.0, so the
            // colour change happens in the first half and the second half is solid BackColor2.
            Color[] colors =new Color[]{
                Evdador.Podium.ApplicationColours.Instance.GetLightColor(BackColor), BackColor2, BackColor2};
            float[] pos = new float[]{0.0f, 0.5f, 1.0f};
            ColorBlend cb = new ColorBlend();
            cb.Colors = colors;
            cb.Positions = pos;

            base.GradientInterpolation = cb;
        }
    }
}
