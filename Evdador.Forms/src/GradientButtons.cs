/*
 * Extends an image button with two-color linear gradient backgrounds, and adds an elliptical
 * variant. Each visual state (normal, hover, pressed and disabled) has its own second color,
 * chosen by GetCurrentBackColor2 and paired with the base class's current first color when
 * PaintBackground builds the brush. The elliptical subclass clips the control to an ellipse
 * through its Region, which is rebuilt on every resize. Before filling that ellipse, it paints the
 * parent's background beneath it so the corners outside the ellipse show the parent. Property
 * setters and resizes end in Invalidate, so the next paint reads the latest values.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;

namespace Evdador.Forms
{
	#region GradientImageButton class

	/// <summary>
	/// Represents a custom button control that supports colored color gradients, as well as image and
	/// text display.
	/// Display characteristics are specificable based on the state of the button - normal, pressed, hovered, and disabled.
	/// </summary>
	[ToolboxBitmap(typeof(GradientImageButton), "GradientImageButton.bmp")]
	[ToolboxItem(true)]
	public class GradientImageButton : ImageButton
	{
		#region Member Declarations

		/// <summary>
		/// The default direction runs from top-left to bottom-right.
		/// </summary>
		private LinearGradientMode m_linearGradientMode = LinearGradientMode.ForwardDiagonal;
		/// <summary>
		/// An Empty second color means unset; the state-specific getters then fall back to
		/// BackColor2.
		/// </summary>
		private Color m_backColor2 = Color.Empty;
		private Color m_hoverBackColor2 = Color.Empty;
		private Color m_pressedBackColor2 = Color.Empty;
		private Color m_disabledBackColor2 = Color.Empty;
		/// <summary>
		/// This is null unless assigned; when set, PaintBackground replaces the brush's plain
		/// two-color blend with this multi-stop blend.
		/// </summary>
		private ColorBlend m_gradientInterpolation;

		#endregion

		#region Properties

		/// <summary>
		/// Gets/sets the second background color of the button, used in conjunction with <b>BackColor</b> to create a gradient.
		/// </summary>
		[Browsable(true), DefaultValue(typeof(Color), "Control"), Category("Appearance")]
		[Description("The second background color of the component.")]
		public Color BackColor2
		{
			get
			{
				return m_backColor2;
			}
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

		/// <summary>
		/// Gets/sets the second background color of the button when the mouse is hovering over the icon, used in conjunction with <b>HoverBackColor</b>.
		/// </summary>
		[Browsable(true), DefaultValue(typeof(Color), "Control"), Category("Appearance")]
		[Description("The second background color when the mouse is over the button.")]
		public Color HoverBackColor2
		{
			// While the field is Empty, the hover color tracks BackColor2, so changing BackColor2
			// also changes the hover gradient.
			get
			{
				if (m_hoverBackColor2 == Color.Empty)
					return BackColor2;
				else
					return m_hoverBackColor2;
			}
			set
			{
				if (m_hoverBackColor2 != value)
				{
					m_hoverBackColor2 = value;
					// Assigning Empty stores the current BackColor2 instead, so the hover color is
					// fixed at that value and no longer follows later BackColor2 changes, unless
					// BackColor2 itself was Empty at that moment. The pressed and disabled setters
					// behave the same way.
					if (m_hoverBackColor2 == Color.Empty) m_hoverBackColor2 = BackColor2;
					Invalidate();
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Gets/sets the second background color of the button when the left mouse button is down, used in conjunction with <b>PressedBackColor</b>..
		/// </summary>
		[Browsable(true), DefaultValue(typeof(Color), "Control"), Category("Appearance")]
		[Description("The second background color when the button has been pressed.")]
		public Color PressedBackColor2
		{
			get
			{
				if (m_pressedBackColor2 == Color.Empty)
					return BackColor2;
				else
					return m_pressedBackColor2;
			}
			set
			{
				if (m_pressedBackColor2 != value)
				{
					m_pressedBackColor2 = value;
					if (m_pressedBackColor2 == Color.Empty) m_pressedBackColor2 = BackColor2;
					Invalidate();
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Gets/sets the second background color of the button when it is disabled, used in conjunction with<b>DisabledBackColor</b>.
		/// </summary>
		[Browsable(true), DefaultValue(typeof(Color), "ControlDarkDark"), Category("Appearance")]
		[Description("The second background color when the button is disabled.")]
		public Color DisabledBackColor2
		{
			get
			{
				if (m_disabledBackColor2 == Color.Empty)
					return BackColor2;
				else
					return m_disabledBackColor2;
			}
			set
			{
				if (m_disabledBackColor2 != value)
				{
					m_disabledBackColor2 = value;
					if (m_disabledBackColor2 == Color.Empty) m_disabledBackColor2 = BackColor2;
					Invalidate();
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Gets/sets the direction of the gradient to apply.
		/// </summary>
		[Browsable(true), DefaultValue(typeof(LinearGradientMode), "ForwardDiagonal"), Category("Appearance")]
		[Description("The direction of the gradient to apply.")]
		public LinearGradientMode LinearGradientMode
		{
			get
			{
				return m_linearGradientMode;
			}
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
		/// <summary>
		/// This is hidden from the property grid, and assigning it does not invalidate, so a new
		/// blend appears only on the next repaint.
		/// </summary>
		[Browsable(false)]
		public ColorBlend GradientInterpolation
		{
			get { return m_gradientInterpolation; }
			set { m_gradientInterpolation = value; }
		}
		protected Color GetCurrentBackColor2()
		{
			Color result = Color.Empty;

			// A non-empty DisabledText selects the disabled color whatever the State is. Otherwise
			// State picks the color, and any state other than Hover or Pressed uses BackColor2.
			if (DisabledText == string.Empty)
			{
				switch (State)
				{
					case DisplayState.Normal:
					default:
						result = BackColor2;
						break;
					case DisplayState.Hover:
						result = HoverBackColor2;
						break;
					case DisplayState.Pressed:
						result = PressedBackColor2;
						break;
				}
			}
			else
			{
				result = DisabledBackColor2;
			}

			return result;
		}
		protected override void PaintBackground(Graphics graphics)
		{
			// Painting is skipped when the client area has no width or height, since a gradient
			// brush cannot be built over an empty rectangle.
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;
			using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, GetCurrentBackColor(), GetCurrentBackColor2(), LinearGradientMode))
			{
				// ColorBlend positions run from 0 at the gradient start to 1 at its end; for
				// example, colors red, white and blue at 0, 0.5 and 1 put white in the middle.
				if (GradientInterpolation != null) brush.InterpolationColors = GradientInterpolation;
				graphics.FillRectangle(brush, ClientRectangle);
			};
		}
		#endregion
	}
	#endregion

	#region GradientEllipseImageButton Class

	/// <summary>
	/// Creates elliptical buttons, filled with gradients as specified.
	/// </summary>
	[ToolboxBitmap(typeof(GradientEllipseImageButton), "GradientEllipseImageButton.bmp")]
	[ToolboxItem(true)]
	public class GradientEllipseImageButton : Evdador.Forms.GradientImageButton
	{
		#region Properties

		[Browsable(false)]
		protected Rectangle ClientRectangleForDrawing
		{
			get
			{
				// The client area grows one pixel up and to the left; for example, a 100×40
				// control gives (-1,-1,101,41).
				Rectangle rectangle = ClientRectangle;
				rectangle.X -= 1;
				rectangle.Y -= 1;
				rectangle.Width += 1;
				rectangle.Height += 1;
				return rectangle;
			}
		}

		#endregion

		/// <summary>
		/// The clip ellipse uses the enlarged drawing rectangle, so it is one pixel larger than the
		/// painted ellipse, which PaintBackground insets again.
		/// </summary>
		protected Region CalculateControlRegion()
		{
			Rectangle bounds = ClientRectangleForDrawing;
			// Region copies the path's outline, so the path can be disposed afterwards.
			using (GraphicsPath path = GetGraphicsPathFromRectangle(bounds))
				return new Region(path);
		}

		protected GraphicsPath GetGraphicsPathFromRectangle(Rectangle area)
		{
			GraphicsPath path = new GraphicsPath();
			path.AddEllipse(area);
			return path;
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			// The old region is read before the new one is assigned and is disposed only
			// afterwards, so the control never holds a disposed region; the first resize finds it
			// null.
			Region oldRegion = Region;
			Region = CalculateControlRegion();
			if (oldRegion != null) oldRegion.Dispose();
			Invalidate();
		}
		protected virtual void PaintParentBackground(Graphics graphics)
		{
			if (graphics == null) throw new ArgumentNullException();
			GraphicsContainer state = graphics.BeginContainer();
			Rectangle rect = this.Bounds;
			// Shifting by minus the control's position makes the parent paint in its own
			// coordinates while the pixels land under this control; a control at (20,30) maps
			// parent point (20,30) to its own (0,0). The clip rectangle passed is Bounds, in
			// parent coordinates.
			graphics.TranslateTransform((float)-Left, (float)-Top);
			PaintEventArgs pea = new PaintEventArgs(graphics, rect);
			// The parent's background is painted first, then its foreground, the same order the
			// parent uses for itself.
			InvokePaintBackground(Parent, pea);
			InvokePaint(Parent, pea);
			// The transform is reset here, and EndContainer then restores the graphics state saved
			// by BeginContainer.
			graphics.ResetTransform();
			graphics.EndContainer(state);
		}
		/// <summary>
		/// Draws the given path antialiased in the current state's border color, then restores the
		/// caller's smoothing mode; it does nothing when BorderStyle is None.
		/// </summary>
		protected virtual void PaintBorder(Graphics graphics, GraphicsPath path)
		{
			if (BorderStyle == BorderStyle.None) return;
			SmoothingMode smooth = graphics.SmoothingMode;
			graphics.SmoothingMode = SmoothingMode.AntiAlias;

			using (Pen pen = new Pen(GetCurrentBorderColor()))
			{
				graphics.DrawPath(pen, path);
			}
			graphics.SmoothingMode = smooth;
		}
		protected override void PaintBackground(Graphics graphics)
		{
			// The parent is painted first, so the gradient ellipse lands on top and the area
			// outside it shows the parent.
			PaintParentBackground(graphics);
			if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
				return;
			using (LinearGradientBrush brush =
					   new LinearGradientBrush(ClientRectangle, GetCurrentBackColor(), GetCurrentBackColor2(), LinearGradientMode))
			{
				// Insetting by one pixel turns (-1,-1,101,41) into (0,0,99,39) for a 100×40
				// control, so the ellipse fits inside the client area. The brush still spans the
				// whole ClientRectangle, so the gradient's end colors fall at the control's
				// corners, outside the ellipse.
				Rectangle rect = ClientRectangleForDrawing;
				rect.Inflate(-1, -1);
				if (GradientInterpolation != null) brush.InterpolationColors = GradientInterpolation;
				using (GraphicsPath path = GetGraphicsPathFromRectangle(rect))
				{
					graphics.FillPath(brush, path);
				}
			}

		}
		/// <summary>
		/// This builds the same inset ellipse as PaintBackground, so the border outlines exactly
		/// the filled shape, and hands it to the path overload.
		/// </summary>
		protected override void PaintBorder(Graphics graphics)
		{
			if (BorderStyle == BorderStyle.None) return;
			Rectangle rect = ClientRectangleForDrawing;
			rect.Inflate(-1, -1);
			using (GraphicsPath path = GetGraphicsPathFromRectangle(rect))
				PaintBorder(graphics, path);
		}
	}
	#endregion
}
