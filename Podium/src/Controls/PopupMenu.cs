/*
 * Provides a borderless pop-up window that lists menu item controls in one column, scrolls them
 * when there are too many to show, and closes on Escape. On load it asks the derived class to fill
 * Items, closes at once if the list is empty, then stacks the item controls and sizes the window.
 * If there are more than MaximumVisibleItems items, it clips the height and turns on the vertical
 * scroll bar. The scroll bar, the mouse wheel and EnsureItemVisible all move the item controls by
 * the same pixel offsets, so the bar's Value and the controls' positions must change together.
 * Colour changes from the application-wide colours object arrive through separate hooks for the
 * application, tool-strip and border areas.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
    /// <summary>
    /// Represents a popup menu window.
    /// </summary>
    internal abstract class PopupMenu : Evdador.Forms.RoundForm
    {
        // Private Member Variables.
        private List<PopupMenuItem>                     m_items = new List<PopupMenuItem>();
        /// <summary>
        /// Number of rows shown before scrolling is needed; the setter rejects anything below 1, so
        /// this is always at least 1.
        /// </summary>
        private int                                     m_maximumVisibleItems = 4;
        /// <summary>
        /// Pixel height forced on every item control when items are arranged, and used as one
        /// scroll step; it starts at 0, so set it before the menu loads.
        /// </summary>
        private int                                     m_itemHeight;

        #region Public Events

        /// <summary>
        /// Raised through ClickItem, after an item has been activated.
        /// </summary>
        public event PopupMenuItemClickedEventHandler ItemClicked;

        /// <summary>
        /// Raised through EnterItem, after the entered item has been scrolled into view.
        /// </summary>
        public event PopupMenuItemEnterEventHandler ItemEnter;

        #endregion Public Events

        #region Protected Properties

        /// <summary>
        /// Gets the list of <see cref="PopupMenuItem"/>s in the pop-up menu.
        /// </summary>
        protected List<PopupMenuItem> Items
        {
            get
            {
                return m_items;
            }
        }

        #endregion Protected Properties

        #region Public Properties

        /// <summary>
        /// Gets or sets the height of each <see cref="PopupMenuItem"/> in the pop-up menu.
        /// </summary>
        public int ItemHeight
        {
            get
            {
                return m_itemHeight;
            }
            set
            {
                m_itemHeight = value;
            }
        }

        public int MaximumVisibleItems
        {
            get
            {
                return m_maximumVisibleItems;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException();
                }

                m_maximumVisibleItems = value;
            }
        }

        #endregion Public Properties

        #region Constructors

        /// <summary>
        /// Initialises a new instance of the <see cref="PopupMenu"/> class;
        /// </summary>
        public PopupMenu()
            : base()
        {
            InitializeComponent();

            // Routes application-wide colour changes to OnApplicationColoursChanged, which passes
            // them to the matching OnUpdate hooks.
            ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
        }

        #endregion Constructors

        #region Protected Methods

        /// <summary>
        /// Adds the items to the pop-up menu; carried out by derived classes.
        /// </summary>
        protected abstract void OnAddItems();

        /// <summary>
        /// Called after the <see cref="OnAddItems"/> has completed to arrange the menu controls.
        /// </summary>
        protected virtual void OnArrangeItems()
        {
            // Stacks each item control below the previous one, from the top-left padding corner.
            // For example, with top padding 2, a margin of 3 on every side and ItemHeight 20, the
            // first control goes at top 5 and maximumHeight becomes 31. The next control then
            // starts at 31 + 3 = 34. The running maxima plus right and bottom padding become the
            // window size.
            int maximumWidth = 0;
            int maximumHeight = 0;
            int left, top;

            left = this.Padding.Left;
            top = this.Padding.Top;

            // Iterate through all the item in the pop-up menu.
            foreach (PopupMenuItem menuItem in Items)
            {
                left += menuItem.Control.Margin.Left;
                top += menuItem.Control.Margin.Top;

                // Set a standard menu item size.
                menuItem.Control.Left = left;
                // Only Top and Height are changed here; each control keeps the width it already
                // has, which feeds the width calculation below.
                menuItem.Control.Top = top;

                /// Set the control height.
                menuItem.Control.Height = ItemHeight;

                // Calculate the maximum width and height of the controlls.
                maximumWidth = Math.Max(left + menuItem.Control.Width + menuItem.Control.Margin.Horizontal, maximumWidth);
                maximumHeight = Math.Max(top + menuItem.Control.Height + menuItem.Control.Margin.Vertical, maximumHeight);

                // Add the control to the form.
                this.Controls.Add(menuItem.Control);
                
                // Move to the next control.
                left = this.Padding.Left;
                // The next row starts at the bottom of the tallest extent so far, margin included,
                // and left goes back to the padding edge.
                top = maximumHeight;
            }

            // Set the form width.
            this.Width = maximumWidth + this.Padding.Right;
            this.Height = maximumHeight + this.Padding.Bottom;
        }

        #endregion Protected Methods
        
        /// <summary>
        /// Entry point for raising ItemClicked from outside the menu; the item is wrapped in event
        /// args and passed to OnItemClicked.
        /// </summary>
        public void ClickItem(PopupMenuItem item)
        {
            OnItemClicked(new PopupMenuItemClickedEventArgs(item));
        }

        /// <summary>
        /// Entry point for reporting that an item has been entered; OnItemEnter scrolls it into
        /// view before telling subscribers.
        /// </summary>
        public void EnterItem(PopupMenuItem item)
        {
            OnItemEnter(new PopupMenuItemEnterEventArgs(item));
        }

        #region Event Handlers

        protected virtual void OnItemEnter(PopupMenuItemEnterEventArgs e)
        {
            // Scrolling comes first, so ItemEnter handlers see the item already visible.
            EnsureItemVisible(e.MenuItem);

            if (ItemEnter != null)
            {
                ItemEnter(this, e);
            }
        }

        protected virtual void OnItemClicked(PopupMenuItemClickedEventArgs e)
        {
            if (ItemClicked != null)
            {
                ItemClicked(this, e);
            }
        }

        protected virtual void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
        {
            // The three flags are checked independently, so one change can run several update
            // hooks in turn.
            if (e.ApplicationChanged)
            {
                OnUpdateApplicationColours();
            }

            if (e.ToolStripChanged)
            {
                OnUpdateToolStripColours();
            }

            if (e.BorderChanged)
            {
                OnUpdateBorderColours();
            }
        }

        protected virtual void OnUpdateApplicationColours()
        {// Do nothing - this is carried out by derived classes and only if needed.
        }

        protected virtual void OnUpdateToolStripColours()
        {// Do nothing - this is carried out by derived classes and only if needed.
        }

        /// <summary>
        /// The border is the only area with a default update: the window border takes the current
        /// normal border colour.
        /// </summary>
        protected virtual void OnUpdateBorderColours()
        {
            this.BorderColor = ApplicationColours.Instance.BorderNormal;
        }


        #endregion Evernt Handlers

        #region Overrides

        /// <summary>
        /// Raises the <see cref="E:Load"/> event.
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnLoad(EventArgs e)
        {
            // Steps run in a fixed order: items must exist before they are arranged, and the
            // window must be arranged and sized before scrolling and screen fitting use its Width,
            // Height and Bottom.
            base.OnLoad(e);

            // Add all the pop-up items.
            this.OnAddItems();

            /// Close the pop-up if no items have been added.
            if (Items.Count == 0)
            {
                // Closing and returning here means an empty menu is never arranged or shown with a
                // scroll bar.
                this.Close();
                return;
            }

            // Arrange all the items.
            this.OnArrangeItems();

            /// If there are more items than can be shown, set the form up to use a scollbar.
            if (Items.Count > MaximumVisibleItems)
            {
                // Makes room for the bar beside the widest item, plus one spare pixel.
                this.Width += vScrollBar.Width + 1;
                // Clips the window to exactly MaximumVisibleItems rows of ItemHeight; the
                // remaining items sit below the visible area until scrolled.
                Control lastControl = Items[Items.Count - 1].Control;
                int contentHeight = lastControl.Bottom + lastControl.Margin.Bottom + this.Padding.Bottom;
                this.Height = ItemHeight * MaximumVisibleItems;

                // Position the scroll bar.
                vScrollBar.Visible = true;
                // The bar is inset one pixel from the right, top and bottom edges of the window.
                vScrollBar.Left = this.Width - vScrollBar.Width - 1;
                vScrollBar.Top = 1;
                vScrollBar.Height = this.Height - 2;

                // Calculate the height of a visible row, set the large change accordingly.
                vScrollBar.LargeChange = ItemHeight;

                // Calculate the missing height, set the maximum accordingly.
                vScrollBar.Maximum = contentHeight - this.Height + vScrollBar.LargeChange;

                // Set the current value to 0.
                vScrollBar.Value = 0;
            }
            else
            {// Hide the scroll bar.
                vScrollBar.Visible = false;
            }

            // Position this window sensibly within the desktop.
            Rectangle workingArea = Screen.GetWorkingArea(this);

            // Only the bottom edge is checked. If the window runs below the working area, it moves
            // up by its own height plus one row; for example, Height 80 and ItemHeight 20 lift it
            // 100 pixels.
            if (this.Bottom > workingArea.Bottom)
            {
                this.Top -= this.Height + ItemHeight;
            }
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {// Closes the popup if the user hits the escape key.
            // Handling Escape here catches it whichever child control has focus. Returning true
            // marks the key as used; every other key goes on to the base form.
            switch (keyData)
            {
                case Keys.Escape:

                    this.Close();

                    return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Wheel scrolling applies only when the bar is shown. Each wheel event moves one
            // ItemHeight whatever the size of Delta, and a positive Delta scrolls up.
            if (vScrollBar.Visible)
            {
                // Get the scroll value.
                int newValue = this.ItemHeight;

                // If the mouse wheel has been scrolled up, invert the value.
                if (e.Delta > 0)
                {
                    newValue = -newValue;
                }

                // Check that we have not scrolled past the minimum.
                if (vScrollBar.Value + newValue < vScrollBar.Minimum)
                {
                    // Clamps at the top. For example, with Value 10 and a step of -20, the step
                    // becomes -10, so Value lands exactly on Minimum.
                    newValue = vScrollBar.Minimum - vScrollBar.Value;
                }

                // Check that we have not scrolled past the maximum.
                if ((vScrollBar.Value + newValue + this.ItemHeight) >= vScrollBar.Maximum)
                {
                    newValue = vScrollBar.Maximum - vScrollBar.Value - newValue;
                }

                // Move the control.
                vScrollBar.Value += newValue;

                // Move all the controls.
                foreach (PopupMenuItem menuItem in Items)
                {
                    // Controls move opposite to the bar value, so that raising Value by 20 shifts
                    // every item 20 pixels up.
                    menuItem.Control.Top -= newValue;
                }
            }
        }

        #endregion Overrides

        #region Scroll Methods

        private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            // Scrolls by the change in bar value rather than the value itself, because the
            // controls already carry the earlier offset; for example, going from 20 to 40 moves
            // the items up by 20.
            ScrollContents(e.NewValue - e.OldValue);
        }

        private void ScrollContents(int value)
        {
            // Move all the scroll-able controls.
            foreach (PopupMenuItem menuItem in Items)
            {
                // A positive value moves items up and a negative value moves them down; the caller
                // must keep vScrollBar.Value in step with the same amount.
                menuItem.Control.Top -= value;
            }
        }

        private void EnsureItemVisible(PopupMenuItem item)
        {
            // If the item's bottom reaches the window height, contents scroll down by the
            // overflow. For example, Bottom 95 in a window of Height 80 moves items up 15 and
            // raises the bar value by 15. An item above the top instead gets the negative Top as
            // its offset, which scrolls back up.
            if (item.Control.Bottom >= this.Height)
            {
                int scrollValue = 0;
                scrollValue = item.Control.Bottom - this.Height;

                ScrollContents(scrollValue);

                this.vScrollBar.Value += scrollValue;
            }
            else if (item.Control.Top < 0)
            {
                int scrollValue = 0;
                // Top is negative here, so the offset is negative. For example, Top -12 moves
                // every item 12 pixels down and lowers the bar value by 12.
                scrollValue = item.Control.Top;

                ScrollContents(scrollValue);

                this.vScrollBar.Value += scrollValue;
            }
        }
        #endregion Scroll Methods

        #region Component Designer generated code

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Shown only when the item count exceeds MaximumVisibleItems; OnLoad sets its position,
        /// size and range.
        /// </summary>
        private System.Windows.Forms.VScrollBar vScrollBar;

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            // Designer-created components are released only on an explicit Dispose, not during
            // finalisation.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.vScrollBar = new System.Windows.Forms.VScrollBar();
            this.SuspendLayout();
            // 
            // vScrollBar
            // 
            this.vScrollBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.vScrollBar.Location = new System.Drawing.Point(275, 0);
            this.vScrollBar.Name = "vScrollBar";
            this.vScrollBar.Size = new System.Drawing.Size(17, 266);
            this.vScrollBar.TabIndex = 0;
            this.vScrollBar.Scroll += new System.Windows.Forms.ScrollEventHandler(this.vScrollBar_Scroll);
            // 
            // PopupMenu
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(99)))), ((int)(((byte)(129)))), ((int)(((byte)(219)))));
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.vScrollBar);
            this.CornerRadius = 0;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PopupMenu";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.ResumeLayout(false);

        }

        #endregion
    }
}
