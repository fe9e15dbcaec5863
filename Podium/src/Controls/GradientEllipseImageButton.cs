/*
 * Gradient-filled image button whose colours follow the application-wide colour scheme. The
 * constructor subscribes to the shared ApplicationColours change event and sets the disabled
 * colours. Each change notification passes through OnApplicationColoursChanged, which calls only
 * the update hooks whose flag is set, so a subclass can override a single hook. Before every
 * background and foreground paint, the gradient blend is rebuilt from the current back colours.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Evdador.Podium.Controls
{
	internal class GradientEllipseImageButton : Evdador.Forms.GradientEllipseImageButton
	{
		#region Constructor
		public GradientEllipseImageButton()
			: base()
		{
			// Border, pressed, hover and tool-strip colours are assigned only when this event
			// fires; the constructor itself sets just the disabled ones.
			ApplicationColours.Instance.ApplicationColoursChanged += new ApplicationColoursChangedEventHandler(ApplicationColours_ApplicationColoursChanged);
			this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
			this.DisabledBorderColor = ApplicationColours.Instance.DisabledButtonBorder;
			this.DisabledBackColor = ApplicationColours.Instance.DisabledButtonBackground;
			this.DisabledBackColor2 = ApplicationColours.Instance.DisabledButtonBackground;
		}
		#endregion

		private void ApplicationColours_ApplicationColoursChanged(object sender, ApplicationColoursChangedEventArgs e)
		{
			this.OnApplicationColoursChanged(e);
		}

		protected virtual void OnApplicationColoursChanged(ApplicationColoursChangedEventArgs e)
		{
			if(e.ApplicationChanged)
			{
				this.OnUpdateApplicationColours();
			}

			if(e.BorderChanged)
			{
				this.OnUpdateBorderColours();
			}

			if(e.ToolStripChanged)
			{
				this.OnUpdateToolStripColours();
			}
		}

		protected virtual void OnUpdateApplicationColours()
		{
		}

		protected virtual void OnUpdateBorderColours()
		{
			this.BorderColor = ApplicationColours.Instance.BorderNormal;

			this.HoverBorderColor = ApplicationColours.Instance.BorderNormal;

            this.PressedBackColor = ApplicationColours.Instance.BorderLight;
            this.PressedBackColor2 = ApplicationColours.Instance.BorderNormal;
			this.PressedBorderColor = ApplicationColours.Instance.BorderNormal;

			// Each border change replaces any earlier map with a fresh one-entry map that pairs
			// the colour 255, 0, 255 with the current normal border colour.
			this.ColorMap = new System.Drawing.Imaging.ColorMap[] { new System.Drawing.Imaging.ColorMap() };
			this.ColorMap[0].OldColor = Color.FromArgb(255, 0, 255);
			this.ColorMap[0].NewColor = ApplicationColours.Instance.BorderNormal;
		}

		protected virtual void OnUpdateToolStripColours()
		{
			this.BackColor = ApplicationColours.Instance.ToolStripLight;
			this.BackColor2 = ApplicationColours.Instance.ToolStripNormal;

			this.HoverBackColor = ApplicationColours.Instance.ToolStripLightLight;
			this.HoverBackColor2 = ApplicationColours.Instance.ToolStripLight;
		}

		protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs pevent)
		{
			// Rebuilt on every paint so the blend matches whichever back colours are current at
			// that moment.
			this.CreateColorBlend();
			base.OnPaintBackground(pevent);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			this.CreateColorBlend();
			base.OnPaint(e);
		}

		/// <summary>
		/// The blend has three stops: the lightened outer colour at 0, then the inner colour at 0.5
		/// and again at 1, so the second half of the gradient is the flat inner colour.
		/// </summary>
		protected void CreateColorBlend()
		{
			Color outer = this.GetCurrentBackColor();
			Color inner = this.GetCurrentBackColor2();

			Color[] colors = new Color[] { ApplicationColours.Instance.GetLightColor(outer), inner, inner };
			float[] positions = new float[] { 0.0F, 0.5F, 1.0F };

			System.Drawing.Drawing2D.ColorBlend colorBlend = new System.Drawing.Drawing2D.ColorBlend();
			colorBlend.Colors = colors;
			colorBlend.Positions = positions;
			this.GradientInterpolation = colorBlend;
		}
	}
}
