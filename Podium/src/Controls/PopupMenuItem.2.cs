/*
 * PopupMenuItem wraps a GradientTextButton as one entry of a popup menu and keeps the button's
 * font and colours in step with the application-wide font and colour singletons. The constructor
 * configures the button, applies the current font and subscribes to change events. A click hands
 * the item to its parent PopupMenu. Colour changes are split by flag into three virtual hooks that
 * subclasses can override, and Object carries a payload the menu can read back from the clicked
 * item.
 */
using System;
using System.Windows.Forms;
using Evdador.Forms;
using System.Drawing;

namespace Evdador.Podium.Controls
{

	internal class PopupMenuItem
	{
		#region Protected Instance Variables

		/// <summary>
		/// The payload is stored and returned only; this class never reads it itself.
		/// </summary>
		protected object m_object;

		#endregion

		#region Public Constructor

		public PopupMenuItem()
		{
			InitialiseComponent();
			// The handlers are attached to application-wide singletons and detached when the
			// button is disposed.
			ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
			ApplicationFonts.Instance.FontChanged += new EventHandler(ApplicationFonts_FontChanged);
			m_textButton.Disposed += TextButton_Disposed;
		}

		#endregion
		#region Public Properties

		/// <summary>
		/// The control's parent must be a PopupMenu by the time it is clicked, because
		/// TextButton_Click casts the parent to that type.
		/// </summary>
		public virtual Control Control
		{
			get
			{
				return m_textButton;
			}
		}

		public virtual string Text
		{
			get
			{
				return m_textButton.Text;
			}
			set
			{
				m_textButton.Text = value;
			}
		}

		public virtual Object Object
		{
			get
			{
				return m_object;
			}
			set
			{
				m_object = value;
			}
		}

		#endregion
		#region Protected Instance Variables

		/// <summary>
		/// The field initializer runs before the constructor body, so the button already exists
		/// when InitialiseComponent configures it.
		/// </summary>
		protected GradientTextButton m_textButton = new GradientTextButton();

		#endregion
		#region Protected Methods

		/// <summary>
		/// The normal, hover and pressed states all get the same application font, so the text does
		/// not change size on hover or press.
		/// </summary>
		protected virtual void OnApplicationFontChanged(System.EventArgs e)
		{
			m_textButton.Font = ApplicationFonts.Instance.Font;
			m_textButton.HoverFont = ApplicationFonts.Instance.Font;
			m_textButton.PressedFont = ApplicationFonts.Instance.Font;
		}

		#endregion
		#region Private Event Handlers

		private void ApplicationFonts_FontChanged(object sender, EventArgs e)
		{
			OnApplicationFontChanged(e);
		}

		private void TextButton_Disposed(object sender, EventArgs e)
		{
			ApplicationColours.Instance.ApplicationColoursChanged -= new ApplicationColoursChangedEventHandler(OnApplicationColoursChanged);
			ApplicationFonts.Instance.FontChanged -= new EventHandler(ApplicationFonts_FontChanged);
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Size is fixed at 100 by 32 with AutoSize off. Only the font is applied here; colours
		/// stay at their defaults until a colour change or RefreshColours.
		/// </summary>
		private void InitialiseComponent()
		{
			m_textButton.AutoSize = false;
			m_textButton.BorderStyle = BorderStyle.FixedSingle;
			m_textButton.Size = new Size(100, 32);
			m_textButton.Margin = new Padding(0);

			m_textButton.Click += TextButton_Click;
			m_textButton.Name = "textButton";

			OnApplicationFontChanged(EventArgs.Empty);
		}

		/// <summary>
		/// All three flags are passed as true, so every colour hook runs. This makes it the way to
		/// apply the current colours to a new item.
		/// </summary>
		public void RefreshColours()
		{
			OnApplicationColoursChanged(this, new ApplicationColoursChangedEventArgs(true, true, true));
		}

		#endregion
		#region Private Event Handlers

		private void TextButton_Click(object sender, EventArgs e)
		{
			PopupMenu popupMenu = (PopupMenu)this.Control.Parent;
			popupMenu.ClickItem(this);
		}

		/// <summary>
		/// Hooks run in application, tool strip, border order. Both later hooks set the same shadow
		/// colours, so running both leaves the shadows unchanged.
		/// </summary>
		protected virtual void OnApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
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

		/// <summary>
		/// This hook does nothing here and is left for subclasses to fill in.
		/// </summary>
		protected virtual void OnUpdateApplicationColours()
		{
		}

		/// <summary>
		/// Each gradient runs from a lighter to a darker tone, and on hover the pair shifts one
		/// step lighter.
		/// </summary>
		protected virtual void OnUpdateToolStripColours()
		{
			m_textButton.BackColor = ApplicationColours.Instance.ToolStripLight;
			m_textButton.BackColor2 = ApplicationColours.Instance.ToolStripNormal;
			m_textButton.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
			m_textButton.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
			m_textButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
			m_textButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
			m_textButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
		}

		protected virtual void OnUpdateBorderColours()
		{
			m_textButton.ForeColor = ApplicationColours.Instance.TextColour;
			m_textButton.HoverForeColor = ApplicationColours.Instance.TextHoverColour;
			m_textButton.PressedForeColor = ApplicationColours.Instance.TextPressedColour;
			m_textButton.ShadowColor = ApplicationColours.Instance.TextShadowColour;
			m_textButton.HoverShadowColor = ApplicationColours.Instance.TextShadowHoverColour;
			m_textButton.PressedShadowColor = ApplicationColours.Instance.TextShadowPressedColour;
			m_textButton.PressedBackColor = ApplicationColours.Instance.BorderLight;
			m_textButton.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
			m_textButton.BorderColor = ApplicationColours.Instance.BorderNormal;
			m_textButton.HoverBorderColor = ApplicationColours.Instance.BorderNormal;
			m_textButton.PressedBorderColor = ApplicationColours.Instance.BorderNormal;
		}

		#endregion
	}

}
