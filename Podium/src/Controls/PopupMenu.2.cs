/*
 * Base class for borderless pop-up menus that show their items in one scrollable column. On load,
 * a subclass fills Items through OnAddItems. An empty list closes the form; otherwise
 * OnArrangeItems stacks and sizes the items, and beyond MaximumVisibleItems the form is shortened
 * and the scroll bar shown. Scrolling moves each item control's Top, so item positions and the
 * scroll bar's Value must change together. Shared colour-change events are dispatched to per-area
 * update hooks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
	internal abstract partial class PopupMenu : Evdador.Forms.RoundForm
	{
		#region Constructor
		public PopupMenu()
		{
			InitializeComponent();
			ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(this.OnApplicationColoursChanged);
		}
		#endregion

		#region ItemClicked
		public event PopupMenuItemClickedEventHandler ItemClicked;
		#endregion
		#region Items
		private List<PopupMenuItem> m_items = new List<PopupMenuItem>();
		protected List<PopupMenuItem> Items
		{
			get
			{
				return this.m_items;
			}
		}
		#endregion
		#region ItemHeight
		private int m_itemHeight;
		public int ItemHeight
		{
			get
			{
				return this.m_itemHeight;
			}
			set
			{
				this.m_itemHeight = value;
			}
		}
		#endregion
		#region MaximumVisibleItems
		private int m_maximumVisibleItems = 4;
		public int MaximumVisibleItems
		{
			get
			{
				return this.m_maximumVisibleItems;
			}
			set
			{
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException();
				}

				this.m_maximumVisibleItems = value;
			}
		}
		#endregion

		protected abstract void OnAddItems();

		/// <summary>
		/// Items go down the left edge, each one starting below the lowest bottom seen so far. For
		/// example, with no padding or margins and ItemHeight 20, three items get tops 0, 20 and 40
		/// and the form is 60 high. Each control is added to the form here.
		/// </summary>
		protected virtual void OnArrangeItems()
		{
			int maximumWidth = 0;
			int maximumHeight = 0;
			int left = this.Padding.Left;
			int top = this.Padding.Top;
			foreach(PopupMenuItem item in this.Items)
			{
				left += item.Control.Margin.Left;
				top += item.Control.Margin.Top;
				item.Control.Left = left;
				item.Control.Top = top;
				item.Control.Height = this.ItemHeight;
				maximumWidth = Math.Max(left + item.Control.Width + item.Control.Margin.Horizontal, maximumWidth);
				maximumHeight = Math.Max(top + item.Control.Height + item.Control.Margin.Vertical, maximumHeight);
				this.Controls.Add(item.Control);
				left = this.Padding.Left;
				top = maximumHeight;
			}

			this.Width = maximumWidth + this.Padding.Right;
			this.Height = maximumHeight + this.Padding.Bottom;
		}

		/// <summary>
		/// Raises ItemClicked with this menu as the sender; nothing happens if no handler is
		/// attached.
		/// </summary>
		public void ClickItem(PopupMenuItem item)
		{
			this.OnItemClicked(new PopupMenuItemClickedEventArgs(item));
		}

		protected virtual void OnItemClicked(PopupMenuItemClickedEventArgs e)
		{
			if (this.ItemClicked != null)
			{
				this.ItemClicked(this, e);
			}
		}

		protected virtual void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
			if(e.ApplicationChanged)
			{
				this.OnUpdateApplicationColours();
			}

			if(e.ToolStripChanged)
			{
				this.OnUpdateToolStripColours();
			}

			if(e.BorderChanged)
			{
				this.OnUpdateBorderColours();
			}
		}

		protected virtual void OnUpdateApplicationColours()
		{
		}

		protected virtual void OnUpdateToolStripColours()
		{
		}

		protected virtual void OnUpdateBorderColours()
		{
			this.BorderColor = ApplicationColours.Instance.BorderNormal;
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			this.OnAddItems();
			// With no items there is nothing to show, so the menu closes before any arranging.
			if(this.Items.Count == 0)
			{
				this.Close();
			}
			else
			{
				this.OnArrangeItems();
				if(this.Items.Count > this.MaximumVisibleItems)
				{
					// The width grows by the scroll bar's width plus one pixel, and the bar is
					// then placed one pixel in from the right edge.
					this.Width = this.Width + this.vScrollBar.Width + 1;
					// The full stacked height is read before the form is shortened, because the
					// scroll range below needs it.
					int contentHeight = this.Height;
					int itemMarginTop = this.Items[0].Control.Margin.Top;
					int itemMarginVertical = this.Items[0].Control.Margin.Vertical;
					// The visible height uses the first item's margins for every row.
					this.Height = (this.ItemHeight + itemMarginTop + itemMarginVertical) * this.MaximumVisibleItems;
					this.vScrollBar.Visible = true;
					this.vScrollBar.Left = this.Width - this.vScrollBar.Width - 1;
					this.vScrollBar.Top = 1;
					this.vScrollBar.Height = this.Height - 2;
					this.vScrollBar.LargeChange = this.ItemHeight;
					// Example: with 10 items, 4 visible, ItemHeight 20 and no margins or padding,
					// Maximum = 120 + 20 = 140. Scrolling tops out at Maximum − LargeChange + 1 = 121,
					// which is enough to reveal the 120 pixels of hidden items.
					this.vScrollBar.Maximum = (contentHeight - this.Height) + this.vScrollBar.LargeChange;
					this.vScrollBar.Value = 0;
				}
				else
				{
					this.vScrollBar.Visible = false;
				}

				Rectangle screen = Screen.GetWorkingArea(this);

				if (this.Bottom > screen.Bottom)
				{
					// If the form would run past the bottom of the working area, it moves up by
					// its own height plus one item height.
					this.Top = this.Top - this.Height - this.ItemHeight;
				}
			}
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if(this.vScrollBar.Visible)
			{
				// Wheel up (positive delta) scrolls one item toward the top, clamped at Minimum,
				// and items then move by the opposite of the change. For example, Value 20 with
				// ItemHeight 20 becomes Value 0, and every item moves 20 pixels lower.
				int change = this.ItemHeight;
				if(e.Delta > 0)
				{
					change = -change;
				}

				if(this.vScrollBar.Value + change < this.vScrollBar.Minimum)
				{
					change = this.vScrollBar.Minimum - this.vScrollBar.Value;
				}
				if(this.vScrollBar.Value + change + this.ItemHeight >= this.vScrollBar.Maximum)
				{
					change = this.vScrollBar.Maximum - this.vScrollBar.Value - change;
				}

                this.vScrollBar.Value = this.vScrollBar.Value + change;
				foreach(PopupMenuItem popupMenuItem in this.Items)
				{
					popupMenuItem.Control.Top -= change;
				}
			}
		}

		private void vScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			// Items shift by the thumb's movement, which keeps each item's offset from its
			// arranged position equal to minus the scroll value.
			foreach(PopupMenuItem popupMenuItem in this.Items)
			{
				popupMenuItem.Control.Top -= (e.NewValue - e.OldValue);
			}
		}
	}
}
