/*
 * Shows the rounded text box's border only while the pointer is over it or its inner text box has
 * focus. Enter and focus events on both the inner TextBoxControl and the outer control set
 * FixedSingle. The leave and lost-focus paths hide the border only when the cursor is outside
 * Bounds, so moving between the inner box and the outer control keeps it visible.
 */
using System;

namespace Evdador.Forms
{
    public class ToolStripRoundTextBox : RoundTextBox
    {
        public ToolStripRoundTextBox()
        {
            TextBoxControl.GotFocus += new EventHandler(TextBox_GotFocus);
            TextBoxControl.LostFocus += new EventHandler(TextBox_LostFocus);
            TextBoxControl.MouseEnter += new EventHandler(TextBox_MouseEnter);
            TextBoxControl.MouseLeave += new EventHandler(TextBox_MouseLeave);
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
            // The control starts with no border until it is hovered or focused.
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
        }

        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        private void TextBox_LostFocus(object sender, EventArgs e)
        {
            // Bounds is in the parent's client coordinates, so the cursor position is converted
            // through Parent.
            System.Drawing.Point pos = this.Parent.PointToClient(System.Windows.Forms.Cursor.Position);

            if (!this.Bounds.Contains(pos))
            {
                this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            }
        }

        private void TextBox_MouseEnter(object sender, EventArgs e)
        {
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        private void TextBox_MouseLeave(object sender, EventArgs e)
        {
            // A focused inner box keeps its border even after the pointer leaves.
            if (!this.TextBoxControl.Focused)
            {
                System.Drawing.Point pos = this.Parent.PointToClient(System.Windows.Forms.Cursor.Position);

                if (!this.Bounds.Contains(pos))
                {
                    this.BorderStyle = System.Windows.Forms.BorderStyle.None;
                }
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            if (!this.TextBoxControl.Focused)
            {
                System.Drawing.Point pos = this.Parent.PointToClient(System.Windows.Forms.Cursor.Position);

                if (!this.Bounds.Contains(pos))
                {
                    this.BorderStyle = System.Windows.Forms.BorderStyle.None;
                }
            }
        }
    }
}
