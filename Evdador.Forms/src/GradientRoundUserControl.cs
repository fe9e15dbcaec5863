#region Using Directives

using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

#endregion

namespace Evdador.Forms
{
	/// <summary>
	/// 	<para>A user control with round corners.</para>
	/// </summary>
	[ToolboxBitmap(typeof (GradientRoundUserControl), "GradientRoundUserControl.bmp")]
	[ToolboxItem(true)]
	public class GradientRoundUserControl : RoundUserControl
	{
		#region Attributes

		#region BackColor2

		private Color m_backColor2 = Color.FromKnownColor(KnownColor.Control);

		/// <summary>
		/// 	<para>Gets or Sets the secondary background color of the component.</para>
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

		#region GradientInterpolation

		private ColorBlend m_gradientInterpolation;

		/// <summary>
		/// 	<para>Gets or Sets the interpolation mapping for the gradient colors.</para>
		/// </summary>
		[Browsable(false)]
		public ColorBlend GradientInterpolation
		{
			get { return m_gradientInterpolation; }
			// Assigning a new blend does not invalidate, so the control must be repainted before
			// it shows.
			set { m_gradientInterpolation = value; }
		}

		#endregion

		#endregion

		#region Operations

		/// <summary>
		/// 	<para>Paints the background color of the user control.</para>
		/// </summary>
		/// <param name="graphics">The graphics object to be used for painting.</param>
		/// <param name="path">The path to be used for painting</param>
		protected override void PaintBackgroundColor(Graphics graphics, GraphicsPath path)
		{
			// When both colors match, a gradient is pointless, so the base solid fill is used
			// instead.
			if (BackColor == BackColor2) {
				base.PaintBackgroundColor(graphics, path);
				return;
			}
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;
			// The brush spans ClientRectangle while the fill follows the rounded path, so the
			// gradient ends sit at the control's corners, not at the curve.
			using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, BackColor, BackColor2, LinearGradientMode)) {
				// A set ColorBlend overrides BackColor and BackColor2 for the gradient; it is
				// skipped when both colors are equal, because the early return above comes first.
				if (GradientInterpolation != null)
					brush.InterpolationColors = GradientInterpolation;

				graphics.FillPath(brush, path);
			}
		}

		#endregion
	}
}
