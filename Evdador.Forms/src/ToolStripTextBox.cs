/*
 * Shows a single-line border only while the pointer is over the box or it has focus, and removes
 * the border otherwise. The constructor starts it borderless and hooks focus and mouse events on
 * the inner TextBoxControl. The outer control's own mouse overrides apply the same rule. Each hide
 * path first checks that the pointer really lies outside Bounds. Both mouse-leave paths also keep
 * the border while the inner control is focused.
 */
#region Using Directives
using System;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;
#endregion
namespace Evdador.Forms
{
    /// <summary>
    /// ToolStripTextBox
    /// </summary>

    public class ToolStripTextBox : TextBox
    {
        #region Constructors
        /// <summary>
        /// ToolStripTextBox
        /// </summary>
        public ToolStripTextBox()
        {
            this.TextBoxControl.GotFocus += new EventHandler(TextBox_GotFocus);
            // Handlers for the inner control; the OnMouseEnter and OnMouseLeave overrides cover
            // the outer control.
            this.TextBoxControl.LostFocus += new EventHandler(TextBox_LostFocus);
            this.TextBoxControl.MouseEnter += new EventHandler(TextBox_MouseEnter);
            this.TextBoxControl.MouseLeave += new EventHandler(TextBox_MouseLeave);
            this.Cursor = Cursors.IBeam;
            // Starts borderless, so the border appears only on hover or focus.
            this.BorderStyle = BorderStyle.None;
        }

        #endregion Constructors


        #region Event Handling Methods
        /// <summary>
        /// Handles the underlying TextBox's GotFocus event.
        /// </summary>
        private void TextBox_GotFocus(object sender, EventArgs e)
        {
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Handles the underlying TextBox's LostFocus event.
        /// </summary>
        private void TextBox_LostFocus(object sender, EventArgs e)
        {
            // Bounds is in the parent's coordinates, so the screen pointer is converted into them.
            // Example: with Bounds (10,10,100,20), a pointer at (50,15) is inside and the border
            // stays.
            Point position = Parent.PointToClient(Control.MousePosition);
            if (!this.Bounds.Contains(position))
            {
                this.BorderStyle = BorderStyle.None;
            }
        }

        /// <summary>
        /// Handles the underlying TextBox's MouseEnter event.
        /// </summary>
        private void TextBox_MouseEnter(object sender, EventArgs e)
        {
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Handles the underlying TextBox's MouseLeave event.
        /// </summary>
        private void TextBox_MouseLeave(object sender, EventArgs e)
        {
            // A focused box keeps its border after the pointer leaves; LostFocus removes it later.
            if (TextBoxControl.Focused) { return; }

            Point position = Parent.PointToClient(Control.MousePosition);
            if (!this.Bounds.Contains(position))
            {
                this.BorderStyle = BorderStyle.None;
            }
        }

        /// <summary>
        /// Fires the MouseEnter event.
        /// </summary>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>
        /// Fires the MouseLeave event.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            // Same focus rule as TextBox_MouseLeave; a leave event while the pointer is still
            // within Bounds does not hide the border.
            if (TextBoxControl.Focused) { return; }

            Point position = Parent.PointToClient(Control.MousePosition);
            if (!this.Bounds.Contains(position))
            {
                this.BorderStyle = BorderStyle.None;
            }
        }
        #endregion  Event Handling Methods
    }
}
