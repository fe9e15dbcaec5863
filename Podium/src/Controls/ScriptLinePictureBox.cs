/*
 * Picture box that recolours part of its image to match the application's border colour. It
 * listens for application colour changes and, on a border change, builds a one-entry colour remap
 * and repaints. OnPaint stretches the image over the client area through that remap.
 */
using System.Drawing;
using System.Drawing.Imaging;

namespace Evdador.Podium.Controls
{
	internal class ScriptLinePictureBox: System.Windows.Forms.PictureBox
	{
		#region class members

		private Color m_borderColor;
		private ColorMap[] m_colorMap;

		#endregion

		#region Properties

		public Color BorderColor
		{
			get
			{
				return m_borderColor;
			}
			set
			{
				m_borderColor = value;
			}
		}

		public ColorMap[] ColorMap
		{
			get
			{
				return m_colorMap;
			}
			set
			{
				m_colorMap = value;
			}
		}

		#endregion

		public ScriptLinePictureBox():base()
		{
			ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
		}

		private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
			OnApplicationColoursChanged(e);
		}

		protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
		{
			if(e.BorderChanged == true)
			{
				OnUpdateBorderColours();
			}
		}

		protected virtual void OnUpdateBorderColours()
		{
			BorderColor = ApplicationColours.Instance.BorderNormal;

			// The table turns every pixel of colour (255, 0, 255) into the current normal border
			// colour. Invalidate then repaints with it.
			ColorMap = new ColorMap[1];
 			ColorMap[0] = new ColorMap();
			ColorMap[0].OldColor = System.Drawing.Color.FromArgb(255, 0, 255);
			ColorMap[0].NewColor = ApplicationColours.Instance.BorderNormal;
		
			this.Invalidate();
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			Image img = this.Image;

			Rectangle windowRectangle = this.ClientRectangle;
						
			if(img != null)
			{
				ImageAttributes imgAttributes = new ImageAttributes();

				// Until the first border change ColorMap is null, so the image is drawn unmapped.
				if(ColorMap != null)
				{
					imgAttributes.SetRemapTable(ColorMap);
				}

				// The whole image is stretched to fill the client rectangle.
				e.Graphics.DrawImage(img, windowRectangle, 0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttributes);
				imgAttributes.Dispose();
			}
		}
	}
}
