/*
 * Draws DisplayName as a single centred line on top of what the base class paints, and can turn
 * the text to read sideways. Before each background or foreground paint, CreateColorBlend rebuilds
 * the blend from the current BackColor and BackColor2 and hands it to GradientInterpolation.
 * Colour changes therefore show at the next paint.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;

namespace Evdador.Forms
{
    public class GradientLabel : GradientUserControl
    {
		private System.ComponentModel.IContainer components;
		private string m_displayName;
        private bool m_bVerticalText;
		private StringAlignment m_lineAlignment;

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // GradientLabel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "GradientLabel";
            this.ResumeLayout(false);

        }

		/// <summary>
		/// The text drawn is this value, not Text; the setter only stores it, so a change shows at
		/// the next repaint.
		/// </summary>
		public string DisplayName
		{	
			get 
			{ 
				return m_displayName; 
			}
			set 
			{ 
				m_displayName = value;
			}
		}

		public bool VerticalText 
		{
			get 
			{
				return m_bVerticalText; 
			}
			set 
			{
				m_bVerticalText = value; 
			}
		}

		public StringAlignment LineAlignment
		{	
			get 
			{ 
				return m_lineAlignment; 
			}
			set 
			{ 
				m_lineAlignment = value; 
			}
		}
		
        public GradientLabel()
        {
			InitializeComponent();
			this.SuspendLayout();
			InitialiseVisualStyle();

		    // Make vertical text False to begin with
		    m_bVerticalText = false;

			// Initial line alignment set to center
			m_lineAlignment = StringAlignment.Center;
			this.ResumeLayout(false);
			PerformLayout();
        }

		/// <summary>
		/// This method is virtual and is called from the constructor, so an override in a derived
		/// class runs before that class's constructor body.
		/// </summary>
		protected virtual void InitialiseVisualStyle()
		{
				// Enable double buffering
				DoubleBuffered = true;

                // Resizing repaints the whole control, because the centred text and the blend
                // cover the full client area.
                SetStyle(ControlStyles.ResizeRedraw , true);
		}

        
		protected override void OnLayout(LayoutEventArgs e)
		{
            
			base.OnLayout(e);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
            CreateColorBlend();
			base.OnPaintBackground(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			CreateColorBlend();

			base.OnPaint(e);

			// Setup the string format
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			// NoWrap together with EllipsisCharacter keeps the caption on one line and ends a line
			// that is too long with an ellipsis.
			format.FormatFlags = StringFormatFlags.NoWrap;
			format.LineAlignment = LineAlignment;
			format.Trimming = StringTrimming.EllipsisCharacter;

            if(VerticalText)
            {
                // DirectionVertical lays the text top to bottom; translating by size plus
                // BorderWidth and turning 180 degrees makes it read bottom to top. Example: with
                // width 30, height 100 and BorderWidth 2, ClientRectangle maps onto
                // (2,2)-(32,102).
                format.FormatFlags |= StringFormatFlags.DirectionVertical;

                e.Graphics.TranslateTransform(ClientRectangle.Width + (int)BorderWidth, ClientRectangle.Height + (int)BorderWidth); 
                e.Graphics.RotateTransform(180f);              
            }
            
            SolidBrush brush = new SolidBrush(ForeColor);
            
            try
            {
                //Draw the text
                e.Graphics.DrawString(DisplayName, Font, brush, ClientRectangle, format);
            }
            finally
            {
                if (brush != null)
                    brush.Dispose();
                format.Dispose();
            }    
		}

        /// <summary>
        /// Stops at 0, 0.5 and 1 blend BackColor into BackColor2 over the first half and hold
        /// BackColor2 over the second half, so a 100-pixel run blends over 50 pixels and stays
        /// solid for 50. The first position must stay 0 and the last 1.
        /// </summary>
        protected void CreateColorBlend()
        {
            Color[] aColors = new Color[3];
            aColors[0] = BackColor;
            aColors[1] = BackColor2;
            aColors[2] = BackColor2;

            float[] aPositions = new float[3];
            aPositions[0] = 0f;
            aPositions[1] = 0.5f;
            aPositions[2] = 1f;

            ColorBlend cb = new ColorBlend();
            cb.Colors = aColors;
            cb.Positions = aPositions;
            GradientInterpolation = cb;
        }
	}
}
