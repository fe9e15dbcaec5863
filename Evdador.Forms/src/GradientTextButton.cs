#region Using Directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

#endregion

namespace Evdador.Forms
{
	/// <summary>
	/// 	<para>
	/// 		An nearly rectangular button with a single-color gradient background and a single-color line border.
	/// 		Also features three images that are displayed based on the current state of the button.
	/// 		Be sure to examine the supported properties/events as some inherited properties
	/// 		do not apply to this user control.
	/// 	</para>
	/// </summary>
	[ToolboxBitmap(typeof (GradientTextButton), "GradientTextButton.bmp")]
	[ToolboxItem(true)]
	public class GradientTextButton : TextButton
	{
		#region Constructors

		/// <summary>
		/// 	<para>
		/// 		Initializes a new instance of the GradientTextButton class.
		/// 	</para>
		/// </summary>
		public GradientTextButton() : base() {}

		#endregion

		#region Attributes

		#region BackColor2

		private Color m_backColor2 = Color.FromKnownColor(KnownColor.Control);

		/// <summary>
		/// 	<para>Gets or Sets the secondary background color of the button.</para>
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof (Color), "Control")]
		[Description("The second background color of the component.")]
		[Browsable(true)]
		public Color BackColor2
		{
			get { return m_backColor2; }
			set
			{
				if (m_backColor2 != value) {
					m_backColor2 = value;
					Invalidate();
				}

				Invalidate();
			}
		}

		#endregion

		#region HoverBackColor2

		private Color m_hoverBackColor2 = Color.FromKnownColor(KnownColor.Control);

		/// <summary>
		/// 	<para>Gets or Sets the secondary background color of the button when hovering.</para>
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof (Color), "Control")]
		[Description("The second background color when the mouse is over the button.")]
		[Browsable(true)]
		public Color HoverBackColor2
		{
			// An empty hover color falls back to BackColor2, so a state color left unset follows
			// the normal secondary color.
			get { return m_hoverBackColor2 == Color.Empty ? BackColor2 : m_hoverBackColor2; }
			set
			{
				if (m_hoverBackColor2 != value) {
					m_hoverBackColor2 = value;
					// Setting Empty stores the current BackColor2 instead of Empty, so later
					// changes to BackColor2 are not picked up by this state.
					if (m_hoverBackColor2 == Color.Empty)
						m_hoverBackColor2 = BackColor2;

					Invalidate();
				}

				Invalidate();
			}
		}

		#endregion

		#region PressedBackColor2

		private Color m_pressedBackColor2 = Color.FromKnownColor(KnownColor.Control);

		/// <summary>
		/// 	<para>Gets or Sets the secondary background color of the button when pressed.</para>
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof (Color), "Control")]
		[Description("The second background color when the button has been pressed.")]
		[Browsable(true)]
		public Color PressedBackColor2
		{
			get { return m_pressedBackColor2 == Color.Empty ? BackColor2 : m_pressedBackColor2; }
			set
			{
				if (m_pressedBackColor2 != value) {
					m_pressedBackColor2 = value;
					// As with the hover color, Empty is replaced by the BackColor2 value at the
					// moment of setting.
					if (m_pressedBackColor2 == Color.Empty)
						m_pressedBackColor2 = BackColor2;

					Invalidate();
				}

				Invalidate();
			}
		}

		#endregion

		#region LinearGradientMode

		private LinearGradientMode m_linearGradientMode = LinearGradientMode.ForwardDiagonal;

		/// <summary>
		/// 	<para>Gets or Sets the direction used when applying the color gradient.</para>
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(typeof (LinearGradientMode), "ForwardDiagonal")]
		[Description("The direction of the gradient to apply.")]
		[Browsable(true)]
		public LinearGradientMode LinearGradientMode
		{
			get { return m_linearGradientMode; }
			set
			{
				if (m_linearGradientMode != value) {
					m_linearGradientMode = value;
					Invalidate();
				}

				Invalidate();
			}
		}

		#endregion

		#region ClientRectangleForDrawing

		/// <summary>
		/// 	<para>Gets the region in which this button is to be drawn including its border.</para>
		/// </summary>
		[Browsable(false)]
		protected Rectangle ClientRectangleForDrawing
		{
			get
			{
				// The area is one pixel larger, up and to the left of ClientRectangle; the
				// painting methods in this class use ClientRectangle directly.
				Rectangle area = ClientRectangle;
				area.X -= 1;
				area.Y -= 1;
				area.Width += 1;
				area.Height += 1;

				return area;
			}
		}

		#endregion

		#region GradientInterpolation

		private ColorBlend m_gradientInterpolation;

		/// <summary>
		/// 	<para>Gets or Sets the interpolation mapping for the gradient colors.</para>
		/// </summary>
		[Browsable(false)]
		public ColorBlend GradientInterpolation
		{
			// Changing the blend does not invalidate, so a new value shows only at the next
			// repaint.
			get { return m_gradientInterpolation; }
			set { m_gradientInterpolation = value; }
		}

		#endregion

		#endregion

		#region Operations

		/// <summary>
		/// 	<para>Gets the current secondary background color based on the state of the button.</para>
		/// </summary>
		/// <returns>The secondary background color based on the state of the button.</returns>
		protected Color GetCurrentBackColor2()
		{
			// Empty is returned for any state outside the three handled cases.
			Color color = Color.Empty;

			switch (State) {
			case DisplayState.Normal:
				{
					color = BackColor2;
					break;
				}
			case DisplayState.Hover:
				{
					color = HoverBackColor2;
					break;
				}
			case DisplayState.Pressed:
				{
					color = PressedBackColor2;
					break;
				}
			}

			return color;
		}

		/// <summary>
		/// 	<para>Paints the background of the button.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		protected override void PaintBackground(Graphics graphics)
		{
			PaintBackgroundColor(graphics);
			PaintBackgroundImage(graphics);
		}

		/// <summary>
		/// 	<para>Paints the background color of the button.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		protected virtual void PaintBackgroundColor(Graphics graphics)
		{
			// The gradient uses the state colors for both ends, so hover and press change the
			// whole gradient. When a ColorBlend is set, its colors and positions replace the two
			// end colors.
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;

			using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, GetCurrentBackColor(), GetCurrentBackColor2(), LinearGradientMode)) {
				if (GradientInterpolation != null)
					brush.InterpolationColors = GradientInterpolation;

				graphics.FillRectangle(brush, ClientRectangle);
			}
		}

		/// <summary>
		/// 	<para>Paints the background image of the component.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		protected virtual void PaintBackgroundImage(Graphics graphics)
		{
			if (BackgroundImage != null) {
				using (TextureBrush brush = new TextureBrush(BackgroundImage)) {
					// The texture brush is drawn over the gradient, so an opaque image hides the
					// gradient completely.
					graphics.FillRectangle(brush, ClientRectangle);
				}
			}
		}

		/// <summary>
		/// 	<para>Paints the border of the button.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		protected override void PaintBorder(Graphics graphics)
		{
			if (BorderStyle != BorderStyle.FixedSingle) {
				return;
			}

			using (Pen pen = new Pen(GetCurrentBorderColor())) {
				Rectangle rect = ClientRectangle;
				// DrawRectangle covers Width+1 by Height+1 pixels, so shrinking by one keeps the
				// right and bottom edges inside the control.
				rect.Width -= 1;
				rect.Height -= 1;

				graphics.DrawRectangle(pen, rect);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// 	<para>Handles the paint background event.</para>
		/// </summary>
		/// <param name="e">Information about the paint background event.</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			PaintBackground(e.Graphics);
			PaintBorder(e.Graphics);
		}

		/// <summary>
		/// 	<para>Handle the change in size event.</para>
		/// </summary>
		/// <param name="e">Data about the change in size event.</param>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);

			// The gradient is sized to the client area, so any resize calls for a full repaint
			// right away.
			Invalidate();
			Update();
		}

		#endregion
	}
}
