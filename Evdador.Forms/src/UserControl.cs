/*
 * Replaces the native border of a user control with one painted in code. The constructor turns the
 * base border off, and OnPaintBackground paints BackColor, then any tiled BackgroundImage, then a
 * pen-drawn rectangle when BorderStyle is FixedSingle. Each border property invalidates on change
 * so the next paint uses it. Resizing forces an immediate full repaint so the border follows the
 * new edges.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Evdador.Forms
{
	[ToolboxBitmap( typeof( UserControl ), "UserControl.bmp" )]
	[ToolboxItem( true )]
	[Designer( "System.Windows.Forms.Design.ParentControlDesigner, System.Design",
	typeof( System.ComponentModel.Design.IDesigner ) )]
	public class UserControl : System.Windows.Forms.UserControl
	{
		private Color m_borderColor = Color.Black;
		/// <summary>
		/// Defaults to FixedSingle, so a new control shows the painted border while the native one
		/// is off.
		/// </summary>
		private System.Windows.Forms.BorderStyle m_borderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		private float m_borderWidth = 1.0F;

		#region Construction

		public UserControl()
		{
			this.DoubleBuffered = true;
			// Setting base.BorderStyle reaches the hidden base property; turning it off keeps a
			// native border from doubling the painted one.
			base.BorderStyle = BorderStyle.None;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Grows the client rectangle by one pixel up and left: a 100x50 client yields (-1, -1,
		/// 101, 51).
		/// </summary>
		[Browsable( false )]
		protected Rectangle ClientRectangleForDrawing
		{
			get
			{
				Rectangle clientRectangle = this.ClientRectangle;

				clientRectangle.X -= 1;
				clientRectangle.Y -= 1;
				clientRectangle.Width += 1;
				clientRectangle.Height += 1;

				return clientRectangle;
			}
		}

		[Description( "Indicates whether the control should have a border." )]
		[Browsable( true )]
		[DefaultValue( typeof( BorderStyle ), "FixedSingle" )]
		[Category( "Appearance" )]
		public BorderStyle BorderStyle
		{
			get
			{
				return m_borderStyle;
			}
			set
			{
				if( m_borderStyle == value )
					return;

				if( value != BorderStyle.None
				&& value != BorderStyle.FixedSingle )
					throw new ArgumentException( "Only BorderStyle.None and BorderStyle.FixedSingle are valid options for this control." );

				m_borderStyle = value;
				Invalidate();
			}
		}

		[Description( "Specifies the color of the border." )]
		[Category( "Appearance" )]
		[DefaultValue( typeof( Color ), "Black" )]
		[Browsable( true )]
		public Color BorderColor
		{
			get
			{
				if( m_borderColor == Color.Empty )
					return ForeColor;
				return m_borderColor;
			}
			set
			{
				if( m_borderColor == value )
					return;

				m_borderColor = value;
				if( m_borderColor == Color.Empty )
					m_borderColor = ForeColor;

				Invalidate();
			}
		}

		[Category( "Appearance" )]
		[Browsable( true )]
		[Description( "Specifies the thickness of the border." )]
		[DefaultValue( 1.0F )]
		public float BorderWidth
		{
			get
			{
				return m_borderWidth;
			}
			set
			{
				// Stored without checks and used as the pen width in PaintBorder.
				m_borderWidth = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Defaults to Solid, the zero value of DashStyle.
		/// </summary>
		private DashStyle m_borderDashStyle;
		[Browsable( true )]
		[Category( "Appearance" )]
		[Description( "Specifies the dash style of the border." )]
		[DefaultValue( typeof( DashStyle ), "Solid" )]
		public DashStyle BorderDashStyle
		{
			get
			{
				return m_borderDashStyle;
			}
			set
			{
				m_borderDashStyle = value;
				Invalidate();
			}
		}

		#endregion

		#region Drawing and painting

		/// <summary>
		/// The order matters: the image is painted over the color so transparent image areas show
		/// BackColor.
		/// </summary>
		protected virtual void PaintBackground( Graphics graphics )
		{
			PaintBackgroundColor( graphics );
			PaintBackgroundImage( graphics );
		}

		protected virtual void PaintBackgroundColor( Graphics graphics )
		{
			using( SolidBrush solidBrush = new SolidBrush( BackColor ) )
			{
				graphics.FillRectangle( solidBrush, ClientRectangle );
			}
		}

		protected virtual void PaintBackgroundImage( Graphics graphics )
		{
			if( BackgroundImage != null )
			{
				// The texture brush tiles the image from the origin; BackgroundImageLayout is not
				// consulted.
				using( TextureBrush textureBrush = new TextureBrush( BackgroundImage ) )
				{
					graphics.FillRectangle( textureBrush, ClientRectangle );
				}
			}
		}

		protected virtual void PaintBorder( Graphics graphics )
		{
			if( BorderStyle == BorderStyle.FixedSingle )
			{
				using( Pen pen = new Pen( BorderColor, BorderWidth ) )
				{
					pen.DashStyle = BorderDashStyle;

					// DrawRectangle covers width+1 by height+1 pixels, so a 100x50 client becomes
					// 99x49 and the outline stays on pixels 0–99 and 0–49. Wider pens are centred
					// on that line, so part of the stroke falls outside and is clipped.
					Rectangle clientRectangle = ClientRectangle;
					clientRectangle.Width -= 1;
					clientRectangle.Height -= 1;
					graphics.DrawRectangle( pen, clientRectangle );
				}
			}
		}

		/// <summary>
		/// The base method is not called, so this fully replaces default background painting;
		/// anything OnPaint draws lands on top of the border.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
			PaintBackground( e.Graphics );
			PaintBorder( e.Graphics );
		}

		#endregion

		#region Events

		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );

			// Invalidate plus Update repaints the whole control at once; otherwise only newly
			// exposed areas would repaint, leaving old border lines inside the grown control.
			this.Invalidate();
			this.Update();
		}

		#endregion

	}
}
