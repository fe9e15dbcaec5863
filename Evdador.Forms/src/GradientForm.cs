/*
 * Paints a form's background as a two-color linear gradient, or a multi-color blend when one is
 * set, tiles any background image over it, and draws a one-pixel border. The appearance properties
 * store their values and invalidate. All drawing happens in OnPaintBackground, which runs the
 * background painters and then the border so the border sits on top. The virtual painting methods
 * let a subclass replace one stage without redoing the others.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Evdador.Forms
{
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(GradientForm), "GradientForm.bmp")]
	public class GradientForm : Form
	{
		private LinearGradientMode m_linearGradientMode = LinearGradientMode.ForwardDiagonal;
		private Color m_backColor2 = Color.FromKnownColor(KnownColor.Control);
		private Color m_borderColor = Color.Black;
		private BorderStyle m_borderStyle = BorderStyle.FixedSingle;
		private ColorBlend m_gradientInterpolation;

		public GradientForm()
		{
			// Buffering avoids flicker while the full-client gradient is repainted on every
			// resize.
			DoubleBuffered = true;
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("The second background color of the component.")]
		[DefaultValue(typeof(Color), "Control")]
		public Color BackColor2
		{
			get { return m_backColor2; }
			set
			{
				if (m_backColor2 != value)
				{
					m_backColor2 = value;
					Invalidate();
				}

				Invalidate();
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("The direction of the gradient to apply.")]
		[DefaultValue(typeof(LinearGradientMode), "ForwardDiagonal")]
		public LinearGradientMode LinearGradientMode
		{
			get { return m_linearGradientMode; }
			set
			{
				if (m_linearGradientMode != value)
				{
					m_linearGradientMode = value;
					Invalidate();
				}

				Invalidate();
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Indicates whether the form should have a border.")]
		[DefaultValue(typeof(BorderStyle), "FixedSingle")]
		public BorderStyle BorderStyle
		{
			get { return m_borderStyle; }
			set
			{
				if (m_borderStyle == value)
					return;
				// Only the two flat styles are accepted; any other value throws ArgumentException
				// and leaves the current style unchanged.
				switch (value)
				{
					case BorderStyle.None:
					case BorderStyle.FixedSingle:
						m_borderStyle = value;
						Invalidate();
						break;

					default:
						throw new ArgumentException("Only BorderStyle.None and BorderStyle.FixedSingle are valid options for this control.");
				}
			}
		}

		[Browsable(true)]
		[Category("Appearance")]
		[Description("Specifies the color of the border.")]
		[DefaultValue(typeof(Color), "Black")]
		[RefreshProperties(RefreshProperties.Repaint)]
		public Color BorderColor
		{
			get { return m_borderColor; }
			set
			{
				m_borderColor = value;
				Invalidate();
			}
		}

		[Browsable(false)]
		[DefaultValue(null)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ColorBlend GradientInterpolation
		{
			// Read on each background paint; when not null, its colors and positions replace the
			// BackColor-to-BackColor2 pair.
			get { return m_gradientInterpolation; }
			set { m_gradientInterpolation = value; }
		}

		protected virtual void PaintBackground(Graphics graphics)
		{
			PaintBackgroundColor(graphics);
			PaintBackgroundImage(graphics);
		}

		protected virtual void PaintBackgroundColor(Graphics graphics)
		{
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;
			// The brush spans the client rectangle, so the gradient always stretches from edge to
			// edge at the current size.
			using (LinearGradientBrush linearBrush = new LinearGradientBrush(ClientRectangle, this.BackColor, BackColor2, LinearGradientMode))
			{
				if (GradientInterpolation != null)
					linearBrush.InterpolationColors = GradientInterpolation;

				graphics.FillRectangle(linearBrush, ClientRectangle);
			}
		}

		protected virtual void PaintBackgroundImage(Graphics graphics)
		{
			if (BackgroundImage != null)
			{
				// TextureBrush tiles the image across the whole client area, on top of the
				// gradient.
				using (TextureBrush textureBrush = new TextureBrush(BackgroundImage))
				{
					graphics.FillRectangle(textureBrush, ClientRectangle);
				}
			}
		}

		protected virtual void PaintBorder(Graphics graphics)
		{
			if (BorderStyle == BorderStyle.FixedSingle)
			{
				using (Pen borderPen = new Pen(BorderColor))
				{
					Rectangle rect = ClientRectangle;
					// DrawRectangle strokes one pixel past Width and Height, so a 300x200 client
					// gets a 299x199 rectangle whose right and bottom edges land on pixels 299 and
					// 199, still inside.
					rect.Width -= 1;
					rect.Height -= 1;
					graphics.DrawRectangle(borderPen, rect);
				}
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The base method is not called; the gradient covers the whole client area instead,
			// and the border is drawn last on top of it.
			PaintBackground(e.Graphics);
			PaintBorder(e.Graphics);
		}

		protected override void OnSizeChanged(System.EventArgs e)
		{
			base.OnSizeChanged(e);

			// Update makes the invalidated form repaint at once, so the gradient is redrawn at the
			// new size during the resize.
			Invalidate();
			Update();
		}
	}
}
